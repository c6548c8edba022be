// The host: does the engine's part of the game's first scene (scene_Intro), which holds the object
// tagged GAMEMASTER with its managers, inspector values and scene objects, as blank objects carrying
// the project's own components. Shared by the example and the tests.
using System;
using System.IO;
using UnityEngine;

public static class Host
{
	// The repository root: above this file's folder.
	public static string Root { get { return RootOf(); } }
	static string RootOf([System.Runtime.CompilerServices.CallerFilePath] string file = "")
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(file));
	}

	// The server stand-in, started in-process on this machine unless GAME_SERVER_URL names one.
	public static GameServer.Server StartServer(string prefix)
	{
		string stubs = Path.Combine(Root, "stubs", "GameServer");
		GameServer.Server server = new GameServer.Server(prefix, Path.Combine(stubs, "seed.json"), Path.Combine(stubs, "assets"));
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", prefix);
		return server;
	}

	public static T Add<T>(GameObject parent, string name, string tag = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// A button as the scenes hold it: sprite, collider for the tap, tagged ReAction.
	public static T Button<T>(GameObject parent, string name, Vector3 localPos) where T : Component
	{
		GameObject go = new GameObject(name);
		go.tag = "ReAction";
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPos;
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 0.1f);
		return go.AddComponent<T>();
	}

	public static GameObject PopupPrefab()
	{
		return PopupPrefab<CommonPopupCore>("popup");
	}

	// A popup prefab carrying T (CommonPopupCore or a popup deriving from it) with the parts every popup has.
	public static GameObject PopupPrefab<T>(string name) where T : CommonPopupCore
	{
		GameObject p = Player.NewPrefab(name);
		p.tag = "Popup";
		T core = p.AddComponent<T>();
		core.screenMask = Add<SpriteRenderer>(p, "mask");
		core.secretaryImage = Add<SpriteRenderer>(p, "secretary");
		core.objectSubject = Add<SpriteRenderer>(p, "subject").gameObject;
		core.objectTextContents = Add<TextMesh>(p, "text").gameObject;
		core.objectInputField = Add<SpriteRenderer>(p, "input");
		// Behind the buttons, the popup stops taps from reaching the screen under it.
		BoxCollider blocker = Add<BoxCollider>(p, "HitBlocker", "HitBlocker");
		blocker.transform.localPosition = new Vector3(0, 0, 1);
		blocker.size = new Vector3(100, 100, 0.1f);
		core.buttonAccept = Button<CommonPopupButton>(p, "OK", new Vector3(-1, -2, 0)).gameObject;
		core.buttonCancel = Button<CommonPopupButton>(p, "Cancel", new Vector3(1, -2, 0)).gameObject;
		core.buttonBuy = Button<CommonPopupButton>(p, "Buy", new Vector3(0, -3, 0)).gameObject;
		core.subjectSprites = new System.Collections.Generic.List<Sprite>();
		core.inputFieldSprites = new Sprite[2];
		core.errorButtons = new Sprite[2];
		core.popupStyle = new GUIStyle();
		return p;
	}

	// scene_Intro's GAMEMASTER: GameManager with its managers and the inspector values the boot reads.
	public static GameManager CreateGameMaster()
	{
		// The build's scenes whose names the code also writes in another case.
		Player.BuildLevels("scene_Main", "scene_Scout_result", "scene_Audition");
		// Built inactive and woken at the end, as a scene's objects wake with their inspector values set.
		GameObject gm = new GameObject("GAMEMASTER");
		gm.SetActive(false);
		gm.tag = "GAMEMASTER";
		gm.AddComponent<AudioSource>();
		GameManager GM = gm.AddComponent<GameManager>();
		GM.region = Constains.regionCode.KR;
		GM.server = Constains.serverList.KR_MainServer;
		GM.storeType = Constains.storeType.GOOGLEPLAY;
		GM.versionCode = "1.0.0";
		GM.bundleIdentifier = "com.example.game";
		GM.AssetDownload = true;
		GM.tutorialSwitch = false;	// only a join turns the tutorial on
		GM.SDPopupSprites = new Sprite[20];
		gm.AddComponent<NetworkManager>();
		gm.AddComponent<AudioManager>();
		gm.AddComponent<PaymentManager>();
		gm.AddComponent<VoiceManager>();
		tutorialManager TM = gm.AddComponent<tutorialManager>();
		ArchievementManager AchM = gm.AddComponent<ArchievementManager>();

		Camera cam = Add<Camera>(gm, "Camera", "MainCamera");
		cam.transform.position = new Vector3(0, 0, -500);
		cam.gameObject.AddComponent<TouchSystem>().MainCamera = cam;

		GM.popupPrefab = PopupPrefab();
		GameObject particle = Player.NewPrefab("touchParticle");
		TouchParticle tp = particle.AddComponent<TouchParticle>();
		tp.ring = Add<SpriteRenderer>(particle, "ring");
		tp.stars = new SpriteRenderer[] { Add<SpriteRenderer>(particle, "star") };
		GM.touchParticle = particle;

		loading_core loading = Add<loading_core>(gm, "LoadingScreen");
		loading.TipsText = Add<TextMesh>(loading.gameObject, "Tips");
		loading.LoadGaugeText = Add<TextMesh>(loading.gameObject, "GaugeText");
		loading.LoadGaugeObject = Add<Transform>(loading.gameObject, "Gauge");
		loading.LoadGaugeBackplateObject = Add<Transform>(loading.gameObject, "GaugeBack");
		commonSDChar sd = Add<commonSDChar>(loading.gameObject, "SDChar");
		sd.bodyObj = Add<SpriteRenderer>(sd.gameObject, "body");
		sd.effectFrontObj = Add<SpriteRenderer>(sd.gameObject, "front");
		sd.effectFront2Obj = Add<SpriteRenderer>(sd.gameObject, "front2");
		sd.effectBackObj = Add<SpriteRenderer>(sd.gameObject, "back");
		sd.animator = sd.gameObject.AddComponent<Animator>();
		sd.sd_char = new Sprite[16];
		sd.sd_effects = new Sprite[16];
		loading.SDChar = sd;
		GM.loadingScreen = loading.gameObject;

		NoticeBar_core bar = Add<NoticeBar_core>(gm, "NoticeBar");
		foreach (string n in new string[] { "Level", "AP", "SC", "Gold", "Prism" })
			Add<TextMesh>(bar.gameObject, n);
		GM.NoticeBar = bar;
		GM.networkWorkingObjectSet = Add<Transform>(gm, "NetworkWorking").gameObject;

		// The tutorial's blockers are prefabs that tutorialManager instantiates, not objects of the scene.
		TM.hitblocker = Player.NewPrefab("HitBlocker");
		TM.hitblocker.tag = "HitBlocker";
		TM.hitblocker.AddComponent<BoxCollider>();
		TM.hitblockerBreaker = Player.NewPrefab("HitBlockerBreaker");
		TM.hitblockerBreaker.tag = "HitBlockerBreaker";
		TM.hitblockerBreaker.AddComponent<BoxCollider>();
		TM.hitblockerBreaker.AddComponent<tutorial_HtiBlockerBreaker>();
		AchM.archivementObject = Add<Transform>(gm, "Achievement").gameObject;
		AchM.archivementIcon = Add<SpriteRenderer>(AchM.archivementObject, "achievementIcon");
		AchM.archivementText = Add<TextMesh>(AchM.archivementObject, "text");
		// Live2dManager, where CommonCharacter and LAppCore find it: it instantiates a character as its still image
		// (the card's images) or as its Live2D model.
		Live2dManager LM = gm.AddComponent<Live2dManager>();
		LM.pngPrefab = Player.NewPrefab("png");
		LM.pngPrefab.AddComponent<SpriteRenderer>();
		LM.pngPrefab.AddComponent<CommonCharacterPNG>();
		LM.live2dPrefeb = Player.NewPrefab("live2d");
		LM.live2dPrefeb.AddComponent<LAppModel>();
		gm.SetActive(true);
		return GM;
	}

	// Scenes are not written: when the engine loads one, the host creates the objects that scene holds.
	public static void OnLevelLoaded(string level)
	{
		if (level == "scene_Logo") {
			GameObject go = new GameObject("Logo");
			go.SetActive(false);
			logo_core logo = go.AddComponent<logo_core>();
			logo.logoObject = go.AddComponent<SpriteRenderer>();
			logo.logoSprites = new Sprite[] { new Sprite() };
			go.SetActive(true);
		}
	}

	// Taps an object's collider as a player would: at its screen point, through TouchSystem.
	public static void Tap(GameObject target)
	{
		Player.Tap(Camera.main.WorldToScreenPoint(target.transform.position));
	}
}
