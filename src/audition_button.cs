/*
 * Runs the audition menu buttons by switching on menuFunc. Continue needs a ticket item whose
 * effect equals the current scout id. Stop ends the selection. Skip closes the audition engine and
 * loads the scout result scene. Continue and stop both go through doButtonSelected, which sets the
 * continue flag on the audition_core taken from the ScriptEngine object, closes its selection and,
 * after a short wait, raises buttonSelect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class audition_button : CommonButton
{

    private audition_core audition;



    protected override void  Awake()
    {
        base.Awake();
        audition = GameObject.Find("ScriptEngine").GetComponent<audition_core>();
    }


    public override IEnumerator buttonFunc()
    {
        yield return null;
        switch (menuFunc)
        {
            case "audition_continue":
                Constains.itemStruct ticket =GM.GM.itemList.Find(x=>x.effect==GM.GM.Gamedata.scoutNow.scout_id);
                // With no ticket left, an OK popup shows a warning built from scout_cost instead
                // of continuing.
                if (ticket.quantity>0)
                {
                    StartCoroutine(doButtonSelected(true));
                }
                else
                {
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("audition_2",new string[]{GM.GM.Gamedata.scoutNow.scout_cost.ToString()}), "audition_continue");
                }

                break;

            case "audition_stop":
                // Unlike continue, stop waits here until the selection coroutine has finished.
                yield return StartCoroutine(doButtonSelected(false));
                break;

            case "audition_skip":
                // The engine is closed before the result scene is loaded.
                audition.closeEngine();
                GM.loadScene("scene_Scout_result");

                break;


        }

    }

    public void buttonSelected(bool contin)
    {
        StartCoroutine(doButtonSelected(contin));
    }

    public IEnumerator doButtonSelected(bool contin)
    {
        // The collider stays off for the 0.4 second wait, so repeat taps can't start a second
        // selection.
        GetComponent<BoxCollider>().enabled = false;
        audition.isContinuable = contin;
        audition.closeSelect();
        yield return new WaitForSeconds(0.4f);
        // buttonSelect is set only after closeSelect and the wait have run.
        audition.buttonSelect = true;
        GetComponent<BoxCollider>().enabled = true;
    }
}
