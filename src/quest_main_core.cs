/*
 * Builds the quest main screen: it fetches the quest lists over the network, lays out the event
 * quest and the normal quests in a column, and spawns one scrolling entry per rare quest. Start
 * loads the needed asset bundles and then runs initQuestMain, which always fills normal quests
 * before rare quests. clearRareQuest posts a rare-quest claim, shows a result popup, and then
 * rebuilds the screen through resetQuests. The shared game state lives in GM.GM, which the
 * getQuests request is expected to refresh before anything is laid out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;


public class quest_main_core : MonoBehaviour {
	
	private GameManager GM;
	public Transform normalQuestBar;
	public GameObject[] normalQuests;
	public GameObject eventQuestObject;
	public Transform rareQuestSpot;
	public characterList_barControl barControl;
	public GameObject rareQuestObjectPrefab;
	public GameObject rareQuestGetButton;
	public quest_number rareQuestCostNumber;
	/// <summary>
	/// Rare quest entries spawned by initRareQuest, kept so resetQuests can destroy them before a
	/// rebuild.
	/// </summary>
	private List<GameObject> rareObjectList;
	private Vector3 rareListOriginPos;
	/// <summary>
	/// Set true only while an event is running and not ended; initNormalQuest reads it to shift the
	/// layout down and make room for the event banner.
	/// </summary>
	private bool isEvent;
	
	void Awake()
	{
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		rareObjectList = new List<GameObject>();
		rareListOriginPos = new Vector3(rareQuestSpot.position.x,rareQuestSpot.position.y,rareQuestSpot.position.z);
		
		isEvent = false;
	}
	
	/// <summary>
	/// The music is started without waiting for it. Both bundles must finish loading before the
	/// quest objects are built, and the loading screen is hidden only after everything is laid out.
	/// </summary>
	IEnumerator Start(){
		StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_01", true));
		yield return StartCoroutine(GM.loadAssetBundle("musicalbum.unity3d"));
		yield return StartCoroutine(GM.loadAssetBundle("questbanner.unity3d"));

		yield return StartCoroutine(initQuestMain());
		
		GM.showFiveRocksPlacement("OnStage");
		GM.setLoadingScreen(false);
	}
	
	IEnumerator initQuestMain(){
		yield return StartCoroutine(GM.network(Constains.networkType.getQuests));
		
		// An event_id of 0 means there is no event. An ended event shows its final score and
		// ranking once: eventEndChecked stops repeats. A live event clears that flag so the popup
		// can show again when this event ends.
		if (GM.GM.eventQuest.event_id != 0){
			if (GM.GM.eventQuest.isEnd) {
				if(GM.GM.Gamedata.eventEndChecked == false){
					GameObject popup;
					popup = Instantiate(GM.popupPrefab) as GameObject;
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("questRare_8", GM.GM.Gamedata.nowEventQuest.score.ToString(), GM.GM.Gamedata.nowEventQuest.myRank.ranking.ToString()));
					popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
					GM.GM.Gamedata.eventEndChecked = true;
					GM.SetOption(false);
				}
			} else {
				isEvent = true;
				GM.GM.Gamedata.eventEndChecked = false;
				GM.SetOption(false);
			}
		}
		
		yield return StartCoroutine(initNormalQuest());
		yield return StartCoroutine(initRareQuest());
		
	}
	
	IEnumerator initNormalQuest(){
		// With an event, the bar drops to y -111 and the quests stack from -148 in 107-unit steps
		// (-148, -255, -362…). Without one, they start at -40 (-40, -147, -254…).
		eventQuestObject.SetActive(isEvent);
		if(isEvent){
			normalQuestBar.localPosition = new Vector3(0.0f,-111.0f);
			float ypos = -148.0f;
			for(int i = 0; i < normalQuests.Length; i ++){
				normalQuests[i].transform.localPosition = new Vector3(0.0f,ypos);
				ypos -= 107.0f;
			}
			
			yield return StartCoroutine(eventQuestObject.GetComponent<quest_object_core>().initQuest(GM.GM.eventQuest));
		} else {
			normalQuestBar.localPosition = new Vector3(0.0f,0.0f);
			float ypos = -40.0f;
			for(int i = 0; i < normalQuests.Length; i ++){
				normalQuests[i].transform.localPosition = new Vector3(0.0f,ypos);
				ypos -= 107.0f;
			}
		}
		// normalQuests[i] is paired with normalQuestList[i], so the list needs at least as many
		// entries as there are quest objects. They are initialised one at a time, in order.
		for(int i = 0; i < normalQuests.Length; i ++){
			yield return StartCoroutine(normalQuests[i].GetComponent<quest_object_core>().initQuest(GM.GM.normalQuestList[i]));
		}
	}
	
	IEnumerator initRareQuest(){
		yield return null;
		
		// Each rare entry sits 200 units below the one before it: entry 0 at y -40 and entry 1 at
		// -240. The get button goes one slot past the last entry.
		rareQuestSpot.localPosition = new Vector3(55.0f,260.0f,0.0f);
		for(int i = 0; i < GM.GM.rareQuestList.Count;++i){
			GameObject rareQuest = Instantiate(rareQuestObjectPrefab) as GameObject;
			rareQuest.name = GM.GM.rareQuestList[i].rare_gid.ToString();
			rareQuest.transform.parent = rareQuestSpot;
			rareQuest.transform.localPosition = new Vector3(0,-(40.0f + 200.0f*i),0);
			yield return StartCoroutine(rareQuest.GetComponent<quest_object_core>().initQuest(GM.GM.rareQuestList[i]));
			rareObjectList.Add(rareQuest);
		}
		
		rareQuestCostNumber.setNumberSprite(GM.GM.Gamedata.rareQuestCost);
		
		rareQuestGetButton.transform.localPosition = new Vector3(0,-(40.0f + 200.0f*GM.GM.rareQuestList.Count),0);
		rareQuestGetButton.gameObject.SetActive(false);
		// Scrolling is set up only for two or more entries. For example, with 3 entries the
		// collider is 690 tall and centred at -345, and the scroll range is limitYStart plus 460,
		// clamped to 0..30000. With one entry or none, the scroll bar is hidden.
		if (GM.GM.rareQuestList.Count > 1) {
			rareQuestSpot.GetComponent<BoxCollider>().size = new Vector3(510, (GM.GM.rareQuestList.Count*230), 1);
			rareQuestSpot.GetComponent<BoxCollider>().center = new Vector3(250, -((GM.GM.rareQuestList.Count*230)/2), 0);
			rareQuestSpot.GetComponent<SmoothMove>().limitXStart = 55.0f;
			rareQuestSpot.GetComponent<SmoothMove>().limitXEnd = 55.0f;
			rareQuestSpot.GetComponent<SmoothMove>().limitYStart = rareQuestSpot.position.y;
			rareQuestSpot.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(rareQuestSpot.GetComponent<SmoothMove>().limitYStart + ((GM.GM.rareQuestList.Count-1)*230), 0.0f, 30000.0f);
			barControl.initCharacterListBar(rareQuestSpot.GetComponent<SmoothMove>().limitYStart, rareQuestSpot.GetComponent<SmoothMove>().limitYEnd, "Quest_Rare_List");
		} else {
			barControl.gameObject.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// The result popup depends on next_quest. The string "true" shows questRare_2. Any other value
	/// shows a rank message: ranks D and F (checked case-insensitively) use questRare_7, and every
	/// other rank uses questRare_1. No popup and no reset happen on a network error.
	/// </summary>
	public IEnumerator clearRareQuest(string gid){
		yield return StartCoroutine(GM.network(Constains.networkType.postQuestReceiveRare, gid));
		if(GM.getNetworkError() == false){
			GameObject popup;
			switch(GM.GM.Gamedata.next_quest){
			case "true" :
				popup = Instantiate(GM.popupPrefab) as GameObject;
				popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("questRare_2"));
				break;
			case "false" :
			default :
				popup = Instantiate(GM.popupPrefab) as GameObject;
				if(GM.GM.Gamedata.nowRareQuest.rank.ToUpper() != "D" && GM.GM.Gamedata.nowRareQuest.rank.ToUpper() != "F"){
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("questRare_1",GM.GM.Gamedata.nowRareQuest.rank));
				} else {
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("questRare_7",GM.GM.Gamedata.nowRareQuest.rank));
				}
				break;
			}
			popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			resetQuests();
		}
	}
	
	/// <summary>
	/// Destroys the spawned rare entries, puts the get button back at the first slot, and reruns
	/// initQuestMain. That reruns the quest fetch and the whole layout.
	/// </summary>
	private void resetQuests(){
		foreach(GameObject node in rareObjectList){
			Destroy(node);
		}
		rareQuestGetButton.transform.localPosition = new Vector3(0,-(40.0f),0);
		StartCoroutine(initQuestMain());
	}
}
