/*
 * Runs the audition sequence that shows newly obtained cards one at a time, each with its own
 * script scene. Start builds one character object per card not yet shown, starting from
 * Gamedata.newCardsIndex, then InitAutition plays the stage intro, or jumps straight to the
 * stage's end pose on later passes, and starts the script controller. third_Effect walks the
 * cards: it fades a card in, calls StartAudition, and waits until the script's AuditionEnd handler
 * sets isEndofFile and advances newCardsIndex. After the last card, single scouts offer a repeat
 * choice that may buy another card and reload this scene; other scouts go to the result scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class audition_core : ScriptEngine_Core
{
	public SpriteRenderer blackBG;
	public SpriteRenderer whiteBG;
	public SpriteRenderer whiteCard;
	public SpriteRenderer effect0;

	public GameObject stageObject;
	public GameObject lampObject;
	public SpriteRenderer stageImage;
	public SpriteRenderer stageImageBlur;
	public SpriteRenderer stageBlack;
	public SpriteRenderer idolImage;
	public SpriteRenderer lampLeft;
	public SpriteRenderer lampRight;
	public SpriteRenderer lampLightLeft;
	public SpriteRenderer lampLightRight;
	public SpriteRenderer lightCircleLeft;
	public SpriteRenderer lightCircleRight;

	public Sprite[] costTypeSprites;

	/// <summary>
	/// One entry per card still to show, in newCards order; only card_id is filled in.
	/// </summary>
	List<Constains.cardStruct> cardList;
	/// <summary>
	/// Character objects created in Start, one per remaining card and in the same order;
	/// third_Effect and addCharacter index it with nowCharIndex.
	/// </summary>
	List<GameObject> charObjectList;

	public GameObject pointChargePopup;

	/// <summary>
	/// Handshake flag: third_Effect clears it before running a card's script and polls it, and
	/// readScriptFuncAuditionEnd sets it when that card's script ends.
	/// </summary>
	protected bool isEndofFile;
	protected string nextSceneID;
	/// <summary>
	/// Loop index of third_Effect, also read by addCharacter to pick which pre-built object the
	/// script engine uses for the current card.
	/// </summary>
	protected int nowCharIndex;

	public SpecialStarCore specialStar;

	[HideInInspector]
	public bool isContinuable;
	[HideInInspector]
	public bool buttonSelect;

	int[] testCharSet = {20101, 20501, 20601};

    override protected void Awake()
    {
		// Overlays start fully transparent; the intro in InitAutition fades them in and out.
		base.Awake();
		SetAlpha(stageImageBlur, 0.0f);
		SetAlpha(stageBlack, 0.0f);
		SetAlpha(idolImage, 1.0f);
		SetAlpha(whiteCard, 0.0f);
		SetAlpha(effect0, 0.0f);
    }

    override protected IEnumerator Start()
    {
		// GM.GM holds the game data used throughout; a GameObject tagged GAMEMASTER must exist
		// before this runs.
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();

		// A nonzero index means earlier cards were already shown, so the stage is set directly to
		// the pose that second_Effect ends in. The lamp angles 355 and 5 are the same final angles
		// that leftLampMove (-5) and rightLampMove (5) reach.
		if(GM.GM.Gamedata.newCardsIndex != 0)
		{
			SetAlpha(stageImage, 1.0f);
			SetAlpha(idolImage, 1.0f);
			stageObject.transform.localScale = new Vector3(1.2f, 1.2f);
			stageObject.transform.position = new Vector3(0, 200, stageObject.transform.position.z);
			idolImage.transform.localScale = new Vector3(2.2f, 2.2f);
			idolImage.transform.position = new Vector3(0, 200, idolImage.transform.position.z);

			lampLeft.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 355));
			lampRight.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 5));
			lampLightLeft.enabled = true;
			lampLightRight.enabled = true;
		}

		// The music is started and paused straight away; InitAutition resumes it with RestartAudio
		// once the visuals are ready.
		yield return StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_04", true));
		GM.AM.PauseAudio();

		if(GM.GM.Gamedata.scoutNow.number == 1)		//scout count
		{
			isContinuable = true;
			GameObject.Find("SkipButton").SetActive(false);
		}
		else
		{
			isContinuable = false;
		}

		cardList = new List<Constains.cardStruct>();
		charObjectList = new List<GameObject>();

		// Starts at newCardsIndex, so after a reload only the cards not yet shown get entries.
		// Example: 3 new cards with index 1 gives 2 entries.
		for(int i=GM.GM.Gamedata.newCardsIndex; i<GM.GM.Gamedata.newCards.Count; i++)
		{
			Constains.cardStruct cardNode = default(Constains.cardStruct);
			cardNode.card_id = GM.GM.Gamedata.newCards[i].card_id;
			cardList.Add(cardNode);
		}

		foreach(Constains.cardStruct cardNode in cardList)
		{
			GameObject cardObj = Instantiate(SCRIPT_CHAR) as GameObject;
			// Left-side start point; third_Effect slides each object from here to x 0 and then out
			// to x 568.
			cardObj.transform.position = new Vector3(-568, -320, -50);
			charObjectList.Add(cardObj);
		}

		yield return StartCoroutine(initAutionScriptEngine());
		yield return StartCoroutine(InitAutition());
    }

	protected IEnumerator initAutionScriptEngine()
	{
		scriptLineQueue = new Queue<string>();
		scriptFuncQueue = new Queue<string>();
		
		yield return StartCoroutine(GM.loadAssetBundle("script.unity3d"));

		// Looks up the currently selected card twice, once for its character_id and once for its
		// card_id, and stores both as strings for the base engine.
		nowSelectCharID = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).character_id.ToString();
		nowSelectCharCardID = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).card_id.ToString();

		// Fresh character map and bundle lists, so characters from an earlier run do not stay
		// registered under the same target keys.
		scriptCharacterList = new Dictionary<string, Constains.scriptCharacterList>();
		assetBundleList = new List<Constains.assetBundleListStruct>();
		loadedAssetBundleList = new List<AssetBundle>();

		SceneCount = 0;
		LineCount = 0;
		isSkip = false;
		isAuto = false;
		isSelect = false;
		isTextShow = false;
		isTextWindowOpen = false;
		nextXML = new Queue<string>();

		// Timing and text limits used by the base engine's auto, skip and text display.
		autoWaitTime = 1.0f;
		skipWaitTime = 0.03f;
		textShowTime = 0.02f;
		maxTextLength = 35;
		
		MentalObject.SetActive(false);
		
		yield return null;
	}

	/// <summary>
	/// Starts the script for one card. With callCount 0 the start file becomes the file to load and
	/// the scene id comes from the current conversation; with any other value the file is only
	/// queued behind the current one.
	/// </summary>
	protected void StartAudition(int callCount)
	{
		CommonFunc.DebugLOG("StartAudition!");
		if(callCount == 0)
		{
			GM.GM.Gamedata.loadXMLName = "auditionStart.xml";
			GM.GM.Gamedata.now_script_id = GM.GM.conversation.scene;
		}
		else
		{
			nextXMLEnqueue("auditionStart.xml");
		}
		isEndofFile = false;
		// Reads whatever file name loadXMLName holds now, which is only set here on the first
		// call.
		scriptDB = GetComponent<ScriptEngine_XML_Loader>().XMLReadFile(GM.GM.Gamedata.loadXMLName);
		
		// Pushes a line entry whose value is the queue's count before the add (for example "0"
		// when empty), then moves the state machine out of Idle with NextState.
		scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
		currentState = State.Idle;
		NextState();
	}

	/**
	 * The method which reads script data about "キャラのSET" action and processes.
	 * @param readData 1line script data. Type Constains.scriptElement.
	 * @return IEnumrator
	 */
	protected override IEnumerator readScriptFuncSetCharImg( List<Constains.scriptElement> readData )
	{
		string target = null;
		string charcode = null;
		string cardcode = null;
		string usercardid = null;
		string body = null;
		string face = null;
		string emoticon = null;
		string motion = null;

		for( int i=0; i<readData.Count; i++ )
		{
			switch( readData[i].name )
			{
				// The target value in the script is not used; the key is always the current
				// newCardsIndex as text, so each card's script addresses its own character slot.
				case Constains.scriptElement.scriptEleName.target:		target = GM.GM.Gamedata.newCardsIndex.ToString();	break;
				case Constains.scriptElement.scriptEleName.charcode:	charcode = readData[i].value;	break;
				case Constains.scriptElement.scriptEleName.cardcode:	cardcode = readData[i].value;	break;
				case Constains.scriptElement.scriptEleName.usercardid:	usercardid = readData[i].value;		break;
				case Constains.scriptElement.scriptEleName.body:		body = readData[i].value;		break;
				case Constains.scriptElement.scriptEleName.face:		face = readData[i].value;		break;
				case Constains.scriptElement.scriptEleName.emoticon:	break;
				case Constains.scriptElement.scriptEleName.motion:		motion = readData[i].value;		break;
				default: break;
			}
		}

		// Source of the asset name, checked in this order: a user card id (looked up in the owned
		// cards), an explicit card code, a character code plus "01" (for example "201" gives
		// "20101"), and finally the name of the object already registered under target.
		string assetName = null;

		if( usercardid != null )					//if set userCardID, set user's character
		{
			Constains.cardStruct p = GM.GM.CardList.Find(x => x.id == int.Parse( usercardid ));
			assetName = p.card_id.ToString();
		}
		else if( cardcode != null )					//if set cardcode, set target's cardID
		{
			assetName = cardcode;
		}
		else if( charcode != null )					//if set charcode, set target's default cardID
		{
			assetName = charcode + "01";
		}
		else
		{
			Constains.scriptCharacterList CharacterNode;
			scriptCharacterList.TryGetValue(target, out CharacterNode);
			assetName = CharacterNode.charObject.name;
		}

		// Body and face default to "1"; both are later parsed as integers.
		if( body == null )							//if no set body, set default value
		{
			body = "1";
		}
		if( face == null )							//if no set face, set default value
		{
			face = "1";
		}
		// Nothing is loaded when the script gave no target element.
		if( target != null )
		{
			yield return StartCoroutine(LoadCharAssetBundle(target, assetName, body, face, 1));
		}
		// The motion goes to the character now registered under target, so it runs after the load
		// step that may have created it.
		if( motion != null )
		{
			Constains.scriptCharacterList CharacterNode;
			scriptCharacterList.TryGetValue(target, out CharacterNode);
			CharacterNode.charObject.GetComponent<CommonCharacter>().setMotion( motion );
		}
	}

	/// <summary>
	/// Reuses the character registered under target, creating it through addCharacter first if
	/// absent, which means addCharacter's Add never meets a key that already exists. setCardID is
	/// started without waiting, so the coroutine ends before the image change finishes.
	/// </summary>
	protected override IEnumerator LoadCharAssetBundle(string target, string assetName, string body, string face, int ABver)
	{
		Constains.scriptCharacterList CharacterNode;
		if(!(scriptCharacterList.TryGetValue(target, out CharacterNode)))
		{
			yield return StartCoroutine(addCharacter(target, assetName, 0, 0.3f));
			// Looks the entry up again because addCharacter has just added it.
			scriptCharacterList.TryGetValue(target, out CharacterNode);
		}
		StartCoroutine(CharacterNode.charObject.GetComponent<CommonCharacter>().setCardID(int.Parse(assetName), int.Parse(body), int.Parse(face)));
		yield return null;
	}

	/// <summary>
	/// Does not create an object: it adopts the object prepared in Start at nowCharIndex, renames
	/// it to the asset name and moves it under the character set object. Waits for the card image,
	/// turns off touch, sets scale 1.2, then registers it under target with the given pos. actmsec
	/// is not read.
	/// </summary>
	protected override IEnumerator addCharacter(string target, string assetName, float pos, float actmsec)
	{
		Constains.scriptCharacterList addCharListNode = default(Constains.scriptCharacterList);
		GameObject addChar = charObjectList[nowCharIndex];

		addChar.name = assetName;
		addChar.transform.parent = characterSetObject.transform;
		yield return StartCoroutine(addChar.GetComponent<CommonCharacter>().setCardID(int.Parse(assetName), false, false, 1f, 1f));
		addChar.GetComponent<CommonCharacter>().setTouchEnabled(false);
		addChar.GetComponent<CommonCharacter>().setScale(1.2f);

		addCharListNode.charObject = addChar;

		addCharListNode.pos = pos;
		scriptCharacterList.Add(target, addCharListNode);
	}

	protected override IEnumerator closeTextWindow( List<Constains.scriptElement> readData = null )
	{
		if( readData != null )
		{
			float waitmsec = 0F;
			for( int i=0; i<readData.Count; i++ )
			{
				switch( readData[i].name )
				{
					// Script values are in milliseconds: "500" becomes a 0.5 second wait before
					// the window closes.
					case Constains.scriptElement.scriptEleName.waitmsec:	waitmsec = float.Parse( readData[i].value ) / 1000.0f;	break;
					default: break;
				}
			}
			yield return new WaitForSeconds(waitmsec);
		}

		// When skipping, the window is placed directly 330 units below this object instead of
		// animating back.
		if( isSkip == false )
		{
			transformTextW.GetComponent<SmoothMove>().resetPosition();
		}
		else
		{
			transformTextW.position = new Vector3(
				this.transform.position.x,
				this.transform.position.y - 330f,
				transformTextW.position.z);
		}
		isTextWindowOpen = false;
	}

	/// <summary>
	/// Turns off auto and skip, closes the choice panel, starts closing the text window without
	/// waiting for it, and empties both script queues so no pending line or function runs.
	/// </summary>
	public override void closeEngine()
	{
		CommonFunc.DebugLOG("CloseEngine");

		isAuto = false;
		isSkip = false;
		closeSelect();
		StartCoroutine(closeTextWindow());
		scriptFuncQueue.Clear();
		scriptLineQueue.Clear();
	}

	protected override IEnumerator readScriptFuncAuditionStart( List<Constains.scriptElement> readData )
	{
		CommonFunc.DebugLOG("AuditionStart");

		// Clears the end flag before sharing the same card-routing logic as AuditionNext.
		isEndofFile = false;
		yield return StartCoroutine(readScriptFuncAuditionNext(readData));
		yield return null;
	}

	/// <summary>
	/// Routes the script to the current card's scene: a first-time character gets scene
	/// "&lt;character_id&gt;_2", otherwise "_3" (character 201 seen for the first time gives
	/// "201_2"). It queues "g_&lt;character_id&gt;.xml" and then "AuditionEnd.xml". When there are
	/// no cards or the index is past the end, only the end file is queued.
	/// </summary>
	protected override IEnumerator readScriptFuncAuditionNext( List<Constains.scriptElement> readData )
	{
		System.GC.Collect();
		CommonFunc.DebugLOG("AuditionNext " + GM.GM.Gamedata.newCardsIndex);
		if(GM.GM.Gamedata.newCards.Count > 0)
		{
			if(GM.GM.Gamedata.newCards.Count > GM.GM.Gamedata.newCardsIndex)
			{
				if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].firstScout == true)
				{
					nextSceneID = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id + "_2";
				}
				else
				{
					nextSceneID = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id + "_3";
				}

				CommonFunc.DebugLOG(nextSceneID);
				GM.GM.Gamedata.now_script_id = nextSceneID;
				nextXMLEnqueue("g_" + GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id + ".xml");
				nextXMLEnqueue("AuditionEnd.xml");
			}
			else
			{
				nextXMLEnqueue("AuditionEnd.xml");
			}
		}
		else
		{
			nextXMLEnqueue("AuditionEnd.xml");
		}
		// Gives the controller another line entry so the queued files are read.
		scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
		yield return null;
	}

	protected override IEnumerator readScriptFuncAuditionEnd( List<Constains.scriptElement> readData )
	{
		CommonFunc.DebugLOG("AuditionEnd");

		// Moves to the next card before isEndofFile is set, so when third_Effect resumes, its next
		// pass and the next AuditionNext both read the following card.
		GM.GM.Gamedata.newCardsIndex ++;
		
		yield return StartCoroutine(closeTextWindow());
		// Releases the wait loop in third_Effect for the current card.
		isEndofFile = true;
		scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
		yield return null;
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Always writes white RGB, so only transparency changes and any tint on the renderer is
	/// replaced.
	/// </summary>
	void SetAlpha(SpriteRenderer obj, float alpha)
	{
		obj.color = new Color(1, 1, 1, alpha);
	}

	/// <summary>
	/// The full intro plays only on the first pass (index 0). Afterwards the stage is placed
	/// straight into the pose second_Effect ends in, the same values Start uses.
	/// </summary>
	IEnumerator InitAutition()
	{
		if(GM.GM.Gamedata.newCardsIndex == 0)
		{
			SetAlpha(stageImage, 0.0f);
			stageObject.transform.localScale = new Vector3(0.63f, 0.63f);
			GM.setLoadingScreen(false);
			iTween.ScaleTo(whiteCard.gameObject, new Vector3(0.5f, 0.6f), 1f);
			// speed 2 makes this fade take about half a second; first_Effect then flashes at the
			// same time as the white card keeps scaling.
			yield return StartCoroutine(SetObjectAlpha(0f, 1f, 2f, whiteCard));
			StartCoroutine(first_Effect());
			yield return new WaitForSeconds(0.2f);
			iTween.ScaleTo(whiteCard.gameObject, new Vector3(0.6f, 0.7f), 1f);
			yield return new WaitForSeconds(0.8f);
			iTween.ScaleTo(whiteCard.gameObject, new Vector3(1.3f, 1.4f), 1f);
			// The white card fades out without waiting while second_Effect runs.
			StartCoroutine(SetObjectAlpha(1f, 0f, 1f, whiteCard));
			yield return StartCoroutine(second_Effect());
		}
		else
		{
			SetAlpha(stageImage, 1.0f);
			SetAlpha(idolImage, 1.0f);
			stageObject.transform.localScale = new Vector3(1.2f, 1.2f);
			stageObject.transform.position = new Vector3(0, 200, stageObject.transform.position.z);
			idolImage.transform.localScale = new Vector3(2.2f, 2.2f);
			idolImage.transform.position = new Vector3(0, 200, idolImage.transform.position.z);
			GM.setLoadingScreen(false);
		}
		GM.AM.RestartAudio();

		// Runs the engine setup again so the queues and flags are fresh right before
		// readScriptController starts; the controller is started without waiting and runs
		// alongside third_Effect.
		yield return StartCoroutine(initAutionScriptEngine());
		StartCoroutine(readScriptController());

		yield return StartCoroutine(third_Effect());
		// The choice appears only after every card's script has finished, because third_Effect is
		// awaited first.
		if(isContinuable)
		{
			yield return StartCoroutine(showSelectOption());
		}

		if(isContinuable)
		{
			// Reloading this scene restarts the flow; Start then sees the current newCardsIndex
			// and skips the intro if it is nonzero.
			Application.LoadLevel("scene_Audition");
		}
		else
		{
			GM.loadScene("scene_Scout_result");
		}
	}

	/// <summary>
	/// Flashes effect0 three times. At speed 5 each fade takes about 0.2 seconds, about 1.2 seconds
	/// in all, and it grows to twice its size during the last fade-out.
	/// </summary>
	IEnumerator first_Effect()
	{
		for(int i=0; i<2; i++)
		{
			yield return StartCoroutine(SetObjectAlpha(0f, 1f, 5f, effect0));
			yield return StartCoroutine(SetObjectAlpha(1f, 0f, 5f, effect0));
		}
		yield return StartCoroutine(SetObjectAlpha(0f, 1f, 5f, effect0));
		iTween.ScaleTo(effect0.gameObject, new Vector3(2f, 2f), 1f);
		yield return StartCoroutine(SetObjectAlpha(1f, 0f, 5f, effect0));
	}

	/// <summary>
	/// Zooms the stage out while a blurred copy and a black layer fade in over about a second. The
	/// sharp stage is then shown under the blur, which fades in about 0.1 seconds. Lamps and their
	/// beams switch on at 0.1 second steps with a white flash, and both lamps sweep.
	/// </summary>
	IEnumerator second_Effect()
	{
		GM.AM.PlayAudioOnce("SE_SYSTEM_07", false);
		iTween.ScaleTo(stageObject, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 1.5f));
		iTween.ScaleTo(lampObject, iTween.Hash("x", 1.25f, "y", 1.25f, "time", 1.5f));
		iTween.ScaleTo(stageImageBlur.gameObject, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 1.5f));
		iTween.ScaleTo(idolImage.gameObject, iTween.Hash("x", 1.6f, "y", 1.6f, "time", 1.5f));
		yield return StartCoroutine(SetObjectAlpha(0f, 1f, 1f, stageImageBlur, stageBlack));
		SetAlpha(stageImage, 1f);
		yield return StartCoroutine(SetObjectAlpha(1f, 0f, 10f, stageImageBlur));
		lampLeft.enabled = lampRight.enabled = true;		//후광 등장
		yield return new WaitForSeconds(0.1f);
		lampLightLeft.enabled = true;
		yield return new WaitForSeconds(0.1f);
		lampLightRight.enabled = true;
		whiteBG.enabled = true;
		yield return new WaitForSeconds(0.1f);
		whiteBG.enabled = false;
		StartCoroutine(leftLampMove());
		// Both lamp routines last 3.5 seconds (0.5 plus three 1-second steps), so waiting for the
		// right one also covers the left.
		yield return StartCoroutine(rightLampMove());
		GM.AM.PlayAudioOnce("SE_SYSTEM_09", false);
		StartCoroutine(SetObjectAlpha(1f, 0f, 2f, stageBlack));
		// The black layer fades out at the same time as the idol fades in, both over about 0.5
		// seconds.
		yield return StartCoroutine(SetObjectAlpha(0f, 1f, 2f, idolImage));
		lightCircleLeft.enabled = false;
		lightCircleRight.enabled = false;
		// Final zoom-in to the pose that Start and InitAutition set directly on later passes:
		// stage 1.2, idol 2.2 at y 200.
		iTween.ScaleTo(stageObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 1f));
		iTween.ScaleTo(stageImageBlur.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 1f));
		iTween.ScaleTo(lampObject, iTween.Hash("x", 1.75f, "y", 1.75f, "time", 1f));
		iTween.ScaleTo(idolImage.gameObject, iTween.Hash("x", 2.2f, "y", 2.2f, "time", 1f));
		iTween.ScaleTo(stageBlack.gameObject, iTween.Hash("x", 2.2f, "y", 2.4f, "time", 1f));
		iTween.MoveAdd(stageObject, iTween.Hash("y", 50f, "time", 1f));
		iTween.MoveAdd(stageImageBlur.gameObject, iTween.Hash("y", 50f, "time", 1f));
		iTween.MoveTo(idolImage.gameObject, iTween.Hash("y", 200f, "time", 1f));
		iTween.MoveTo(stageBlack.gameObject, iTween.Hash("y", 180f, "time", 1f));
		
	}

	IEnumerator third_Effect()
	{
		CommonFunc.DebugLOG(GM.GM.Gamedata.newCardsIndex + "/" + GM.GM.Gamedata.newCards.Count);
		// Computed once before the loop. Each pass reads newCards[newCardsIndex], and that index
		// grows by one when each card's script ends. Example: 3 cards from index 0 run three
		// passes that read cards 0, 1 and 2.
		int maxCount = GM.GM.Gamedata.newCards.Count - GM.GM.Gamedata.newCardsIndex;
		for(nowCharIndex = 0; nowCharIndex < maxCount; nowCharIndex++)
		{
			GameObject objNode = charObjectList[nowCharIndex];
			yield return StartCoroutine(objNode.GetComponent<CommonCharacter>().setCardID(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].card_id, false, false, 1f, 1f));
			objNode.GetComponent<CommonCharacter>().SetAlpha(0f);
			objNode.GetComponent<CommonCharacter>().setScale(1.2f);
			GM.AM.PlayAudioOnce("SE_SYSTEM_08", false);
			iTween.MoveTo(objNode, iTween.Hash("x", 0, "time", 1f));

			float alpha = 0.0f;
			while(alpha < 1f)
			{
				// Time.deltaTime * 2 makes the fade take about 0.5 seconds; the loop can end
				// slightly above 1, so alpha is set to exactly 1 afterwards and the fade-out
				// starts from 1.
				alpha += Time.deltaTime * 2f;
				objNode.GetComponent<CommonCharacter>().SetAlpha(alpha);
				yield return new WaitForEndOfFrame();
			}
			alpha = 1f;
			yield return new WaitForSeconds(1f);
			if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].is_special == true)
			{
				// Special cards get the star effect at the card's position, started without
				// waiting so the script can begin.
				StartCoroutine(specialStar.starObjectInit(objNode.transform.position));
			}

			isEndofFile = false;
			// Passing the loop index makes only the first card of this scene load replace the XML.
			// Later cards queue the start file behind the current one.
			StartAudition(nowCharIndex);
			// Checked once per frame until readScriptFuncAuditionEnd sets the flag.
			while(!isEndofFile)
			{
				yield return null;
			}

			iTween.MoveTo(objNode, iTween.Hash("x", 568, "time", 1f));
			while(alpha > 0f)
			{
				alpha -= Time.deltaTime * 2f;
				objNode.GetComponent<CommonCharacter>().SetAlpha(alpha);
				yield return new WaitForEndOfFrame();
			}
			// The object is destroyed once hidden; only the list entry for this index is used by
			// later passes.
			Destroy(objNode);
			System.GC.Collect();
		}

		yield return null;
	}

	/// <summary>
	/// Variant that sets up the engine itself and walks charObjectList directly. It sets no card
	/// image, shows no special star and keeps the objects, and it counts calls so that only the
	/// first StartAudition call loads the start file directly.
	/// </summary>
	IEnumerator temp_third_Effect()
	{
		yield return StartCoroutine(initAutionScriptEngine());
		StartCoroutine(readScriptController());
		int callCounter = 0;
		foreach(GameObject objNode in charObjectList)
		{
			GM.AM.PlayAudioOnce("SE_SYSTEM_08", false);
			iTween.MoveTo(objNode, iTween.Hash("x", 0, "time", 1f));

			float alpha = 0.0f;
			while(alpha < 1f)
			{
				alpha += Time.deltaTime * 2f;
				objNode.GetComponent<CommonCharacter>().SetAlpha(alpha);
				yield return new WaitForEndOfFrame();
			}
			alpha = 1f;
			yield return new WaitForSeconds(1f);
			CommonFunc.DebugLOG("StartEngine");
			isEndofFile = false;
			StartAudition(callCounter);
			callCounter ++;
			while(!isEndofFile)
			{
				yield return null;
			}
			CommonFunc.DebugLOG("EndEngine");
			iTween.MoveTo(objNode, iTween.Hash("x", 568, "time", 1f));
			while(alpha > 0f)
			{
				alpha -= Time.deltaTime * 2f;
				objNode.GetComponent<CommonCharacter>().SetAlpha(alpha);
				yield return new WaitForEndOfFrame();
			}
		}
		yield return null;
	}

	IEnumerator showSelectOption()
	{
		// This object's collider stays off while the choice is shown and is turned back on at the
		// end.
		GetComponent<BoxCollider>().enabled = false;

		Constains.itemStruct ticket;
		// The ticket for this scout is the item whose effect equals the scout id.
		ticket = GM.GM.itemList.Find(x => x.effect == GM.GM.Gamedata.scoutNow.scout_id);

		transformSelect1.FindChild("SelectText").GetComponent<TextMesh>().text = StringManager.getString("audition_1");
		transformSelect2.FindChild("SelectText").GetComponent<TextMesh>().text = StringManager.getString("audition_0");

		// With tickets in stock the second button shows the ticket count and sprite 5. Otherwise
		// it shows the scout cost with a sprite picked by cost type: AC 0, AP 1, GD 2, SC 3, AS 4.
		// Any other code leaves the current sprite in place.
		if(ticket.quantity > 0)
		{
			transformSelect2.FindChild("CostNumber").GetComponent<ScriptEngine_Number>().setVisible(false);
			transformSelect2.FindChild("TicketNumber").GetComponent<ScriptEngine_Number>().setVisible(true);
			costTypeSprite.sprite = costTypeSprites[5];
			transformSelect2.FindChild("TicketNumber").GetComponent<ScriptEngine_Number>().setNumberSprite(ticket.quantity);
		}
		else
		{
			transformSelect2.FindChild("CostNumber").GetComponent<ScriptEngine_Number>().setVisible(true);
			transformSelect2.FindChild("TicketNumber").GetComponent<ScriptEngine_Number>().setVisible(false);
			switch (GM.GM.Gamedata.scoutNow.scout_cost_type)	{
				case "AC": costTypeSprite.sprite = costTypeSprites[0]; break;	
				case "AP": costTypeSprite.sprite = costTypeSprites[1]; break;	
				case "GD": costTypeSprite.sprite = costTypeSprites[2]; break;	
				case "SC": costTypeSprite.sprite = costTypeSprites[3]; break;	
				case "AS": costTypeSprite.sprite = costTypeSprites[4]; break;	
			}
			transformSelect2.FindChild("CostNumber").GetComponent<ScriptEngine_Number>().setNumberSprite(GM.GM.Gamedata.scoutNow.scout_cost);
		}

		buttonSelect = false;
		screenMaskBlack.GetComponent<SpriteRenderer> ().enabled = true;

		// Normally the two panels glide to 370 units left and right of this object; when skipping
		// they jump 370 units from where they are now, toward the center.
		if( isSkip == false )
		{
			transformSelect1.GetComponent<SmoothMove>().moveToPosition(
				this.transform.position.x - 370f,
				this.transform.position.y);
			transformSelect2.GetComponent<SmoothMove>().moveToPosition(
				this.transform.position.x + 370f,
				this.transform.position.y);
		}
		else
		{
			transformSelect1.position = new Vector3(
				transformSelect1.position.x + 370f,
				transformSelect1.position.y,
				transformSelect1.position.z);
			transformSelect2.position = new Vector3(
				transformSelect2.position.x - 370f,
				transformSelect2.position.y,
				transformSelect2.position.z);
		}
		while(true)
		{
			if(buttonSelect)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		// takeCard runs only while isContinuable is set; InitAutition checks the same flag again
		// afterwards to choose the next scene.
		if(isContinuable)
		{
			yield return StartCoroutine(takeCard());
		}

		GetComponent<BoxCollider>().enabled = true;
	}

	/// <summary>
	/// Sweeps the left lamp out to -30 degrees and back, ending at -5 with its light circle at
	/// (-20, -190); each step is given 1 second.
	/// </summary>
	IEnumerator leftLampMove()
	{
		lightCircleLeft.enabled = true;
		yield return new WaitForSeconds(0.5f);
		iTween.RotateTo(lampLeft.gameObject, new Vector3(0f, 0f, -30f), 1);
		iTween.ScaleTo(lampLightLeft.gameObject, new Vector3(0.7f, 0.7f), 0.9f);
		iTween.MoveTo(lightCircleLeft.gameObject, new Vector3(-220f, -300f, lightCircleLeft.transform.position.z), 1);
		yield return new WaitForSeconds(1f);
		iTween.RotateTo(lampLeft.gameObject, new Vector3(0f, 0f, 0f), 1);
		iTween.ScaleTo(lampLightLeft.gameObject, new Vector3(0.75f, 0.75f), 0.9f);
		iTween.MoveTo(lightCircleLeft.gameObject, new Vector3(30f, -165f, lightCircleLeft.transform.position.z), 1);
		iTween.ScaleTo(lightCircleLeft.gameObject, new Vector3(0.7f, 0.5f), 0.9f);
		yield return new WaitForSeconds(1f);
		iTween.RotateTo(lampLeft.gameObject, new Vector3(0f, 0f, -5f), 1);
		iTween.ScaleTo(lampLightLeft.gameObject, new Vector3(0.8f, 0.8f), 0.9f);
		iTween.MoveTo(lightCircleLeft.gameObject, new Vector3(-20f, -190f, lightCircleLeft.transform.position.z), 1);
		iTween.ScaleTo(lightCircleLeft.gameObject, new Vector3(0.6f, 0.4f), 0.9f);
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// The right lamp sweeps the same way, through 2 and 30 degrees to 5, with its light circle
	/// ending at (25, -195).
	/// </summary>
	IEnumerator rightLampMove()
	{
		lightCircleRight.enabled = true;
		yield return new WaitForSeconds(0.5f);
		iTween.RotateTo(lampRight.gameObject, new Vector3(0f, 0f, 2f), 1);
		iTween.MoveTo(lightCircleRight.gameObject, new Vector3(-40f, -250f, lightCircleRight.transform.position.z), 1);
		iTween.ScaleTo(lightCircleRight.gameObject, new Vector3(0.7f, 0.5f), 0.9f);
		yield return new WaitForSeconds(1f);
		iTween.RotateTo(lampRight.gameObject, new Vector3(0f, 0f, 30f), 1);
		iTween.ScaleTo(lampLightRight.gameObject, new Vector3(0.7f, 0.7f), 0.9f);
		iTween.MoveTo(lightCircleRight.gameObject, new Vector3(240f, -245f, lightCircleRight.transform.position.z), 1);
		iTween.ScaleTo(lightCircleRight.gameObject, new Vector3(0.65f, 0.45f), 0.9f);
		yield return new WaitForSeconds(1f);
		iTween.RotateTo(lampRight.gameObject, new Vector3(0f, 0f, 5f), 1);
		iTween.ScaleTo(lampLightRight.gameObject, new Vector3(0.8f, 0.8f), 0.9f);
		iTween.MoveTo(lightCircleRight.gameObject, new Vector3(25f, -195f, lightCircleRight.transform.position.z), 1);
		iTween.ScaleTo(lightCircleRight.gameObject, new Vector3(0.6f, 0.4f), 0.9f);
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Fades every given renderer from startF toward endF at speed units per second, so a fade
	/// takes about |endF - startF| / speed seconds. Example: 1 to 0 at speed 10 takes about 0.1
	/// seconds. The loop stops on the first frame past endF, and that last value is what gets
	/// written.
	/// </summary>
	IEnumerator SetObjectAlpha(float startF, float endF, float speed = 1, params SpriteRenderer[] targetObj)
	{
		float alpha = startF;
		if(startF > endF)
		{
			while(alpha > endF)
			{
				alpha -= Time.deltaTime * speed;
				foreach(SpriteRenderer spNode in targetObj)
				{
					SetAlpha(spNode, alpha);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			while(alpha < endF)
			{
				alpha += Time.deltaTime * speed;
				foreach(SpriteRenderer spNode in targetObj)
				{
					SetAlpha(spNode, alpha);
				}
				yield return new WaitForEndOfFrame();
			}
		}
	}

	IEnumerator takeCard()
	{
		Constains.scoutListStruct selected = GM.GM.Gamedata.scoutNow;
		Constains.itemStruct ticket = GM.GM.itemList.Find(x => x.effect == selected.scout_id);
		bool useTicket = false;
		// The balance checks apply only to single scouts with no ticket. When the cost times the
		// count is more than the user's balance of that currency, a warning popup is shown and no
		// request is sent. Example: SC cost 250 with 100 SC owned shows the common_4 warning. In
		// any other case the request is sent.
		if (selected.scout_cost_type == "SC" && GM.GM.User.sc < selected.scout_cost * selected.number && ticket.quantity == 0 && selected.number == 1) {
			GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_4"));
		} else if (selected.scout_cost_type == "AC" && GM.GM.User.amusement_coin < selected.scout_cost * selected.number && ticket.quantity == 0 && selected.number == 1) {
			GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_0"), "common_ac_charge_popup");
		} else if (selected.scout_cost_type == "GD" && GM.GM.User.gold < selected.scout_cost * selected.number && ticket.quantity == 0 && selected.number == 1) {
			GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_1"));
		} else if (selected.scout_cost_type == "AP" && GM.GM.User.ap < selected.scout_cost * selected.number && ticket.quantity == 0 && selected.number == 1) {
			GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_3"));
		} else if (selected.scout_cost_type == "AS" && GM.GM.User.activity_point < selected.scout_cost * selected.number && ticket.quantity == 0 && selected.number == 1) {
			GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_2"));
		} else {
			if(ticket.quantity > 0)
			{
				// With a ticket, the ticket's item id and the count are sent as extra arguments;
				// without one, both are null.
				yield return StartCoroutine(GM.network(Constains.networkType.postScoutGetCard, selected.scout_id, selected.number.ToString(), ticket.item_id.ToString(), selected.number.ToString()));
				useTicket = true;
			}
			else
			{
				yield return StartCoroutine(GM.network(Constains.networkType.postScoutGetCard, selected.scout_id, selected.number.ToString(), null, null));
			}
			// The analytics event is sent only when the request ended without a network error: an
			// item event for a ticket, or a value event with cost times count in the scout's
			// currency.
			if(!GM.getNetworkError())
			{
				if(useTicket)
				{
					GM.sendFiveRocksItemEvent(ticket.shop_item_id, true);
				}
				else
				{
					GM.sendFiveRocksValueEvent(selected.scout_cost_type, "Scout", selected.scout_cost * selected.number, true, "Audition");
				}
			}
		}
	}
}
