/*
 * Builds the album grid of character cards. It first fetches the collection list over the network,
 * then reads the distinct card-tree character ids below 999 and picks one collected card per
 * character. It creates one card slot per card-tree character in a seven-column grid; only
 * characters the player has collected get card data and a clickable link. Start waits for this
 * setup before it places the ad and hides the loading screen. With more than 14 slots it sizes the
 * list's collider, the scroll limits and the scroll bar, and with 14 or fewer it hides the bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using static Constains;

public class office_album_main : MonoBehaviour 
{
	public GameObject characterCardPrefab;
	public Transform listSpot;
	public characterList_barControl barControl;

	List<cardtreeStruct> characters; // 수집된 카드를 담을 리스트
	List<string> cardTreeCharacters; // 카드트리에 있는 캐릭터 id를 담을 리스트
	List<GameObject> objList; // 생성된 카드오브젝트 모음

	Vector3 originPos;
	GameManager GM;///< 게임매니저

	[HideInInspector]
	public int charCountTotal;

	void Awake()
	{
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		objList = new List<GameObject>();
		characters = new List<cardtreeStruct>();
		cardTreeCharacters = new List<string>();
		// Grid origin, offset from listSpot by +65 on x and -95 on y.
		originPos = new Vector3(listSpot.position.x + 65, listSpot.position.y - 95);
		charCountTotal = 0;
	}

	public void QueryingList()
	{
		// 카드트리에서 캐릭터 아이디를 뽑아온다
		var cardtreeQuery = from x in GM.GM.cardtreeList
							group x by x.character_id into xl
							select new { id = xl.Key };

		foreach (var v in cardtreeQuery)
		{
			string charID = v.id;
			// int.Parse throws on a non-numeric id, and only ids below 999 become album slots.
			if (int.Parse(charID) < 999)
				cardTreeCharacters.Add(charID);
		}
		// The number of slots initAlbumMain creates, one per distinct card-tree character.
		charCountTotal = cardTreeCharacters.Count;

		var query = (from card in GM.GM.collectionList
					 group card by card.character_id into chargroup
					 select chargroup);
		foreach (var chargroup in query)
		{
			// Uses the last collected card of each character's group to find its card-tree entry.
			// If no entry matches, or its id is 999 or more, Find returns the list type's default
			// value, and that value is still added.
			cardtreeStruct o = GM.GM.cardtreeList.Find(x => x.card_id == chargroup.ElementAt(chargroup.Count() - 1).card_id && int.Parse(x.character_id) < 999);
			characters.Add(o);
		}
	}

	/// <summary>
	/// Seven slots per row, 145 apart horizontally and 190 vertically; for example, i = 9 gives
	/// column 2 and row 1, so x = origin x + 290 and y = origin y - 190.
	/// </summary>
	Vector2 setItemObjectPosition(int i)
	{
		int x = 0;
		int y = 0;
		x = Mathf.FloorToInt(originPos.x) + (i % 7) * 145;
		y = Mathf.FloorToInt(originPos.y) - Mathf.FloorToInt(i / 7) * 190;

		return new Vector2(x, y);
	}

	IEnumerator Start() {
  yield return StartCoroutine(initAlbumMain());

		GM.showFiveRocksPlacement("OnOfficeAlbum");
		GM.setLoadingScreen(false);
	}

	IEnumerator initAlbumMain()
	{
		yield return StartCoroutine(GM.network(networkType.getCollectionList));

		QueryingList();

		for (int i = 0; i < charCountTotal; i++)
		{
			GameObject card = Instantiate(characterCardPrefab) as GameObject;
			card.transform.parent = listSpot;
			card.transform.position = setItemObjectPosition(i);
			// Slots for characters the player has not collected stay as blank cards with no
			// collider and no button action.
			if (characters.Exists(x => x.character_id == cardTreeCharacters[i]))
			{
				cardtreeStruct character = characters.Find(x => x.character_id == cardTreeCharacters[i]);
				card.name = character.character_id;
				card.GetComponent<CommonCardSmall>().initAlbumCard(character);
				// office_button's album_character_select parses this id as an int.
				card.GetComponent<office_button>().menuFuncValue = character.character_id;
			}
			else
			{
				card.GetComponent<BoxCollider>().enabled = false;
				card.GetComponent<office_button>().menuFunc = "None";
				card.GetComponent<office_button>().menuFuncValue = "0";
			}
			objList.Add(card);
		}

		// More than two full rows means scrolling. For example, 20 slots give 20 / 7 + 1 = 3 rows,
		// a collider 630 high centred at -315, and limitYEnd = limitYStart + 390, clamped to
		// 0..30000.
		if (charCountTotal > 14)
		{
			listSpot.GetComponent<BoxCollider>().size = new Vector3(1080, (Mathf.FloorToInt(objList.Count / 7) + 1) * 210, 1);
			listSpot.GetComponent<BoxCollider>().center = new Vector3(500, -((Mathf.FloorToInt(objList.Count / 7) + 1) * 210) / 2, 0);
			listSpot.GetComponent<SmoothMove>().limitXStart = listSpot.transform.position.x;
			listSpot.GetComponent<SmoothMove>().limitXEnd = listSpot.transform.position.x;
			listSpot.GetComponent<SmoothMove>().limitYStart = listSpot.transform.position.y;
			listSpot.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(listSpot.GetComponent<SmoothMove>().limitYStart + Mathf.FloorToInt(objList.Count / 7) * 195, 0, 30000);

			barControl.initCharacterListBar(listSpot.GetComponent<SmoothMove>().limitYStart, listSpot.GetComponent<SmoothMove>().limitYEnd, "Office_album");
		}
		else
		{
			barControl.gameObject.SetActive(false);
		}
  }
}
