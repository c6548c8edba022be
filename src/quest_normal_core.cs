/*
 * Controls the normal-quest setup screen. The player picks one of three unit slots and a music
 * track, and the quest starts once both are picked. Start copies the unit list from shared data,
 * fills the three unit slots, and builds the music list. The unit panel and the music panel take
 * turns on screen through changeWindows. Selection state is held in nowSelectUnit, nowSelectMember
 * and nowSelectMusic, where 0 means nothing is selected. checkStartable launches startQuest once a
 * unit and a music track are both set. startQuest either loads the game scene or shows an AP or
 * mental-recharge popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class quest_normal_core : MonoBehaviour {
	private GameManager GM;
	
	public quest_normal_top questTop;
	public quest_normal_buttonControl buttonControl;
	public Transform unitSpot;
	public Transform musicSpot;
	public quest_unit_object[] unitObjects;
	public quest_normal_music_core musicSelect;
	public GameObject backScreenMask;
	public GameObject pointChargePopup;
	
	private int nowSelectUnit;
	private int nowSelectUnitPos;
	private int nowSelectMember;
	private int nowSelectMusic;

	/// <summary>
	/// A copy of the shared unit list keyed by unit number. A unit_pos of 0 is replaced by the key,
	/// so each entry maps to slot unit_pos-1.
	/// </summary>
	private Dictionary<int, Constains.unitStruct> unitList;
		
	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		
		backScreenMask.GetComponent<SpriteRenderer>().color = new Color(1.0f,1.0f,1.0f,0.5f);
	}
	
	// Use this for initialization
	IEnumerator Start () {
		StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_01", true));
		yield return StartCoroutine(GM.loadAssetBundle("musicalbum.unity3d"));
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
		
		unitList = new Dictionary<int, Constains.unitStruct>();
		nowSelectUnit = 0;
		nowSelectMember = 0;
		
		// Each unit is copied into a new unitStruct. Filling in unit_pos therefore changes only
		// this screen's copy, not GM.GM.UnitList.
		foreach(int key in GM.GM.UnitList.Keys){
			Constains.unitStruct nodeSt = new Constains.unitStruct(GM.GM.UnitList[key]);
			if(nodeSt.unit_pos == 0){
					nodeSt.unit_pos = key;
			}
			unitList.Add(key, nodeSt);
		}
		
		questTop.initTop(true);
		
		yield return StartCoroutine(initUnit());
		yield return StartCoroutine(musicSelect.initMusics());

		GM.setLoadingScreen(false);
	}
	
	/// <summary>
	/// Only keys 1 to 3 are read, and each unit_pos must be 1 to 3. For example, unit 1 with
	/// unit_pos 3 fills slot 2. Any slot that no unit claimed is then set up as empty. This also
	/// runs again after a mental recharge.
	/// </summary>
	private IEnumerator initUnit(){
		int[] initUnitList = new int[3];
		for(int i = 0 ; i < 3 ; i ++){
			if(unitList.ContainsKey(i + 1)){
				yield return StartCoroutine(unitObjects[unitList[i+1].unit_pos-1].initUnitObject(unitList[i+1]));
				initUnitList[unitList[i+1].unit_pos-1] = 1;
			}
		}
		
		for(int i = 0 ; i < 3 ; i ++){
			if(initUnitList[i] == 0) {
				unitObjects[i].initEmptyUnit();
			}
		}
	}
	
	public void setScreenMask(bool onoff){
		if(onoff==true){
			backScreenMask.GetComponent<SpriteRenderer>().enabled = true;
			backScreenMask.GetComponent<BoxCollider>().enabled = true;
		} else {
			backScreenMask.GetComponent<SpriteRenderer>().enabled = false;
			backScreenMask.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	public void selectUnitMember(int memberNumber){
		nowSelectMember = memberNumber;
		GM.GM.Gamedata.now_select_card = memberNumber;
		setScreenMask(true);
	}
	
	public void unselectUnitMember(){
		for(int i = 0 ; i < 3 ; i ++){
			unitObjects[i].unselectUnitMember();
		}
		setScreenMask(false);
		nowSelectMember = 0;
		GM.GM.Gamedata.now_select_card = 0;
	}
	
	/// <summary>
	/// A slot is highlighted when its unit's unit_pos equals unitNumber, and slots with no unit are
	/// cleared. The quest may start right away if a music track is already chosen.
	/// </summary>
	public void selectUnit(int unitNumber){
		nowSelectUnit = unitNumber;
		for(int i = 0 ; i < 3 ; i ++){
			if(unitList.ContainsKey(i + 1)) {
				if(unitNumber == unitList[i+1].unit_pos){
					unitObjects[unitList[i+1].unit_pos-1].setSelect(true);
				} else {
					unitObjects[unitList[i+1].unit_pos-1].setSelect(false);
				}
			} else {
				unitObjects[i].setSelect(false);
			}
		}
		checkStartable();
	}
	
	/// <summary>
	/// Choosing a track switches the view back to the unit panel (changeWindows(false)). It does
	/// not call checkStartable; that happens the next time selectUnit runs.
	/// </summary>
	public void selectMusic(int musicNumber){
		nowSelectMusic = musicNumber;
		Constains.questMusicStruct music = GM.GM.questMusicList.Find(x => x.music_id == musicNumber);
		StartCoroutine(questTop.initMusic(music));
		StartCoroutine(changeWindows(false));
	}
	
	/// <summary>
	/// Clears every selection and returns to the music panel. changeWindows is not awaited, and it
	/// waits one frame before turning the loading screen on, so its own toggle happens after this
	/// method has already hidden the loading screen.
	/// </summary>
	public IEnumerator cancelSelection(){
		yield return null;
		GM.setLoadingScreen(true);
		
		questTop.cancelSelect();
		for(int i = 0; i < 3; i++ ){
			unitObjects[i].unselectUnitMember();
			unitObjects[i].setSelect(false);
		}
		musicSelect.unselectMusicItem();
		nowSelectUnit = 0;
		nowSelectMember = 0;
		nowSelectMusic = 0;
		
		StartCoroutine(buttonControl.setStartButton(false));
		yield return StartCoroutine(buttonControl.switchUnitAlbumButton(true));
		StartCoroutine(changeWindows(true));
		
		GM.setLoadingScreen(false);
	}
	
	public IEnumerator changeWindows(bool onoff){
		yield return null;
		GM.setLoadingScreen(true);
		// true moves the music list to x -500 and the unit panel off screen to 1300. false moves
		// the unit panel to x 0 and the music list to 1000.
		if(onoff==true){
			unitSpot.position = new Vector3(1300.0f,unitSpot.position.y);
			musicSpot.position = new Vector3(-500.0f, musicSpot.position.y);
		} else {
			unitSpot.position = new Vector3(0.0f,unitSpot.position.y);
			musicSpot.position = new Vector3(1000.0f, musicSpot.position.y);
		}
		questTop.initTop(onoff);
		yield return StartCoroutine(buttonControl.switchUnitAlbumButton(onoff));
		GM.setLoadingScreen(false);
		
		if(GM.tutorial){
			StartCoroutine(GM.TM.StartTutorialEngine(tutorialManager.phase.quest3));
		}
		
	}

	public void checkStartable(){
		if(nowSelectUnit != 0 && nowSelectMusic != 0){
			StartCoroutine(startQuest());
		}
	}
	
	public IEnumerator startQuest(){
		// startQuest looks up unitList by nowSelectUnit and checks the mental of that unit's slot.
		// In the tutorial, the tutorial scene loads even if the request reported a network error.
		// Outside the tutorial, a network error keeps the player on this screen.
		if(unitObjects[unitList[nowSelectUnit].unit_pos-1].checkUnitMental()){
			if(GM.GM.Gamedata.nowNormalQuest.ap_cost > GM.GM.User.ap){
				GameObject popup = Instantiate(pointChargePopup) as GameObject;
				StartCoroutine(popup.GetComponent<CommonPointChargePopup>().initPointChargePopup(1,"AP"));
			} else {
				yield return StartCoroutine(GM.network(Constains.networkType.postQuestPlayNormal,nowSelectUnit.ToString(),nowSelectMusic.ToString()));
				if(GM.tutorial == false){
					if(GM.getNetworkError() == false){
						GM.sendFiveRocksValueEvent("AP","Stage",GM.GM.Gamedata.nowNormalQuest.ap_cost, true);
						GM.GM.Gamedata.isAuto = false;
						GM.GM.Gamedata.now_select_unit = nowSelectUnit;
						GM.loadScene("scene_Quest_Game");
					}
				} else {
					GM.GM.Gamedata.isAuto = false;
					GM.GM.Gamedata.now_select_unit = nowSelectUnit;
					GM.loadScene("scene_Quest_Game_Tutorial");
				}
			}
		} else {
			// The first item of type "MT" is used. With none left, a plain warning popup is shown.
			// Otherwise the popup is given the "chargeunitmental_normal" key.
			Constains.itemStruct item = GM.GM.itemList.Find(x => x.type == "MT");
			if(item.quantity < 1){
				GameObject popup;
				popup = Instantiate(GM.popupPrefab) as GameObject;
				popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("questNormal_6"));
				popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			} else {
				GameObject popup;
				popup = Instantiate(GM.popupPrefab) as GameObject;
				popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("questNormal_4"),"chargeunitmental_normal");
			}
		}
	}
	
	public void chargeUnitMental(){
		StartCoroutine(dochargeUnitMental());
	}
	
	/// <summary>
	/// Uses that item on nowSelectUnit. On success it rebuilds the unit slots so the refreshed
	/// values show, then reports the result.
	/// </summary>
	private IEnumerator dochargeUnitMental(){
		yield return null;
		
		Constains.itemStruct item = GM.GM.itemList.Find(x => x.type == "MT");
		yield return StartCoroutine(GM.network(Constains.networkType.postUseItem,item.item_id.ToString(),nowSelectUnit.ToString()));
		if(GM.getNetworkError() == false){
			GM.sendFiveRocksItemEvent(item.shop_item_id, true);
			yield return StartCoroutine(initUnit());
			GameObject popup;
			popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("questNormal_5"));
			popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
		}
	}
}
