/*
 * Runs the login scene: a blinking start button, then terms, join and login windows that iTween
 * slides on and off, with IMGUI fields drawn over them in OnGUI. setMenuScreen sets NowScreenNum,
 * which OnGUI reads to choose its fields, while Update swaps in placeholder text for empty inputs.
 * login_button drives setMenuScreen, Login and Join. Credentials live in login.data, which is read
 * in Start and after a join and written after each successful login.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System;
using FiveRocksUnity;

public class login_core : MonoBehaviour {

	/// <summary>
	/// setMenuScreen stores only start, terms, join or login; any other value, finish included,
	/// reaches its default case and becomes start.
	/// </summary>
	public enum screenNum
	{
		start	= 0,
		terms	= 1,
		join	= 2,
		login	= 3,
		finish	= 4
	};

	private GameManager GM = null;

	public TextMesh versionText;

	public SpriteRenderer logo_big = null;
	public SpriteRenderer logo_small = null;
	public GameObject termsWindow_JP = null;
	public GameObject termsWindow = null;
	public GameObject joinWindow = null;
	public GameObject loginWindow = null;
	public TextMesh[] textMeshes = null;
	public string[] textMeshesBaseString = null;
	public TextMesh[] textwarnings = null;

	public screenNum NowScreenNum;
	
	public GUIStyle loginGUIStyle = null;
	public GUIStyle termsGUIStyle = null;

	private string loginID = string.Empty;
	private string loginPW = string.Empty;

	private string joinNick = string.Empty;
	private string joinCode = string.Empty;

	private string termsText1 = string.Empty;
	private string termsText2 = string.Empty;
	private string termsText_jp = string.Empty;

	/// <summary>
	/// Rects keyed by field name and built in initRects; OnGUI adds the owning window's transform
	/// position to each one.
	/// </summary>
	private Dictionary<string, Rect> loginRects;

	private Rect termsSize;

	/// <summary>
	/// Scroll offsets of the two KR terms views; the single JP view reuses scrollPosition1.
	/// </summary>
	public Vector2 scrollPosition1 = Vector2.zero;
	public Vector2 scrollPosition2 = Vector2.zero;

	public bool terms1 = false;
	public bool terms2 = false;

	public SpriteRenderer startButton = null;
	public GameObject continueButton = null;
	public login_button joinButton = null;
	public login_button terms1Button_kr = null;
	public login_button terms2Button_kr = null;
	public login_button terms1Button_jp = null;

	private bool stopBlinking = false;
	private bool checkJoin = false;

	/// <summary>
	/// Set by Start when saved login data exists; login_button then calls Login directly instead of
	/// opening the terms screen.
	/// </summary>
	[HideInInspector]
	public bool loginable = false;

	private void initRects()
	{
		loginRects = new Dictionary<string, Rect>();

		// ID and nickname, and password and join code, share rects because only one of those
		// windows is drawn at a time.
		loginRects.Add("loginID", CommonFunc.calcScreenRect(370, 210, 450, 55));
		loginRects.Add("loginPW", CommonFunc.calcScreenRect(370, 355, 450, 55));

		loginRects.Add("joinNick", CommonFunc.calcScreenRect(370, 210, 450, 55));
		loginRects.Add("joinCode", CommonFunc.calcScreenRect(370, 355, 450, 55));

		loginRects.Add("terms1", CommonFunc.calcScreenRect(320, 145, 500, 134));
		loginRects.Add("terms2", CommonFunc.calcScreenRect(320, 335, 500, 134));

		loginRects.Add("termsjp", CommonFunc.calcScreenRect(320, 145, 500, 185));
	}

	void Awake()
	{
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		versionText.text = "ver : " + GM.versionCode;
		GM.NoticeBar.transform.localPosition = new Vector3(-568.0f, 380.0f, -20.0f);
		NowScreenNum = screenNum.join;

		logo_small.enabled = false;

		startButton.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		stopBlinking = false;
		loginable = false;

		for(int i = 0; i < textMeshes.Length; i++)
			textMeshes[i].color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

		for(int i = 0; i < textwarnings.Length; i++)
			textwarnings[i].color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

		StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_01", true));
	}

	// Use this for initialization
	void Start () {

		loginGUIStyle.fontSize = CommonFunc.calcFontSize(25);
		termsGUIStyle.fontSize = CommonFunc.calcFontSize(20);

		TextAsset terms;
		// Only KR and JP load terms: KR loads two documents shown in two views, and JP loads one
		// shown in a taller view. Other regions keep empty text and a default termsSize.
		if(GM.region == Constains.regionCode.KR)
		{
			terms = Resources.Load("use_terms_kr") as TextAsset;
			termsText1 = terms.text;
			terms = Resources.Load("personal_kr") as TextAsset;
			termsText2 = terms.text;
			termsSize = CommonFunc.calcScreenRect(317, 173, 500, 134);
		}
		else if(GM.region == Constains.regionCode.JP)
		{
			terms = Resources.Load("use_terms_jp") as TextAsset;
			termsText_jp = terms.text;
			termsSize = CommonFunc.calcScreenRect(317, 173, 500,190);
		}

		initRects();

		// login.data holds three lines: the encrypted ID, the encrypted password and
		// registered_email as text, the layout Login writes. Fewer lines make the indexing below
		// throw. When saved data exists, the continue button is hidden and disabled.
		if(File.Exists(CommonFunc.pathForDocumentsFile("login.data")))
		{
			continueButton.GetComponent<SpriteRenderer>().enabled = false;
			continueButton.GetComponent<BoxCollider>().enabled = false;

			string filePath = CommonFunc.pathForDocumentsFile("login.data");
			string[] login_saveData = File.ReadAllLines (filePath);
			loginID = CommonCrypt.DecryptString_Aes(login_saveData[0],"LOGIN_DATA_KEY");
			loginPW = CommonCrypt.DecryptString_Aes(login_saveData[1],"LOGIN_DATA_KEY");
			GM.GM.Gamedata.registered_email = bool.Parse(login_saveData[2]);

			loginable = true;
		}

		GM.showFiveRocksPlacement ("AfterSplash");
		GM.setLoadingScreen(false);
		// Started by name so setMenuScreen can stop it with StopCoroutine(string), which only
		// stops coroutines started by that name.
		StartCoroutine("startButtonBlinking");
		StartCoroutine (GM.AM.PlayTitleCall());
	}

	void OnGUI()
	{
		// Through UnityEngine.Object's implicit bool, this holds only when no object is tagged
		// Popup, so no field is drawn or edited under a popup.
		if(GameObject.FindGameObjectWithTag("Popup") == false)
		{
			switch(NowScreenNum)
			{
				case screenNum.terms:
					if(GM.region == Constains.regionCode.KR)
					{
						GUILayout.BeginArea(new Rect(termsWindow.transform.position.x + (loginRects["terms1"].xMin), termsWindow.transform.position.y + (loginRects["terms1"].yMin), (loginRects["terms1"].width), (loginRects["terms1"].height)));
						scrollPosition1 = GUILayout.BeginScrollView (scrollPosition1, GUILayout.Width(termsSize.width), GUILayout.Height(termsSize.height));
						GUILayout.Label (termsText1, termsGUIStyle);
						GUILayout.EndScrollView ();
						GUILayout.EndArea();
						GUILayout.BeginArea(new Rect(termsWindow.transform.position.x + (loginRects["terms2"].xMin), termsWindow.transform.position.y + (loginRects["terms2"].yMin), (loginRects["terms2"].width), (loginRects["terms2"].height)));
						scrollPosition2 = GUILayout.BeginScrollView (scrollPosition2, GUILayout.Width(termsSize.width), GUILayout.Height(termsSize.height));
						GUILayout.Label (termsText2, termsGUIStyle);
						GUILayout.EndScrollView ();
						GUILayout.EndArea();
					}
					else if(GM.region == Constains.regionCode.JP)
					{
						GUILayout.BeginArea(new Rect(termsWindow_JP.transform.position.x + (loginRects["termsjp"].xMin), termsWindow_JP.transform.position.y + (loginRects["termsjp"].yMin), (loginRects["termsjp"].width), (loginRects["termsjp"].height)));
						scrollPosition1 = GUILayout.BeginScrollView (scrollPosition1, GUILayout.Width(termsSize.width), GUILayout.Height(termsSize.height));
						GUILayout.Label (termsText_jp, termsGUIStyle);
						GUILayout.EndScrollView ();
						GUILayout.EndArea();
					}
					break;
				case screenNum.join:
					// While GM.networkWorkingObjectSet is active, the inputs are shown in
					// TextMeshes instead of editable fields; TextField caps the nickname at 8
					// characters and the code at 25.
					if(GM.networkWorkingObjectSet.activeSelf)
					{
						textMeshes[0].text = joinNick;
						textMeshes[1].text = joinCode;
					}
					else
					{
						joinNick = GUI.TextField(new Rect(joinWindow.transform.position.x + (loginRects["joinNick"].xMin), joinWindow.transform.position.y + (loginRects["joinNick"].yMin), (loginRects["joinNick"].width), (loginRects["joinNick"].height)), joinNick, 8, loginGUIStyle);
						joinCode = GUI.TextField(new Rect(joinWindow.transform.position.x + (loginRects["joinCode"].xMin), joinWindow.transform.position.y + (loginRects["joinCode"].yMin), (loginRects["joinCode"].width), (loginRects["joinCode"].height)), joinCode, 25, loginGUIStyle);
					}
					break;
				case screenNum.login:
					if(GM.networkWorkingObjectSet.activeSelf)
					{
						// Longer IDs get smaller text: a 32-character ID passes the >30 test and
						// gets 7.5, while a 20-character one gets 11.
						if(loginID.Length > 35)
							textMeshes[2].characterSize = 6.0f;
						else if(loginID.Length > 30)
							textMeshes[2].characterSize = 7.5f;
						else if(loginID.Length > 25)
							textMeshes[2].characterSize = 9.5f;
						else
							textMeshes[2].characterSize = 11.0f;
						textMeshes[2].text = loginID;
						textMeshes[3].text = CommonFunc.ReplaceChar(loginPW, '*');
					}
					else
					{
						// The ID is capped at 47 characters and the password at 25, masked with
						// '*'.
						loginID = GUI.TextField(new Rect(loginWindow.transform.position.x + (loginRects["loginID"].xMin), loginWindow.transform.position.y + (loginRects["loginID"].yMin), (loginRects["loginID"].width), (loginRects["loginID"].height)), loginID, 47, loginGUIStyle);
						loginPW = GUI.PasswordField(new Rect(loginWindow.transform.position.x + (loginRects["loginPW"].xMin), loginWindow.transform.position.y + (loginRects["loginPW"].yMin), (loginRects["loginPW"].width), (loginRects["loginPW"].height)), loginPW, "*"[0], 25, loginGUIStyle);
					}
					break;
			}
		}
	}

	void Update()
	{
		// Each TextMesh shows its placeholder from textMeshesBaseString while its input is empty
		// and is cleared once something is typed.
		if(!GM.networkWorkingObjectSet.activeSelf)
		{
			if(joinNick == string.Empty || joinNick == null)
			{
				textMeshes[0].text = textMeshesBaseString[0];
			}
			else
			{
				textMeshes[0].text = string.Empty;
				// The nickname is rewritten by CommonFunc.convertStringHtoF on every frame it is
				// non-empty, and OnGUI then edits the rewritten value.
				joinNick = CommonFunc.convertStringHtoF(joinNick);
			}
			
			if(joinCode == string.Empty || joinCode == null)
				textMeshes[1].text = textMeshesBaseString[1];
			else
				textMeshes[1].text = string.Empty;
			
			if(loginID == string.Empty || loginID == null)
				textMeshes[2].text = textMeshesBaseString[2];
			else
				textMeshes[2].text = string.Empty;
			
			if(loginPW == string.Empty || loginPW == null)
				textMeshes[3].text = textMeshesBaseString[3];
			else
				textMeshes[3].text = string.Empty;
		}
	}

	/// <summary>
	/// Alternates the start button between visible and invisible, pausing 0.15 s between fades.
	/// Each fixed-update step moves alpha by Time.deltaTime / 0.2: at 0.02 per step that is 0.1, so
	/// ten steps finish a fade. After each fade, alpha is pinned to exactly 1 or 0.
	/// </summary>
	private IEnumerator startButtonBlinking()
	{
		yield return null;

		float alpha = 0.0f;
		bool onoff = true;
		while (true)
		{
			yield return new WaitForSeconds(0.15f);
			if(onoff)
			{
				while(alpha < 1.0f)
				{
					alpha += Time.deltaTime / 0.2f;
					startButton.color = new Color(1.0f, 1.0f, 1.0f, alpha);
					yield return new WaitForFixedUpdate();
				}
				alpha = 1.0f;
			}
			else
			{
				while(alpha > 0.0f)
				{
					alpha -= Time.deltaTime / 0.2f;
					startButton.color = new Color(1.0f, 1.0f, 1.0f, alpha);
					yield return new WaitForFixedUpdate();
				}
				alpha = 0.0f;
			}
			startButton.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			onoff = !onoff;
		}
	}

	/// <summary>
	/// Slides the chosen window to x = 0 and the others to x = 1500 over 0.4 s, swaps the big and
	/// small logos and records the result in NowScreenNum; only the KR or JP terms window moves,
	/// matching the region.
	/// </summary>
	public void setMenuScreen(screenNum type)
	{
		screenNum temp = type;
		switch (type)
		{
		// default shares this branch, so finish or any unknown value shows the start screen. It
		// clears both terms flags and resets all three checkbox sprites, so the terms screen
		// starts unchecked next time.
		case screenNum.start:
		default:
			logo_big.enabled = true;
			logo_small.enabled = false;
			startButton.enabled = true;

			iTween.MoveTo(loginWindow, new Vector3(1500, 0, -1), 0.4f);
			iTween.MoveTo(joinWindow, new Vector3(1500, 0, -1), 0.4f);

			if(GM.region == Constains.regionCode.KR)
				iTween.MoveTo(termsWindow, new Vector3(1500, 0, -1), 0.4f);
			else if(GM.region == Constains.regionCode.JP)
				iTween.MoveTo(termsWindow_JP, new Vector3(1500, 0, -1), 0.4f);

			temp = screenNum.start;
			checkJoin = false;
			terms1 = false;
			terms2 = false;
			terms1Button_kr.resetCheckButton();
			terms2Button_kr.resetCheckButton();
			terms1Button_jp.resetCheckButton();
			
			StartCoroutine("startButtonBlinking");
			break;
		case screenNum.terms:
			// Terms and login stop the blinking and hide the start button; join leaves both alone.
			StopCoroutine("startButtonBlinking");

			startButton.enabled = false;

			iTween.MoveTo(loginWindow, new Vector3(1500, 0, -1), 0.4f);
			iTween.MoveTo(joinWindow, new Vector3(1500, 0, -1), 0.4f);

			if(GM.region == Constains.regionCode.KR)
				iTween.MoveTo(termsWindow, new Vector3(0, 0, -1), 0.4f);
			else if(GM.region == Constains.regionCode.JP)
				iTween.MoveTo(termsWindow_JP, new Vector3(0, 0, -1), 0.4f);

			temp = screenNum.terms;
			logo_big.enabled = false;
			logo_small.enabled = true;
			break;
		case screenNum.join:
			
			iTween.MoveTo(joinWindow, new Vector3(0, 0, -1), 0.4f);
			iTween.MoveTo(loginWindow, new Vector3(1500, 0, -1), 0.4f);

			if(GM.region == Constains.regionCode.KR)
				iTween.MoveTo(termsWindow, new Vector3(1500, 0, -1), 0.4f);
			else if(GM.region == Constains.regionCode.JP)
				iTween.MoveTo(termsWindow_JP, new Vector3(1500, 0, -1), 0.4f);

			temp = screenNum.join;
			checkJoin = false;
			logo_big.enabled = false;
			logo_small.enabled = true;
			break;
		case screenNum.login:

			StopCoroutine("startButtonBlinking");

			startButton.enabled = false;

			iTween.MoveTo(loginWindow, new Vector3(0, 0, -1), 0.4f);
			iTween.MoveTo(joinWindow, new Vector3(1500, 0, -1), 0.4f);

			if(GM.region == Constains.regionCode.KR)
				iTween.MoveTo(termsWindow, new Vector3(1500, 0, -1), 0.4f);
			else if(GM.region == Constains.regionCode.JP)
				iTween.MoveTo(termsWindow_JP, new Vector3(1500, 0, -1), 0.4f);

			temp = screenNum.login;
			logo_big.enabled = false;
			logo_small.enabled = true;
			break;
		}
		NowScreenNum = temp;
	}

	/// <summary>
	/// Validates the nickname, then sends nick|code as postJoin, with the device unique and
	/// registration ids appended on iOS and Android. On success it returns to start, reloads the
	/// saved credentials and chains into Login with tutorialSwitch set.
	/// </summary>
	public IEnumerator Join()
	{
		yield return null;
		
		if(checkJoinForm())
		{
			// An empty code is sent as the literal nullnullnull, and the field is cleared once the
			// code is in the payload.
			if(joinCode == string.Empty || joinCode == null || joinCode.Equals(string.Empty))
				joinCode = "nullnullnull";

			string join_trans_data = joinNick + "|" + joinCode;
			joinCode = string.Empty;

			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				join_trans_data = join_trans_data + "|" + GM.GetUniqueId() + "|" + GM.GetRegistrationId();

			yield return StartCoroutine(GM.network(Constains.networkType.postJoin, new string[] {
				join_trans_data
			}));
			
			if(!GM.getNetworkError())
			{
				if(GM.server == Constains.serverList.JP_MainServer)
				{
					FoxPlugin.sendLtv(3304);
				}

				FiveRocks.TrackEvent("StartUp", "Join", "Join");

				setMenuScreen(screenNum.start);

				// Read Login Data
				string filePath = CommonFunc.pathForDocumentsFile("login.data");
				// login.data must exist here with at least three lines, or ReadAllLines or the
				// indexing throws.
				string[] login_saveData = File.ReadAllLines (filePath);

				loginID = CommonCrypt.DecryptString_Aes(login_saveData[0],"LOGIN_DATA_KEY");
				loginPW = CommonCrypt.DecryptString_Aes(login_saveData[1],"LOGIN_DATA_KEY");
				GM.GM.Gamedata.registered_email = bool.Parse(login_saveData[2]);

				GM.tutorialSwitch = true;

				// Not awaited: Login runs to its first yield and returns, so the Login event below
				// is tracked before the request goes out.
				StartCoroutine(Login());

				FiveRocks.TrackEvent("StartUp", "Join", "Login");
			}
		}
	}

	/// <summary>
	/// Returns true when the nickname is acceptable and false after showing a warning popup;
	/// iserror is true on success. Checks stop at the first failure: empty or a single space, then
	/// over 8 characters, then a banned word per GM.CheckBannedWordContain.
	/// </summary>
	private bool checkJoinForm()
	{
		bool iserror = true;
		GameObject popup;
		
		if(joinNick.Length == 0 || joinNick.Equals(string.Empty) || joinNick.Equals(" "))
		{
			popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("join_12"));
			popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			iserror = false;
			return iserror;
		}
		
		if(joinNick.Length > 8)
		{
			popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("join_13"));
			popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			iserror = false;
			return iserror;
		}

		if(GM.CheckBannedWordContain(joinNick))
		{
			popup = Instantiate(GM.popupPrefab) as GameObject;
			popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_11"));
			popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			iserror = false;
			return iserror;
		}

		return iserror;
	}

	/// <summary>
	/// Sends ID|password as postLogin, with device ids appended on mobile, and waits for
	/// GM.network. On success it saves the credentials and requests the tutorial, roll book or main
	/// scene; on failure it shows the continue button again.
	/// </summary>
	public IEnumerator Login()
	{
		yield return null;

		string loginPW_MD5 = CommonFunc.GetMd5Hash(loginPW);
		string login_trans_data = string.Empty;

		// With registered_email set, the MD5 hash from CommonFunc.GetMd5Hash is sent; otherwise
		// the password is sent as typed.
		if(GM.GM.Gamedata.registered_email)
			login_trans_data = login_trans_data + loginID + "|" + loginPW_MD5;
		else
			login_trans_data = login_trans_data + loginID + "|" + loginPW;

		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			login_trans_data = login_trans_data + "|" + GM.GetUniqueId() + "|" + GM.GetRegistrationId();

		yield return StartCoroutine(GM.network(Constains.networkType.postLogin, new string[] {
			login_trans_data
		}));

		// This runs even when the request failed, so with tutorialSwitch set the payload still
		// reaches GM.TM.setLoginData.
		if(GM.tutorialSwitch)
		{
			GM.TM.setLoginData(login_trans_data);
			GM.tutorial = true;
			GM.TM.userName = GM.GM.User.name;
		}

		if(!GM.getNetworkError())
		{
			setMenuScreen(screenNum.start);

			// Write Login Data
			string[] saveData =
			{
				CommonCrypt.EncryptString_Aes(loginID, "LOGIN_DATA_KEY"),
				CommonCrypt.EncryptString_Aes(loginPW, "LOGIN_DATA_KEY"),
				GM.GM.Gamedata.registered_email.ToString()
			};

			// The password is stored as typed, not hashed, in the three-line layout that Start and
			// Join read back.
			File.WriteAllLines(CommonFunc.pathForDocumentsFile("login.data"), saveData);


			if(GM.tutorial)
			{
				GM.TM.nowPhase = tutorialManager.phase.start;
				tutorialManager_Network.readStringXML();
				// The tutorial path sends the same postLogin payload a second time, after
				// resetting the phase and reading its XML strings.
				yield return StartCoroutine(GM.network(Constains.networkType.postLogin, new string[] {
					login_trans_data
				}));
				FiveRocks.TrackEvent("StartUp", "Tutorial", "Start");
				GM.pushLoadScene("scene_tutorial");
			}
			else
			{
				// With a stamp and a count of 27 the player goes to scene_Rollbook; at 28 or more,
				// or with no stamp, the notice bar is set and scene_Main loads.
				if(GM.GM.AttendanceInfo.stamp && GM.GM.AttendanceInfo.count < 28)
				{
					GM.pushLoadScene("scene_Rollbook");
				}
				else
				{
					FiveRocks.TrackEvent("StartUp", "Login", 0L);

					GM.setNoticeBar(GM.GM.User);

					GM.pushLoadScene("scene_Main");
				}
			}
		}
		else
		{
			continueButton.GetComponent<SpriteRenderer>().enabled = true;
			continueButton.GetComponent<BoxCollider>().enabled = true;
		}
	}

	private void setFinishWindow()
	{
		// Restores full opacity to the first input TextMesh, which Awake dims to half.
		textMeshes[0].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}
}
