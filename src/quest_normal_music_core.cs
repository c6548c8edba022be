/*
 * Builds the scrolling grid of music tracks for the current normal quest's difficulty. Only tracks
 * that are free, or that match an owned "MA" item whose item_id equals the music_id, are shown.
 * Each shown track gets a prefab instance named by its music_id and placed in a six-column grid.
 * Selecting an entry highlights it by name and passes the parsed id to
 * quest_normal_core.selectMusic. A long press opens a record popup for that track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class quest_normal_music_core : MonoBehaviour {
	private quest_normal_core quest;
	private GameManager GM;
	
	public GameObject musicObjectPrefab;
	public GameObject musicPopupPrefab;
	
	private List<Constains.questMusicStruct> musics;
	private List<Constains.itemStruct> musicItems;
	private List<GameObject> musicObjectList;
		
	/// <summary>
	/// The grid's origin, captured in Awake before any scrolling moves this transform.
	/// </summary>
	private Vector3 listOriginPosition;
		
	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		quest = GameObject.Find("Quest").GetComponent<quest_normal_core>();
		
		musics = new List<Constains.questMusicStruct>();
		musicItems = new List<Constains.itemStruct>();
		musicObjectList = new List<GameObject>();
		
		listOriginPosition = this.transform.position;
	}
	
	public IEnumerator initMusics(){
		musics = GM.GM.questMusicList.FindAll(x => x.difficulty == GM.GM.Gamedata.nowNormalQuest.difficulty);
		musicItems = GM.GM.itemList.FindAll(x => x.type == "MA");
		// positionCnt counts only the tracks actually shown, so skipped tracks leave no gaps in
		// the grid. Each entry's setup coroutine is started without being awaited.
		int positionCnt = 0;
		for(int i = 0; i < musics.Count; i++){
			if(musics[i].free){
				//show free
				GameObject musicNode = Instantiate(musicObjectPrefab) as GameObject;
				musicNode.name = musics[i].music_id.ToString();
				musicNode.transform.parent = this.transform;
				musicNode.transform.position = setItemObjectPosition(positionCnt++);
				musicObjectList.Add(musicNode);
				StartCoroutine(musicNode.GetComponent<quest_normal_music_object>().initMusicObject(musics[i]));
			} else if(musicItems.Contains(musicItems.Find(x => x.item_id == musics[i].music_id))){
				GameObject musicNode = Instantiate(musicObjectPrefab) as GameObject;
				musicNode.name = musics[i].music_id.ToString();
				musicNode.transform.parent = this.transform;
				musicNode.transform.position = setItemObjectPosition(positionCnt++);
				musicObjectList.Add(musicNode);
				StartCoroutine(musicNode.GetComponent<quest_normal_music_object>().initMusicObject(musics[i]));
			}
		}
		
		// The size is set only for more than 6 entries, with rows = count / 6 using integer
		// division. For example, 13 entries gives 2 rows: a collider 460 tall centred at -230, and
		// a scroll end of limitYStart + 230. The x range is locked at -500, the x where
		// changeWindows places the list.
		if(musicObjectList.Count > 6){
			this.GetComponent<BoxCollider>().size = new Vector3(1100,Mathf.FloorToInt(musicObjectList.Count / 6)*230,1);
			this.GetComponent<BoxCollider>().center = new Vector3(500,(Mathf.FloorToInt(musicObjectList.Count / 6)*230)/-2,0);
			this.GetComponent<SmoothMove>().limitXStart = -500.0f;
			this.GetComponent<SmoothMove>().limitXEnd = -500.0f;
			this.GetComponent<SmoothMove>().limitYStart = this.transform.position.y;
			this.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(this.GetComponent<SmoothMove>().limitYStart + ((Mathf.FloorToInt(musicObjectList.Count/6)-1)*230), 0.0f, 30000.0f);
		}
		
		yield return null;
		
	}
	
	/// <summary>
	/// Column i%6 steps 170 to the right and row i/6 steps 220 down from the floored origin. For
	/// example, i=7 sits at origin + (170, -220), with z fixed at -1.
	/// </summary>
	private Vector3 setItemObjectPosition(int i){
		int posX;
		int posY;
		posX = Mathf.FloorToInt(listOriginPosition.x) + (i%6) * 170;
		posY = Mathf.FloorToInt(listOriginPosition.y) - Mathf.FloorToInt(i/6) * 220;
		return new Vector3(posX, posY, -1);
		
	}
	
	/// <summary>
	/// item is a music_id string, since entries are named and their menuFuncValue is set from
	/// music_id, so int.Parse gets a number.
	/// </summary>
	public void selectMusicItem(string item){
		foreach(GameObject node in musicObjectList){
			if(node.name == item){
				node.GetComponent<quest_normal_music_object>().setSelected(true);
			} else {
				node.GetComponent<quest_normal_music_object>().setSelected(false);
			}
		}
		quest.selectMusic(int.Parse(item));
	}
	
	public void unselectMusicItem(){
		foreach(GameObject node in musicObjectList){
			node.GetComponent<quest_normal_music_object>().setSelected(false);
		}
	}
	
	public void openMusicRecordPopup(Constains.questMusicStruct music){
		GameObject popup = Instantiate(musicPopupPrefab) as GameObject;
		popup.GetComponent<quest_normal_music_popup>().InitMusicPopup(music);
	}
}
