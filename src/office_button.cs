/*
 * A general office button. buttonFunc matches the menuFunc string either to a scene load or to a
 * method on a component of the object named "Office", with menuFuncValue as the argument where one
 * is needed. Some cases wait for the called coroutine to finish. Others start it and return at
 * once, so buttonFunc ends while the called work is still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Constains;

public class office_button : CommonButton 
{ 
	protected override void Awake()
	{
		base.Awake();
		buttonSound = true;
		// These three actions skip the click effect.
		if(menuFunc == "move_achievement" || menuFunc == "office_cg_next" || menuFunc == "change_face")
			clickEffect = false;
	}

	protected override void Start()
	{
		base.Start();
	}

	public override IEnumerator buttonFunc()
	{
		// Unmatched values, such as "None" on blank album slots, skip every case and only wait one
		// frame.
		switch(menuFunc)
		{
			case "loadScene":
				// The scene name is "scene_" plus menuFuncValue.
				GM.pushLoadScene("scene_" + menuFuncValue);
				break;
			case "back":
				GM.setLoadingScreen(true);
				GM.popLoadScene();
				break;
			case "office_secretary_sort":
				GameObject.Find("Office").GetComponent<office_secretary_core>().showSortPopup();
				break;
			case "office_secretary_change":
				// This case waits, so buttonFunc ends only after changeSecretary finishes.
				yield return StartCoroutine (GameObject.Find ("Office").GetComponent<office_secretary_core>().changeSecretary());
				break;
			case "office_catchphrase_change":
				GameObject.Find("Office").GetComponent<office_main_core>().showCatchPhrasePopup();
				break;
			case "office_friend_search":
				GameObject.Find("Office").GetComponent<office_friend_core>().showSearchPopup();
				break;
			case "album_character_select":
				// menuFuncValue must parse as an int; album cards set it to the character id.
				GM.GM.Gamedata.now_select_album_character = int.Parse(menuFuncValue);
				GM.pushLoadScene("scene_Office_album_character");
				break;
			case "office_costume_change":
				// Started but not waited on; the same holds for the other StartCoroutine cases
				// below that have no yield.
				StartCoroutine(GameObject.Find("Office").GetComponent<office_album_character>().SetCostumeScreen(true));
				break;
			case "office_costume_back":
				StartCoroutine(GameObject.Find("Office").GetComponent<office_album_character>().SetCostumeScreen(false));
				break;
			case "office_event_change":
				StartCoroutine(GameObject.Find("Office").GetComponent<office_album_character>().SetEventScreen(true));
				break;
			case "office_event_back":
				StartCoroutine(GameObject.Find("Office").GetComponent<office_album_character>().SetEventScreen(false));
				break;
			case "office_local_change":
				StartCoroutine(GameObject.Find("Office").GetComponent<office_area_change>().changeLocalArea());
				break;
			case "office_show_scenario":
				StartCoroutine(GameObject.Find("Office").GetComponent<office_album_character>().setScriptEngine(menuFuncValue));
				break;
			case "office_cg_next":
				StartCoroutine(GameObject.Find("Office").GetComponent<office_album_character>().nextScenatioCG());
				break;
			case "office_secretary_back":
				GM.setLoadingScreen(true);
				// Finds the user's secretary card in CardList by id and shows its card_id walking
				// on the loading screen. It waits for that before it pops the scene.
				yield return StartCoroutine(GM.loadingScreen.GetComponent<loading_core>().SDChar.initSDChar(GM.GM.CardList.Find (x => x.id == GM.GM.User.secretary_card).card_id, "walking"));
				GM.popLoadScene();
				break;
			case "requestSend":
				StartCoroutine (GameObject.Find("Office").GetComponent<office_friend_core> ().SendRequest (menuFuncValue));
				break;
			case "requestCancel":
				StartCoroutine (GameObject.Find("Office").GetComponent<office_friend_core> ().RejectNCancelRequest (menuFuncValue));
				break;
			case "friendReject":
				// Rejecting a received request and cancelling a sent one call the same method.
				StartCoroutine (GameObject.Find("Office").GetComponent<office_friend_core> ().RejectNCancelRequest (menuFuncValue));
				break;
			case "friendDelete":
				StartCoroutine (GameObject.Find("Office").GetComponent<office_friend_core> ().DeleteFriend (menuFuncValue));
				break;
			case "friendAdd":
				StartCoroutine (GameObject.Find("Office").GetComponent<office_friend_core> ().AddFriend (menuFuncValue));
				break;
			case "sendMessage":
				GameObject.Find ("Office").GetComponent<office_friend_core> ().showSendMessagPopup (menuFuncValue);
				break;
			case "move_achievement":
				// Does nothing if the target scene is already loaded.
				if(Application.loadedLevelName != "scene_" + menuFuncValue)
					GM.pushLoadScene("scene_" + menuFuncValue);
				break;
			case "change_face":
				GameObject.Find("Office").GetComponent<office_album_character>().changeFace();
				break;
		}

		yield return null;
	}
}
