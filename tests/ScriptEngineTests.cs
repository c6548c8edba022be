// The script engine: the XML loader, a conversation in scene_ScriptEngine played on taps (choices, postConversation,
// the card's mental), the paid choice refused without AP, and the engine put over another scene (ScriptEngineAddon).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from the host's state set up by the base constructor. Tests talk to card 1 of
/// seeded user 1 and check both the screen and the fake server's requests, posts and rows.
/// </summary>
public class ScriptEngineTests : TestHost
{
	/// <summary>
	/// Set by the LevelLoaded handler whenever scene_ScriptEngine loads. TalkTo waits for it to
	/// become non-null, and after End it compares equal to null because Unity's == treats a
	/// destroyed object as null.
	/// </summary>
	ScriptEngine_Core engine;

	public ScriptEngineTests() : this(false) { }

	/// <summary>
	/// scenesOnly goes straight to TestHost; the public constructor passes false.
	/// </summary>
	internal ScriptEngineTests(bool scenesOnly) : base(scenesOnly)
	{
		// The handler runs on every level load but builds the engine only for scene_ScriptEngine,
		// so other scenes get no engine object.
		Player.LevelLoaded += level => {
			if (level != "scene_ScriptEngine") return;
			GameObject se = new GameObject("ScriptEngine");
			// The object stays inactive while components are added and their fields wired. Unity
			// runs Awake and OnEnable on an inactive object only once it is activated, so the
			// engine sees every field already set.
			se.SetActive(false);
			engine = BuildEngine<ScriptEngine_Core>(se);
			se.SetActive(true);
		};
	}

	// The engine object as scene_ScriptEngine (and the addon prefab) holds it, with the objects its fields name.
	static T BuildEngine<T>(GameObject se) where T : ScriptEngine_Core
	{
		// The engine object is tagged "ReAction" and holds ScriptEngine_XML_Loader next to the
		// core. It gets a screen-sized collider.
		se.tag = "ReAction";
		T core = se.AddComponent<T>();
		se.AddComponent<ScriptEngine_XML_Loader>();
		se.AddComponent<BoxCollider>().size = new Vector3(1136, 640, 1);
		core.screenMaskBlack = Host.Add<SpriteRenderer>(se, "MaskBlack").gameObject;
		core.screenMaskWhite = Host.Add<SpriteRenderer>(se, "MaskWhite").gameObject;
		GameObject graphic = Host.Add<Transform>(se, "GraphicSet").gameObject;
		core.transformBackGround = Host.Add<SpriteRenderer>(graphic, "BackGround").transform;
		core.transformEventCG = Host.Add<SpriteRenderer>(graphic, "EventCG").transform;
		core.characterSetObject = Host.Add<Transform>(graphic, "CharacterSet").gameObject;
		// These prefabs from Player.NewPrefab are only handed to the core, which creates its
		// backgrounds and characters from them. The CommonCharacter on SCRIPT_CHAR gives each
		// created character that component.
		core.BackGroundObject = Player.NewPrefab("BackGroundObject");
		core.BackGroundObject.AddComponent<SpriteRenderer>();
		core.SCRIPT_CHAR = Player.NewPrefab("SCRIPT_CHAR");
		core.SCRIPT_CHAR.AddComponent<SpriteRenderer>();
		core.SCRIPT_CHAR.AddComponent<CommonCharacter>();

		SmoothMove window = Host.Add<SmoothMove>(se, "TextWindow");
		window.isNotDragUse = true;
		window.transform.localPosition = new Vector3(0, -270, -5);
		Host.Add<TextMesh>(window.gameObject, "TextWindow_Text");
		Host.Add<TextMesh>(window.gameObject, "TextWindow_Name");
		core.transformTextW = window.transform;
		// The choices are built off screen at x -740 and 740. SeeChoices later waits for them to
		// reach -370 and 370.
		core.transformSelect1 = SelectButton(se, "Select1_button", -740, "stopIcon");
		core.transformSelect2 = SelectButton(se, "Select2_button", 740, "continueIcon");
		core.costTypeSprite = Host.Add<SpriteRenderer>(se, "CostType");
		core.costNumber = Host.Add<ScriptEngine_Number>(se, "CostNumber");
		// Both number displays get three digit renderers and an array of ten empty sprites, one
		// slot per digit value.
		core.costNumber.numberObject = Digits(core.costNumber.gameObject);
		core.costNumber.numberSprite = new Sprite[10];
		core.costNumber.costTypeObject = core.costTypeSprite;
		ScriptEngine_Mental_Core mental = Host.Add<ScriptEngine_Mental_Core>(se, "Mental");
		mental.numberObject = Digits(mental.gameObject);
		mental.numberSprite = new Sprite[10];
		core.MentalObject = mental.gameObject;

		// The conversation effect prefab, with its star sub-prefab, is only stored on the core and
		// is instantiated from there.
		GameObject fx = Player.NewPrefab("ConvEffect");
		ScriptEngine_Conv_Effect effect = fx.AddComponent<ScriptEngine_Conv_Effect>();
		effect.successText = Host.Add<SpriteRenderer>(fx, "SuccessText");
		effect.whiteText = Host.Add<SpriteRenderer>(fx, "WhiteText");
		effect.successSprites = new Sprite[2];
		effect.whiteSprites = new Sprite[2];
		effect.starObject = Player.NewPrefab("Star");
		ScriptEngine_Conv_Star_Effect star = effect.starObject.AddComponent<ScriptEngine_Conv_Star_Effect>();
		star.starObject = Host.Add<SpriteRenderer>(effect.starObject, "star");
		star.starSprite = new Sprite[2];
		core.convEffectPrefab = fx;
		return core;
	}

	/// <summary>
	/// A choice button: a tappable ScriptEngine_SelectButton with a 600 by 100 collider, a
	/// SmoothMove so it can slide, a SelectText child for its label and an icon child. The refusal
	/// test checks that both colliders stay enabled.
	/// </summary>
	static Transform SelectButton(GameObject se, string name, float x, string icon)
	{
		ScriptEngine_SelectButton b = Host.Button<ScriptEngine_SelectButton>(se, name, new Vector3(x, 0, -10));
		b.GetComponent<BoxCollider>().size = new Vector3(600, 100, 1);
		b.gameObject.AddComponent<SmoothMove>().isNotDragUse = true;
		Host.Add<TextMesh>(b.gameObject, "SelectText");
		Host.Add<SpriteRenderer>(b.gameObject, icon);
		return b.transform;
	}

	static SpriteRenderer[] Digits(GameObject parent)
	{
		// Three renderers named d0, d1 and d2 under the given parent.
		return new[] { Host.Add<SpriteRenderer>(parent, "d0"), Host.Add<SpriteRenderer>(parent, "d1"), Host.Add<SpriteRenderer>(parent, "d2") };
	}

	// User 1 logged in and the main frame loaded, as login_core and main_core do.
	void LogIn()
	{
		LogInAsSeededUser();
		Assert.Equal(1, GM.GM.User.user_id);
	}

	// As main_core.callScriptEngine does for the card shown on the main screen.
	void TalkTo(int userCard)
	{
		// The selected card has to be set before the scene opens. OpenScene then returns once the
		// LevelLoaded handler has built the engine.
		GM.GM.Gamedata.now_select_card = userCard;
		OpenScene("scene_ScriptEngine", () => engine != null);
	}

	string Shown(string obj)
	{
		// GameObject.Find finds only active objects, so a hidden or missing object ends in a
		// NullReferenceException here.
		return GameObject.Find(obj).GetComponent<TextMesh>().text;
	}

	// A line is shown when its text has typed out in full; the player reads it a moment (a tap while it types
	// only completes it).
	void SeeLine(string name, string text)
	{
		// A completed line ends with a newline. Run polls until the text matches, and the current
		// text is the failure message, so a mismatch shows what was actually on screen.
		Assert.True(Run(() => Shown("TextWindow_Text") == text + "\n"), Shown("TextWindow_Text"));
		Assert.Equal(name, Shown("TextWindow_Name"));
		// The condition never holds, so this only lets ten steps pass before the next tap.
		Run(() => false, 10);
	}

	// The choices have slid in, showing these texts.
	void SeeChoices(string first, string second)
	{
		// Both buttons must be within one unit of x -370 and 370, which means the slide-in from
		// -740 and 740 has finished.
		Assert.True(Run(() => Mathf.Abs(engine.transformSelect1.position.x + 370) < 1 && Mathf.Abs(engine.transformSelect2.position.x - 370) < 1));
		Assert.Equal(first, engine.transformSelect1.FindChild("SelectText").GetComponent<TextMesh>().text);
		Assert.Equal(second, engine.transformSelect2.FindChild("SelectText").GetComponent<TextMesh>().text);
	}

	static JsonObject Row(JsonNode list, int id)
	{
		// This picks the first array element whose id matches. First throws
		// InvalidOperationException when no row has that id.
		return list.AsArray().Select(x => x.AsObject()).First(x => (int)x["id"] == id);
	}

	[Fact]
	public void LoaderReadsTwoScenesAndRefusesAnUnknownTag()
	{
		// A script bundle in the data folder, as the downloads leave it; each text starts with the character the loader skips.
		using (ZipArchive zip = ZipFile.Open(CommonFunc.pathForDocumentsFile("script.unity3d"), ZipArchiveMode.Create)) {
			using (StreamWriter w = new StreamWriter(zip.CreateEntry("two.xml").Open()))
				w.Write("\n<script><scene id=\"a\"><line><BGIMG file=\"bg_office\"/><Text name=\"Hana\" text=\"hi\" waitmsec=\"500\"/></line>"
					+ "<line><End/></line></scene><scene id=\"b\"><line><MoveScene target=\"a\"/></line></scene></script>");
			using (StreamWriter w = new StreamWriter(zip.CreateEntry("bad.xml").Open()))
				w.Write("\n<script><scene id=\"a\"><line><Dance/></line></scene></script>");
		}
		// The loader runs on its own object named ScriptEngine, with no engine core. It needs only
		// the bundle to be loaded.
		ScriptEngine_XML_Loader loader = new GameObject("ScriptEngine").AddComponent<ScriptEngine_XML_Loader>();
		// The bundle loads in a coroutine, and the polling waits until AssetBundleManager returns
		// it.
		loader.StartCoroutine(AssetBundleManager.loadAssetBundle("script.unity3d"));
		Assert.True(Run(() => AssetBundleManager.getAssetBundle("script.unity3d") != null));

		Constains.scriptData db = loader.XMLReadFile("two.xml");
		Assert.Equal(new[] { "a", "b" }, db.Scene.Select(s => s.id));
		Assert.Equal(2, db.Scene[0].line.Count);
		Constains.scriptFunction[] first = db.Scene[0].line[0].function.ToArray();
		Assert.Equal(new[] { Constains.scriptFunction.scriptType.BGIMG, Constains.scriptFunction.scriptType.Text }, first.Select(f => f.type));
		// A function's attributes come back as name and value elements in document order. Numbers
		// stay strings, as in "waitmsec=500".
		Assert.Equal(new[] { "name=Hana", "text=hi", "waitmsec=500" }, first[1].element.Select(e => e.name + "=" + e.value));
		Assert.Equal(Constains.scriptFunction.scriptType.End, db.Scene[0].line[1].function.Single().type);
		Assert.Equal("target=a", db.Scene[1].line.Single().function.Single().element.Select(e => e.name + "=" + e.value).Single());

		// Dance is not a known function tag, so reading bad.xml throws instead of returning a
		// partial scene list.
		Assert.Throws<ArgumentException>(() => loader.XMLReadFile("bad.xml"));
	}

	[Fact]
	public void ConversationPlaysOnTapsPostsTheChoiceAndUpdatesTheCardsMental()
	{
		// The card's mental starts at 50 on the server, so the 62 checked after the answer is a
		// change of 12. The lock guards the shared server state.
		lock (Server.S) Row(Server.S["user_cards"], 1)["mental"] = 50;
		LogIn();
		TalkTo(1);

		SeeLine("Tester", "무슨 이야기를 할까?");
		// The first child of the character set is the created character, named "101".
		Assert.Equal("101", engine.characterSetObject.transform.GetChild(0).name);
		SeeChoices("그만두기", "대화하기");
		// The cost marker is shown for this first choice, which is the paid one. It is hidden for
		// the card's own choice after it.
		Assert.True(engine.costTypeSprite.enabled);
		Host.Tap(engine.transformSelect2.gameObject);

		// The paid talk: the card's scene from the server, then conversation.xml leads to it.
		SeeLine("Hana", "프로듀서님, 오늘 레슨 봐 주실래요?");
		// The card's scene is fetched only after the paid choice is tapped. The refusal test
		// checks that this request is missing when AP is short.
		Assert.Contains("GET conversation?user_id=1&user_card_id=1&", Server.Requests);
		Assert.Equal("101_1", GM.GM.conversation.scene);
		SeeChoices("응원할게", "같이 연습하자");
		Assert.False(engine.costTypeSprite.enabled);
		Host.Tap(engine.transformSelect1.gameObject);

		SeeLine("", "기뻐하는 것 같다.");
		var post = Server.Posts.Single(p => p.Key == "conversation").Value;
		// The post carries a zero-based selection, so tapping transformSelect1 sends "0".
		Assert.Equal(("1", "101_1", "0"), (post["user_card_id"], post["scene_id"], post["selection"]));
		Assert.Equal(62, GM.GM.CardList.Find(x => x.id == 1).mental);
		lock (Server.S) Assert.Equal(15, (int)Row(Server.S["users"], 1)["action_point"]);

		// The answer's effect ends the choice; a tap on the text window goes on.
		Assert.True(Run(() => !engine.isSelect));
		Host.Tap(engine.transformTextW.gameObject);
		SeeLine("Tester", "더 이야기할까?");
		SeeChoices("그만두기", "대화하기");
		Host.Tap(engine.transformSelect1.gameObject);
		SeeLine("Tester", "오늘은 여기까지 하자.");
		Host.Tap(engine.transformTextW.gameObject);

		// End closes the engine and goes back to the scene it came from.
		Assert.True(Run(() => Application.loadedLevelName == "scene_Login"));
		// Unity's null comparison is true here because the engine object was destroyed when it
		// closed.
		Assert.True(engine == null);
	}

	[Fact]
	public void PaidChoiceWithTooLittleApIsRefused()
	{
		// With 10 AP the paid choice is refused. The 15 left after the paid talk in the other test
		// shows that the talk went through with more.
		lock (Server.S) Row(Server.S["users"], 1)["action_point"] = 10;
		LogIn();
		// The notice bar needs this prefab to show the charge popup that the refusal opens.
		GM.NoticeBar.pointChargePopup = PointChargePopupPrefab();
		TalkTo(1);

		SeeLine("Tester", "무슨 이야기를 할까?");
		SeeChoices("그만두기", "대화하기");
		Host.Tap(engine.transformSelect2.gameObject);

		Assert.True(Run(() => GameObject.FindGameObjectWithTag("Popup") != null));
		Assert.NotNull(GameObject.FindGameObjectWithTag("Popup").GetComponent<CommonPointChargePopup>());
		// Sixty more steps give a late request time to appear before the absence checks.
		Run(() => false, 60);
		Assert.DoesNotContain(Server.Requests, r => r.StartsWith("GET conversation"));
		// After the refusal the choice is still open, both buttons can be tapped again and the
		// line is unchanged.
		Assert.True(engine.isSelect);
		Assert.True(engine.transformSelect1.GetComponent<BoxCollider>().enabled && engine.transformSelect2.GetComponent<BoxCollider>().enabled);
		Assert.Equal("무슨 이야기를 할까?\n", Shown("TextWindow_Text"));
	}

	[Fact]
	public void AddonPlaysItsSceneOverAnotherSceneAndDestroysItself()
	{
		LogIn();
		// As a level event does (produce_compose_animation): the file and scene, then the prefab named "ScriptEngine".
		GameObject prefab = Player.NewPrefab("ScriptEngineAddon");
		// The addon prefab is built exactly like scene_ScriptEngine's engine, with
		// ScriptEngineAddon as the core type.
		BuildEngine<ScriptEngineAddon>(prefab);
		// The XML file, script id and conversation scene are all set before Instantiate, in the
		// order a level event uses.
		GM.GM.Gamedata.loadXMLName = "l_1.xml";
		GM.GM.Gamedata.now_script_id = "1_1";
		GM.GM.conversation.scene = "1_1";
		GameObject sea = UnityEngine.Object.Instantiate(prefab) as GameObject;
		sea.name = "ScriptEngine";
		sea.transform.position = new Vector3(-2000, 0, -300);

		SeeLine("Hana", "레벨 60! 여기까지 함께해 주셔서 고마워요.");
		// The scene shows exactly one character, counted as the direct children of the character
		// set.
		Assert.Single(sea.GetComponent<ScriptEngineAddon>().characterSetObject.transform.Cast<Transform>());
		Host.Tap(sea.GetComponent<ScriptEngineAddon>().transformTextW.gameObject);
		Assert.True(Run(() => sea == null));
		// Finishing the scene records it as seen for user 1 under the file and scene id.
		Assert.True(GM.EM.findSeenEvent(1, "l_1.xml", "1_1"));
		// The level is unchanged: the addon removes only itself and loads no other scene.
		Assert.Equal("scene_Login", Application.loadedLevelName);
	}
}
