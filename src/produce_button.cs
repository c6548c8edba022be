/*
 * Runs the produce screen's button actions by overriding CommonButton's buttonFunc, which switches
 * on the menuFunc string, performs one action and yields once. Most cases hand off to produce_core
 * or start a produce_button_control coroutine. Those coroutines slide buttons and rewrite the
 * menuFunc of the cancel and back buttons, so a later press of the same button lands in a
 * different case. menuFuncValue carries the argument for the sort and loadScene cases. Awake must
 * find an object named Produce that has a produce_core.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class produce_button : CommonButton {

    private produce_core produce;
    private GameObject popup;
	protected override void Awake ()
	{
        base.Awake();
        produce = GameObject.Find("Produce").GetComponent<produce_core>();
        buttonSound = true;
      
	}
	
    public override IEnumerator buttonFunc()
    {
        switch(menuFunc)
        {
            case "produce_out_on" : 
                // Looks up the selected card by now_select_card, and out mode opens only when its
                // character_id is below 900. It then shows an OK-only warning popup, slides in the
                // exec-out and cancel buttons and puts the list into check mode.
                if (GM.GM.CardList.Find(x=>x.id == GM.GM.Gamedata.now_select_card).character_id<900)
                {
                    popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("produce_0"));
                    popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
					StartCoroutine(produce.buttonControl.SetOutButton(true));
					
                    
                    produce.characterList.selectMode(true);
                }
                break;
            case "produce_out_exec":
                // The string tells showMultiSelectPopup which confirmation to build, and the
                // buildup case below uses the same path with "buildup".
                produce.showMultiSelectPopup("eject");
                break;
            case "produce_buildup_on":
                // The tutorial skips the level cap check; the normal path makes it.
                if (GM.tutorial)
                {
                    produce.CheckCardLVTire(false);
                }
                else
                {
                    produce.CheckCardLVTire(true);
                }
                break;
            case "produce_buildup":
                produce.showMultiSelectPopup("buildup");
                break;
            case "produce_costume_on":
                // Uses the same rule as out mode, character_id below 900; for any other card the
                // costume panel stays closed.
                if (GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).character_id < 900)
                {
                    StartCoroutine(produce.buttonControl.SetCostumeButton(true));
                }
                break;
            case "produce_out_cancel":
                StartCoroutine(produce.buttonControl.SetOutButton(false));
                produce.characterList.selectMode(false);
                break;
            case "produce_buildup_cancel":
                StartCoroutine(produce.buttonControl.SetBuildupButton(false));
                produce.characterList.selectMode(false);
                break;
            case "produce_costume_cancel":
                StartCoroutine(produce.buttonControl.SetCostumeButton(false));
                break;
            case "produce_costume_change":
                StartCoroutine(produce.changeCostume());
                break;
            case "produce_show_sort_popup":
                produce.showSortPopup();
                break;
            case "produce_select_sort_type":
                GameObject.Find("ProduceSortPopup").GetComponent<Common_SortPopup_Core>().showSelection(true, this.gameObject);
                break;
            case "produce_sort_type_select":
                GameObject.Find("ProduceSortPopup").GetComponent<Common_SortPopup_Core>().showSelection(false, null);
                // menuFuncValue must be an integer string, or int.Parse throws FormatException.
                // The selection list is hidden before the chosen type is applied.
                GameObject.Find("ProduceSortPopup").GetComponent<Common_SortPopup_Core>().setSelectedSortType(int.Parse(menuFuncValue));
                break;
            case "produce_conversation":
                // A character_id above 900 does nothing here, while any other id, including
                // exactly 900, opens the script engine scene.
                if (GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).character_id > 900)
                {
                    
                }
                else
                {
                    GM.pushLoadScene("scene_ScriptEngine");
                }
                break;
            case "loadScene":
                // The scene name is built from a prefix, so a menuFuncValue of X loads scene_X.
                GM.pushLoadScene("scene_" + menuFuncValue);
                break;
            case "back":
                // The loading screen is turned on before popping back to the previous scene.
                GM.setLoadingScreen(true);
                GM.popLoadScene();
                break;
        }
        yield return null;
    }
}
