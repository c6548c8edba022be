/*
 * Builds and orders the secretary selection list from office_secretary_core.cardList.
 * initCharacterList spawns one row per card and records each row's starting slot in positionList
 * and the row under its card id in objectDic. It then sizes the swipe area, marks the current
 * secretary and scrolls to it. sortingList reuses the same rows and moves each one to the slot
 * matching its index in the re-sorted cardList. resetList destroys and rebuilds everything,
 * clearing the three collections together so they stay in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class office_secretaryList : MonoBehaviour {
	public	GameObject		characterListObjectPrefab;
	
	public	characterList_barControl	barControl;
	
	// ================================================================================== //
	// ================================================================================== //
	// ================================================================================== //

	#region // INIT VAR
	private	GameManager				GM;
	
	private	Vector3					originPosition;
	
	private	List<Constains.cardStruct>	cardList;
	private	List<GameObject>			objectList;
	private	office_secretary_core		office;
	
	/// <summary>
	/// Maps card id to row so sortingList can move rows without rebuilding them.
	/// </summary>
	private	Dictionary<int, GameObject>		objectDic;
	/// <summary>
	/// Slot positions in build order; slot i lies i*100 below the start.
	/// </summary>
	private	List<Vector3>					positionList;
	
	private void Awake()
	{
		GM					= GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		office				= GameObject.Find("Office").GetComponent<office_secretary_core>();
		
		originPosition		= new Vector3(transform.position.x, transform.position.y, transform.position.z);
		objectList			= new List<GameObject>();
		
		objectDic 			= new Dictionary<int, GameObject>();
		
		positionList		= new List<Vector3>();
	}
	#endregion

	// ================================================================================== //
	#region // INIT MINE
	public IEnumerator initCharacterList()
	{
		yield return null;
		
		cardList = office.cardList;
		
		// Card List を作る
		for(int index = 0; index < cardList.Count; ++index)
		{
			GameObject	charObject			= Instantiate(characterListObjectPrefab) as GameObject;
			
			charObject.name 				= cardList[index].id.ToString();
			
			// ローカル設定
			charObject.transform.parent		= transform;
			
			// For example, index 3 is placed 300 below the list origin.
			charObject.transform.position	= transform.position + new Vector3(0.0f, index*-100.0f);
			
			// object 配列追加
			objectList.Add( charObject );
			
			// for sorting
			positionList.Add( charObject.transform.position );
			// Card ids must be unique, because Dictionary.Add throws on a duplicate key.
			objectDic.Add( cardList[index].id, charObject );
			
			// object init
			yield return StartCoroutine( charObject.GetComponent<CharacterListObject_core>().initCharListObject(cardList[index]) );
			// The select action is set only after the row's init has finished.
			charObject.GetComponent<CharacterListObject_core>().setButtonFunc("office_secretary_select");
		}
		
		// Collider 調整
		if(cardList.Count > 5)
		{
			// スワイプ可能面積を計算
			GetComponent<BoxCollider>().size		= new Vector3(480.0f, (objectList.Count+1)*103, 1.0f);
			// The collider is sized at 103 per row. With 6 rows the height is 721 and the centre
			// is -309.
			GetComponent<BoxCollider>().center		= new Vector3(200.0f, -(objectList.Count*103)/2, 0.0f);
			
			GetComponent<SmoothMove>().limitXStart	= transform.position.x;
			GetComponent<SmoothMove>().limitXEnd	= transform.position.x;
			
			GetComponent<SmoothMove>().limitYStart	= transform.position.y;
			// With 6 rows and a start y of 0, the end is 0 + 5*100 = 500, clamped into 0..30000.
			GetComponent<SmoothMove>().limitYEnd	= Mathf.Clamp(GetComponent<SmoothMove>().limitYStart + (objectList.Count-1)*100, 0.0f, 30000.0f);	// 103: obj サイズ
			
			barControl.initCharacterListBar(GetComponent<SmoothMove>().limitYStart, GetComponent<SmoothMove>().limitYEnd, "Office_secretary");
		}
		else
			barControl.gameObject.SetActive(false);

		// 選択項を探す
		if(GM.GM.Gamedata.now_select_secretary != 0)
			StartCoroutine(GameObject.Find(GM.GM.Gamedata.now_select_secretary.ToString()).GetComponent<CharacterListObject_core>().setSelectedMove(true));
		
		// 選択位置調整
		int selected = objectList.FindIndex(delegate(GameObject x) {
																return x.name == GM.GM.Gamedata.now_select_secretary.ToString();
															});
		
		// When the selected row is the sixth or later, the list moves by that slot's y. With the
		// list starting at y 0 and the row at -500, the list rises 500 so that row sits at the
		// start.
		if(selected > 4)
			transform.position -= new Vector3(0.0f, positionList[objectList.FindIndex(delegate(GameObject x) {
																return x.name == GM.GM.Gamedata.now_select_secretary.ToString();
															})].y);
	}
	#endregion
	
	// ================================================================================== //
	public void	resetList()
	{
		// Destroyed rows go at the end of the frame, and initCharacterList yields a frame first,
		// so rebuilding starts after the old rows are gone.
		if(objectList.Count > 0)
		{
			foreach(GameObject item in objectList)
				Destroy(item);
			
			objectList.Clear();
			objectDic.Clear();
			positionList.Clear();
			System.GC.Collect();
		}
		
		// 初期位置に戻す
		transform.position = originPosition;
		
		StartCoroutine(initCharacterList());
	}
	
	/// <summary>
	/// cardList must hold the same ids as the built rows, since objectDic throws on a missing key.
	/// The scroll limits and bar reuse the values from the last build.
	/// </summary>
	public void	sortingList()
	{
		if(objectList.Count > 0)
		{
			cardList = office.cardList;
			
			// 初期位置に戻す
			transform.position = originPosition;
			
			// 元ポジに戻して再配列
			for(int index = 0; index < cardList.Count; ++index)
			{
				GameObject charObject = objectDic[cardList[index].id];
				charObject.transform.position	= positionList[index];
			}
			
			// 選択項を探す
			StartCoroutine(GameObject.Find(GM.GM.Gamedata.now_select_secretary.ToString()).GetComponent<CharacterListObject_core>().setSelectedMove(true));
			
			barControl.initCharacterListBar(GetComponent<SmoothMove>().limitYStart, GetComponent<SmoothMove>().limitYEnd, "Office_secretary");
			
			// 選択位置調整: slots follow the sorted cardList, not the build order of objectList
			int selected = cardList.FindIndex(delegate(Constains.cardStruct x) {
																	return x.id == GM.GM.Gamedata.now_select_secretary;
																});
			
			// FindIndex returns -1 when no card matches, which skips the shift.
			if(selected > 4)
				transform.position -= new Vector3(0.0f, positionList[selected].y);
		}
	}
	
	/// <summary>
	/// Starts the deselect move for each selected row with its collider left off, re-enables the
	/// other colliders, then selects the row named id. The id must name an existing object or the
	/// last call throws.
	/// </summary>
	public IEnumerator changeSelect(string id)
	{
		yield return null;
		
		foreach(GameObject card in objectList)
		{
			card.GetComponent<BoxCollider>().enabled = false;
			
			if(card.GetComponent<CharacterListObject_core>().selected == true)
				StartCoroutine(card.GetComponent<CharacterListObject_core>().setSelectedMove(false));
			else
				card.GetComponent<BoxCollider>().enabled = true;
		}
		
		StartCoroutine(GameObject.Find (id).GetComponent<CharacterListObject_core>().setSelectedMove(true));
	}
}
