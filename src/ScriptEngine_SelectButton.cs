/*
 * Handles a choice button in the script engine: it locks both choice buttons, then either queues
 * the next script file or moves to a scene code, optionally posting the choice to the server
 * first. The script core reference is looked up only when the loaded level is scene_ScriptEngine.
 * Both colliders are re-enabled only on the paths that fail, and success leaves them off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptEngine_SelectButton : CommonButton {
	public enum nextScriptType {Scene, File}
	public nextScriptType type = nextScriptType.File;
	public string scriptTarget;
	/// <summary>
	/// 99 means no choice is posted; any other value is sent with postConversation and reset to 99
	/// afterwards.
	/// </summary>
	public int selection = 99;
	ScriptEngine_Core SE_C;
	ScriptEngineAddon SE_ADDON;

	protected override void Awake()
	{
		base.Awake();
		if(Application.loadedLevelName == "scene_ScriptEngine")
		{
			SE_C = GameObject.Find("ScriptEngine").GetComponent<ScriptEngine_Core>();
		}
		buttonSound = true;
	}

	public override IEnumerator buttonFunc(){
		// Disabling both choices first keeps a second tap from starting another run while this
		// coroutine waits.
		GameObject.Find("Select1_button").GetComponent<BoxCollider>().enabled = false;
		GameObject.Find("Select2_button").GetComponent<BoxCollider>().enabled = false;
		yield return null;
		if(type == nextScriptType.File)
		{
			// The second choice in the script engine scene costs 15 AP and needs a getConversation
			// request before the next script is queued.
			if(name == "Select2_button" && Application.loadedLevelName == "scene_ScriptEngine")
			{
				int pushMental =  GM.GM.CardList .Find( delegate (Constains.cardStruct x) { return x.id == GM.GM.Gamedata.now_select_card ;} ).mental ;
				int pushCost =  15;
				if(GM.GM.User.ap < pushCost)
				{
					currentState = State.Idle;
					GM.NoticeBar.showPointChargePopup("AP");
					GameObject.Find("Select1_button").GetComponent<BoxCollider>().enabled = true;
					GameObject.Find("Select2_button").GetComponent<BoxCollider>().enabled = true;
				}
				else
				{
					yield return StartCoroutine(GM.network(Constains.networkType.getConversation));
					// On a network error nothing advances and both choices are re-enabled.
					if(!GM.getNetworkError())
					{
						// The scene returned by the server becomes the current script id before
						// the target file is queued and the engine advances.
						GM.GM.Gamedata.now_script_id = GM.GM.conversation.scene;
						SE_C.nextXMLEnqueue(scriptTarget);
						SE_C.Hit();
						currentState = State.Idle;
						SE_C.isSelect = false;
					}
					else
					{
						currentState = State.Idle;
						GameObject.Find("Select1_button").GetComponent<BoxCollider>().enabled = true;
						GameObject.Find("Select2_button").GetComponent<BoxCollider>().enabled = true;
					}
				}
			}
			else
			{
				SE_C.nextXMLEnqueue(scriptTarget);
				SE_C.Hit();
				currentState = State.Idle;
				SE_C.isSelect = false;
			}
		}
		else
		{
			switch(type)
			{
				case nextScriptType.Scene:
					if(selection != 99)
					{
						yield return StartCoroutine(GM.network(Constains.networkType.postConversation, GM.GM.Gamedata.now_script_id, selection.ToString()));
						SE_C.funcMoveSceneCode(scriptTarget);
						SE_C.closeSelect();
						// The scene move and select close happen whether or not the post failed;
						// only the event call and conversation effect depend on success.
						if(!GM.getNetworkError() && Application.loadedLevelName == "scene_ScriptEngine")
						{
							GM.sendFiveRocksValueEvent("AP","Conversation",15,true);
							GameObject convEffect = Instantiate(SE_C.convEffectPrefab) as GameObject;
							convEffect.transform.parent = SE_C.transform;
							yield return StartCoroutine(convEffect.GetComponent<ScriptEngine_Conv_Effect>().showEffect(selection));
						}
						currentState = State.Idle;
						SE_C.isSelect = false;
						selection = 99;
					}
					else
					{
						SE_C.funcMoveSceneCode(scriptTarget);
						SE_C.closeSelect();
						currentState = State.Idle;
						SE_C.isSelect = false;
					}
				break;
			}
		}
		
	}
}
