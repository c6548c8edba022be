/*
 * Runs the unit-editing screen. The saved units in GM.GM.UnitList are copied into a local working
 * dictionary, edits such as swapping, adding and removing units and members change only that copy,
 * and saving writes it back. Nearly every edit ends in initUnit, which redraws the three unit
 * slots and reapplies the current selection. It also calls buttonControl.moveSavePosition with
 * true when the copy differs from the saved list and false when it matches. The card list is
 * filtered and sorted here and shared with unit_characterList, which builds its rows from it.
 * Units are found by unit_id through findUnitKey, and each sits in display slot unit_pos 1..3.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class unit_core : MonoBehaviour {
	GameManager GM;
	public GameObject commonPopupPrefab;
	public GameObject unitRandomNamePrefab;
	public unit_characterList characterList;
	public unit_button_control buttonControl;
	public unit_object_core[] unitObjects;
	public unit_deletearea unitDeleteArea;
	public unit_deletearea unitMemberDeleteArea;
	/// <summary>
	/// Working copy of the units. Start and makeUnitNameInput key it by unit_id, and
	/// cancelUnitListEdit keys it by the saved list's keys. findUnitKey maps a unit_id to its key.
	/// </summary>
	Dictionary<int, Constains.unitStruct> unitList;
	Dictionary<int, Constains.unitStruct> unitList_origin;
	[HideInInspector]
	public List<Constains.cardStruct> cardList;
	[HideInInspector]
	public int currentUnit;
	[HideInInspector]
	public Constains.cardStruct currentMember;
	/// <summary>
	/// The current selection, as a unit_id and a member slot 1..3. A value of 0 means nothing is
	/// selected, and initUnit passes it on to selectUnitMember, which then clears the highlights.
	/// </summary>
	int nowSelectUnit;
	int nowSelectMember;
	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
	}
	/// <summary>
	/// Order matters here. Cards are copied, then filtered to character_id below 900, and the first
	/// one left becomes the default selection, so at least one must remain. The icon bundle loads
	/// before units are drawn, and the list is sorted before the character list reads it.
	/// </summary>
	IEnumerator Start () {
		StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_05", true));
		cardList = new List<Constains.cardStruct>(GM.GM.CardList);

		unitList = new Dictionary<int, Constains.unitStruct>();
		cardList = cardList.FindAll(x=>x.character_id < 900);
		nowSelectUnit = 0;
		nowSelectMember = 0;
		GM.GM.Gamedata.now_select_card = cardList[0].id;
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
		foreach(int key in GM.GM.UnitList.Keys){
			Constains.unitStruct nodeSt = new Constains.unitStruct(GM.GM.UnitList[key]);
			// A stored position of 0 means unset, so the unit falls back to the slot equal to its
			// dictionary key.
			if(nodeSt.unit_pos == 0){
				nodeSt.unit_pos = key;
			}
			unitList.Add(nodeSt.unit_id, nodeSt);
		}
		yield return StartCoroutine(initUnit());
		
		cardList = CommonCardlistSort.sort(cardList, GM.GM.UnitList, new Constains.sortType[3]{GM.GM.Gamedata.firstSort, GM.GM.Gamedata.secondSort, GM.GM.Gamedata.thirdSort});
		
		yield return StartCoroutine(characterList.initCharacterList());
		
		GM.showFiveRocksPlacement("OnUnit");
		GM.setLoadingScreen(false);
	}
	/// <summary>
	/// Each unit under keys 1..3 is drawn into unitObjects[unit_pos - 1], and that slot is marked
	/// as used. Every slot left unmarked is drawn as an empty unit. For example, one unit with
	/// unit_pos 3 fills index 2 and leaves slots 1 and 2 empty. type decides how selectUnitMember
	/// syncs the list.
	/// </summary>
	IEnumerator initUnit(string type = null){
		int[] initUnitList = new int[3];
		for(int i = 0; i < 3; i++){
			if(unitList.ContainsKey(i + 1)){
				yield return StartCoroutine(unitObjects[unitList[i + 1].unit_pos - 1].initUnitObject(unitList[i + 1]));
				initUnitList[unitList[i + 1].unit_pos - 1] = 1;
			}
		}
		for(int i = 0; i < 3; i++){
			if(initUnitList[i] == 0){
				unitObjects[i].initEmptyUnit(i + 1);
			}
		}
		selectUnitMember(nowSelectUnit, nowSelectMember, type);
		if(compareUnitList(unitList, GM.GM.UnitList)){
			StartCoroutine(buttonControl.moveSavePosition(false));
		}else{
			StartCoroutine(buttonControl.moveSavePosition(true));
		}
		
		yield return null;
	}
	/// <summary>
	/// Lists count as equal only if each key 1..3 is present in both or absent in both, and each
	/// present unit has the same unit_pos and the same card in member slots 1..3. Names are not
	/// compared.
	/// </summary>
	protected bool compareUnitList(Dictionary<int, Constains.unitStruct> list1, Dictionary<int, Constains.unitStruct> list2){
		for(int i = 1; i <= 3; i++){
			if(list1.ContainsKey(i) == list2.ContainsKey(i)){
				if(list1.ContainsKey(i)){
					for(int j = 1; j <= 3; j++){
						if(list1[i].unit_pos != list2[i].unit_pos){
							return false;
						}
						if(list1[i].memberList[j] != list2[i].memberList[j]){
							return false;
						}
					}					
				}
			}else{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// A unitID of 0, or an id with no unit, clears every highlight and the list selection.
	/// Otherwise it records the selection in the game data and highlights only the member at the
	/// unit's display slot and memberNum. For a non-empty member it also calls changeSelect, unless
	/// the call came from a unit swap or a cancel, and scrolls the list only for member selection
	/// or member swap.
	/// </summary>
	public void selectUnitMember(int unitID, int memberNum, string type = null){
		if(unitID == 0 || findUnitKey(unitID) == 0){
			foreach(unit_object_core unit in unitObjects){
				foreach(unit_object_member member in unit.memberSet){
					member.objectSelect(false);
				}
			}
			characterList.unSelectMember();
		}else{
			nowSelectUnit = unitID;
			nowSelectMember = memberNum;
			GM.GM.Gamedata.now_select_unit = unitID;
			GM.GM.Gamedata.now_select_card = unitList[findUnitKey(unitID)].memberList[memberNum];
			int unitPos = unitList[findUnitKey(unitID)].unit_pos;
			for(int i = 1; i <= 3; i++){
				for(int j = 1; j <= 3; j++){
					if(i == unitPos && j == memberNum){
						unitObjects[i - 1].memberSet[j - 1].objectSelect(true);
						if(unitList[findUnitKey(unitID)].memberList[j] != 0 ){
							if(type != "changeUnit" && type != "cancelUnitListEdit"){
								StartCoroutine(characterList.changeSelect(unitList[findUnitKey(unitID)].memberList[memberNum].ToString()));
							}
							if(type == "selectUnitMember" || type == "changeUnitMember"){
								characterList.moveSelectedMember(unitList[findUnitKey(unitID)].memberList[memberNum].ToString());
							}
						}
					}else{
						unitObjects[i - 1].memberSet[j - 1].objectSelect(false);
					}
				}				
			}
		}
		if(GM.tutorial){
			if(GM.TM.nowPhase == tutorialManager.phase.unitMemberSelect ){
				GM.TM.setHitBlocker(GM.TM.nowPhase);
			}
		}
	}
	public IEnumerator unselectUnitMember(){
		nowSelectMember = 0;
		nowSelectUnit = 0;
		yield return StartCoroutine(initUnit());
	}
	/// <summary>
	/// Swaps the cards held in two member slots of one unit. For example, slots 1 and 3 holding 10
	/// and 0 become 0 and 10.
	/// </summary>
	public IEnumerator changeUnitMember(int unit, int member1, int member2){
		int temp = 0;
		temp = unitList[findUnitKey(unit)].memberList[member1];
		unitList[findUnitKey(unit)].memberList[member1] = unitList[findUnitKey(unit)].memberList[member2];
		unitList[findUnitKey(unit)].memberList[member2] = temp;
		yield return StartCoroutine(initUnit("changeUnitMember"));
	}
	/// <summary>
	/// When both slots hold units, their unit_pos values are exchanged. When one slot is empty, the
	/// existing unit takes that slot's position. Changed entries are removed and re-added under
	/// their unitID keys before the redraw.
	/// </summary>
	public IEnumerator changeUnit(unit_object_core unit1, unit_object_core unit2){
		
		if(unitList.ContainsKey(unit1.unitID) && unitList.ContainsKey(unit2.unitID)){
			Constains.unitStruct unit1St = unitList[findUnitKey(unit1.unitID)];
			Constains.unitStruct unit2St = unitList[findUnitKey(unit2.unitID)];
			unitList.Remove(unit1.unitID);
			unitList.Remove(unit2.unitID);
			int unit1Pos = unit1St.unit_pos;
			unit1St.unit_pos = unit2St.unit_pos;
			unit2St.unit_pos = unit1Pos;
			unitList.Add(unit1.unitID, unit1St);
			unitList.Add(unit2.unitID, unit2St);
			yield return StartCoroutine(initUnit("changeUnit"));
		}else if(!unitList.ContainsKey(unit2.unitID)){
			Constains.unitStruct unit1St = new Constains.unitStruct(unitList[findUnitKey(unit1.unitID)]);
			unitList.Remove(unit1.unitID);
			unit1St.unit_pos = unit2.unitPos;
			unitList.Add(unit1.unitID, unit1St);
			yield return StartCoroutine(initUnit("changeUnit"));
		}else if(!unitList.ContainsKey(unit1.unitID)){
			Constains.unitStruct unit2St = new Constains.unitStruct(unitList[findUnitKey(unit2.unitID)]);
			unitList.Remove(unit2.unitID);
			unit2St.unit_pos = unit1.unitPos;
			unitList.Add(unit2.unitID, unit2St);
			yield return StartCoroutine(initUnit("changeUnit"));
		}
	}
	/// <summary>
	/// Returns false if card member shares a character_id with a card in any other member slot of
	/// the unit stored under key unitID, so one character can't appear twice in a unit. The slot
	/// memberID being replaced is skipped in this check.
	/// </summary>
	public bool checkUnitMember(int unitID, int memberID, int member){
		foreach(KeyValuePair<int, Constains.unitStruct> node in unitList){
			Constains.unitStruct unitSt = node.Value;
			foreach(KeyValuePair<int, int> memberNode in unitSt.memberList){
				if(node.Key == unitID && memberNode.Key != memberID){
					Constains.cardStruct card_memberNode = GM.GM.CardList.Find(x=>x.id == memberNode.Value);
					int cardChar_MemberNode = card_memberNode.character_id;
					Constains.cardStruct card_member = GM.GM.CardList.Find(x=>x.id == member);
					
					if(cardChar_MemberNode == card_member.character_id){
						return false;
					}
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Acts only when a unit and a slot are selected and the card passes the duplicate-character
	/// check. Otherwise it does nothing, not even a redraw.
	/// </summary>
	public IEnumerator insertMember(int member){
		if(nowSelectUnit != 0 && nowSelectMember != 0 && checkUnitMember(nowSelectUnit, nowSelectMember, member)){
			unitList[findUnitKey(nowSelectUnit)].memberList[nowSelectMember] = member;
			yield return StartCoroutine(initUnit());
		}
	}
	public void deleteAreaSwitch(bool v){
		unitDeleteArea.showArea(v);
	}
	/// <summary>
	/// An unknown unit_id maps to key 0, and Dictionary.Remove on a missing key changes nothing.
	/// </summary>
	public IEnumerator deleteUnit(int unitID){
		unitList.Remove(findUnitKey  (unitID));
		yield return StartCoroutine(initUnit());
	}
	public IEnumerator deleteMember(int unitID, int memberNum){
		unitList[findUnitKey(unitID)].memberList[memberNum] = 0;
		yield return StartCoroutine(initUnit());
	}
	/// <summary>
	/// Replaces the shared cardList with a newly sorted list. sortingList then reads unit.cardList
	/// again and reorders the rows to match.
	/// </summary>
	public void sortCardList(){
		GM.AM.PlayAudioOnce("SE_SYSTEM_05",false);
		GM.SetOption(false);
		cardList = CommonCardlistSort.sort(cardList, GM.GM.UnitList, new Constains.sortType[3]{GM.GM.Gamedata.firstSort, GM.GM.Gamedata.secondSort, GM.GM.Gamedata.thirdSort});
			characterList.sortingList();
	}
	/// <summary>
	/// Saving needs at least one unit. Each unit's members are first shifted toward slot 1: the
	/// inner pass moves the card in slot j+1 into an empty slot j, and the outer loop runs that
	/// pass twice. For example, [0, 0, 7] becomes [0, 7, 0] and then [7, 0, 0].
	/// </summary>
	public IEnumerator saveUnitList(){
		if(unitList.Count == 0){
			CommonFunc.DebugLOG("no-unit");
		}else{
			bool noleader = true;
			foreach(int unitKey in unitList.Keys){
				//멤버 옮기기
				for(int i = 1; i < 3; i++){
					for(int j = 1; j < 3 ; j++){
						if(this.unitList[unitKey].memberList[j] == 0){
							if(unitList[unitKey].memberList[j+1] != 0){
								unitList[unitKey].memberList[j] = unitList[unitKey].memberList[j+1];
								unitList[unitKey].memberList[j+1] = 0;
							}
						}
					}
					if(unitList[unitKey].unit_pos == 1){
						noleader = false;
					}
				}
			}
			// A unit in display slot 1 counts as the leader. If there is none, the units under
			// keys 1..3 are renumbered to positions 1, 2 and 3 in key order, so keys 2 and 3 get
			// positions 1 and 2.
			if(noleader){
				int tempPos = 1;
				for(int i = 1; i <= 3; i++){
					if(unitList.ContainsKey(i)){
						Constains.unitStruct tempSt = new Constains.unitStruct(unitList[i]);
						tempSt.unit_pos = tempPos ++;
						unitList[i] = tempSt;
					}
				}
			}
			// The saved list is rebuilt from entries made with the unitStruct copy constructor and
			// sent with postMakeUnits. After that, the row tags are refreshed, the selection is
			// cleared and the screen is redrawn.
			GM.GM.UnitList = new Dictionary<int, Constains.unitStruct>();
			foreach(int unitKey in unitList.Keys){
				GM.GM.UnitList.Add(unitKey, new Constains.unitStruct(unitList[unitKey]));
			}
			yield return StartCoroutine(GM.network( Constains.networkType.postMakeUnits));
			characterList.SetUnitTag();
			nowSelectMember = 0;
			nowSelectUnit = 0;
			yield return StartCoroutine( initUnit());
		}
	}
	/// <summary>
	/// Discards edits by rebuilding the working copy from the saved list, with the same unit_pos
	/// fallback as Start. The selection values are kept, and the list selection is not re-synced.
	/// </summary>
	public IEnumerator cancelUnitListEdit(){
		unitList = new Dictionary<int, Constains.unitStruct>();
		foreach(int key in GM.GM.UnitList.Keys){
			Constains.unitStruct nodeSt = new Constains.unitStruct(GM.GM.UnitList[key]);
			if(nodeSt.unit_pos == 0){
				nodeSt.unit_pos = key;
			}
			unitList.Add(key, nodeSt);
		}
		yield return StartCoroutine(initUnit("cancelUnitListEdit"));
	}
	
	/// <summary>
	/// The JP region opens the random-name popup, and other regions open a text-input popup. Both
	/// carry the target slot as a string, which makeUnitNameInput parses back.
	/// </summary>
	public IEnumerator makeUnit(int unitPos){
		
		if(GM.region == Constains.regionCode.JP){
			GameObject popup = (GameObject)Instantiate(unitRandomNamePrefab);
			popup.GetComponent<unit_nameselectPopup>().initCheckPopup(unitList, unitPos.ToString());
		}else{
			GameObject popup = (GameObject)Instantiate(commonPopupPrefab);
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.InputText, "warning", StringManager.getString("unit_0"), "inputunitname", unitPos.ToString());
		}
		
		if(GM.tutorial){
			GM.TM.setHitBlocker(GM.TM.nowPhase);			
		}		
		yield return null;
	}
	
	/// <summary>
	/// A name containing a banned word shows an OK-only warning, and no unit is made.
	/// </summary>
	public void unitNameCheck(string unitPosString, string unitName){
		if(GM.CheckBannedWordContain(unitName)){
			GameObject popup = (GameObject)Instantiate(GM.popupPrefab);
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",StringManager.getString("common_11"));
			popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
		}else{
			StartCoroutine(makeUnitNameInput(unitPosString, unitName));
		}
		
	}
	
	/// <summary>
	/// The new unit takes the lowest free id in 1..3 as both its key and unit_id, and starts with
	/// three empty member slots. If all three ids are taken, the id is 0. unitPosString must be an
	/// integer string, or int.Parse throws.
	/// </summary>
	public IEnumerator makeUnitNameInput(string unitPosString, string unitName){
		int unitNum = int.Parse(unitPosString);
		Constains.unitStruct unitSt = new Constains.unitStruct();
		unitSt.unit_id = findUnDefineUnitID();
		unitSt.unit_pos = int.Parse(unitPosString);
		unitSt.name = unitName;
		unitSt.memberList = new Dictionary<int, int>();
		unitSt.memberList.Add(1,0);
		unitSt.memberList.Add(2,0);
		unitSt.memberList.Add(3,0);
		unitList.Add(unitSt.unit_id, unitSt);
		
		yield return StartCoroutine(initUnit());
		if(GM.tutorial){
			if(GM.TM.nowPhase == tutorialManager.phase.unitMember1){
				GM.TM.setHitBlocker(GM.TM.nowPhase);
			}			
		}
		yield return null;
	}
	
	/// <summary>
	/// Returns the first key in 1..3 that isn't in unitList, or 0 when all three are used.
	/// </summary>
	public int findUnDefineUnitID(){
		for(int i = 1; i <= 3; i++){
			if(!unitList.ContainsKey(i)){
				CommonFunc.DebugLOG("undefiend key : " + i);
				return i;
			}
		}
		return 0;
	}
	/// <summary>
	/// Scans linearly for the key whose unit has this unit_id. A result of 0 means not found, and
	/// callers use it as the no-unit marker.
	/// </summary>
	public int findUnitKey(int unitID){
		foreach(int key in unitList.Keys){
			Constains.unitStruct item = unitList[key];
			if(item.unit_id == unitID){
				return key;
			}
		}
		return 0;
	}
}
