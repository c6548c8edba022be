/*
 * Builds each office scene from plain GameObjects whenever the player loads it, then drives those
 * scenes by taps as the seeded user 1 and checks the screen, the game manager's state and the test
 * server's stored data and logged requests. Every builder makes an inactive root, wires the
 * component fields the scene code reads, and activates the root last, so the components start up
 * only after their references are set. The tests log in, open the office, move on through named
 * buttons and wait for each scene. They then compare sprite and text names, Server.S fields, and
 * entries in Server.Requests and Server.Posts, reading those under a lock.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The office (scene_Office_main) and the screens it opens: secretary, friends, album (with a scenario replayed through
// ScriptEngineAddon) and achievements; each reached by taps from the office after the seeded user 1 logs in.
public class OfficeTests : TestHost
{
	/// <summary>
	/// Reassigned by BuildOfficeMain each time scene_Office_main loads, so after a test returns to
	/// the office it points at the newly built core, not the first one.
	/// </summary>
	office_main_core office;

	/// <summary>
	/// Parameterless entry point for the test runner; it forwards false as scenesOnly.
	/// </summary>
	public OfficeTests() : this(false) { }

	/// <summary>
	/// scenesOnly is passed unchanged to TestHost; this class only adds the scene builders on top.
	/// </summary>
	internal OfficeTests(bool scenesOnly) : base(scenesOnly)
	{
		// Maps each loaded level name to its builder; any other name builds nothing here. The
		// three friend scenes share one builder and differ only by the SceneType they set.
		Player.LevelLoaded += level => {
			if (level == "scene_Office_main") BuildOfficeMain();
			else if (level == "scene_Office_secretary") BuildSecretary();
			else if (level == "scene_Office_friend_main") BuildFriends(office_friend_core.SceneType.friendList);
			else if (level == "scene_Office_friend_search") BuildFriends(office_friend_core.SceneType.friendSearch);
			else if (level == "scene_Office_friend_received") BuildFriends(office_friend_core.SceneType.friendReceived);
			else if (level == "scene_Office_album_main") BuildAlbumMain();
			else if (level == "scene_Office_album_character") BuildAlbumCharacter();
			else if (level == "scene_Office_achievement") BuildAchievements();
		};
	}

	// ---- blank scene parts ----
	static GameObject Scene()
	{
		// Every scene root has the same name, which is why the tests reach the current screen's
		// core through GameObject.Find("Office").
		GameObject go = new GameObject("Office");
		// Kept inactive until its builder calls SetActive(true), so the added components do not
		// wake up with unset fields.
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Adds a named child Transform at a local position; z defaults to 0 for flat layout.
	/// </summary>
	static Transform At(GameObject parent, string name, float x, float y, float z = 0)
	{
		Transform t = Host.Add<Transform>(parent, name);
		t.localPosition = new Vector3(x, y, z);
		return t;
	}
	/// <summary>
	/// Each sprite gets its name and a fixed 20 by 30 rect; the names are what the tests later
	/// compare against sprite.name.
	/// </summary>
	static Sprite[] Sprites(params string[] names) { return names.Select(n => new Sprite { name = n, rect = new Rect(0, 0, 20, 30) }).ToArray(); }

	/// <summary>
	/// Thin wrapper over TestHost's Button&lt;T&gt; that also sets menuFuncValue; with no value it
	/// stays null, as for buttons whose function needs no argument.
	/// </summary>
	static office_button Button(GameObject parent, string name, Vector3 pos, string func, string value = null)
	{
		office_button b = Button<office_button>(parent, name, pos, func);
		b.menuFuncValue = value;
		return b;
	}

	/// <summary>
	/// numType chooses which user figure the number shows; each one has three digit renderers, the
	/// shared digit sprites and two comma renderers.
	/// </summary>
	static office_object_number Number(GameObject parent, string name, office_object_number.numberType type)
	{
		office_object_number n = Host.Add<office_object_number>(parent, name);
		n.numType = type;
		n.numberObject = Enumerable.Range(0, 3).Select(i => Sr(n.gameObject, "Digit" + i)).ToArray();
		n.numberSprite = Digits();
		n.comma1 = Sr(n.gameObject, "Comma1");
		n.comma2 = Sr(n.gameObject, "Comma2");
		return n;
	}

	// A scrolled list: its collider, drag and scroll bar.
	static Transform List(GameObject parent, string name, float x, float y)
	{
		// A list root with a BoxCollider to take drags and a SmoothMove to scroll it; builders
		// pass it on to a characterList_barControl.
		Transform t = At(parent, name, x, y);
		t.gameObject.AddComponent<BoxCollider>();
		t.gameObject.AddComponent<SmoothMove>();
		return t;
	}

	static characterList_barControl Bar(GameObject parent, Transform list)
	{
		// The bar object sits at (500, 200) under the bar, with top, middle and bottom renderers,
		// and listObject ties it to the list it follows.
		characterList_barControl bar = Host.Add<characterList_barControl>(parent, "Bar");
		bar.barObject = At(bar.gameObject, "BarObject", 500, 200).gameObject;
		bar.barTop = Sr(bar.barObject, "Top");
		bar.barMiddle = Sr(bar.barObject, "Middle");
		bar.barBottom = Sr(bar.barObject, "Bottom");
		bar.listObject = list;
		return bar;
	}

	static CommonCharacter Character(GameObject parent, string name)
	{
		// CommonCharacter is given a SpriteRenderer on the same object; the album test reads the
		// drawn texture through that object's renderer.
		CommonCharacter c = Host.Add<CommonCharacter>(parent, name);
		c.gameObject.AddComponent<SpriteRenderer>();
		return c;
	}

	// ---- scene builders ----
	void BuildOfficeMain()
	{
		GameObject go = Scene();
		// Kept in the field so tests can read the office's labels and icons directly.
		office = go.AddComponent<office_main_core>();
		office.userIcon = Sr(go, "UserIcon");
		office.secretaryIcon = Sr(go, "SecretaryIcon");
		office.expBar = At(go, "ExpBar", 0, 0);
		office.userNameText = Text(go, "UserName");
		office.unitNameText = Text(go, "UnitName");
		office.catchphraceText = Text(go, "Catchphrase");
		office.secretaryText = Text(go, "SecretaryText");
		office.friendText = Text(go, "FriendText");
		// Seven number displays, one per numberType: level, the two fame totals, the two
		// experience parts and the friend count and limit.
		office.levelNumber = Number(go, "Level", office_object_number.numberType.level);
		office.monthlyFameNumber = Number(go, "MonthlyFame", office_object_number.numberType.monthlyFame);
		office.totalFameNumber = Number(go, "TotalFame", office_object_number.numberType.totalFame);
		office.expFrontNumber = Number(go, "ExpFront", office_object_number.numberType.expFront);
		office.expRearNumber = Number(go, "ExpRear", office_object_number.numberType.expRear);
		office.friendCurrentNumber = Number(go, "FriendCurrent", office_object_number.numberType.friendCurrent);
		office.friendMaxNumber = Number(go, "FriendMax", office_object_number.numberType.friendMax);
		office.localArea = Sr(go, "LocalArea");
		office.localText = Text(go, "LocalText");
		// Button names matter: OpenOffice's callers find these by name. loadScene with a value X
		// leads to scene_X, for example Office_secretary to scene_Office_secretary.
		Button(go, "CatchphraseButton", new Vector3(1, 3, 0), "office_catchphrase_change");
		Button(go, "officeButton_secretary", new Vector3(-2, -3, 0), "loadScene", "Office_secretary");
		Button(go, "FriendButton", new Vector3(-1, -3, 0), "loadScene", "Office_friend_main");
		Button(go, "AlbumButton", new Vector3(1, -3, 0), "loadScene", "Office_album_main");
		Button(go, "AchievementButton", new Vector3(2, -3, 0), "loadScene", "Office_achievement");
		go.SetActive(true);
	}

	void BuildSecretary()
	{
		GameObject go = Scene();
		office_secretary_core c = go.AddComponent<office_secretary_core>();
		c.secCharObject = Character(go, "SecretaryCharacter");
		c.nameText = Text(go, "Name");
		c.skillName = Text(go, "SkillName");
		c.skillText = Text(go, "SkillText");
		// Five sort sprites but three sort icons; the sprite names are what the icons can show.
		c.sortSprites = Sprites("id", "level", "name", "tier", "unit");
		c.sortIcons = new[] { Sr(go, "Sort1"), Sr(go, "Sort2"), Sr(go, "Sort3") };
		c.changeButton = Button(go, "ChangeButton", new Vector3(310, -380, -101), "office_secretary_change").gameObject;
		Button(go, "BackButton", new Vector3(-500, 280, 0), "office_secretary_back");
		Transform list = List(go, "List", -200, 100);
		// The secretary list lives on the list root, so it scrolls with the SmoothMove and
		// collider that List added.
		office_secretaryList l = list.gameObject.AddComponent<office_secretaryList>();
		l.barControl = Bar(go, list);
		// Row prefab for the secretary list; the test finds the instantiated rows by names such as
		// "1" and "2" and reads isSecretary on them.
		CharacterListObject_core r = PrefabButton<CharacterListObject_core>("characterRow", new Vector3(400, 90, 1));
		GameObject row = r.gameObject;
		r.iconObject = Sr(row, "Icon");
		r.inUnitObject = Sr(row, "InUnit");
		r.checkObject = Sr(row, "Check");
		r.isNewCard = Sr(row, "New");
		r.lowMental = Sr(row, "LowMental");
		r.isSecretary = Sr(row, "Secretary");
		r.rarityObject = Sr(row, "Rarity");
		r.raritySprites = Sprites("r1", "r2", "r3");
		r.expGauge = At(row, "ExpGauge", 0, 0);
		r.tierGauge = At(row, "TierGauge", 0, 0);
		r.tierSpot = At(row, "TierSpot", 0, 0);
		// Created as a prefab so the row can instantiate it; it carries only a SpriteRenderer.
		r.tierPrefab = Player.NewPrefab("tier");
		r.tierPrefab.AddComponent<SpriteRenderer>();
		r.nameText = Text(row, "Name");
		// Six number blocks in a fixed order: index 0 is cost, then level, mental, talent, passion
		// and visual, as assigned just below.
		CharacterListObject_number[] numbers = new CharacterListObject_number[6];
		for (int i = 0; i < 6; i++) {
			numbers[i] = Host.Add<CharacterListObject_number>(row, "Number" + i);
			numbers[i].numberObject = Enumerable.Range(0, 3).Select(d => Sr(numbers[i].gameObject, "Digit" + d)).ToArray();
			numbers[i].numberSprite = Digits();
			// The low-mental digits reuse the same digit set as the normal ones.
			numbers[i].mentalLowNumberSprite = Digits();
		}
		r.costNumber = numbers[0]; r.levelNumber = numbers[1]; r.mentalNumber = numbers[2];
		r.talentNumber = numbers[3]; r.passionNumber = numbers[4]; r.visualNumber = numbers[5];
		l.characterListObjectPrefab = row;
		c.secretaryList = l;
		go.SetActive(true);
	}

	void BuildFriends(office_friend_core.SceneType type)
	{
		GameObject go = Scene();
		office_friend_core c = go.AddComponent<office_friend_core>();
		// The scene type tells the shared core whether it lists friends, search results or
		// received requests.
		c.sceneType = type;
		c.listSpot = List(go, "List", -400, 200);
		c.barControl = Bar(go, c.listSpot);
		c.currentText = Text(go, "Current");
		c.maxText = Text(go, "Max");
		// A generic popup is used for the friend search; its buy button is given
		// office_search_recommand, which the recommendations test taps through Popup().buttonBuy.
		c.friendSearchPopupPrefab = Host.PopupPrefab();
		c.friendSearchPopupPrefab.GetComponent<CommonPopupCore>().buttonBuy.GetComponent<CommonPopupButton>().menuFunc = "office_search_recommand";
		Button(go, "SearchButton", new Vector3(400, 280, 0), "office_friend_search");
		Button(go, "ReceivedButton", new Vector3(300, 280, 0), "loadScene", "Office_friend_received");
		Button(go, "BackButton", new Vector3(-500, 280, 0), "back");
		office_friendObject_core f = PrefabButton<office_friendObject_core>("friendRow", new Vector3(400, 90, 1));
		GameObject row = f.gameObject;
		// Tapping a row runs friendSelect; the tests tap the row and let 60 frames pass before
		// they tap one of its action buttons.
		f.menuFunc = "friendSelect";
		f.iconObject = Sr(row, "Icon");
		f.levelNumber = Number(row, "Level", office_object_number.numberType.level);
		f.rankingNumber = Number(row, "Ranking", office_object_number.numberType.friendRanking);
		f.nameText = Text(row, "Name");
		f.catchphraseText = Text(row, "Catchphrase");
		f.lastLoginText = Text(row, "LastLogin");
		f.localText = Text(row, "Local");
		GameObject buttons = At(row, "Buttons", 0, 0).gameObject;
		// The order of these six names must match the field assignments below: index 0 is
		// sendMessage and index 5 is requestSend. Each button's GameObject is named after its
		// function.
		string[] funcs = { "sendMessage", "friendDelete", "friendAdd", "friendReject", "requestCancel", "requestSend" };
		GameObject[] b = new GameObject[6];
		for (int i = 0; i < 6; i++) {
			b[i] = Button(buttons, funcs[i], new Vector3(300 + i * 60, 0, -1), funcs[i]).gameObject;
			// Each action button gets a 50 by 50 collider and starts at zero scale.
			b[i].GetComponent<BoxCollider>().size = new Vector3(50, 50, 1);
			b[i].transform.localScale = Vector3.zero;
		}
		f.sendMessageButton = b[0]; f.friendDeleteButton = b[1]; f.friendAddButton = b[2];
		f.friendRejectButton = b[3]; f.requectCancelButton = b[4]; f.requestSendButton = b[5];
		c.friendObjectPrefab = row;
		go.SetActive(true);
	}

	void BuildAlbumMain()
	{
		GameObject go = Scene();
		office_album_main c = go.AddComponent<office_album_main>();
		c.listSpot = List(go, "List", -500, 250);
		c.barControl = Bar(go, c.listSpot);
		// Album cards are tapped as buttons; the test finds them by names "1" to "3" and expects
		// each card's menuFuncValue to equal its name.
		CommonCardSmall small = PrefabButton<CommonCardSmall>("albumCard", new Vector3(120, 170, 1));
		GameObject card = small.gameObject;
		small.BlankCardImage = Sr(card, "Blank");
		small.CardImageObject = Sr(card, "Image");
		small.maskObject = Sr(card, "Mask");
		small.selectObject = Sr(card, "Select");
		small.LevelObject = new[] { Sr(card, "Level0"), Sr(card, "Level1"), Sr(card, "Level2") };
		small.TierObject = new[] { Sr(card, "Tier0") };
		// An office_button on the card runs album_character_select, which opens
		// scene_Office_album_character.
		card.AddComponent<office_button>().menuFunc = "album_character_select";
		c.characterCardPrefab = card;
		go.SetActive(true);
	}

	void BuildAlbumCharacter()
	{
		GameObject go = Scene();
		office_album_character c = go.AddComponent<office_album_character>();
		// The scenario viewer the album instantiates when a text entry is tapped; see
		// ScriptEnginePrefab.
		c.scriptEngineAddonPrefab = ScriptEnginePrefab();
		c.NameObjectText = Text(go, "Name");
		c.characterImage = Character(go, "CharacterImage").gameObject;
		c.characterWindow = At(go, "Window", 0, 0).gameObject;
		c.characterWindowNameText = Text(c.characterWindow, "WName");
		c.characterWindowIllustText = Text(c.characterWindow, "WIllust");
		c.characterWindowDesctiptionText = Text(c.characterWindow, "WDescription");
		c.characterWindowCVText = Text(c.characterWindow, "WCV");
		c.characterWindowBirthText = Text(c.characterWindow, "WBirth");
		c.characterWindowAgeText = Text(c.characterWindow, "WAge");
		c.characterWindowHomeTownText = Text(c.characterWindow, "WHomeTown");
		c.characterWindowBloodTypeText = Text(c.characterWindow, "WBloodType");
		c.characterWindowHeightText = Text(c.characterWindow, "WHeight");
		c.characterWindowThreeSizeText = Text(c.characterWindow, "WThreeSize");
		c.costumeTextObject = Sr(go, "CostumeText");
		// The CG list root is placed at x 1000, like the costume list root further down; each
		// holds its own scrolled list spot and bar.
		c.cgListGameObject = At(go, "CGList", 1000, 0);
		c.cgListSpot = List(c.cgListGameObject.gameObject, "CGListSpot", 0, 200);
		c.cgListBar = Bar(go, c.cgListSpot);
		// The CG viewer starts with its renderer and collider off. The album test waits for the
		// renderer to turn on after a photo entry is tapped, then taps it to turn it off again.
		office_button cg = Button(go, "CG", new Vector3(0, 0, -200), "office_cg_next");
		cg.GetComponent<SpriteRenderer>().enabled = false;
		cg.GetComponent<BoxCollider>().enabled = false;
		c.cgObject = cg.gameObject;
		c.cgArtistTag = Sr(go, "CGArtist");
		c.characterListGameObject = At(go, "CostumeList", 1000, 0);
		c.characterListSpot = List(c.characterListGameObject.gameObject, "CostumeListSpot", 0, 200);
		c.characterListBar = Bar(go, c.characterListSpot);
		GameObject costume = Player.NewPrefab("costume");
		// The prefab and three fixed cells share one setup. The loop names the cells "01", "02"
		// and "03" and spaces them 125 apart: x 0, 125 and 250.
		CostumeCell(costume);
		c.costumeObjectPrefab = costume;
		for (int i = 1; i <= 3; i++)
			CostumeCell(At(c.characterListSpot.gameObject, "0" + i, (i - 1) * 125, 0).gameObject);
		office_object_number lv10 = Number(go, "Lv10", office_object_number.numberType.costumeLevel);
		office_object_number lv30 = Number(go, "Lv30", office_object_number.numberType.costumeLevel);
		// Costume labels in the order basic, level 10, level 30, special; the two level labels are
		// numbers of type costumeLevel.
		c.costumeTexts = new[] { Sr(go, "Basic").gameObject, lv10.gameObject, lv30.gameObject, Sr(go, "Special").gameObject };
		c.eventButton = Button(go, "EventButton", new Vector3(400, -280, 0), "office_event_change").gameObject;
		c.costumeButton = Button(go, "CostumeButton", new Vector3(250, -280, 0), "office_costume_change").gameObject;
		c.backButton = Button(go, "BackButton", new Vector3(-500, 280, 0), "back").gameObject;
		// Two scenario entry prefabs: a text entry for scenes without a CG and a photo entry for
		// CG scenes.
		c.albumObjectNonCGPrefab = ScenarioPrefab("scenario", office_scenario_object.type.text);
		c.albumObjectPrefab = ScenarioPrefab("scenarioCG", office_scenario_object.type.photo);
		go.SetActive(true);
	}

	static void CostumeCell(GameObject go)
	{
		// Each costume cell carries the ReAction tag and a 110 by 110 collider, so the tests can
		// tap a cell such as "02" directly.
		go.tag = "ReAction";
		go.AddComponent<BoxCollider>().size = new Vector3(110, 110, 1);
		office_album_character_costume cell = go.AddComponent<office_album_character_costume>();
		cell.Icon = Sr(go, "Icon");
		cell.checker = Sr(go, "Checker");
		cell.backBox = Sr(go, "BackBox");
		cell.live2d = Sr(go, "Live2D");
		// Frame sprites in the order basic, lv10, lv30, special, matching the four costume fields.
		Sprite[] frames = Sprites("basic", "lv10", "lv30", "special");
		cell.basicCostume = frames[0]; cell.lv10Costume = frames[1]; cell.lv30Costume = frames[2]; cell.specialCostume = frames[3];
	}

	static GameObject ScenarioPrefab(string name, office_scenario_object.type type)
	{
		// Scenario entries are 500 by 70 tap targets, and their memories button has no menu
		// function.
		office_scenario_object s = PrefabButton<office_scenario_object>(name, new Vector3(500, 70, 1));
		GameObject p = s.gameObject;
		s.objectType = type;
		s.title = Text(p, "Title");
		s.description = Text(p, "Description");
		s.imageObject = Sr(p, "Image");
		s.memoriesButton = Button(p, "Memories", new Vector3(200, 0, -1), null);
		return p;
	}

	// The script engine put over the album: text window, choice buttons (slid away), masks, the characters' spot.
	static GameObject ScriptEnginePrefab()
	{
		// The prefab covers 1136 by 640 with its collider and carries the ReAction tag, so a tap
		// anywhere on it reaches the engine.
		GameObject p = Player.NewPrefab("scriptEngineAddon");
		p.tag = "ReAction";
		p.AddComponent<BoxCollider>().size = new Vector3(1136, 640, 1);
		p.AddComponent<ScriptEngine_XML_Loader>();
		ScriptEngineAddon e = p.AddComponent<ScriptEngineAddon>();
		e.screenMaskBlack = Sr(p, "MaskBlack").gameObject;
		e.screenMaskWhite = Sr(p, "MaskWhite").gameObject;
		// The text window starts at y -400 and moves through SmoothMove. The child name
		// TextWindow_Text is the one the album test searches for to read the scenario's line.
		e.transformTextW = At(p, "TextWindow", 0, -400);
		e.transformTextW.gameObject.AddComponent<SmoothMove>();
		Text(e.transformTextW.gameObject, "TextWindow_Text");
		Text(e.transformTextW.gameObject, "TextWindow_Name");
		// The two choice buttons start 1000 to the left and right of centre, and each has its own
		// SmoothMove, collider and select handler.
		e.transformSelect1 = At(p, "Select1_button", -1000, 0);
		e.transformSelect2 = At(p, "Select2_button", 1000, 0);
		foreach (Transform s in new[] { e.transformSelect1, e.transformSelect2 }) {
			s.gameObject.AddComponent<SmoothMove>();
			s.gameObject.AddComponent<BoxCollider>();
			s.gameObject.AddComponent<ScriptEngine_SelectButton>();
			Text(s.gameObject, "SelectText");
		}
		// The background sits at z 100 and the character spot at z 50, so characters are placed in
		// front of the background.
		e.transformBackGround = At(p, "BackGround", 0, 0, 100);
		e.BackGroundObject = e.transformBackGround.gameObject;
		e.characterSetObject = At(p, "Characters", 0, 0, 50).gameObject;
		// Prefab for characters the scenario spawns; the album test finds one spawned under the
		// name "101" while the scene runs.
		e.SCRIPT_CHAR = Player.NewPrefab("scriptChar");
		e.SCRIPT_CHAR.AddComponent<SpriteRenderer>();
		e.SCRIPT_CHAR.AddComponent<CommonCharacter>();
		return p;
	}

	void BuildAchievements()
	{
		GameObject go = Scene();
		office_achievement_core c = go.AddComponent<office_achievement_core>();
		c.listSpot = List(go, "List", -500, 250);
		c.titleText = Text(go, "Title");
		c.achievementNameText = Text(go, "AchievementName");
		c.achievementDescText = Text(go, "AchievementDesc");
		c.rewardIcon = Sr(go, "RewardIcon");
		c.rewardNameText = Text(go, "RewardName");
		c.rewardDescText = Text(go, "RewardDesc");
		Sprite[] rewards = Sprites("gold", "ac");
		c.rewardGold = rewards[0];
		c.rewardAC = rewards[1];
		GameObject category = Player.NewPrefab("category");
		office_achievement_category cat = category.AddComponent<office_achievement_category>();
		cat.categoryImage = Sr(category, "Image");
		// Category sprites in the order USER, CARD, QUEST; the test finds the category object
		// named USER and reads its percent text.
		cat.categorySprites = Sprites("USER", "CARD", "QUEST");
		cat.percentText = Text(category, "Percent");
		c.categoryPrefab = category;
		office_achievement_object a = PrefabButton<office_achievement_object>("achievement", new Vector3(130, 170, 1));
		GameObject tile = a.gameObject;
		a.pointNumber = Number(tile, "Point", office_object_number.numberType.achievementCurrent);
		a.icon = Sr(tile, "Icon");
		a.checker = Sr(tile, "Checker");
		// Tile state plates: index 0 "complete" and index 1 "alreadyGot"; the claim test waits for
		// the sprite name to change from the first to the second.
		a.statePlate = Sprites("complete", "alreadyGot");
		c.objectPrefab = tile;
		go.SetActive(true);
	}

	// ---- the way in: user 1 logs in and opens the office ----
	void OpenOffice()
	{
		// Logs in with the default main-frame loading before the office scene opens, so user and
		// friend data are already present.
		LogInAsSeededUser();
		OpenScene("scene_Office_main");
	}

	// Taps an office button and waits for the screen it opens.
	void Open(string button, string scene)
	{
		// GameObject.Find only returns active objects, so the button must be on screen when this
		// runs.
		Host.Tap(GameObject.Find(button));
		WaitForScene(scene);
	}

	bool Requested(string r)
	{
		// Requests holds strings such as "POST office/desc"; the lock is the same one the tests
		// take around all reads of server data.
		lock (Server.Requests) return Server.Requests.Contains(r);
	}

	string UserField(string field)
	{
		// Reads the stored server value for user 1 as text, so both string and number fields
		// compare as strings.
		lock (Server.S) return Server.S["users"][0][field].ToString();
	}

	// ---- tests ----
	[Fact]
	public void CatchphraseTypedInThePopupIsSentAndShownFromTheAnswer()
	{
		OpenOffice();
		// The seeded catchphrase and the secretary icon of card 101 are shown before anything is
		// tapped.
		Assert.Equal("Hello from Tester", office.catchphraceText.text);
		Assert.Equal("101_icon", office.secretaryIcon.sprite.name);
		Host.Tap(GameObject.Find("CatchphraseButton"));
		CommonPopupCore input = Popup();
		Assert.Equal(CommonPopupCore.popupType.InputText, input.popupNowType);
		// Writes into the popup's first text field, then lets two frames pass so the popup picks
		// up the text before accept is tapped.
		GUI.SetFieldText(0, "Aim for the top!");
		Run(() => false, 2);
		Host.Tap(input.buttonAccept);
		// The officeMain_0 popup appears only after the answer comes back. By then the request is
		// logged, the server field is changed and the label shows the text.
		Assert.True(Run(() => PopupText() == StringManager.getString("officeMain_0")));
		Assert.True(Requested("POST office/desc"));
		Assert.Equal("Aim for the top!", UserField("office_description"));
		Assert.Equal("Aim for the top!", office.catchphraceText.text);
	}

	[Fact]
	public void CatchphraseWithABannedWordIsRefusedWithoutARequest()
	{
		OpenOffice();
		Host.Tap(GameObject.Find("CatchphraseButton"));
		CommonPopupCore input = Popup();
		// The client refuses this text before any network call. The test checks for the common_11
		// popup, the absence of a POST office/desc request, and an unchanged user field and label.
		GUI.SetFieldText(0, "우리 관리자 최고");
		Run(() => false, 2);
		Host.Tap(input.buttonAccept);
		Run(() => false, 60);
		Assert.Equal(StringManager.getString("common_11"), PopupText());
		Assert.False(Requested("POST office/desc"));
		Assert.Equal("Hello from Tester", GM.GM.User.office_description);
		Assert.Equal("Hello from Tester", office.catchphraceText.text);
	}

	[Fact]
	public void SecretaryChangedOnItsScreenIsWhatTheNextPointCallReturns()
	{
		OpenOffice();
		Open("officeButton_secretary", "scene_Office_secretary");
		office_secretary_core secretary = GameObject.Find("Office").GetComponent<office_secretary_core>();
		// Seven cards are listed for user 1, and row "1" starts out marked as secretary.
		Assert.Equal(7, secretary.cardList.Count);
		Assert.True(GameObject.Find("1").GetComponent<CharacterListObject_core>().isSecretary.enabled);
		Host.Tap(GameObject.Find("2"));
		Run(() => false, 60);
		int before;
		// Counting requests before the tap isolates the ones the change causes. The first must be
		// the secretary POST and the second a point GET.
		lock (Server.Requests) before = Server.Requests.Count;
		Host.Tap(secretary.changeButton);
		Assert.True(Run(() => PopupText() == StringManager.getString("officeSecretary_0")));
		string[] sent;
		lock (Server.Requests) sent = Server.Requests.Skip(before).ToArray();
		Assert.Equal("POST user/1/secretary", sent[0]);
		Assert.StartsWith("GET user/1/point", sent[1]);
		// After the change, card 2 is the secretary both in the user data and in the row marks:
		// row 2 is marked and row 1 is not.
		Assert.Equal(2, GM.GM.User.secretary_card);
		Assert.True(GameObject.Find("2").GetComponent<CharacterListObject_core>().isSecretary.enabled);
		Assert.False(GameObject.Find("1").GetComponent<CharacterListObject_core>().isSecretary.enabled);
		// Back at the office, the new secretary's icon (user card 2 = card 201).
		Open("BackButton", "scene_Office_main");
		Assert.Equal("201_icon", office.secretaryIcon.sprite.name);
	}

	// A player without a secretary (the server's 0) chooses a first one: no list row was marked before.
	[Fact]
	public void FirstSecretaryIsChosenByAPlayerWithoutOne()
	{
		// With 0 stored, no row starts marked. The same change flow still sets card 2 and marks
		// its row.
		lock (Server.S) Server.S["users"][0]["secretary_card_id"] = 0;
		OpenOffice();
		Open("officeButton_secretary", "scene_Office_secretary");
		office_secretary_core secretary = GameObject.Find("Office").GetComponent<office_secretary_core>();
		Host.Tap(GameObject.Find("2"));
		Run(() => false, 60);
		Host.Tap(secretary.changeButton);
		Assert.True(Run(() => PopupText() == StringManager.getString("officeSecretary_0")));
		Assert.Equal(2, GM.GM.User.secretary_card);
		Assert.True(GameObject.Find("2").GetComponent<CharacterListObject_core>().isSecretary.enabled);
	}

	[Fact]
	public void FriendFoundByNameIsFollowedAndThenInTheFriendList()
	{
		OpenOffice();
		Open("FriendButton", "scene_Office_friend_main");
		office_friend_core friends = GameObject.Find("Office").GetComponent<office_friend_core>();
		// Before the search, the friend list holds only the seeded "Friend".
		Assert.Equal(new[] { "Friend" }, friends.friendList.Select(f => f.name));
		Host.Tap(GameObject.Find("SearchButton"));
		CommonPopupCore input = Popup();
		// A partial name is enough for the search to return the user named Rival, shown as row
		// "3".
		GUI.SetFieldText(0, "Riv");
		Run(() => false, 2);
		Host.Tap(input.buttonAccept);
		WaitForScene("scene_Office_friend_search");
		GameObject rival = GameObject.Find("3");
		Assert.Equal("Rival", rival.GetComponent<office_friendObject_core>().nameText.text);
		Host.Tap(rival);
		Run(() => false, 60);
		Host.Tap(rival.GetComponent<office_friendObject_core>().requestSendButton);
		// After the follow request, row "3" leaves the search results, and the last follow post
		// names friend_id 3.
		Assert.True(Run(() => GameObject.Find("3") == null));
		lock (Server.Posts) Assert.Equal("3", Server.Posts.Last(p => p.Key == "user/1/follow").Value["friend_id"]);
		Open("BackButton", "scene_Office_friend_main");
		friends = GameObject.Find("Office").GetComponent<office_friend_core>();
		// Sorted, because the test checks only which friends are listed and not their order.
		Assert.Equal(new[] { "Friend", "Rival" }, friends.friendList.Select(f => f.name).OrderBy(n => n));
		Assert.Equal("Rival", GameObject.Find("3").GetComponent<office_friendObject_core>().nameText.text);
	}

	[Fact]
	public void AchievementClaimedOnceGivesItsRewardAndASecondClaimIsRefused()
	{
		OpenOffice();
		Open("AchievementButton", "scene_Office_achievement");
		// The USER category shows 50% before anything is claimed.
		Assert.Equal("50%", GameObject.Find("USER").GetComponent<office_achievement_category>().percentText.text);
		// Level 50 not reached: its progress (level 10 of 50) and reward are shown, nothing is claimed.
		GameObject far = GameObject.Find("3");
		// The level-50 achievement is not yet reached; its second digit renderer shows "2", and
		// tapping it only shows the reward text, with no achievement post.
		Assert.Equal("2", far.GetComponent<office_achievement_object>().pointNumber.numberObject[1].sprite.name);
		Host.Tap(far);
		Run(() => false, 30);
		Assert.Equal(StringManager.getString("auction_3") + " + 50", GameObject.Find("RewardDesc").GetComponent<TextMesh>().text);
		lock (Server.Posts) Assert.DoesNotContain(Server.Posts, p => p.Key.StartsWith("user/1/achivs"));
		GameObject tile = GameObject.Find("1");
		Assert.Equal("complete", tile.GetComponent<SpriteRenderer>().sprite.name);
		Host.Tap(tile);
		// Claiming the complete tile turns its plate to alreadyGot. Gold goes from 50000 to 51000
		// with the 1000 reward.
		Assert.True(Run(() => tile.GetComponent<SpriteRenderer>().sprite.name == "alreadyGot"));
		Assert.Equal("GOLD + 1000", GameObject.Find("RewardDesc").GetComponent<TextMesh>().text);
		Assert.Equal(51000, GM.GM.User.gold);
		// Claimed again through ArchievementManager: the stand-in refuses, nothing more is given.
		Assert.True(RunToEnd(GM.GetComponent<ArchievementManager>().requestarchievement("ACV_LEVEL_5")));
		Assert.True(GM.getNetworkError());
		Assert.Equal("Already received.", PopupText());
		Assert.Equal("51000", UserField("gold"));
	}

	[Fact]
	public void AlbumListsTheCollectionAndReplaysAScenario()
	{
		OpenOffice();
		Open("AlbumButton", "scene_Office_album_main");
		// Each album card's menuFuncValue equals its object name, and tapping card "1" opens that
		// character's album page.
		foreach (string id in new[] { "1", "2", "3" })
			Assert.Equal(id, GameObject.Find(id).GetComponent<office_button>().menuFuncValue);
		Open("1", "scene_Office_album_character");
		// Hana's costumes: 101 and 102 collected, 103 not.
		Assert.True(GameObject.Find("01").GetComponent<office_album_character_costume>().checker.enabled);
		Assert.Equal("102", GameObject.Find("02").GetComponent<office_album_character_costume>().menuFuncValue);
		Assert.False(GameObject.Find("03").GetComponent<BoxCollider>().enabled);
		// The event button fills the list with scenario entries. Entry "1" is the text scene, and
		// its tap starts the script engine.
		Host.Tap(GameObject.Find("EventButton"));
		Run(() => false, 60);
		GameObject scene = GameObject.Find("1");
		Assert.Equal("Hana's first day", scene.GetComponent<office_scenario_object>().title.text);
		Host.Tap(scene);
		Assert.True(Run(() => GameObject.Find("TextWindow_Text") != null && GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().text == "처음 뵙겠습니다. Hana예요!\n"));
		Assert.NotNull(GameObject.Find("101"));
		// While the scenario runs the status bar cannot charge; it can again once the viewer
		// closes.
		Assert.False(GM.NoticeBar.canCharge);
		Run(() => false, 10);
		Host.Tap(GameObject.Find("ScriptEngine"));
		Assert.True(Run(() => GameObject.Find("ScriptEngine") == null));
		Assert.True(Run(() => GM.NoticeBar.canCharge));
		// Closing the viewer leaves scene 1_1 of scenario_1.xml recorded among character 1's seen
		// events.
		Assert.Contains("1_1", GM.EM.seenEventList.Find(e => e.characterID == 1).eventList.Find(x => x.fileName == "scenario_1.xml").sceneList);
		// The photo entry: its event CG shown, a tap on it closes the viewer.
		Host.Tap(GameObject.Find("2"));
		GameObject cg = GameObject.Find("CG");
		Assert.True(Run(() => cg.GetComponent<SpriteRenderer>().enabled));
		Assert.Equal("ecg_1", cg.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("ecg_1_nm", GameObject.Find("CGArtist").GetComponent<SpriteRenderer>().sprite.name);
		Host.Tap(cg);
		Assert.True(Run(() => !cg.GetComponent<SpriteRenderer>().enabled));
		// The costumes: the collected 102 shown on the character.
		Host.Tap(GameObject.Find("BackButton"));
		Run(() => false, 60);
		Host.Tap(GameObject.Find("CostumeButton"));
		Run(() => false, 60);
		Host.Tap(GameObject.Find("02"));
		GameObject image = GameObject.Find("CharacterImage");
		Assert.True(Run(() => image.renderer.material.mainTexture.name == "102_rendererTexture"));
	}

	[Fact]
	public void RecommendationsFromTheSearchPopupListWhomTheUserDoesNotFollow()
	{
		OpenOffice();
		Open("FriendButton", "scene_Office_friend_main");
		Host.Tap(GameObject.Find("SearchButton"));
		Host.Tap(Popup().buttonBuy);
		WaitForScene("scene_Office_friend_search");
		// The recommendation request is logged with user_id 1, and the list then shows only Rival,
		// whom user 1 does not follow.
		Assert.True(Requested("GET user/recommend?user_id=1&"));
		Assert.Equal(new[] { "Rival" }, GameObject.Find("Office").GetComponent<office_friend_core>().friendList.Select(f => f.name));
	}

	[Fact]
	public void FriendListSendsAMessageThenUnfollows()
	{
		OpenOffice();
		Open("FriendButton", "scene_Office_friend_main");
		// Row "2" is the seeded friend. Selecting it shows the message and unfollow buttons used
		// below.
		GameObject friend = GameObject.Find("2");
		Host.Tap(friend);
		Run(() => false, 60);
		Host.Tap(friend.GetComponent<office_friendObject_core>().sendMessageButton);
		CommonPopupCore input = Popup();
		GUI.SetFieldText(0, "See you at the live!");
		Run(() => false, 2);
		Host.Tap(input.buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("officeFriend_1")));
		lock (Server.Posts) {
			var sent = Server.Posts.Last(p => p.Key == "message").Value;
			Assert.Equal("2", sent["to_user_ids"]);
			// Newlines are stripped before comparing, so only the typed words are checked.
			Assert.Equal("See you at the live!", sent["message"].Replace("\n", ""));
		}
		// Dismisses the sent-message popup before the unfollow button is tapped.
		Host.Tap(Popup().buttonAccept);
		Host.Tap(friend.GetComponent<office_friendObject_core>().friendDeleteButton);
		Assert.True(Run(() => GameObject.Find("2") == null));
		Assert.DoesNotContain(GM.GM.friendList, f => f.id == "2");
		// A sum of 3 between the two ends matches a follow between users 1 and 2 in either
		// direction, so no such link remains.
		lock (Server.S) Assert.DoesNotContain(Server.S["follows"].AsArray(), f => (int)f["from"] + (int)f["to"] == 3);
	}

	[Fact]
	public void ReceivedRequestIsRemovedFromTheRequestList()
	{
		OpenOffice();
		Open("FriendButton", "scene_Office_friend_main");
		Open("ReceivedButton", "scene_Office_friend_received");
		// The received screen lists one pending follower, Rival, as row "3".
		Assert.Equal(new[] { "Rival" }, GM.GM.followerList.Select(f => f.name));
		GameObject rival = GameObject.Find("3");
		Host.Tap(rival);
		Run(() => false, 60);
		Host.Tap(rival.GetComponent<office_friendObject_core>().friendRejectButton);
		Assert.True(Run(() => GameObject.Find("3") == null));
		lock (Server.Posts) Assert.Equal("3", Server.Posts.Last(p => p.Key == "user/1/follow/request/remove").Value["friend_id"]);
		// Rejecting removes the row, posts friend_id 3 to the request-remove call, and deletes
		// every follow stored from user 3.
		lock (Server.S) Assert.DoesNotContain(Server.S["follows"].AsArray(), f => (int)f["from"] == 3);
	}
}
