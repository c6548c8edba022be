/*
 * Drives a scripted tutorial as a chain of phases. Each call to StartTutorialEngine, or to the
 * phase overload of setHitBlocker, does the work for the current phase and then stores in nowPhase
 * the phase the next call should handle. Script steps create a script engine object and wait until
 * that object is destroyed. Input steps cover the screen with blocker objects that leave only one
 * target or rectangle open, and each new blocker set first destroys the previous one. Network
 * requests go to static tutorialManager_Network calls, and endTutorialCoroutine logs in with
 * stored credentials and leaves for the main game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FiveRocksUnity;

/// <summary>
/// tutorial管理用.
/// </summary>
public class tutorialManager : MonoBehaviour {
	#region 定数
	/// <summary>
	/// Fetched in Start from the same GameObject, so the phase and end-of-tutorial code expect
	/// Start to have run before they use it.
	/// </summary>
	protected GameManager GM;
	/// <summary>
	/// Lists the tutorial steps; the following phase is always assigned explicitly in
	/// StartTutorialEngine or setHitBlocker rather than computed from member order.
	/// </summary>
	public enum phase {
		title,
		start,
		main1,
		quest1,
		quest2,
		quest3,
		rhythmgame1,
		rhythmgame2,
		result,
		resultSuccess,
		resultFail,
		main2,
		produce,
		produceLevelBuildUpButton,
		produceLevelBuildUpPopup,
		produceLevelBuildUpCharSelect,
		produceLevelBuildUpStartPopup,
		produceLevelBuildUpOKPopup,
		produceLevelBuildUpCompose,
		produceLevelBuildUpComposeEnd,
		produceTierBuildUpButton,
		produceTierBuildUpPopup,
		produceTierBuildUpCharSelect,
		produceTierBuildUpStartPopup,
		produceTierBuildUpOKPopup,
		produceTierBuildUpCompose,
		produceTierBuildUpComposeEnd,
		produceCostume,
		produceCostumeSelect,
		produceCostumeBack,
		produceTalk,
		produceTalk1,
		produceTalk2,
		produceTalk3,
		produceTalkEnd,
		main3,
		unitList,
		unitName,
		unitMember1,
		unitMemberSelect,
		unitSave,
		unitEnd,
		main4,
		scoutStart,
		scout1,
		scout2,
		scoutEnd,
		scoutResult,
		main5,
		officeStart,
		officeSecretary,
		main6,
		end
	}
	#endregion

	#region 変数宣言
	// tutorialEngine
	public GameObject tutorialScriptEnginePrefab;
	/// <summary>
	/// Holds the engine instance most recently created by initTutorialEngine; the main6 case passes
	/// it to endTutorial, which destroys it after the login attempt.
	/// </summary>
	public GameObject tutorialScriptEngineObject;

	public GameObject hitblocker;
	public GameObject hitblockerBreaker;
	public string userName;
	/// <summary>
	/// Holds the breaker objects created by the setHitBlocker overloads; the blocker pieces of each
	/// breaker are listed in that breaker's own childObj list rather than here.
	/// </summary>
	protected List<GameObject> hitblockerList = new List<GameObject>();

	/// <summary>
	/// Set only through setLoginData; endTutorialCoroutine declares a local of the same name, which
	/// hides this field.
	/// </summary>
	protected string loginData;
	public phase nowPhase;
	/// <summary>
	/// Last phase passed to setHitBlocker(phase); starting at title lets the first real phase
	/// through, and a repeated call with the same phase is ignored.
	/// </summary>
	public phase nowBlockPhase = phase.title;

	/// <summary>
	/// Set to true whenever StartTutorialEngine begins a phase.
	/// </summary>
	public bool ScriptEngineWalking = false;
	#endregion

	#region Unity標準関数
	void Start () {
		this.GM = this.GetComponent<GameManager> ();
	}

	void Update () {

	}

	#endregion

	#region 通信
	/// <summary>
	/// ネットワーク処理を実行.
	/// </summary>
	/// <param name="netType">ネットワークの種類.</param>
	/// <param name="value">引数.</param>
	public void network(Constains.networkType netType, params string[] value) {
		// Each request type maps to one static call; types not listed send no request but still
		// reach the userPoint call below.
		switch (netType)
		{
		case Constains.networkType.postLogin:	tutorialManager_Network.login();		break;
		case Constains.networkType.getMainFrame:tutorialManager_Network.mainframe();	break;
		case Constains.networkType.getScoutList:tutorialManager_Network.scoutList();	break;
		case Constains.networkType.postScoutGetCard: tutorialManager_Network.scout();	break;
		case Constains.networkType.postComposeCards: tutorialManager_Network.compose();	break;
		case Constains.networkType.getCards:	tutorialManager_Network.getCards();		break;
		case Constains.networkType.getQuests:	tutorialManager_Network.getQuests();	break;
		case Constains.networkType.postQuestPlayNormal: tutorialManager_Network.postQuestPlay(); break;
		// Needs at least one element in value, and postConversation needs two; passing fewer
		// throws IndexOutOfRangeException.
		case Constains.networkType.postQuestResultNormal: tutorialManager_Network.postQuestResult(value[0]); break;
		case Constains.networkType.getConversation: tutorialManager_Network.getConversation(); break;
		case Constains.networkType.postConversation: tutorialManager_Network.postConversation(value[0], value[1]); break;
		case Constains.networkType.getCostumeList:	tutorialManager_Network.getCostumeList();	break;
		}
		// Runs after every dispatch, including for unlisted types.
		tutorialManager_Network.userPoint();
	}
	#endregion

	#region フェイズ移動時の処理
	/// <summary>
	/// 現在のフェイズから対象シーンを呼び出す.
	/// </summary>
	public void loadScene() {
		// The three result phases start nothing here, so this method never launches a tutorial
		// step from a result screen.
		switch (nowPhase) {
		case phase.result:
		case phase.resultSuccess:
		case phase.resultFail:
			break;
		default:
			this.StartCoroutine(StartTutorialEngine(nowPhase));
			break;
		}
	}

	/// <summary>
	/// フェイズ移動処理.
	/// </summary>
	/// <returns>The tutorial engine.</returns>
	/// <param name="tutorialPhase">Tutorial phase.</param>
	public IEnumerator StartTutorialEngine(phase tutorialPhase) {
		// Stored first; most cases then overwrite it with the phase the next call should handle,
		// while phases without a case, such as rhythmgame1 or result, stay current.
		nowPhase = tutorialPhase;
		CommonFunc.DebugLOG (tutorialPhase);

		ScriptEngineWalking = true;

		switch (tutorialPhase) {
		case phase.start:
			// After the script finishes, the main scene is loaded only if nowPhase was not changed
			// to end while the coroutine waited.
			yield return StartCoroutine(initTutorialEngine("tutorial_1", phase.main1));
			if(nowPhase != phase.end){
				FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Main1");
				nowPhase = phase.main1;
				GM.pushLoadScene("scene_Main");
			}
			break;

		case phase.main1:
			// initTutorialEngine only acts on its second argument when it is rhythmgame2, so
			// passing main1 here and below keeps the default engine position.
			yield return StartCoroutine(initTutorialEngine("tutorial_5", phase.main1));
			nowPhase = phase.quest1;
			break;

		case phase.quest1:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Stage");
			// quest1 to quest3 each block input around one target and advance by one phase without
			// running a script.
			setHitBlocker(nowPhase);
			nowPhase = phase.quest2;
			break;

		case phase.quest2:
			setHitBlocker(nowPhase);
			nowPhase = phase.quest3;
			break;

		case phase.quest3:
			setHitBlocker(nowPhase);
			nowPhase = phase.rhythmgame1;
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "StagePlay");
			break;

		case phase.rhythmgame2:
			// Passing rhythmgame2 makes initTutorialEngine move the engine object to the lower
			// offset.
			yield return StartCoroutine(initTutorialEngine("tutorial_8", tutorialPhase));
			nowPhase = phase.result;
			break;

		// Success and failure run different scripts and leave nowPhase at the result phase that
		// was passed in.
		case phase.resultSuccess:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "StageResult");
			yield return StartCoroutine(initTutorialEngine("tutorial_11", phase.main1));
			break;

		case phase.resultFail:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "StageResult");
			yield return StartCoroutine(initTutorialEngine("tutorial_12", phase.main1));
			break;

		case phase.main2:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Main2");
			yield return StartCoroutine(initTutorialEngine("tutorial_13", phase.main1));
			nowPhase = phase.produce;
			break;

		case phase.produce:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Produce");
			yield return StartCoroutine(initTutorialEngine("tutorial_14", phase.main1));
			nowPhase = phase.produceLevelBuildUpButton;
			break;

		case phase.produceLevelBuildUpComposeEnd:
			yield return StartCoroutine(initTutorialEngine("tutorial_16", phase.main1));
			nowPhase = phase.produceTierBuildUpButton;
			break;

		case phase.produceTierBuildUpComposeEnd:
			yield return StartCoroutine(initTutorialEngine("tutorial_17", phase.main1));
			nowPhase = phase.produceCostume;
			break;

		case phase.produceCostume:
			yield return StartCoroutine(initTutorialEngine("tutorial_18", phase.main1));
			nowPhase = phase.produceCostumeSelect;
			break;

		case phase.produceCostumeSelect:
			yield return StartCoroutine(initTutorialEngine("tutorial_19", phase.main1));
			nowPhase = phase.produceCostumeBack;
			break;

		case phase.produceCostumeBack:
			yield return StartCoroutine(initTutorialEngine("tutorial_20", phase.main1));
			nowPhase = phase.produceTalk;
			break;

		case phase.produceTalk:
			// Only advances; the talk blockers come from setHitBlocker(phase) for produceTalk1 to
			// produceTalk3.
			nowPhase = phase.produceTalk1;
			break;

		case phase.produceTalkEnd:
			yield return StartCoroutine(initTutorialEngine("tutorial_22", phase.main1));
			nowPhase = phase.main3;
			break;

		case phase.main3:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Main3");
			// Uses the object-name overload directly, so nowBlockPhase is not updated for this
			// step.
			setHitBlocker("mainButton3_unit");
			nowPhase = phase.unitList;
			break;

		case phase.unitList:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Unit");
			yield return StartCoroutine(initTutorialEngine("tutorial_23", phase.main1));
			nowPhase = phase.unitName;
			break;

		case phase.unitEnd:
			yield return StartCoroutine(initTutorialEngine("tutorial_24", phase.main1));
			nowPhase = phase.main4;
			break;

		case phase.main4:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Main4");
			setHitBlocker("mainButton5_scout");
			nowPhase = phase.scoutStart;
			break;

		case phase.scoutStart:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "ScoutStart");
			setHitBlocker("scout1");
			nowPhase = phase.scout1;
			break;

		case phase.scoutResult:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "ScoutResult");
			setHitBlocker(nowPhase);
			nowPhase = phase.main5;
			break;

		case phase.main5:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Main5");
			yield return StartCoroutine(initTutorialEngine("tutorial_26", phase.main1));
			nowPhase = phase.officeStart;
			break;

		case phase.officeStart:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Office");
			// Passes officeStart explicitly, which equals nowPhase at this point.
			setHitBlocker(phase.officeStart);
			nowPhase = phase.officeSecretary;
			break;

		case phase.officeSecretary:
			yield return StartCoroutine(initTutorialEngine("tutorial_27", phase.main1));
			nowPhase = phase.main6;
			break;

		case phase.main6:
			FiveRocks.TrackEvent ( "StartUp", "Tutorial", "Main6");
			yield return StartCoroutine(initTutorialEngine("tutorial_28", phase.main1));
			// end is stored before endTutorial, and endTutorial only starts a coroutine, so this
			// method returns before the login finishes.
			nowPhase = phase.end;
			endTutorial(tutorialScriptEngineObject);
			break;
		}
	}

	/// <summary>
	/// TutorialEngineを起動.
	/// </summary>
	/// <returns>The tutorial engine.</returns>
	/// <param name="sceneName">Scene name.</param>
	/// <param name="tutorialPhase">Tutorial phase.</param>
	protected IEnumerator initTutorialEngine(string sceneName, phase tutorialPhase = phase.main1) {
		// Each call creates a new engine, parents it to this manager and places it 1000 units
		// below it.
		tutorialScriptEngineObject = Instantiate(tutorialScriptEnginePrefab) as GameObject;
		tutorialScriptEngineObject.transform.parent = this.transform;
		tutorialScriptEngineObject.transform.position = this.transform.position + new Vector3(0,-1000,0);
		// The engine's own coroutine is started but not awaited; completion is detected instead by
		// waiting for the object to be destroyed.
		StartCoroutine(tutorialScriptEngineObject.GetComponent<tutorialEngineAddon>().initTutorialEngine("tutorialStart.xml", sceneName));
		if(tutorialPhase == phase.rhythmgame2){
			tutorialScriptEngineObject.transform.position = this.transform.position + new Vector3(0,-3000,0);
		}
		yield return StartCoroutine(waitScriptEngine(tutorialScriptEngineObject));
	}
	/// <summary>
	/// TutorialEngineの終了待ち.
	/// </summary>
	/// <returns>The script engine.</returns>
	/// <param name="obj">Object.</param>
	protected IEnumerator waitScriptEngine(GameObject obj) {
		// Unity reports destroyed objects as equal to null, so the loop ends on the frame after
		// the engine is destroyed; if nothing destroys it, the calling phase never finishes.
		while (obj != null) {
			yield return null;
		}
	}

	#endregion

	#region HitBlocker 生成・破棄
	/// <summary>
	/// フェイズに応じたヒットブロッカーの生成.
	/// </summary>
	/// <param name="blockPhase">ブロックするフェイズ.</param>
	public void setHitBlocker(phase blockPhase) {
		// Calling twice in a row with the same phase creates nothing and advances nothing; a phase
		// whose case sets no blocker still records itself.
		if (nowBlockPhase != blockPhase) {
			nowBlockPhase = blockPhase;
			// Cases that set nowPhase prepare the following step, so the next call with nowPhase
			// continues the chain; produce, produceTalk2 and unlisted phases only record
			// nowBlockPhase.
			switch (blockPhase) {
			case phase.quest1:
				setHitBlocker( "questNormalObject_1" );
				break;
			case phase.quest2:
				setHitBlocker( "31002" );
				break;
			case phase.quest3:
				setHitBlocker( "UnitObject1" );
				break;
			case phase.produce:
				break;
			case phase.produceLevelBuildUpButton:
				// Rectangle form: leaves open the area from x 199 to 351 and y -59 to -135 and
				// blocks everything around it.
				setHitBlocker( 199, -59, 351, -135 );
				nowPhase = phase.produceLevelBuildUpPopup;
				break;
			case phase.produceLevelBuildUpPopup:
				setHitBlocker( "7496" );
				nowPhase = phase.produceLevelBuildUpCharSelect;
				break;
			case phase.produceLevelBuildUpCharSelect:
				setHitBlocker( "produceButton5_execBuildup" );
				nowPhase = phase.produceLevelBuildUpStartPopup;
				break;
			case phase.produceLevelBuildUpStartPopup:
				setHitBlocker( 199, -104, 351, -180 );
				nowPhase = phase.produceLevelBuildUpOKPopup;
				break;
			case phase.produceLevelBuildUpOKPopup:
				// Clears all blockers first; the rectangle overload clears them again, so the
				// opening is replaced rather than added.
				setHitBlocker(false, string.Empty);
				setHitBlocker( 199, -59, 351, -135 );
				nowPhase = phase.produceLevelBuildUpCompose;
				break;
			case phase.produceLevelBuildUpCompose:
				setHitBlocker(false, string.Empty);
				setHitBlocker( 199, -59, 351, -135 );
				nowPhase = phase.produceLevelBuildUpComposeEnd;
				break;

			case phase.produceTierBuildUpButton:
				setHitBlocker( 199, -59, 351, -135 );
				nowPhase = phase.produceTierBuildUpPopup;
				break;
			case phase.produceTierBuildUpPopup:
				setHitBlocker( "7497" );
				nowPhase = phase.produceTierBuildUpCharSelect;
				break;
			case phase.produceTierBuildUpCharSelect:
				setHitBlocker( "produceButton5_execBuildup" );
				nowPhase = phase.produceTierBuildUpStartPopup;
				break;
			case phase.produceTierBuildUpStartPopup:
				setHitBlocker( 199, -104, 351, -180 );
				nowPhase = phase.produceTierBuildUpOKPopup;
				break;
			case phase.produceTierBuildUpOKPopup:
				setHitBlocker(false, string.Empty);
				setHitBlocker( 199, -59, 351, -135 );
				nowPhase = phase.produceTierBuildUpCompose;
				break;
			case phase.produceTierBuildUpCompose:
				setHitBlocker(false, string.Empty);
				setHitBlocker( 199, -59, 351, -135 );
				nowPhase = phase.produceTierBuildUpComposeEnd;
				break;

			case phase.produceTalk1:
				setHitBlocker( "Select2_button" );
				break;
			case phase.produceTalk2:
				break;
			case phase.produceTalk3:
				setHitBlocker( "Select1_button" );
				break;
			case phase.unitName:
				setHitBlocker( "popupOk" );
				nowPhase = phase.unitMember1;
				break;
			case phase.unitMember1:
				setHitBlocker( "member1" );
				nowPhase = phase.unitMemberSelect;
				break;
			case phase.unitMemberSelect:
				setHitBlocker( "7489" );
				nowPhase = phase.unitSave;
				break;
			case phase.unitSave:
				setHitBlocker( "unitButton_save" );
				nowPhase = phase.unitEnd;
				break;

			case phase.scout1:
			case phase.scout2:
				// scout1 and scout2 share the same target and leave nowPhase unchanged.
				setHitBlocker( "Select2_onceButton" );
				break;
			case phase.scoutEnd:
				setHitBlocker( "Select1_cancelButton" );
				nowPhase = phase.scoutResult;
				break;
			case phase.scoutResult:
				setHitBlocker( "to_main_Button" );
				break;

			case phase.officeStart:
				setHitBlocker( "officeButton_secretary" );
				break;
			}
		}

	}

	/// <summary>
	/// ヒットブロッカーの破棄.
	/// </summary>
	/// <param name="breakName">壊すブロッカーの名前(空なら全て)</param>
	public void setHitBlocker(bool breaker = false, string breakName = "") {
		// An empty list leaves nothing to destroy, whatever breakName says.
		if (hitblockerList.Count > 0) {
			// An empty name destroys every tracked breaker and empties the list; a non-empty name
			// removes only breakers whose name matches exactly.
			if (breakName == string.Empty) {
				foreach (GameObject childObj in hitblockerList) {
					Destroy(childObj);
				}
				hitblockerList.Clear();
			} else {
				// FindAll returns a separate list, so removing from hitblockerList inside the loop
				// does not disturb the iteration.
				List<GameObject> breakList = hitblockerList.FindAll(x => x.name == breakName);
				foreach (GameObject childObj in breakList) {
					hitblockerList.Remove(childObj);
					Destroy (childObj);
				}
			}
		}
	}

	/// <summary>
	/// ゲームオブジェクト名からヒットブロッカー生成.
	/// </summary>
	/// <param name="name">ゲームオブジェクト名.</param>
	public void setHitBlocker(string name) {

		// GameObject.Find returns null when no active object has that name; the GameObject
		// overload then only clears existing blockers.
		GameObject obj = GameObject.Find (name);
		setHitBlocker (obj);

	}

	/// <summary>
	/// 開いた矩形以外をヒットブロッカーで埋める.
	/// </summary>
	/// <param name="x1">左の座標.</param>
	/// <param name="y1">上の座標.</param>
	/// <param name="x2">右の座標.</param>
	/// <param name="y2">下の座標.</param>
	public void setHitBlocker(float x1 = 0, float y1 = 0, float x2 = 0,float y2 = 0) {
		// Names the breaker by joining the four coordinates as text, so 199, -59, 351, -135 gives
		// "199-59351-135"; the pieces get "_Child" appended.
		string chidObjName = x1.ToString() + y1.ToString() + x2.ToString() + y2.ToString ();
		setHitBlocker (false, string.Empty);
		List<GameObject> childObjList = new List<GameObject>();
		// Four pieces surround the opening: top and bottom span its width, and left and right span
		// the full height.
		for (int i = 0; i < 4; i++) {
			childObjList.Add (Instantiate (hitblocker) as GameObject);
		}
		// Each centre is the midpoint between an edge of the opening and the outer bound used
		// here; for 199, -59, 351, -135 the top piece centres at x 275, y 130.5 and the bottom at
		// y -227.5.
		childObjList [0].transform.position = new Vector3 (x1 + (x2-x1)/2, 320 - (320 - y1)/2, -400);					// 上
		childObjList [1].transform.position = new Vector3 (x1 + (x2-x1)/2, (-320 + y2) / 2, -400);							// 下
		childObjList [2].transform.position = new Vector3 ((-568 + x1)/2, 0, -400);							// 左
		childObjList [3].transform.position = new Vector3 (568 - (568 - x2) / 2, 0, -400);				// 右
		// Scales are the covered extents divided by 16; in the same example the top is 152/16 =
		// 9.5 wide and 379/16 = 23.6875 high, the left 767/16 = 47.9375 wide and the right 217/16
		// = 13.5625 wide.
		childObjList [0].transform.localScale = new Vector3 ((x2 - x1) / 16, (320 - y1) / 16, 1);				// 上
		childObjList [1].transform.localScale = new Vector3 ((x2 - x1) / 16, (320 + y2) / 16, 1);				// 下
		childObjList [2].transform.localScale = new Vector3 ((568 + x1) / 16, 40, 1);	// 左
		childObjList [3].transform.localScale = new Vector3 ((568 - x2) / 16, 40, 1);		// 右

		// The breaker sits over the opening itself, sized x2 - x1 by y1 - y2, so y1 must be above
		// y2 for a positive height.
		GameObject parentBreakerObj = Instantiate (hitblockerBreaker) as GameObject;
		parentBreakerObj.name = chidObjName;
		hitblockerList.Add (parentBreakerObj);
		parentBreakerObj.transform.parent = this.transform;
		parentBreakerObj.transform.position = new Vector3 (x1 + (x2 - x1) / 2, y1 + (y2 - y1) / 2, -400);
		parentBreakerObj.transform.localScale = new Vector3 (x2 - x1, y1 - y2, 1);
		foreach (GameObject childObj in childObjList) {
			childObj.transform.parent = this.transform;
			childObj.name = chidObjName + "_Child";
			// The breaker's childObj list is what ties the pieces to it.
			parentBreakerObj.GetComponent<tutorial_HtiBlockerBreaker>().childObj.Add(childObj);
		}
	}
	/// <summary>
	/// GameObjectからヒットブロッカーを生成.
	/// </summary>
	/// <param name="obj">GameObject.</param>
	public void setHitBlocker(GameObject obj) {
		CommonFunc.DebugLOG (obj != null ? obj.name : "null");
		// Any existing blockers are cleared even when obj is null.
		setHitBlocker (false, string.Empty);

		if (obj != null) {
			GameObject parentObj = obj;
			float targetOriginZ;
			// This one button records a fixed z of -101 as its original depth instead of its
			// current z.
			if (obj.name == "produceButton5_execBuildup") {
				targetOriginZ = -101;
			} else {
				targetOriginZ = obj.transform.position.z;
			}
			CommonFunc.DebugLOG (obj.name + " - z = " + targetOriginZ);
			hitblockerList.Clear ();
			// Brings the target to z -410, in front of the full-screen piece at -400; the breaker
			// goes a further 10 to -420, so it is frontmost.
			obj.transform.position = new Vector3 (obj.transform.position.x,obj.transform.position.y,-410);
			GameObject childObj = Instantiate (hitblocker) as GameObject;
			GameObject parentBreakerObj = Instantiate (hitblockerBreaker) as GameObject;
			childObj.transform.position = new Vector3 (0,0,-400);																							// 大本
			// One piece covers the whole area, giving a scale of 71 by 40.
			childObj.transform.localScale = new Vector3 (568*2 / 16, 320 * 2 / 16, 1);				// 大本
			parentBreakerObj.transform.position = obj.transform.position + new Vector3(0,0,-10);
			parentBreakerObj.transform.localScale = obj.transform.localScale;
			// Copying the target's collider centre and size makes the breaker's collider match the
			// target's clickable area; the target must have a BoxCollider.
			parentBreakerObj.GetComponent<BoxCollider>().center = obj.GetComponent<BoxCollider>().center;
			parentBreakerObj.GetComponent<BoxCollider>().size = obj.GetComponent<BoxCollider>().size;
			// The breaker receives the target and its recorded original z.
			parentBreakerObj.GetComponent<tutorial_HtiBlockerBreaker> ().targetObj = parentObj;
			parentBreakerObj.GetComponent<tutorial_HtiBlockerBreaker> ().targetOriginZ = targetOriginZ;

			parentBreakerObj.GetComponent<tutorial_HtiBlockerBreaker>().childObj.Add(childObj);
			childObj.transform.parent = this.transform;
			parentBreakerObj.transform.parent = this.transform;
			hitblockerList.Add (parentBreakerObj);
			parentBreakerObj.name = obj.name;
			childObj.name = obj.name + "_Child";
		}
	}
	#endregion
	
	/// <summary>
	/// Logindataをセーブ.
	/// </summary>
	/// <param name="inputData">Input data.</param>
	public void setLoginData(string inputData) {
		loginData = inputData;
	}

	/// <summary>
	/// チュートリアルを終了して本編へ
	/// </summary>
	/// <param name="obj">チュートリアルのオブジェクト.</param>
	public void endTutorial(GameObject obj) {
		// Returns at once; the login and scene change run as a coroutine on this object.
		StartCoroutine(endTutorialCoroutine(obj));
	}

	/// <summary>
	/// チュートリアルを判定してメイン画面に遷移する
	/// </summary>
	/// <returns>The tutorial coroutine.</returns>
	/// <param name="obj">チュートリアルのオブジェクト.</param>
	public IEnumerator endTutorialCoroutine(GameObject obj) {
		// The tutorial flags are cleared before the login, so they stay cleared even if the login
		// fails.
		GM.tutorial = false;
		GM.tutorialSwitch = false;
		GM.dayChanged = false;

		string savePath = CommonFunc.pathForDocumentsFile ("login.data");
		// The file must have at least three lines: encrypted ID, encrypted password, and
		// registered_email as text; fewer lines or a third line that is not a bool throws.
		string[] loginFile = System.IO.File.ReadAllLines (savePath);
		string loginID = CommonCrypt.DecryptString_Aes( loginFile[0], "LOGIN_DATA_KEY" );
		string loginPW = CommonCrypt.DecryptString_Aes( loginFile[1], "LOGIN_DATA_KEY" );
		GM.GM.Gamedata.registered_email = bool.Parse( loginFile[2] );
		string loginPWMD5 = CommonFunc.GetMd5Hash( loginPW );
		string loginData = "";

		// With a registered email the password is sent as an MD5 hash, otherwise as plain text, in
		// the form "id|password".
		if (GM.GM.Gamedata.registered_email) {
			loginData += loginID + "|" + loginPWMD5;
		} else {
			loginData += loginID + "|" + loginPW;
		}

		// On Android and iOS two device identifiers are appended, giving four fields.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			loginData = loginData + "|" + GM.GetUniqueId() + "|" + GM.GetRegistrationId();
		}
		
		//ネットワーク　ログイン
		yield return StartCoroutine(GM.network(Constains.networkType.postLogin, loginData));

		// On a network error nothing is written and no scene is pushed, but obj is still destroyed
		// below.
		if (!GM.getNetworkError()) {
			string[] writeData = { 
				CommonCrypt.EncryptString_Aes( loginID, "LOGIN_DATA_KEY" ), 
				CommonCrypt.EncryptString_Aes( loginPW, "LOGIN_DATA_KEY" ),
				GM.GM.Gamedata.registered_email.ToString()
			};

			// Rewrites the same three-line layout that was read above.
			System.IO.File.WriteAllLines( CommonFunc.pathForDocumentsFile("login.data"), writeData );


			// When the attendance stamp is set and count is below 28, the roll book scene is shown
			// first; otherwise the main scene.
			if (GM.GM.AttendanceInfo.stamp && GM.GM.AttendanceInfo.count < 28) {
				GM.pushLoadScene("scene_Rollbook");
			} else {
				GM.pushLoadScene("scene_Main");
			}
		}

		// Destroying the engine object here also ends any waitScriptEngine loop still waiting on
		// it.
		Object.DestroyObject (obj);
	}
}
