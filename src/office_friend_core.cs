/*
 * Drives one friend screen whose mode, picked by sceneType, decides which list is fetched and
 * shown. Start waits a frame, runs the request for that mode, then awaits initFriendList.
 * initFriendList filters the matching list on GM.GM, spawns one row prefab per entry under
 * listSpot and sizes the swipe area. The search and friend-action handlers call GM.network, and on
 * success they change the source list on GM.GM and call ResetObjectList. ResetObjectList destroys
 * every row, moves listSpot back to where it started and rebuilds. objectList is the shared record
 * of spawned rows that selection and reset walk through.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class office_friend_core : MonoBehaviour {
	/// <summary>
	/// Picks the data source for the screen. friendReceived and friendSent read the same filtered
	/// list in initFriendList and differ only in the request Start makes.
	/// </summary>
	public enum SceneType
	{
		friendList,
		friendReceived,
		friendSent,
		friendSearch
	}
	
	public SceneType 	sceneType;
	
	// OBJECTs
	public GameObject 	friendObjectPrefab;
	public GameObject 	friendSearchPopupPrefab;
	
	public Transform 	listSpot;
	
	// BAR
	public characterList_barControl	barControl;
	
	public TextMesh		currentText;
	public TextMesh 	maxText;
	
	/// <summary>
	/// Position of listSpot captured in Awake, with z forced to 0. ResetObjectList snaps the list
	/// back here because rows are placed relative to listSpot's current position.
	/// </summary>
	private Vector3 	originPos;
	
	// inner data
	[HideInInspector]
	public List<Constains.friendStruct>	friendList;
	/// <summary>
	/// Spawned rows in the same order as friendList. Only ResetObjectList clears it.
	/// </summary>
	private List<GameObject> 			objectList;
	
	#region // INIT MAIN CORE
	private GameManager GM;
	
	// ================================================================================== //
	// ================================================================================== //
	// ================================================================================== //
	
	void Awake()
	{
		// An object tagged GAMEMASTER holding a GameManager must exist when Awake runs. Otherwise
		// FindGameObjectWithTag returns null and GetComponent throws.
		GM 				= GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		
		friendList 		= new List<Constains.friendStruct>();
		
		objectList		= new List<GameObject>();
		
		originPos		= new Vector3(listSpot.position.x, listSpot.position.y);
	}
	
	// ================================================================================== //
	// ================================================================================== //
	// ================================================================================== //
	
	// Use this for initialization
	IEnumerator Start()
	{
		yield return null;
		
		// friendSearch has no case, so no request is made here. That mode shows
		// GM.GM.recommandFriendList as it already stands.
		switch(sceneType)
		{
			case SceneType.friendList:
				yield return StartCoroutine(GM.network(Constains.networkType.getFriend));
				break;
			case SceneType.friendReceived:
				yield return StartCoroutine(GM.network(Constains.networkType.getFriendReceive));
				break;
			case SceneType.friendSent:
				yield return StartCoroutine(GM.network(Constains.networkType.getFriendSend));
				break;
		}
		
		yield return StartCoroutine(initFriendList());
		
		// The loading screen is hidden only after initFriendList has been awaited, so every row is
		// built by then.
		GM.showFiveRocksPlacement("OnOfficeFriend");
		
		GM.setLoadingScreen(false);
	}
	#endregion
	
	// ================================================================================== //
	#region // FRIEND LIST
	public	IEnumerator initFriendList()
	{
		yield return null;
		
		// Both counters come from GM.GM.User and are written in every mode, including the request
		// and search lists.
		currentText.text = ": " + GM.GM.User.friend_number;
		maxText.text = "/" + GM.GM.User.max_friend_number;
		
		switch(sceneType)
		{
			case SceneType.friendList:
				// Keeps only mutual friends. y is the constant true, so the test is
				// friends_each_other == true.
				friendList = GM.GM.friendList.FindAll(delegate(Constains.friendStruct x) {
														bool y = true;
														return (x.friends_each_other == y);
													});
				
				break;
			case SceneType.friendReceived:
			case SceneType.friendSent:
				// Both request modes read followerList and drop the user's own entry. The string
				// id is compared with user_id converted by ToString.
				friendList = GM.GM.followerList.FindAll(delegate(Constains.friendStruct x){
														return x.id != GM.GM.User.user_id.ToString();
													});
				break;
			case SceneType.friendSearch:
				friendList = GM.GM.recommandFriendList.FindAll(delegate(Constains.friendStruct x){
														return x.id != GM.GM.User.user_id.ToString();
													});
				break;
		}
			
		// Card List を作る
		if(friendList.Count > 0)
		{
			for (int index = 0; index < friendList.Count; ++index)
			{
				GameObject	friendObject	= Instantiate(friendObjectPrefab) as GameObject;
				
				// ローカル設定
				friendObject.transform.parent	= listSpot;
				
				// Rows stack downward 102 units apart from listSpot. Row 0 sits at listSpot, and
				// row 3 sits 306 below it.
				friendObject.transform.position			= listSpot.position + new Vector3(0.0f,	(index*-102.0f));	// ← メニュー間 portrait = 104 / landspace = 98
				// The row is named by friend id so changeSelect can find it with GameObject.Find.
				// This works only while that name is unique among scene objects.
				friendObject.name 						= friendList[index].id;
				
				// object init
				yield return StartCoroutine( friendObject.GetComponent<office_friendObject_core>().initFriendObject(friendList[index]) );
				
				// 配列追加
				objectList.Add( friendObject );
			}
		}
		
		// Collider 調整
		if(friendList.Count > 5)
		{
			// スワイプ可能面積を計算
			listSpot.GetComponent<BoxCollider>().size		= new Vector3(1050.0f, (objectList.Count+1)*104, 1.0f);
			// The swipe collider is one row taller than the list, at 104 per row, and is centred
			// halfway down. With 8 rows the height is 936 and the centre is -416, using integer
			// arithmetic.
			listSpot.GetComponent<BoxCollider>().center		= new Vector3(490.0f, -(objectList.Count*104)/2, 0.0f);
			
			// Equal X limits leave only vertical movement.
			listSpot.GetComponent<SmoothMove>().limitXStart	= listSpot.transform.position.x;
			listSpot.GetComponent<SmoothMove>().limitXEnd	= listSpot.transform.position.x;
			
			listSpot.GetComponent<SmoothMove>().limitYStart	= listSpot.transform.position.y;
			// The scroll range lets the last row reach the start position. With 8 rows and a start
			// y of 0, the end is 0 + 7*102 = 714, then clamped into 0..30000.
			listSpot.GetComponent<SmoothMove>().limitYEnd	= Mathf.Clamp(listSpot.GetComponent<SmoothMove>().limitYStart + (objectList.Count-1)*102, 0.0f, 30000.0f);	// 102: obj サイズ
			
			// The bar mirrors this scroll range. With five rows or fewer the bar is hidden and the
			// collider and SmoothMove limits keep their earlier values.
			barControl.initCharacterListBar(listSpot.GetComponent<SmoothMove>().limitYStart, listSpot.GetComponent<SmoothMove>().limitYEnd, "Office_friend");
		}
		else
			barControl.gameObject.SetActive(false);
	}	
	
	/// <summary>
	/// Starts the deselect move for every selected row and leaves those rows' colliders off here,
	/// re-enables the other colliders, then selects the row named id. If no object has that name,
	/// GameObject.Find returns null and the last call throws.
	/// </summary>
	public IEnumerator changeSelect(string id)
	{
		yield return null;
		
		foreach(GameObject friend in objectList)
		{
			friend.GetComponent<BoxCollider>().enabled = false;
			
			if(friend.GetComponent<office_friendObject_core>().selected == true)
				StartCoroutine(friend.GetComponent<office_friendObject_core>().setSelectedMove(false));
			else
				friend.GetComponent<BoxCollider>().enabled = true;
		}
		
		StartCoroutine(GameObject.Find (id).GetComponent<office_friendObject_core>().setSelectedMove(true));
	}
	#endregion
	
	// ================================================================================== //
	#region // SEARCH
	// === Search Popup
	public void showSearchPopup()
	{
		// Uses this screen's own search popup prefab rather than GM.popupPrefab.
		GameObject popupObject = Instantiate(friendSearchPopupPrefab) as GameObject;
		
		popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.InputText, "searchfriend", string.Empty, "searchuser");
	}
	
	// === SEND MESSAGE
	public void	showSendMessagPopup(string id)
	{
		GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
		
		// Unlike the search popup, the target id is passed along with the input keys.
		popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.InputText, "inputmessage", string.Empty, "inputmessage", id);
	}
	
	/// <summary>
	/// A message containing a banned word is refused locally with a warning popup and never reaches
	/// the network. Otherwise the send runs as a coroutine and this method returns at once.
	/// </summary>
	public void	SendMessage(string id, string inputMessage)
	{
		if(GM.CheckBannedWordContain(inputMessage) == true) // CHECK BANNEDWORD
		{
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			
			popupObject.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_11") );
			// OK popups here hide the cancel button, leaving a single button.
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			return;
		}
		else
			StartCoroutine(doSendMessage(id, inputMessage));
	}	
	
	private IEnumerator doSendMessage(string id, string inputMessage)
	{
		// The arguments go message first, then recipient id.
		yield return StartCoroutine(GM.network(Constains.networkType.postSendMessage, new string[]{inputMessage, id}));
		
		if(!GM.getNetworkError())
		{
			// The message list is refreshed only after a successful send, and the confirmation
			// popup waits for that refresh.
			yield return StartCoroutine(GM.network(Constains.networkType.postMessageList));
			
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			
			popupObject.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "warning", StringManager.getString("officeFriend_1") );	// 送信したよ
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
		}
		
		yield break;
	}
	
	public void doSearchFriend(string name)
	{
		// Rejects null, the empty string and a single space. Two spaces or a tab pass on to the
		// banned-word check and the request.
		if(name == null || name == string.Empty || name == " ")
		{
			// ERROR
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			
			popupObject.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "warning", StringManager.getString("officeFriend_2") );
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			return;
		}
		else if(GM.CheckBannedWordContain(name) == true) // CHECK BANNEDWORD
		{
			// ERROR
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			
			popupObject.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_11") );
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			return;
		}
		
		StartCoroutine(SearchFriendByName(name));
	}
	
	public void doSearchRecommand()
	{
		StartCoroutine(SearchFriendRecommand());
	}
	
	/// <summary>
	/// On success, a screen already in search mode rebuilds its rows in place, while any other mode
	/// pushes the search scene. On a network error nothing further happens.
	/// </summary>
	private IEnumerator SearchFriendByName(string name)
	{
		yield return StartCoroutine(GM.network(Constains.networkType.postSearchFriend, new string[] {name}));
		
		if(!GM.getNetworkError())
		{
			if(sceneType == SceneType.friendSearch)
			{
				ResetObjectList();
			}
			else
				GM.pushLoadScene("scene_Office_friend_search");
		}
		
		yield break;
	}
	
	/// <summary>
	/// Handles success like SearchFriendByName, but fetches without a query.
	/// </summary>
	private IEnumerator SearchFriendRecommand()
	{
		yield return StartCoroutine(GM.network(Constains.networkType.getRecommandFriend));
		
		if(!GM.getNetworkError())
		{
			if(sceneType == SceneType.friendSearch)
			{
				ResetObjectList();
			}
			else
				GM.pushLoadScene("scene_Office_friend_search");
		}
		
		yield break;
	}
	#endregion
	
	// ================================================================================== //
	// ================================================================================== //
	
	// ================================================================================== //
	#region // BUTTON FUNCTION
	private	void ResetObjectList()
	{
		// Destroy takes effect at the end of the frame, while initFriendList starts at once and
		// then yields one frame. New rows are therefore spawned after the old ones are gone.
		if(objectList.Count > 0)
		{
			foreach(GameObject item in objectList)
				Destroy(item);
			
			objectList.Clear();
			GC.Collect();
		}
		
		// 初期位置に戻す
		listSpot.position = originPos;
		
		StartCoroutine(initFriendList());
	}
	
	/// <summary>
	/// Changes the list on GM.GM only after the server call succeeds, then rebuilds. Only the first
	/// entry with a matching id is removed.
	/// </summary>
	public IEnumerator	DeleteFriend(string id)
	{
		yield return StartCoroutine(GM.network(Constains.networkType.postFriendDelete, new string[] {id}));
		
		if(!GM.getNetworkError())
		{
			GM.GM.friendList.Remove(GM.GM.friendList.Find(delegate(Constains.friendStruct x) {
															return x.id == id;
			}));
			
			
			ResetObjectList();
		}
	}
	
	/// <summary>
	/// After a successful request, the user is removed from followerList so the rebuilt request
	/// rows no longer show them.
	/// </summary>
	public IEnumerator	AddFriend(string id)
	{
		yield return StartCoroutine(GM.network(Constains.networkType.postFriendReceive, new string[] {id}));

		if(!GM.getNetworkError())
		{
			GM.GM.followerList.Remove(GM.GM.followerList.Find(delegate(Constains.friendStruct x) {
															return x.id == id;
			}));
			
			ResetObjectList();
		}
	}
	
	/// <summary>
	/// Uses the same followerList removal and rebuild as AddFriend, with a different request type.
	/// </summary>
	public IEnumerator	RejectNCancelRequest(string id)
	{
		yield return StartCoroutine(GM.network(Constains.networkType.postFriendRequestRemove, new string[] {id}));
		
		if(!GM.getNetworkError())
		{
			GM.GM.followerList.Remove(GM.GM.followerList.Find(delegate(Constains.friendStruct x) {
															return x.id == id;
			}));
			
			ResetObjectList();
		}
	}
	
	/// <summary>
	/// After success, the user is removed from recommandFriendList so they drop out of the search
	/// rows.
	/// </summary>
	public	IEnumerator	SendRequest(string id)
	{
		yield return StartCoroutine(GM.network(Constains.networkType.postFriendReceive, new string[] {id}));
		
		if(!GM.getNetworkError())
		{
			GM.GM.recommandFriendList.Remove(GM.GM.recommandFriendList.Find(delegate(Constains.friendStruct x) {
															return x.id == id;
			}));
			
			
			ResetObjectList();
		}
	}
	#endregion
}
