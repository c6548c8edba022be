// The game's server stand-in: answers the client's API from in-memory state seeded from seed.json, and serves the asset bundles.
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer;

public partial class Server {
	public class Req {
		public string Method, Path;											// Path: no leading '/', no query
		public Dictionary<string, string> Query = new(), Form = new();
		public string[] Args;												// the route's match groups
		public int Uid;														// the caller: token owner (POST), else path user/{id} or user_id
		public string this[string key] => Form.TryGetValue(key, out string v) ? v : Query.TryGetValue(key, out v) ? v : null;
		public int Int(string key) => int.TryParse(this[key], out int v) ? v : 0;
		public int Arg(int i) => int.Parse(Args[i]);
	}

	public readonly string Prefix;
	public readonly List<string> Requests = new();										// "METHOD path?query", lock it to read
	public readonly List<KeyValuePair<string, Dictionary<string, string>>> Posts = new();	// (path, form fields) of each POST
	public JsonObject S;																// the state, seeded from seed.json; lock(S) while using it
	readonly Dictionary<string, int> tokens = new();
	readonly List<(string method, Regex rx, Func<Req, JsonObject> fn)> routes = new();
	readonly string assetsDir;
	readonly Dictionary<string, byte[]> bundles = new();
	HttpListener listener;
	static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public Server(string prefix, string seedPath, string assetsDir) {
		Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
		this.assetsDir = assetsDir;
		S = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
		RegisterRoutes();
		RegisterCardRoutes();
		RegisterQuestRoutes();
	}

	partial void RegisterCardRoutes();
	partial void RegisterQuestRoutes();

	// pattern: regex of the whole path (no leading '/'), its groups become Req.Args
	void Route(string method, string pattern, Func<Req, JsonObject> fn) => routes.Add((method, new Regex("^" + pattern + "$"), fn));

	public void Start() {
		listener = new HttpListener();
		listener.Prefixes.Add(Prefix);
		listener.Start();
		new Thread(() => {
			while(listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}) { IsBackground = true }.Start();
	}

	public void Stop() {
		try { listener?.Stop(); listener?.Close(); } catch { }
	}

	void Handle(HttpListenerContext ctx) {
		try {
			HttpListenerRequest rq = ctx.Request;
			Req r = new Req { Method = rq.HttpMethod, Path = Uri.UnescapeDataString(rq.Url.AbsolutePath).TrimStart('/') };
			lock(Requests) Requests.Add(r.Method + " " + r.Path + rq.Url.Query);
			byte[] body;
			string type = "application/json; charset=utf-8";
			if(r.Method == "GET" && r.Path.StartsWith("assets/")) {
				body = Bundle(r.Path.Substring(7));
				type = "application/octet-stream";
				if(body == null) { ctx.Response.StatusCode = 404; body = new byte[0]; }
			}
			else {
				ParseForm(rq.Url.Query.TrimStart('?'), r.Query);
				if(r.Method == "POST") {
					using(StreamReader sr = new StreamReader(rq.InputStream)) ParseForm(sr.ReadToEnd(), r.Form);
					lock(Posts) Posts.Add(new KeyValuePair<string, Dictionary<string, string>>(r.Path, r.Form));
				}
				JsonObject data;
				lock(S) data = Dispatch(r);
				if(data["error"] == null) data["api_uri"] = "/" + r.Path;
				body = Encoding.UTF8.GetBytes(new JsonObject { ["data"] = data }.ToJsonString(json));
			}
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
		catch(Exception e) {
			Console.Error.WriteLine("GameServer: " + e);
			try { ctx.Response.Abort(); } catch { }
		}
	}

	static void ParseForm(string s, Dictionary<string, string> into) {
		foreach(string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			int eq = pair.IndexOf('=');
			string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
			into[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
		}
	}

	JsonObject Dispatch(Req r) {
		foreach(var route in routes) {
			Match m = route.rx.Match(r.Path);
			if(route.method != r.Method || !m.Success) continue;
			r.Args = m.Groups.Cast<Group>().Skip(1).Select(g => g.Value).ToArray();
			Match pu = Regex.Match(r.Path, @"^user/(\d+)(/|$)");
			int pathUid = pu.Success ? int.Parse(pu.Groups[1].Value) : 0;
			if(r.Method == "POST" && r.Path != "user/login" && r.Path != "user/new") {
				if(r.Form.GetValueOrDefault("token") is not string t || !tokens.TryGetValue(t, out r.Uid)) return Err("Invalid token.");
				if((pathUid != 0 && pathUid != r.Uid) || (r.Form.ContainsKey("user_id") && r.Int("user_id") != r.Uid)) return Err("Not your account.");
			}
			else r.Uid = pathUid != 0 ? pathUid : r.Int("user_id");
			JsonObject before = S.DeepClone().AsObject();							// a refused request leaves the state as it was
			try { return route.fn(r); }
			catch(Exception e) {
				foreach(string k in before.Select(kv => kv.Key).ToList()) { JsonNode v = before[k]; before.Remove(k); S[k] = v; }
				if(e is Refusal) return Err(e.Message);
				Console.Error.WriteLine("GameServer " + r.Path + ": " + e);
				return Err("Server error: " + e.Message);
			}
		}
		return Err("Unknown API: " + r.Method + " " + r.Path);
	}

	// ---- helpers for the handlers (all called under lock(S)) ----
	class Refusal : Exception { public Refusal(string msg) : base(msg) { } }
	static Exception No(string msg) => new Refusal(msg);								// `throw No("...")` answers {"error":"..."}
	JsonObject Me(Req r) => UserRow(r.Uid) ?? throw No("No such user.");
	static JsonObject Ok(JsonObject data) => data;									// Dispatch adds api_uri
	static JsonObject Err(string msg) => new JsonObject { ["error"] = msg };
	static JsonObject List(JsonArray list) => new JsonObject { ["list"] = list };
	static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	static long L(JsonNode n) => n == null ? 0 : long.Parse(n.ToString(), CultureInfo.InvariantCulture);
	static int I(JsonNode n) => (int)L(n);
	static bool B(JsonNode n) => n != null && n.ToString() == "true";
	static string Str(JsonNode n) => n?.ToString();
	static JsonObject Clone(JsonNode n) => n.DeepClone().AsObject();
	static JsonArray ToArray(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());
	static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
	JsonArray Arr(string key) => S[key].AsArray();
	IEnumerable<JsonObject> Rows(string key) => Arr(key).Select(n => n.AsObject());
	IEnumerable<JsonObject> Rows(string key, string field, long v) => Rows(key).Where(o => L(o[field]) == v);
	JsonObject Row(string key, long id, string field = "id") => Rows(key, field, id).FirstOrDefault();
	int NextId(string key, string field = "id") => Rows(key).Select(o => I(o[field])).DefaultIfEmpty(0).Max() + 1;
	JsonObject UserRow(int id) => Row("users", id);

	int UserId(JsonObject u) => I(u["id"]);
	static int NextExp(int level) => level * 100;									// user, card and unit alike

	// CARD: a user_cards row joined with its card_master row
	JsonObject CardJson(JsonObject uc) {
		JsonObject m = Row("card_master", L(uc["card_id"]), "card_id"), c = Clone(m);
		foreach(var kv in uc) c[kv.Key] = kv.Value?.DeepClone();
		int level = I(uc["level"]), tier = I(uc["tier"]);
		foreach(string k in new[] { "technic", "visual", "passion" }) c[k] = I(m[k]) + (level - 1) * 5 + tier * 10;
		c["next_exp"] = NextExp(level);
		c["tier_lower_bound"] = 1;
		c["tier_upper_bound"] = 5;
		return c;
	}

	// a new user_cards row of card_id for the user
	JsonObject NewCard(int uid, int cardId) {
		JsonObject uc = new JsonObject { ["id"] = NextId("user_cards"), ["user_id"] = uid, ["card_id"] = cardId, ["costume"] = false, ["level"] = 1,
			["exp"] = 0, ["mental"] = 100, ["tier"] = 1, ["tier_point"] = 0, ["is_special"] = false, ["l2d"] = false, ["first_scout"] = true, ["first_evolve"] = false };
		Arr("user_cards").Add(uc);
		return uc;
	}

	// UNIT, with its members' CARDs as card_list when asked
	JsonObject UnitJson(JsonObject unit, bool cards = false) {
		JsonObject o = Clone(unit);
		o["next_exp"] = NextExp(I(unit["level"]));
		if(cards) o["card_list"] = ToArray(new[] { "member_1", "member_2", "member_3" }.Select(k => Row("user_cards", L(unit[k]))).Where(c => c != null).Select(CardJson));
		return o;
	}

	// POINT: the user's numbers
	JsonObject PointJson(JsonObject u) {
		int id = UserId(u);
		JsonObject o = new JsonObject();
		foreach(string k in new[] { "level", "exp", "action_point", "scouting_point", "max_action_point", "max_scouting_point", "gold", "amusement_coin",
			"user_ranking", "activity_point", "secretary_card_id", "max_friend_number", "representative_card", "representative_unit", "max_card_count" })
			o[k] = u[k].DeepClone();
		o["next_exp"] = NextExp(I(u["level"]));
		o["follower_count"] = Rows("follows", "to", id).Count();
		o["following_count"] = Rows("follows", "from", id).Count();
		o["friend_number"] = Rows("follows", "from", id).Count(f => Rows("follows", "from", L(f["to"])).Any(g => L(g["to"]) == id));
		o["card_count"] = Rows("user_cards", "user_id", id).Count();
		return o;
	}

	// USER: POINT plus id, name, office_description, birthday, buff and units
	JsonObject UserJson(JsonObject u) {
		JsonObject o = PointJson(u);
		foreach(string k in new[] { "id", "name", "office_description", "birth_month", "birth_day", "buff" }) o[k] = u[k].DeepClone();
		o["unit"] = ToArray(Rows("units", "user_id", UserId(u)).Select(x => UnitJson(x)));
		return o;
	}

	// gives a reward: GD gold, AC prisms, AP/SC points, IT item (id) x amount, CA a card of card_id id
	void Give(int uid, string type, int amount, int id = 0) {
		JsonObject u = UserRow(uid);
		switch(type) {
			case "GD": u["gold"] = I(u["gold"]) + amount; break;
			case "AC": u["amusement_coin"] = I(u["amusement_coin"]) + amount; break;
			case "AP": u["action_point"] = I(u["action_point"]) + amount; break;
			case "SC": u["scouting_point"] = I(u["scouting_point"]) + amount; break;
			case "CA": NewCard(uid, id); break;
			case "IT":
				JsonObject ui = Rows("user_items", "user_id", uid).FirstOrDefault(x => I(x["item_id"]) == id);
				if(ui == null) Arr("user_items").Add(new JsonObject { ["user_id"] = uid, ["item_id"] = id, ["quantity"] = amount });
				else ui["quantity"] = I(ui["quantity"]) + amount;
				break;
		}
	}

	// ---- asset bundles: each a zip of assetsDir/<bundle>/, built once, deterministic ----
	IEnumerable<string> BundleNames() => Directory.Exists(assetsDir) ? Directory.GetDirectories(assetsDir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal) : Enumerable.Empty<string>();

	byte[] Bundle(string name) {
		lock(bundles) {
			if(bundles.TryGetValue(name, out byte[] zip)) return zip;
			string dir = Path.Combine(assetsDir, name);
			if(name.Contains("..") || !Directory.Exists(dir)) return null;
			using MemoryStream ms = new MemoryStream();
			using(ZipArchive za = new ZipArchive(ms, ZipArchiveMode.Create, true)) {
				foreach(string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
					ZipArchiveEntry e = za.CreateEntry(Path.GetRelativePath(dir, f).Replace('\\', '/'), CompressionLevel.Optimal);
					e.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
					using Stream es = e.Open();
					es.Write(File.ReadAllBytes(f));
				}
			}
			return bundles[name] = ms.ToArray();
		}
	}

	// {url, name, size, checksum} of one bundle, as loading and loading/voice list them
	JsonObject AssetJson(string name) {
		byte[] zip = Bundle(name);
		return new JsonObject { ["url"] = Prefix + "assets/" + name, ["name"] = name, ["size"] = zip.Length, ["checksum"] = Convert.ToHexStringLower(MD5.HashData(zip)) };
	}

	// ---- shapes ----
	JsonObject ItemJson(JsonObject ui) {
		JsonObject o = Clone(Row("items", L(ui["item_id"]), "item_id"));
		o["user_id"] = ui["user_id"].DeepClone();
		o["quantity"] = ui["quantity"].DeepClone();
		return o;
	}

	JsonArray Items(int uid) => ToArray(Rows("user_items", "user_id", uid).Select(ItemJson));

	bool Follows(long a, long b) => Rows("follows", "from", a).Any(f => L(f["to"]) == b);

	JsonObject FriendJson(JsonObject u, int me) => new JsonObject { ["id"] = UserId(u), ["level"] = I(u["level"]), ["name"] = Str(u["name"]),
		["user_ranking"] = I(u["user_ranking"]), ["representative_card"] = I(u["representative_card"]), ["office_description"] = Str(u["office_description"]),
		["last_login_time"] = L(u["last_login_time"]), ["friends_each_other"] = Follows(me, UserId(u)) && Follows(UserId(u), me) ? "1" : "0" };

	JsonObject Friends(int me, Func<JsonObject, bool> which) => List(ToArray(Rows("users").Where(u => UserId(u) != me && which(u)).Select(u => FriendJson(u, me))));

	JsonObject AchvJson(JsonObject a, int uid) {
		JsonObject u = UserRow(uid), o = Clone(a), ua = Rows("user_achievements", "user_id", uid).FirstOrDefault(x => L(x["achievement_id"]) == L(a["achievement_id"]));
		o.Remove("measure");
		o["qty"] = Str(a["measure"]) switch { "level" => I(u["level"]), "cards" => Rows("user_cards", "user_id", uid).Count(), _ => ua == null ? 0 : I(ua["qty"]) };
		o["received"] = ua != null && B(ua["received"]);
		return o;
	}

	JsonArray Achvs(int uid) => ToArray(Rows("achievements").Select(a => AchvJson(a, uid)));

	JsonObject UserAchv(int uid, long aid) {
		JsonObject ua = Rows("user_achievements", "user_id", uid).FirstOrDefault(x => L(x["achievement_id"]) == aid);
		if(ua == null) Arr("user_achievements").Add(ua = new JsonObject { ["user_id"] = uid, ["achievement_id"] = aid, ["qty"] = 0, ["received"] = false, ["notified"] = false });
		return ua;
	}

	JsonObject ShopJson(JsonObject s) => Clone(s);

	JsonObject VersionJson() => new JsonObject { ["regular_check"] = S["version"]["regular_check"].DeepClone(), ["regular_check_msg"] = S["version"]["regular_check_msg"].DeepClone() };

	static DateTime Kst => DateTime.UtcNow.AddHours(9);

	// ATT of day `count`: gift = its reward is given (days up to the user's count), stamp = stamped just now
	JsonObject AttJson(int year, int month, int count, bool gift, bool stamp) {
		JsonObject rw = Row("attendance_rewards", count, "count");
		return new JsonObject { ["year"] = year, ["month"] = month, ["count"] = count, ["gift"] = gift && rw != null, ["reward_type"] = rw == null ? "null" : Str(rw["reward_type"]),
			["reward"] = rw == null ? 0 : I(rw["reward"]), ["stamp"] = stamp };
	}

	void AddGift(int uid, string type, int gift, string name, string desc, int itemId = 0) {
		JsonObject it = Row("items", itemId, "item_id");
		Arr("gifts").Add(new JsonObject { ["gift_id"] = NextId("gifts", "gift_id"), ["user_id"] = uid, ["gift_type"] = type, ["gift_description"] = desc, ["gift"] = gift,
			["name"] = name, ["created_time"] = (Now / 1000).ToString(), ["log_type"] = "null", ["item_id"] = itemId, ["item_type"] = it == null ? "null" : Str(it["type"]) });
	}

	// a shop row's goods: gold packs give gold, the rest their item x quantity
	void GiveShopItem(int uid, JsonObject s) {
		if(Str(s["type"]) == "GD") Give(uid, "GD", I(s["quantity"]));
		else Give(uid, "IT", I(s["quantity"]), I(s["item_id"]));
	}

	void Pay(JsonObject u, string type, int price) {
		string key = type switch { "GD" => "gold", "AC" => "amusement_coin", "AS" => "activity_point", _ => throw No("Unknown price type.") };
		if(I(u[key]) < price) throw No(type == "GD" ? "Not enough gold." : type == "AC" ? "Not enough prisms." : "Not enough activity points.");
		u[key] = I(u[key]) - price;
	}

	void UseItem(JsonObject u, JsonObject ui, string target) {
		JsonObject it = Row("items", L(ui["item_id"]), "item_id");
		int effect = int.Parse(Str(it["effect"]));
		switch(Str(it["type"])) {
			case "AP": u["action_point"] = Math.Min(I(u["max_action_point"]), I(u["action_point"]) + effect); break;
			case "SC": u["scouting_point"] = Math.Min(I(u["max_scouting_point"]), I(u["scouting_point"]) + effect); break;
			case "MT":
				JsonObject unit = Rows("units", "user_id", UserId(u)).FirstOrDefault(x => Str(x["unit_id"]) == target) ?? throw No("Choose a unit.");
				foreach(string k in new[] { "member_1", "member_2", "member_3" })
					if(Row("user_cards", L(unit[k])) is JsonObject c) c["mental"] = Math.Min(100, I(c["mental"]) + effect);
				break;
			default: throw No("This item can't be used.");
		}
		ui["quantity"] = I(ui["quantity"]) - 1;
	}

	JsonObject Login(JsonObject u) {
		string token = Guid.NewGuid().ToString("N");
		tokens[token] = UserId(u);
		u["last_login_time"] = Now;
		DateTime d = Kst;
		JsonObject att = u["attendance"].AsObject();
		if(I(att["year"]) != d.Year || I(att["month"]) != d.Month) { att["year"] = d.Year; att["month"] = d.Month; att["count"] = 0; att["day"] = 0; }
		bool stamp = I(att["day"]) != d.Day;
		if(stamp) {
			att["day"] = d.Day;
			att["count"] = I(att["count"]) + 1;
			JsonObject rw = Row("attendance_rewards", I(att["count"]), "count");
			if(rw != null) {
				string t = Str(rw["reward_type"]);
				int item = t == "IT" ? I(Row("shop", L(rw["reward"]), "shop_item_id")["item_id"]) : 0;
				AddGift(UserId(u), t, I(rw["reward"]), "Attendance", "Attendance reward, day " + att["count"], item);
			}
		}
		int count = I(att["count"]);
		JsonObject o = UserJson(u);
		o["token"] = token;
		o["now_time"] = Now;
		o["recommender_code"] = Str(u["recommender_code"]);
		o["registered_email"] = B(u["registered"]);
		o["attendance_book"] = ToArray(Rows("attendance_rewards").Select(rw => AttJson(d.Year, d.Month, I(rw["count"]), I(rw["count"]) <= count, false)));
		o["attendance"] = AttJson(d.Year, d.Month, count, true, stamp);
		o["shop_item_list"] = ToArray(Rows("shop").Select(ShopJson));
		o["character_list"] = Arr("characters").DeepClone();
		o["card_tree"] = Arr("card_tree").DeepClone();
		o["achievement_list"] = Achvs(UserId(u));
		return o;
	}

	JsonObject Auction(int aid) {
		JsonObject a = S["auction"].AsObject();
		if(aid != 0 && I(a["id"]) != aid) throw No("No such auction.");
		return a;
	}

	JsonArray Bidders(JsonObject a) {
		int rank = 0;
		return ToArray(a["bids"].AsArray().Select(b => b.AsObject()).OrderByDescending(b => I(b["bidding_price"])).Select(b => {
			JsonObject u = UserRow(I(b["user_id"]));
			return (JsonNode)new JsonObject { ["name"] = Str(u["name"]), ["user_id"] = UserId(u), ["representative_card"] = I(u["representative_card"]), ["ranking"] = ++rank, ["bidding_price"] = I(b["bidding_price"]) };
		}));
	}

	JsonObject MessageJson(JsonObject m) {
		JsonObject from = UserRow(I(m["from_user_id"]));
		return new JsonObject { ["id"] = I(m["id"]), ["to_user_id"] = string.Join(",", m["to_user_ids"].AsArray().Select(Str)), ["from_user_id"] = I(m["from_user_id"]),
			["user"] = new JsonArray(new JsonObject { ["name"] = Str(from["name"]), ["representative_card"] = I(from["representative_card"]) }),
			["created_time"] = Str(m["created_time"]), ["message"] = Str(m["message"]),
			["to_user"] = ToArray(m["to_user_ids"].AsArray().Select(t => (JsonNode)new JsonObject { ["name"] = Str(UserRow(I(t))?["name"]) })) };
	}

	void SendMessage(int from, IEnumerable<int> to, string text) {
		if(string.IsNullOrWhiteSpace(text)) throw No("Write a message.");
		int[] ids = to.Distinct().ToArray();
		if(ids.Length == 0) throw No("No one to send to.");
		if(ids.Any(t => UserRow(t) == null)) throw No("No such user.");
		Arr("messages").Add(new JsonObject { ["id"] = NextId("messages"), ["from_user_id"] = from, ["to_user_ids"] = ToArray(ids.Select(t => (JsonNode)t)),
			["message"] = text, ["created_time"] = (Now / 1000).ToString(), ["deleted_by"] = new JsonArray() });
	}

	void TakeGift(JsonObject g) {
		int uid = I(g["user_id"]), gift = I(g["gift"]);
		switch(Str(g["gift_type"])) {
			case "IT": case "MA": case "DRES":
				JsonObject s = Row("shop", gift, "shop_item_id");
				Give(uid, "IT", s == null ? 1 : I(s["quantity"]), s == null ? I(g["item_id"]) : I(s["item_id"])); break;
			case "CA": NewCard(uid, gift); break;
			default: Give(uid, Str(g["gift_type"]), gift); break;
		}
		Arr("gifts").Remove(g);
	}

	void RegisterRoutes() {
		// boot
		Route("GET", "version", r => Ok(Clone(S["version"])));
		Route("GET", "loading", r => Ok(new JsonObject { ["skills"] = new JsonArray(), ["asset"] = ToArray(BundleNames().Where(n => !n.StartsWith("L_")).Select(AssetJson)), ["base_url"] = Prefix + "assets/" }));
		Route("GET", @"user/(\d+)/point", r => { JsonObject o = PointJson(Me(r)); o["version"] = VersionJson(); return Ok(o); });

		// account
		Route("POST", "user/new", r => {
			string name = (r["name"] ?? "").Trim();
			if(name == "") throw No("Enter a name.");
			if(Rows("users").Any(u => Str(u["name"]) == name)) throw No("That name is taken.");
			int id = NextId("users");
			JsonObject u = new JsonObject { ["id"] = id, ["name"] = name, ["email"] = "", ["password"] = "", ["registered"] = false, ["temporary_email"] = "guest" + id + "@temp.example",
				["temporary_password"] = Guid.NewGuid().ToString("N").Substring(0, 10), ["level"] = 1, ["exp"] = 0, ["action_point"] = 50, ["scouting_point"] = 100,
				["max_action_point"] = 50, ["max_scouting_point"] = 100, ["gold"] = 10000, ["amusement_coin"] = 0, ["office_description"] = "", ["user_ranking"] = 0,
				["activity_point"] = 0, ["secretary_card_id"] = 0, ["max_friend_number"] = 30, ["representative_card"] = 101, ["representative_unit"] = 1, ["max_card_count"] = 100,
				["birth_month"] = "null", ["birth_day"] = "null", ["buff"] = new JsonArray(), ["recommender_code"] = "CODE" + id.ToString("0000"), ["recommender_name"] = r["recommender_name"] ?? "",
				["unique_key"] = r["unique_key"] ?? "", ["last_login_time"] = Now, ["attendance"] = new JsonObject { ["year"] = 0, ["month"] = 0, ["count"] = 0, ["day"] = 0 } };
			Arr("users").Add(u);
			JsonObject card = NewCard(id, 101);
			u["secretary_card_id"] = I(card["id"]);
			Arr("units").Add(new JsonObject { ["user_id"] = id, ["unit_id"] = 1, ["number"] = 1, ["unit_ranking"] = 1, ["popularity"] = 0, ["leader_id"] = I(card["id"]),
				["member_1"] = I(card["id"]), ["member_2"] = 0, ["member_3"] = 0, ["unit_description"] = "null", ["level"] = 1, ["exp"] = 0, ["usable"] = "true" });
			JsonObject o = UserJson(u);
			o["registered_email"] = false;
			o["temporary_email"] = Str(u["temporary_email"]);
			o["temporary_password"] = Str(u["temporary_password"]);
			return Ok(o);
		});
		Route("POST", "user/login", r => {
			string e = r["email"] ?? "", p = r["password"] ?? "";
			JsonObject u = Rows("users").FirstOrDefault(x => B(x["registered"]) ? Str(x["email"]) == e && Str(x["password"]) == p : Str(x["temporary_email"]) == e && Str(x["temporary_password"]) == p);
			return Ok(Login(u ?? throw No("Wrong email or password.")));
		});
		Route("POST", @"user/(\d+)/register", r => {
			JsonObject u = Me(r);
			string e = (r["email"] ?? "").Trim(), p = r["password"] ?? "";
			bool reg = B(u["registered"]);
			if(r["prev_email"] != Str(u[reg ? "email" : "temporary_email"]) || r["prev_password"] != Str(u[reg ? "password" : "temporary_password"])) throw No("Wrong email or password.");
			if(e == "" || p == "") throw No("Enter an email and a password.");
			if(Rows("users").Any(x => x != u && Str(x["email"]) == e)) throw No("That email is taken.");
			u["email"] = e; u["password"] = p; u["registered"] = true;
			if(int.TryParse(r["birth_month"], out int bm) && int.TryParse(r["birth_day"], out int bd)) { u["birth_month"] = bm; u["birth_day"] = bd; }
			JsonObject code = Rows("coupon_codes").FirstOrDefault(c => Str(c["code"]) == r["coupon"] && !c["used_by"].AsArray().Any(x => I(x) == r.Uid));
			if(code != null) { code["used_by"].AsArray().Add(r.Uid); Give(r.Uid, Str(code["reward_type"]), I(code["reward"])); }
			return Ok(new JsonObject { ["coupon"] = code != null });
		});
		Route("POST", @"user/(\d+)/password", r => {
			JsonObject u = Me(r);
			if(!B(u["registered"]) || r["prev_email"] != Str(u["email"]) || r["prev_password"] != Str(u["password"])) throw No("Wrong email or password.");
			if(string.IsNullOrEmpty(r["password"])) throw No("Enter a password.");
			u["password"] = r["password"];
			return Ok(new JsonObject());
		});
		Route("POST", @"user/(\d+)/coupon", r => {
			JsonObject code = Rows("coupon_codes").FirstOrDefault(c => Str(c["code"]) == r["coupon"]) ?? throw No("No such coupon.");
			if(code["used_by"].AsArray().Any(x => I(x) == r.Uid)) throw No("This coupon was already used.");
			code["used_by"].AsArray().Add(r.Uid);
			Give(r.Uid, Str(code["reward_type"]), I(code["reward"]));
			return Ok(new JsonObject());
		});
		Route("GET", @"user/(\d+)/coupon", r => Ok(List(ToArray(Rows("coupons", "user_id", r.Uid).Where(c => I(c["qty"]) > 0).Select(c => { JsonObject o = Clone(c); o.Remove("user_id"); return (JsonNode)o; })))));

		// main
		Route("POST", @"user/(\d+)/main", r => {
			JsonObject u = Me(r), user = UserJson(u);
			user["now_time"] = Now;
			JsonArray reached = new JsonArray();
			foreach(JsonObject a in Rows("achievements").ToList()) {
				JsonObject av = AchvJson(a, r.Uid), ua = UserAchv(r.Uid, L(a["achievement_id"]));
				if(L(av["qty"]) >= L(a["goal"]) && !B(ua["notified"])) { ua["notified"] = true; reached.Add(I(a["achievement_id"])); }
			}
			JsonObject auc = S["auction"].AsObject(), ev = S["event_shop"].AsObject();
			return Ok(new JsonObject {
				["user"] = user,
				["user_card_list"] = ToArray(Rows("user_cards", "user_id", r.Uid).Select(CardJson)),
				["user_unit_list"] = ToArray(Rows("units", "user_id", r.Uid).Select(x => UnitJson(x))),
				["user_items"] = Items(r.Uid),
				["user_follows"] = Friends(r.Uid, x => Follows(r.Uid, UserId(x)) || Follows(UserId(x), r.Uid))["list"].DeepClone(),
				["event"] = new JsonObject { ["auction_in_progress"] = B(auc["is_start"]) && !B(auc["is_end"]), ["item_shop_event_in_progress"] = B(ev["in_progress"]),
					["vote_in_progress"] = Rows("votes").Any(v => B(v["is_start"]) && !B(v["is_end"])) },
				["achievements"] = reached,
				["alarm"] = new JsonObject { ["news"] = Arr("news").Count, ["gift"] = Rows("gifts", "user_id", r.Uid).Count(),
					["following"] = Rows("follows", "to", r.Uid).Count(f => !Follows(r.Uid, L(f["from"]))),
					["message"] = Rows("messages").Count(m => m["to_user_ids"].AsArray().Any(t => I(t) == r.Uid) && !m["deleted_by"].AsArray().Any(t => I(t) == r.Uid)),
					["quest"] = Q["rare"].AsArray().Count(q => L(q["end_time"]) < Now && q["members"].AsArray().Any(m => I(m["user_id"]) == r.Uid && !B(m["received"]))) },
				["banner_list"] = Arr("banners").DeepClone(),
				["news_list"] = Arr("news").DeepClone(),
				["discount_list"] = Arr("discounts").DeepClone(),
				["version"] = VersionJson() });
		});
		Route("GET", "news", r => Ok(List(Arr("news").DeepClone().AsArray())));

		// items and shops
		Route("GET", @"user/(\d+)/items", r => { Me(r); return Ok(List(Items(r.Uid))); });
		Route("POST", @"user/(\d+)/item", r => {
			JsonObject u = Me(r), ui = Rows("user_items", "user_id", r.Uid).FirstOrDefault(x => I(x["item_id"]) == r.Int("item_id"));
			if(ui == null || I(ui["quantity"]) <= 0) throw No("You have none of this item.");
			UseItem(u, ui, r["target_id"]);
			return Ok(PointJson(u));
		});
		Route("GET", "shop", r => Ok(List(ToArray(Rows("shop").Select(ShopJson)))));
		Route("POST", @"shop/immediately/(\d+)", r => {
			JsonObject u = Me(r), s = Row("shop", r.Arg(0), "shop_item_id") ?? throw No("No such item.");
			Pay(u, Str(s["price_type"]), I(s["price"]));
			GiveShopItem(r.Uid, s);
			JsonObject ui = Rows("user_items", "user_id", r.Uid).First(x => L(x["item_id"]) == L(s["item_id"]));
			UseItem(u, ui, r["target_id"]);
			return Ok(PointJson(u));
		});
		Route("POST", @"shop/(\d+)", r => {
			JsonObject u = Me(r), s = Row("shop", r.Arg(0), "shop_item_id") ?? throw No("No such item.");
			if(!B(s["shop"])) throw No("This item is not on sale.");
			string newName = (r["param1"] ?? "").Trim();
			if(Str(s["type"]) == "NAME" && (newName == "" || Rows("users").Any(x => Str(x["name"]) == newName))) throw No(newName == "" ? "Enter a name." : "That name is taken.");
			JsonObject cp = r["coupon_id"] == null ? null : Rows("coupons", "user_id", r.Uid).FirstOrDefault(c => Str(c["id"]) == r["coupon_id"] && I(c["qty"]) > 0) ?? throw No("No such coupon.");
			Pay(u, Str(s["price_type"]), I(s["price"]));
			if(Str(s["type"]) == "NAME") u["name"] = newName;
			else GiveShopItem(r.Uid, s);
			if(cp != null) {
				cp["qty"] = I(cp["qty"]) - 1;
				if(Str(s["type"]) == "GD") Give(r.Uid, "GD", I(s["quantity"]) * I(cp["effect"]) / 100);
			}
			return Ok(PointJson(u));
		});
		Route("GET", "item/event", r => { JsonObject o = Clone(S["event_shop"]); o.Remove("in_progress"); return Ok(o); });
		Route("POST", @"item/event/(\d+)/(\d+)", r => {
			JsonObject u = Me(r), ev = S["event_shop"].AsObject();
			if(I(ev["e_id"]) != r.Arg(0) || !B(ev["in_progress"])) throw No("The event is over.");
			JsonObject it = ev["item_list"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => I(x["e_list_id"]) == r.Arg(1)) ?? throw No("No such item.");
			Pay(u, Str(it["price_type"]), I(it["price"]));
			string t = Str(it["target_type"]);
			if(t == "CA") for(int i = 0; i < I(it["quantity"]); i++) NewCard(r.Uid, I(it["target"]));
			else Give(r.Uid, t, I(it["quantity"]), I(it["target"]));
			return Ok(PointJson(u));
		});
		Route("POST", @"purchase/(\w+)", r => {
			JsonObject u = Me(r);
			Match m = Regex.Match(r.Args[0], @"^acj0(\d+)$", RegexOptions.IgnoreCase);		// PaymentManager upper-cases the code (ACJ03)
			int[] amount = { 10, 50, 100, 300, 500, 1000 }, bonus = { 0, 0, 10, 45, 100, 250 };		// Constains.cashAmount / cashBonus
			int n = m.Success ? int.Parse(m.Groups[1].Value) : 0;
			if(n < 1 || n > 6) throw No("Unknown product.");
			JsonArray done = Arr("purchases");
			if(!string.IsNullOrEmpty(r["unique_id"]) && done.Any(x => Str(x["unique_id"]) == r["unique_id"])) throw No("This purchase was already made.");
			int add = amount[n - 1] + bonus[n - 1];
			JsonObject cp = Rows("coupons", "user_id", r.Uid).FirstOrDefault(c => Str(c["id"]) == r["coupon_id"] && I(c["qty"]) > 0);
			if(cp != null) { cp["qty"] = I(cp["qty"]) - 1; add += amount[n - 1] * I(cp["effect"]) / 100; }
			Give(r.Uid, "AC", add);
			done.Add(new JsonObject { ["user_id"] = r.Uid, ["code"] = r.Args[0], ["unique_id"] = r["unique_id"] ?? "", ["amount"] = add });
			return Ok(PointJson(u));
		});

		// office
		Route("GET", "office", r => Ok(new JsonObject { ["as_monthly_statistics"] = new JsonObject { ["as_gain"] = I(Me(r)["activity_point"]) } }));
		Route("POST", "office/desc", r => {
			string d = r["description"] ?? "";
			if(d.Length > 100) throw No("Too long.");
			Me(r)["office_description"] = d;
			return Ok(new JsonObject { ["office_description"] = d });
		});
		Route("GET", "office/collection", r => {
			Me(r);
			long[] owned = Rows("user_cards", "user_id", r.Uid).Select(c => L(c["card_id"])).Distinct().OrderBy(c => c).ToArray();
			return Ok(new JsonObject {
				["list"] = ToArray(owned.Select(c => (JsonNode)new JsonObject { ["card_id"] = c, ["l2d"] = B(Row("card_master", c, "card_id")?["l2d"]) })),
				["scenario"] = ToArray(Rows("scenarios").Where(s => owned.Any(c => c / 100 == L(s["character_id"]))).Select(Clone)) });
		});
		Route("POST", @"user/(\d+)/secretary", r => {
			JsonObject u = Me(r), c = Row("user_cards", r.Int("card_id"));
			if(c == null || I(c["user_id"]) != r.Uid) throw No("That card is not yours.");
			u["secretary_card_id"] = I(c["id"]);
			return Ok(PointJson(u));
		});

		// friends
		Route("GET", @"user/(\d+)/follows", r => { Me(r); return Ok(Friends(r.Uid, x => Follows(r.Uid, UserId(x)) || Follows(UserId(x), r.Uid))); });
		Route("GET", @"user/(\d+)/follows/recv", r => { Me(r); return Ok(Friends(r.Uid, x => Follows(UserId(x), r.Uid) && !Follows(r.Uid, UserId(x)))); });
		Route("GET", @"user/(\d+)/follows/send", r => { Me(r); return Ok(Friends(r.Uid, x => Follows(r.Uid, UserId(x)) && !Follows(UserId(x), r.Uid))); });
		Route("GET", "user/recommend", r => { Me(r); return Ok(Friends(r.Uid, x => !Follows(r.Uid, UserId(x)))); });
		Route("POST", "user/search", r => {
			string name = (r["name"] ?? "").Trim();
			if(name == "") throw No("Enter a name.");
			return Ok(Friends(r.Uid, x => Str(x["name"]).Contains(name, StringComparison.OrdinalIgnoreCase)));
		});
		Route("POST", @"user/(\d+)/follow", r => {
			int f = r.Int("friend_id");
			if(f == r.Uid || UserRow(f) == null) throw No("No such user.");
			if(Follows(r.Uid, f)) throw No("Already requested.");
			if(Rows("follows", "from", r.Uid).Count() >= I(Me(r)["max_friend_number"])) throw No("Your friend list is full.");
			Arr("follows").Add(new JsonObject { ["from"] = r.Uid, ["to"] = f });
			return Ok(new JsonObject());
		});
		Func<Req, JsonObject> unfollow = r => {
			int f = r.Int("friend_id");
			List<JsonObject> rows = Rows("follows").Where(x => (L(x["from"]) == r.Uid && L(x["to"]) == f) || (L(x["from"]) == f && L(x["to"]) == r.Uid)).ToList();
			if(rows.Count == 0) throw No("Not on your list.");
			foreach(JsonObject x in rows) Arr("follows").Remove(x);
			return Ok(new JsonObject());
		};
		Route("POST", @"user/(\d+)/follow/delete", unfollow);
		Route("POST", @"user/(\d+)/follow/request/remove", unfollow);

		// achievements
		Route("GET", @"user/(\d+)/achivs", r => { Me(r); return Ok(List(Achvs(r.Uid))); });
		Route("POST", @"user/(\d+)/achivs/(\w+)", r => {
			Me(r);
			JsonObject a = Rows("achievements").FirstOrDefault(x => Str(x["code"]) == r.Args[1] || Str(x["achievement_id"]) == r.Args[1]) ?? throw No("No such achievement.");
			JsonObject av = AchvJson(a, r.Uid), ua = UserAchv(r.Uid, L(a["achievement_id"]));
			if(B(ua["received"])) throw No("Already received.");
			if(L(av["qty"]) < L(a["goal"])) throw No("Not achieved yet.");
			ua["received"] = true;
			string t = Str(a["reward_type"]);
			if(t == "IT") Give(r.Uid, "IT", 1, I(a["item_id"]));
			else if(t == "CA") NewCard(r.Uid, I(a["reward"]));
			else Give(r.Uid, t, I(a["reward"]));
			return Ok(PointJson(UserRow(r.Uid)));
		});

		// gifts and messages
		Route("GET", @"user/(\d+)/gifts", r => { Me(r); return Ok(List(ToArray(Rows("gifts", "user_id", r.Uid).Select(g => { JsonObject o = Clone(g); o.Remove("user_id"); return (JsonNode)o; })))); });
		Route("POST", @"user/(\d+)/gifts", r => {
			List<JsonObject> all = Rows("gifts", "user_id", r.Uid).ToList();
			if(all.Count == 0) throw No("Your gift box is empty.");
			all.ForEach(TakeGift);
			return Ok(new JsonObject { ["count"] = all.Count });
		});
		Route("POST", @"user/(\d+)/gift", r => {
			JsonObject g = Rows("gifts", "user_id", r.Uid).FirstOrDefault(x => I(x["gift_id"]) == r.Int("gift_id")) ?? throw No("No such gift.");
			TakeGift(g);
			return Ok(new JsonObject { ["count"] = 1 });
		});
		Route("POST", "messages", r => Ok(List(ToArray(Rows("messages").Where(m => m["to_user_ids"].AsArray().Any(t => I(t) == r.Uid) && !m["deleted_by"].AsArray().Any(t => I(t) == r.Uid)).Select(MessageJson)))));
		Route("POST", "message", r => { SendMessage(r.Uid, (r["to_user_ids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse), r["message"]); return Ok(new JsonObject()); });
		Route("POST", "messages/all", r => {
			SendMessage(r.Uid, Rows("users").Select(UserId).Where(f => f != r.Uid && Follows(r.Uid, f) && Follows(f, r.Uid)), r["message"]);
			return Ok(new JsonObject());
		});
		Route("POST", @"message/(\d+)/delete", r => {
			JsonObject m = Row("messages", r.Arg(0));
			if(m == null || !m["to_user_ids"].AsArray().Any(t => I(t) == r.Uid) || m["deleted_by"].AsArray().Any(t => I(t) == r.Uid)) throw No("No such message.");
			m["deleted_by"].AsArray().Add(r.Uid);
			return Ok(new JsonObject());
		});

		// vote
		Route("GET", "vote", r => {
			Me(r);
			JsonObject v = Rows("votes").LastOrDefault() ?? throw No("No vote now."), o = Clone(v);
			o.Remove("candidates"); o.Remove("user_votes");
			int rank = 0;
			o["vote_list"] = ToArray(v["candidates"].AsArray().Select(c => c.AsObject()).OrderByDescending(c => I(c["vote"])).Select(c => (JsonNode)new JsonObject {
				["card_id"] = I(c["card_id"]), ["vote"] = I(c["vote"]), ["ranking"] = ++rank, ["vote_price"] = I(v["vote_price"]),
				["user_vote"] = v["user_votes"].AsArray().Where(x => I(x["user_id"]) == r.Uid && L(x["card_id"]) == L(c["card_id"])).Sum(x => I(x["number"])) }));
			return Ok(o);
		});
		Route("POST", @"vote/(\d+)", r => {
			JsonObject u = Me(r), v = Row("votes", r.Arg(0), "vote_id") ?? throw No("No such vote.");
			if(!B(v["is_start"]) || B(v["is_end"])) throw No("The vote is closed.");
			JsonObject c = v["candidates"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => I(x["card_id"]) == r.Int("card_id")) ?? throw No("No such candidate.");
			int n = r.Int("number");
			if(n <= 0) throw No("Choose how many votes.");
			Pay(u, "AS", n * I(v["vote_price"]));
			c["vote"] = I(c["vote"]) + n;
			v["user_votes"].AsArray().Add(new JsonObject { ["user_id"] = r.Uid, ["card_id"] = I(c["card_id"]), ["number"] = n });
			return Ok(PointJson(u));
		});

		// auction
		Route("GET", "auction", r => {
			JsonObject a = Auction(0), o = Clone(a);
			o.Remove("bids");
			o["bidders"] = Bidders(a);
			return Ok(o);
		});
		Route("GET", @"auction/(\d+)/user/(\d+)", r => {
			JsonObject b = Bidders(Auction(r.Arg(0))).Select(x => x.AsObject()).FirstOrDefault(x => I(x["user_id"]) == r.Arg(1));
			return Ok(new JsonObject { ["bidding_price"] = b == null ? 0 : I(b["bidding_price"]), ["ranking"] = b == null ? 0 : I(b["ranking"]) });
		});
		Route("POST", @"auction/(\d+)", r => {
			JsonObject u = Me(r), a = Auction(r.Arg(0));
			if(!B(a["is_start"]) || B(a["is_end"])) throw No("The auction is closed.");
			int price = r.Int("bidding_price"), top = a["bids"].AsArray().Select(b => I(b["bidding_price"])).DefaultIfEmpty(0).Max();
			if(price < I(a["entry_price"])) throw No("The bid is under the entry price.");
			if(price <= top) throw No("The bid must be over the top bid.");
			if(I(u[Str(a["bidding_type"]) == "GD" ? "gold" : "amusement_coin"]) < price) throw No("You can't cover that bid.");
			JsonObject mine = a["bids"].AsArray().Select(b => b.AsObject()).FirstOrDefault(b => I(b["user_id"]) == r.Uid);
			if(mine == null) a["bids"].AsArray().Add(new JsonObject { ["user_id"] = r.Uid, ["bidding_price"] = price });
			else mine["bidding_price"] = price;
			return Ok(new JsonObject { ["bidding_price"] = price });
		});
	}
}
