using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// scene_Scout (Scout_core, Scout_Object_core, Scout_Button), scene_Scout_event (Scout_event_Core on the script engine),
// scene_Audition (audition_core, audition_button) and scene_Scout_result (Scout_result_core and its buttons and cards).
public class ScoutTests : TestHost
{
	/// <summary>
	/// Set by BuildScout each time scene_Scout loads; OpenScoutList waits on it being non-null.
	/// </summary>
	Scout_core scout;
	/// <summary>
	/// The script engine of scene_Scout_event; Choice and ReadUntilChoice read its select
	/// transforms and number controls.
	/// </summary>
	Scout_event_Core engine;
	/// <summary>
	/// Replaced on every audition load, so a second audition can be detected as a new instance, as
	/// the single-audition test does.
	/// </summary>
	audition_core audition;
	/// <summary>
	/// Set by BuildResult; AtResult needs it non-null before the result screen counts as reached.
	/// </summary>
	Scout_result_core result;

	/// <summary>
	/// The public constructor is the one xUnit uses; it passes false on to the base.
	/// </summary>
	public ScoutTests() : this(false) { }

	/// <summary>
	/// scenesOnly goes only to TestHost; subscribing here means every later level load builds its
	/// scene before a test touches it.
	/// </summary>
	internal ScoutTests(bool scenesOnly) : base(scenesOnly)
	{
		// Without this handler, no scene components would exist, and every Run on scout, engine,
		// audition or result would time out.
		Player.LevelLoaded += OnLevel;
	}

	/// <summary>
	/// Unknown level names fall through the switch and build nothing.
	/// </summary>
	void OnLevel(string level)
	{
		// One audition scene: Scout_core loads it as "scene_audition", audition_core reloads it as "scene_Audition".
		switch (level.ToLowerInvariant()) {
		// Lower-casing the name lets "scene_Scout" and any other casing reach the same builder.
		case "scene_scout": BuildScout(); break;
		case "scene_scout_event": BuildScoutEvent(); break;
		case "scene_audition": BuildAudition(); break;
		case "scene_scout_result": BuildResult(); break;
		}
	}

	// ---- scene builders ----
	static SpriteRenderer R(GameObject parent, string name) { return Host.Add<SpriteRenderer>(parent, name); }

	// Blank children for the renderer and text mesh fields the type declares, named after them.
	static void Fill(Component c, Type t)
	{
		// DeclaredOnly limits the loop to fields declared on t itself, so inherited fields need a
		// separate call with the base type, as BuildResult does with CommonCard. Fields of any
		// other type are left untouched.
		foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			if (f.FieldType == typeof(SpriteRenderer)) f.SetValue(c, R(c.gameObject, f.Name));
			else if (f.FieldType == typeof(TextMesh)) f.SetValue(c, Host.Add<TextMesh>(c.gameObject, f.Name));
	}

	/// <summary>
	/// A six-digit display: six child renderers plus ten digit sprites, which is what Shown reads
	/// back.
	/// </summary>
	static Scout_numberControl Number(GameObject parent, string name)
	{
		// The renderers are children of the control, so they go with it when the scene object is
		// destroyed.
		Scout_numberControl n = Host.Add<Scout_numberControl>(parent, name);
		n.numberObject = Enumerable.Range(0, 6).Select(i => R(n.gameObject, "digit" + i)).ToArray();
		n.numberSprite = Sprites(10);
		return n;
	}

	// The number a Scout_numberControl shows: its enabled digits, ones first.
	static int Shown(Scout_numberControl n)
	{
		// Enabled digits are joined highest first, and each sprite's name is taken as its digit.
		// For example, digit0 showing "0" and digit1 showing "1" read "10" once reversed. If no
		// digit is enabled, int.Parse gets an empty string and throws.
		return int.Parse(string.Concat(n.numberObject.Where(d => d.enabled).Reverse().Select(d => d.sprite.name)));
	}

	/// <summary>
	/// Everything is wired while the object is inactive, because Unity defers Awake on an inactive
	/// GameObject until activation; Scout_core thus sees every field set when it wakes.
	/// </summary>
	void BuildScout()
	{
		GameObject go = new GameObject("Scout");
		// Activation happens only at the end of the method, after the prefab row is complete.
		go.SetActive(false);
		scout = go.AddComponent<Scout_core>();
		scout.scoutListSet = Host.Add<BoxCollider>(go, "ScoutList").transform;
		scout.scoutListSet.gameObject.AddComponent<SmoothMove>();
		scout.scoutListSet.position = new Vector3(0, 1000, 0);	// above the popups' buttons
		scout.barControl = Host.Add<characterList_barControl>(go, "Bar");
		scout.barControl.barObject = scout.barControl.gameObject;
		scout.pointChargePopup = PointChargePopupPrefab();
		// The row prefab is a Scout_Button with a Scout_Object_core added; the list clones it for
		// each scout.
		GameObject row = PrefabButton<Scout_Button>("scoutObject", new Vector3(900, 160, 1)).gameObject;
		Scout_Object_core o = row.AddComponent<Scout_Object_core>();
		Fill(o, typeof(Scout_Object_core));
		// An empty array, so remaining-time digits have nothing to draw.
		o.remainTimeObject = new SpriteRenderer[0];
		// Five sprites each for cost and description images; the cost and description indices are
		// expected to stay below five.
		o.costImageSprite = Sprites(5);
		o.descImageSprite = Sprites(5);
		// Five numeric displays on the row, each built the same way as the event scene's numbers.
		o.costNumber = Number(row, "Cost");
		o.bonusNumber = Number(row, "Bonus");
		o.ticketNumber = Number(row, "Ticket");
		o.continueNumber = Number(row, "Continue");
		o.dayNumber = Number(row, "Days");
		scout.scoutListObjectPrefab = row;
		go.SetActive(true);
	}

	// The panel of a script engine scene: masks, text window, backgrounds, the character set.
	static void EnginePanel(ScriptEngine_Core e, GameObject go)
	{
		// The tag, the 200×200 collider and the XML loader come before the core fields. A tap on
		// the panel itself, as ReadUntilChoice and ReadAudition do, needs the collider to hit.
		go.tag = "ReAction";
		go.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
		go.AddComponent<ScriptEngine_XML_Loader>();
		e.screenMaskBlack = R(go, "MaskBlack").gameObject;
		e.screenMaskWhite = R(go, "MaskWhite").gameObject;
		SmoothMove window = Host.Add<SmoothMove>(go, "TextWindow");
		window.isNotDragUse = true;
		// The window starts at y -600; ReadAudition treats a y above -300 as the window being
		// shown.
		window.transform.position = new Vector3(0, -600, 0);
		// The children are found by name, as "TextWindow_Name" is by ReadAudition.
		Host.Add<TextMesh>(window.gameObject, "TextWindow_Text");
		Host.Add<TextMesh>(window.gameObject, "TextWindow_Name");
		e.transformTextW = window.transform;
		e.transformBackGround = R(go, "BackGround").transform;
		e.characterSetObject = Host.Add<Transform>(go, "Characters").gameObject;
		// The character prefab needs both a SpriteRenderer and CommonCharacter; ReadAudition later
		// reads revealed images from CommonCharacterPNG components under GM.
		e.SCRIPT_CHAR = Player.NewPrefab("character");
		e.SCRIPT_CHAR.AddComponent<SpriteRenderer>();
		e.SCRIPT_CHAR.AddComponent<CommonCharacter>();
	}

	/// <summary>
	/// A choice button at (x, y, -1) carrying a menu function, an optional value, a non-draggable
	/// SmoothMove and a SelectText label. Returning the transform lets the core slide it and lets
	/// tests read its label.
	/// </summary>
	static Transform Select<T>(GameObject parent, string name, string func, string value, float x, float y = 0) where T : CommonButton
	{
		T b = Button<T>(parent, name, new Vector3(x, y, -1), func);
		b.menuFuncValue = value;
		// isNotDragUse keeps the slide-in from being taken as a drag.
		b.gameObject.AddComponent<SmoothMove>().isNotDragUse = true;
		Host.Add<TextMesh>(b.gameObject, "SelectText");
		return b.transform;
	}

	void BuildScoutEvent()
	{
		GameObject go = new GameObject("ScriptEngine");
		go.SetActive(false);
		engine = go.AddComponent<Scout_event_Core>();
		EnginePanel(engine, go);
		// the inspector value of the once/multi buttons: the script that searches
		engine.transformSelect1 = Select<Scout_Button>(go, "Select1_cancelButton", "scout_stop", null, -1000);
		// Once and multi share the value scoutSearch.xml; only the menu function tells them apart.
		engine.transformSelect2 = Select<Scout_Button>(go, "Select2_onceButton", "scout_once", "scoutSearch.xml", 1000);
		// At y -100, the multi button is kept apart from the once button at the same x.
		engine.transformSelect3 = Select<Scout_Button>(go, "Select3_button", "scout_multi", "scoutSearch.xml", 1000, -100);
		engine.transformBackGround2 = R(go, "BackGround2").transform;
		engine.searchingImage = R(go, "Searching").transform;
		R(engine.searchingImage.gameObject, "SearchingStar");
		engine.searchingAnimation = engine.searchingImage.gameObject.AddComponent<Animation>();
		engine.costTypes = new SpriteRenderer[] { R(go, "CostOnce"), R(go, "CostMulti") };
		engine.onceNumber = Number(go, "OnceNumber");
		engine.tentimesNumber = Number(go, "TenTimesNumber");
		// Fill runs after the explicit number controls and only touches renderer and text mesh
		// fields, so those controls are not overwritten.
		Fill(engine, typeof(Scout_event_Core));
		engine.pointChargePopup = PointChargePopupPrefab();
		// Auto and skip sit at y 500, away from the choice buttons.
		engine.autoButton = Button<Scout_Button>(go, "AutoButton", new Vector3(100, 500, -1), "scout_auto").gameObject;
		engine.skipButton = Button<Scout_Button>(go, "SkipButton", new Vector3(-100, 500, -1), "scout_skip").gameObject;
		go.SetActive(true);
	}

	void BuildAudition()
	{
		GameObject go = new GameObject("ScriptEngine");
		go.SetActive(false);
		// Shares EnginePanel with the scout event, so the text window and masks behave alike in
		// both scenes.
		audition = go.AddComponent<audition_core>();
		EnginePanel(audition, go);
		// The stop and continue buttons start at x ±1000; the single-audition test knows the offer
		// is up once stop has slid to about -370.
		audition.transformSelect1 = Select<audition_button>(go, "Select1_button", "audition_stop", null, -1000);
		audition.transformSelect2 = Select<audition_button>(go, "Select2_button", "audition_continue", null, 1000);
		// The cost and ticket numbers are children of the continue button, three digits each, plus
		// a renderer for the cost type.
		foreach (string n in new[] { "CostNumber", "TicketNumber" }) {
			ScriptEngine_Number number = Host.Add<ScriptEngine_Number>(audition.transformSelect2.gameObject, n);
			number.numberObject = new SpriteRenderer[] { R(number.gameObject, "d0"), R(number.gameObject, "d1"), R(number.gameObject, "d2") };
			number.numberSprite = Sprites(10);
			number.costTypeObject = R(number.gameObject, "type");
		}
		audition.costTypeSprite = R(go, "CostType");
		audition.costTypeSprites = Sprites(6);
		// The skip button is not kept in a field; the single-audition test finds it by name and
		// expects it gone while the offer is up.
		Button<audition_button>(go, "SkipButton", new Vector3(0, 500, -1), "audition_skip");
		// The mental display has three digits and is reached by audition_core only through
		// MentalObject.
		ScriptEngine_Mental_Core mental = Host.Add<ScriptEngine_Mental_Core>(go, "Mental");
		mental.numberObject = new SpriteRenderer[] { R(mental.gameObject, "m0"), R(mental.gameObject, "m1"), R(mental.gameObject, "m2") };
		mental.numberSprite = Sprites(10);
		audition.MentalObject = mental.gameObject;
		Fill(audition, typeof(audition_core));
		audition.stageObject = Host.Add<Transform>(go, "Stage").gameObject;
		audition.lampObject = Host.Add<Transform>(go, "Lamps").gameObject;
		go.SetActive(true);
	}

	/// <summary>
	/// The menu function doubles as the object name, so each result button can be told apart in the
	/// hierarchy.
	/// </summary>
	static Scout_Button ResultButton(GameObject parent, string func, float x, float y)
	{
		return Button<Scout_Button>(parent, func, new Vector3(x, y, -1), func);
	}

	/// <summary>
	/// As with the other builders, wired inactive and switched on last so Scout_result_core's Awake
	/// sees its fields.
	/// </summary>
	void BuildResult()
	{
		GameObject go = new GameObject("Scout");
		go.SetActive(false);
		result = go.AddComponent<Scout_result_core>();
		result.listSpot = Host.Add<BoxCollider>(go, "ListSpot").transform;
		result.listSpot.gameObject.AddComponent<SmoothMove>();
		// The list anchor sits at (-500, 300); ResultCards collects cards from under it.
		result.listSpot.position = new Vector3(-500, 300, 0);
		CommonCardSmall small = PrefabButton<CommonCardSmall>("resultCard", new Vector3(120, 160, 1));
		GameObject card = small.gameObject;
		// typeof(CommonCard) is passed so Fill reaches the fields CommonCardSmall inherits,
		// because DeclaredOnly would skip them on the derived type.
		Fill(small, typeof(CommonCard));
		small.LevelObject = new SpriteRenderer[] { R(card, "Lv0"), R(card, "Lv1"), R(card, "Lv2") };
		// The tier row is empty, while level gets three digits with ten number sprites.
		small.TierObject = new SpriteRenderer[0];
		small.numberSprite = Sprites(10);
		small.tierSprite = Sprites(2);
		Scout_characterCard check = card.AddComponent<Scout_characterCard>();
		Fill(check, typeof(Scout_characterCard));
		// Named sprites let the check state be told apart by name.
		check.checkONSprite = new Sprite { name = "on" };
		check.checkOFFSprite = new Sprite { name = "off" };
		result.characterCardPrefab = card;
		result.buttonControl = Host.Add<Scout_result_buttonControl>(go, "Buttons");
		GameObject b = result.buttonControl.gameObject;
		// Eject exec and cancel sit lower, at y -600, below the first row of result buttons.
		result.buttonControl.produceButton = ResultButton(b, "result_produce", -300, -500).gameObject;
		result.buttonControl.backButton = ResultButton(b, "back", 0, -500).gameObject;
		result.buttonControl.ejectButton = ResultButton(b, "result_eject_select", 300, -500).gameObject;
		result.buttonControl.ejectExecButton = ResultButton(b, "result_eject_exec", 300, -600).gameObject;
		result.buttonControl.cancelButton = ResultButton(b, "result_eject_cancel", -300, -600).gameObject;
		// The way back to the main screen that the tutorial's result step frees.
		Button<main_button>(go, "to_main_Button", new Vector3(450, 250, -1), "loadScene").menuFuncValue = "Main";
		// Fill comes after the button control, so only the remaining renderer and text mesh fields
		// get blank children.
		Fill(result, typeof(Scout_result_core));
		result.titleSprites = Sprites(2);
		go.SetActive(true);
	}

	// ---- the way in ----
	JsonObject User1() { return Server.S["users"].AsArray().Select(x => x.AsObject()).First(x => IntOf(x["id"]) == 1); }

	/// <summary>
	/// Each helper locks Server.S, the same object the test methods lock when they seed it, before
	/// reading.
	/// </summary>
	int ServerUser(string key) { lock (Server.S) return IntOf(User1()[key]); }

	/// <summary>
	/// Only rows whose user_id is 1 count, matching the seeded user the tests log in as.
	/// </summary>
	List<JsonObject> ServerCards() { lock (Server.S) return Server.S["user_cards"].AsArray().Select(x => x.AsObject()).Where(x => IntOf(x["user_id"]) == 1).ToList(); }

	/// <summary>
	/// Posts are matched on the exact path, so "card" and "card/delete" are counted apart.
	/// </summary>
	List<Dictionary<string, string>> Posted(string path) { lock (Server.Posts) return Server.Posts.Where(p => p.Key == path).Select(p => p.Value).ToList(); }

	// User 1 logs in and opens the scout list as the main screen's scout button does.
	void OpenScoutList(int scoutingPoints = -1)
	{
		// A negative value, the default, keeps the seeded scouting points; otherwise they are
		// written before login, so the client loads the new value.
		if (scoutingPoints >= 0) lock (Server.S) User1()["scouting_point"] = scoutingPoints;
		LogInAsSeededUser();
		// Waiting for scout3 ensures the whole list is built before a test looks up a scout row by
		// name.
		OpenScene("scene_Scout", () => scout != null && GameObject.Find("scout3") != null);
	}

	// The choice of the scout scene (stop / once / n times) is up, its buttons slid in.
	bool Choice() { return engine != null && engine.isSelect && engine.transformSelect2.GetComponent<BoxCollider>().enabled; }

	void WaitChoice()
	{
		// Run(() => false, 40) cannot end early, so it just lets 40 steps pass while the buttons
		// finish sliding in.
		Assert.True(Run(Choice));
		Run(() => false, 40);
	}

	// Reads on as a player does, tapping the script screen, until the choice is up again.
	void ReadUntilChoice()
	{
		// At most 30 rounds, each waiting up to 60 steps for the choice before tapping the panel,
		// so a script that never returns to the choice fails in WaitChoice.
		for (int i = 0; i < 30 && !Choice(); i++)
			if (!Run(Choice, 60)) Host.Tap(engine.gameObject);
		WaitChoice();
	}

	// Stop: to the result screen with the cards drawn.
	void StopToResult()
	{
		// Select1 is stop; the extra 30 steps let the result cards lay out before they are read.
		Host.Tap(engine.transformSelect1.gameObject);
		Assert.True(Run(AtResult));
		Run(() => false, 30);
	}

	/// <summary>
	/// The order is the listSpot's child order; AssertDrawnCardsKeptAndShown counts on drawn cards
	/// coming first.
	/// </summary>
	List<CommonCardSmall> ResultCards() { return result.listSpot.GetComponentsInChildren<CommonCardSmall>().ToList(); }

	void AssertDrawnCardsKeptAndShown()
	{
		// card_id above 1 marks a drawn character. Entries with card_id 1 are counted separately
		// below, and card_id 0, the empty result, falls in neither group.
		List<Constains.cardStruct> drawn = GM.GM.Gamedata.newCards.FindAll(c => c.card_id > 1);
		foreach (Constains.cardStruct c in drawn) {
			Assert.Contains(GM.GM.CardList, x => x.id == c.id && x.card_id == c.card_id);
			Assert.Contains(ServerCards(), x => IntOf(x["id"]) == c.id);
		}
		// The client's card list must match the server's row count for user 1 exactly.
		Assert.Equal(ServerCards().Count, GM.GM.CardList.Count);
		// The first drawn.Count cards must show "<card_id>_card_small" in draw order. The rest
		// must match the card_id 1 entries one for one.
		Assert.Equal(drawn.Select(c => c.card_id + "_card_small"), ResultCards().Take(drawn.Count).Select(x => x.CardImageObject.sprite.name));
		Assert.Equal(GM.GM.Gamedata.newCards.Count(c => c.card_id == 1), ResultCards().Count - drawn.Count);
	}

	// ---- tests ----
	[Fact]
	public void SingleDrawsTakeTheFreeDrawThenTheCostAndEndOnTheResultScreen()
	{
		// Seeded points are used; the amounts below trace them: the free draw leaves 40, and one
		// paid draw of 10 leaves 30.
		OpenScoutList();
		int cardsBefore = ServerCards().Count;
		Host.Tap(GameObject.Find("scout1"));
		Assert.True(Run(() => Application.loadedLevelName == "scene_Scout_event"));
		WaitChoice();
		// scoutStart.xml's choice, priced by the scout: the free draw shows 0, four paid draws fit in 40 points
		Assert.Equal(0, Shown(engine.onceNumber));
		// The multi label is asserted for the four paid draws that 40 points afford at 10 each.
		Assert.Equal("4회 스카우트", engine.transformSelect3.Find("SelectText").GetComponent<TextMesh>().text);
		Host.Tap(engine.transformSelect2.gameObject);
		ReadUntilChoice();
		// After the free draw, points are still 40 and the once price now shows 10.
		Assert.Equal(40, GM.GM.User.sc);
		Assert.Equal(10, Shown(engine.onceNumber));
		Host.Tap(engine.transformSelect2.gameObject);
		ReadUntilChoice();

		List<Dictionary<string, string>> draws = Posted("card");
		Assert.Equal(2, draws.Count);
		// Both draws, free and paid, are posted as scout 1, number 1, with no item_id.
		Assert.All(draws, d => { Assert.Equal("1", d["scout_id"]); Assert.Equal("1", d["number"]); Assert.False(d.ContainsKey("item_id")); });
		Assert.Equal(2, GM.GM.Gamedata.newCards.Count);
		StopToResult();
		Assert.Equal(30, ServerUser("scouting_point"));
		Assert.Equal(30, GM.GM.User.sc);
		// Only card_id > 1 draws add rows to the server.
		Assert.Equal(cardsBefore + GM.GM.Gamedata.newCards.Count(c => c.card_id > 1), ServerCards().Count);
		AssertDrawnCardsKeptAndShown();
	}

	[Fact]
	public void TheMultiDrawTakesAsManyDrawsAsThePointsPayCappedAtTen()
	{
		// At 60 points and 5 per draw, twelve draws would be affordable, but the multi draw is
		// capped at ten, so it shows 50 and leaves 10.
		OpenScoutList(60);
		Host.Tap(GameObject.Find("scout2"));
		Assert.True(Run(() => Application.loadedLevelName == "scene_Scout_event"));
		WaitChoice();
		Assert.Equal(50, Shown(engine.tentimesNumber));
		Assert.Equal("10회 스카우트", engine.transformSelect3.Find("SelectText").GetComponent<TextMesh>().text);
		Host.Tap(engine.transformSelect3.gameObject);
		ReadUntilChoice();

		// One post covers the ten draws, with number "10".
		Dictionary<string, string> draw = Assert.Single(Posted("card"));
		Assert.Equal("2", draw["scout_id"]);
		Assert.Equal("10", draw["number"]);
		Assert.Equal(10, GM.GM.Gamedata.newCards.Count);
		StopToResult();
		Assert.Equal(10, ServerUser("scouting_point"));
		Assert.Equal(10, GM.GM.User.sc);
		AssertDrawnCardsKeptAndShown();
	}

	[Fact]
	public void TooFewScoutingPointsOpenTheChargePopupAndSendNoDraw()
	{
		// Three points are below the 5 a scout 2 draw costs.
		OpenScoutList(3);
		Host.Tap(GameObject.Find("scout2"));
		Assert.True(Run(() => Application.loadedLevelName == "scene_Scout_event"));
		WaitChoice();
		Host.Tap(engine.transformSelect2.gameObject);
		CommonPopupCore popup = WaitForPopup();
		// the user holds a Scout Drink (an SC item), so the charge popup, not the plain warning
		Assert.NotNull(popup.GetComponent<CommonPointChargePopup>());
		// Ten steps let the popup's text be set before it is compared.
		Run(() => false, 10);
		Assert.Equal(StringManager.getString("common_4"), popup.objectTextContents.GetComponent<TextMesh>().text);
		// closed, and the screen tapped on: back to scoutStart.xml's choice, nothing sent, nothing spent
		Host.Tap(popup.buttonAccept);
		ReadUntilChoice();
		// Nothing is posted or spent, and newCards stays empty.
		Assert.Empty(Posted("card"));
		Assert.Equal(3, ServerUser("scouting_point"));
		Assert.Empty(GM.GM.Gamedata.newCards);
	}

	[Fact]
	public void AnEmptyPoolFindsNobodyButTakesTheCost()
	{
		// Index 1 is scout 2, the one tapped below.
		lock (Server.S) Server.S["scouts"][1]["pool"] = new JsonArray();
		OpenScoutList();
		int cardsBefore = ServerCards().Count;
		Host.Tap(GameObject.Find("scout2"));
		WaitChoice();
		Host.Tap(engine.transformSelect2.gameObject);
		ReadUntilChoice();
		// the stand-in's "0_type" FAIL: an empty result, scoutNothing.xml, and the choice again
		Assert.Equal(0, Assert.Single(GM.GM.Gamedata.newCards).card_id);
		Assert.Equal(0, GM.GM.Gamedata.newCardsIndex);
		StopToResult();
		// The once cost of 5 is still taken from 40, leaving 35.
		Assert.Equal(35, GM.GM.User.sc);
		Assert.Equal(cardsBefore, ServerCards().Count);
		// No card is shown, and the count line reads "0".
		Assert.Empty(ResultCards());
		Assert.Equal(StringManager.getString("scoutResult_2", "0"), result.topResultCount.text);
	}

	// Taps scout 3 (the audition, paid in prisms) and confirms the game's question.
	void StartAudition()
	{
		Host.Tap(GameObject.Find("scout3"));
		CommonPopupCore popup = WaitForPopup();
		Run(() => false, 10);
		// The accept button's function shows the popup is the audition confirmation rather than
		// some other popup.
		Assert.Equal("scout_audition_checked", popup.buttonAccept.GetComponent<CommonPopupButton>().menuFunc);
		Host.Tap(popup.buttonAccept);
		// The audition scene being built proves the confirmation went through.
		Assert.True(Run(() => audition != null));
	}

	// Reads the audition on, tapping its screen whenever it waits, until done; what it shows at each wait for a tap:
	// the card index, the scene of g_<character>.xml, the speaker and the revealed character's image.
	List<string> ReadAudition(Func<bool> done)
	{
		var shown = new List<string>();
		TextMesh name = GameObject.Find("TextWindow_Name").GetComponent<TextMesh>();
		// Up to 40 rounds of at most 90 steps each; a round records only while the text window is
		// raised above -300, then taps.
		for (int i = 0; i < 40 && !Run(done, 90); i++) {
			if (audition.transformTextW.position.y > -300)
				shown.Add(GM.GM.Gamedata.newCardsIndex + ":" + GM.GM.Gamedata.now_script_id + ":" + name.text + ":"
					+ string.Join("|", GM.GetComponentsInChildren<CommonCharacterPNG>().Select(p => p.GetComponent<SpriteRenderer>().sprite.name)));
			Host.Tap(audition.gameObject);
		}
		Assert.True(done());
		return shown;
	}

	// auditionStart.xml -> g_<character>.xml at <character>_2 (a first scout) or _3 -> AuditionEnd.xml, for card i
	string Revealed(int i)
	{
		// The suffix depends on firstScout: _2 for a first scout and _3 otherwise. The image name
		// is "<card_id>_1_1".
		Constains.cardStruct c = GM.GM.Gamedata.newCards[i];
		return i + ":" + c.character_id + (c.firstScout ? "_2" : "_3") + ":" + new[] { "", "Hana", "Rin", "Yui" }[c.character_id] + ":" + c.card_id + "_1_1";
	}

	/// <summary>
	/// The loading screen must also be hidden, or the result scene may not have laid out yet.
	/// </summary>
	bool AtResult() { return result != null && Application.loadedLevelName == "scene_Scout_result" && !GM.loadingScreen.activeSelf; }

	[Fact]
	public void AnAuditionRevealsEachCardWithItsScriptAndEndsOnTheResultScreen()
	{
		OpenScoutList();
		StartAudition();
		// Confirming posts the audition draw at once: scout 3, number 3.
		Dictionary<string, string> draw = Assert.Single(Posted("card"));
		Assert.Equal("3", draw["scout_id"]);
		Assert.Equal("3", draw["number"]);
		Assert.Equal(70, ServerUser("amusement_coin"));
		List<string> shown = ReadAudition(AtResult);
		Assert.Equal(3, GM.GM.Gamedata.newCards.Count);
		// One wait per card, in card order, each showing that card's script, speaker and image.
		Assert.Equal(Enumerable.Range(0, 3).Select(Revealed), shown);
		Assert.Equal(3, GM.GM.Gamedata.newCardsIndex);
		Run(() => false, 30);
		AssertDrawnCardsKeptAndShown();
	}

	[Fact]
	public void ASingleAuditionOffersAnotherWhichReloadsTheStageThenStops()
	{
		// Index 2 is scout 3; a number of 1 makes it a single audition, which offers another.
		lock (Server.S) Server.S["scouts"][2]["number"] = 1;
		OpenScoutList();
		StartAudition();
		// Stop slides from -1000; within 1 of -370 counts as the offer being up.
		Func<bool> offered = () => audition != null && Mathf.Abs(audition.transformSelect1.position.x + 370) < 1;
		Assert.Equal(new[] { Revealed(0) }, ReadAudition(offered));
		Assert.Null(GameObject.Find("SkipButton"));
		// another: no ticket, so the game states the price first
		audition_core first = audition;
		Host.Tap(audition.transformSelect2.gameObject);
		WaitForPopup();
		Run(() => false, 10);
		Host.Tap(Popup().buttonAccept);
		// A new audition_core instance shows the scene was reloaded rather than reused.
		Assert.True(Run(() => audition != first && audition != null));
		// The second draw is a second post, and amusement_coin goes from 70 after one draw to 80
		// after two.
		Assert.Equal(2, Posted("card").Count);
		Assert.Equal(80, ServerUser("amusement_coin"));
		// the stage set at once (no intro), the second card revealed, then stop
		Assert.Equal(new[] { Revealed(1) }, ReadAudition(offered));
		Host.Tap(audition.transformSelect1.gameObject);
		Assert.True(Run(AtResult));
		Run(() => false, 30);
		Assert.Equal(2, GM.GM.Gamedata.newCards.Count);
		AssertDrawnCardsKeptAndShown();
	}

	[Fact]
	public void ReleasingADrawnCardOnTheResultScreenTakesItAwayForGold()
	{
		// A one-entry pool with weight 1 makes the draw certain: card 201.
		lock (Server.S) Server.S["scouts"][0]["pool"] = JsonNode.Parse("[{\"type\": \"CA\", \"id\": 201, \"weight\": 1}]");
		OpenScoutList();
		Host.Tap(GameObject.Find("scout1"));
		WaitChoice();
		Host.Tap(engine.transformSelect2.gameObject);
		ReadUntilChoice();
		StopToResult();
		// The id and gold are read before the release, so the +500 below is measured from this
		// point.
		int id = GM.GM.Gamedata.newCards[0].id, gold = ServerUser("gold");
		CommonCardSmall card = Assert.Single(ResultCards());

		Host.Tap(result.buttonControl.ejectButton);
		Run(() => false, 60);
		// After tapping eject, the check mark must be enabled before a card can be picked.
		Assert.True(card.GetComponent<Scout_characterCard>().checker.enabled);
		Host.Tap(card.gameObject);
		Run(() => result.ejectCardList.Count > 0, 30);
		// ejectCardList holds ids as strings.
		Assert.Equal(new[] { id.ToString() }, result.ejectCardList);
		Host.Tap(result.buttonControl.ejectExecButton);
		CommonPopupCore popup = WaitForPopup();
		Run(() => false, 10);
		// The confirmation names one card and 500 gold.
		Assert.Equal(StringManager.getString("scoutResult_8", "1", "500"), popup.objectTextContents.GetComponent<TextMesh>().text);
		Host.Tap(popup.buttonAccept);
		// An empty network queue means the client has also finished handling the reply.
		Assert.True(Run(() => Posted("card/delete").Count == 1 && GM.networkQueue.Count == 0));
		Run(() => false, 60);

		Assert.Equal(id.ToString(), Posted("card/delete")[0]["id"]);
		// The row is gone on the server, the 500 gold appears in both copies, and the card is gone
		// from newCards and the screen.
		Assert.DoesNotContain(ServerCards(), x => IntOf(x["id"]) == id);
		Assert.Equal(gold + 500, ServerUser("gold"));
		Assert.Equal(gold + 500, GM.GM.User.gold);
		Assert.Empty(GM.GM.Gamedata.newCards);
		Assert.Empty(ResultCards());
	}
}
