/*
 * Dispatches scout-screen button presses by the string in menuFunc, acting on whichever scout
 * controller Awake looked up for the loaded scene. Awake caches at most one of the three
 * controllers, so each case works only in the scene whose controller it uses. buttonFunc runs one
 * switch branch and then yields once.
 */
using UnityEngine;
using System.Collections;

public class Scout_Button : CommonButton
{


	private Scout_core scout;
    private Scout_event_Core SE_C;
    private Scout_result_core result;

	protected override void Awake()
	{
		base.Awake();
		// The scene name decides which controller is cached, and the other two fields stay null in
		// that scene.
		if(Application.loadedLevelName == "scene_Scout"){
			scout = GameObject.Find("Scout").GetComponent<Scout_core>();
		}
		if (Application.loadedLevelName == "scene_Scout_event")
		{
			SE_C = GameObject.Find("ScriptEngine").GetComponent<Scout_event_Core>();
		}
        if (Application.loadedLevelName == "scene_Scout_result")
        {
            result = GameObject.Find("Scout").GetComponent<Scout_result_core>();
        }
        buttonSound = true;
	}
	
	public override IEnumerator buttonFunc()
	{
		switch (menuFunc)
		{
		case "back":
			GM.popLoadScene();
			break;
		case "scout_select":
			// menuFuncValue holds a scout_id, and the Find result is stored as scoutNow before the
			// event scene is pushed.
			GM.GM.Gamedata.scoutNow = GM.GM.scoutList.Find(x=>x.scout_id == menuFuncValue);
			GM.pushLoadScene("scene_Scout_event");
			break;
		case "audition_select" :
			GM.GM.Gamedata.scoutNow = GM.GM.scoutList.Find(x=>x.scout_id == menuFuncValue);
			scout.selectAudition(true);
			break;
		case "scout_stop":
            // If cards were gained in this session, the result scene is loaded instead of popping
            // back.
            if (GM.GM.Gamedata.newCards.Count >0)
            {
                GM.loadScene("scene_Scout_Result");
            }
            else
            {
                GM.popLoadScene();
            }
			break;
		case "scout_once":
			SE_C.selectMulti = false;
            SE_C.nextXMLEnqueue(menuFuncValue);
			SE_C.Hit ();
			// State is reset to Idle and isSelect is cleared right after Hit, so the event core
			// can take the next choice.
			currentState = State.Idle;
			SE_C.isSelect = false;
			break;
		case "scout_multi":
			SE_C.selectMulti = true;
			SE_C.nextXMLEnqueue(menuFuncValue);
			SE_C.Hit ();
			currentState = State.Idle;
			SE_C.isSelect = false;
			break;
		case "scout_auto":
			// The isAuto and isSkip flags keep repeated taps from starting a second coroutine,
			// which runs on this button's object.
			if(!SE_C.isAuto)
			{
				SE_C.isAuto = true;
				StartCoroutine(SE_C.AutoPlay());
			}
			break;
		case "scout_skip":
			if(!SE_C.isSkip)
			{
				SE_C.isSkip =true;
				StartCoroutine(SE_C.skipPlay());
			}
			break;
		case "result_produce":
			GM.loadScene("scene_Produce");
			break;
		case  "result_eject_select" :
			result.changeEjectMode(true);
			break;
        case "result_eject_exec" :
			result.checkEjectCard(true);
			break;
		case "result_eject_cancel" :
			result.changeEjectMode(false);
			break;
            
		}
		yield return null;
	}
}
