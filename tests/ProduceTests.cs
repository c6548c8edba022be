/*
 * Tests card management in scene_Produce and unit editing in scene_Unit against the fake server's
 * state in Server.S. Tests change that state under its lock before opening a scene. The
 * constructor hooks Player.LevelLoaded so each load of either scene builds its objects in code.
 * FillBlankParts gives number and bar parts to components created blank. Each test logs in through
 * Open, taps buttons and list rows, and steps through popups with WaitForPopup and ClosePopup. It
 * then checks the posted form values, the server's card rows and GM's own card and unit lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static Constains;

// Card management (scene_Produce: sorting, build-up by compose, release, costume change) and units (scene_Unit).
public class ProduceTests : TestHost
{
	produce_core produce;
	unit_core unit;

	/// <summary>
	/// xUnit uses this constructor. The internal one passes scenesOnly through to TestHost.
	/// </summary>
	public ProduceTests() : this(false) { }

	internal ProduceTests(bool scenesOnly) : base(scenesOnly)
	{
		Player.LevelLoaded += level => {
			if (level == "scene_Produce") BuildProduce();
			else if (level == "scene_Unit") BuildUnit();
		};
	}

	// ---- helpers ----
	// The number and bar parts of the scenes' blank components.
	protected override void FillBlankParts(Component c)
	{
		// Each string names a field for Fill to set. A :n suffix asks for an array of n, such as
		// sortIcons:3 for three sort slots.
		if (c is produce_numberControl) Fill(c, "numberObject:4", "numberSprite:10", "questionSprite", "arrowDownAnimation", "arrowUpAnimation", "arrowDown1", "arrowDown2", "arrowUP1", "arrowUp2");
		else if (c is CharacterListObject_number) Fill(c, "numberObject:6", "numberSprite:10", "mentalLowNumberSprite:10");
		else if (c is unit_number) Fill(c, "numberObject:6", "numberSprite:10");
		else if (c is produce_compose_icon) Fill(c, "numberObjectSet:4", "sdNumberSpriteSet:10");
		else if (c is characterList_barControl) {	// the bar's top at y 220, above its lowest travel
			Fill(c, "barObject", "listObject", "barTop", "barMiddle", "barBottom");
			((characterList_barControl)c).barObject.transform.localPosition = new Vector3(0, 220, 0);
		}
		else if (c is produce_tierControl) Fill((produce_tierControl)c, "tierPoint", "tierSprite", "tierBackSprite").tierPrefab = SpritePrefab("tier");
	}

	static GameObject SpritePrefab(string name)
	{
		GameObject p = Player.NewPrefab(name);
		p.AddComponent<SpriteRenderer>();
		return p;
	}

	// User 1 logged in, the scene opened and its requests answered.
	void Open(string scene)
	{
		// This waits for the scene's opening requests to drain, then spends 30 more steps with a
		// condition that never holds.
		LogInAsSeededUser();
		OpenScene(scene, () => GM.networkQueue.Count == 0);
		Run(() => false, 30);
	}

	JsonObject Card(long id)
	{
		// This gives null when no card row has that id, which is how the tests check a card was
		// deleted on the server.
		lock (Server.S) return Server.S["user_cards"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => (long)x["id"] == id);
	}

	Dictionary<string, string> Posted(string path)
	{
		// This reads the latest post to that path, so a test that posts twice sees the second
		// form.
		lock (Server.Posts) return Server.Posts.Last(p => p.Key == path).Value;
	}

	/// <summary>
	/// Both the escaped \n and real line breaks are dropped, so the string table's text and the
	/// shown text compare equal.
	/// </summary>
	static string Flat(string s) { return s.Replace("\\n", "").Replace("\n", ""); }

	// The text of the popup shown, once one is, on one line.
	string ShownPopupTextOnOneLine()
	{
		return Flat(WaitForPopup().objectTextContents.GetComponent<TextMesh>().text);
	}

	// Waits for a popup and taps its OK (or cancel) button.
	void ClosePopup(bool ok = true)
	{
		CommonPopupCore p = WaitForPopup();
		Host.Tap(ok ? p.buttonAccept : p.buttonCancel);
		// p becomes null once the popup object is destroyed, through Unity's overloaded ==.
		Assert.True(Run(() => p == null));
	}

	produce_button_control Buttons { get { return produce.buttonControl; } }

	/// <summary>
	/// A bottom button counts as shown only when it has risen to y -280 with its collider on. The
	/// exec buttons are built waiting at -364.
	/// </summary>
	bool Shown(GameObject button) { return button.transform.position.y == -280 && button.GetComponent<BoxCollider>().enabled; }

	GameObject Row(int id)
	{
		// Rows are named by card id. A row that was removed gives null.
		Transform t = produce.characterList.transform.FindChild(id.ToString());
		return t == null ? null : t.gameObject;
	}

	/// <summary>
	/// This is the rows' on-screen order from top to bottom, read back from their names as card
	/// ids.
	/// </summary>
	int[] RowsByY() { return produce.cardList.Select(c => Row(c.id)).OrderByDescending(r => r.transform.position.y).Select(r => int.Parse(r.name)).ToArray(); }

	// ---- scene builders ----
	// scene_Produce: the object "Produce" with produce_core and the objects its inspector fields name.
	void BuildProduce()
	{
		GameObject go = new GameObject("Produce");
		// The root stays inactive until every field is wired, then produce_core starts with all
		// parts in place.
		go.SetActive(false);
		produce = Fill(go.AddComponent<produce_core>(), "charListTransform", "costListTransform", "cardCountTransform", "sortListTransform", "SmokeGlass", "specialStar");
		produce.secCharObject = Host.Add<SpriteRenderer>(go, "Character").gameObject.AddComponent<CommonCharacter>();
		produce.information = Fill(Host.Add<produce_informaton>(go, "Information"), "levelNumber", "costNumber", "talentNumber", "passionNumber",
			"visualNumber", "tierControl", "currentCardCount", "totalCardCount", "multiSelectObject", "multiSelectCount", "cardCountGuage", "tierGauge",
			"levelGauge", "skillName", "skillDesc", "costumeIcon", "sortSprites:5", "sortIcons:3");

		GameObject list = new GameObject("CharacterList");
		list.transform.parent = go.transform;
		list.transform.position = new Vector3(-300, 200, 0);
		list.AddComponent<BoxCollider>();
		list.AddComponent<SmoothMove>();
		produce.characterList = list.AddComponent<produce_characterList>();
		produce.characterList.characterListObjectPrefab = ListRowPrefab();
		produce.characterList.barControl = (characterList_barControl)Blank(typeof(characterList_barControl), go, "Bar");
		produce.characterList.barControl.listObject = list.transform;

		produce_button_control bc = Host.Add<produce_button_control>(go, "Buttons");
		// The action buttons sit at y 400 and -280. Cancel and the exec buttons wait at -364 until
		// a mode raises them.
		bc.alignButton = Button<produce_button>(go, "Align", new Vector3(-300, 400, -101), "produce_show_sort_popup").gameObject;
		bc.conversationButton = Button<produce_button>(go, "Conversation", new Vector3(0, 400, -101), "produce_conversation").gameObject;
		bc.costumeButton = Button<produce_button>(go, "Costume", new Vector3(-100, -280, -101), "produce_costume_on").gameObject;
		bc.costumeImage = Host.Add<SpriteRenderer>(go, "CostumeImage").gameObject;
		bc.buildupButton = Button<produce_button>(go, "Buildup", new Vector3(100, -280, -101), "produce_buildup_on").gameObject;
		bc.outButton = Button<produce_button>(go, "Out", new Vector3(314, -280, -101), "produce_out_on").gameObject;
		bc.backButton = Button<produce_button>(go, "Back", new Vector3(472, -280, -101), "back").gameObject;
		bc.cancelButton = Button<produce_button>(go, "Cancel", new Vector3(472, -364, -101)).gameObject;
		bc.execCostumeButton = Button<produce_button>(go, "ExecCostume", new Vector3(314, -364, -101), "produce_costume_change").gameObject;
		bc.execOutButton = Button<produce_button>(go, "ExecOut", new Vector3(314, -364, -101), "produce_out_exec").gameObject;
		bc.execBuildupButton = Button<produce_button>(go, "produceButton5_execBuildup", new Vector3(314, -364, -101), "produce_buildup").gameObject;
		produce.buttonControl = bc;

		GameObject cl = new GameObject("produceCostumeList");
		cl.transform.parent = go.transform;
		cl.transform.position = new Vector3(600, 200, 0);
		produce_costume_core costumes = Fill(cl.AddComponent<produce_costume_core>(), "costumeListSpot", "costumeListBar");
		// Four number controls are built, each with a SpriteRenderer added to its object.
		costumes.costumeTexts = Enumerable.Range(0, 4).Select(i => {
			produce_numberControl n = (produce_numberControl)Blank(typeof(produce_numberControl), cl, "costumeText" + i);
			n.gameObject.AddComponent<SpriteRenderer>();
			return n.gameObject;
		}).ToArray();
		produce_costume_object slot = Fill(PrefabButton<produce_costume_object>("costume", new Vector3(100, 80, 1)), "Icon", "checker", "backBox", "l2d",
			"blankCostume", "basicCostume", "lv10Costume", "lv30Costume", "specialCostume");
		costumes.costumeObjectPrefab = slot.gameObject;
		produce.costumeList = costumes;

		produce.sortPopupPrefab = SortPopupPrefab();
		GameObject ms = Host.PopupPrefab<produce_multiSelectPopup_Core>("multiSelectPopup");
		Fill(ms.GetComponent<produce_multiSelectPopup_Core>(), "value1_gold", "value2_ac", "value2_tier", "value3_exp", "text1_value", "text2_value",
			"text3_value", "iconSpot", "titleSprites:2").CharacterIconPrefab = Fill(Player.NewPrefab("charIcon").AddComponent<CommonPopupCharIcon>(),
			"charIcon", "levelNum1", "levelNum2", "numberSprite:10").gameObject;
		produce.multiSelectPopupPrefab = ms;
		produce.composeSDCharPrefab = ComposeAnimationPrefab();
		go.SetActive(true);
	}

	GameObject ListRowPrefab()
	{
		// The same row prefab builds the card lists of both scenes.
		CharacterListObject_core row = Fill(PrefabButton<CharacterListObject_core>("row", new Vector3(80, 64, 1)), "iconObject", "inUnitObject", "checkObject", "isNewCard",
			"lowMental", "isSecretary", "expGauge", "tierGauge", "nameText", "costNumber", "levelNumber", "mentalNumber", "talentNumber", "passionNumber",
			"visualNumber", "tierSpot", "tierFullSprite", "tierBlankSprite", "uncheckedSprite", "checkedSprite", "rarityObject", "raritySprites:3");
		row.tierPrefab = SpritePrefab("tierPip");
		return row.gameObject;
	}

	// The common sort popup: three slots (SortFirst/Second/Third) that open the list of sort types, one per type.
	GameObject SortPopupPrefab()
	{
		GameObject p = Host.PopupPrefab<Common_SortPopup_Core>("sortPopup");
		Common_SortPopup_Core sort = Fill(p.GetComponent<Common_SortPopup_Core>(), "sortSprite:6");
		GameObject Slot(string name)
		{
			// Each slot opens the type list through select_sort_type and has a sortIcon child.
			CommonPopupSortButton b = Button<CommonPopupSortButton>(p, name, Vector3.zero, "select_sort_type");
			Host.Add<SpriteRenderer>(b.gameObject, "sortIcon");
			return b.gameObject;
		}
		sort.firstSort = Slot("SortFirst");
		sort.secondSort = Slot("SortSecond");
		sort.thirdSort = Slot("SortThird");
		// Six type entries are stacked 60 apart from y -100. Entry i has value i, so Sort picks a
		// type by indexing with the sortType's integer value.
		sort.sortSelection = Enumerable.Range(0, 6).Select(i => {
			CommonPopupSortButton b = Button<CommonPopupSortButton>(p, "SortType" + i, new Vector3(-200, -100 - 60 * i, -2), "sort_type_select");
			b.menuFuncValue = i.ToString();
			return b.gameObject;
		}).ToList();
		return p;
	}

	GameObject ComposeAnimationPrefab()
	{
		GameObject p = Player.NewPrefab("composeAnimation");
		produce_compose_animation anim = Fill(p.AddComponent<produce_compose_animation>(), "textSpriteRenderer", "textSpriteSet:4", "iconBoxSpriteSet:2",
			"tierStarSpriteSet:2", "expGaugeObject", "tierGaugeObject", "iconsObjectParent", "tierStarSetObject");
		anim.backStarObject = Fill(Host.Add<SpriteRenderer>(p, "backStar").gameObject.AddComponent<produce_compose_backStar>(),
			"backStarSuccessSprite", "backStarFailSprite").transform;
		anim.sdChar = Fill(Host.Add<commonSDChar>(p, "sdChar"), "bodyObj", "effectFrontObj", "effectFront2Obj", "effectBackObj", "sd_char:20", "sd_effects:8");
		// The SD character needs an Animator of its own, so one is added to its object here.
		anim.sdChar.animator = anim.sdChar.gameObject.AddComponent<Animator>();
		anim.charIconObjectPrefab = SpritePrefab("composeIcon");
		Host.Add<SpriteRenderer>(anim.charIconObjectPrefab, "box");
		anim.charExpObjectPrefab = (Player.NewPrefab("expIcon")).AddComponent<produce_compose_icon>().gameObject;
		Fill(anim.charExpObjectPrefab.GetComponent<produce_compose_icon>(), "numberObjectSet:4", "sdNumberSpriteSet:10");
		anim.charTierObjectPrefab = (Player.NewPrefab("tierIcon")).AddComponent<produce_compose_icon>().gameObject;
		Fill(anim.charTierObjectPrefab.GetComponent<produce_compose_icon>(), "numberObjectSet:4", "sdNumberSpriteSet:10");
		anim.tierStarObjectPrefab = SpritePrefab("tierStar");
		return p;
	}

	// scene_Unit: the object "Unit_core" with unit_core, three unit panels of three member slots, the card list, save/cancel.
	void BuildUnit()
	{
		GameObject go = new GameObject("Unit_core");
		go.SetActive(false);
		unit = go.AddComponent<unit_core>();
		// The unit scene's own popup (the unit's name), its OK named as the tutorial finds it.
		unit.commonPopupPrefab = Host.PopupPrefab();
		// This is the prefab's OK button, renamed.
		unit.commonPopupPrefab.GetComponent<CommonPopupCore>().buttonAccept.name = "popupOk";
		unit.unitObjects = new unit_object_core[3];
		// Built from the third panel up: the tutorial's member step finds "member1" by name, the new unit's in the third.
		for (int i = 2; i >= 0; i--) {
			// Panel i sits at y 300 - 250 * i: unit 1 at 300, unit 2 at 50 and unit 3 at -200.
			unit_object_core u = Fill(Button<unit_object_core>(go, "Unit" + (i + 1), new Vector3(0, 300 - 250 * i, 0)), "costNumber", "mentalNumber", "talentNumber",
				"passionNumber", "vocalNumber", "mentalTotal", "unitStatus", "unitName", "memberSkillSet:3", "statusSprites:4", "mentalSprites:3",
				"emptyUnitSprite", "inUnitSprite");
			u.memberSet = new unit_object_member[3];
			for (int k = 0; k < 3; k++) {
				GameObject box = Host.Add<SpriteRenderer>(u.gameObject, "member" + (k + 1)).gameObject;
				// Member boxes sit at local x -100, 0 and 100, one step in front of the panel.
				box.transform.localPosition = new Vector3(-100 + 100 * k, -100, -1);
				box.AddComponent<BoxCollider>();	// the tutorial's member step frees the box by its collider
				Host.Add<SpriteRenderer>(box, "lowMental");
				u.memberSet[k] = Fill(Button<unit_object_member>(box, "icon", Vector3.zero), "selectBox", "unselectBox");
				// Each member slot keeps a link back to its panel.
				u.memberSet[k].unitObject = u;
			}
			unit.unitObjects[i] = u;
		}
		GameObject list = new GameObject("CharacterList");
		list.transform.parent = go.transform;
		list.transform.position = new Vector3(-600, 200, 0);
		list.AddComponent<BoxCollider>();
		list.AddComponent<SmoothMove>();
		unit.characterList = list.AddComponent<unit_characterList>();
		unit.characterList.characterListObjectPrefab = ListRowPrefab();
		unit.characterList.barControl = (characterList_barControl)Blank(typeof(characterList_barControl), go, "Bar");
		unit.characterList.barControl.listObject = list.transform;
		unit.buttonControl = Host.Add<unit_button_control>(go, "Buttons");
		unit.buttonControl.saveButton = Button<unit_button>(go, "unitButton_save", new Vector3(300, -364, -101), "unit_save").gameObject;
		unit.buttonControl.cancelButton = Button<unit_button>(go, "unitButton_cancel", new Vector3(450, -364, -101), "unit_cancel").gameObject;
		// The back button is kept in no field. Only its function matters.
		Button<unit_button>(go, "Back", new Vector3(472, -200, -101), "back");
		unit.unitDeleteArea = Host.Add<BoxCollider>(go, "DeleteArea").gameObject.AddComponent<unit_deletearea>();
		// The delete area sits at x 2000, and the same object serves as both the unit and the
		// member delete area.
		unit.unitDeleteArea.transform.position = new Vector3(2000, -378, 0);
		unit.unitDeleteArea.UC = unit;
		unit.unitMemberDeleteArea = unit.unitDeleteArea;
		go.SetActive(true);
	}

	// ---- tests ----
	// Taps the sort button, each slot and the type for it in the sort popup, then OK.
	void Sort(params sortType[] keys)
	{
		Host.Tap(Buttons.alignButton);
		Assert.True(Run(() => Popup() is Common_SortPopup_Core));
		Common_SortPopup_Core popup = (Common_SortPopup_Core)Popup();
		GameObject[] slots = { popup.firstSort, popup.secondSort, popup.thirdSort };
		for (int i = 0; i < 3; i++) {
			Host.Tap(slots[i]);
			Host.Tap(popup.sortSelection[(int)keys[i]]);
		}
		Host.Tap(popup.buttonAccept);
		Assert.True(Run(() => popup == null));
		// Once the popup has closed, 30 steps let the list be laid out again.
		Run(() => false, 30);
	}

	[Fact]
	public void SortPopupOrdersTheCardsByTierLevelIdAndPutsUnitMembersFirst()
	{
		lock (Server.S) Card(7)["tier"] = 2;
		Open("scene_Produce");
		// Before any sort the rows run in id order.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, RowsByY());

		Sort(sortType.tier, sortType.level, sortType.id);
		// 7 is the one tier 2 card; then level 10, 5, 4, 3, 2 and the two level 1 cards by id.
		Assert.Equal(new[] { 7, 4, 1, 2, 3, 6, 5 }, produce.cardList.Select(c => c.id));
		Assert.Equal(new[] { 7, 4, 1, 2, 3, 6, 5 }, RowsByY());
		// The three sort keys are saved by name on the seventh to ninth lines of option.data.
		Assert.Equal(new[] { "tier", "level", "id" }, File.ReadAllLines(CommonFunc.pathForDocumentsFile("option.data")).Skip(6).Take(3));

		// Units 1 = [1, 2, 3] and 2 = [4, 6]: their members first, each part by id.
		Sort(sortType.unit, sortType.id, sortType.none);
		// Unit members come first, then the rest by id: 1, 2, 3, then 4 and 6, then 5 and 7.
		Assert.Equal(new[] { 1, 2, 3, 4, 6, 5, 7 }, RowsByY());
	}

	[Fact]
	public void ComposeTakesTheTappedMaterialsPlaysTheAnimationToItsEndAndTheFailedTierIsBought()
	{
		// Card 1 at tier 3 with 3 of its 4 tier points: the same-character material (5) tries tier 4, which the
		// server fails every time, so the paid retry is offered.
		lock (Server.S) {
			Card(1)["tier"] = 3;
			Card(1)["tier_point"] = 3;
			Server.S["discounts"].AsArray().Add(new JsonObject { ["variable"] = "BreakLimitFailProb", ["value"] = "100" });
		}
		Open("scene_Produce");
		// Card 1 is the current card when the scene opens, so it is the compose target.
		Assert.Equal(1, produce.currentCardData.id);
		// The balances are taken now so the costs can be checked at the end.
		long gold = GM.GM.User.gold, prisms = GM.GM.User.amusement_coin;

		Host.Tap(Buttons.buildupButton);
		Assert.Equal(Flat(StringManager.getString("produce_3")), ShownPopupTextOnOneLine());
		ClosePopup();
		Assert.True(Run(() => Shown(Buttons.execBuildupButton)));
		Host.Tap(Row(5));
		Host.Tap(Row(7));
		// The checked materials keep the order they were tapped in.
		Assert.Equal(new[] { 5, 7 }, produce.characterCheckID.Select(c => c.id));

		Host.Tap(Buttons.execBuildupButton);
		produce_multiSelectPopup_Core select = null;
		// The compose confirmation is told apart from other multi-select popups by its accept
		// button's function, produce_compose.
		Assert.True(Run(() => (select = Popup() as produce_multiSelectPopup_Core) != null && select.buttonAccept.GetComponent<CommonPopupButton>().menuFunc == "produce_compose"));
		Assert.Equal("- 990", select.text1_value.text);		// 2 tier 1 cards at 500 gold less the 1 % sale
		// There is one icon per material in the confirmation.
		Assert.Equal(2, select.iconSpot.childCount);
		Host.Tap(select.buttonAccept);
		Assert.True(Run(() => select == null && Popup() != null));
		Assert.Equal(Flat(StringManager.getString("produce_12")), ShownPopupTextOnOneLine());
		ClosePopup();

		produce_compose_animation anim = null;
		bool failShown = false;
		// Each step this finds the animation once it exists, and notes whether it shows text
		// sprite 3. It stops when the next popup appears.
		Assert.True(Run(() => {
			if (anim == null) anim = UnityEngine.Object.FindObjectOfType<produce_compose_animation>();
			else if (anim.textSpriteRenderer.enabled && anim.textSpriteRenderer.sprite == anim.textSpriteSet[3]) failShown = true;
			return Popup() != null;
		}));
		Assert.True(failShown);
		Assert.True(anim == null);			// it destroyed itself at its end
		// The result popup's text joins five strings, with produce_18 taking "1".
		Assert.Equal(Flat(StringManager.getString("produce_14") + StringManager.getString("produce_15") + StringManager.getString("produce_18", "1")
			+ StringManager.getString("produce_20") + StringManager.getString("produce_21")), ShownPopupTextOnOneLine());
		ClosePopup();
		// the list is read again, then the retry of the failed tier 4 for 40 prisms is offered and taken
		Assert.Equal(Flat(StringManager.getString("produce_13", "4", "40")), ShownPopupTextOnOneLine());
		ClosePopup();
		anim = null;
		// The paid retry plays a second compose animation. This waits until it exists.
		Assert.True(Run(() => (anim = anim ?? UnityEngine.Object.FindObjectOfType<produce_compose_animation>()) != null));
		Assert.True(Run(() => anim == null && Popup() != null));
		Assert.Equal(Flat(StringManager.getString("produce_10")), ShownPopupTextOnOneLine());
		ClosePopup();
		// The outButton collider coming back on and an empty network queue mark the end of the
		// whole flow.
		Assert.True(Run(() => Buttons.outButton.GetComponent<BoxCollider>().enabled && GM.networkQueue.Count == 0));
		Assert.Equal("1", Posted("card/compose/fail")["user_id"]);

		Assert.Equal("1", Posted("card/compose")["user_card_id_A"]);
		// The materials are joined with commas in tap order.
		Assert.Equal("5,7", Posted("card/compose")["user_card_id_B"]);
		Assert.Null(Card(5));
		Assert.Null(Card(7));
		// The materials are gone from GM's card list, not only from the server.
		Assert.DoesNotContain(GM.GM.CardList, c => c.id == 5 || c.id == 7);
		Assert.Null(Row(5));
		cardStruct card = GM.GM.CardList.Find(c => c.id == 1);
		Assert.Equal((5, 120, 4), (card.level, card.exp, card.tier));		// 20 + 2 x 50 exp, below the 500 of level 5
		// The server's row for card 1 matches GM's copy.
		Assert.Equal((5, 120, 4), ((int)Card(1)["level"], (int)Card(1)["exp"], (int)Card(1)["tier"]));
		Assert.Equal(gold - 990, GM.GM.User.gold);
		// The failed compose cost 990 gold and the retry cost 40 prisms.
		Assert.Equal(prisms - 40, GM.GM.User.amusement_coin);
	}

	[Fact]
	public void BuildUpOfACardAtItsLevelCapIsRefused()
	{
		// Level 50 is the card's own level cap.
		lock (Server.S) Card(4)["level"] = 50;
		Open("scene_Produce");
		Host.Tap(Row(4));
		// The tap sets both the scene's current card and the saved selection.
		Assert.True(Run(() => produce.currentCardData.id == 4 && GM.GM.Gamedata.now_select_card == 4));
		// This request count is compared after the refusal to prove nothing was sent.
		int requests = Server.Requests.Count;

		Host.Tap(Buttons.buildupButton);
		Assert.Equal(Flat(StringManager.getString("produce_24")), ShownPopupTextOnOneLine());
		// The refusal has no cancel button, only OK.
		Assert.False(Popup().buttonCancel.activeSelf);
		ClosePopup();
		// 120 steps give any request time to be sent before the count is compared.
		Run(() => false, 120);
		Assert.Equal(requests, Server.Requests.Count);
		// The exec button never rose from its waiting place.
		Assert.Equal(-364, Buttons.execBuildupButton.transform.position.y);
		// No row was checked, so build-up mode was never entered.
		Assert.False(Row(5).GetComponent<CharacterListObject_core>().checkObject.enabled);
		Assert.Empty(produce.characterCheckID);
	}

	[Fact]
	public void BuildUpAtTheTierLevelCapAsksFirstThenOpensTheChoice()
	{
		Open("scene_Produce");
		Host.Tap(Row(4));		// level 10 = the cap of tier 1, below the card's cap of 50
		Assert.True(Run(() => produce.currentCardData.id == 4));
		Host.Tap(Buttons.buildupButton);
		// Asked first with produce_23, then the usual produce_3 prompt follows.
		Assert.Equal(Flat(StringManager.getString("produce_23")), ShownPopupTextOnOneLine());
		ClosePopup();
		Assert.Equal(Flat(StringManager.getString("produce_3")), ShownPopupTextOnOneLine());
		ClosePopup();
		Assert.True(Run(() => Shown(Buttons.execBuildupButton)));
		// Build-up mode is on and row 5 is already checked.
		Assert.True(Row(5).GetComponent<CharacterListObject_core>().checkObject.enabled);
	}

	[Fact]
	public void ReleaseTakesTheTappedCardsAndPaysForThem()
	{
		Open("scene_Produce");
		long gold = GM.GM.User.gold;
		Host.Tap(Buttons.outButton);
		Assert.Equal(Flat(StringManager.getString("produce_0")), ShownPopupTextOnOneLine());
		ClosePopup();
		// Release mode is on once its exec button has risen.
		Assert.True(Run(() => Shown(Buttons.execOutButton)));
		// a card in a unit can't be checked
		Assert.False(Row(2).GetComponent<CharacterListObject_core>().checkObject.enabled);
		Host.Tap(Row(5));
		Host.Tap(Row(7));

		Host.Tap(Buttons.execOutButton);
		produce_multiSelectPopup_Core select = null;
		// This waits until the popup has one icon for each released card.
		Assert.True(Run(() => (select = Popup() as produce_multiSelectPopup_Core) != null && select.iconSpot.childCount == 2));
		// Releasing the two cards pays 1,000 gold in all, shown with a thousands separator.
		Assert.Equal("+ 1,000", select.text1_value.text);
		Host.Tap(select.buttonAccept);
		Assert.True(Run(() => select == null && Popup() != null));
		Assert.Equal(Flat(StringManager.getString("produce_11")), ShownPopupTextOnOneLine());
		ClosePopup();
		// The count of released cards, "2", is filled into produce_9.
		Assert.Equal(Flat(StringManager.getString("produce_9", "2")), ShownPopupTextOnOneLine());
		ClosePopup();
		// Row 5 gone and row 1 still present mean the list was rebuilt.
		Assert.True(Run(() => Row(5) == null && Row(1) != null && Buttons.outButton.GetComponent<BoxCollider>().enabled));

		Assert.Equal("5,7", Posted("card/delete")["id"]);
		Assert.Null(Card(5));
		Assert.Null(Card(7));
		// GM's list keeps the remaining cards in id order.
		Assert.Equal(new[] { 1, 2, 3, 4, 6 }, GM.GM.CardList.Select(c => c.id));
		Assert.Equal(gold + 1000, GM.GM.User.gold);
	}

	[Fact]
	public void CostumeChangeDressesTheCardInAnOpenCostume()
	{
		Open("scene_Produce");
		Host.Tap(Row(4));		// 102 at level 10: costumes 101 and 102 are open, 103 (level 20) is not
		Assert.True(Run(() => produce.currentCardData.id == 4));
		Host.Tap(Buttons.costumeButton);
		// Costume slots are named 01 to 03. Waiting for the back button and the loading screen
		// makes sure the list has finished opening.
		Assert.True(Run(() => GameObject.Find("03") != null && Buttons.backButton.GetComponent<BoxCollider>().enabled && !GM.loadingScreen.activeSelf));
		// The card's current costume, 02, is the checked one.
		Assert.True(GameObject.Find("02").GetComponent<produce_costume_object>().checker.enabled);
		// The locked costume 03 is shown at half alpha.
		Assert.Equal(0.5f, GameObject.Find("03").GetComponent<produce_costume_object>().Icon.color.a);

		Host.Tap(GameObject.Find("01"));
		Assert.True(Run(() => Shown(Buttons.execCostumeButton)));
		Host.Tap(Buttons.execCostumeButton);
		// The current card id is the card's template id, now 101.
		Assert.True(Run(() => produce.currentCardID == 101 && Buttons.outButton.GetComponent<BoxCollider>().enabled));

		Assert.Equal("4", Posted("card/envolve")["from_user_card_id"]);
		Assert.Equal("101", Posted("card/envolve")["to_card_id"]);
		Assert.Equal(101, (int)Card(4)["card_id"]);
		Assert.Equal(101, GM.GM.CardList.Find(c => c.id == 4).card_id);
		// The new card_id appears in the server row, GM's list and the scene's own list.
		Assert.Equal(101, produce.cardList.Find(c => c.id == 4).card_id);
	}

	// Press on one object, move to another, release there.
	static void Drag(GameObject from, GameObject to)
	{
		// Both ends are turned into screen points. The press is followed by five moves 20 % apart,
		// then the release, with one step after each.
		Vector3 a = Camera.main.WorldToScreenPoint(from.transform.position), b = Camera.main.WorldToScreenPoint(to.transform.position);
		Input.SetMouse(a, true);
		Player.Step();
		for (int i = 1; i <= 5; i++) {
			Input.SetMouse(Vector3.Lerp(a, b, i / 5f), true);
			Player.Step();
		}
		Input.SetMouse(b, false);
		Player.Step();
	}

	/// <summary>
	/// This gives "" when the member's renderer is off or has no sprite, so an empty slot reads as
	/// "".
	/// </summary>
	static string Icon(unit_object_member m) { Sprite s = m.GetComponent<SpriteRenderer>().sprite; return m.GetComponent<SpriteRenderer>().enabled && s != null ? s.name : ""; }

	[Fact]
	public void UnitSavedAfterAMemberIsDraggedIntoASlotIsReadBackByTheNextMainFrame()
	{
		Open("scene_Unit");
		unit_object_member[] team2 = unit.unitObjects[1].memberSet;		// unit 2 = [4 (102), 6 (202), empty]
		Assert.Equal(new[] { "102_icon", "202_icon" }, team2.Take(2).Select(Icon));
		// The save button waits at -364 until the unit changes.
		Assert.Equal(-364, unit.buttonControl.saveButton.transform.position.y);

		// Tapping the empty third slot and then row 7 puts card 7 into it.
		Host.Tap(team2[2].gameObject);
		Host.Tap(unit.characterList.transform.FindChild("7").gameObject);
		Assert.True(Run(() => Icon(team2[2]) == "303_icon"));
		// Dragging slot 3 onto slot 1 swaps the two: card 7 goes first and card 4 moves to the
		// third slot.
		Drag(team2[2].gameObject, team2[0].gameObject);
		Assert.True(Run(() => Icon(team2[0]) == "303_icon" && Icon(team2[2]) == "102_icon"));
		Assert.True(Run(() => Shown(unit.buttonControl.saveButton)));

		Host.Tap(unit.buttonControl.saveButton);
		Assert.True(Run(() => { lock (Server.Posts) return Server.Posts.Any(p => p.Key == "card/unit") && GM.networkQueue.Count == 0; }));
		// After the name come the members in slot order: 7, 6, 4.
		Assert.Equal("2,2,Team Two,7,6,4", Posted("card/unit")["unit2"]);
		Assert.Equal("1,1,Team One,1,2,3", Posted("card/unit")["unit1"]);
		// An empty unit is posted with the name null and zero members.
		Assert.Equal("3,0,null,0,0,0", Posted("card/unit")["unit3"]);

		Assert.True(RunToEnd(GM.network(networkType.getMainFrame)));
		unitStruct saved = GM.GM.UnitList[2];
		// The unit is read by its number 2, and its members by slot numbers 1 to 3.
		Assert.Equal(new[] { 7, 6, 4 }, new[] { saved.memberList[1], saved.memberList[2], saved.memberList[3] });
		// The card in the first slot becomes the leader.
		Assert.Equal(7, saved.leader_id);
		// Unit 1 is unchanged, and 3 is still its third member.
		Assert.Equal(3, GM.GM.UnitList[1].memberList[3]);
	}

	[Fact]
	public void AUnitTakesNoSecondCardOfTheSameCharacter()
	{
		Open("scene_Unit");
		unit_object_member[] team2 = unit.unitObjects[1].memberSet;		// 4 is card 102 of Hana
		Host.Tap(team2[2].gameObject);
		Host.Tap(unit.characterList.transform.FindChild("5").gameObject);		// 101, Hana too
		// A fixed 60 steps give the refused placement time to show.
		Run(() => false, 60);
		Assert.Equal("", Icon(team2[2]));
		// Nothing changed, so save stays waiting at -364.
		Assert.Equal(-364, unit.buttonControl.saveButton.transform.position.y);
	}
}
