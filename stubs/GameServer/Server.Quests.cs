// The game's server stand-in, quests: quest lists, stages (the charts of the seeded songs), results, rare quests and the event quest.
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server {
	JsonObject Q => S["quests"].AsObject();
	JsonObject Music(long id) => Row("musics", id, "music_id") ?? throw No("No such song.");
	static readonly string[] Members = { "member_1", "member_2", "member_3" };

	// S at 1.5 times the clear score, A at 1.2, B at 1, C at 0.7, D at 0.4, else F
	static string Rank(long score, long clear) => clear <= 0 ? "S" : score >= clear * 3 / 2 ? "S" : score * 10 >= clear * 12 ? "A" : score >= clear ? "B" : score * 10 >= clear * 7 ? "C" : score * 10 >= clear * 4 ? "D" : "F";

	int ClearScore(long musicId, int difficulty) => I(Music(musicId)["levels"].AsArray().FirstOrDefault(l => I(l["difficulty"]) == difficulty)?["clear_score"] ?? throw No("This song has no such difficulty."));

	JsonObject Record(int uid, long musicId, int difficulty, bool add = false) {
		JsonObject rec = Q["records"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => I(x["user_id"]) == uid && L(x["music_id"]) == musicId && I(x["difficulty"]) == difficulty);
		if(rec == null && add) Q["records"].AsArray().Add(rec = new JsonObject { ["user_id"] = uid, ["music_id"] = musicId, ["difficulty"] = difficulty, ["best_rank"] = "F", ["best_score"] = 0, ["clear_count"] = 0, ["combo_count"] = 0, ["srank_count"] = 0 });
		return rec;
	}

	// RAREQ of a rare quest instance
	JsonObject RareJson(JsonObject q) {
		JsonObject o = Clone(q);
		foreach(string k in new[] { "members", "template", "next" }) o.Remove(k);
		JsonArray m = q["members"].AsArray();
		o["partic_number"] = m.Count;
		o["total_score"] = m.Sum(x => I(x["score"]));
		o["group_rank"] = Rank(m.Sum(x => I(x["score"])), I(q["clear_score"]));
		return o;
	}

	JsonObject RareQuest(int gid) => Q["rare"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => I(x["rare_gid"]) == gid) ?? throw No("No such rare quest.");

	JsonObject OpenRare(int owner, int template) {
		JsonObject q = Clone(Q["rare_templates"].AsArray().First(t => I(t["template"]) == template));
		q["rare_gid"] = Q["rare"].AsArray().Select(x => I(x["rare_gid"])).DefaultIfEmpty(0).Max() + 1;
		q["owner"] = owner;
		q["end_time"] = Now + 86400000;
		q["members"] = new JsonArray(new JsonObject { ["user_id"] = owner, ["score"] = 0, ["received"] = false });
		Q["rare"].AsArray().Add(q);
		return q;
	}

	JsonObject EventQuest(int id) => Q["event"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => I(x["event_quest_id"]) == id) ?? throw No("No such event.");

	// takes each member's mental (its ap_cost), remembers the play and answers the STAGE
	JsonObject Play(Req r, string kind, int id, long musicId, int difficulty, JsonNode t, JsonNode p, JsonNode v) {
		JsonObject unit = Rows("units", "user_id", r.Uid).FirstOrDefault(x => I(x["unit_id"]) == r.Int("unit_id")) ?? throw No("No such unit.");
		if(I(unit["member_1"]) == 0) throw No("The unit has no leader.");
		List<JsonObject> cards = Members.Select(k => Row("user_cards", L(unit[k]))).Where(c => c != null).ToList();
		if(cards.Any(c => I(c["mental"]) < I(CardJson(c)["ap_cost"]))) throw No("A member's mental is too low.");
		foreach(JsonObject c in cards) c["mental"] = I(c["mental"]) - I(CardJson(c)["ap_cost"]);
		JsonObject m = Music(musicId), st = Row("stages", musicId, "music_id");
		ClearScore(musicId, difficulty);
		JsonArray plays = Q["plays"].AsArray();
		foreach(JsonNode old in plays.Where(x => I(x["user_id"]) == r.Uid).ToList()) plays.Remove(old);
		plays.Add(new JsonObject { ["user_id"] = r.Uid, ["kind"] = kind, ["id"] = id, ["unit_id"] = I(unit["unit_id"]), ["music_id"] = musicId, ["difficulty"] = difficulty });
		JsonObject o = Clone(st);
		o.Remove("music_id");
		o["musicMPB"] = 60.0 / I(st["musicBPM"]);
		o["difficulty"] = difficulty;
		o["musicName"] = Str(m["musicName"]);
		o["musicAssetName"] = Str(m["musicAssetName"]);
		o["music_id"] = musicId.ToString();
		foreach(string k in new[] { "ch1", "ch2", "ch3", "ch1_bonus", "ch2_bonus", "ch3_bonus" }) o[k] = I(m[k]);
		o["T"] = t.DeepClone(); o["P"] = p.DeepClone(); o["V"] = v.DeepClone();
		o["unit"] = UnitJson(unit, true);
		return Ok(o);
	}

	static JsonObject UserBrief(JsonObject u) => new JsonObject { ["level"] = I(u["level"]), ["max_card_count"] = I(u["max_card_count"]), ["max_action_point"] = I(u["max_action_point"]), ["max_scouting_point"] = I(u["max_scouting_point"]) };

	static bool LevelUp(JsonObject o, int exp) {
		int level = I(o["level"]), e = I(o["exp"]) + exp, before = level;
		while(e >= NextExp(level)) e -= NextExp(level++);
		o["level"] = level; o["exp"] = e;
		return level > before;
	}

	// checks the hash, then on a score at or over the clear score gives gold, exp and sc and levels the user, the unit and its cards
	JsonObject Result(Req r, string kind, Func<JsonObject, JsonObject, JsonObject> grant) {
		JsonObject u = Me(r);
		string fc = r["full_combo"] == "True" ? "1" : "0";
		if(r["hash"] != Md5(r.Uid + r["score"] + r["perfect"] + r["great"] + r["good"] + r["bad"] + fc)) throw No("The result doesn't match its hash.");
		JsonObject play = Q["plays"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => I(x["user_id"]) == r.Uid && Str(x["kind"]) == kind) ?? throw No("No stage in play.");
		Q["plays"].AsArray().Remove(play);
		int score = r.Int("score"), difficulty = I(play["difficulty"]), clear = ClearScore(L(play["music_id"]), difficulty);
		if(score < clear) return Ok(new JsonObject { ["success"] = false });
		string rank = Rank(score, clear);
		JsonObject rec = Record(r.Uid, L(play["music_id"]), difficulty, true);
		if(score > I(rec["best_score"])) { rec["best_score"] = score; rec["best_rank"] = rank; }
		rec["clear_count"] = I(rec["clear_count"]) + 1;
		if(fc == "1") rec["combo_count"] = I(rec["combo_count"]) + 1;
		if(rank == "S") rec["srank_count"] = I(rec["srank_count"]) + 1;
		JsonObject a = UserAchv(r.Uid, 4);
		a["qty"] = I(a["qty"]) + 1;
		JsonObject o = new JsonObject { ["success"] = true, ["questMusic"] = new JsonObject { ["clear_score"] = clear }, ["reward_list"] = new JsonArray(), ["user_before"] = UserBrief(u) };
		JsonObject q = grant(play, o);
		int gold = I(q["gold"]), exp = I(q["exp"]), sc = I(q["sc"]);
		Give(r.Uid, "GD", gold);
		u["scouting_point"] = Math.Min(I(u["max_scouting_point"]), I(u["scouting_point"]) + sc);
		o["user_levelup"] = LevelUp(u, exp);
		JsonObject unit = Rows("units", "user_id", r.Uid).FirstOrDefault(x => I(x["unit_id"]) == I(play["unit_id"])) ?? throw No("No such unit.");
		o["unit_levelup"] = LevelUp(unit, exp);
		foreach(string k in Members) if(Row("user_cards", L(unit[k])) is JsonObject c) AddCardExp(c, exp);
		o["unit_after"] = UnitJson(unit, true);
		o["gold"] = gold; o["exp"] = exp; o["sc"] = sc;
		o["user_after"] = UserBrief(u);
		o[kind == "normal" ? "rank" : "user_rank"] = rank;
		return Ok(o);
	}

	// gives one reward: IT a shop item, CA a card, GD/AC/AP/SC an amount; listed in reward_list
	void Reward(int uid, string type, int id, JsonObject result) {
		if(id == 0) return;
		if(type == "IT") GiveShopItem(uid, Row("shop", id, "shop_item_id"));
		else if(type == "CA") NewCard(uid, id);
		else { Give(uid, type, id); return; }
		result["reward_list"].AsArray().Add(new JsonObject { ["reward_id"] = id.ToString(), ["reward_type"] = type, ["special"] = false });
	}

	partial void RegisterQuestRoutes() {
		Route("GET", @"quest/(\d+)", r => {
			r.Uid = r.Arg(0);
			Me(r);
			return Ok(new JsonObject {
				["normal"] = Q["normal"].DeepClone(),
				["rare"] = ToArray(Q["rare"].AsArray().Select(x => x.AsObject()).Where(q => {
					JsonNode me = q["members"].AsArray().FirstOrDefault(m => I(m["user_id"]) == r.Uid);
					return me != null ? !B(me["received"]) : Follows(r.Uid, L(q["owner"])) && Follows(L(q["owner"]), r.Uid) && q["members"].AsArray().Count < I(q["total_number"]);
				}).Select(RareJson)),
				["event"] = ToArray(Q["event"].AsArray().Select(e => { JsonObject o = Clone(e); o.Remove("points"); return (JsonNode)o; })),
				["rare_cost"] = I(Q["rare_cost"]), ["continue_cost"] = I(Q["continue_cost"]),
				["music_list"] = ToArray(Rows("musics").SelectMany(m => m["levels"].AsArray().Select(l => {
					JsonObject rec = Record(r.Uid, L(m["music_id"]), I(l["difficulty"]));
					JsonObject o = new JsonObject { ["music_id"] = I(m["music_id"]), ["difficulty"] = I(l["difficulty"]), ["musicName"] = Str(m["musicName"]), ["free"] = B(m["free"]),
						["ch1"] = Str(m["ch1"]), ["ch2"] = Str(m["ch2"]), ["ch3"] = Str(m["ch3"]), ["clear_score"] = I(l["clear_score"]),
						["record"] = new JsonObject { ["best_rank"] = rec == null ? "F" : Str(rec["best_rank"]), ["best_score"] = rec == null ? 0 : I(rec["best_score"]),
							["clear_count"] = rec == null ? 0 : I(rec["clear_count"]), ["combo_count"] = rec == null ? 0 : I(rec["combo_count"]), ["srank_count"] = rec == null ? 0 : I(rec["srank_count"]),
							["max_clear_count"] = I(m["max_clear_count"]), ["max_combo_count"] = I(m["max_combo_count"]), ["max_srank_count"] = I(m["max_srank_count"]) } };
					return (JsonNode)o;
				}))) });
		});

		Route("POST", "quest/play/normal", r => {
			JsonObject u = Me(r), q = Q["normal"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => I(x["normal_id"]) == r.Int("normal_id")) ?? throw No("No such quest.");
			JsonObject m = Music(r.Int("music_id"));
			if(!B(m["free"]) && !Rows("user_items", "user_id", r.Uid).Any(x => I(x["item_id"]) == I(m["music_id"]) && I(x["quantity"]) > 0)) throw No("You don't have this song.");
			if(I(u["action_point"]) < I(q["ap_cost"])) throw No("Not enough AP.");
			u["action_point"] = I(u["action_point"]) - I(q["ap_cost"]);
			return Play(r, "normal", I(q["normal_id"]), I(m["music_id"]), I(q["difficulty"]), q["t"], q["p"], q["v"]);
		});
		// a rare quest: a member plays it again; a mutual friend of the owner joins while there is room
		Route("POST", "quest/play/rare", r => {
			Me(r);
			JsonObject q = RareQuest(r.Int("rare_gid"));
			JsonArray members = q["members"].AsArray();
			JsonNode me = members.FirstOrDefault(m => I(m["user_id"]) == r.Uid);
			if(L(q["end_time"]) < Now) throw No("This rare quest is over.");
			if(me != null && B(me["received"])) throw No("You have finished this rare quest.");
			if(me == null) {
				if(!Follows(r.Uid, L(q["owner"])) || !Follows(L(q["owner"]), r.Uid)) throw No("Only the owner's friends can join.");
				if(members.Count >= I(q["total_number"])) throw No("This rare quest is full.");
				members.Add(new JsonObject { ["user_id"] = r.Uid, ["score"] = 0, ["received"] = false });
			}
			return Play(r, "rare", I(q["rare_gid"]), L(q["music_id"]), I(q["difficulty"]), q["t"], q["p"], q["v"]);
		});
		Route("POST", "quest/play/event", r => {
			Me(r);
			JsonObject e = EventQuest(r.Int("event_quest_id"));
			if(B(e["end"])) throw No("The event is over.");
			return Play(r, "event", I(e["event_quest_id"]), L(e["music_id"]), I(e["difficulty"]), e["t"], e["p"], e["v"]);
		});
		Route("POST", "quest/play/continue", r => {
			JsonObject u = Me(r);
			if(!Q["plays"].AsArray().Any(x => I(x["user_id"]) == r.Uid)) throw No("No stage in play.");
			Pay(u, "AC", I(Q["continue_cost"]));
			return Ok(PointJson(u));
		});

		// normal: the quest's gold, exp and sc, reward1 on a clear, reward2 on rank A or S; a rare quest opens by the rare_prob percent
		Route("POST", "quest/result/normal", r => Result(r, "normal", (play, o) => {
			JsonObject q = Q["normal"].AsArray().Select(x => x.AsObject()).First(x => I(x["normal_id"]) == I(play["id"]));
			string rank = Rank(r.Int("score"), I(o["questMusic"]["clear_score"]));
			Reward(r.Uid, Str(q["reward1_type"]), I(q["reward1"]), o);
			if(rank == "S" || rank == "A") Reward(r.Uid, Str(q["reward2_type"]), I(q["reward2"]), o);
			o["rare"] = rnd.Next(100) < I(Q["rare_prob"]);
			if(B(o["rare"])) OpenRare(r.Uid, 1);
			return q;
		}));
		// rare: the member's best score counts towards the group's total
		Route("POST", "quest/result/rare", r => Result(r, "rare", (play, o) => {
			JsonObject q = RareQuest(I(play["id"]));
			JsonNode me = q["members"].AsArray().First(m => I(m["user_id"]) == r.Uid);
			me["score"] = Math.Max(I(me["score"]), r.Int("score"));
			return q;
		}));
		// event: the score adds to the user's event points
		Route("POST", "quest/result/event", r => Result(r, "event", (play, o) => {
			JsonObject e = EventQuest(I(play["id"]));
			JsonArray pts = e["points"].AsArray();
			JsonNode mine = pts.FirstOrDefault(x => I(x["user_id"]) == r.Uid);
			if(mine == null) pts.Add(mine = new JsonObject { ["user_id"] = r.Uid, ["point"] = 0 });
			mine["point"] = I(mine["point"]) + r.Int("score");
			return e;
		}));

		Route("GET", "quest/result/rare/all", r => {
			JsonObject q = RareQuest(r.Int("rare_gid")), o = RareJson(q);
			o["rank"] = o["group_rank"].DeepClone();
			o["T"] = q["t"].DeepClone(); o["P"] = q["p"].DeepClone(); o["V"] = q["v"].DeepClone();
			o["user_list"] = ToArray(q["members"].AsArray().Select(m => {
				JsonObject mu = UserRow(I(m["user_id"]));
				return (JsonNode)new JsonObject { ["name"] = Str(mu["name"]), ["representative_card"] = I(mu["representative_card"]), ["user_id"] = I(m["user_id"]), ["score"] = I(m["score"]) };
			}));
			return Ok(o);
		});
		// a member takes every reward up to the group's rank (B, A, S); a NEXT reward opens the next rare quest for the owner
		Route("POST", "quest/result/rare/receive", r => {
			Me(r);
			JsonObject q = RareQuest(r.Int("rare_gid")), before = RareJson(q);
			JsonNode me = q["members"].AsArray().FirstOrDefault(m => I(m["user_id"]) == r.Uid) ?? throw No("You are not in this rare quest.");
			if(B(me["received"])) throw No("Already received.");
			me["received"] = true;
			string rank = Str(before["group_rank"]);
			bool next = false;
			JsonObject dummy = new JsonObject { ["reward_list"] = new JsonArray() };
			foreach(string g in new[] { "B", "A", "S" }.Take(rank == "S" ? 3 : rank == "A" ? 2 : rank == "B" ? 1 : 0)) {
				if(Str(q["reward" + g + "_type"]) != "NEXT") Reward(r.Uid, Str(q["reward" + g + "_type"]), I(q["reward" + g]), dummy);
				else if(I(q["owner"]) == r.Uid && q["next"] != null) { OpenRare(r.Uid, I(q["next"])); next = true; }
			}
			return Ok(new JsonObject { ["next_quest"] = next ? "true" : "false", ["before_rare_quest"] = before });
		});
		Route("GET", "quest/result/event/all", r => {
			JsonObject u = Me(r), e = EventQuest(r.Int("event_quest_id")), o = Clone(e);
			o.Remove("points"); o.Remove("t"); o.Remove("p"); o.Remove("v");
			o["T"] = e["t"].DeepClone(); o["P"] = e["p"].DeepClone(); o["V"] = e["v"].DeepClone();
			List<JsonObject> ranked = e["points"].AsArray().Select(x => x.AsObject()).OrderByDescending(x => I(x["point"])).ToList();
			JsonObject mine = ranked.FirstOrDefault(x => I(x["user_id"]) == r.Uid);
			o["point"] = mine == null ? 0 : I(mine["point"]);
			o["high_ranker"] = ToArray(ranked.Take(10).Select(x => {
				JsonObject hu = UserRow(I(x["user_id"]));
				return (JsonNode)new JsonObject { ["name"] = Str(hu["name"]), ["representative_card"] = I(hu["representative_card"]), ["user_id"] = I(x["user_id"]), ["point"] = I(x["point"]) };
			}));
			o["my_rank"] = new JsonObject { ["name"] = Str(u["name"]), ["ranking"] = mine == null ? 0 : ranked.IndexOf(mine) + 1, ["point"] = mine == null ? 0 : I(mine["point"]), ["representative_card"] = I(u["representative_card"]) };
			return Ok(o);
		});
	}
}
