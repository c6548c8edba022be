using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// scene_Login (join, login, login.data), the tutorial (scene_tutorial, then every screen it leads through, built as the
// other tests build them) and scene_Rollbook (the day's stamp).
public class LoginTests : TestHost
{
	LoginScene loginScene;
	rollbook_core rollbook;

	public LoginTests()
	{
		Player.LevelLoaded += OnLevel;
	}

	void OnLevel(string level)
	{
		if (level == "scene_Login") loginScene = new LoginScene();
		else if (level == "scene_tutorial") Host.Add<tutorial_core>(null, "Tutorial");
		else if (level == "scene_Rollbook") BuildRollbook();
	}

	// ---- scene builders ----
	void BuildRollbook()
	{
		GameObject go = new GameObject("Rollbook");
		go.SetActive(false);
		go.tag = "ReAction";
		go.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
		go.AddComponent<rollbook_button>();	// the whole book, tapped once the stamp is down
		rollbook = go.AddComponent<rollbook_core>();
		rollbook.rollbookList = Host.Add<Transform>(go, "List");
		rollbook.titleText = Host.Add<TextMesh>(go, "Title");
		rollbook.monthText = Host.Add<TextMesh>(go, "Month");
		rollbook.basicDesc = Host.Add<TextMesh>(go, "Basic");
		rollbook.detailDesc = Host.Add<TextMesh>(go, "Detail");
		for (int i = 0; i < 28; i++)
			Host.Add<Transform>(go, (i + 1).ToString()).localPosition = new Vector3(i % 7 * 100, -(i / 7) * 100, 0);
		GameObject p = Player.NewPrefab("Stamp");
		p.AddComponent<SpriteRenderer>();
		rollbook_object stamp = p.AddComponent<rollbook_object>();
		stamp.IconImg = Host.Add<SpriteRenderer>(p, "Icon");
		stamp.boxSprites = new Sprite[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		stamp.goldSprite = new Sprite();
		stamp.acSprite = new Sprite();
		stamp.quantity = Host.Add<Common_reward_number>(p, "Quantity");
		GameObject q = stamp.quantity.gameObject;
		q.AddComponent<SpriteRenderer>();
		stamp.quantity.numberObject = Enumerable.Range(0, 6).Select(i => Host.Add<SpriteRenderer>(q, "Digit" + i)).ToArray();
		stamp.quantity.numberSprite = Enumerable.Range(0, 10).Select(i => new Sprite()).ToArray();
		stamp.quantity.etcObject = Host.Add<SpriteRenderer>(q, "Etc");
		rollbook.StampPrefab = p;
		go.SetActive(true);
	}

	// ---- the player's steps ----
	void ToLoginScreen()
	{
		Boot();
		Assert.True(Run(() => loginScene != null && Application.loadedLevelName == "scene_Login" && !GM.loadingScreen.activeSelf));
		GM.TM.tutorialScriptEnginePrefab = TutorialEnginePrefab();
	}

	void Tap(Component c)
	{
		Host.Tap(c.gameObject);
		Run(() => false, 40);	// the tap's function and the windows' slide
	}

	void Join(string nick)
	{
		ToLoginScreen();
		Tap(loginScene.startButton);
		Assert.Equal(login_core.screenNum.terms, loginScene.login.NowScreenNum);
		Tap(loginScene.check1);
		Tap(loginScene.check2);
		Tap(loginScene.accept);
		Assert.Equal(login_core.screenNum.join, loginScene.login.NowScreenNum);
		TypeIntoFields(nick);
		Tap(loginScene.joinButton);
	}

	string[] LoginData()
	{
		return File.ReadAllLines(CommonFunc.pathForDocumentsFile("login.data"));
	}

	// The given field of each POST the server received on that path.
	string[] Posted(string path, string field)
	{
		lock (Server.Posts) return Server.Posts.Where(p => p.Key == path).Select(p => p.Value[field]).ToArray();
	}

	int LoginRequests()
	{
		lock (Server.Requests) return Server.Requests.Count(r => r.StartsWith("POST user/login"));
	}

	// ---- tests ----
	[Fact]
	public void JoinThenLoginKeepsLoginDataForTheNextLogin()
	{
		Join("Newbie");
		Assert.True(Run(() => Application.loadedLevelName == "scene_tutorial"));
		Assert.Equal(new[] { "Newbie" }, Posted("user/new", "name"));
		string tempEmail, tempPassword;
		lock (Server.S) {
			var u = Server.S["users"].AsArray().Last();
			tempEmail = u["temporary_email"].ToString();
			tempPassword = u["temporary_password"].ToString();
		}
		Assert.Equal(new[] { tempEmail }, Posted("user/login", "email"));
		Assert.Equal("Newbie", GM.TM.userName);
		string[] saved = LoginData();
		Assert.Equal(tempEmail, CommonCrypt.DecryptString_Aes(saved[0], "LOGIN_DATA_KEY"));
		Assert.Equal(tempPassword, CommonCrypt.DecryptString_Aes(saved[1], "LOGIN_DATA_KEY"));
		Assert.Equal("False", saved[2]);

		// The game starts again: the login screen reads login.data, and the start button logs in with it.
		Restart(OnLevel);
		loginScene = null;
		ToLoginScreen();
		Assert.True(loginScene.login.loginable);
		Assert.False(loginScene.continueButton.GetComponent<BoxCollider>().enabled);
		Tap(loginScene.startButton);
		Assert.True(Run(() => Application.loadedLevelName == "scene_Main"));	// stamped already today: no attendance book
		Assert.Equal(new[] { tempEmail, tempEmail }, Posted("user/login", "email"));
		Assert.Equal(tempPassword, Posted("user/login", "password")[1]);	// unregistered: the temporary password as is
		Assert.Equal("Newbie", GM.GM.User.name);
		Assert.Equal(1, GM.GM.AttendanceInfo.count);
		Assert.False(GM.tutorial);
		string token = (string)typeof(NetworkManager).GetField("token", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GM.NM);
		Assert.Matches("^[0-9a-f]{32}$", token);
	}

	// The join's encrypted JSON carries a nickname with a quote and a backslash as typed.
	[Fact]
	public void NicknameWithAQuoteAndABackslashIsSentAsTyped()
	{
		Join("A\"b\\c");
		Assert.True(Run(() => Application.loadedLevelName == "scene_tutorial"));
		string sent = CommonCrypt.DecryptString_Aes(Posted("user/new", "encryptedString")[0], "YOUR_AES_KEY_16B");
		Assert.Equal("A\"b\\c", (string)System.Text.Json.Nodes.JsonNode.Parse(sent)["data"]["name"]);
	}

	[Fact]
	public void EmptyNicknameIsRefusedBeforeTheServer()
	{
		ToLoginScreen();
		Tap(loginScene.startButton);
		Tap(loginScene.accept);	// the terms unchecked
		Assert.Equal(StringManager.getString("join_14"), PopupText());
		Assert.Equal(login_core.screenNum.terms, loginScene.login.NowScreenNum);
		Tap(Popup().buttonAccept.transform);
		Tap(loginScene.check1);
		Tap(loginScene.check2);
		Tap(loginScene.accept);
		Tap(loginScene.joinButton);
		Assert.Equal(StringManager.getString("join_12"), PopupText());
		Assert.Empty(Posted("user/new", "name"));
		Assert.False(File.Exists(CommonFunc.pathForDocumentsFile("login.data")));
	}

	[Fact]
	public void WrongPasswordShowsTheServersErrorAndStaysOnLogin()
	{
		ToLoginScreen();
		Tap(loginScene.continueButton);
		Assert.Equal(login_core.screenNum.login, loginScene.login.NowScreenNum);
		TypeIntoFields("tester@example.com", "wrong");
		Tap(loginScene.loginButton);
		Assert.Equal("Wrong email or password.", PopupText());
		Assert.Equal(new[] { "tester@example.com" }, Posted("user/login", "email"));
		lock (Server.Posts) Assert.Equal(CommonFunc.GetMd5Hash("wrong"), Server.Posts.Last().Value["password"]);
		Run(() => false, 60);
		Assert.Equal("scene_Login", Application.loadedLevelName);
		Assert.True(loginScene.continueButton.GetComponent<BoxCollider>().enabled);
		Assert.False(File.Exists(CommonFunc.pathForDocumentsFile("login.data")));
	}

	// A request that timed out (NetworkManager.CheckTimeOut sets networkTimeOUT) offers Retry; a retry that the server
	// refuses shows its error once and ends the request.
	[Fact]
	public void RetryAfterATimeoutThatTheServerRefusesShowsItsErrorOnce()
	{
		ToLoginScreen();
		Tap(loginScene.continueButton);
		TypeIntoFields("tester@example.com", "wrong");
		GM.networkTimeOUT = true;
		Tap(loginScene.loginButton);
		CommonPopupCore retry = GameObject.FindGameObjectWithTag("Popup").GetComponent<CommonPopupCore>();
		Assert.Equal("network_Retry", retry.buttonAccept.GetComponent<CommonPopupButton>().menuFunc);
		Tap(retry.buttonAccept.transform);
		Run(() => false, 120);
		Assert.Equal(2, LoginRequests());
		Assert.Single(GameObject.FindGameObjectsWithTag("Popup"));
		Assert.Equal("Wrong email or password.", PopupText());
	}

	// The tutorial's player taps only what each step leaves free: a talk, the object a blocker frees (tapped where it
	// is, through the blocker's hole), the popup a blocked screen waits on, or a screen's own button where no blocker is.
	void Talk()
	{
		Assert.True(Run(() => GM.TM.tutorialScriptEngineObject != null));
		GameObject engine = GM.TM.tutorialScriptEngineObject;
		for (int i = 0; i < 5 && engine != null; i++) {
			Host.Tap(engine);
			Run(() => engine == null, 30);
		}
		Assert.True(engine == null);
	}

	// Waits until a blocker frees the named object (tapping the talk or scene in between if given), then taps it.
	void TapFreed(string name, GameObject tapWhileWaiting = null)
	{
		Func<tutorial_HtiBlockerBreaker> freed = () => {
			tutorial_HtiBlockerBreaker b = UnityEngine.Object.FindObjectOfType<tutorial_HtiBlockerBreaker>();
			return b != null && b.targetObj != null && b.targetObj.name == name && b.targetObj.GetComponent<BoxCollider>().enabled ? b : null;
		};
		TapUntil(() => freed() != null, tapWhileWaiting);
		Run(() => false, 10);
		Assert.NotNull(freed());
		Host.Tap(freed().targetObj);
	}

	// Runs until the condition holds, tapping the given object (a talk, a scene) each second in between.
	void TapUntil(Func<bool> cond, GameObject tap)
	{
		for (int i = 0; i < 20 && !cond(); i++)
			if (!Run(cond, 60) && tap != null) Host.Tap(tap);
		Assert.True(cond());
	}

	void TapPopupOk()
	{
		CommonPopupCore popup = WaitForPopup();
		Run(() => false, 30);	// as it opens, the tutorial frees its OK
		Host.Tap(popup.buttonAccept);
		Assert.True(Run(() => !ReferenceEquals(Popup(), popup)));	// closed, or another one over it
	}

	void TapWhenUp(string name)
	{
		Assert.True(Run(() => GameObject.Find(name) != null && GameObject.Find(name).GetComponent<BoxCollider>().enabled && !GM.loadingScreen.activeSelf));
		Run(() => false, 10);
		Host.Tap(GameObject.Find(name));
	}

	void BuildUp(string material)
	{
		TapWhenUp("Buildup");
		TapPopupOk();	// pick the material
		TapFreed(material);
		TapFreed("produceButton5_execBuildup");
		TapPopupOk();	// the materials popup
		TapPopupOk();	// compose?
		TapPopupOk();	// composed, after the animation
		Talk();
	}

	// A new join plays the whole tutorial on its own data (tutorialData.xml), then logs in for real.
	[Fact]
	public void TutorialRunsFromANewJoinToTheRealLogin()
	{
		// the screens the tutorial leads through
		new MainTests(true); new QuestTests(true); new ProduceTests(true); new ScoutTests(true); new OfficeTests(true); new ScriptEngineTests(true);
		Join("Newbie");
		Assert.True(Run(() => Application.loadedLevelName == "scene_tutorial"));
		// The second postLogin of login_core ran during the tutorial: answered from tutorialData.xml, not the server.
		Assert.Equal(1, LoginRequests());
		Assert.Equal(7480, GM.GM.User.secretary_card);
		Assert.Equal(20101, GM.GM.User.representative_card);

		Assert.True(Run(() => GM.TM.tutorialScriptEngineObject != null));
		GameObject engine = GM.TM.tutorialScriptEngineObject;
		Assert.Equal(tutorialManager.phase.start, GM.TM.nowPhase);
		TextMesh text = engine.transform.Find("TextWindow/TextWindow_Text").GetComponent<TextMesh>();
		Assert.True(Run(() => text.text == "프로덕션에 오신 걸 환영해요! 제가 안내해 드릴게요.\n"));
		Assert.Equal("Hana", engine.transform.Find("TextWindow/TextWindow_Name").GetComponent<TextMesh>().text);
		Run(() => false, 30);
		Assert.NotNull(GM.TM.tutorialScriptEngineObject);	// waits for the player's tap
		Talk();
		Assert.True(Run(() => GM.TM.nowPhase == tutorialManager.phase.main1 && Application.loadedLevelName == "scene_Main"));

		// The first quest and the tutorial's rhythm game.
		Talk();
		TapWhenUp("mainButton1_quest");
		TapFreed("questNormalObject_1");
		TapFreed("31002");
		TapFreed("UnitObject1");
		TapWhenUp("StartGame");
		for (int i = 0; i < 2; i++) {
			Assert.True(Run(() => GameObject.Find("tutorialPopup" + i + "(Clone)/Close") != null));
			Host.Tap(GameObject.Find("tutorialPopup" + i + "(Clone)/Close"));
		}
		Talk();	// after the song
		Assert.True(Run(() => Application.loadedLevelName == "scene_Quest_Result"));
		Talk();	// the result
		Assert.True(Run(() => Application.loadedLevelName == "scene_Main"));

		// Produce: a level and a tier build-up, a costume, a talk with the card.
		Talk();
		TapWhenUp("mainButton2_produce");
		Talk();
		BuildUp("7496");
		Assert.Equal(tutorialManager.phase.produceTierBuildUpButton, GM.TM.nowPhase);
		BuildUp("7497");
		TapWhenUp("Costume");
		Talk();
		TapWhenUp("02");
		Talk();
		Assert.Equal("20102_1_1", UnityEngine.Object.FindObjectOfType<CommonCharacterPNG>().GetComponent<SpriteRenderer>().sprite.name);
		TapWhenUp("Back");	// out of the costumes
		Talk();
		TapWhenUp("Conversation");
		Assert.True(Run(() => Application.loadedLevelName == "scene_ScriptEngine"));
		GameObject window = GameObject.Find("TextWindow");
		TapFreed("Select2_button", window);
		TapUntil(() => GameObject.Find("Select1_button").GetComponent<BoxCollider>().enabled, window);
		Host.Tap(GameObject.Find("Select1_button"));	// the second answer is free
		TapFreed("Select1_button", window);
		TapUntil(() => Application.loadedLevelName == "scene_Produce", window);
		Talk();
		Assert.Equal(tutorialManager.phase.main3, GM.TM.nowPhase);

		// A unit: named, a member picked, saved, and back to main.
		TapWhenUp("Back");
		TapFreed("mainButton3_unit");
		Talk();
		TapWhenUp("Unit3");
		TypeIntoFields("Team Two");
		TapFreed("popupOk");
		// the new unit's save button slides in before the player goes on
		Assert.True(Run(() => GameObject.Find("unitButton_save").GetComponent<BoxCollider>().enabled));
		TapFreed("member1");
		TapFreed("7489");
		TapFreed("unitButton_save");
		Talk();
		Assert.Equal(tutorialManager.phase.main4, GM.TM.nowPhase);
		TapWhenUp("Back");

		// Scouting: two draws, stop, the result, to main.
		TapFreed("mainButton5_scout");
		TapFreed("scout1");
		TapFreed("Select2_onceButton");
		GameObject scout = GameObject.Find("ScriptEngine");
		TapUntil(() => GM.TM.nowPhase == tutorialManager.phase.scout2, scout);
		TapFreed("Select2_onceButton", scout);
		TapFreed("Select1_cancelButton", scout);
		TapFreed("to_main_Button");

		// The office's secretary, then the last talk ends the tutorial with the real login.
		Talk();
		TapWhenUp("mainButton4_office");
		TapFreed("officeButton_secretary");
		Talk();
		Assert.Equal(tutorialManager.phase.main6, GM.TM.nowPhase);
		TapWhenUp("BackButton");
		Talk();
		Assert.True(Run(() => !GM.tutorial && Application.loadedLevelName == "scene_Main" && LoginRequests() == 2));
		Assert.Equal("Newbie", GM.GM.User.name);
		Assert.Equal(Posted("user/login", "email")[0], Posted("user/login", "email")[1]);
	}

	[Fact]
	public void LoginStampsTheDayInTheAttendanceBook()
	{
		DateTime kst = DateTime.UtcNow.AddHours(9);
		lock (Server.S) Server.S["users"][0]["attendance"] = System.Text.Json.Nodes.JsonNode.Parse(
			"{\"year\":" + kst.Year + ",\"month\":" + kst.Month + ",\"count\":2,\"day\":0}");
		ToLoginScreen();
		Tap(loginScene.continueButton);
		TypeIntoFields("tester@example.com", "pass1234");
		Tap(loginScene.loginButton);
		Assert.True(Run(() => Application.loadedLevelName == "scene_Rollbook" && rollbook != null && rollbook.GetComponent<BoxCollider>().enabled));
		Assert.Equal(3, GM.GM.AttendanceInfo.count);
		Assert.Equal(kst.Month + "월 출석부", rollbook.monthText.text);

		rollbook_object today = GameObject.Find("today").GetComponent<rollbook_object>();
		Assert.Equal(GameObject.Find("3").transform.position + new Vector3(0, 0, -41), today.transform.position);
		Assert.Same(today.acSprite, today.IconImg.sprite);	// day 3: 5 prisms
		Assert.Same(today.boxSprites[3], today.GetComponent<SpriteRenderer>().sprite);
		Assert.Same(today.quantity.numberSprite[5], today.quantity.numberObject[0].sprite);
		Assert.False(today.quantity.numberObject[1].enabled);
		Assert.NotNull(GameObject.Find("item7"));
		lock (Server.S) Assert.Equal(3, (int)Server.S["users"][0]["attendance"]["count"]);

		Host.Tap(rollbook.gameObject);
		Assert.True(Run(() => Application.loadedLevelName == "scene_Main"));
	}
}
