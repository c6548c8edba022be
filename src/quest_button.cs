/*
 * Handles clicks for buttons in the normal, rare and event quest scenes. Awake checks the loaded
 * scene name, caches the matching core component from the "Quest" object and sets israre or
 * isevent. buttonFunc then dispatches on the menuFunc string and sends unit, window and start
 * actions to whichever core was cached. The normal core is the fallback when neither flag is set.
 * Scene changes, popups and the FiveRocks reward placement are also started from here.
 */
using UnityEngine;
using System.Collections;

public class quest_button : CommonButton
{
    /// <summary>
    /// Awake assigns only the core that matches the loaded scene, and the other two stay null.
    /// </summary>
    quest_normal_core normalQuest;
    quest_rare_core rareQuest;
    quest_event_core eventQuest;
    /// <summary>
    /// These flags are set alongside the core fields in Awake. When both are false, every dispatch
    /// falls back to normalQuest.
    /// </summary>
    bool israre = false;
    bool isevent = false;

    protected override void Awake()
    {
        base.Awake();

        if (Application.loadedLevelName == "scene_Quest_normal")
            normalQuest = GameObject.Find("Quest").GetComponent<quest_normal_core>();
        else if (Application.loadedLevelName == "scene_Quest_rare")
        {
            rareQuest = GameObject.Find("Quest").GetComponent<quest_rare_core>();
            israre = true;
        }
        else if (Application.loadedLevelName == "scene_Quest_event")
        {
            eventQuest = GameObject.Find("Quest").GetComponent<quest_event_core>();
            isevent = true;
        }

        // Buttons play their sound by default, and the two names below turn off part of that
        // feedback.
        buttonSound = true;

        // The screen mask gets neither a click effect nor a sound. The music icon keeps its sound
        // but drops the effect.
        if (this.name == "backScreenMask")
        {
            clickEffect = false;
            buttonSound = false;
        }
        else if (this.name == "musicIcon")
            clickEffect = false;
    }

    protected override void Start()
    {
        base.Start();
    }

    public override IEnumerator buttonFunc()
    {
        // menuFunc and menuFuncValue come from CommonButton. A value that matches no case does
        // nothing before the final yield.
        switch (menuFunc)
        {
            case "loadScene":
                GM.pushLoadScene("scene_" + menuFuncValue);
                break;
            case "back":
                // The loading screen is raised before the pop so that it covers the scene switch.
                GM.setLoadingScreen(true);
                GM.popLoadScene();
                break;
            case "member_select_cancel":
                if (israre)
                    rareQuest.unselectUnitMember();
                else if (isevent)
                    eventQuest.unselectUnitMember();
                else
                    normalQuest.unselectUnitMember();
                break;
            // This value is matched but does nothing.
            case "quest_cancel":
                break;
            case "quest_album_list":
                if (GM.tutorial) GM.TM.setHitBlocker(GM.TM.nowPhase);
                StartCoroutine(normalQuest.changeWindows(true));
                break;
            // The event core sets its cancel button's menuFunc to this value when it shows the
            // ranking list. Pressing cancel there therefore slides back to the unit view through
            // changeWindows(true).
            case "quest_list_back":
                if (israre)
                    StartCoroutine(rareQuest.changeWindows(true));
                else if (isevent)
                    StartCoroutine(eventQuest.changeWindows(true));
                else
                    StartCoroutine(normalQuest.changeWindows(true));
                break;
            case "quest_unit_list":
                // During the tutorial, the hit blocker is set for the current phase before the
                // window changes.
                if (GM.tutorial) GM.TM.setHitBlocker(GM.TM.nowPhase);
                if (israre)
                    StartCoroutine(rareQuest.changeWindows(false));
                else if (isevent)
                    StartCoroutine(eventQuest.changeWindows(false));
                else
                    StartCoroutine(normalQuest.changeWindows(false));
                break;
            case "quest_start":
                if (israre)
                {
                    // In the rare scene, the current user's entry is looked up in the rare quest's
                    // user list. A positive score shows a warning popup (text key questRare_3,
                    // callback key quest_play_stage) instead of calling startQuest.
                    Constains.questUserStruct userData = GM.GM.Gamedata.nowRareQuest.userList.Find(x => x.user_id == GM.GM.User.user_id);
                    if (userData.score > 0)
                    {
                        GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                        popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_3"), "quest_play_stage");
                    }
                    else
                        StartCoroutine(rareQuest.startQuest());
                }
                else if (isevent)
                {
                    StartCoroutine(eventQuest.startQuest());
                }
                else
                    StartCoroutine(normalQuest.startQuest());
                break;
            case "quest_rare_next_step":
                // The warning appears only while the rare quest has not ended. When isEnd is true,
                // this button does nothing.
                if (!rareQuest.isEnd)
                {
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_0"), "quest_next_stage");
                }
                break;

            case "quest_unit_conversation":
                GM.pushLoadScene("scene_ScriptEngine");
                break;
            case "quest_unit_produce":
                GM.pushLoadScene("scene_Produce");
                break;
            case "quest_event_reward":
                // This requests the placement named by menuFuncValue, then polls at each frame end
                // until content arrives or just over 1 second has passed. Either exit turns the
                // network indicator off.
                FiveRocksUnity.FiveRocks.RequestPlacementContent(menuFuncValue);
                GM.setNetworkWorkingObject(true);
                float startTime = Time.time;
                while (true)
                {
                    if (FiveRocksUnity.FiveRocks.HasPlacementContent(menuFuncValue))
                    {
                        GM.setNetworkWorkingObject(false);
                        break;
                    }
                    else if (startTime + 1.0f < Time.time)
                    {
                        GM.setNetworkWorkingObject(false);
                        break;
                    }

                    yield return new WaitForEndOfFrame();
                }

                // The check repeats here because the timeout exit leaves without content, and in
                // that case nothing is shown.
                if (FiveRocksUnity.FiveRocks.HasPlacementContent(menuFuncValue))
                {
                    FiveRocksUnity.FiveRocks.ShowPlacementContent(menuFuncValue);
                }
                break;
        }

        // Every case ends here, so the coroutine finishes one frame after its action.
        yield return null;
    }
}
