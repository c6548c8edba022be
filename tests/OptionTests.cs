// Options, help and voice download: scene_Option (option_core with its volume knobs, buttons and the
// password-check popup), scene_Help and scene_VoiceDownload as they hold their cores, used by taps. A login is
// login_core's own: its start button logs in with login.data, as the game does on a later start.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a new game through TestHost. OnLevel builds a scene's objects in code each time
/// that level loads. The fields hold the cores and buttons from the latest build, so the tests can
/// tap them and read their state.
/// </summary>
public class OptionTests : TestHost
{
	LoginScene loginScene;
	option_core option;
	/// <summary>
	/// These are set by BuildOption each time scene_Option loads, so after a reload they point at
	/// the new scene's buttons.
	/// </summary>
	option_button bgmUp, seDown, voiceDown, userinfo, save, voiceButton, replay;
	help_core help;
	help_button showHelp, helpNext, helpPrev, helpOk;
	voiceAssetDownloader_core voice;

	public OptionTests()
	{
		// xUnit makes a new instance for each test, so each test registers its own handler.
		// Restart is handed the same method again for the next start.
		Player.LevelLoaded += OnLevel;
	}

	void OnLevel(string level)
	{
		// Only these four level names do anything. scene_Login gets a LoginScene wrapper for its
		// start button, and the other three are built here from scratch.
		if (level == "scene_Login") loginScene = new LoginScene();
		else if (level == "scene_Option") BuildOption();
		else if (level == "scene_Help") BuildHelp();
		else if (level == "scene_VoiceDownload") BuildVoice();
	}

	// ---- the tests ----

	[Fact]
	public void VolumesChangedOnTheOptionScreenAreSavedAppliedAndReadBack()
	{
		// LogIn's start button logs in from this file, so no join is needed before the option
		// screen opens.
		SaveLogin("tester@example.com", "pass1234");
		OpenOption();
		Tap(bgmUp);		// 15 -> 25
		Tap(seDown);	// 20 -> 10
		Tap(voiceDown);	// 30 -> 20 (saved as 20, not 21)
		// The first three lines of option.data are the BGM, SE and voice volumes as whole numbers,
		// in that order.
		Assert.Equal(new[] { "25", "10", "20" }, File.ReadAllLines(CommonFunc.pathForDocumentsFile("option.data")).Take(3));
		// The BGM knob's x follows its volume: 0.25 * 330 - 30 = 52.5, compared to three decimal
		// places.
		Assert.Equal(0.25f * 330 - 30, option.bgmVolume.transform.position.x, 3);
		// AudioManager: the screen's music follows the BGM volume, the last tap's sound plays at the new SE volume.
		AudioSource[] sources = GM.GetComponents<AudioSource>();
		// Single fails if the BGM clip plays on more than one source. Last takes the final
		// matching SE source in component order.
		Assert.Equal(0.25f, sources.Single(s => s.isPlaying && s.clip.name == "BGM_SYSTEM_01").volume, 3);
		Assert.Equal(0.1f, sources.Last(s => s.isPlaying && s.clip.name == "SE_SYSTEM_01").volume, 3);

		// The next start reads option.data back (GameManager's SetOption(true)).
		Restart(OnLevel);
		// Only Boot, with no login, because the check depends on option.data being read back at
		// start.
		Boot();
		// The stored whole numbers come back as fractions: 25 -> 0.25, 10 -> 0.1, 20 -> 0.2.
		Assert.Equal(0.25f, GM.GM.Gamedata.bgmVol, 3);
		Assert.Equal(0.1f, GM.GM.Gamedata.effectVol, 3);
		Assert.Equal(0.2f, GM.GM.Gamedata.voiceVol, 3);
	}

	/// <summary>
	/// The register path: the option screen opened with the temporary account, a first save
	/// answered with option_9, a save refused by the server's message, then a save with a new
	/// email, and finally a later login with it.
	/// </summary>
	[Fact]
	public void EmailRegisteredOnTheOptionScreenThenLogsInAsRegistered()
	{
		// A new player: joined through the game's postJoin (login.data holds the temporary account), then started again.
		Boot();
		Assert.True(Run(() => Application.loadedLevelName == "scene_Login"));
		// The join goes through the game's own network coroutine, and waiting for the empty queue
		// means it has been answered.
		GM.StartCoroutine(GM.network(Constains.networkType.postJoin, "Newbie|nullnullnull"));
		Assert.True(Run(() => GM.networkQueue.Count == 0));
		Restart(OnLevel);
		// The restart logs in with the temporary account that the join wrote to login.data.
		OpenOption();
		// For this account, the friend code text shows the option_17 string.
		Assert.Equal(StringManager.getString("option_17"), option.friendCodeText.text);
		Tap(userinfo);
		// userinfo starts as register_input for this account, so the tap opens the register window
		// and not the password check.
		Assert.Equal(option_core.screenType.register, option.nowScreen);
		TypeIntoFields("tester@example.com", "", "secret12", "secret12", "7", "24");
		Tap(save);
		Assert.Equal(StringManager.getString("option_9"), PopupText());
		Tap(Popup().buttonAccept);
		Tap(save);
		Assert.Equal("That email is taken.", PopupText());
		Tap(Popup().buttonAccept);
		TypeIntoFields("newbie@example.com");
		Tap(save);
		// The server's answer and the window's slide take time, so this waits for the return to
		// the option screen.
		Assert.True(Run(() => option.nowScreen == option_core.screenType.option));

		Assert.Equal(StringManager.getString("option_28"), PopupText());
		// After a successful register the same button switches to pwdchange_input, so its next tap
		// opens the password check.
		Assert.Equal("pwdchange_input", userinfo.menuFunc);
		Assert.Equal("newbie@example.com", option.emailText.text);
		Assert.Equal("7", option.birthMonthText.text);
		string[] saved = File.ReadAllLines(CommonFunc.pathForDocumentsFile("login.data"));
		// The password is stored with the same key SaveLogin uses, and the third line records the
		// email as registered.
		Assert.Equal("secret12", CommonCrypt.DecryptString_Aes(saved[1], "LOGIN_DATA_KEY"));
		Assert.Equal("True", saved[2]);

		// The next start logs in with the registered email and the password's md5.
		Restart(OnLevel);
		LogIn();
		// Last takes the login of this start, not the one made before the register.
		var login = Server.Posts.Last(p => p.Key == "user/login").Value;
		Assert.Equal("newbie@example.com", login["email"]);
		// The login posts the password's md5, never the typed text.
		Assert.Equal(CommonFunc.GetMd5Hash("secret12"), login["password"]);
		Assert.Equal("Newbie", GM.GM.User.name);
		Assert.True(GM.GM.Gamedata.registered_email);
	}

	[Fact]
	public void PasswordChangeIsRefusedOnAWrongOldPasswordThenDoneOnTheRightOne()
	{
		SaveLogin("tester@example.com", "pass1234");
		OpenOption();
		// A registered login in login.data makes userinfo open the password-check popup.
		Assert.Equal("pwdchange_input", userinfo.menuFunc);
		Tap(userinfo);
		option_passwordCheckPopup check = Popup().GetComponent<option_passwordCheckPopup>();
		// The first three characters of the email are masked: tester@... becomes ***ter@....
		Assert.Equal("ID : ***ter@example.com", check.popupIDText.text);
		TypeIntoFields("pass9999");
		Tap(check.buttonAccept);
		// A wrong old password gives option_10 and leaves the option screen as it was.
		Assert.Equal(StringManager.getString("option_10"), PopupText());
		Assert.Equal(option_core.screenType.option, option.nowScreen);
		Tap(Popup().buttonAccept);

		Tap(userinfo);
		TypeIntoFields("pass1234");
		// Popup() is the popup shown now. The earlier one closed, so its check reference is not
		// reused.
		Tap(Popup().buttonAccept);
		Assert.Equal(option_core.screenType.change, option.nowScreen);
		// Entering the change window posts nothing to the password path. The old password is sent
		// only with the save, as prev_password.
		Assert.DoesNotContain(Server.Posts, p => p.Key == "user/1/password");
		TypeIntoFields("newpass99", "newpass99");
		Tap(save);
		Assert.True(Run(() => option.nowScreen == option_core.screenType.option));
		// Single also proves that exactly one password change was posted.
		Assert.Equal(CommonFunc.GetMd5Hash("pass1234"), Server.Posts.Single(p => p.Key == "user/1/password").Value["prev_password"]);
		// The server's user rows are read under the Server.S lock, as everywhere in these tests.
		lock (Server.S) Assert.Equal(CommonFunc.GetMd5Hash("newpass99"), (string)Server.S["users"][0]["password"]);
		string[] saved = File.ReadAllLines(CommonFunc.pathForDocumentsFile("login.data"));
		// The new password replaces the old one in login.data, so the next start logs in with it.
		Assert.Equal("newpass99", CommonCrypt.DecryptString_Aes(saved[1], "LOGIN_DATA_KEY"));
	}

	// The tutorial's login is answered from its own data, not the server's.
	[Fact]
	public void TutorialReplayedFromTheOptionScreen()
	{
		SaveLogin("tester@example.com", "pass1234");
		OpenOption();
		// This is the login count before the replay. It must be the same afterwards, so the replay
		// made no login post.
		int logins = Server.Posts.Count(p => p.Key == "user/login");
		Tap(replay);
		Assert.True(Run(() => Application.loadedLevelName == "scene_tutorial"));
		Assert.True(GM.tutorial);
		Assert.Equal(tutorialManager.phase.start, GM.TM.nowPhase);
		// After the replay the first sort key is id.
		Assert.Equal(Constains.sortType.id, GM.GM.Gamedata.firstSort);
		Assert.Equal(logins, Server.Posts.Count(p => p.Key == "user/login"));
	}

	[Fact]
	public void HelpPagesForwardAndBackWrappingAtBothEnds()
	{
		Boot();
		// OpenScene returns once BuildHelp has run and set help.
		OpenScene("scene_Help", () => help != null);
		Tap(showHelp);
		// show_help brings the popup from its parked x of 1500 to the origin, keeping z at -150.
		Assert.Equal(new Vector3(0, 0, -150), help.helpPopup.position);
		string[] pages = new string[6];
		foreach (int i in Enumerable.Range(0, 3)) { pages[i] = help.helpPopupImage.sprite.name; Tap(helpNext); }
		foreach (int i in Enumerable.Range(3, 3)) { pages[i] = help.helpPopupImage.sprite.name; Tap(helpPrev); }
		// Forward: help0, help1, help2, and after the third tap it wraps to help0. Back from
		// there: help0, then help2 (wrapped), then help1.
		Assert.Equal(new[] { "help0", "help1", "help2", "help0", "help2", "help1" }, pages);
		// Paging changes only the image. The title stays the one for show_help's value 0.
		Assert.Equal("title0", help.helpPopupTitle.sprite.name);
		Tap(helpOk);
		// OK sends the popup back to x 1500, where BuildHelp parked it.
		Assert.Equal(1500, help.helpPopup.position.x);
	}

	[Fact]
	public void VoicePackDownloadedWithItsChecksumThenDeleted()
	{
		SaveLogin("tester@example.com", "pass1234");
		OpenOption();
		Tap(voiceButton);
		// The tap loads the scene itself, so the test only waits until BuildVoice has set voice.
		WaitForScene("scene_VoiceDownload", () => voice != null);
		// One entry per voiced character (cards 103, 203, 303), none downloaded yet.
		Assert.Equal(new[] { "download", "download", "download" }, new[] { "1", "2", "3" }.Select(c => Entry(c).buttonObject.GetComponent<voiceAssetDownloader_button>().menuFunc));
		voiceAssetDownloader_object hana = Entry("1");
		Tap(hana.buttonObject);
		// Each download is confirmed through an option_21 popup first.
		Assert.Equal(StringManager.getString("option_21"), PopupText());
		Tap(Popup().buttonAccept);
		// The loading object stays active while the download runs, so its hiding marks the end.
		Assert.True(Run(() => !voice.loadingObject.activeSelf));

		// Shown as downloaded as soon as the download ends: every file in place and checked.
		lock (Server.Requests) Assert.Contains(Server.Requests, r => r.StartsWith("GET loading/voice?condition=1&"));
		Assert.Equal(new[] { "L_1_01.unity3d" }, GM.GM.assetDownloadList.Select(a => a.name));
		string path = Path.Combine(DataPath, "L_1_01.unity3d");
		// The saved file's MD5, as lower-case hex, must equal the checksum the download list gave
		// for it.
		Assert.Equal(GM.GM.assetDownloadList[0].checksum, Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(path))));
		Assert.Equal("delete", hana.buttonObject.GetComponent<voiceAssetDownloader_button>().menuFunc);
		Assert.Equal("delete", hana.buttonObject.GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(hana.voiceOnObject.activeSelf);
		// Only the tapped entry changes, and the others still offer download.
		Assert.Equal("download", Entry("2").buttonObject.GetComponent<voiceAssetDownloader_button>().menuFunc);

		Tap(hana.buttonObject);
		// Deleting asks first with option_22.
		Assert.Equal(StringManager.getString("option_22"), PopupText());
		Tap(Popup().buttonAccept);
		Assert.False(File.Exists(path));
		Assert.Equal("download", hana.buttonObject.GetComponent<voiceAssetDownloader_button>().menuFunc);
		// After the delete the entry is back to download, with its voice-on marker hidden.
		Assert.False(hana.voiceOnObject.activeSelf);
	}

	// ---- the player's steps ----

	// login.data as an earlier start's login left it (login_core.Login): email, password, registered.
	static void SaveLogin(string email, string password)
	{
		// The email and password lines are encrypted one by one under the same key, and the third
		// line stays plain "True".
		File.WriteAllLines(CommonFunc.pathForDocumentsFile("login.data"), new[] {
			CommonCrypt.EncryptString_Aes(email, "LOGIN_DATA_KEY"), CommonCrypt.EncryptString_Aes(password, "LOGIN_DATA_KEY"), "True" });
	}

	// Boots to scene_Login, whose start button logs in with login.data; the main frame loads as main_core loads it.
	void LogIn()
	{
		Boot();
		// The start button is tapped only once the login scene is loaded and its loading screen is
		// hidden.
		Assert.True(Run(() => Application.loadedLevelName == "scene_Login" && !GM.loadingScreen.activeSelf));
		Tap(loginScene.startButton);
		Assert.True(Run(() => Application.loadedLevelName != "scene_Login"));
		// The main frame is fetched here by hand. The tests that follow read the user's data from
		// it.
		GM.StartCoroutine(GM.network(Constains.networkType.getMainFrame));
		Assert.True(Run(() => GM.networkQueue.Count == 0));
		// A network error fails LogIn at once, not later in the calling test.
		Assert.False(GM.getNetworkError());
	}

	void OpenOption()
	{
		LogIn();
		// OpenScene returns once BuildOption has run and set option.
		OpenScene("scene_Option", () => option != null);
	}

	void Tap(Component c)
	{
		Tap(c.gameObject);
	}

	void Tap(GameObject go)
	{
		Host.Tap(go);
		// The condition never holds, so this Run uses all 45 steps. The next Run then waits until
		// both busy overlays are hidden.
		Run(() => false, 45);	// the tap's function, the windows' half-second slide, the server's answer
		Run(() => !GM.networkWorkingObjectSet.activeSelf && !GM.loadingScreen.activeSelf);
	}

	static voiceAssetDownloader_object Entry(string character)
	{
		// GameObject.Find returns null when no object has that name, and the GetComponent call
		// then throws.
		return GameObject.Find(character).GetComponent<voiceAssetDownloader_object>();
	}

	// ---- the scenes' objects ----

	void BuildOption()
	{
		// The knobs first: option_volume finds the GAMEMASTER in its Start, before option_core's Start sets them.
		option_volume[] knobs = new option_volume[3];
		// Knob i gets volume type i. Index 0, 1 and 2 are assigned below as BGM, SE and voice.
		for (int i = 0; i < 3; i++) {
			knobs[i] = Host.Add<option_volume>(null, "Volume" + i);
			knobs[i].type = (option_volume.volumeType)i;
			knobs[i].gameObject.AddComponent<SmoothMove>();
		}
		GameObject go = new GameObject("Option");
		// With the root inactive, option_core's Awake and Start wait until every field is wired
		// and the root is activated at the end.
		go.SetActive(false);
		foreach (option_volume k in knobs) k.transform.parent = go.transform;
		option = go.AddComponent<option_core>();
		option.bgmVolume = knobs[0];
		option.effectVolume = knobs[1];
		option.voiceVolume = knobs[2];
		option.optionWindow = Host.Add<Transform>(go, "OptionWindow").gameObject;
		option.registerWindow = Host.Add<Transform>(go, "RegisterWindow").gameObject;
		option.pwdChangeWindow = Host.Add<Transform>(go, "PwdChangeWindow").gameObject;
		option.emailText = Host.Add<TextMesh>(go, "Email");
		option.birthMonthText = Host.Add<TextMesh>(go, "BirthMonth");
		option.birthDayText = Host.Add<TextMesh>(go, "BirthDay");
		option.friendCodeText = Host.Add<TextMesh>(go, "FriendCode");
		option.rhythmDelayText = Host.Add<TextMesh>(go, "RhythmDelay");
		// There are eight register text meshes, named RegisterField0 to RegisterField7.
		option.registerTextMeshs = Enumerable.Range(0, 8).Select(i => Host.Add<TextMesh>(go, "RegisterField" + i)).ToArray();
		option.textMeshsBaseString = new string[] { "email", "password", "password again", "code", "birth" };
		option.registerGUIStyle = new GUIStyle();
		option.pwdChangeSprite = new Sprite { name = "pwdchange" };
		GameObject popup = Host.PopupPrefab<option_passwordCheckPopup>("passwordCheckPopup");
		popup.GetComponent<option_passwordCheckPopup>().popupIDText = Host.Add<TextMesh>(popup, "ID");
		option.passwordInputPopup = popup;
		option.noticeButton = OptionButton(go, "notice", null, new Vector3(0, 4, 0));
		option.skipButton = OptionButton(go, "live2d", null, new Vector3(1, 4, 0));
		// The value is the step added to that volume: +10 for BGM and -10 for SE and voice, as the
		// first test taps them.
		bgmUp = OptionButton(go, "bgm", "10", new Vector3(-2, 3, 0));
		seDown = OptionButton(go, "se", "-10", new Vector3(-2, 2, 0));
		voiceDown = OptionButton(go, "voice", "-10", new Vector3(-2, 1, 0));
		// This starts as register_input. The tests show option_core changing it for a registered
		// account.
		userinfo = OptionButton(go, "register_input", null, new Vector3(0, 0, 0));
		option.userinfoButton = userinfo.gameObject;
		voiceButton = OptionButton(go, "voice_download", null, new Vector3(2, 0, 0));
		replay = OptionButton(go, "replay_tutorial", null, new Vector3(2, 1, 0));
		// Save and cancel wait below the screen; they slide up 100 with an account window, back comes down.
		save = OptionButton(go, "save", null, new Vector3(1, -103, 0));
		option.saveButton = save.gameObject;
		option.cancelButton = OptionButton(go, "cancel", null, new Vector3(-1, -103, 0)).gameObject;
		option.backButton = OptionButton(go, "back", null, new Vector3(0, -4, 0)).gameObject;
		// This is collected only after every option_button exists, so save, cancel and back are in
		// the list too.
		option.buttons = go.GetComponentsInChildren<option_button>().Select(b => b.gameObject).ToList();
		// Activation runs the deferred Awake and Start of every component under the root.
		go.SetActive(true);
	}

	static option_button OptionButton(GameObject parent, string func, string value, Vector3 pos)
	{
		// Each button's object name is its function name, and that name is what it runs.
		option_button b = Button<option_button>(parent, func, pos, func);
		b.menuFuncValue = value;
		return b;
	}

	void BuildHelp()
	{
		GameObject go = new GameObject("Help");
		go.SetActive(false);
		help = go.AddComponent<help_core>();
		// The pages and titles are named by index, so the tests identify them by sprite.name.
		help.helpImages = Enumerable.Range(0, 3).Select(i => new Sprite { name = "help" + i }).ToArray();
		help.helpTitleImages = Enumerable.Range(0, 3).Select(i => new Sprite { name = "title" + i }).ToArray();
		help.screenMask = Host.Add<SpriteRenderer>(go, "Mask");
		help.helpPopup = Host.Add<Transform>(go, "HelpPopup");
		// The popup starts parked at x 1500. The help test expects it back there after OK.
		help.helpPopup.position = new Vector3(1500, 0, -150);
		help.helpPopupImage = Host.Add<SpriteRenderer>(help.helpPopup.gameObject, "Image");
		help.helpPopupTitle = Host.Add<SpriteRenderer>(help.helpPopup.gameObject, "Title");
		showHelp = HelpButton(go, "show_help", new Vector3(0, 3, 0));
		// show_help's value 0 picks the first page and title.
		showHelp.menuFuncValue = "0";
		// Next, prev and OK are children of the popup, so they move with it.
		helpNext = HelpButton(help.helpPopup.gameObject, "help_next", new Vector3(2, 0, 0));
		helpPrev = HelpButton(help.helpPopup.gameObject, "help_prev", new Vector3(-2, 0, 0));
		helpOk = HelpButton(help.helpPopup.gameObject, "help_ok", new Vector3(0, -3, 0));
		go.SetActive(true);
	}

	static help_button HelpButton(GameObject parent, string func, Vector3 pos)
	{
		return Button<help_button>(parent, func, pos, func);
	}

	void BuildVoice()
	{
		Camera.main.orthographicSize = 1000;	// the list lays its entries out in the scene's pixels, from x -465
		GameObject go = new GameObject("VoiceDownloader_core");
		go.SetActive(false);
		voice = go.AddComponent<voiceAssetDownloader_core>();
		// The loading object starts inactive. The voice test takes its hiding as the end of a
		// download.
		loading_core loading = Host.Add<loading_core>(go, "Loading");
		loading.gameObject.SetActive(false);
		loading.TipsText = Host.Add<TextMesh>(loading.gameObject, "Tips");
		loading.LoadGaugeText = Host.Add<TextMesh>(loading.gameObject, "GaugeText");
		loading.LoadGaugeObject = Host.Add<Transform>(loading.gameObject, "Gauge");
		loading.LoadGaugeBackplateObject = Host.Add<Transform>(loading.gameObject, "GaugeBack");
		voice.loadingObject = loading.gameObject;
		voice.downloadButtonListTransform = Host.Add<SmoothMove>(go, "List").transform;
		voice.downloadButtonListTransform.gameObject.AddComponent<BoxCollider>();
		// Each voice entry is cloned from this prefab.
		GameObject p = Player.NewPrefab("voiceObject");
		voiceAssetDownloader_object o = p.AddComponent<voiceAssetDownloader_object>();
		o.cardImage = Host.Add<SpriteRenderer>(p, "Card");
		o.buttonObject = Host.Button<voiceAssetDownloader_button>(p, "Button", new Vector3(0, -100, 0)).gameObject;
		o.voiceOnObject = Host.Add<SpriteRenderer>(p, "VoiceOn").gameObject;
		// Index 0 is the download sprite and 1 is the delete sprite. Their names are what the
		// voice test compares.
		o.buttonSprite = new Sprite[] { new Sprite { name = "download" }, new Sprite { name = "delete" } };
		voice.downloadButtonPrefab = p;
		go.SetActive(true);
	}
}
