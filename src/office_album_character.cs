/*
 * Shows one character's album page: a profile panel, a grid of costume tiles, and a list of
 * scenario entries that can replay a scene or page through its event CGs. Awake picks the
 * character's records out of the global lists using GM.GM.Gamedata.now_select_album_character, and
 * Start builds the views from them in a fixed order. Tiles and scenario objects call back into
 * costumeChange, setScriptEngine and showScenarioCG. SetCostumeScreen and SetEventScreen slide the
 * panels in and out and lock the three buttons while the tweens run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; // List<T> 使用のため
using System.Linq;

public class office_album_character : MonoBehaviour {

	public GameObject scriptEngineAddonPrefab;
	public GameObject albumObjectNonCGPrefab; // オブジェクト生成のPrefab
	public GameObject albumObjectPrefab; // オブジェクト生成のPrefab
	public TextMesh NameObjectText;   // オブジェクトテキスト表示用

	public GameObject characterImage;
	public GameObject characterWindow;
	public TextMesh characterWindowNameText;   // オブジェクトテキスト表示用
	public TextMesh characterWindowIllustText; 
	public TextMesh characterWindowDesctiptionText; 
	public TextMesh characterWindowCVText; 
	public TextMesh characterWindowBirthText; 
	public TextMesh characterWindowAgeText; 
	public TextMesh characterWindowHomeTownText; 
	public TextMesh characterWindowBloodTypeText; 
	public TextMesh characterWindowHeightText; 
	public TextMesh characterWindowThreeSizeText; 


	public GameObject costumeObjectPrefab; // オブジェクト生成のPrefab
	public SpriteRenderer costumeTextObject;   // オブジェクトテキスト表示用
	public Transform cgListGameObject;
	public Transform cgListSpot;
	public characterList_barControl cgListBar;

	public GameObject cgObject;
	public SpriteRenderer cgArtistTag;

	public Transform characterListGameObject;
	public Transform characterListSpot;
	public characterList_barControl characterListBar;

	public GameObject[] costumeTexts;
	public GameObject eventButton;
	public GameObject costumeButton;
	public GameObject backButton;

	/// <summary>
	/// Each costume tile object, in the order cardTree is walked. The slide and selection code
	/// loops over this list.
	/// </summary>
	List<GameObject> costumeObjList;
	/// <summary>
	/// Each scenario entry object created by initCGList, kept so moveCGList can switch them off and
	/// on.
	/// </summary>
	List<GameObject> albumObjList;
	List<Constains.collectionStruct> cards ;
	List<Constains.cardtreeStruct> cardTree ;
	List<Constains.scenarioStruct> scenario ;
	Constains.characterStruct character ;

	/// <summary>
	/// Names of the event CGs currently being paged through. nextScenatioCG reads entries from it
	/// by currentCGIndex.
	/// </summary>
	List<string> ECGList;

	int currentCGIndex;

	int currentFaceIndex;
	Vector3 costumeSpotPos;
	Vector3 originScenarioPos;

	GameManager GM;

	[HideInInspector]
	public int specialCostumeCount;
	/// <summary>
	/// Each record is matched by comparing its character_id string with the selected character id.
	/// cards and cardTree are sorted by card_id as strings, and scenario by its order field.
	/// </summary>
	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		albumObjList = new List<GameObject>();
		costumeObjList = new List<GameObject>();
		ECGList = new List<string>();


		character = GM.GM.characterList.Find(x=>x.character_id == GM.GM.Gamedata.now_select_album_character.ToString());
		cards = GM.GM.collectionList.FindAll(x=>x.character_id == GM.GM.Gamedata.now_select_album_character.ToString());
		cards.Sort((card1, card2) =>{ return card1.card_id.CompareTo(card2.card_id);});
		cardTree = GM.GM.cardtreeList.FindAll(x=>x.character_id == GM.GM.Gamedata.now_select_album_character.ToString());
		cardTree.Sort((card1, card2) =>{ return card1.card_id.CompareTo(card2.card_id);});
		scenario = GM.GM.scenarioList.FindAll(x=>x.character_id == GM.GM.Gamedata.now_select_album_character.ToString());
		scenario.Sort((scene1, scene2) =>{ return scene1.order.CompareTo(scene2.order);});
		// The label over the extra costume rows stays hidden until initCostume creates at least
		// one extra tile.
		costumeTexts [3].GetComponent<SpriteRenderer>().enabled = false;
		// Extra costume tiles are laid out in a grid whose top left sits 378 units below the list
		// origin.
		costumeSpotPos = new Vector3 ( characterListSpot.position.x, characterListSpot.position.y - 378);
		// Saved here so SetEventScreen can put the scenario list back at its starting scroll
		// position each time it opens.
		originScenarioPos = cgListSpot.localPosition;
		specialCostumeCount = 0;
		currentFaceIndex = 1;
	}
	/// <summary>
	/// The ECG_banner bundle is loaded first because showScenarioCG later fetches it without
	/// loading it. The default image uses the character id with "01" appended, so character 12
	/// gives card 1201. This matches the "01" tile that initCostume marks as selected.
	/// </summary>
	IEnumerator Start() {
		yield return StartCoroutine (GM.loadAssetBundle("ECG_banner.unity3d"));

		initCharacterInformation ();

		yield return StartCoroutine (initCGList ());
		yield return StartCoroutine (initCostume ());
		yield return StartCoroutine (setCharacterImage (int.Parse (GM.GM.Gamedata.now_select_album_character + "01")));
		GM.setLoadingScreen (false);
	}

	void initCharacterInformation(){
		characterWindowNameText.text = character.name;
		characterWindowIllustText.text = character.artist;
		characterWindowDesctiptionText.text = CommonFunc.wrapLine (characterWindowDesctiptionText.gameObject, character.description, 460f, false, 1f);
		characterWindowCVText.text = character.cv;
		characterWindowBirthText.text = character.birth_month + "月 " + character.birth_day + "日";
		characterWindowAgeText.text = character.age;
		characterWindowHomeTownText.text = character.hometown;
		characterWindowBloodTypeText.text = character.blood_type;
		characterWindowHeightText.text = character.height;
		characterWindowThreeSizeText.text = character.three_size;

	}

	IEnumerator initCostume()
	{
		for ( int i = 0 ; i < cardTree.Count ; i ++ ) {
			// The costume id is the last two characters of card_id, so "1203" gives "03". It
			// becomes the tile's object name, and costumeChange later joins it back onto the
			// character id.
			string costumeID = cardTree[i].card_id.Substring(cardTree[i].card_id.Length-2);
			GameObject costumeObj;
			// GameObject.Find searches the whole scene for an object with this name. If a tile
			// already exists under that name, it is reused instead of a new one being created.
			if (GameObject.Find (costumeID)) {
				costumeObj = GameObject.Find (costumeID);
			} else {
				costumeObj = Instantiate (costumeObjectPrefab) as GameObject;
				costumeObj.name = costumeID;
				costumeObj.transform.parent = characterListSpot;
				// Extra tiles fill a grid three wide, 125 apart across and 126 apart down. For
				// example, specialCostumeCount 4 lands in column 1 of row 1.
				costumeObj.transform.position = new Vector3 (costumeSpotPos.x + Mathf.FloorToInt (specialCostumeCount % 3) * 125, costumeSpotPos.y + Mathf.FloorToInt (specialCostumeCount  / 3) * -126, -1);
				specialCostumeCount++;
				if ( !costumeTexts [3].GetComponent<SpriteRenderer> ().enabled ) {
					costumeTexts [3].GetComponent<SpriteRenderer> ().enabled = true;
				}
			}
			costumeObj.GetComponent<office_album_character_costume>().setCardTreeData (cardTree [i]);
			// Collection data is only attached when the card is found among the collected cards.
			// Without it the tile keeps its "0" card id and stays unclickable.
			if ( cards.Contains(cards.Find(x=>x.card_id == cardTree[i].card_id ))  ) {
				costumeObj.GetComponent<office_album_character_costume>().setCollectionData (cards.Find(x=>x.card_id == cardTree[i].card_id ));
			}
			costumeObjList.Add (costumeObj);
		}

		// The level labels for the "02" and "03" costumes show each card's level_lower_bound. If
		// that card is not in the tree, the label is hidden.
		if ( cardTree.Exists(x=>x.card_id == GM.GM.Gamedata.now_select_album_character+"02")) {
			costumeTexts [1].GetComponent<office_object_number> ().setNumberSprite ( cardTree.Find(x=>x.card_id==GM.GM.Gamedata.now_select_album_character+"02").level_lower_bound);
		} else {
			costumeTexts [1].SetActive (false);
		}
		if ( cardTree.Exists(x=>x.card_id == GM.GM.Gamedata.now_select_album_character+"03")) {
			costumeTexts [2].GetComponent<office_object_number> ().setNumberSprite ( cardTree.Find(x=>x.card_id==GM.GM.Gamedata.now_select_album_character+"03").level_lower_bound);
		} else {
			costumeTexts [2].SetActive (false);
		}

		// Up to three extra tiles fit without scrolling. Beyond that, setCostumeScroll sizes the
		// drag area and the scroll bar.
		if (specialCostumeCount > 3) {
			setCostumeScroll ();
		} else {
			characterListBar.gameObject.SetActive (false);
		}

		// Tiles are initialised one after another, each finishing its icon load before the next
		// starts.
		foreach (GameObject costume in costumeObjList) {
			yield return StartCoroutine (costume.GetComponent<office_album_character_costume>().initCostumeObject ());
		}
		characterListSpot.Find ("01").GetComponent<office_album_character_costume>().setSelected (true);

	}

	/// <summary>
	/// Uses the Live2D path when the card's l2d flag is set, and otherwise uses the normal card
	/// mode. The face index is reset because a new image starts on face 1.
	/// </summary>
	IEnumerator setCharacterImage (int cardId) {
		if ( cards.Find(x=>x.card_id == cardId.ToString ()).l2d ) {
			yield return StartCoroutine (characterImage.GetComponent<CommonCharacter> ().setCardID (cardId, true, false, 1f, 1f));
		} else {
			yield return StartCoroutine (characterImage.GetComponent<CommonCharacter> ().setCardID (cardId,(int) CommonConstants.CARD_MODE.NORMAL));
		}
		characterImage.GetComponent<CommonCharacter> ().setScale (1.2f);
		currentFaceIndex = 1;

	}

	/// <summary>
	/// Called by a costume tile with its own name. The chosen tile gets selected, which switches
	/// off its collider, and every other tile is deselected. The card id is rebuilt from the
	/// character id plus the name, so "12" and "03" give 1203.
	/// </summary>
	public void costumeChange( string objectID ) {
		foreach ( GameObject costume in costumeObjList) {
			if ( costume.name == objectID ) {
				costume.GetComponent<office_album_character_costume>().setSelected ( true);
			} else {
				costume.GetComponent<office_album_character_costume>().setSelected ( false);
			}
		}

		StartCoroutine(setCharacterImage ( int.Parse(GM.GM.Gamedata.now_select_album_character + objectID) ) );
	}

	void setCostumeScroll ()
	{
		if (specialCostumeCount > 3) {
			// Nine is added for the three fixed rows; with 4 extras costList is 13, giving 5 rows
			// and a 675-high collider.
			int costList = 9 + specialCostumeCount;
			// The collider height is rows times 135, and its center sits half that height below
			// the spot, so the drag area hangs downward from the list origin.
			characterListSpot.GetComponent<BoxCollider> ().size = new Vector3 (550, Mathf.CeilToInt (costList / 3f) * 135, 1);
			characterListSpot.GetComponent<BoxCollider> ().center = new Vector3 ( 130, -(Mathf.CeilToInt (costList / 3f) * 135) / 2, 0);
			characterListSpot.GetComponent<SmoothMove> ().limitXStart = characterListSpot.transform.position.x;
			characterListSpot.GetComponent<SmoothMove> ().limitXEnd = characterListSpot.transform.position.x;
			characterListSpot.GetComponent<SmoothMove> ().limitYStart = characterListSpot.transform.position.y;
			// The scroll range runs from the current y to 132 units per row past the first. With 5
			// rows that is 528 above the start, clamped to between 0 and 30000. The limits are
			// world positions, so they are only valid for where the list currently sits.
			characterListSpot.GetComponent<SmoothMove> ().limitYEnd = Mathf.Clamp ( characterListSpot.GetComponent<SmoothMove> ().limitYStart + ((Mathf.CeilToInt (costList/3f) - 1) * 132), 0, 30000);
			characterListBar.initCharacterListBar ( characterListSpot.GetComponent<SmoothMove> ().limitYStart,
				characterListSpot.GetComponent<SmoothMove> ().limitYEnd,
				"Office_album_costume" );
			}
	}


	/// <summary>
	/// Scenario entries are stacked downward from the list spot. An entry with cg_num of zero or
	/// less uses the plain prefab and takes 75 units; an entry with CGs takes 110 units. The object
	/// is named after its order so setScriptEngine can find it again.
	/// </summary>
	IEnumerator initCGList()
	{
		yield return null;

		Vector3 currentPos = cgListSpot.position;
		for ( int i = 0 ; i < scenario.Count ; i++ ) {
			GameObject sceneObject = null;
			if ( scenario [i].cg_num <= 0) {
				sceneObject = Instantiate (albumObjectNonCGPrefab) as GameObject;
				sceneObject.transform.parent = cgListSpot;
				sceneObject.transform.position = currentPos;
				currentPos += new Vector3 (0f, -75);
			} else {
				sceneObject = Instantiate (albumObjectPrefab) as GameObject;
				sceneObject.transform.parent = cgListSpot;
				sceneObject.transform.position = currentPos;
				currentPos += new Vector3 (0f, -110);

			}
			yield return StartCoroutine (sceneObject.GetComponent<office_scenario_object> ().initScenarioObject (scenario [i]));
			sceneObject.name = scenario [i].order.ToString ();
			albumObjList.Add (sceneObject);
		}
		// Fewer than seven entries fit without scrolling, so the scroll bar is hidden.
		if (scenario.Count >= 7) {
			setCGListScroll ();
		} else {
			cgListBar.gameObject.SetActive (false);
		}
	}

	void setCGListScroll ()
	{
		// Height is 80 per entry without a CG and 115 per entry with one. For 4 plain and 3 CG
		// entries the collider is 665 high, and limitYEnd is start plus 3*80 + 2*115 = 470.
		int singleSceneCount = scenario.Count (x => x.cg_num == 0);
		int doubleSceneCount = scenario.Count (x => x.cg_num > 0);
		int sceneCount = singleSceneCount + doubleSceneCount;
		if (sceneCount >= 7) {
			cgListSpot.GetComponent<BoxCollider> ().size = new Vector3 (550, (singleSceneCount * 80) + (doubleSceneCount * 115), 1);
			cgListSpot.GetComponent<BoxCollider> ().center = new Vector3 ( 130, -( (singleSceneCount * 80) + (doubleSceneCount * 115))/2 , 0);
			cgListSpot.GetComponent<SmoothMove> ().limitXStart = cgListSpot.transform.position.x;
			cgListSpot.GetComponent<SmoothMove> ().limitXEnd = cgListSpot.transform.position.x;
			cgListSpot.GetComponent<SmoothMove> ().limitYStart = cgListSpot.transform.position.y;
			cgListSpot.GetComponent<SmoothMove> ().limitYEnd = Mathf.Clamp ( cgListSpot.GetComponent<SmoothMove> ().limitYStart + ((singleSceneCount-1) * 80) + ((doubleSceneCount-1 ) * 115) , 0, 30000);
			cgListBar.initCharacterListBar ( cgListSpot.GetComponent<SmoothMove> ().limitYStart,
				cgListSpot.GetComponent<SmoothMove> ().limitYEnd,
				"Office_album_scenario" );
		}
	}



	/// <summary>
	/// The order string is matched against each scene's order in text form. The chosen scene's file
	/// and id are written into the global game data before the script engine is created, so the
	/// engine reads them when it starts.
	/// </summary>
	public IEnumerator setScriptEngine (string order)
	{
		Constains.scenarioStruct scene = scenario.Find(x=>x.order.ToString() == order );
		GM.GM.Gamedata.loadXMLName = scene.xml_file;
		GM.GM.Gamedata.now_script_id = scene.xml_scene;


		GM.GM.conversation.scene = GM.GM.Gamedata.now_script_id;

		GM.AM.PauseAudio ();
		GM.NoticeBar.canCharge = false;
		// The engine prefab is placed off to the side at x -2000. The loop then checks every frame
		// until the object is destroyed, which is what ends the scene. After that, audio and
		// notice bar charging are restored.
		GameObject sea = Instantiate (scriptEngineAddonPrefab) as GameObject;
		sea.name = "ScriptEngine";
		sea.transform.position = new Vector3 (-2000, 0, -300);
		while ( true ) {
			if ( sea == null ) {
				break;
			}
			yield return null;
		}
		GM.NoticeBar.canCharge = true;
		GM.AM.RestartAudio ();

	}

	/// <summary>
	/// Keeps the list and starts again at its first entry. The artist tag comes from the ECG_banner
	/// bundle that Start loaded, using the first CG's name plus "_nm". The first CG is shown right
	/// away.
	/// </summary>
	public IEnumerator showScenarioCG (List<string> cglist)
	{
		Debug.Log ( cglist.Count);
		ECGList = cglist;
		currentCGIndex = 0;
		AssetBundle ECGAsset = AssetBundleManager.getAssetBundle ("ECG_banner.unity3d", (int)CommonConstants.HTTP_ACCESS_METHOD.FILELOAD);
		cgArtistTag.sprite = GM.getAssetBundleSprite (ECGAsset, ECGList [0] + "_nm");
		yield return StartCoroutine (nextScenatioCG ());
	}

	/// <summary>
	/// Each call shows the next CG from its own bundle, named after the entry plus ".unity3d", and
	/// then advances the index. Once the list is used up, the same call hides the CG, its collider
	/// and the artist tag.
	/// </summary>
	public IEnumerator nextScenatioCG ()
	{
		if (currentCGIndex < ECGList.Count) {
			yield return StartCoroutine (GM.loadAssetBundle (ECGList [currentCGIndex] + ".unity3d"));
			AssetBundle ECGAsset = AssetBundleManager.getAssetBundle (ECGList [currentCGIndex] + ".unity3d", (int)CommonConstants.HTTP_ACCESS_METHOD.FILELOAD);
			SpriteRenderer eventCGRenderer = cgObject.GetComponent<SpriteRenderer> ();
			eventCGRenderer.sprite = GM.getAssetBundleSprite(ECGList [currentCGIndex] + ".unity3d");
			eventCGRenderer.enabled = true;
			CommonFunc.DebugLOG<string> (eventCGRenderer.sprite.rect.width + " , " + eventCGRenderer.sprite.rect.height);
			// Small images are stretched to 1138 by 642. For example, a 568 by 321 sprite gets
			// scale 2.0035 by 2.0. Any sprite at least 1136 wide or over 512 high is shown at
			// scale 1.
			if (eventCGRenderer.sprite.rect.width < 1136 && eventCGRenderer.sprite.rect.height <= 512) {
				float scalerX = 1138 / (float)eventCGRenderer.sprite.rect.width;
				float scalerY = 642 / (float)eventCGRenderer.sprite.rect.height;
				cgObject.transform.localScale = new Vector3 (scalerX , scalerY , 1 );
			}else{
				cgObject.transform.localScale = new Vector3 (1f , 1 , 1 );
			}
			cgObject.GetComponent<SpriteRenderer> ().enabled = true;
			cgObject.GetComponent<BoxCollider> ().enabled = true;
			cgArtistTag.enabled = true;
			currentCGIndex++;
		} else {
			cgObject.GetComponent<SpriteRenderer> ().enabled = false;
			cgObject.GetComponent<BoxCollider> ().enabled = false;
			cgArtistTag.enabled = false;
		}
		yield return null;
	}

	/// <summary>
	/// All three button colliders stay off for 0.4 seconds, which covers the 0.2-second tweens and
	/// the 0.3-second list slide, so no taps arrive mid-move. The back button's menuFunc is
	/// switched so that back closes the costume view instead of leaving the page.
	/// </summary>
	public IEnumerator SetCostumeScreen  ( bool onoff )
	{
		backButton.GetComponent<BoxCollider> ().enabled = false;
		costumeButton.GetComponent<BoxCollider> ().enabled = false;
		eventButton.GetComponent<BoxCollider> ().enabled = false;
		if ( onoff ) {
			backButton.GetComponent<office_button>().menuFunc = "office_costume_back";
			// The list slide runs in its own coroutine alongside the window and button tweens, not
			// one after another.
			StartCoroutine( moveCostumeList (onoff));
			iTween.MoveBy ( characterWindow , new Vector3(1000,0) ,0.2f);
			iTween.MoveBy (costumeButton, new Vector3 (0, -100), 0.2f );
			iTween.MoveBy (eventButton, new Vector3 (0, -100), 0.2f );

			yield return new WaitForSeconds (0.4f);
		} else {
			backButton.GetComponent<office_button>().menuFunc = "back";
			StartCoroutine( moveCostumeList (onoff));

			iTween.MoveBy ( characterWindow , new Vector3(-1000,0) ,0.2f);
			iTween.MoveBy (costumeButton, new Vector3 (0, 100), 0.2f );
			iTween.MoveBy (eventButton, new Vector3 (0, 100), 0.2f );
			yield return new WaitForSeconds (0.4f);
		}
		backButton.GetComponent<BoxCollider> ().enabled = true;
		costumeButton.GetComponent<BoxCollider> ().enabled = true;
		eventButton.GetComponent<BoxCollider> ().enabled = true;
	}

	public IEnumerator SetEventScreen  ( bool onoff )
	{
		backButton.GetComponent<BoxCollider> ().enabled = false;
		costumeButton.GetComponent<BoxCollider> ().enabled = false;
		eventButton.GetComponent<BoxCollider> ().enabled = false;
		if ( onoff ) {
			// Resets any earlier scrolling so the scenario list always opens at its top.
			cgListSpot.localPosition = originScenarioPos;

			backButton.GetComponent<office_button>().menuFunc = "office_event_back";
			StartCoroutine( moveCGList (onoff));
			iTween.MoveBy ( characterWindow , new Vector3(1000,0) ,0.2f);
			iTween.MoveBy (costumeButton, new Vector3 (0, -100), 0.2f );
			iTween.MoveBy (eventButton, new Vector3 (0, -100), 0.2f );

			yield return new WaitForSeconds (0.4f);
		} else {
			backButton.GetComponent<office_button>().menuFunc = "back";
			StartCoroutine( moveCGList (onoff));

			iTween.MoveBy ( characterWindow , new Vector3(-1000,0) ,0.2f);
			iTween.MoveBy (costumeButton, new Vector3 (0, 100), 0.2f );
			iTween.MoveBy (eventButton, new Vector3 (0, 100), 0.2f );
			yield return new WaitForSeconds (0.4f);
		}
		backButton.GetComponent<BoxCollider> ().enabled = true;
		costumeButton.GetComponent<BoxCollider> ().enabled = true;
		eventButton.GetComponent<BoxCollider> ().enabled = true;
	}



	/// <summary>
	/// Colliders on the list and on every tile are off while the list slides 1000 units.
	/// setCostumeScroll runs afterward because the scroll limits depend on the list's new world
	/// position.
	/// </summary>
	IEnumerator moveCostumeList ( bool onoff )
	{
		characterListSpot.GetComponent<BoxCollider> ().enabled = false;
		

		foreach ( GameObject costume in costumeObjList ) {
			costume.GetComponent<BoxCollider> ().enabled = false;
		}

		if ( onoff ) {
			iTween.MoveBy ( characterListGameObject.gameObject , new Vector3(-1000,0) ,0.3f);
		} else {
			iTween.MoveBy ( characterListGameObject.gameObject , new Vector3(1000,0) ,0.3f);
		}

		yield return new WaitForSeconds (0.4f);

		characterListSpot.GetComponent<BoxCollider> ().enabled = true;
		foreach ( GameObject costume in costumeObjList ) {
			costume.GetComponent<BoxCollider> ().enabled = true;
		}
		setCostumeScroll ();
	}
	/// <summary>
	/// Works like moveCostumeList: entries are deactivated during the slide, and the scroll limits
	/// are rebuilt from the new position.
	/// </summary>
	IEnumerator moveCGList ( bool onoff )
	{
		cgListSpot.GetComponent<BoxCollider> ().enabled = false;

		foreach ( GameObject cg in albumObjList ) {
			cg.GetComponent<office_scenario_object> ().setActive (false);
		}

		if ( onoff ) {
			iTween.MoveBy ( cgListGameObject.gameObject , new Vector3(-1000,0) ,0.3f);
		} else {
			iTween.MoveBy ( cgListGameObject.gameObject , new Vector3(1000,0) ,0.3f);
		}
		yield return new WaitForSeconds (0.4f);
		cgListSpot.GetComponent<BoxCollider> ().enabled = true;

		foreach ( GameObject cg in albumObjList ) {
			cg.GetComponent<office_scenario_object> ().setActive (true);
		}
		setCGListScroll();
	}

	/// <summary>
	/// Applies the current face and then steps through faces 1 to 7, so face 7 wraps to 1. Because
	/// setCharacterImage resets the index to 1, the first call after a costume change shows face 1.
	/// </summary>
	public void changeFace ()
	{
		characterImage.GetComponent<CommonCharacter > ().setFace (currentFaceIndex);
		currentFaceIndex = (currentFaceIndex % 7) + 1;
	}
}
