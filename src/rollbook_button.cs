/*
 * A tap refreshes the notice bar from the current user data and pushes the main scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rollbook_button : CommonButton
{
    protected override void Awake()
    {
        base.Awake();
        clickEffect = false;
    }

    public override IEnumerator buttonFunc()
    {
        yield return null;

        GM.setNoticeBar(GM.GM.User);
        GM.pushLoadScene("scene_Main");
    }
}
