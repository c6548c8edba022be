/*
 * Builds and maintains the scrolling list of character rows on the unit-editing screen, with one
 * row per card in unit_core's cardList. initCharacterList creates the rows, stores each row's
 * starting position by slot index and maps each card id to its row. sortingList later moves rows
 * into those slots in the current cardList order, so it depends on the lists that
 * initCharacterList filled. The selection calls drive each row's CharacterListObject_core
 * animation and scroll the container so that a row past the fifth comes into view. resetList
 * destroys every row and rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class unit_characterList : MonoBehaviour {
	public GameObject characterListObjectPrefab;
	public characterList_barControl barControl;
	GameManager GM;
	unit_core unit;
	Vector3 originPosition;
	List<Constains.cardStruct> cardList;
	List<GameObject> objectList;
	Dictionary<int, GameObject> objectDic;
	List<Vector3> positionList;
	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		unit = GameObject.Find("Unit_core").GetComponent<unit_core>();
		originPosition = transform.position;
		objectList = new List<GameObject>();
		objectDic = new Dictionary<int, GameObject>();
		positionList = new List<Vector3>();
	}
	/// <summary>
	/// Waits one frame, then reads unit.cardList and places rows 100 units apart going down, so
	/// positionList[i] becomes a fixed slot for index i. Each row's init coroutine finishes before
	/// the next row is created. A duplicate card id would make objectDic.Add throw.
	/// </summary>
	public IEnumerator initCharacterList(){
		yield return null;
		cardList = unit.cardList;
		for(int i = 0; i < cardList.Count; i++)
		{
			GameObject charObject = (GameObject)Instantiate(characterListObjectPrefab);
			charObject.name = cardList[i].id.ToString();
			charObject.transform.parent = this.transform;
			charObject.transform.position = transform.position + new Vector3(0, i * -100);
			objectList.Add(charObject);
			positionList.Add(charObject.transform.position);
			objectDic.Add(cardList[i].id, charObject);
			yield return StartCoroutine(charObject.GetComponent<CharacterListObject_core>().initCharListObject(cardList[i]));
			charObject.GetComponent<CharacterListObject_core>().setButtonFunc ("unit_member_select");
		}
		// The collider and scroll limits are set only when there are more than five rows. For
		// example, 8 rows give a collider 480 wide and (8+1)*103 = 927 tall, centred 824/2 = 412
		// down, and limitYEnd = limitYStart + 7*100, clamped to 0..30000.
		if(cardList.Count > 5){
			GetComponent<BoxCollider>().size = new Vector3(480, (objectList.Count + 1) * 103, 1);
			GetComponent<BoxCollider>().center = new Vector3(200, -(objectList.Count * 103) / 2, 0);
			
			GetComponent<SmoothMove>().limitXStart = this.transform.position.x;
			GetComponent<SmoothMove>().limitXEnd =this.transform.position.x;
			GetComponent<SmoothMove>().limitYStart = this.transform.position.y;
			GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(GetComponent<SmoothMove>().limitYStart + ((objectList.Count - 1 ) * 100), 0, 30000);
			
			barControl.initCharacterListBar(GetComponent<SmoothMove>().limitYStart, GetComponent<SmoothMove>().limitYEnd, "Unit_core");
		}
		sortingList();
	}
	/// <summary>
	/// The rows and all three lookups are cleared together so slot indices stay aligned with the
	/// rebuilt rows. The container returns to its start first because the new row positions are
	/// computed from its current position.
	/// </summary>
	public void resetList(){
		if(objectList.Count > 0){
			foreach(GameObject card in objectList){
				Destroy(card);
			}
			objectList.Clear();
			objectDic.Clear();
			positionList.Clear();
			System.GC.Collect();
		}
		transform.position = originPosition;
		StartCoroutine(initCharacterList());
	}
	/// <summary>
	/// Rows keep the slot positions recorded at creation; only the assignment of row to slot
	/// changes. The container moves back to its start before rows are placed at the stored world
	/// positions. Every id in cardList must have a row in objectDic, or the lookup throws.
	/// </summary>
	public void sortingList(){
		if(objectList.Count > 0){
			cardList = unit.cardList;
			transform.position = originPosition;
			GameObject card;
			for(int i = 0; i < cardList.Count; i++){
				card = objectDic[cardList[i].id];
				card.transform.position = positionList[i];
			}
			if(cardList.Count > 5){
				barControl.initCharacterListBar(GetComponent<SmoothMove>().limitYStart, GetComponent<SmoothMove>().limitYEnd, "Unit_core");
			}else{
				barControl.gameObject.SetActive(false);
			}
			// The secretary card's slot is its place in the sorted cardList; -1 when that card has
			// no row.
			int listNum = cardList.FindIndex (x=>x.id.ToString () == GM.GM.Gamedata.now_select_secretary.ToString ());
			// Only the sixth slot onward (index 5 and up) scrolls the container, by that slot's
			// world y. With the list starting at y 0, the sixth row sits at -500, so the container
			// moves up 500.
			if(listNum > 4){
				transform.position -= new Vector3(0, positionList[listNum].y);
			}
		}
	}
	/// <summary>
	/// Waits a frame. Then every row marked selected loses its collider and animates back, every
	/// other row gets its collider back, and the row named by id (rows are named by card id)
	/// animates to selected.
	/// </summary>
	public IEnumerator changeSelect(string id){
		yield return null;
		foreach(GameObject card in objectList){
			card.GetComponent<BoxCollider>().enabled = false;
			if(card.GetComponent<CharacterListObject_core>().selected){
				StartCoroutine(card.GetComponent<CharacterListObject_core>().setSelectedMove(false));
			}else{
				card.GetComponent<BoxCollider>().enabled = true;
			}
		}
		StartCoroutine(GameObject.Find(id).GetComponent<CharacterListObject_core>().setSelectedMove(true));
	}
	/// <summary>
	/// The container is set from its start position rather than moved relative to where it is, so
	/// repeated calls don't add up. An id missing from cardList gives -1 and leaves the container
	/// at its start.
	/// </summary>
	public void moveSelectedMember(string id){
		StartCoroutine(GameObject.Find(id).GetComponent<CharacterListObject_core>().setSelectedMove(true));
				
		int orderNum = cardList.FindIndex (x=>x.id.ToString () == id);
		if(orderNum > 4){
			transform.position = originPosition - new Vector3(0, positionList[orderNum].y);
		}else{
			transform.position = originPosition;
		}
	}
	public void unSelectMember(){
		foreach(GameObject card in objectList){
			if(card.GetComponent<CharacterListObject_core>().selected){
				StartCoroutine(card.GetComponent<CharacterListObject_core>().setSelectedMove(false));
			}
		}
	}
	
	/// <summary>
	/// Collects the card ids held in member slots 1..3 of saved units 1..3, skipping 0 because it
	/// marks an empty slot. It then turns each row's in-unit marker on or off by matching the row
	/// name, which is the card id. It reads GM.GM.UnitList, so it reflects saved units, not unsaved
	/// edits.
	/// </summary>
	public void SetUnitTag(){
		List<string> inUnitList = new List<string>();
		
		for(int i = 0; i < 3; i++)
		{
			if(GM.GM.UnitList.ContainsKey(i + 1))
			{
				for(int j = 0; j < 3; j++)
				{
					if(GM.GM.UnitList[i + 1].memberList[j + 1] !=0 )
					{
						inUnitList.Add(GM.GM.UnitList [i + 1].memberList [j + 1].ToString());
					}
				}
			}
		}
		foreach(GameObject card in objectList)
		{
			if(inUnitList.Contains(card.name))
			{
				card.GetComponent<CharacterListObject_core>().inUnitObject.enabled = true;
			}
			else
			{
				card.GetComponent<CharacterListObject_core>().inUnitObject.enabled = false;
			}
		}
		
	}
}
