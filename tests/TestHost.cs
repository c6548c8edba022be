// The tests' host: a fresh engine, data folder and server stand-in for each test, the boot that the
// example runs, and the way in, player's steps and blank scene parts the tests share. The engine's state is
// static, so tests run one at a time.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestHost : IDisposable
{
	public GameServer.Server Server;
	public GameManager GM;
	public string DataPath;

	public TestHost() : this(false) { }

	// With scenesOnly, a test's scene builders alone, for a job that runs through the scenes of several tests.
	protected TestHost(bool scenesOnly)
	{
		if (scenesOnly) return;
		Player.Reset();
		// A new run of the game: AssetBundleManager's static lists forget the last run's bundles.
		foreach (FieldInfo f in typeof(AssetBundleManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) {
			object v = f.GetValue(null);
			MethodInfo clear = v == null ? null : v.GetType().GetMethod("Clear", Type.EmptyTypes);
			if (clear != null) clear.Invoke(v, null);
		}
		DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", Path.Combine(Host.Root, "Resources"));
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Server = Host.StartServer("http://127.0.0.1:" + port + "/");
		Player.LevelLoaded += Host.OnLevelLoaded;
	}

	// scene_Intro with the GAMEMASTER (of the given version, if one is given), the data-charge popup tapped away, run
	// until scene_Logo.
	public void Boot(bool untilLogo = true, string versionCode = null)
	{
		Application.LoadLevel("scene_Intro");
		Player.Step();
		GM = Host.CreateGameMaster();
		if (versionCode != null) GM.versionCode = versionCode;
		Run(() => GameObject.FindGameObjectWithTag("Popup") != null || GM.initialized);
		GameObject popup = GameObject.FindGameObjectWithTag("Popup");
		if (popup != null && untilLogo) Host.Tap(popup.GetComponent<CommonPopupCore>().buttonAccept);
		if (untilLogo) Assert.True(Run(() => Application.loadedLevelName == "scene_Logo"));
	}

	public bool Run(Func<bool> cond, int frames = 60 * 60)
	{
		return Player.RunUntil(cond, frames);
	}

	// The game starts again on this device: a fresh engine over the same data folder and server, the test's scenes
	// built again as they load.
	public void Restart(Action<string> buildScene)
	{
		Player.Reset();
		Player.LevelLoaded += Host.OnLevelLoaded;
		Player.LevelLoaded += buildScene;
	}

	// ---- the way in ----
	// Runs a routine on the GAMEMASTER until it ends.
	public bool RunToEnd(IEnumerator routine)
	{
		bool done = false;
		GM.StartCoroutine(Then(routine, () => done = true));
		return Run(() => done);
	}

	static IEnumerator Then(IEnumerator routine, Action after)
	{
		yield return routine;
		after();
	}

	// Logs a seeded user in through the game's own network path, as login_core does (booted to scene_Login first if
	// the game has not started), then loads the main frame as main_core does, unless the test leaves that to main_core.
	public void LogInAsSeededUser(string email = "tester@example.com", bool loadMainFrame = true)
	{
		if (GM == null) {
			Boot();
			Assert.True(Run(() => Application.loadedLevelName == "scene_Login"));
		}
		Assert.True(RunToEnd(GM.network(Constains.networkType.postLogin, email + "|" + CommonFunc.GetMd5Hash("pass1234"))));
		Assert.False(GM.getNetworkError());
		if (!loadMainFrame) return;
		Assert.True(RunToEnd(GM.network(Constains.networkType.getMainFrame)));
		Assert.False(GM.getNetworkError());
	}

	// Opens a scene as the game's buttons do and waits until it is up.
	public void OpenScene(string scene, Func<bool> ready = null)
	{
		GM.pushLoadScene(scene);
		WaitForScene(scene, ready);
	}

	// Waits until a scene is up: loaded, the loading screen gone, and ready by the test's own condition if it gives one.
	public void WaitForScene(string scene, Func<bool> ready = null)
	{
		Assert.True(Run(() => Application.loadedLevelName == scene && !GM.loadingScreen.activeSelf && (ready == null || ready())));
	}

	// ---- the player's steps ----
	// The newest popup (an older one may still wait for its end-of-frame destroy).
	public static CommonPopupCore Popup()
	{
		GameObject[] popups = GameObject.FindGameObjectsWithTag("Popup");
		return popups.Length == 0 ? null : popups[popups.Length - 1].GetComponent<CommonPopupCore>();
	}

	// The newest popup's text, null while there is none.
	public static string PopupText()
	{
		CommonPopupCore p = Popup();
		return p == null ? null : p.objectTextContents.GetComponent<TextMesh>().text;
	}

	// Waits for a popup and returns it.
	public CommonPopupCore WaitForPopup()
	{
		Assert.True(Run(() => Popup() != null));
		return Popup();
	}

	// Types the texts into the frame's text fields, the first into the first.
	public static void TypeIntoFields(params string[] texts)
	{
		for (int i = 0; i < texts.Length; i++)
			GUI.SetFieldText(i, texts[i]);
		Player.Step();
	}

	// ---- the state of the server stand-in ----
	// A number of the stand-in's state, as the seed or a route left it.
	public static int IntOf(JsonNode n) { return (int)double.Parse(n.ToString()); }

	// ---- blank scene parts ----
	// A button of a scene with its menu function.
	public static T Button<T>(GameObject parent, string name, Vector3 localPos, string menuFunc = null) where T : CommonButton
	{
		T b = Host.Button<T>(parent, name, localPos);
		b.menuFunc = menuFunc;
		return b;
	}

	public static TextMesh Text(GameObject parent, string name) { return Host.Add<TextMesh>(parent, name); }
	public static SpriteRenderer Sr(GameObject parent, string name) { return Host.Add<SpriteRenderer>(parent, name); }

	// A prefab that is a button: sprite, collider, tagged ReAction.
	public static T PrefabButton<T>(string name, Vector3 colliderSize) where T : Component
	{
		GameObject p = Player.NewPrefab(name);
		p.tag = "ReAction";
		p.AddComponent<SpriteRenderer>();
		p.AddComponent<BoxCollider>().size = colliderSize;
		return p.AddComponent<T>();
	}

	// The AP/SC charge popup of a scene that only opens it: no item choices.
	public static GameObject PointChargePopupPrefab()
	{
		GameObject p = Host.PopupPrefab<CommonPointChargePopup>("pointChargePopup");
		p.GetComponent<CommonPointChargePopup>().itemButtons = new CommonPopupItemButton[0];
		return p;
	}

	// tutorialManager's tutorialScriptEnginePrefab: the tutorial's talk engine with the objects its talk touches.
	public static GameObject TutorialEnginePrefab()
	{
		GameObject p = Player.NewPrefab("TutorialEngine");
		p.tag = "ReAction";
		p.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
		p.AddComponent<ScriptEngine_XML_Loader>();
		tutorialEngineAddon engine = p.AddComponent<tutorialEngineAddon>();
		engine.screenMaskBlack = Host.Add<SpriteRenderer>(p, "MaskBlack").gameObject;
		engine.screenMaskWhite = Host.Add<SpriteRenderer>(p, "MaskWhite").gameObject;
		engine.transformTextW = Host.Add<SmoothMove>(p, "TextWindow").transform;
		Host.Add<TextMesh>(engine.transformTextW.gameObject, "TextWindow_Text");
		Host.Add<TextMesh>(engine.transformTextW.gameObject, "TextWindow_Name");
		engine.transformSelect1 = Host.Add<SmoothMove>(p, "Select1").transform;
		engine.transformSelect2 = Host.Add<SmoothMove>(p, "Select2").transform;
		return p;
	}

	// Sprites named "0", "1", ... (a number's digits are told apart by name).
	public static Sprite[] Sprites(int count)
	{
		return Enumerable.Range(0, count).Select(i => new Sprite { name = i.ToString() }).ToArray();
	}

	// The ten digit sprites of a number laid out by their width, named "0" to "9".
	public static Sprite[] Digits() { return Enumerable.Range(0, 10).Select(i => new Sprite { name = i.ToString(), rect = new Rect(0, 0, 20, 30) }).ToArray(); }

	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

	// Gives a component's named fields blank objects as its scene does: "name" one (a child carrying the field's
	// component, a GameObject, a Transform or a Sprite), "name:n" an array or list of n of them.
	public T Fill<T>(T c, params string[] fields) where T : Component
	{
		foreach (string spec in fields) {
			string[] p = spec.Split(':');
			FieldInfo f = null;
			for (Type t = c.GetType(); f == null; t = t.BaseType) f = t.GetField(p[0], All);
			Type ft = f.FieldType;
			if (p.Length == 1) { f.SetValue(c, Blank(ft, c.gameObject, p[0])); continue; }
			int n = int.Parse(p[1]);
			Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
			IList list = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
			for (int i = 0; i < n; i++) {
				object o = Blank(et, c.gameObject, p[0] + i);
				if (ft.IsArray) list[i] = o; else list.Add(o);
			}
			f.SetValue(c, list);
		}
		return c;
	}

	public object Blank(Type t, GameObject parent, string name)
	{
		if (t == typeof(Sprite)) return new Sprite { name = name };
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		if (t == typeof(GameObject)) return go;
		if (t == typeof(Transform)) return go.transform;
		Component c = go.AddComponent(t);
		FillBlankParts(c);
		return c;
	}

	// The parts a blank component of the test's scenes carries in turn (a number's digits...): none unless the test
	// names them.
	protected virtual void FillBlankParts(Component c) { }

	public void Dispose()
	{
		Player.Reset();
		Server.Stop();
		try { Directory.Delete(DataPath, true); } catch { }
	}
}

// scene_Login as the scene holds it: login_core with its windows (off screen until shown) and buttons.
public class LoginScene
{
	public login_core login;
	public login_button startButton, continueButton, check1, check2, accept, joinButton, loginButton;

	public LoginScene()
	{
		GameObject go = new GameObject("Login");
		go.SetActive(false);
		login = go.AddComponent<login_core>();
		login.versionText = Host.Add<TextMesh>(go, "Version");
		login.logo_big = Host.Add<SpriteRenderer>(go, "LogoBig");
		login.logo_small = Host.Add<SpriteRenderer>(go, "LogoSmall");
		login.termsWindow = Window(go, "Terms");
		login.termsWindow_JP = Window(go, "TermsJP");
		login.joinWindow = Window(go, "Join");
		login.loginWindow = Window(go, "LoginWindow");
		login.textMeshes = new TextMesh[4];
		for (int i = 0; i < 4; i++)
			login.textMeshes[i] = Host.Add<TextMesh>(go, "Field" + i);
		login.textMeshesBaseString = new string[] { "nickname", "code", "id", "password" };
		login.textwarnings = new TextMesh[0];
		login.loginGUIStyle = new GUIStyle();
		login.termsGUIStyle = new GUIStyle();
		startButton = LoginButton(go, "login_start", new Vector3(0, -4, 0));
		login.startButton = startButton.GetComponent<SpriteRenderer>();
		continueButton = LoginButton(go, "login_continue", new Vector3(2, -4, 0));
		login.continueButton = continueButton.gameObject;
		login.terms1Button_kr = check1 = LoginButton(login.termsWindow, "terms_check_1", new Vector3(-2, 1, 0));
		login.terms2Button_kr = check2 = LoginButton(login.termsWindow, "terms_check_2", new Vector3(-2, 0, 0));
		accept = LoginButton(login.termsWindow, "terms_accept", new Vector3(2, 0, 0));
		login.terms1Button_jp = LoginButton(login.termsWindow_JP, "terms_check_1", new Vector3(-2, 1, 0));
		login.joinButton = joinButton = LoginButton(login.joinWindow, "login_join", new Vector3(2, 1, 0));
		loginButton = LoginButton(login.loginWindow, "login_login", new Vector3(2, 2, 0));
		go.SetActive(true);
	}

	static GameObject Window(GameObject parent, string name)
	{
		GameObject w = Host.Add<Transform>(parent, name).gameObject;
		w.transform.position = new Vector3(1500, 0, -1);
		return w;
	}

	static login_button LoginButton(GameObject parent, string func, Vector3 pos)
	{
		login_button b = TestHost.Button<login_button>(parent, func, pos, func);
		b.checkerSprites = new Sprite[] { new Sprite(), new Sprite() };
		return b;
	}
}
