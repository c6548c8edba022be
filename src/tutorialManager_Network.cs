/*
 * Serves canned JSON responses for the tutorial instead of server calls. readStringXML loads a
 * table of JSON strings, keyed by code, from an XML text asset in an asset bundle. Each public
 * method then picks a key, mostly from the current tutorial phase in GM.TM.nowPhase, parses that
 * string with SimpleJSON and writes the results into the shared GameManager state under GM.GM. The
 * private parse helpers each turn one JSON object or array into a Constains struct or list, and
 * the public methods chain them; mainframe, for example, calls parseUser, parseCardStruct and
 * several list parsers in turn. readStringXML has to run before any other method, because
 * getString reads stringList and nearly every method reads through GM. Fields are read with
 * int.Parse, long.Parse, float.Parse and bool.Parse, so a missing or malformed field throws unless
 * one of the few TryParse or "null" checks covers it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Holds no per-instance state: the table, the GameManager reference and the counter are static and
/// shared by every caller.
/// </summary>
public static class tutorialManager_Network
{
	/// <summary>
	/// GameManager component found by the GAMEMASTER tag in login and readStringXML. Every other
	/// method reads GM.GM and GM.TM through it, so one of those two must run first.
	/// </summary>
	public static GameManager GM;
	/// <summary>
	/// Maps each code element of the tutorial XML to the text of its data element. Only
	/// readStringXML fills it and only getString reads it.
	/// </summary>
	private static Hashtable stringList;
	/// <summary>
	/// Incremented once each time scout runs while the phase is scout1; no other method in this
	/// class reads it.
	/// </summary>
	private static int scoutCounter;

	/// <summary>
	/// Refreshes action points, scouting points and gold from a canned user snapshot chosen by
	/// phase. Phases are grouped into seven bands, getuser1 through getuser7, so later tutorial
	/// steps see later snapshots. For example, unitSave and scout1 both use getuser5.
	/// </summary>
	public static void userPoint ()
	{
		JSONNode jsonNode = new JSONNode ();
		switch (GM.TM.nowPhase) {
		case tutorialManager.phase.start:
		case tutorialManager.phase.main1:
		case tutorialManager.phase.quest1:
		case tutorialManager.phase.quest2:
		case tutorialManager.phase.quest3:
		case tutorialManager.phase.rhythmgame1:
		case tutorialManager.phase.rhythmgame2:
		{
			jsonNode = JSON.Parse (getString ("getuser1"));
			break;
		}
		case tutorialManager.phase.produce:
		case tutorialManager.phase.result:
		case tutorialManager.phase.resultSuccess:
		case tutorialManager.phase.resultFail:
		case tutorialManager.phase.main2:
		case tutorialManager.phase.produceLevelBuildUpButton:
		case tutorialManager.phase.produceLevelBuildUpPopup:
		case tutorialManager.phase.produceLevelBuildUpCharSelect:
		case tutorialManager.phase.produceLevelBuildUpStartPopup:
		case tutorialManager.phase.produceLevelBuildUpOKPopup:
		case tutorialManager.phase.produceLevelBuildUpCompose:
		{
			jsonNode = JSON.Parse (getString ("getuser2"));
			break;
		}
		case tutorialManager.phase.produceLevelBuildUpComposeEnd:
		case tutorialManager.phase.produceTierBuildUpButton:
		case tutorialManager.phase.produceTierBuildUpPopup:
		case tutorialManager.phase.produceTierBuildUpCharSelect:
		case tutorialManager.phase.produceTierBuildUpStartPopup:
		case tutorialManager.phase.produceTierBuildUpOKPopup:
		case tutorialManager.phase.produceTierBuildUpCompose:
		{
			jsonNode = JSON.Parse (getString ("getuser3"));
			break;
		}
		case tutorialManager.phase.produceTierBuildUpComposeEnd:
		case tutorialManager.phase.produceCostume:
		case tutorialManager.phase.produceCostumeSelect:
		case tutorialManager.phase.produceCostumeBack:
		case tutorialManager.phase.produceTalk:
		case tutorialManager.phase.produceTalk1:
		{
			jsonNode = JSON.Parse (getString ("getuser4"));
			break;
		}
		case tutorialManager.phase.produceTalk2:
		case tutorialManager.phase.produceTalk3:
		case tutorialManager.phase.produceTalkEnd:
		case tutorialManager.phase.main3:
		case tutorialManager.phase.unitList:
		case tutorialManager.phase.unitName:
		case tutorialManager.phase.unitMember1:
		case tutorialManager.phase.unitMemberSelect:
		case tutorialManager.phase.unitSave:
		case tutorialManager.phase.unitEnd:
		case tutorialManager.phase.main4:
		case tutorialManager.phase.scoutStart:
		case tutorialManager.phase.scout1:
		{
			jsonNode = JSON.Parse (getString ("getuser5"));
			break;
		}
		// scout2 is the only phase with a snapshot of its own, getuser6, between the band that
		// ends at scout1 and the one that starts at scoutEnd.
		case tutorialManager.phase.scout2:
		{
			jsonNode = JSON.Parse (getString ("getuser6"));
			break;
		}
		case tutorialManager.phase.scoutEnd:
		case tutorialManager.phase.scoutResult:
		case tutorialManager.phase.main5:
		case tutorialManager.phase.officeStart:
		case tutorialManager.phase.officeSecretary:
		case tutorialManager.phase.main6:
		case tutorialManager.phase.end:
		{
			jsonNode = JSON.Parse (getString ("getuser7"));
			break;
		}
		}
		// In the start phase the getuser1 text is parsed, but none of its values are applied, so
		// the user keeps its current counters. In every other listed phase, three counters are
		// overwritten from the response.
		if (!(GM.TM.nowPhase == tutorialManager.phase.start)) {
			if (GM.TM.nowPhase != tutorialManager.phase.start) {
				GM.GM.User.ap = int.Parse (jsonNode ["data"] ["action_point"]);
				GM.GM.User.sc = int.Parse (jsonNode ["data"] ["scouting_point"]);
				// amusement_coin is set to 0 directly; the response is not read for it.
				GM.GM.User.amusement_coin = 0;
				GM.GM.User.gold = int.Parse (jsonNode ["data"] ["gold"]);
			}
		}
	}

	/// <summary>
	/// Loads the main-screen snapshot for the current phase: main1 uses mainframe2, main2 uses
	/// mainframe, main3 and main4 use mainframe3, main5 and main6 use mainframe4, and any other
	/// phase falls back to mainframe3. It then rebuilds the user, cards, units, items, friends,
	/// event flags, achievements, alarms, coin packs and banners from it.
	/// </summary>
	public static void mainframe ()
	{
		// This starting value is always replaced, since every branch of the switch below,
		// including default, assigns jsonNode.
		JSONNode jsonNode = JSON.Parse (string.Empty);
		switch (GM.TM.nowPhase) {
		case tutorialManager.phase.main1:
			jsonNode = JSON.Parse (getString ("mainframe2"));
			break;

		case tutorialManager.phase.main2:
			jsonNode = JSON.Parse (getString ("mainframe"));
			break;

		case tutorialManager.phase.main3:
		case tutorialManager.phase.main4:
			jsonNode = JSON.Parse (getString ("mainframe3"));
			break;

		case tutorialManager.phase.main5:
		case tutorialManager.phase.main6:
			jsonNode = JSON.Parse (getString ("mainframe4"));
			break;

		default:
			jsonNode = JSON.Parse (getString ("mainframe3"));
			break;
		}
		CommonFunc.DebugLOG (jsonNode);
		// parseUser also replaces GM.GM.UnitList from data.user.unit. The card sort below runs
		// against that list, and only afterwards is UnitList replaced from user_unit_list, so
		// moving the later assignment above the sort changes which units the sort sees.
		parseUser (jsonNode ["data"] ["user"]);
		List<Constains.cardStruct> list = new List<Constains.cardStruct> ();
		for (int i = 0; i < jsonNode ["data"] ["user_card_list"].Count; i++) {
			list.Add (parseCardStruct (jsonNode ["data"] ["user_card_list"] [i]));
		}
		// Sorts by the three user-chosen keys from Gamedata, in priority order first, second,
		// third, before storing, so CardList is replaced in its display order.
		list = CommonCardlistSort.sort (list, GM.GM.UnitList, new Constains.sortType[] { GM.GM.Gamedata.firstSort, GM.GM.Gamedata.secondSort, GM.GM.Gamedata.thirdSort });
		GM.GM.CardList = list;
		GM.GM.UnitList = parseUnitList (jsonNode ["data"] ["user_unit_list"]);
		GM.GM.itemList = parseItemList (jsonNode ["data"] ["user_items"]);
		GM.GM.friendList = parseFriendList (jsonNode ["data"] ["user_follows"]);
		parseEventProgress (jsonNode ["data"] ["event"]);
		// The achievement code list is rebuilt from scratch on each call, so entries from an
		// earlier call do not accumulate.
		GM.GM.Gamedata.archieves = new List<string> ();
		for (int j = 0; j < jsonNode ["data"] ["achievements"].Count; j++) {
			GM.GM.Gamedata.archieves.Add (jsonNode ["data"] ["achievements"] [j]);
		}
		GM.GM.Gamedata.mainAlaram = parseAlaramData (jsonNode ["data"] ["alarm"]);
		parseAmusementCoinData (jsonNode ["data"] ["ac_list"]);
		GM.GM.bannerList = parseBanner (jsonNode ["data"] ["banner_list"]);
	}

	/// <summary>
	/// Tutorial login: locates the GameManager, fills the user from the login text, then assembles
	/// a Constains.GameManager value with attendance, shop, card tree and achievement data and
	/// stores it back into GM.GM.
	/// </summary>
	public static void login ()
	{
		// Sets GM here because login can be the first method run after the table is loaded;
		// getString below still needs readStringXML to have filled stringList.
		GM = GameObject.FindGameObjectWithTag ("GAMEMASTER").GetComponent<GameManager> ();
		JSONNode jsonNode = JSON.Parse (getString ("login"));
		Constains.GameManager gM = new Constains.GameManager ();
		// parseUser runs first and may already set the birth fields. The two checks below then
		// overwrite them from the same response.
		parseUser (jsonNode ["data"]);
		// The raw node text is stripped of quotes and lowercased, so a JSON null or the text
		// "null" falls back to 1. Any other value goes through int.Parse and throws if it is not
		// numeric. Example: birth_month 7 stores 7, and null stores 1.
		if (jsonNode ["data"] ["birth_month"].ToString ().Replace ("\"", string.Empty).ToLower () != "null" && jsonNode ["data"] ["birth_month"].ToString ().Replace ("\"", string.Empty).ToLower () != null) {
			GM.GM.User.birth_month = int.Parse (jsonNode ["data"] ["birth_month"]);
		} else {
			GM.GM.User.birth_month = 1;
		}
		// Same rule as birth_month: a null or "null" day becomes 1, and anything else must parse
		// as an integer.
		if (jsonNode ["data"] ["birth_day"].ToString ().Replace ("\"", string.Empty).ToLower () != "null" && jsonNode ["data"] ["birth_day"].ToString ().Replace ("\"", string.Empty).ToLower () != null) {
			GM.GM.User.birth_day = int.Parse (jsonNode ["data"] ["birth_day"]);
		} else {
			GM.GM.User.birth_day = 1;
		}
		GM.GM.User.recommender_code = jsonNode ["data"] ["recommender_code"];
		gM = GM.GM;
		// Gamedata starts over from its default value. Afterwards only the volume, live2d, notice
		// and sort settings are assigned from GM.GM.Gamedata, and registered_email and
		// now_select_unit come from the response and the user. Every other Gamedata field is left
		// at its default.
		gM.Gamedata = default(Constains.gamedata);
		gM.Gamedata.bgmVol = GM.GM.Gamedata.bgmVol;
		gM.Gamedata.effectVol = GM.GM.Gamedata.effectVol;
		gM.Gamedata.voiceVol = GM.GM.Gamedata.voiceVol;
		gM.Gamedata.live2dSwitch = GM.GM.Gamedata.live2dSwitch;
		gM.Gamedata.notice = GM.GM.Gamedata.notice;
		gM.Gamedata.firstSort = GM.GM.Gamedata.firstSort;
		gM.Gamedata.secondSort = GM.GM.Gamedata.secondSort;
		gM.Gamedata.thirdSort = GM.GM.Gamedata.thirdSort;
		// registered_email must be the text true or false for bool.Parse, or login throws here.
		gM.Gamedata.registered_email = bool.Parse (jsonNode ["data"] ["registered_email"]);
		// representative_unit was filled by parseUser above, so the selected unit starts as the
		// user's representative unit.
		gM.Gamedata.now_select_unit = gM.User.representative_unit;
		List<Constains.AttendenceInformationStruct> list = new List<Constains.AttendenceInformationStruct> ();
		// attendance_book is an array of attendance entries. The attendance field below is a
		// single object parsed by the same helper.
		for (int i = 0; i < jsonNode ["data"] ["attendance_book"].Count; i++) {
			list.Add (parseAttendenceStruct (jsonNode ["data"] ["attendance_book"] [i]));
		}
		gM.AttendList = list;
		gM.AttendanceInfo = parseAttendenceStruct (jsonNode ["data"] ["attendance"]);
		gM.itemShopList = parseItemShopList (jsonNode ["data"] ["shop_item_list"]);
		gM.cardtreeList = parseCardTreeList (jsonNode ["data"] ["card_tree"]);
		gM.archievementList = parseArchievementList (jsonNode ["data"] ["achievement_list"]);
		// Writes the assembled value back; everything set on gM above reaches the shared state
		// through this assignment.
		GM.GM = gM;
	}

	/// <summary>
	/// Replaces the whole card list with a canned list and sorts it with the same three keys as
	/// mainframe. After the level compose step it uses getCardsLevel; in every other phase,
	/// including after the tier compose step, it uses getCardsTier.
	/// </summary>
	public static void getCards ()
	{
		CommonFunc.DebugLOG<tutorialManager.phase> (GM.TM.nowPhase);
		
		JSONNode jsonNode;
		switch (GM.TM.nowPhase) {
		case tutorialManager.phase.produceLevelBuildUpComposeEnd:
			jsonNode = JSON.Parse (getString ("getCardsLevel"));
			break;

		case tutorialManager.phase.produceTierBuildUpComposeEnd:
			jsonNode = JSON.Parse (getString ("getCardsTier"));
			break;

		default:
			jsonNode = JSON.Parse (getString ("getCardsTier"));
			break;
		}
		List<Constains.cardStruct> list = new List<Constains.cardStruct> ();
		for (int i = 0; i < jsonNode ["data"] ["list"].Count; i++) {
			list.Add (parseCardStruct (jsonNode ["data"] ["list"] [i]));
		}
		list = CommonCardlistSort.sort (list, GM.GM.UnitList, new Constains.sortType[] { GM.GM.Gamedata.firstSort, GM.GM.Gamedata.secondSort, GM.GM.Gamedata.thirdSort });
		GM.GM.CardList = list;
	}

	/// <summary>
	/// Reads the conversation1 text and stores its data.scene_id as the current conversation scene.
	/// </summary>
	public static void getConversation ()
	{
		string text = getString ("conversation1");
		text = text.Trim (new char[1] { '\\' });
		JSONNode jsonNode = JSON.Parse (getString ("conversation1"));
		CommonFunc.DebugLOG (jsonNode);
		GM.GM.conversation.scene = jsonNode ["data"] ["scene_id"];
	}

	/// <summary>
	/// Applies a tutorial conversation choice without any server response. The card whose card_id
	/// is 20101 gains 12 mental when the selection ends in '1' or '2'; any other last character
	/// leaves it unchanged.
	/// </summary>
	public static void postConversation (string sceneID, string selection)
	{
		Constains.cardStruct cardNode = GM.GM.CardList.Find ((Constains.cardStruct x) => x.card_id == 20101);
		// Only the last character is read, so "choice_2" and "2" behave the same. An empty
		// selection throws IndexOutOfRangeException.
		switch (selection [selection.Length - 1]) {
		case '1':
			cardNode.mental += 12;
			break;
		case '2':
			cardNode.mental += 12;
			break;
		default:
			break;
		}
		// The edited value is written back into CardList at the index of the entry with the same
		// id, so the list itself carries the new mental value.
		int index = GM.GM.CardList.FindIndex ((Constains.cardStruct x) => x.id == cardNode.id);
		GM.GM.CardList [index] = cardNode;
	}

	/// <summary>
	/// Loads the quest screen data: the normal and rare quest lists, each sorted by its id, the
	/// rare quest cost, the continue cost and the music list.
	/// </summary>
	public static void getQuests ()
	{
		JSONNode jsonNode = JSON.Parse (getString ("questList"));
		GM.GM.normalQuestList = parseNormalQuestList (jsonNode ["data"] ["normal"]);
		GM.GM.rareQuestList = parseRareQuestList (jsonNode ["data"] ["rare"]);
		// Both costs must be integer text, or int.Parse throws and the lists parsed just above
		// stay stored without the costs.
		GM.GM.Gamedata.rareQuestCost = int.Parse (jsonNode ["data"] ["rare_cost"]);
		GM.GM.Gamedata.continueCost = int.Parse (jsonNode ["data"] ["continue_cost"]);
		GM.GM.questMusicList = parseQuestMusicList (jsonNode ["data"] ["music_list"]);
		CommonFunc.DebugLOG (GM.GM.questMusicList.Count);
	}

	/// <summary>
	/// Loads the canned stage for the tutorial rhythm game and clears both the rare and event stage
	/// flags for it.
	/// </summary>
	public static void postQuestPlay ()
	{
		JSONNode jsonNode = JSON.Parse (getString ("questStart"));
		GM.GM.Gamedata.nowPlayStage = parseStageData (jsonNode ["data"]);
		GM.GM.Gamedata.isRareStage = false;
		GM.GM.Gamedata.isEventStage = false;
	}

	/// <summary>
	/// Builds the quest result from the questSuccess text and stores it in
	/// GM.GM.Gamedata.questResult.
	/// </summary>
	public static void postQuestResult (string score)
	{
		JSONNode jsonNode = JSON.Parse (getString ("questSuccess"));
		// Starts from the stored result. When success is false, only the success flag changes and
		// every other field keeps its value from the previous result.
		Constains.questResultStruct questResult = GM.GM.Gamedata.questResult;
		questResult.success = bool.Parse (jsonNode ["data"] ["success"]);
		if (questResult.success) {
			questResult.rare = bool.Parse (jsonNode ["data"] ["rare"]);
			questResult.user_levelup = bool.Parse (jsonNode ["data"] ["user_levelup"]);
			questResult.unit_levelup = bool.Parse (jsonNode ["data"] ["unit_levelup"]);
			questResult.unit_after = parseUnitStruct (jsonNode ["data"] ["unit_after"]);
			questResult.cardlist_after = new List<Constains.cardStruct> ();
			// The card list comes from unit_after.card_list, the same object parseUnitStruct read
			// just above; each card goes through parseCardStruct.
			for (int i = 0; i < jsonNode ["data"] ["unit_after"] ["card_list"].Count; i++) {
				questResult.cardlist_after.Add (parseCardStruct (jsonNode ["data"] ["unit_after"] ["card_list"] [i]));
			}
			questResult.gold = int.Parse (jsonNode ["data"] ["gold"]);
			questResult.exp = int.Parse (jsonNode ["data"] ["exp"]);
			questResult.sc = int.Parse (jsonNode ["data"] ["sc"]);
			questResult.clear_score = int.Parse (jsonNode ["data"] ["questMusic"] ["clear_score"]);
			questResult.rewards = new List<Constains.questResultReward> ();
			// Each reward keeps its id and type as text; special must be true or false text.
			for (int j = 0; j < jsonNode ["data"] ["reward_list"].Count; j++) {
				Constains.questResultReward item = new Constains.questResultReward {
					id = jsonNode ["data"] ["reward_list"] [j] ["reward_id"],
					type = jsonNode ["data"] ["reward_list"] [j] ["reward_type"],
					special = bool.Parse (jsonNode ["data"] ["reward_list"] [j] ["special"])
				};
				questResult.rewards.Add (item);
			}
			// Both user values are reset and only their level is filled, so every other user field
			// in them stays at its default.
			questResult.user_before = default(Constains.user);
			questResult.user_after = default(Constains.user);
			questResult.user_before.level = int.Parse (jsonNode ["data"] ["user_before"] ["level"]);
			questResult.user_after.level = int.Parse (jsonNode ["data"] ["user_after"] ["level"]);
			questResult.rank = jsonNode ["data"] ["rank"];
		}
		GM.GM.Gamedata.questResult = questResult;
	}

	/// <summary>
	/// Replaces the costume list only when GM reports no network error. Otherwise the parsed text
	/// is dropped and the old list stays.
	/// </summary>
	public static void getCostumeList ()
	{
		JSONNode jsonNode = JSON.Parse (getString ("getCostume"));
		if (!GM.getNetworkError ()) {
			GM.GM.costumeList = parseCostumeList (jsonNode ["data"] ["list"]);
		}
	}

	/// <summary>
	/// Performs one tutorial scout draw. In scout1 it uses the scout1 text and advances the phase
	/// to scout2. In scout2 it uses scout2 and advances to scoutEnd. In any other phase it uses the
	/// generic scout text and leaves the phase as it is.
	/// </summary>
	public static void scout ()
	{
		JSONNode jsonNode;
		if (GM.TM.nowPhase == tutorialManager.phase.scout1) {
			jsonNode = JSON.Parse (getString ("scout1"));
			scoutCounter++;
			GM.TM.nowPhase = tutorialManager.phase.scout2;
		} else if (GM.TM.nowPhase == tutorialManager.phase.scout2) {
			jsonNode = JSON.Parse (getString ("scout2"));
			GM.TM.nowPhase = tutorialManager.phase.scoutEnd;
		} else {
			jsonNode = JSON.Parse (getString ("scout"));
		}
		// The draw count is fixed at one. The free count drops by one only while it is above zero,
		// so it does not go below zero here.
		string text = "1";
		if (GM.GM.Gamedata.scoutNow.free > 0) {
			GM.GM.Gamedata.scoutNow.free -= int.Parse (text);
		}
		// Draw i reads data["<i>_type"] and data["<i>"]; with one draw these are "0_type" and "0".
		// A type of FAIL, after quotes are stripped, yields a card with card_id 0 instead of a
		// parsed card.
		for (int i = 0; i < int.Parse (text); i++) {
			Constains.cardStruct item = new Constains.cardStruct ();
			CommonFunc.DebugLOG (jsonNode ["data"] [i + "_type"]);
			if (jsonNode ["data"] [i + "_type"].ToString ().Replace ("\"", string.Empty) == "FAIL") {
				item.card_id = 0;
			} else {
				item = parseCardStruct (jsonNode ["data"] [i.ToString ()]);
			}
			// newCards is appended to, not cleared, so earlier draws stay in it until other code
			// clears it.
			GM.GM.Gamedata.newCards.Add (item);
		}
	}

	/// <summary>
	/// Rebuilds the scout banner list from the canned scoutList text, with text1 becoming the title
	/// and text2 the description.
	/// </summary>
	public static void scoutList ()
	{
		JSONNode jsonNode = JSON.Parse (getString ("scoutList"));
		List<Constains.scoutListStruct> list = new List<Constains.scoutListStruct> ();
		for (int i = 0; i < jsonNode ["data"] ["list"].Count; i++) {
			Constains.scoutListStruct scoutListStruct = new Constains.scoutListStruct ();
			scoutListStruct.scout_id = jsonNode ["data"] ["list"] [i] ["scout_id"];
			scoutListStruct.img_url = jsonNode ["data"] ["list"] [i] ["img_url"];
			scoutListStruct.scout_type = jsonNode ["data"] ["list"] [i] ["scout_type"];
			scoutListStruct.color = jsonNode ["data"] ["list"] [i] ["color"];
			scoutListStruct.background = jsonNode ["data"] ["list"] [i] ["background"];
			scoutListStruct.scout_title = jsonNode ["data"] ["list"] [i] ["text1"];
			scoutListStruct.scout_desc = jsonNode ["data"] ["list"] [i] ["text2"];
			scoutListStruct.scout_cost_type = jsonNode ["data"] ["list"] [i] ["cost_type"];
			// cost, the level bounds, free, number and bonus_number must all be integer text, or
			// the whole list fails at int.Parse.
			scoutListStruct.scout_cost = int.Parse (jsonNode ["data"] ["list"] [i] ["cost"]);
			scoutListStruct.level_lower_bound = int.Parse (jsonNode ["data"] ["list"] [i] ["level_lower_bound"]);
			scoutListStruct.level_upper_bound = int.Parse (jsonNode ["data"] ["list"] [i] ["level_upper_bound"]);
			scoutListStruct.free = int.Parse (jsonNode ["data"] ["list"] [i] ["free"]);
			scoutListStruct.number = int.Parse (jsonNode ["data"] ["list"] [i] ["number"]);
			scoutListStruct.bonus = int.Parse (jsonNode ["data"] ["list"] [i] ["bonus_number"]);
			// An end_time equal to the text "null" means no end and is stored as 0; any other
			// value must parse as a long.
			if (jsonNode ["data"] ["list"] [i] ["end_time"] == "null") {
				scoutListStruct.end_time = 0L;
			} else {
				scoutListStruct.end_time = long.Parse (jsonNode ["data"] ["list"] [i] ["end_time"]);
			}
			if (scoutListStruct.scout_type == "event") {
				scoutListStruct.scout_desc = jsonNode ["data"] ["list"] [i] ["text2"];
			}
			list.Add (scoutListStruct);
		}
		GM.GM.scoutList = list;
	}

	/// <summary>
	/// Runs a tutorial card composition. The level and tier compose phases each pick their own
	/// text, and any other phase uses the generic compose text. The resulting card and the
	/// per-material results both come from the same data object.
	/// </summary>
	public static void compose ()
	{
		tutorialManager.phase phase = GM.TM.nowPhase;
		CommonFunc.DebugLOG (phase);
		
		JSONNode jsonNode;
		switch (GM.TM.nowPhase) {
		case tutorialManager.phase.produceLevelBuildUpCompose:
			jsonNode = JSON.Parse (getString ("composeLevel"));
			break;

		case tutorialManager.phase.produceTierBuildUpCompose:
			jsonNode = JSON.Parse (getString ("composeTier"));
			break;

		default:
			jsonNode = JSON.Parse (getString ("compose"));
			break;
		}
		GM.GM.Gamedata.composedCard = default(Constains.cardStruct);
		// data is parsed as a card, so it can also take the error or item_id shortcut forms of
		// parseCardStruct.
		GM.GM.Gamedata.composedCard = parseCardStruct (jsonNode ["data"]);
		// parseComposeResult replaces GM.GM.composeResultList with the entries under data.list,
		// sorted by number.
		parseComposeResult (jsonNode ["data"] ["list"]);
	}

	/// <summary>
	/// Fills GM.GM.User from a full user object, replaces the buff list and unit list, and points
	/// now_select_unit at the representative unit. A caller that wants a different unit list has to
	/// set it after this call, as mainframe does.
	/// </summary>
	private static void parseUser (JSONNode parseData)
	{
		GM.GM.User.user_id = int.Parse (parseData ["id"]);
		GM.GM.User.level = int.Parse (parseData ["level"]);
		GM.GM.User.exp = int.Parse (parseData ["exp"]);
		GM.GM.User.nextExp = int.Parse (parseData ["next_exp"]);
		GM.GM.User.ap = int.Parse (parseData ["action_point"]);
		GM.GM.User.sc = int.Parse (parseData ["scouting_point"]);
		GM.GM.User.maxap = int.Parse (parseData ["max_action_point"]);
		GM.GM.User.maxsc = int.Parse (parseData ["max_scouting_point"]);
		GM.GM.User.gold = int.Parse (parseData ["gold"]);
		GM.GM.User.amusement_coin = int.Parse (parseData ["amusement_coin"]);
		// The display name is taken from GM.TM.userName, not from the response.
		GM.GM.User.name = GM.TM.userName;
		GM.GM.User.office_description = parseData ["office_description"];
		GM.GM.User.user_ranking = int.Parse (parseData ["user_ranking"]);
		GM.GM.User.activity_point = int.Parse (parseData ["activity_point"]);
		GM.GM.User.secretary_card = int.Parse (parseData ["secretary_card_id"]);
		GM.GM.User.follower_count = int.Parse (parseData ["follower_count"]);
		GM.GM.User.following_count = int.Parse (parseData ["following_count"]);
		GM.GM.User.representative_card = int.Parse (parseData ["representative_card"]);
		GM.GM.User.representative_unit = int.Parse (parseData ["representative_unit"]);
		GM.GM.User.card_count = int.Parse (parseData ["card_count"]);
		GM.GM.User.max_card_count = int.Parse (parseData ["max_card_count"]);
		string text = parseData ["birth_month"];
		// When birth_month is the text "null", both birth fields keep their earlier values.
		// Otherwise, each field that fails TryParse becomes 0. Example: month "4" and day "x" give
		// month 4 and day 0.
		if (text != "null") {
			if (!int.TryParse (parseData ["birth_month"], out GM.GM.User.birth_month)) {
				GM.GM.User.birth_month = 0;
			}
			if (!int.TryParse (parseData ["birth_day"], out GM.GM.User.birth_day)) {
				GM.GM.User.birth_day = 0;
			}
		}
		// Unit and buff lists are replaced, not merged; an empty array leaves an empty list or
		// dictionary.
		GM.GM.BuffList = parseBuffList (parseData ["buff"]);
		GM.GM.UnitList = parseUnitList (parseData ["unit"]);
		GM.GM.Gamedata.now_select_unit = GM.GM.User.representative_unit;
	}

	/// <summary>
	/// Updates only the numeric counters of the user. Unlike parseUser, it leaves id, name, office
	/// description, birth fields, buffs and units as they were.
	/// </summary>
	private static void parseUserPoint (JSONNode parseData)
	{
		GM.GM.User.level = int.Parse (parseData ["level"]);
		GM.GM.User.exp = int.Parse (parseData ["exp"]);
		GM.GM.User.nextExp = int.Parse (parseData ["next_exp"]);
		GM.GM.User.ap = int.Parse (parseData ["action_point"]);
		GM.GM.User.sc = int.Parse (parseData ["scouting_point"]);
		GM.GM.User.maxap = int.Parse (parseData ["max_action_point"]);
		GM.GM.User.maxsc = int.Parse (parseData ["max_scouting_point"]);
		GM.GM.User.gold = int.Parse (parseData ["gold"]);
		GM.GM.User.amusement_coin = int.Parse (parseData ["amusement_coin"]);
		GM.GM.User.user_ranking = int.Parse (parseData ["user_ranking"]);
		GM.GM.User.activity_point = int.Parse (parseData ["activity_point"]);
		GM.GM.User.secretary_card = int.Parse (parseData ["secretary_card_id"]);
		GM.GM.User.follower_count = int.Parse (parseData ["follower_count"]);
		GM.GM.User.following_count = int.Parse (parseData ["following_count"]);
		GM.GM.User.card_count = int.Parse (parseData ["card_count"]);
		GM.GM.User.max_card_count = int.Parse (parseData ["max_card_count"]);
		GM.GM.User.representative_card = int.Parse (parseData ["representative_card"]);
		GM.GM.User.representative_unit = int.Parse (parseData ["representative_unit"]);
	}

	/// <summary>
	/// Turns one card object into a cardStruct, with two shortcut forms. An object with an error
	/// key becomes card_id 0, and one with an item_id becomes card_id 1 with id set to that item
	/// id, so failed draws and item rewards can be told apart from real cards.
	/// </summary>
	private static Constains.cardStruct parseCardStruct (JSONNode cardData)
	{
		// In SimpleJSON an absent key compares equal to null, so these tests only check whether
		// the key is present.
		if (cardData ["error"] != null) {
			return new Constains.cardStruct {
				card_id = 0
			};
		}
		if (cardData ["item_id"] != null) {
			return new Constains.cardStruct {
				card_id = 1,
				id = int.Parse (cardData ["item_id"])
			};
		}
		Constains.cardStruct result = default(Constains.cardStruct);
		result.id = int.Parse (cardData ["id"]);
		result.user_id = int.Parse (cardData ["user_id"]);
		result.card_id = int.Parse (cardData ["card_id"]);
		result.character_id = int.Parse (cardData ["character_id"]);
		// The name is looked up in GM.GM.characterList by matching character_id as text, so
		// characterList has to be loaded before any full card is parsed.
		result.character_name = GM.GM.characterList.Find ((Constains.characterStruct x) => x.character_id == result.character_id.ToString ()).name;
		result.costume = bool.Parse (cardData ["costume"]);
		result.secretary = bool.Parse (cardData ["secretary"]);
		result.type = cardData ["type"];
		result.card_description = cardData ["card_description"];
		result.level = int.Parse (cardData ["level"]);
		result.exp = int.Parse (cardData ["exp"]);
		result.nextExp = int.Parse (cardData ["next_exp"]);
		result.mental = int.Parse (cardData ["mental"]);
		result.cost = int.Parse (cardData ["ap_cost"]);
		result.tier = int.Parse (cardData ["tier"]);
		result.tier_point = int.Parse (cardData ["tier_point"]);
		result.tier_lower_bound = int.Parse (cardData ["tier_lower_bound"]);
		result.tier_upper_bound = int.Parse (cardData ["tier_upper_bound"]);
		result.is_special = bool.Parse (cardData ["is_special"]);
		// The response field technic feeds talent.
		result.talent = int.Parse (cardData ["technic"]);
		result.visual = int.Parse (cardData ["visual"]);
		result.passion = int.Parse (cardData ["passion"]);
		result.skill_sub = cardData ["skill_sub"];
		result.skill_battle = cardData ["skill_battle"];
		result.skill_name = cardData ["skill_name"];
		result.skill_description = cardData ["skill_description"];
		result.l2d = bool.Parse (cardData ["l2d"]);
		result.firstScout = bool.Parse (cardData ["first_scout"]);
		result.firstEvolve = bool.Parse (cardData ["first_evolve"]);
		// card_birthday is month/day text split on '/'. Example: "3/14" gives birth_month 3 and
		// birth_day 14. Text without a slash throws IndexOutOfRangeException at array[1].
		string text = cardData ["card_birthday"];
		string[] array = text.Split ('/');
		result.birth_month = int.Parse (array [0]);
		result.birth_day = int.Parse (array [1]);
		return result;
	}

	/// <summary>
	/// Builds a dictionary of units keyed by unit_id. A repeated unit_id makes Dictionary.Add throw
	/// ArgumentException, and an empty array gives an empty dictionary.
	/// </summary>
	private static Dictionary<int, Constains.unitStruct> parseUnitList (JSONNode parseUnitData)
	{
		Dictionary<int, Constains.unitStruct> dictionary = new Dictionary<int, Constains.unitStruct> ();
		for (int i = 0; i < parseUnitData.Count; i++) {
			Constains.unitStruct value = new Constains.unitStruct {
				user_id = int.Parse (parseUnitData [i] ["user_id"]),
				unit_id = int.Parse (parseUnitData [i] ["unit_id"]),
				unit_pos = int.Parse (parseUnitData [i] ["number"]),
				unit_rank = int.Parse (parseUnitData [i] ["unit_ranking"]),
				popularity = int.Parse (parseUnitData [i] ["popularity"]),
				leader_id = int.Parse (parseUnitData [i] ["leader_id"]),
				memberList = new Dictionary<int, int> ()
			};
			int value2 = int.Parse (parseUnitData [i] ["member_1"]);
			int value3 = int.Parse (parseUnitData [i] ["member_2"]);
			int value4 = int.Parse (parseUnitData [i] ["member_3"]);
			// memberList keys run from 1 to 3, matching member_1 to member_3, not from 0.
			value.memberList.Add (1, value2);
			value.memberList.Add (2, value3);
			value.memberList.Add (3, value4);
			value.name = parseUnitData [i] ["unit_description"];
			value.level = int.Parse (parseUnitData [i] ["level"]);
			value.exp = int.Parse (parseUnitData [i] ["exp"]);
			value.nextExp = int.Parse (parseUnitData [i] ["next_exp"]);
			value.usable = parseUnitData [i] ["usable"];
			dictionary.Add (int.Parse (parseUnitData [i] ["unit_id"]), value);
		}
		return dictionary;
	}

	/// <summary>
	/// Same field mapping as one entry of parseUnitList, applied to a single unit object.
	/// </summary>
	private static Constains.unitStruct parseUnitStruct (JSONNode parseUnitData)
	{
		Constains.unitStruct result = new Constains.unitStruct {
			user_id = int.Parse (parseUnitData ["user_id"]),
			unit_id = int.Parse (parseUnitData ["unit_id"]),
			unit_pos = int.Parse (parseUnitData ["number"]),
			unit_rank = int.Parse (parseUnitData ["unit_ranking"]),
			popularity = int.Parse (parseUnitData ["popularity"]),
			leader_id = int.Parse (parseUnitData ["leader_id"]),
			memberList = new Dictionary<int, int> ()
		};
		int value = int.Parse (parseUnitData ["member_1"]);
		int value2 = int.Parse (parseUnitData ["member_2"]);
		int value3 = int.Parse (parseUnitData ["member_3"]);
		result.memberList.Add (1, value);
		result.memberList.Add (2, value2);
		result.memberList.Add (3, value3);
		result.name = parseUnitData ["unit_description"];
		result.level = int.Parse (parseUnitData ["level"]);
		result.exp = int.Parse (parseUnitData ["exp"]);
		result.nextExp = int.Parse (parseUnitData ["next_exp"]);
		result.usable = parseUnitData ["usable"];
		return result;
	}

	/// <summary>
	/// Converts the achievement array, storing category uppercased and progress as float goal and
	/// quantity.
	/// </summary>
	private static List<Constains.achievementStruct> parseArchievementList (JSONNode parseText)
	{
		List<Constains.achievementStruct> list = new List<Constains.achievementStruct> ();
		for (int i = 0; i < parseText.Count; i++) {
			Constains.achievementStruct item = new Constains.achievementStruct ();
			item.code = parseText [i] ["code"];
			item.achieve_id = int.Parse (parseText [i] ["achievement_id"]);
			item.category = parseText [i] ["category"];
			item.category = item.category.ToUpper ();
			item.name = parseText [i] ["name"];
			item.description = parseText [i] ["description"];
			item.reward_type = parseText [i] ["reward_type"];
			item.reward = int.Parse (parseText [i] ["reward"]);
			// item_id is read only for reward type IT; for other reward types it stays at its
			// default.
			if (item.reward_type == "IT") {
				item.item_id = int.Parse (parseText [i] ["item_id"]);
			}
			item.targetPoint = float.Parse (parseText [i] ["goal"]);
			item.userPoint = float.Parse (parseText [i] ["qty"]);
			item.isClear = bool.Parse (parseText [i] ["received"]);
			list.Add (item);
		}
		return list;
	}

	/// <summary>
	/// Converts owned items. For type MA, album_ability is set to a fixed text here instead of
	/// being read, unlike the shop parser, which reads it from the response.
	/// </summary>
	private static List<Constains.itemStruct> parseItemList (JSONNode itemData)
	{
		List<Constains.itemStruct> list = new List<Constains.itemStruct> ();
		for (int i = 0; i < itemData.Count; i++) {
			Constains.itemStruct itemStruct = new Constains.itemStruct ();
			itemStruct.item_id = int.Parse (itemData [i] ["item_id"]);
			itemStruct.user_id = int.Parse (itemData [i] ["user_id"]);
			itemStruct.itemDesc = itemData [i] ["description"];
			itemStruct.itemName = itemData [i] ["item_name"];
			itemStruct.itemDesc2 = itemData [i] ["etc"];
			itemStruct.type = itemData [i] ["type"];
			itemStruct.effect = itemData [i] ["effect"];
			itemStruct.quantity = int.Parse (itemData [i] ["quantity"]);
			if (itemStruct.type == "MA") {
				itemStruct.album_ability = "TALENT + 5%";
			}
			list.Add (itemStruct);
		}
		return list;
	}

	/// <summary>
	/// Converts shop entries. The single price field goes to price_gold for GD and to price_cash
	/// for AC; for any other price type, neither price field is set.
	/// </summary>
	private static List<Constains.itemStruct> parseItemShopList (JSONNode itemData)
	{
		List<Constains.itemStruct> list = new List<Constains.itemStruct> ();
		for (int i = 0; i < itemData.Count; i++) {
			Constains.itemStruct itemStruct = new Constains.itemStruct ();
			itemStruct.item_id = int.Parse (itemData [i] ["item_id"]);
			itemStruct.user_id = int.Parse (itemData [i] ["user_id"]);
			itemStruct.shop_item_id = int.Parse (itemData [i] ["shop_item_id"]);
			itemStruct.itemName = itemData [i] ["item_name"];
			itemStruct.itemDesc2 = itemData [i] ["etc"];
			itemStruct.itemDesc = itemData [i] ["description"];
			itemStruct.type = itemData [i] ["type"];
			itemStruct.price_type = itemData [i] ["price_type"];
			itemStruct.album_ability = itemData [i] ["album_ability"];
			itemStruct.cover_price = int.Parse (itemData [i] ["cover_price"]);
			if (itemStruct.price_type == "GD") {
				itemStruct.price_gold = int.Parse (itemData [i] ["price"]);
			} else if (itemStruct.price_type == "AC") {
				itemStruct.price_cash = int.Parse (itemData [i] ["price"]);
			}
			itemStruct.quantity = int.Parse (itemData [i] ["quantity"]);
			itemStruct.bonus = int.Parse (itemData [i] ["bonus"]);
			itemStruct.activity_score = int.Parse (itemData [i] ["activity_score"]);
			itemStruct.onDiscount = bool.Parse (itemData [i] ["on_discount"]);
			list.Add (itemStruct);
		}
		return list;
	}

	/// <summary>
	/// Converts followed users. friends_each_other is true only for the exact text "1". level and
	/// user_ranking use TryParse, so a bad value becomes 0 instead of throwing.
	/// </summary>
	private static List<Constains.friendStruct> parseFriendList (JSONNode parseText)
	{
		List<Constains.friendStruct> list = new List<Constains.friendStruct> ();
		for (int i = 0; i < parseText.Count; i++) {
			Constains.friendStruct friendStruct = new Constains.friendStruct ();
			string text = parseText [i] ["friends_each_other"];
			friendStruct.friends_each_other = ((text == "1") ? true : false);
			friendStruct.id = parseText [i] ["id"];
			int.TryParse (parseText [i] ["level"], out friendStruct.level);
			friendStruct.name = parseText [i] ["name"];
			int.TryParse (parseText [i] ["user_ranking"], out friendStruct.user_ranking);
			friendStruct.representative_card = parseText [i] ["representative_card"];
			friendStruct.description = parseText [i] ["office_description"];
			list.Add (friendStruct);
		}
		return list;
	}

	/// <summary>
	/// Converts active buffs; end_time is parsed as a long and level_limit as an integer.
	/// </summary>
	private static List<Constains.BuffInformationStruct> parseBuffList (JSONNode parseText)
	{
		List<Constains.BuffInformationStruct> list = new List<Constains.BuffInformationStruct> ();
		for (int i = 0; i < parseText.Count; i++) {
			Constains.BuffInformationStruct buffInformationStruct = new Constains.BuffInformationStruct ();
			buffInformationStruct.code = parseText [i] ["code"];
			buffInformationStruct.name = parseText [i] ["name"];
			buffInformationStruct.desc = parseText [i] ["desc"];
			buffInformationStruct.level_limit = int.Parse (parseText [i] ["level_limit"]);
			buffInformationStruct.end_time = long.Parse (parseText [i] ["end_time"]);
			list.Add (buffInformationStruct);
		}
		return list;
	}

	/// <summary>
	/// Builds one attendance record from a single object. login calls it for each attendance_book
	/// entry and for the current attendance.
	/// </summary>
	private static Constains.AttendenceInformationStruct parseAttendenceStruct (JSONNode parseText)
	{
		return new Constains.AttendenceInformationStruct {
			year = int.Parse (parseText ["year"]),
			month = int.Parse (parseText ["month"]),
			count = int.Parse (parseText ["count"]),
			gift = bool.Parse (parseText ["gift"]),
			reward_type = parseText ["reward_type"],
			reward = int.Parse (parseText ["reward"]),
			stamp = bool.Parse (parseText ["stamp"])
		};
	}

	/// <summary>
	/// Converts card tree entries, keeping ids, type and position as text and parsing only the
	/// level bound and the l2d flag.
	/// </summary>
	private static List<Constains.cardtreeStruct> parseCardTreeList (JSONNode parseText)
	{
		List<Constains.cardtreeStruct> list = new List<Constains.cardtreeStruct> ();
		for (int i = 0; i < parseText.Count; i++) {
			Constains.cardtreeStruct cardtreeStruct = new Constains.cardtreeStruct ();
			cardtreeStruct.character_id = parseText [i] ["character_id"];
			cardtreeStruct.card_id = parseText [i] ["card_id"];
			cardtreeStruct.parent_id = parseText [i] ["parent_id"];
			cardtreeStruct.posY = parseText [i] ["y"];
			cardtreeStruct.type = parseText [i] ["type"];
			cardtreeStruct.level_lower_bound = int.Parse (parseText [i] ["level_lower_bound"]);
			cardtreeStruct.l2d = bool.Parse (parseText [i] ["l2d"]);
			list.Add (cardtreeStruct);
		}
		return list;
	}

	/// <summary>
	/// Sets the three event-progress flags; each must be the text true or false for bool.Parse.
	/// </summary>
	private static void parseEventProgress (JSONNode parseData)
	{
		GM.GM.Gamedata.isAuctionInProgress = bool.Parse (parseData ["auction_in_progress"]);
		GM.GM.Gamedata.isItemEventInProgress = bool.Parse (parseData ["item_shop_event_in_progress"]);
		GM.GM.Gamedata.isVoteInProgress = bool.Parse (parseData ["vote_in_progress"]);
	}

	/// <summary>
	/// Rebuilds GM.ac_list from the coin pack array. It then copies the cost and bonus of packs
	/// whose code contains "ia" into Constains.cashAmount and cashBonus, cheapest first.
	/// </summary>
	private static void parseAmusementCoinData (JSONNode parseData)
	{
		GM.ac_list = new List<Constains.AmusementCoin_Struct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.AmusementCoin_Struct amusementCoin_Struct = new Constains.AmusementCoin_Struct ();
			amusementCoin_Struct.code = parseData [i] ["code"].ToString ().ToLower ();
			amusementCoin_Struct.description = parseData [i] ["description"];
			amusementCoin_Struct.cost = int.Parse (parseData [i] ["amusement_cost"]);
			amusementCoin_Struct.bonus = int.Parse (parseData [i] ["bonus"]);
			GM.ac_list.Add (amusementCoin_Struct);
		}
		// Sorting by ascending cost fixes the slot order. Example: costs 1000, 300 and 500 fill
		// cashAmount slots 0 to 2 with 300, 500 and 1000, each bonus moving with its cost. Slots
		// past the filtered count keep their earlier values.
		List<Constains.AmusementCoin_Struct> list = GM.ac_list.FindAll ((Constains.AmusementCoin_Struct x) => x.code.Contains ("ia"));
		list.Sort (delegate (Constains.AmusementCoin_Struct ac1, Constains.AmusementCoin_Struct ac2) {
			return ac1.cost.CompareTo (ac2.cost);
		});
		for (int j = 0; j < list.Count; j++) {
			Constains.cashAmount [j] = list [j].cost;
			Constains.cashBonus [j] = list [j].bonus;
		}
	}

	/// <summary>
	/// Replaces GM.GM.composeResultList with one entry per material, sorted by ascending number,
	/// and writes each number and cost to the debug log.
	/// </summary>
	private static void parseComposeResult (JSONNode parseData)
	{
		GM.GM.composeResultList = new List<Constains.composeResultStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.composeResultStruct item = new Constains.composeResultStruct {
				number = int.Parse (parseData [i] ["number"]),
				exp_up = int.Parse (parseData [i] ["exp_up"]),
				cost = int.Parse (parseData [i] ["cost"]),
				tier_point = int.Parse (parseData [i] ["tier_point"]),
				level_up_f = bool.Parse (parseData [i] ["level_up_f"]),
				breakLimit = bool.Parse (parseData [i] ["breakLimit"]),
				breakLimit_success = bool.Parse (parseData [i] ["breakLimit_success"]),
				breakLimit_fail = bool.Parse (parseData [i] ["breakLimit_fail"]),
				card_id = int.Parse (parseData [i] ["card2_id"]),
				before_exp = int.Parse (parseData [i] ["before_exp"]),
				before_level = int.Parse (parseData [i] ["before_lv"]),
				before_tier = int.Parse (parseData [i] ["before_tier"]),
				before_tier_point = int.Parse (parseData [i] ["before_tiper_point"]),
				after_exp = int.Parse (parseData [i] ["after_exp"]),
				after_level = int.Parse (parseData [i] ["after_lv"]),
				after_tier = int.Parse (parseData [i] ["after_tier"]),
				after_tier_point = int.Parse (parseData [i] ["after_tiper_point"]),
				after_next_exp = int.Parse (parseData [i] ["next_exp"])
			};
			GM.GM.composeResultList.Add (item);
		}
		// Sorting after the loop means response order does not matter. Example: numbers 3, 1, 2
		// are stored as 1, 2, 3.
		GM.GM.composeResultList.Sort (delegate (Constains.composeResultStruct re1, Constains.composeResultStruct re2) {
			return re1.number.CompareTo (re2.number);
		});
		foreach (Constains.composeResultStruct composeResult in GM.GM.composeResultList) {
			CommonFunc.DebugLOG (composeResult.number + " / " + composeResult.cost);
		}
	}

	/// <summary>
	/// Converts messages and sorts them by id in descending order, because msg2 is compared to
	/// msg1. Example: ids 3, 7, 5 become 7, 5, 3.
	/// </summary>
	private static List<Constains.messageStruct> parseMessageList (JSONNode parseData)
	{
		List<Constains.messageStruct> list = new List<Constains.messageStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.messageStruct item = new Constains.messageStruct {
				messageID = int.Parse (parseData [i] ["id"]),
				messageToID = parseData [i] ["to_user_id"],
				messageFromID = parseData [i] ["from_user_id"],
				messageUserName = parseData [i] ["user"] ["name"],
				messageTime = parseData [i] ["created_time"],
				messageText = parseData [i] ["message"],
				messageICON = parseData [i] ["user"] ["representative_card"]
			};
			list.Add (item);
		}
		list.Sort (delegate (Constains.messageStruct msg1, Constains.messageStruct msg2) {
			return msg2.messageID.CompareTo (msg1.messageID);
		});
		return list;
	}

	/// <summary>
	/// Converts gift entries and sorts them by ascending gift_id; gift and item_id must be integer
	/// text.
	/// </summary>
	private static List<Constains.giftStruct> parseGiftList (JSONNode parseData)
	{
		List<Constains.giftStruct> list = new List<Constains.giftStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.giftStruct item = new Constains.giftStruct {
				gift_id = int.Parse (parseData [i] ["gift_id"]),
				gift_type = parseData [i] ["gift_type"],
				gift_description = parseData [i] ["gift_description"],
				gift = int.Parse (parseData [i] ["gift"]),
				gift_name = parseData [i] ["name"],
				createdTime = parseData [i] ["created_time"],
				log_type = parseData [i] ["log_type"],
				item_id = int.Parse (parseData [i] ["item_id"]),
				item_type = parseData [i] ["item_type"]
			};
			list.Add (item);
		}
		list.Sort (delegate (Constains.giftStruct gift1, Constains.giftStruct gift2) {
			return gift1.gift_id.CompareTo (gift2.gift_id);
		});
		return list;
	}

	/// <summary>
	/// Converts collection entries. character_id is card_id with its last two characters removed,
	/// so "20101" gives "201"; a card_id shorter than two characters makes Remove throw.
	/// </summary>
	private static List<Constains.collectionStruct> parseCollectionList (JSONNode parseData)
	{
		List<Constains.collectionStruct> list = new List<Constains.collectionStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.collectionStruct collectionStruct = new Constains.collectionStruct ();
			collectionStruct.card_id = parseData [i] ["card_id"];
			collectionStruct.character_id = collectionStruct.card_id.Remove (collectionStruct.card_id.Length - 2);
			collectionStruct.parent_id = parseData [i] ["parent_id"];
			collectionStruct.artist = parseData [i] ["artist"];
			collectionStruct.cardscript = parseData [i] ["card_description"].ToString ();
			collectionStruct.charscript = parseData [i] ["character_description"];
			collectionStruct.name = parseData [i] ["character_name"];
			collectionStruct.l2d = bool.Parse (parseData [i] ["l2d"]);
			list.Add (collectionStruct);
		}
		return list;
	}

	/// <summary>
	/// Converts scenario entries with their CG lists. A cg_num of 0 or less leaves cgList empty, 1
	/// stores the whole cg text, and larger counts split cg on commas and keep the first cg_num
	/// parts.
	/// </summary>
	private static List<Constains.scenarioStruct> parseScenarioList (JSONNode parseData)
	{
		List<Constains.scenarioStruct> list = new List<Constains.scenarioStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.scenarioStruct scenarioStruct = new Constains.scenarioStruct ();
			scenarioStruct.character_id = parseData [i] ["character_id"];
			scenarioStruct.scene_title = parseData [i] ["scene"];
			scenarioStruct.description = parseData [i] ["description"];
			scenarioStruct.xml_file = parseData [i] ["xml"];
			scenarioStruct.xml_scene = parseData [i] ["xml_scene"];
			scenarioStruct.order = int.Parse (parseData [i] ["order"]);
			scenarioStruct.cg_num = int.Parse (parseData [i] ["cg_num"]);
			scenarioStruct.cgList = new List<string> ();
			if (scenarioStruct.cg_num > 0) {
				string text = parseData [i] ["cg"];
				int num = 0;
				switch (scenarioStruct.cg_num) {
				case 1:
					scenarioStruct.cgList.Add (text);
					break;
				default:
				{
					// Example: cg "a,b,c" with cg_num 2 gives a and b. If there are fewer parts
					// than cg_num, array[num] throws IndexOutOfRangeException.
					string[] array = text.Split (',');
					num = 0;
					while (num < scenarioStruct.cg_num) {
						scenarioStruct.cgList.Add (array [num]);
						num++;
					}
					break;
				}
				}
			}
			list.Add (scenarioStruct);
		}
		return list;
	}

	/// <summary>
	/// Converts costume entries, mapping technic to talent, as parseCardStruct does.
	/// </summary>
	private static List<Constains.costumeStruct> parseCostumeList (JSONNode parseData)
	{
		List<Constains.costumeStruct> list = new List<Constains.costumeStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.costumeStruct costumeStruct = new Constains.costumeStruct ();
			costumeStruct.card_id = parseData [i] ["card_id"];
			costumeStruct.posY = parseData [i] ["y"];
			costumeStruct.ap_cost = int.Parse (parseData [i] ["ap_cost"]);
			costumeStruct.level_lower_bound = int.Parse (parseData [i] ["level_lower_bound"]);
			costumeStruct.talent = int.Parse (parseData [i] ["technic"]);
			costumeStruct.passion = int.Parse (parseData [i] ["passion"]);
			costumeStruct.visual = int.Parse (parseData [i] ["visual"]);
			costumeStruct.l2d = bool.Parse (parseData [i] ["l2d"]);
			list.Add (costumeStruct);
		}
		return list;
	}

	/// <summary>
	/// Converts normal quests and sorts them by ascending normal_id; t, p and v are parsed as
	/// floats.
	/// </summary>
	private static List<Constains.questStruct> parseNormalQuestList (JSONNode parseData)
	{
		CommonFunc.DebugLOG (parseData);
		List<Constains.questStruct> list = new List<Constains.questStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.questStruct item = new Constains.questStruct {
				quest_name = parseData [i] ["quest_name"],
				normal_id = int.Parse (parseData [i] ["normal_id"]),
				ap_cost = int.Parse (parseData [i] ["ap_cost"]),
				difficulty = int.Parse (parseData [i] ["difficulty"]),
				gold = int.Parse (parseData [i] ["gold"]),
				exp = int.Parse (parseData [i] ["exp"]),
				score = int.Parse (parseData [i] ["score"]),
				reward1 = int.Parse (parseData [i] ["reward1"]),
				reward2 = int.Parse (parseData [i] ["reward2"]),
				reward1_type = parseData [i] ["reward1_type"],
				reward2_type = parseData [i] ["reward2_type"],
				t = float.Parse (parseData [i] ["t"]),
				p = float.Parse (parseData [i] ["p"]),
				v = float.Parse (parseData [i] ["v"])
			};
			list.Add (item);
		}
		list.Sort (delegate (Constains.questStruct quest1, Constains.questStruct quest2) {
			return quest1.normal_id.CompareTo (quest2.normal_id);
		});
		return list;
	}

	/// <summary>
	/// Converts rare quests and sorts them by ascending rare_gid. The response field owner feeds
	/// owner_id, and end_time is parsed as a long.
	/// </summary>
	private static List<Constains.questStruct> parseRareQuestList (JSONNode parseData)
	{
		CommonFunc.DebugLOG (parseData);
		List<Constains.questStruct> list = new List<Constains.questStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.questStruct item = new Constains.questStruct {
				quest_name = parseData [i] ["quest_name"],
				rare_gid = int.Parse (parseData [i] ["rare_gid"]),
				total_number = int.Parse (parseData [i] ["total_number"]),
				partic_number = int.Parse (parseData [i] ["partic_number"]),
				owner_id = int.Parse (parseData [i] ["owner"]),
				end_time = long.Parse (parseData [i] ["end_time"]),
				music_id = int.Parse (parseData [i] ["music_id"]),
				difficulty = int.Parse (parseData [i] ["difficulty"]),
				gold = int.Parse (parseData [i] ["gold"]),
				exp = int.Parse (parseData [i] ["exp"]),
				clear_score = int.Parse (parseData [i] ["clear_score"]),
				score = int.Parse (parseData [i] ["score"]),
				rewardB = int.Parse (parseData [i] ["rewardB"]),
				rewardA = int.Parse (parseData [i] ["rewardA"]),
				rewardS = int.Parse (parseData [i] ["rewardS"]),
				rewardB_type = parseData [i] ["rewardB_type"],
				rewardA_type = parseData [i] ["rewardA_type"],
				rewardS_type = parseData [i] ["rewardS_type"],
				t = float.Parse (parseData [i] ["t"]),
				p = float.Parse (parseData [i] ["p"]),
				v = float.Parse (parseData [i] ["v"])
			};
			list.Add (item);
		}
		list.Sort (delegate (Constains.questStruct quest1, Constains.questStruct quest2) {
			return quest1.rare_gid.CompareTo (quest2.rare_gid);
		});
		return list;
	}

	/// <summary>
	/// Converts the quest music list with each song's nested record object, keeping the response
	/// order.
	/// </summary>
	private static List<Constains.questMusicStruct> parseQuestMusicList (JSONNode parseData)
	{
		List<Constains.questMusicStruct> list = new List<Constains.questMusicStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.questMusicStruct item = new Constains.questMusicStruct {
				music_id = int.Parse (parseData [i] ["music_id"]),
				difficulty = int.Parse (parseData [i] ["difficulty"]),
				musicName = parseData [i] ["musicName"],
				free = bool.Parse (parseData [i] ["free"]),
				ch1 = parseData [i] ["ch1"],
				ch2 = parseData [i] ["ch2"],
				ch3 = parseData [i] ["ch3"],
				clearscore = int.Parse (parseData [i] ["clear_score"]),
				record = new Constains.questMusicRecordStruct {
					best_rank = parseData [i] ["record"] ["best_rank"],
					best_score = int.Parse (parseData [i] ["record"] ["best_score"]),
					clear_count = int.Parse (parseData [i] ["record"] ["clear_count"]),
					combo_count = int.Parse (parseData [i] ["record"] ["combo_count"]),
					srank_count = int.Parse (parseData [i] ["record"] ["srank_count"]),
					max_clear_count = int.Parse (parseData [i] ["record"] ["max_clear_count"]),
					max_combo_count = int.Parse (parseData [i] ["record"] ["max_combo_count"]),
					max_srank_count = int.Parse (parseData [i] ["record"] ["max_srank_count"])
				}
			};
			list.Add (item);
		}
		return list;
	}

	/// <summary>
	/// Reads the five alarm counts; each must be integer text.
	/// </summary>
	private static Constains.alarmStruct parseAlaramData (JSONNode parseData)
	{
		return new Constains.alarmStruct {
			newsAlarm = int.Parse (parseData ["news"]),
			giftAlarm = int.Parse (parseData ["gift"]),
			followingAlarm = int.Parse (parseData ["following"]),
			messageAlarm = int.Parse (parseData ["message"]),
			questAlarm = int.Parse (parseData ["quest"])
		};
	}

	/// <summary>
	/// Builds the stage from a play-start object, including its unit and that unit's cards.
	/// </summary>
	private static Constains.stageData parseStageData (JSONNode parseData)
	{
		Constains.stageData result = new Constains.stageData {
			musicStartDelay = float.Parse (parseData ["musicStartDelay"]),
			musicMPB = float.Parse (parseData ["musicMPB"]),
			difficulty = int.Parse (parseData ["difficulty"]),
			musicBPM = int.Parse (parseData ["musicBPM"]),
			musicTotalBeat = int.Parse (parseData ["musicTotalBeat"]),
			noteArray = parseData ["noteArray"],
			noteTypeArray = parseData ["noteTypeArray"]
		};
		// noteType is beat only when the text, with quotes removed, is exactly beat. Any other
		// value, including an absent field, gives time.
		result.noteType = ((!(parseData ["noteType"].ToString ().Replace ("\"", string.Empty) == "beat")) ? Constains.stageData.eNoteType.time : Constains.stageData.eNoteType.beat);
		result.musicName = parseData ["musicName"];
		result.musicFile = parseData ["musicAssetName"];
		result.musicID = parseData ["music_id"];
		result.ch1 = int.Parse (parseData ["ch1"]);
		result.ch2 = int.Parse (parseData ["ch2"]);
		result.ch3 = int.Parse (parseData ["ch3"]);
		result.ch1_bonus = int.Parse (parseData ["ch1_bonus"]);
		result.ch2_bonus = int.Parse (parseData ["ch2_bonus"]);
		result.ch3_bonus = int.Parse (parseData ["ch3_bonus"]);
		// The unit is parsed inline with the same mapping as parseUnitStruct, with member slots 1
		// to 3.
		result.unitData = new Constains.unitStruct {
			user_id = int.Parse (parseData ["unit"] ["user_id"]),
			unit_id = int.Parse (parseData ["unit"] ["unit_id"]),
			unit_pos = int.Parse (parseData ["unit"] ["number"]),
			unit_rank = int.Parse (parseData ["unit"] ["unit_ranking"]),
			popularity = int.Parse (parseData ["unit"] ["popularity"]),
			leader_id = int.Parse (parseData ["unit"] ["leader_id"]),
			memberList = new Dictionary<int, int> ()
		};
		int value = int.Parse (parseData ["unit"] ["member_1"]);
		int value2 = int.Parse (parseData ["unit"] ["member_2"]);
		int value3 = int.Parse (parseData ["unit"] ["member_3"]);
		result.unitData.memberList.Add (1, value);
		result.unitData.memberList.Add (2, value2);
		result.unitData.memberList.Add (3, value3);
		result.unitData.name = parseData ["unit"] ["unit_description"];
		result.unitData.level = int.Parse (parseData ["unit"] ["level"]);
		result.unitData.exp = int.Parse (parseData ["unit"] ["exp"]);
		result.unitData.nextExp = int.Parse (parseData ["unit"] ["next_exp"]);
		result.unitData.usable = parseData ["unit"] ["usable"];
		result.cardData = new List<Constains.cardStruct> ();
		// Each card in unit.card_list goes through parseCardStruct, so the error and item_id
		// shortcut forms apply here too.
		for (int i = 0; i < parseData ["unit"] ["card_list"].Count; i++) {
			result.cardData.Add (parseCardStruct (parseData ["unit"] ["card_list"] [i]));
		}
		return result;
	}

	/// <summary>
	/// Converts banners, keeping target_id, text, type and img as text and parsing only id.
	/// </summary>
	private static List<Constains.bannerStruct> parseBanner (JSONNode parseData)
	{
		List<Constains.bannerStruct> list = new List<Constains.bannerStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.bannerStruct item = new Constains.bannerStruct {
				id = int.Parse (parseData [i] ["id"]),
				target_id = parseData [i] ["target_id"],
				text = parseData [i] ["text"],
				type = parseData [i] ["type"],
				img = parseData [i] ["img"]
			};
			list.Add (item);
		}
		return list;
	}

	/// <summary>
	/// Builds the auction and stores it in GM.GM.auctionInfo, using the two helpers below for
	/// bidders and rewards.
	/// </summary>
	private static void parseAuction (JSONNode parseData)
	{
		Constains.auctionStruct auctionInfo = new Constains.auctionStruct {
			id = int.Parse (parseData ["id"]),
			title = parseData ["title"],
			description = parseData ["description"],
			type = parseData ["auction_type"],
			reward_type = parseData ["reward_type"],
			reward_id = parseData ["reward_id"],
			end_time = long.Parse (parseData ["end_time"]),
			next_refresh_time = long.Parse (parseData ["next_refresh_time"]),
			is_end = bool.Parse (parseData ["is_end"]),
			is_start = bool.Parse (parseData ["is_start"]),
			bidding_type = parseData ["bidding_type"],
			entry_price = int.Parse (parseData ["entry_price"]),
			tax = parseData ["auction_tax"],
			bidders = parseAuctionBidders (parseData ["bidders"]),
			rewards = parseAuctionRewards (parseData ["event_rewards"])
		};
		GM.GM.auctionInfo = auctionInfo;
	}

	/// <summary>
	/// Converts bidders in response order; ranking and bidding_price must be integer text.
	/// </summary>
	private static List<Constains.auctionBidderStruct> parseAuctionBidders (JSONNode parseData)
	{
		List<Constains.auctionBidderStruct> list = new List<Constains.auctionBidderStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.auctionBidderStruct item = new Constains.auctionBidderStruct {
				name = parseData [i] ["name"],
				user_id = int.Parse (parseData [i] ["user_id"]),
				user_icon = parseData [i] ["representative_card"],
				ranking = int.Parse (parseData [i] ["ranking"]),
				bidding_price = int.Parse (parseData [i] ["bidding_price"])
			};
			list.Add (item);
		}
		return list;
	}

	/// <summary>
	/// Converts reward tiers and sorts them by ascending start_rank, so tiers are ordered by the
	/// first rank they cover.
	/// </summary>
	private static List<Constains.auctionRewardStruct> parseAuctionRewards (JSONNode parseData)
	{
		List<Constains.auctionRewardStruct> list = new List<Constains.auctionRewardStruct> ();
		for (int i = 0; i < parseData.Count; i++) {
			Constains.auctionRewardStruct item = new Constains.auctionRewardStruct {
				start_rank = int.Parse (parseData [i] ["start_rank"]),
				end_rank = int.Parse (parseData [i] ["end_rank"]),
				desctiption = parseData [i] ["description"]
			};
			list.Add (item);
		}
		list.Sort (delegate (Constains.auctionRewardStruct rew1, Constains.auctionRewardStruct rew2) {
			return rew1.start_rank.CompareTo (rew2.start_rank);
		});
		return list;
	}

	/// <summary>
	/// Loads the tutorial string table. It finds GM, reads tutorialData.xml from the script.unity3d
	/// bundle, and stores the code and data text of each child of the root element. It must run
	/// before getString is used.
	/// </summary>
	public static void readStringXML ()
	{
		GM = GameObject.FindGameObjectWithTag ("GAMEMASTER").GetComponent<GameManager> ();
		string name = "tutorialData.xml";
		// A new Hashtable is created on every call, so reloading drops all earlier entries.
		stringList = new Hashtable ();
		AssetBundle assetBundle = AssetBundleManager.getAssetBundle ("script.unity3d", 1);
		TextAsset textAsset = assetBundle.Load (name) as TextAsset;
		StringReader textReader = new StringReader (textAsset.text);
		// One character is read and discarded before the XML reader starts, so parsing begins at
		// the second character of the asset text.
		textReader.Read ();
		XmlReader reader = XmlReader.Create (textReader);
		XmlDocument xmlDocument = new XmlDocument ();
		xmlDocument.Load (reader);
		XmlElement documentElement = xmlDocument.DocumentElement;
		XmlNodeList childNodes = documentElement.ChildNodes;
		foreach (XmlNode item in childNodes) {
			string text = string.Empty;
			string text2 = string.Empty;
			XmlNodeList childNodes2 = item.ChildNodes;
			// Only child elements named code and data are used. If either appears more than once,
			// the last one wins.
			foreach (XmlNode item2 in childNodes2) {
				if (item2.Name == "code") {
					text = item2.InnerText;
				} else if (item2.Name == "data") {
					// Literal backslash-n pairs in data become real newlines; other backslash
					// sequences are kept as written.
					text2 = item2.InnerText.Replace ("\\n", "\n");
				}
			}
			// Hashtable.Add throws ArgumentException on a repeated code, so every code in the XML
			// must be unique. A child without a code element keeps the initial key, so two such
			// children collide.
			stringList.Add (text, text2);
		}
	}

	/// <summary>
	/// Returns the stored text for key after logging the key. For a key that is not in stringList,
	/// the Hashtable indexer returns null and the ToString call throws NullReferenceException.
	/// </summary>
	public static string getString (string key)
	{
		CommonFunc.DebugLOG (key);
		return stringList [key].ToString ();
	}
}
