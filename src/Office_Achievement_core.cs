/*
 * Builds a scrollable achievement board and its detail panel. After four asset bundles load, it
 * fetches the achievements, splits them into USER, CARD and QUEST, sorts each by achieve_id and
 * lays each non-empty category out as a header followed by a 7-column grid under listSpot.
 * nextListPos is the shared layout cursor: each section moves it down past the previous grid and
 * its own header, and setObjectPosition places entries relative to it. Once all entries exist, the
 * listSpot collider and SmoothMove limits are sized from the total grid rows. Clicking an entry
 * calls SetAchievementInformation, which fills the panel and highlights the entry whose name
 * matches the achieve_id.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class office_achievement_core : MonoBehaviour
{
	GameManager GM;
	ArchievementManager ACM;
	public Transform listSpot;
	public GameObject categoryPrefab;
	public GameObject objectPrefab;
	public TextMesh titleText;
	public TextMesh achievementNameText;
	public TextMesh achievementDescText;
	public SpriteRenderer rewardIcon;
	public TextMesh rewardNameText;
	public TextMesh rewardDescText;
	public Sprite rewardGold;
	public Sprite rewardAC;
	/// <summary>
	/// Layout cursor at the top-left of the current section; it only moves downward, and
	/// setObjectPosition uses it as the grid origin.
	/// </summary>
	Vector3 nextListPos;
	List<Constains.achievementStruct> achievementsUser;
	List<Constains.achievementStruct> achievementsCard;
	List<Constains.achievementStruct> achievementsQuest;
	/// <summary>
	/// Every entry created, in layout order; changeSelect matches them by object name, which is set
	/// to the achieve_id.
	/// </summary>
	List<GameObject> objectList;
	/// <summary>
	/// Percentage, 0 to 100, of a category's entries whose userPoint has reached targetPoint; it
	/// stays 0 when the category is empty.
	/// </summary>
	float userPercent;
	float cardPercent;
	float questPercent;  

	void Awake()
	{
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		ACM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<ArchievementManager>();
		// Only x and y are copied, so the cursor starts at z 0 whatever listSpot's depth is.
		nextListPos = new Vector3(listSpot.position.x, listSpot.position.y);
		objectList = new List<GameObject>();
		// The reward icon stays hidden until an entry is selected.
		rewardIcon.enabled = false;
	}
	
	IEnumerator Start ()
	{
		// Each bundle must finish loading before the list is built, because entries and the detail
		// panel read their sprites from these bundles.
		yield return StartCoroutine(GM.loadAssetBundle("shopitem.unity3d"));
		yield return StartCoroutine(GM.loadAssetBundle("achievement.unity3d"));
		yield return StartCoroutine(GM.loadAssetBundle("costumeitem.unity3d"));
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));

		yield return StartCoroutine(initAchievementList());
		
		GM.showFiveRocksPlacement("OnOfficeAchivement");
		// The loading screen stays up until every entry has been built.
		GM.setLoadingScreen(false);
	}

	IEnumerator SetAchieveList()
	{
		// The list is read only after the network coroutine finishes; entries in any other
		// category are not shown.
		yield return StartCoroutine(GM.network(Constains.networkType.archievementGet));
		achievementsUser = GM.GM.archievementList.FindAll(x => x.category == "USER");
		achievementsCard = GM.GM.archievementList.FindAll(x => x.category == "CARD");
		achievementsQuest = GM.GM.archievementList.FindAll(x => x.category == "QUEST");
		
		if(achievementsUser.Count > 0)
		{
			achievementsUser.Sort(delegate(Constains.achievementStruct ac1, Constains.achievementStruct ac2)
			                      {
				return ac1.achieve_id.CompareTo(ac2.achieve_id);
			});
			// Both counts are cast to float so the division is not truncated; for example, 3 of 4
			// reached gives 3 / 4 * 100 = 75.
			userPercent = (float)achievementsUser.FindAll(x => x.userPoint >= x.targetPoint).Count / (float)achievementsUser.Count * 100;
		}
		if(achievementsCard.Count > 0)
		{
			achievementsCard.Sort(delegate(Constains.achievementStruct ac1, Constains.achievementStruct ac2)
			                      {
				return ac1.achieve_id.CompareTo(ac2.achieve_id);
			});
			cardPercent = (float)achievementsCard.FindAll(x => x.userPoint >= x.targetPoint).Count / (float)achievementsCard.Count * 100;
		}
		if(achievementsQuest.Count > 0)
		{
			achievementsQuest.Sort(delegate(Constains.achievementStruct ac1, Constains.achievementStruct ac2)
			                       {
				return ac1.achieve_id.CompareTo(ac2.achieve_id);
			});
			questPercent = (float)achievementsQuest.FindAll(x => x.userPoint >= x.targetPoint).Count / (float)achievementsQuest.Count * 100;
		}
	}
	
	IEnumerator initAchievementList()
	{
		yield return StartCoroutine(SetAchieveList());
		
		if(achievementsUser.Count > 0)
		{
			GameObject category = Instantiate(categoryPrefab) as GameObject;
			// The percentage is floored before display, so 66.7 becomes 66.
			category.GetComponent<office_achievement_category>().InitCategoty("USER", string.Format("{0:#00}",Mathf.FloorToInt(userPercent).ToString()));
			category.name = "USER";
			category.transform.parent = listSpot;
			category.transform.position = nextListPos;
			// Moves below the 60-unit header so the grid starts under it.
			nextListPos -= new Vector3(0, 60);
			
			for(int i = 0; i < achievementsUser.Count; i++)
			{
				GameObject acObject = Instantiate(objectPrefab) as GameObject;
				// Entries are built one at a time, and each waits at least one frame because
				// initAchievementObject yields before doing its work.
				yield return StartCoroutine(acObject.GetComponent<office_achievement_object>().initAchievementObject(achievementsUser[i]));
				acObject.name = achievementsUser[i].achieve_id.ToString();
				acObject.transform.parent = listSpot;
				// i counts from 0 within this category, so each grid starts at its first column
				// below the header.
				acObject.transform.position = setObjectPosition(i);
				objectList.Add(acObject);
			}
		}
		if(achievementsCard.Count > 0)
		{
			// The cursor skips the USER grid with integer division: 15 entries give 15 / 7 = 2,
			// plus 1, so 3 * 195 = 585.
			nextListPos -= new Vector3(0, (Mathf.FloorToInt(achievementsUser.Count / 7) + 1) * 195);
			GameObject category = Instantiate(categoryPrefab) as GameObject;
			category.GetComponent<office_achievement_category>().InitCategoty("CARD", string.Format("{0:#00}",Mathf.FloorToInt(cardPercent).ToString()));
			category.name = "CARD";
			category.transform.parent = listSpot;
			category.transform.position = nextListPos;
			nextListPos -= new Vector3(0, 60);
			
			for(int i = 0; i < achievementsCard.Count; i++)
			{
				GameObject acObject = Instantiate(objectPrefab) as GameObject;
				yield return StartCoroutine(acObject.GetComponent<office_achievement_object>().initAchievementObject(achievementsCard[i]));
				acObject.name = achievementsCard[i].achieve_id.ToString();
				acObject.transform.parent = listSpot;
				acObject.transform.position = setObjectPosition(i);
				objectList.Add(acObject);
			}
		}
		if(achievementsQuest.Count > 0)
		{
			if(achievementsCard.Count > 0)
			{
				// This skips the CARD grid at 200 per row, so 8 cards give (1 + 1) * 200 = 400.
				nextListPos -= new Vector3(0, (Mathf.FloorToInt(achievementsCard.Count / 7) + 1) * 200);
			}
			else
			{
				// In this branch the drop adds the +1 row only when a USER section was laid out.
				nextListPos -= new Vector3(0, (achievementsUser.Count > 0 ? Mathf.FloorToInt(achievementsUser.Count / 7) + 1 : 0) * 195);
			}
			GameObject category = Instantiate(categoryPrefab) as GameObject;
			category.GetComponent<office_achievement_category>().InitCategoty("QUEST", string.Format("{0:#00}",Mathf.FloorToInt(questPercent).ToString()));
			category.name = "QUEST";
			category.transform.parent = listSpot;
			category.transform.position = nextListPos;
			nextListPos -= new Vector3(0, 60);
			
			for(int i = 0; i < achievementsQuest.Count; i++)
			{
				GameObject acObject = Instantiate(objectPrefab) as GameObject;
				yield return StartCoroutine(acObject.GetComponent<office_achievement_object>().initAchievementObject(achievementsQuest[i]));
				acObject.name = achievementsQuest[i].achieve_id.ToString();
				acObject.transform.parent = listSpot;
				acObject.transform.position = setObjectPosition(i);
				objectList.Add(acObject);
			}
		}

		// The scroll collider height is computed from the grid rows of each laid-out section,
		// 260 per grid row. For example, 15 user entries alone give (2 + 1) * 260 = 780.
		int layoutRows = (achievementsUser.Count > 0 ? achievementsUser.Count / 7 + 1 : 0)
			+ (achievementsCard.Count > 0 ? achievementsCard.Count / 7 + 1 : 0)
			+ (achievementsQuest.Count > 0 ? achievementsQuest.Count / 7 + 1 : 0);
		// The centre is shifted down by half the height so the box extends below listSpot, which
		// is where the rows lie.
		listSpot.GetComponent<BoxCollider>().size = new Vector3(1090, layoutRows * 260);
		listSpot.GetComponent<BoxCollider>().center = new Vector3(515, -layoutRows * 260 / 2, 0);
		listSpot.GetComponent<SmoothMove>().limitXStart = listSpot.transform.position.x;
		listSpot.GetComponent<SmoothMove>().limitXEnd = listSpot.transform.position.x;
		// The top scroll limit is the list's current y.
		listSpot.GetComponent<SmoothMove>().limitYStart = listSpot.transform.position.y;
		// Scrolling is locked horizontally. The vertical limit is 0 while there are fewer than 3
		// grid rows and is capped at 20000.
		listSpot.GetComponent<SmoothMove>().limitYEnd = listSpot.transform.position.y + Mathf.Clamp((layoutRows - 2) * 270, 0, 20000);
	}

	/// <summary>
	/// Places entry i in column i % 7, 150 apart, and row i / 7, 190 down, at z -1. For example, i
	/// = 9 goes 300 right and 190 down.
	/// </summary>
	Vector3 setObjectPosition(int i)
	{
		int x = (int)nextListPos.x + (i%7) * 150;
		int y = (int)nextListPos.y - Mathf.FloorToInt(i / 7) * 190;
		return new Vector3(x,y,-1);
	}
	
	/// <summary>
	/// This is called from an entry's click. The icon is enabled first and hidden again for types N
	/// and default. Unknown types show the raw type and amount.
	/// </summary>
	public void SetAchievementInformation(Constains.achievementStruct achiv)
	{
		achievementNameText.text = achiv.name;
		achievementDescText.text = CommonFunc.wrapLine(achievementDescText.gameObject, achiv.description, 500f, false);
		string rewardString = string.Empty;
		rewardIcon.enabled = true;

		switch(achiv.reward_type)
		{ 
		case "IT":	// 아이템
			// For IT the text is looked up by reward as a shop item id, while the icon uses
			// item_id.
			rewardString = GetItemType(achiv.reward);
			SetItemIcon(achiv.item_id);
			break;
		case "GD":	// 골드
			// Appending to the empty string works the same as assigning it.
			rewardString += "GOLD" + " + " + achiv.reward;
			rewardIcon.sprite = rewardGold;
			break;
		case "AC":	// AC
			rewardString += StringManager.getString("auction_3") + " + " + achiv.reward;
			rewardIcon.sprite = rewardAC;
			break;
		case "N":	// 칭호
			rewardString = StringManager.getString("officeAchievement_2");
			rewardIcon.enabled = false;
			break;
		case "CA":	//카드
			// For CA, reward is used as the character id in the icon sprite name.
			SetCharIcon(achiv.reward);
			rewardString = "x 1";
			break;
		default:
			rewardString += achiv.reward_type + " + " + achiv.reward;
			rewardIcon.enabled = false;
			break;
		}
		rewardDescText.text = rewardString;
		changeSelect(achiv.achieve_id.ToString());
	}

	void SetItemIcon(int itemid)
	{
		// Only ids below 100 or from 1000 up get a new sprite. Ids 100 to 999 keep whatever sprite
		// rewardIcon already showed.
		if(itemid < 100 || itemid >= 1000)
		{
			AssetBundle itemAssetBundle = AssetBundleManager.getAssetBundle("shopitem.unity3d", 1);
			rewardIcon.sprite = GM.getAssetBundleSprite(itemAssetBundle, "ui_shop_icon_item_" + itemid);
		}
	}

	void SetCharIcon(int charid)
	{
		AssetBundle itemAssetBundle = AssetBundleManager.getAssetBundle("charicon.unity3d", 1);
		rewardIcon.sprite = GM.getAssetBundleSprite(itemAssetBundle, charid + "_icon");
	}

	/// <summary>
	/// Returns "name x quantity" when the shop entry has a positive quantity, and "name x 1"
	/// otherwise.
	/// </summary>
	string GetItemType(int shopitemid)
	{
		string rewardString = string.Empty;
		Constains.itemStruct itemInfo = GM.GM.itemShopList.Find(x => x.shop_item_id.Equals(shopitemid));
		if(itemInfo.quantity > 0)
		{
			rewardString += GM.GM.itemShopList.Find(x => x.shop_item_id.Equals(shopitemid)).itemName + " x " + GM.GM.itemShopList.Find(x => x.shop_item_id.Equals(shopitemid)).quantity;
		}
		else
		{
			rewardString += GM.GM.itemShopList.Find(x => x.shop_item_id.Equals(shopitemid)).itemName + " x 1";
		}
		return rewardString;
	}
	
	/// <summary>
	/// Enables the checker on every entry whose name equals code and disables it on all others, so
	/// the last selection is the only one highlighted.
	/// </summary>
	void changeSelect(string code)
	{
		foreach(GameObject obj in objectList)
		{
			if(obj.name == code)
			{
				obj.GetComponent<office_achievement_object>().checker.enabled = true;
			}
			else
			{
				obj.GetComponent<office_achievement_object>().checker.enabled = false;
			}
		}
	}
}
