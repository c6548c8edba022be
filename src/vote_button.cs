/*
 * Runs a button's action, chosen by its menuFunc string. It can push the scene named "scene_" plus
 * menuFuncValue, return to the previous scene behind the loading screen, or tell the popup tagged
 * "Popup" which vote-amount button was pressed. Buttons of popup type have no click effect and no
 * sound.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class vote_button : CommonButton
{
    public enum buttonType
    {
        popup      = 0,
        normal  = 1
    }

    public buttonType type;

    protected override void Awake()
    {
        base.Awake();
        this.buttonSound = true;

        if (this.type == buttonType.popup)
        {
            this.clickEffect = false;
            this.buttonSound = false;
        }
    }

    public override IEnumerator buttonFunc()
    {
        switch (this.menuFunc)
        {
            case "loadScene":
                GM.pushLoadScene("scene_" + this.menuFuncValue);
                break;
            case "back":
                GM.setLoadingScreen(true);
                GM.popLoadScene();
                break;
            case "vote_select":
                GameObject.FindGameObjectWithTag("Popup").GetComponent<vote_select_popup>().changeChecker(this.name, this.menuFuncValue);
                break;
           }
        yield return null;
    }
}
