/*
 * Runs the rare-quest screen. Start plays background music, loads the album and character-icon
 * bundles, copies the player's units into a local dictionary and calls the rare-result request. It
 * then builds the unit slots and the party list, awaiting each step in turn, and hides the loading
 * screen last. Slot objects report unit and member picks back through selectUnit, selectUnitMember
 * and unselectUnitMember. checkStartable then either asks for confirmation or runs startQuest,
 * which posts the play request and loads the game scene. The top panel's countdown sets isEnd,
 * which turns startQuest into a reward claim through clearQuest and questClearing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class quest_rare_core : MonoBehaviour {

	private GameManager GM;
	public quest_rare_top questTop;
	public quest_rare_buttonControl buttonControl;
	public Transform partySpot;
	public Transform unitSpot;
	public GameObject partyObjectPrefab;
	public quest_unit_object[] unitObjects;
	public GameObject backScreenMask;

	/// <summary>
	/// Read from partySpot in Awake, before anything moves it, and used as the top-left cell of the
	/// party grid.
	/// </summary>
	private Vector3 listOriginPosition;
	/// <summary>
	/// Unit id chosen in selectUnit, where 0 means none. startQuest uses it as a key into unitList,
	/// so a unit's id must equal its dictionary key.
	/// </summary>
	private int nowSelectUnit = 0;
	private int nowSelectMember = 0;
	/// <summary>
	/// Local copies of the player's units, keyed as in GM.GM.UnitList.
	/// </summary>
	private Dictionary<int,Constains.unitStruct> unitList;
	[HideInInspector]
	public bool isEnd = false;

	void Awake(){

		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		backScreenMask.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
		listOriginPosition = partySpot.position;
		isEnd = false;
	}

	IEnumerator Start(){

		StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_01", true));
		yield return StartCoroutine(GM.loadAssetBundle("musicalbum.unity3d"));
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));

		unitList = new Dictionary<int,Constains.unitStruct>();
		nowSelectUnit = 0;
		foreach(int key in GM.GM.UnitList.Keys){
			Constains.unitStruct nodeSt = new Constains.unitStruct(GM.GM.UnitList[key]);
			// A unit_pos of 0 means the unit has no slot, so it takes its key. For example, key 2
			// with unit_pos 0 fills unitObjects[1].
			if(nodeSt.unit_pos == 0)
				nodeSt.unit_pos = key;

			unitList.Add(key, nodeSt);
		}

		yield return StartCoroutine(setQuestResult());
		yield return StartCoroutine(initUnit());
		yield return StartCoroutine(initRareQuest());
		GM.showFiveRocksPlacement("OnStageRare");
		GM.setLoadingScreen(false);
	}

	IEnumerator setQuestResult(){
		yield return StartCoroutine(GM.network(Constains.networkType.getQuestRareResultAll));
	}

	IEnumerator initRareQuest(){

		yield return StartCoroutine(questTop.initRareTop());
		List<Constains.questUserStruct> userList = GM.GM.Gamedata.nowRareQuest.userList;
		for(int i = 0; i < userList.Count; i++){
			GameObject member =
				Instantiate(partyObjectPrefab) as GameObject;

			member.transform.parent = partySpot;
			member.transform.position = setItemObjectPosition(i);
			// The leader type must be set before initPartyObject runs, because that method
			// branches on it.
			if(userList[i].user_id == GM.GM.Gamedata.nowRareQuest.owner_id)
				member.GetComponent<quest_rare_partyObject>().type = quest_rare_partyObject.partyType.leader;
			yield return StartCoroutine(member.GetComponent<quest_rare_partyObject>().initPartyObject(userList[i], i));
		}
		// Up to 12 members (three rows of four) fit without scrolling. For 20 members, 20 / 4 is 5
		// rows in integer division. The collider becomes 625 high and centred at -312, and
		// limitYEnd becomes limitYStart + 500, clamped to 0..30000.
		if(userList.Count > 12){
			partySpot.GetComponent<BoxCollider>().size = new Vector3(1100, Mathf.FloorToInt(userList.Count / 4) * 125, 1);
			partySpot.GetComponent<BoxCollider>().center = new Vector3(530, -(Mathf.FloorToInt(userList.Count / 4) * 125) / 2);
			partySpot.GetComponent<SmoothMove>().limitXStart = -540;
			partySpot.GetComponent<SmoothMove>().limitXEnd = -540;
			partySpot.GetComponent<SmoothMove>().limitYStart = partySpot.transform.position.y;
			partySpot.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(partySpot.GetComponent<SmoothMove>().limitYStart + ((Mathf.FloorToInt(userList.Count / 4) - 1) * 125), 0, 30000);
		}

		// The next-stage button appears only for the quest owner, and only when the current rank
		// reaches a NEXT reward tier.
		if(GM.GM.User.user_id == GM.GM.Gamedata.nowRareQuest.owner_id && checkNextStage())
			StartCoroutine(buttonControl.setNextButton(true));
	}

	/// <summary>
	/// Only unit keys 1 to 3 are read. Each unit fills the slot given by its unit_pos, so key 1
	/// with unit_pos 3 fills unitObjects[2]. Slots left unmarked are hidden. dochargeUnitMental
	/// runs this again to refresh the slots.
	/// </summary>
	IEnumerator initUnit(){

		int[] initUnitList = new int[3];
		for(int i = 0; i < 3; i++){
			if(unitList.ContainsKey(i+1)){
				yield return StartCoroutine(unitObjects[unitList[i+1].unit_pos-1].initUnitObject(unitList[i+1]));
				initUnitList[unitList[i+1].unit_pos-1] = 1;
			}
		}
		for(int i = 0; i < 3; i++){
			if(initUnitList[i] == 0){
				unitObjects[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Four columns 270 apart, with rows 115 lower each. For i = 5 that is column 1, row 1:
	/// origin.x + 270, origin.y - 115. The Vector2 result sets z to 0.
	/// </summary>
	private Vector2 setItemObjectPosition(int i){

		int x = 0;
		int y = 0;
		x = Mathf.FloorToInt(listOriginPosition.x) + ((i % 4) * 270);
		y = Mathf.FloorToInt(listOriginPosition.y) - (Mathf.FloorToInt(i / 4) * 115);
		return new Vector2(x, y);
	}

	public void selectUnit(int unitNumber){

		// Highlights the slot whose unit_id matches, clears every other slot including empty ones,
		// then checks with confirmation enabled.
		nowSelectUnit = unitNumber;
		for(int i = 0; i < 3; i++){
			if(unitList.ContainsKey(i+1)){
				if(unitNumber == unitList[i+1].unit_id)
					unitObjects[unitList[i+1].unit_pos-1].setSelect(true);
				else
					unitObjects[unitList[i+1].unit_pos-1].setSelect(false);
			}
			else
				unitObjects[i].setSelect(false);
		}
		checkStartable(true);
	}

	public void checkStartable(bool check = false){

		// Acts only when a unit is chosen, starting is not already enabled and the quest has not
		// ended.
		if(nowSelectUnit != 0 && !buttonControl.startable && !isEnd){
			Constains.questUserStruct node = GM.GM.Gamedata.nowRareQuest.userList.Find(x => x.user_id == GM.GM.User.user_id);
			// A player who already has a score gets a warning popup when check is true, and its OK
			// action is named quest_rare_checked. With check false, or with no score yet, the
			// quest starts directly.
			if(node.score > 0){
				if(check){
					GameObject popup =
						Instantiate(GM.popupPrefab) as GameObject;
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_3"), "quest_rare_checked");
				}
				else
					StartCoroutine(startQuest());
			}
			else
				StartCoroutine(startQuest());
		}
	}

	public IEnumerator startQuest(){

		// Once the timer has ended, pressing start claims the reward instead of playing.
		if(isEnd){
			StartCoroutine(buttonControl.setUnitButton(false));
			clearQuest(true);
		}
		else{
			// If the unit lacks mental, the player is told either that no MT item is left or
			// offered to use one through the chargeunitmental_rare action.
			if(unitObjects[unitList[nowSelectUnit].unit_pos-1].checkUnitMental()){

				yield return StartCoroutine(GM.network(Constains.networkType.postQuestPlayRare, nowSelectUnit.ToString()));
				// The scene changes only when the play request succeeded, with auto play off and
				// the chosen unit stored for the game scene.
				if(!GM.getNetworkError()){
					GM.GM.Gamedata.isAuto = false;
					GM.GM.Gamedata.now_select_unit = nowSelectUnit;
					GM.loadScene("scene_Quest_Game");
				}
			}
			else{
				Constains.itemStruct item = GM.GM.itemList.Find(x => x.type == "MT");
				if(item.quantity < 1){
					GameObject popup =
						Instantiate(GM.popupPrefab) as GameObject;
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questNormal_6"));
				}
				else{
					GameObject popup =
						Instantiate(GM.popupPrefab) as GameObject;
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questNormal_4"), "chargeunitmental_rare");
				}
			}
		}
	}

	public void selectUnitMember(int memberNumber){

		// The chosen card is mirrored into Gamedata.now_select_card, and the mask is shown behind
		// the raised member.
		nowSelectMember = memberNumber;
		GM.GM.Gamedata.now_select_card = memberNumber;
		setScreenMask(true);
	}

	public void unselectUnitMember(){

		for(int i = 0; i < 3; i++){
			unitObjects[i].unselectUnitMember();
		}
		setScreenMask(false);
		nowSelectMember = 0;
		GM.GM.Gamedata.now_select_card = 0;
	}

	/// <summary>
	/// The sprite and the collider are switched together, so the mask both dims the screen and
	/// blocks taps on what lies behind it.
	/// </summary>
	public void setScreenMask(bool onoff){

		if(onoff){
			backScreenMask.GetComponent<SpriteRenderer>().enabled = true;
			backScreenMask.GetComponent<BoxCollider>().enabled = true;
		}
		else{
			backScreenMask.GetComponent<SpriteRenderer>().enabled = false;
			backScreenMask.GetComponent<BoxCollider>().enabled = false;
		}
	}

	/// <summary>
	/// True brings the unit panel to x 0 and pushes the party list to 1000. False moves the units
	/// to 1500 and returns the list to -540, its scroll x limit. The loading screen covers the
	/// button change.
	/// </summary>
	public IEnumerator changeWindows(bool onoff){

		yield return null;
		GM.setLoadingScreen(true);
		if(onoff){
			unitSpot.position = new Vector3(0, unitSpot.position.y);
			partySpot.position = new Vector3(1000, partySpot.position.y);
		}
		else{
			unitSpot.position = new Vector3(1500, unitSpot.position.y);
			partySpot.position = new Vector3(-540, partySpot.position.y);
		}
		yield return StartCoroutine(buttonControl.setUnitButton(onoff));
		GM.setLoadingScreen(false);
	}

	/// <summary>
	/// True claims the reward on the server using rare_gid. False only shows the questRare_2 popup
	/// and turns the unit button off.
	/// </summary>
	public void clearQuest(bool network){

		if(network)
			StartCoroutine(questClearing(GM.GM.Gamedata.nowRareQuest.rare_gid.ToString()));
		else{
			GameObject popup =
				Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_2"));
			StartCoroutine(buttonControl.setUnitButton(false));
		}
	}

	public IEnumerator questClearing(string gid){

		yield return StartCoroutine(GM.network(Constains.networkType.postQuestReceiveRare, gid));

		if(!GM.getNetworkError()){
			StartCoroutine(buttonControl.setUnitButton(false));
			GameObject popup;
			// Any value other than "true" falls to the rank message. Ranks D and F use questRare_7
			// and all others use questRare_1, with the rank passed as the format argument. Both
			// popups lead back through common_SceneBack.
			switch(GM.GM.Gamedata.next_quest){
			case "true":
				{
					popup =
						Instantiate(GM.popupPrefab) as GameObject;
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_2"), "common_SceneBack");
				}
				break;
			case "false":
			default:
				{
					popup =
						Instantiate(GM.popupPrefab) as GameObject;
					if(GM.GM.Gamedata.nowRareQuest.rank.ToUpper() != "D" && GM.GM.Gamedata.nowRareQuest.rank.ToUpper() != "F")
						popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_1", GM.GM.Gamedata.nowRareQuest.rank), "common_SceneBack");
					else
						popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_7", GM.GM.Gamedata.nowRareQuest.rank), "common_SceneBack");
				}
				break;
			}
			// The cancel button is hidden, so OK is the only choice.
			popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
		}
	}

	public void chargeUnitMental(){

		StartCoroutine(dochargeUnitMental());
	}

	private IEnumerator dochargeUnitMental(){

		yield return null;
		Constains.itemStruct item = GM.GM.itemList.Find(x => x.type == "MT");

		// Uses the MT item on the chosen unit. On success it logs the item event and rebuilds the
		// slots so the new mental shows.
		yield return StartCoroutine(GM.network(Constains.networkType.postUseItem, item.item_id.ToString(), nowSelectUnit.ToString()));

		if(!GM.getNetworkError()){
			GM.sendFiveRocksItemEvent(item.shop_item_id, true);
			yield return StartCoroutine(initUnit());
			GameObject popup =
				Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questNormal_5"));
		}
	}

	/// <summary>
	/// Checks the B, A and S tiers in that order, and the first tier whose type is NEXT decides the
	/// result. For example, with rewardB NEXT and rank A the result is true. With rewardA NEXT and
	/// rank B the result is false.
	/// </summary>
	private bool checkNextStage(){

		bool check = false;
		if(GM.GM.Gamedata.nowRareQuest.rewardB_type == "NEXT"){
			if(GM.GM.Gamedata.nowRareQuest.rank == "B" ||
				GM.GM.Gamedata.nowRareQuest.rank == "A" ||
				GM.GM.Gamedata.nowRareQuest.rank == "S")

				check = true;
		}
		else if(GM.GM.Gamedata.nowRareQuest.rewardA_type == "NEXT"){
			if(GM.GM.Gamedata.nowRareQuest.rank == "A" ||
				GM.GM.Gamedata.nowRareQuest.rank == "S")

				check = true;
		}
		else if(GM.GM.Gamedata.nowRareQuest.rewardS_type == "NEXT"){
			if(GM.GM.Gamedata.nowRareQuest.rank == "S")
				check = true;
		}
		return check;
	}
}
