using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The quest list (scene_Quest_main), a normal quest's unit and song (scene_Quest_normal), the event quest
// (scene_Quest_event), the rhythm game (scene_Quest_Game) and its result (scene_Quest_Result).
public class QuestTests : TestHost
{
	quest_main_core questMain;
	quest_normal_core questNormal;
	quest_event_core questEvent;
	quest_rare_core questRare;
	Quest_Game_core game;
	Quest_Game_AutoButton autoButton, startButton;
	Quest_Result_core result;

	public QuestTests() : this(false) { }

	internal QuestTests(bool scenesOnly) : base(scenesOnly)
	{
		Player.LevelLoaded += level => {
			if (level == "scene_Quest_main") BuildQuestMain();
			else if (level == "scene_Quest_normal") BuildQuestNormal();
			else if (level == "scene_Quest_event") BuildQuestEvent();
			else if (level == "scene_Quest_rare") BuildQuestRare();
			else if (level == "scene_Quest_Game_Tutorial") BuildQuestGame(true);
			else if (level == "scene_Quest_Game") BuildQuestGame();
			else if (level == "scene_Quest_Result") BuildQuestResult();
		};
	}

	// ---- helpers ----
	// The digits of the scenes' blank numbers.
	protected override void FillBlankParts(Component c)
	{
		if (c is quest_number || c is Quest_Result_ScoreSet) Fill(c, "numberObject:9", "numberSprite:10");
	}

	// The number a ScoreSet or quest_number shows: its enabled digit sprites, lowest first.
	static int Shown(SpriteRenderer[] digits, Sprite[] sprites)
	{
		int n = 0;
		for (int i = digits.Length - 1; i >= 0; i--)
			if (digits[i].enabled) n = n * 10 + Array.IndexOf(sprites, digits[i].sprite);
		return n;
	}

	JsonObject Row(string table, string key, int id)
	{
		lock (Server.S) return Server.S[table].AsArray().Select(x => x.AsObject()).First(x => IntOf(x[key]) == id);
	}

	// From the quest list: the first normal quest, song 1 and unit 1, tapped as a player does.
	void PickNormalQuest()
	{
		OpenScene("scene_Quest_main", () => questMain != null);
		Host.Tap(questMain.normalQuests[0]);
		Assert.True(Run(() => questNormal != null && !GM.loadingScreen.activeSelf));
		Host.Tap(GameObject.Find("Musics/1"));
		Assert.True(Run(() => questNormal.unitSpot.position.x == 0 && !GM.loadingScreen.activeSelf));
		Host.Tap(questNormal.unitObjects[0].gameObject);
	}

	// Song 1's chart replaced by the stand-in's state, as a server would serve another stage.
	void SetChart(string notes, string types, int beats)
	{
		lock (Server.S) {
			JsonObject stage = Server.S["stages"][0].AsObject();
			stage["noteArray"] = notes;
			stage["noteTypeArray"] = types;
			stage["musicTotalBeat"] = beats;
		}
	}

	// Steps until the song is at time t, then taps the button there.
	void TapAt(Quest_Game_Button button, float t)
	{
		StepTo(t);
		Host.Tap(button.gameObject);
	}

	// A normal quest on this chart, logged in, picked and started by its button, until the game takes taps.
	void PlayChart(string notes, string types, int beats)
	{
		SetChart(notes, types, beats);
		LogInAsSeededUser();
		PickNormalQuest();
		Assert.True(Run(() => game != null && startButton.gameObject.activeSelf));
		Host.Tap(startButton.gameObject);
		Assert.True(Run(() => game.buttonL.GetComponent<BoxCollider>().enabled));
	}

	// Presses the button at time t and holds it until time t2.
	void HoldAt(Quest_Game_Button button, float t, float t2)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(button.transform.position);
		StepTo(t);
		Input.SetMouse(at, true);
		Player.Step();
		StepTo(t2);
		Input.SetMouse(at, false);
		Player.Step();
	}

	void StepTo(float t)
	{
		AudioSource song = game.GetComponent<AudioSource>();
		Assert.True(song.time < t);
		Assert.True(Run(() => song.time + Player.frameTime >= t));
		Player.frameTime = t - song.time;
		Player.Step();
		Player.frameTime = 1f / 60f;
	}

	// A beat of the chart in seconds of the song, as the README's chart format gives it.
	float BeatTime(float beat)
	{
		Constains.stageData stage = GM.GM.Gamedata.nowPlayStage;
		return GM.GM.Gamedata.deviceDelay + 2 * stage.musicStartDelay + beat * stage.musicMPB;
	}

	int Combo() { return game.comboTextObjectSet[3].color.a == 0 ? 0 : Array.IndexOf(game.comboTextSpriteSet, game.comboTextObjectSet[3].sprite); }
	int HP() { return game.hpObjectSet.Count(h => h.sprite == game.hpSpriteSet[1]); }

	// ---- scene builders ----
	void BuildQuestMain()
	{
		GameObject go = new GameObject("Quest");
		go.SetActive(false);
		questMain = go.AddComponent<quest_main_core>();
		questMain.normalQuestBar = Host.Add<Transform>(go, "NormalBar");
		questMain.normalQuests = new GameObject[3];
		for (int i = 0; i < 3; i++)
			questMain.normalQuests[i] = Fill(Button<quest_object_core>(go, "questNormalObject_" + (i + 1), Vector3.zero), "normal_quest_banner",
				"normal_apNumber", "normal_goldNumber", "normal_expNumber", "normal_scNumber").gameObject;
		quest_object_core ev = Fill(Button<quest_object_core>(go, "Event", new Vector3(0, -40, 0)), "event_questImage", "event_dayNumber",
			"event_hourNumber", "event_minuteNumber", "event_secondNumber", "event_dayDesc", "eventColons:2");
		ev.questType = quest_object_core.type.eventQuest;
		questMain.eventQuestObject = ev.gameObject;
		questMain.rareQuestSpot = Host.Add<BoxCollider>(go, "RareSpot").transform;
		questMain.rareQuestSpot.gameObject.AddComponent<SmoothMove>();
		quest_object_core rare = Fill(PrefabButton<quest_object_core>("rareQuest", new Vector3(100, 100, 1)), "rare_musicIcon", "rare_leaderUserText", "rare_leaderIcon",
			"titleText", "rare_musicText", "rare_difficulty", "difficultySprites:3", "rare_successRatioNumber", "rare_difficultyStar",
			"difficultyStarPoint", "rare_dayNumber", "rare_hourNumber", "rare_minuteNumber", "rare_secondNumber", "rare_dayDesc", "rareColons:2");
		rare.questType = quest_object_core.type.rareQuest;
		questMain.rareQuestObjectPrefab = rare.gameObject;
		questMain.rareQuestGetButton = Host.Add<Transform>(go, "RareGet").gameObject;
		questMain.rareQuestCostNumber = (quest_number)Blank(typeof(quest_number), go, "RareCost");
		questMain.barControl = Fill(Host.Add<characterList_barControl>(go, "Bar"), "barObject", "barTop", "barMiddle", "barBottom");
		questMain.barControl.barObject.transform.position = new Vector3(0, 200, 0);
		questMain.barControl.listObject = questMain.rareQuestSpot;
		go.SetActive(true);
	}

	void BuildQuestNormal()
	{
		GameObject go = new GameObject("Quest");
		go.SetActive(false);
		questNormal = go.AddComponent<quest_normal_core>();
		questNormal.backScreenMask = Mask(go);
		questNormal.questTop = Fill(Host.Add<quest_normal_top>(go, "Top"), "questTitleText", "musicText", "apNumber", "diffcultyStarPrefab",
			"diffcultyStarSpot", "unitIcon", "musicIcon", "unitNameText", "musicNameText");
		quest_normal_buttonControl bc = Host.Add<quest_normal_buttonControl>(go, "Buttons");
		bc.backButton = Button<quest_button>(go, "Back", new Vector3(470, -280, 0), "back").gameObject;
		bc.cancelButton = Button<quest_button>(go, "Cancel", new Vector3(470, -380, 0), "quest_cancel").gameObject;
		bc.selectAlbumButton = Button<quest_button>(go, "Album", new Vector3(-20, -380, 0), "quest_album_list").gameObject;
		bc.selectUnitButton = Button<quest_button>(go, "UnitList", new Vector3(-20, -280, 0), "quest_unit_list").gameObject;
		bc.startQuestButton = Button<quest_button>(go, "Start", new Vector3(-180, -380, 0), "quest_start").gameObject;
		bc.unitSceneButton = Button<quest_button>(go, "UnitScene", new Vector3(-400, -380, 0), "loadScene").gameObject;
		questNormal.buttonControl = bc;
		questNormal.unitObjects = Units(go, out questNormal.unitSpot);
		questNormal.unitSpot.position = new Vector3(1300, 0, 0);
		questNormal.musicSpot = Host.Add<Transform>(go, "MusicSpot");
		questNormal.musicSpot.position = new Vector3(-300, 300, 0);
		questNormal.musicSelect = Host.Add<quest_normal_music_core>(questNormal.musicSpot.gameObject, "Musics");
		questNormal.musicSelect.gameObject.AddComponent<BoxCollider>();
		questNormal.musicSelect.gameObject.AddComponent<SmoothMove>();
		questNormal.musicSelect.musicObjectPrefab = Fill(PrefabButton<quest_normal_music_object>("music", new Vector3(100, 100, 1)), "musicImage", "selectedSprite",
			"rankObject", "rankSprites:1").gameObject;
		questNormal.pointChargePopup = PointChargePopupPrefab();
		go.SetActive(true);
	}

	// The parts the normal, rare and event quest screens share: the member picker's mask, the list of users (rare and
	// event) and the three unit cards with their members.
	static GameObject Mask(GameObject go)
	{
		GameObject mask = Host.Add<BoxCollider>(go, "backScreenMask").gameObject;
		mask.AddComponent<SpriteRenderer>();
		return mask;
	}

	static Transform PartySpot(GameObject go)
	{
		Transform spot = Host.Add<BoxCollider>(go, "PartySpot").transform;
		spot.gameObject.AddComponent<SmoothMove>();
		spot.position = new Vector3(1000, 100, 0);
		return spot;
	}

	quest_unit_object[] Units(GameObject go, out Transform spot)
	{
		spot = Host.Add<Transform>(go, "UnitSpot");
		quest_unit_object[] units = new quest_unit_object[3];
		for (int i = 0; i < 3; i++)
			units[i] = UnitObject(spot.gameObject, i);
		return units;
	}

	quest_unit_object UnitObject(GameObject parent, int i)
	{
		quest_unit_object u = Fill(Button<quest_unit_object>(parent, "UnitObject" + (i + 1), new Vector3(-300 + 300 * i, -100, 0)), "unitNameText",
			"leaderSkillNameText", "leaderSkillDescText", "statusSprites:3", "mentalSprites:3", "statusSprite", "mentalMaxSprite", "selectedSprite",
			"mentalNumber", "costNumber", "passionNumber", "talentNumber", "visualNumber");
		u.unitMembers = new quest_unit_member[3];
		for (int m = 0; m < 3; m++) {
			quest_unit_member member = Fill(Button<quest_unit_member>(u.gameObject, "Member" + m, new Vector3(-80 + 80 * m, 60, 0)),
				"memberIcon", "lowMental", "memberDesc");
			member.conversationButton = Host.Add<BoxCollider>(member.gameObject, "Conversation").gameObject;
			member.produceButton = Host.Add<BoxCollider>(member.gameObject, "Produce").gameObject;
			member.unit = u;
			u.unitMembers[m] = member;
		}
		return u;
	}

	void BuildQuestEvent()
	{
		GameObject go = new GameObject("Quest");
		go.SetActive(false);
		questEvent = go.AddComponent<quest_event_core>();
		questEvent.backScreenMask = Mask(go);
		questEvent.partySpot = PartySpot(go);
		questEvent.unitObjects = Units(go, out questEvent.unitSpot);
		questEvent.questTop = Fill(Host.Add<quest_event_top>(go, "Top"), "questTitleText", "questDescText", "mesaureText", "pointIcon",
			"myScoreNumber", "myRankNumber", "rankSprite", "plusSprite", "norankSprite", "ratioTalentNumber", "ratioPassionNumber",
			"ratioVisualNumber", "diffcultyStarPrefab", "diffcultyStarSpot", "musicIcon", "timeDayNumber", "timeHourNumber",
			"timeMinuteNumber", "timeSecondNumber", "refreshHourNumber", "refreshMinuteNumber", "refreshSecondNumber", "dayDesc", "colons:2");
		GameObject rank = Player.NewPrefab("rankObject");
		Fill(rank.AddComponent<quest_event_rankObject>(), "partyNameText", "userIcon", "partyDescSprite", "partyPointNumber", "partyOrderNumber");
		questEvent.partyObjectPrefab = rank;
		questEvent.startGameButton = Button<quest_button>(go, "Start", new Vector3(-20, -280, 0), "quest_start").gameObject;
		questEvent.rankingButton = Button<quest_button>(go, "Ranking", new Vector3(200, -280, 0), "quest_unit_list").gameObject;
		questEvent.cancelButton = Button<quest_button>(go, "Cancel", new Vector3(470, -280, 0), "back").gameObject;
		go.SetActive(true);
	}

	void BuildQuestRare()
	{
		GameObject go = new GameObject("Quest");
		go.SetActive(false);
		questRare = go.AddComponent<quest_rare_core>();
		questRare.backScreenMask = Mask(go);
		questRare.partySpot = PartySpot(go);
		questRare.unitObjects = Units(go, out questRare.unitSpot);
		questRare.questTop = Fill(Host.Add<quest_rare_top>(go, "Top"), "questTitleText", "partyCurrentNumber", "partyTotalNumber", "totalPointNumber",
			"earnedPointNumber", "successRatioNumber", "successRatioGuage", "ratioTalentNumber", "ratioPassionNumber", "ratioVisualNumber",
			"diffcultyStarPrefab", "diffcultyStarSpot", "rankIcon", "rankSprites:6", "musicIcon", "timeDayNumber", "timeHourNumber",
			"timeMinuteNumber", "timeSecondNumber", "dayDesc", "colons:2");
		GameObject party = Player.NewPrefab("party");
		party.AddComponent<SpriteRenderer>();
		Fill(party.AddComponent<quest_rare_partyObject>(), "partyNameText", "userIcon", "partyDescSprite", "leaderPointNumber", "partyPointNumber", "partyOrderNumber");
		questRare.partyObjectPrefab = party;
		quest_rare_buttonControl bc = Host.Add<quest_rare_buttonControl>(go, "Buttons");
		bc.cancelButton = Button<quest_button>(go, "Cancel", new Vector3(470, -280, 0), "back").gameObject;
		bc.nextStepButton = Button<quest_button>(go, "Next", new Vector3(-180, -380, 0), "quest_rare_next_step").gameObject;
		bc.unitSelectButton = Button<quest_button>(go, "UnitSelect", new Vector3(-20, -280, 0), "quest_unit_list").gameObject;
		bc.startQuestButton = Button<quest_button>(go, "Start", new Vector3(-20, -380, 0), "quest_start").gameObject;
		questRare.buttonControl = bc;
		go.SetActive(true);
	}

	void BuildQuestGame(bool tutorial = false)
	{
		GameObject go = new GameObject("game_core");
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		game = tutorial ? go.AddComponent<Quest_Game_core_tutorial>() : go.AddComponent<Quest_Game_core>();
		if (tutorial) {
			Quest_Game_core_tutorial t = (Quest_Game_core_tutorial)game;
			t.tutorialPopupPrefabSet = new GameObject[2];
			for (int i = 0; i < 2; i++) {
				t.tutorialPopupPrefabSet[i] = Player.NewPrefab("tutorialPopup" + i);
				Button<Quest_Game_Tutorial_Popup>(t.tutorialPopupPrefabSet[i], "Close", new Vector3(0, 200, 0));
			}
			t.tutorialPopupTime = new float[] { 3, 6 };
		}
		Fill(game, "noteL", "noteR", "noteHitArea1L", "noteHitArea2L", "noteHitArea1R", "noteHitArea2R", "musicSeekBar", "musicNameObject",
			"charObject", "charAnimManager", "introBackground:2", "introMusicAlbum", "introAutoButton", "introAutoButtonSpriteSet:2",
			"introTextSet:6", "comboTextObjectSet:4", "comboTextSpriteSet:10", "scoreTextObjectSet:9", "scoreTextSpriteSet:11",
			"hpObjectSet:10", "hpSpriteSet:2");
		game.noteL.position = new Vector3(-100, 0, 0);
		game.noteR.position = new Vector3(100, 0, 0);
		game.mobObject = Host.Add<Quest_Game_Mob>(go, "Mob").gameObject;
		game.buttonL = GameButton(go, "buttonL", new Vector3(-250, -400, 0));
		game.buttonR = GameButton(go, "buttonR", new Vector3(250, -400, 0));
		game.introObject = Host.Add<Transform>(go, "Intro").gameObject;
		Host.Add<Transform>(game.introObject, "introPopup");
		autoButton = Button<Quest_Game_AutoButton>(game.introObject, "Auto", new Vector3(-100, -200, 0), "Auto");
		Fill(autoButton, "autoButtonSprite:2").QGC = game;
		startButton = Button<Quest_Game_AutoButton>(game.introObject, "StartGame", new Vector3(100, -200, 0), "StartGame");
		startButton.QGC = game;
		startButton.gameObject.SetActive(false);
		game.introStartButtonObject = startButton.gameObject;

		// A note: its image (child 0) on the lane's wheel, 400 above the lane centre before the lane turns; no
		// double line of its own (an empty array, as the engine keeps an unset one).
		GameObject notePrefab = Player.NewPrefab("note");
		Quest_Game_Note note = Fill(notePrefab.AddComponent<Quest_Game_Note>(), "noteImage:1", "specialSprite");
		note.noteImage[0].transform.localPosition = new Vector3(0, 400, 0);
		note.doubleLineImage = new SpriteRenderer[0];
		game.rhythmNotePrefabSet = new GameObject[] { notePrefab, notePrefab };
		GameObject line = Player.NewPrefab("doubleLine");
		Fill(line.AddComponent<Quest_Game_DoubleLine>(), "doubleLineImage:1");
		game.rhythmNoteDoubleLinePrefab = line;
		game.rhythmTextPrefabSet = new GameObject[4];
		string[] judgements = { "perfect", "great", "good", "bad" };
		for (int i = 0; i < 4; i++) {
			game.rhythmTextPrefabSet[i] = Player.NewPrefab(judgements[i]);
			game.rhythmTextPrefabSet[i].AddComponent<Quest_Game_Text>();
		}
		GameObject sd = Player.NewPrefab("sdChar");
		Fill(sd.AddComponent<Quest_Game_SDChar>(), "bodyObj", "effectFrontObj", "effectFront2Obj", "effectBackObj", "animator", "sd_char:20", "sd_effects:16");
		game.SDcharacterPrefab = sd;
		GameObject counter = Player.NewPrefab("counter");
		Fill(counter.AddComponent<Quest_Game_Counter>(), "counterNumberSprite:4", "counterSpriteRenderer");
		game.counterPrefab = counter;
		GameObject over = Player.NewPrefab("gameover");
		Button<Quest_Game_GameoverButton>(over, "Resume", new Vector3(-100, 100, 0), "Resume");
		Button<Quest_Game_GameoverButton>(over, "Cancel", new Vector3(100, 100, 0), "Cancel");
		game.gameoverPrefab = over;
		go.SetActive(true);
	}

	Quest_Game_Button GameButton(GameObject parent, string func, Vector3 pos)
	{
		Quest_Game_Button b = Fill(Host.Button<Quest_Game_Button>(parent, func, pos), "buttonOn", "hitEffect", "hitStarEffect", "hitLongEffect",
			"clickEffect", "buttonClickSound", "buttonLongSound");
		b.menuFunc = func;
		b.QGC = parent.GetComponent<Quest_Game_core>();
		return b;
	}

	void BuildQuestResult()
	{
		GameObject go = new GameObject("Result");
		go.SetActive(false);
		result = Fill(go.AddComponent<Quest_Result_core>(), "scoreNumberSprite:10", "gameObjSet:5", "scoreObjSet:3", "rewardObjSet:3",
			"totalScoreObj", "fullcombo", "unitObject", "rewardObject", "rankSpriteRenderer");
		result.rankSprite = "SABCDF".Select(r => new Sprite { name = "ui_result_rank_" + r }).ToArray();
		result.backgroundPrefab = new GameObject[] { Player.NewPrefab("success"), Player.NewPrefab("fail") };
		GameObject chara = Player.NewPrefab("character");
		chara.AddComponent<SpriteRenderer>();
		chara.AddComponent<CommonCharacter>();
		result.commonCharPrefab = chara;
		GameObject member = Player.NewPrefab("member");
		Fill(member.AddComponent<Quest_Result_Character>(), "charIcon", "levelNumber", "expBar", "levelUpMark");
		result.memberPrefab = member;
		GameObject reward = Player.NewPrefab("reward");
		Host.Add<SpriteRenderer>(reward, "icon");
		result.itemRewardPrefab = reward;
		go.SetActive(true);
	}

	// ---- tests ----
	// The list, a normal quest, its song and unit picked by taps, the game in auto play, the result posted and shown.
	[Fact]
	public void NormalQuestRunsFromTheListThroughAutoPlayToTheResult()
	{
		LogInAsSeededUser();
		PickNormalQuest();
		Assert.True(Run(() => game != null && startButton.gameObject.activeSelf));
		Assert.Equal(25, IntOf(Row("users", "id", 1)["action_point"]));
		Host.Tap(autoButton.gameObject);
		Host.Tap(startButton.gameObject);
		Assert.True(Run(() => result != null));

		// Auto play hits every note and long-note end on time: 15 perfect of the chart's 15.
		Constains.questGameResult played = GM.GM.Gamedata.questResult.gameResult;
		Assert.Equal(new[] { 15, 0, 0, 0, 15 }, new[] { played.perfect, played.great, played.good, played.bad, played.maxcombo });
		Dictionary<string, string> sent = Server.Posts.Last(p => p.Key == "quest/result/normal").Value;
		Assert.Equal(new[] { (played.score + played.extra).ToString(), "15", "0", "0", "0", "True" },
			new[] { sent["score"], sent["perfect"], sent["great"], sent["good"], sent["bad"], sent["full_combo"] });

		// The screen counts up to the stand-in's answer: its gold, exp and sc, the rank it recorded, the members' levels.
		Assert.True(Run(() => Shown(result.rewardObjSet[2]) == 5));
		JsonObject record;
		lock (Server.S) record = Server.S["quests"]["records"].AsArray()[0].AsObject();
		Assert.Equal(played.score, IntOf(record["best_score"]));
		Assert.Equal(new[] { 15, 0, 0, 0, 15 }, result.gameObjSet.Select(Shown));
		Assert.Equal(new[] { played.score, played.extra, played.chara, played.score + played.extra + played.chara },
			result.scoreObjSet.Concat(new[] { result.totalScoreObj }).Select(Shown));
		Assert.Equal(new[] { 300, 30, 5 }, result.rewardObjSet.Select(Shown));
		Assert.Equal(50300, IntOf(Row("users", "id", 1)["gold"]));
		Assert.Equal("ui_result_rank_" + (string)record["best_rank"], result.rankSpriteRenderer.sprite.name);
		Quest_Result_Character[] members = result.unitObject.GetComponentsInChildren<Quest_Result_Character>();
		Assert.Equal(3, members.Length);
		Assert.Equal(new[] { 1, 2, 3 }.Select(id => IntOf(Row("user_cards", "id", id)["level"])).OrderBy(l => l),
			members.Select(m => Shown(m.levelNumber)).OrderBy(l => l));
		Assert.Equal(1, result.rewardObject.transform.childCount);
		Assert.True(Run(() => Application.loadedLevelName == "scene_Quest_main"));
	}

	static int Shown(Quest_Result_ScoreSet s) { return Shown(s.numberObject, s.numberSprite); }

	// Judgement by timing: inside a quarter beat perfect, a third great, a half good, a beat bad; a tap further off
	// does nothing and the note passes as a miss. Great keeps the combo, good ends it, bad and a miss cost one HP.
	[Fact]
	public void TapsAtEachTimingWindowsEdgeAreJudgedPerfectGreatGoodBad()
	{
		PlayChart("L4,L8,L12,L16,L20,L24,L28,L32,L36,L38", "Normal,Normal,Normal,Normal,Normal,Normal,Normal,Normal,LongStart,LongEnd", 42);
		float mpb = GM.GM.Gamedata.nowPlayStage.musicMPB;
		// early (+) or late (-) by a share of the beat (0.5 s): just inside and just outside each window's edge
		float[] offsets = { 0.23f, -0.27f, 0.32f, -0.35f, 0.48f, -0.52f, 0.98f, 1.02f };
		string[] judged = { "perfect", "great", "great", "good", "good", "bad", "bad", null };
		int[] combo = { 1, 2, 3, 0, 0, 0, 0, 0 };
		int[] hp = { 10, 10, 10, 10, 10, 9, 8, 8 };
		for (int i = 0; i < offsets.Length; i++) {
			TapAt(game.buttonL, BeatTime(4 + 4 * i) - offsets[i] * mpb);
			Player.Step();
			foreach (string j in new[] { "perfect", "great", "good", "bad" })
				Assert.Equal(j == judged[i], GameObject.Find(j + "(Clone)") != null);
			Assert.Equal(combo[i], Combo());
			Assert.Equal(hp[i], HP());
		}
		// the last tap was more than a beat early: the note passes a beat late as a miss
		Assert.True(Run(() => HP() == 7));
		Assert.Equal(0, Combo());
		// a long note held from its start to its end: each end judged on time
		HoldAt(game.buttonL, BeatTime(36), BeatTime(38));
		Player.Step();
		Assert.NotNull(GameObject.Find("perfect(Clone)"));
		Assert.Equal(2, Combo());
		Assert.True(Run(() => result != null));
		Dictionary<string, string> sent = Server.Posts.Last(p => p.Key == "quest/result/normal").Value;
		Assert.Equal(new[] { "3", "2", "2", "3", "False" }, new[] { sent["perfect"], sent["great"], sent["good"], sent["bad"], sent["full_combo"] });
	}

	// A release is judged only while a long note is held: the release of a plain tap, with a long note's end within a
	// beat, leaves the next plain note to its own tap.
	[Fact]
	public void ReleasingAPlainTapLeavesTheNextNoteToItsOwnTap()
	{
		PlayChart("L4,L4.25,L4.5,L4.75", "Normal,Normal,LongStart,LongEnd", 8);
		TapAt(game.buttonL, BeatTime(4));
		Player.Step();
		Assert.Equal(1, Combo());
		TapAt(game.buttonL, BeatTime(4.25f));
		Player.Step();
		Assert.Equal(2, Combo());
		Assert.Equal(10, HP());
	}

	// Every note missed: HP runs out, the game stops under the game-over screen; continuing pays the stand-in its
	// prizms, fills HP and plays on to the end.
	[Fact]
	public void GameOverContinuesForPrizmsAndPlaysOn()
	{
		LogInAsSeededUser();
		PickNormalQuest();
		Assert.True(Run(() => game != null && startButton.gameObject.activeSelf));
		Host.Tap(startButton.gameObject);
		Assert.True(Run(() => GameObject.Find("gameover(Clone)") != null));
		AudioSource song = game.GetComponent<AudioSource>();
		Assert.Equal(0, HP());
		Assert.False(song.isPlaying);
		Host.Tap(GameObject.Find("gameover(Clone)/Resume"));
		CommonPopupCore popup = Popup();
		Assert.Equal("quest_game_resume", popup.buttonAccept.GetComponent<CommonPopupButton>().menuFunc);
		Host.Tap(popup.buttonAccept);
		Assert.True(Run(() => song.isPlaying));
		Assert.Null(GameObject.Find("gameover(Clone)"));
		Assert.Contains(Server.Posts, p => p.Key == "quest/play/continue");
		Assert.Equal(95, IntOf(Row("users", "id", 1)["amusement_coin"]));
		Assert.Equal(10, HP());
		Assert.True(Run(() => result != null));
		// song 1's 15 entries: 13 notes, each long note one miss from its start to its end
		Dictionary<string, string> sent = Server.Posts.Last(p => p.Key == "quest/result/normal").Value;
		Assert.Equal(new[] { "0", "13" }, new[] { sent["perfect"], sent["bad"] });
	}

	// A play that misses the clear score after one that made it: the result screen shows no rewards and no rank,
	// though the game's result still holds the earlier clear's.
	[Fact]
	public void FailedPlayAfterAClearShowsNoRewards()
	{
		LogInAsSeededUser();
		PickNormalQuest();
		Assert.True(Run(() => game != null && startButton.gameObject.activeSelf));
		Host.Tap(autoButton.gameObject);
		Host.Tap(startButton.gameObject);
		Assert.True(Run(() => result != null));
		Assert.True(Run(() => Shown(result.rewardObjSet[2]) == 5));
		Assert.True(Run(() => Application.loadedLevelName == "scene_Quest_main"));

		SetChart("L4,R5,L6,R7", "Normal,Normal,Normal,Normal", 12);
		PickNormalQuest();
		Assert.True(Run(() => game != null && startButton.gameObject.activeSelf));
		Host.Tap(startButton.gameObject);
		Assert.True(Run(() => result != null));
		Assert.Equal("0", Server.Posts.Last(p => p.Key == "quest/result/normal").Value["score"]);
		Assert.False(GM.GM.Gamedata.questResult.success);
		Assert.True(Run(() => result.nowPhase == Quest_Result_core.resultPhase.reward));
		Assert.True(Run(() => result.nowPhase == Quest_Result_core.resultPhase.none));
		Assert.NotNull(GameObject.Find("fail(Clone)"));
		Assert.Equal(0, result.rewardObject.transform.childCount);
		Assert.Equal(4, Shown(result.gameObjSet[3]));
		Assert.Equal(new[] { 0, 0, 0 }, result.rewardObjSet.Select(Shown));
		Assert.Null(result.rankSpriteRenderer.sprite);
	}

	// With less AP than the quest costs, the start shows the AP charge popup and asks the stand-in nothing.
	[Fact]
	public void TooLittleApOpensTheChargePopupInsteadOfPlaying()
	{
		lock (Server.S) Server.S["users"][0]["action_point"] = 3;
		LogInAsSeededUser();
		PickNormalQuest();
		WaitForPopup();
		Run(() => false, 30);
		Assert.NotNull(Popup().GetComponent<CommonPointChargePopup>());
		Assert.Equal("scene_Quest_normal", Application.loadedLevelName);
		Assert.DoesNotContain(Server.Posts, p => p.Key == "quest/play/normal");
		Assert.Equal(3, IntOf(Row("users", "id", 1)["action_point"]));
	}

	// The event banner of the list opens the event quest; its ranking lists the stand-in's high rankers in order,
	// and the header the user's own points and rank.
	[Fact]
	public void EventQuestRankingShowsTheStandInsRankers()
	{
		lock (Server.S) Server.S["quests"]["event"][0]["points"].AsArray().Add(new JsonObject { ["user_id"] = 1, ["point"] = 4000 });
		LogInAsSeededUser();
		OpenScene("scene_Quest_main", () => questMain != null);
		Assert.True(questMain.eventQuestObject.activeSelf);
		Host.Tap(questMain.eventQuestObject);
		Assert.True(Run(() => questEvent != null && !GM.loadingScreen.activeSelf && questEvent.partySpot.childCount == 3));
		Host.Tap(questEvent.rankingButton);
		Assert.True(Run(() => questEvent.partySpot.position.x == -540));
		Assert.Contains(Server.Requests, r => r.StartsWith("GET quest/result/event/all"));
		quest_event_rankObject[] rows = questEvent.partySpot.GetComponentsInChildren<quest_event_rankObject>().OrderByDescending(r => r.transform.position.y).ThenBy(r => r.transform.position.x).ToArray();
		Assert.Equal(new[] { "Friend", "Tester", "Rival" }, rows.Select(r => r.partyNameText.text));
		Assert.Equal(new[] { 5000, 4000, 3000 }, rows.Select(r => Shown(r.partyPointNumber)));
		Assert.Equal(4000, Shown(questEvent.questTop.myScoreNumber));
		Assert.Equal(2, Shown(questEvent.questTop.myRankNumber));
		Assert.Equal("Spring Festival", questEvent.questTop.questTitleText.text);
	}

	static int Shown(quest_number n) { return Shown(n.numberObject, n.numberSprite); }


	// A rare quest from the list: played with a unit, its result goes to the rare path, which keeps the member's score.
	[Fact]
	public void RareQuestPlayKeepsTheMembersScore()
	{
		LogInAsSeededUser();
		OpenScene("scene_Quest_main", () => questMain != null);
		Host.Tap(GameObject.Find("RareSpot/1"));
		Assert.True(Run(() => questRare != null && !GM.loadingScreen.activeSelf));
		Assert.Contains(Server.Requests, r => r.StartsWith("GET quest/result/rare/all"));
		Host.Tap(questRare.unitObjects[0].gameObject);
		Assert.True(Run(() => game != null && startButton.gameObject.activeSelf));
		Assert.Contains(Server.Posts, p => p.Key == "quest/play/rare");
		Host.Tap(autoButton.gameObject);
		Host.Tap(startButton.gameObject);
		Assert.True(Run(() => result != null));
		Dictionary<string, string> sent = Server.Posts.Single(p => p.Key == "quest/result/rare").Value;
		Assert.DoesNotContain(Server.Posts, p => p.Key == "quest/result/normal");
		lock (Server.S) Assert.Equal(sent["score"], Server.S["quests"]["rare"][0]["members"][0]["score"].ToString());
		Assert.True(Run(() => Shown(result.rewardObjSet[1]) == 80));
		Assert.Equal(500, Shown(result.rewardObjSet[0]));
	}

	// A rare quest whose time is over is claimed by a tap on the list: the group's rank (D) gives no reward, and the
	// list is built again without it.
	[Fact]
	public void ExpiredRareQuestIsClaimedFromTheList()
	{
		lock (Server.S) Server.S["quests"]["rare"][0]["end_time"] = 1000;
		LogInAsSeededUser();
		OpenScene("scene_Quest_main", () => questMain != null);
		Player.Step();
		Host.Tap(GameObject.Find("RareSpot/1"));
		WaitForPopup();
		Assert.Equal("scene_Quest_main", Application.loadedLevelName);
		Assert.Contains(Server.Posts, p => p.Key == "quest/result/rare/receive");
		Assert.Equal(StringManager.getString("questRare_7", "D"), PopupText());
		lock (Server.S) Assert.Equal("true", Server.S["quests"]["rare"][0]["members"][0]["received"].ToString());
		Assert.True(Run(() => GameObject.Find("RareSpot/2") != null && GameObject.Find("RareSpot/1") == null));
	}

	// A member short of mental: the start offers the MT item, whose use the stand-in applies before play.
	[Fact]
	public void LowMentalIsRestoredWithAnMtItem()
	{
		lock (Server.S) Server.S["user_cards"][0]["mental"] = 2;
		LogInAsSeededUser();
		PickNormalQuest();
		CommonPopupCore popup = WaitForPopup();
		Assert.Equal("chargeunitmental_normal", popup.buttonAccept.GetComponent<CommonPopupButton>().menuFunc);
		Assert.DoesNotContain(Server.Posts, p => p.Key == "quest/play/normal");
		Host.Tap(popup.buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("questNormal_5")));
		Assert.Contains(Server.Posts, p => p.Key == "user/1/item");
		Assert.Equal(100, IntOf(Row("user_cards", "id", 1)["mental"]));
		lock (Server.S) Assert.Equal(0, IntOf(Server.S["user_items"].AsArray().First(x => IntOf(x["item_id"]) == 3)["quantity"]));
	}

	// The tutorial's rhythm game on the tutorial's own stage: at each step time the game stops under that step's
	// popup until its button is tapped; after the song the tutorial talks (rhythmgame2) before the result.
	[Fact]
	public void TutorialRhythmGameStopsForEachStepAndTalksBeforeTheResult()
	{
		LogInAsSeededUser();
		GM.TM.tutorialScriptEnginePrefab = TutorialEnginePrefab();
		tutorialManager_Network.readStringXML();
		GM.tutorial = true;
		GM.TM.nowPhase = tutorialManager.phase.rhythmgame1;
		// as the tutorial's quest screens do: its quests and its stage, answered from the tutorial's data
		Assert.True(RunToEnd(GM.network(Constains.networkType.getQuests)));
		Assert.True(RunToEnd(GM.network(Constains.networkType.postQuestPlayNormal, "1", "31002")));
		GM.GM.Gamedata.now_select_unit = 1;
		GM.loadScene("scene_Quest_Game_Tutorial");
		Assert.True(Run(() => game is Quest_Game_core_tutorial && startButton.gameObject.activeSelf));
		Host.Tap(startButton.gameObject);
		AudioSource song = game.GetComponent<AudioSource>();
		for (int i = 0; i < 2; i++) {
			Assert.True(Run(() => GameObject.Find("tutorialPopup" + i + "(Clone)") != null));
			Run(() => false, 120);
			Assert.True(game.rhythmGamePause);
			Assert.False(song.isPlaying);
			Assert.Equal(10, HP());
			Host.Tap(GameObject.Find("tutorialPopup" + i + "(Clone)/Close"));
			Assert.True(Run(() => song.isPlaying));
			Assert.Null(GameObject.Find("tutorialPopup" + i + "(Clone)"));
		}
		Assert.True(Run(() => GM.TM.tutorialScriptEngineObject != null));
		Assert.Equal(tutorialManager.phase.rhythmgame2, GM.TM.nowPhase);
		Run(() => false, 60);
		Assert.Equal("scene_Quest_Game_Tutorial", Application.loadedLevelName);
		Host.Tap(GM.TM.tutorialScriptEngineObject);
		Assert.True(Run(() => result != null));
		Assert.Equal(tutorialManager.phase.result, GM.TM.nowPhase);
		Assert.True(GM.GM.Gamedata.questResult.success);
		Assert.Equal(7, GM.GM.Gamedata.questResult.gameResult.bad);
		Assert.DoesNotContain(Server.Posts, p => p.Key.StartsWith("quest/"));
	}
}
