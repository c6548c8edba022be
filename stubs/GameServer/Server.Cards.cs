// The game's server stand-in, cards: card list, compose, release, costumes, units, scouts, conversations and voice bundles.
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Server {
	readonly Random rnd = new Random();
	readonly Dictionary<int, (int card, int price)> composeFail = new();		// user -> the card whose last tier-up failed, and the prism price to force it

	// a user card of the caller, else refused
	JsonObject MyCard(Req r, int id) {
		JsonObject c = Row("user_cards", id);
		if(c == null || I(c["user_id"]) != r.Uid) throw No("That card is not yours.");
		return c;
	}

	List<JsonObject> MyCards(Req r, string ids) => (ids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => MyCard(r, int.TryParse(s, out int v) ? v : 0)).ToList();

	bool InUnitOrSecretary(JsonObject c) {
		int uid = I(c["user_id"]), id = I(c["id"]);
		return I(UserRow(uid)["secretary_card_id"]) == id || Rows("units", "user_id", uid).Any(u => new[] { "member_1", "member_2", "member_3" }.Any(k => I(u[k]) == id));
	}

	// the level cap of the card's tier (produce_core.CheckCardLVTire): 10 per tier, 10 more for a special card
	static int LevelCap(JsonObject c) => 10 * I(c["tier"]) + (B(c["is_special"]) ? 10 : 0);

	// adds exp and levels the card up while exp reaches next_exp, up to its level cap
	static void AddCardExp(JsonObject c, int exp) {
		int level = I(c["level"]), cap = LevelCap(c);
		exp += I(c["exp"]);
		while(level < cap && exp >= NextExp(level)) exp -= NextExp(level++);
		c["level"] = level;
		c["exp"] = level >= cap ? Math.Min(exp, NextExp(level) - 1) : exp;
	}

	float Discount(string variable) => float.TryParse(Str(Rows("discounts").FirstOrDefault(d => Str(d["variable"]) == variable)?["value"]), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0;

	JsonObject CostumeJson(JsonObject uc, JsonObject tree) {
		JsonObject c = Clone(uc);
		c["card_id"] = I(tree["card_id"]);
		JsonObject o = CardJson(c);
		return new JsonObject { ["card_id"] = Str(tree["card_id"]), ["y"] = Str(tree["y"]), ["ap_cost"] = I(o["ap_cost"]), ["level_lower_bound"] = I(tree["level_lower_bound"]),
			["technic"] = I(o["technic"]), ["passion"] = I(o["passion"]), ["visual"] = I(o["visual"]), ["l2d"] = B(tree["l2d"]), ["skill_name"] = Str(o["skill_name"]), ["skill_description"] = Str(o["skill_description"]) };
	}

	// the card tree entries of the card's character it has reached the level for
	IEnumerable<JsonObject> Costumes(JsonObject uc) => Rows("card_tree").Where(t => L(t["character_id"]) == L(uc["card_id"]) / 100 && I(t["level_lower_bound"]) <= I(uc["level"]));

	partial void RegisterCardRoutes() {
		Route("GET", "cards", r => { Me(r); return Ok(List(ToArray(Rows("user_cards", "user_id", r.Uid).Select(CardJson)))); });

		// compose: each material in turn gives 50 exp per level and, of the same character, tier points; full tier points try a tier-up
		Route("POST", "card/compose", r => {
			JsonObject u = Me(r), card = MyCard(r, r.Int("user_card_id_A"));
			List<JsonObject> mats = MyCards(r, r["user_card_id_B"]);
			if(mats.Count == 0) throw No("Choose the cards to combine.");
			if(mats.Any(m => m == card) || mats.Distinct().Count() != mats.Count) throw No("A card can't be combined with itself.");
			if(mats.Any(InUnitOrSecretary)) throw No("A card in a unit or the secretary can't be combined.");
			if(mats.Any(m => I(m["tier"]) > I(card["tier"]))) throw No("A material's tier can't be above the card's.");
			int perCard = 500 - (int)(500 * (Discount("ComposeCost") / 100));		// produce_multiSelectPopup_Core: 500 gold per material tier, less the sale
			Pay(u, "GD", mats.Sum(m => I(m["tier"]) * perCard));
			float failProb = Discount("BreakLimitFailProb");
			int upper = I(CardJson(card)["tier_upper_bound"]), n = 0;
			JsonArray list = new JsonArray();
			(int card, int price)? fail = null;
			foreach(JsonObject m in mats) {
				int exp0 = I(card["exp"]), lv0 = I(card["level"]), tier0 = I(card["tier"]), tp0 = I(card["tier_point"]), tpUp = 0;
				bool breakLimit = false, success = false;
				if(L(m["card_id"]) / 100 == L(card["card_id"]) / 100 && tier0 < upper) {
					tpUp = Math.Max(1, I(m["tier"]));
					card["tier_point"] = tp0 + tpUp;
					if(I(card["tier_point"]) >= (int)Math.Pow(2, Math.Max(tier0 - 1, 0))) {
						breakLimit = true;
						success = rnd.NextDouble() * 100 >= failProb;
						if(success) card["tier"] = tier0 + 1;
						card["tier_point"] = 0;
					}
				}
				AddCardExp(card, 50 * I(m["level"]));
				int tier = I(card["tier"]);
				if(breakLimit) fail = success ? null : (I(card["id"]), 10 * (tier + 1));
				list.Add(new JsonObject { ["number"] = ++n, ["exp_up"] = 50 * I(m["level"]), ["cost"] = I(m["tier"]) * perCard, ["tier_point"] = tpUp, ["level_up_f"] = I(card["level"]) > lv0,
					["breakLimit"] = breakLimit, ["breakLimit_success"] = breakLimit && success, ["breakLimit_fail"] = breakLimit && !success, ["card2_id"] = I(m["card_id"]),
					["before_exp"] = exp0, ["before_lv"] = lv0, ["before_tier"] = tier0, ["before_tiper_point"] = tp0,
					["after_exp"] = I(card["exp"]), ["after_lv"] = I(card["level"]), ["after_tier"] = tier, ["after_tiper_point"] = I(card["tier_point"]),
					["next_exp"] = NextExp(I(card["level"])), ["force_breakLimit_ac_price"] = 10 * (tier + 1) });
				Arr("user_cards").Remove(m);
			}
			if(fail == null) composeFail.Remove(r.Uid); else composeFail[r.Uid] = fail.Value;
			JsonObject o = CardJson(card);
			o["list"] = list;
			return Ok(o);
		});
		// pays the prisms to force the tier-up that failed in the last compose
		Route("POST", "card/compose/fail", r => {
			JsonObject u = Me(r);
			if(!composeFail.TryGetValue(r.Uid, out var f)) throw No("No failed tier-up to retry.");
			JsonObject card = MyCard(r, f.card);
			Pay(u, "AC", f.price);
			card["tier"] = I(card["tier"]) + 1;
			card["tier_point"] = 0;
			composeFail.Remove(r.Uid);
			return Ok(CardJson(card));
		});
		// release: 500·2^(tier-1) gold per card and 100 prisms per card of level 60 or more (produce_multiSelectPopup_Core)
		Route("POST", "card/delete", r => {
			JsonObject u = Me(r);
			List<JsonObject> cards = MyCards(r, r["id"]);
			if(cards.Count == 0) throw No("Choose the cards to release.");
			if(cards.Any(InUnitOrSecretary)) throw No("A card in a unit or the secretary can't be released.");
			foreach(JsonObject c in cards.Distinct()) {
				Give(r.Uid, "GD", (int)(500 * Math.Pow(2, I(c["tier"]) - 1)));
				if(I(c["level"]) >= 60) Give(r.Uid, "AC", 100);
				Arr("user_cards").Remove(c);
			}
			return Ok(PointJson(u));
		});
		Route("GET", "card/costumes", r => { JsonObject c = MyCard(r, r.Int("user_card_id")); return Ok(List(ToArray(Costumes(c).Select(t => CostumeJson(c, t))))); });
		Route("POST", "card/envolve", r => {
			JsonObject c = MyCard(r, r.Int("from_user_card_id"));
			if(!Costumes(c).Any(t => I(t["card_id"]) == r.Int("to_card_id"))) throw No("This costume is not open yet.");
			c["card_id"] = r.Int("to_card_id");
			c["first_evolve"] = true;
			return Ok(CardJson(c));
		});
		// units: each "unit_id,pos,name,m1,m2,m3"; pos 0 with no members = no such unit
		Route("POST", "card/unit", r => {
			Me(r);
			foreach(string key in new[] { "unit1", "unit2", "unit3" }) {
				string[] p = (r[key] ?? "").Split(',');
				if(p.Length < 6) throw No("Bad unit.");
				int id = int.Parse(p[0]), pos = int.Parse(p[1]);
				int[] m = p.Skip(p.Length - 3).Select(int.Parse).ToArray();
				foreach(int c in m.Where(c => c != 0)) MyCard(r, c);
				JsonObject unit = Rows("units", "user_id", r.Uid).FirstOrDefault(x => I(x["unit_id"]) == id);
				if(pos == 0 && m.All(c => c == 0)) { if(unit != null) Arr("units").Remove(unit); continue; }
				if(unit == null) Arr("units").Add(unit = new JsonObject { ["user_id"] = r.Uid, ["unit_id"] = id, ["unit_ranking"] = 1, ["popularity"] = 0, ["level"] = 1, ["exp"] = 0, ["usable"] = "true" });
				unit["number"] = pos;
				unit["unit_description"] = string.Join(",", p.Skip(2).Take(p.Length - 5));
				unit["leader_id"] = m[0];
				for(int i = 0; i < 3; i++) unit["member_" + (i + 1)] = m[i];
			}
			return Ok(new JsonObject());
		});

		// scouts: the ones for the user's level, with the free draws left
		Route("GET", "cards/scout", r => {
			int level = I(Me(r)["level"]);
			return Ok(List(ToArray(Rows("scouts").Where(s => I(s["level_lower_bound"]) <= level && level <= I(s["level_upper_bound"])).Select(s => {
				JsonObject o = Clone(s);
				o.Remove("pool"); o.Remove("free_used");
				o["free"] = FreeLeft(s, r.Uid);
				return (JsonNode)o;
			}))));
		});
		// a scout: `number` draws from the pool by weight, paid by free draws first, then by the cost, or by scout tickets (item_id)
		Route("POST", "card", r => {
			JsonObject u = Me(r), s = Rows("scouts").FirstOrDefault(x => Str(x["scout_id"]) == r["scout_id"]) ?? throw No("No such scout.");
			int number = r.Int("number"), level = I(u["level"]);
			if(number < 1 || number > 10) throw No("Bad number of draws.");
			if(level < I(s["level_lower_bound"]) || level > I(s["level_upper_bound"])) throw No("This scout is not open for you.");
			if(Rows("user_cards", "user_id", r.Uid).Count() + number > I(u["max_card_count"])) throw No("Your card box is full.");
			if(r["item_id"] != null) {
				int count = r.Int("numberofitem");
				JsonObject ui = Rows("user_items", "user_id", r.Uid).FirstOrDefault(x => I(x["item_id"]) == r.Int("item_id"));
				if(ui == null || count < number || I(ui["quantity"]) < count || Str(Row("items", r.Int("item_id"), "item_id")["effect"]) != Str(s["scout_id"])) throw No("You have no ticket for this scout.");
				ui["quantity"] = I(ui["quantity"]) - count;
			}
			else {
				int free = Math.Min(FreeLeft(s, r.Uid), number), price = I(s["cost"]) * (number - free);
				string type = Str(s["cost_type"]), key = type == "SC" ? "scouting_point" : type == "AP" ? "action_point" : null;
				if(key == null) Pay(u, type, price);
				else if(I(u[key]) < price) throw No(type == "SC" ? "Not enough scout points." : "Not enough AP.");
				else u[key] = I(u[key]) - price;
				JsonObject used = s["free_used"].AsObject();
				used[r.Uid.ToString()] = I(used[r.Uid.ToString()]) + free;
			}
			List<JsonObject> pool = s["pool"].AsArray().Select(x => x.AsObject()).ToList();
			JsonObject o = new JsonObject();
			for(int i = 0; i < number; i++) {
				int w = rnd.Next(Math.Max(1, pool.Sum(p => I(p["weight"]))));
				JsonObject p = pool.FirstOrDefault(x => (w -= I(x["weight"])) < 0);
				o[i + "_type"] = p == null ? "FAIL" : Str(p["type"]);
				if(p == null) o[i.ToString()] = new JsonObject { ["error"] = "Nothing found." };
				else if(Str(p["type"]) == "IT") { Give(r.Uid, "IT", 1, I(p["id"])); o[i.ToString()] = new JsonObject { ["item_id"] = I(p["id"]) }; }
				else {
					bool owned = Rows("user_cards", "user_id", r.Uid).Any(c => I(c["card_id"]) == I(p["id"]));
					JsonObject c = NewCard(r.Uid, I(p["id"]));
					c["first_scout"] = !owned;
					o[i.ToString()] = CardJson(c);
				}
			}
			return Ok(o);
		});

		// conversation: the scenes of the card's card_id, the ones not played yet first
		Route("GET", "conversation", r => {
			JsonObject c = MyCard(r, r.Int("user_card_id"));
			JsonObject conv = S["conversations"].AsObject();
			bool Played(JsonObject sc) => conv["log"].AsArray().Any(l => I(l["user_card_id"]) == I(c["id"]) && Str(l["scene_id"]) == Str(sc["scene_id"]));
			return Ok(List(ToArray(conv["scenes"].AsArray().Select(x => x.AsObject()).Where(x => L(x["card_id"]) == L(c["card_id"])).OrderBy(Played)
				.Select(x => (JsonNode)new JsonObject { ["scene_id"] = Str(x["scene_id"]) }))));
		});
		// a choice in a scene: takes the 15 AP of the talk (ScriptEngine_SelectButton) and changes the card's mental by the scene's value for that choice
		Route("POST", "conversation", r => {
			JsonObject u = Me(r), c = MyCard(r, r.Int("user_card_id")), conv = S["conversations"].AsObject();
			JsonObject sc = conv["scenes"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => Str(x["scene_id"]) == r["scene_id"] && L(x["card_id"]) == L(c["card_id"])) ?? throw No("No such scene.");
			JsonArray mental = sc["mental"].AsArray();
			int sel = r.Int("selection");
			if(sel < 0 || sel >= mental.Count) throw No("No such choice.");
			if(I(u["action_point"]) < 15) throw No("Not enough AP.");
			u["action_point"] = I(u["action_point"]) - 15;
			c["mental"] = Math.Clamp(I(c["mental"]) + I(mental[sel]), 0, 100);
			conv["log"].AsArray().Add(new JsonObject { ["user_card_id"] = I(c["id"]), ["scene_id"] = Str(sc["scene_id"]), ["selection"] = sel, ["time"] = Now });
			return Ok(CardJson(c));
		});

		// voice packs: the L_<char>_<nn> bundles of one character, or of all (0)
		Route("GET", "loading/voice", r => {
			string c = r["condition"] ?? "0";
			return Ok(new JsonObject { ["voice"] = ToArray(BundleNames().Where(n => n.StartsWith(c == "0" ? "L_" : "L_" + c + "_")).Select(AssetJson)) });
		});
	}

	int FreeLeft(JsonObject s, int uid) => Math.Max(0, I(s["free"]) - I(s["free_used"][uid.ToString()]));
}
