/*
 * Builds the scrollable gift list and handles claiming a gift. Start waits for the shop item and
 * character icon bundles and a gift fetch before building rows, because each row reads icons from
 * those bundles. setGiftList copies GameManager's gift list, and initGiftbox makes one row per
 * gift and sizes the scroll area. doGetGift posts a claim, reports the gift, shows a popup,
 * fetches again and rebuilds through resetGiftList. objectList, gifts and originPos are shared
 * between the build and the rebuild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class giftbox_core : MonoBehaviour {
	public GameObject giftPrefab;
	public Transform listSpot;
	List<GameObject> objectList;
	List<Constains.giftStruct> gifts;
	Vector3 originPos;

	GameManager GM;
	void Awake () {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		// The starting position is kept so a rebuild can put a scrolled list back at its top.
		originPos = new Vector3(listSpot.transform.position.x,listSpot.transform.position.y,listSpot.transform.position.z);
		objectList = new List<GameObject>();
	}

	IEnumerator Start () {
		yield return StartCoroutine(GM.loadAssetBundle("shopitem.unity3d"));
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
		yield return StartCoroutine(GM.network(Constains.networkType.getGifts));
		setGiftList();
		GM.showFiveRocksPlacement("OnGiftbox");
	}
	void setGiftList()
	{
		// A copy, so clearing gifts in resetGiftList leaves GameManager's list untouched.
		gifts = new List<Constains.giftStruct>(GM.GM.giftList);
		StartCoroutine(initGiftbox());
	}
	IEnumerator initGiftbox()
	{
		yield return null;
		for(int i=0; i<gifts.Count; i++)
		{
			GameObject node = (GameObject)Instantiate(giftPrefab);
			node.name = gifts[i].gift_id.ToString();
			node.transform.parent = listSpot;
			// Each row sits 128 units below the previous one, e.g. row 2 at originPos.y - 256.
			node.transform.position = originPos + new Vector3(0,-128*i);
			StartCoroutine(node.GetComponent<giftbox_object_core>().initGiftObject(gifts[i]));
			objectList.Add(node);
		}
		
		// With more than four rows, the collider and scroll limits grow with the count; e.g. 10
		// gifts give a collider 1300 high centred at y -650. With four or fewer rows, both keep
		// their scene values.
		if(gifts.Count > 4)
		{
			listSpot.GetComponent<BoxCollider>().size = new Vector3(1050,gifts.Count*130,1);
			listSpot.GetComponent<BoxCollider>().center = new Vector3(450,-(gifts.Count*130/2));
			listSpot.GetComponent<SmoothMove>().limitXStart = listSpot.position.x;
			listSpot.GetComponent<SmoothMove>().limitXEnd = listSpot.position.x;
			listSpot.GetComponent<SmoothMove>().limitYStart = listSpot.position.y;
			// Allows scrolling up by (count-1)*130, clamped to 0..20000; e.g. 10 gifts at y 0 give
			// 1170.
			listSpot.GetComponent<SmoothMove>().limitYEnd =  Mathf.Clamp(listSpot.position.y+(gifts.Count-1)*130,0,20000);
		}
		GM.setLoadingScreen(false);
	}
	
	void resetGiftList()
	{
		
		// Destroys every row and resets the list position, then rebuilds from GameManager's list,
		// which the caller has just fetched again.
		foreach(GameObject gf in objectList){
			Destroy(gf);
		}
		
		objectList.Clear();
		
		gifts.Clear();
		
		System.GC.Collect();
		
		listSpot.transform.position = originPos;

		setGiftList();
	}
	
	public IEnumerator doGetGift(string giftId)
	{
		// With an empty list, no request is sent and the giftbox_1 popup is shown instead.
		if(gifts.Count>0){
		//get gift
		
		yield return StartCoroutine(GM.network(Constains.networkType.postGiftGet,giftId));
		
		// On a network error nothing further happens, so the list is not rebuilt.
		if(!GM.getNetworkError()){
			
			// An id of 0 takes the every-gift branch in GetGiftInformation.
			GetGiftInformation(int.Parse(giftId));
			
			GM.AM.PlayAudioOnce("SE_SYSTEM_02", false);
			
			GameObject popupObject = (GameObject)Instantiate(GM.popupPrefab);
			
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("giftbox_0"));		
			
			yield return StartCoroutine(GM.network(Constains.networkType.getGifts));
			
			resetGiftList();
		
		}
		
		}else{//defense for getGift when list is empty
			GameObject popupObject = (GameObject)Instantiate(GM.popupPrefab);
			
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,"warning",StringManager.getString("giftbox_1"));		
		}
	}
	
	/// <summary>
	/// Reports claimed gifts from GameManager's list, which still holds them because the fetch
	/// happens afterwards. Id 0 reports every gift; any other id reports only its match. A null or
	/// literal "null" log type becomes "ER". IT and MA send an item event for the matching shop
	/// item, GD and AC send a value event, and other types such as CA send nothing.
	/// </summary>
	void GetGiftInformation(int id)
	{
		if(id == 0)
		{
			for(int i=0;i<GM.GM.giftList.Count;i++)
			{
				Constains.giftStruct gift = GM.GM.giftList[i];
				string logType;
				if(gift.log_type == "null" || gift.log_type == null)
				{
		   			logType = "ER";
				}
				else
				{
					logType = gift.log_type;
				}		 		
		 		if(gift.gift_type == "IT"||gift.gift_type == "MA")
		 		{
		 			Constains.itemStruct item = GM.GM.itemShopList.Find((Constains.itemStruct x) => x.shop_item_id == gift.gift);
		 		   	GM.sendFiveRocksItemEvent(item.shop_item_id,false);
		 		}
		 		else if(gift.gift_type == "GD" || gift.gift_type == "AC")
		 		{
		 		   	GM.sendFiveRocksValueEvent(gift.gift_type,logType,gift.gift,false,"Gift");
		 		}
			}
		}
		else
		{
			Constains.giftStruct gift = GM.GM.giftList.Find((Constains.giftStruct x) => x.gift_id == id);
			string logType;
			if(gift.log_type == "null" || gift.log_type == null)
			{
		   		logType = "ER";
			}
			else
			{
				logType = gift.log_type;
			}		 		
			if(gift.gift_type == "IT"||gift.gift_type == "MA")
			{
				Constains.itemStruct item = GM.GM.itemShopList.Find((Constains.itemStruct x) => x.shop_item_id == gift.gift);
			   	GM.sendFiveRocksItemEvent(item.shop_item_id,false);
			}
			else if(gift.gift_type == "GD" || gift.gift_type == "AC")
			{
			   	GM.sendFiveRocksValueEvent(gift.gift_type,logType,gift.gift,false,"Gift");
			}
		}
	}
}
