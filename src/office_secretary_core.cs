/*
 * Drives the secretary-selection screen. On Start it builds the list of secretary-eligible cards,
 * picks the user's saved secretary or else the first eligible card, prepares the character list,
 * shows that character with the change button lowered, and then clears the loading screen.
 * Selecting a card previews it and raises the change button when it differs from the saved
 * secretary. changeSecretary posts the selection and updates list markers, sprites, a popup and a
 * voice line. GM.GM.Gamedata.now_select_secretary is the shared selection that the selection, sort
 * and change paths all read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class office_secretary_core : MonoBehaviour {
	public CommonCharacter secCharObject;
	public office_secretaryList secretaryList;
	public TextMesh nameText;
	public TextMesh skillName;
	public TextMesh skillText;
	public GameObject sortPopupPrefab;
	public GameObject changeButton;
	public Sprite[] sortSprites;
	public SpriteRenderer[] sortIcons;

	GameManager GM;
	[HideInInspector]	public List<Constains.cardStruct> cardList;
	/// <summary>
	/// Busy flag for selectCard, so a tap that arrives while one selection is still animating is
	/// ignored rather than queued.
	/// </summary>
	bool functionWorking;

	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager> ();
	}
	IEnumerator Start(){
		yield return StartCoroutine(initSecretary());

		GM.setLoadingScreen (false);
	}
	IEnumerator initSecretary(){
		// The list is built only once; sortCharacterList replaces it with a sorted copy later.
		if (cardList == null) {
			setCardList();
		}

		// A secretary_card of 0 means none is saved, so the first eligible card is used; this
		// requires at least one card with secretary set.
		if(GM.GM.User.secretary_card != 0)
		{
			GM.GM.Gamedata.now_select_secretary = GM.GM.User.secretary_card;
		}else{
			GM.GM.Gamedata.now_select_secretary = cardList [0].id;
		}
		setInformation (GM.GM.CardList.Find (x => x.id == GM.GM.Gamedata.now_select_secretary));

		yield return StartCoroutine(secretaryList.initCharacterList());

		if (GM.GM.Gamedata.now_select_secretary != 0)
		{
			// The selection holds a card's id, but the character view needs that card's card_id,
			// so the card is looked up again.
			yield return StartCoroutine(setCharacter(GM.GM.CardList.Find (x => x.id == GM.GM.Gamedata.now_select_secretary).card_id));
			// Not awaited: the button slide runs alongside the rest of initialization.
			StartCoroutine(setChangeButton(false));
		}

		setSortInformation();

		yield return null;
	}
	public void setCardList(){
		cardList = new List<Constains.cardStruct> (GM.GM.CardList.FindAll (x => x.secretary == true));
	}
	public void setInformation(Constains.cardStruct card){
	}
	public IEnumerator setCharacter(int cardID){
		yield return StartCoroutine (secCharObject.setCardID (cardID, false, false, 1, 1));
	}
	public IEnumerator selectCard(Constains.cardStruct cardData){
		if (!functionWorking) {
			functionWorking = true;

			if (GM.GM.User.secretary_card != cardData.id) {
				StartCoroutine(setChangeButton(true));
			}else{
				StartCoroutine(setChangeButton(false));
			}

			yield return StartCoroutine (setCharacter (cardData.card_id));
			yield return StartCoroutine (secretaryList.changeSelect (cardData.id.ToString ()));

			functionWorking = false;
		}
	}
	public void showSortPopup(){
		GameObject sortPopup = Instantiate (sortPopupPrefab)as GameObject;
		sortPopup.name = "CommonSortPopup";
	}
	public void sortCharacterList(){
		GM.AM.PlayAudioOnce ("SE_SYSTEM_05", false);
		GM.SetOption (false);
		// Sorts by up to three keys in priority order, taken from the user's saved first, second
		// and third sort settings.
		cardList = CommonCardlistSort.sort (cardList, GM.GM.UnitList, new Constains.sortType[] { GM.GM.Gamedata.firstSort,GM.GM.Gamedata.secondSort,GM.GM.Gamedata.thirdSort });
		secretaryList.sortingList ();

		setInformation (GM.GM.CardList.Find (x => x.id == GM.GM.Gamedata.now_select_secretary));

		StartCoroutine (setCharacter (GM.GM.CardList.Find (x => x.id == GM.GM.Gamedata.now_select_secretary).card_id));

		setSortInformation ();
	}
	public IEnumerator changeSecretary(){
		// Saved before the request so the old list entry's secretary marker can be cleared
		// afterwards.
		int beforeSecretary = GM.GM.User.secretary_card;

		yield return StartCoroutine (GM.network (Constains.networkType.postChangeSecretary, new string[]{ GM.GM.Gamedata.now_select_secretary.ToString () }));
		if (!GM.getNetworkError ()) {
			if (beforeSecretary != 0) {
				// List entries are found by GameObject name, which is the card id as a string.
				GameObject.Find (beforeSecretary.ToString ()).GetComponent<CharacterListObject_core> ().isSecretary.enabled = false;
			}
			// Reads User.secretary_card after the request, so it marks whatever the user record
			// holds at that point.
			GameObject.Find (GM.GM.User.secretary_card.ToString ()).GetComponent<CharacterListObject_core> ().isSecretary.enabled = true;

			yield return StartCoroutine (GM.setSDSprites (GM.GM.CardList.Find (x => x.id == GM.GM.User.secretary_card).card_id));

			GameObject popup = Instantiate (GM.popupPrefab)as GameObject;
			popup.GetComponent<CommonPopupCore> ().initPopup (CommonPopupCore.popupType.OK, "warning", StringManager.getString ("officeSecretary_0"));
			GM.VM.XMLReadFile ("v_" + GM.GM.CardList.Find (x => x.id == GM.GM.Gamedata.now_select_secretary).character_id.ToString () + ".xml");
			// The clip suffix is a random 0 to 3 padded to two digits; for character_id 12 and a
			// roll of 2 the name is "V_Schange_12_02".
			StartCoroutine (GM.VM.playVoice ("V_Schange_" + GM.GM.CardList.Find (x => x.id == GM.GM.Gamedata.now_select_secretary).character_id.ToString () + "_" + UnityEngine.Random.Range (0, 4).ToString ("D2"), null, null));
			GM.SetOption (false);
		}
	}
	public void setSortInformation(){
		setSortSprite (GM.GM.Gamedata.firstSort, sortIcons [0]);
		setSortSprite (GM.GM.Gamedata.secondSort, sortIcons [1]);
		setSortSprite (GM.GM.Gamedata.thirdSort, sortIcons [2]);
	}
	/// <summary>
	/// The none case hides the icon, and the other listed types show sortSprites 0 to 4 in order.
	/// Any value not listed leaves the icon unchanged.
	/// </summary>
	void setSortSprite(Constains.sortType sortType, SpriteRenderer icon){
		switch(sortType){
		case Constains.sortType.none:
			icon.enabled = false;
			break;
		case Constains.sortType.id:
			icon.enabled = true;
			icon.sprite = sortSprites [0];
			break;
		case Constains.sortType.level:
			icon.enabled = true;
			icon.sprite = sortSprites [1];
			break;
		case Constains.sortType.name:
			icon.enabled = true;
			icon.sprite = sortSprites [2];
			break;
		case Constains.sortType.tier:
			icon.enabled = true;
			icon.sprite = sortSprites [3];
			break;
		case Constains.sortType.unit:
			icon.enabled = true;
			icon.sprite = sortSprites [4];
			break;
		}
	}
	IEnumerator setChangeButton(bool onoff){
		// The collider is off for the 0.3 s tween and turned back on after 0.4 s, so taps are
		// blocked while the button moves.
		changeButton.GetComponent<BoxCollider>().enabled = false;
		if (onoff) {
			iTween.MoveTo (changeButton, new Vector3 (310, -280, -101), 0.3f);
		} else {
			iTween.MoveTo (changeButton, new Vector3 (310, -380, -101), 0.3f);
		}
		yield return new WaitForSeconds (0.4f);
		changeButton.GetComponent<BoxCollider>().enabled = true;
	}
}
