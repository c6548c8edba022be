/*
 * Fills the office main screen with the player's profile. Start loads the character-icon bundle,
 * starts music, then awaits initOfficeMain. initOfficeMain requests the office data and copies
 * user fields from GM.GM into text meshes and office_object_number displays. Only after that are
 * achievements fetched and the loading screen hidden. The catchphrase is changed through a popup:
 * changeCatchPhrase screens it for banned words, and doChangeCatchPhrase sends it and redraws the
 * text.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class office_main_core : MonoBehaviour {
	// === ICON
	public	SpriteRenderer		userIcon;
	
	// === SECRETARY
	public	SpriteRenderer		secretaryIcon;
	
	// === WINDOW
	public	Transform			expBar;
	public	TextMesh			userNameText;
	public	TextMesh			unitNameText;
	public	TextMesh			catchphraceText;
	public	TextMesh			secretaryText;
	public	office_object_number levelNumber;
	public	office_object_number monthlyFameNumber;
	public	office_object_number totalFameNumber;
	public	office_object_number expFrontNumber;
	public	office_object_number expRearNumber;
	
	// === LOCAL
	public	SpriteRenderer	localArea;
	public	TextMesh		localText;
	public	Sprite[]		localList;
	
	// === FRIEND
	public	office_object_number	friendCurrentNumber;
	public	office_object_number	friendMaxNumber;
	public	TextMesh				friendText;
	
	// ================================================================================== //
	// ================================================================================== //
	// ================================================================================== //
	// ================================================================================== //
	#region INIT MEMBER
	private GameManager GM;
	
	// ================================================================================== //
	// ================================================================================== //
	// ================================================================================== //
	
	void Awake()
	{
		GM 						= GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
	}
	
	// Use this for initialization
	IEnumerator Start()
	{
		// The bundle must be loaded before initOfficeMain reads the secretary icon from it.
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
		
		// Music is started without waiting, so it plays while the data loads.
		StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_06", true));
		
		yield return StartCoroutine(initOfficeMain());
		
		yield return StartCoroutine(GM.network(Constains.networkType.archievementGet, null));
		
		GM.showFiveRocksPlacement("OnOffice");
		
		GM.setLoadingScreen(false);
	}
	#endregion
	
	// ================================================================================== //
	#region OFFICE MAIN CORE
	private IEnumerator initOfficeMain()
	{
		yield return StartCoroutine(GM.network(Constains.networkType.getOffice));
		
		// A secretary_card of 0 or less hides the icon. Otherwise the card with that id is found
		// in CardList, and its card_id plus "_icon" names the sprite.
		if(GM.GM.User.secretary_card > 0)
		{
			string secretaryIconString = GM.GM.CardList.Find(delegate(Constains.cardStruct x) {
																return x.id == GM.GM.User.secretary_card;
															}).card_id + "_icon";
			
			AssetBundle CharAsset	= GM.getAssetBundle("charicon.unity3d");
			secretaryIcon.sprite	= GM.getAssetBundleSprite(CharAsset, secretaryIconString);
		}
		else
			secretaryIcon.enabled = false;
		
		userNameText.text		= GM.GM.User.name;
		
		// A representative_unit of 0 falls back to unit 1 if present. With neither, the text keeps
		// its prefab value.
		if(GM.GM.User.representative_unit != 0)
			unitNameText.text 	= GM.GM.UnitList[GM.GM.User.representative_unit].name;
		else if(GM.GM.UnitList.ContainsKey(1))
			unitNameText.text 	= GM.GM.UnitList[1].name;
		
		// Tabs and line breaks are stripped so wrapLine alone sets the breaks at width 420. If the
		// cleanup throws, as Trim does on a null office_description, the raw value is passed
		// instead.
		try
		{
			catchphraceText.text	= CommonFunc.wrapLine
				(			
					catchphraceText.gameObject, 
					GM.GM.User.office_description.Trim().Replace("\t", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty),
					420.0f,
					false,
					1.0f
				);
		}catch(Exception)
		{
			catchphraceText.text	= CommonFunc.wrapLine
				(			
					catchphraceText.gameObject, 
					GM.GM.User.office_description, 
					420.0f,
					false,
					1.0f
				);
		}
		
		levelNumber.setNumberSprite(GM.GM.User.level);
		monthlyFameNumber.setNumberSprite(GM.GM.User.activity_point_monthly);
		totalFameNumber.setNumberSprite(GM.GM.User.activity_point);
		
		// Percent of the way to the next level, formatted with a '.' separator in every culture
		// and split in two. For example, exp 1234 of 5000 gives "24.68", which shows 24 and 68. A
		// value of 100% gives 100, which the front display caps at 99.
		string[] expStr = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:00.00}", ((float)GM.GM.User.exp / (float)GM.GM.User.nextExp) * 100).Split('.');
		expFrontNumber.setNumberSprite(int.Parse(expStr[0]));
		expRearNumber.setNumberSprite(int.Parse(expStr[1]));
		
		// The bar uses the same ratio clamped to 0..1, so it stays full when exp exceeds nextExp.
		expBar.localScale = new Vector3(Mathf.Clamp((float)GM.GM.User.exp / (float)GM.GM.User.nextExp, 0.0f, 1.0f), 1.0f, 1.0f);
		
		if(GM.GM.User.follower_count > 0)
			friendText.text 		= StringManager.getString("officeMain_4",new string[] {GM.GM.User.follower_count.ToString()});
		else
			friendText.text 		= StringManager.getString("officeMain_5");
		
		// The current count is the number of mutual friends, using the same filter as the friend
		// list screen.
		friendCurrentNumber.setNumberSprite(GM.GM.friendList.FindAll(delegate(Constains.friendStruct x){
															bool y = true;
															return x.friends_each_other == y;
														}).Count);
		friendMaxNumber.setNumberSprite(GM.GM.User.max_friend_number);
	}
	#endregion
	
	// ================================================================================== //
	#region // === CHANGE CATCHPHRASE
	public void	showCatchPhrasePopup()
	{
		GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
		
		popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.InputText, "catchphrase", string.Empty, "catchphrasechange");
	}
	
	/// <summary>
	/// A banned word stops the change before any request is made.
	/// </summary>
	public void	changeCatchPhrase(string catchphrase)
	{
		if(GM.CheckBannedWordContain(catchphrase) == true) // CHECK BANNEDWORD
		{
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			popupObject.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_11") );
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			
			return;
		}
		
		StartCoroutine(doChangeCatchPhrase(catchphrase));
	}
	
	private IEnumerator doChangeCatchPhrase(string catchphrase)
	{
		yield return StartCoroutine(GM.network(Constains.networkType.postChangeCatchPhrase, new string[] {catchphrase}));
		
		if(!GM.getNetworkError())
		{
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			
			popupObject.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "catchphrase", StringManager.getString("officeMain_0") );	// 送信したよ
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			
			// Reads GM.GM.User.office_description rather than the submitted catchphrase, with the
			// same cleanup as initOfficeMain.
			catchphraceText.text	= CommonFunc.wrapLine
				(			
					catchphraceText.gameObject, 
					GM.GM.User.office_description.Trim().Replace("\t", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty),
					420.0f,
					false,
					1.0f
				);
		}
		
		yield break;
	}
	#endregion
}
