using System.Linq;
using UnityEngine;
using Xunit;

// scene_Main after login (main_core, main_button, main_banner_object, main_chartouch), taps through CommonButton,
// the status bar's AP charge popup (NoticeBar_core, CommonPointChargePopup), the secretary (CommonCharacter).
public class MainTests : TestHost
{
	main_core main;

	public MainTests() : this(false) { }

	internal MainTests(bool scenesOnly) : base(scenesOnly)
	{
		Player.LevelLoaded += level => { if (level == "scene_Main") BuildMain(); };
	}

	// ---- scene builders ----
	void BuildMain()
	{
		GameObject go = new GameObject("Main");
		go.SetActive(false);
		main = go.AddComponent<main_core>();
		main.newsButton = MainButton(go, "News", -4, "loadScene", "News");
		main.giftButton = MainButton(go, "Gift", -2, "loadScene", "Giftbox");
		main.officeButton = MainButton(go, "mainButton4_office", 0, "loadScene", "Office_main");
		main.messageButton = MainButton(go, "Message", 2, "loadScene", "Message");
		main.questButton = MainButton(go, "mainButton1_quest", 4, "loadScene", "Quest_main");
		MainButton(go, "mainButton2_produce", 8, "loadScene", "Produce");
		MainButton(go, "mainButton3_unit", 10, "loadScene", "Unit");
		MainButton(go, "mainButton5_scout", 12, "loadScene", "Scout");
		main_button mental = MainButton(go, "Mental", 6, "mentalTalk", null);
		mental.gameObject.SetActive(false);
		main.mentalButton = mental.gameObject;
		main.newsIcon = Host.Add<SpriteRenderer>(go, "NewsIcon");
		main.newsText = Host.Add<TextMesh>(go, "NewsText");
		main_chartouch touch = Button<main_chartouch>(go, "Secretary", new Vector3(0, 2, 0), "char");
		touch.MC = main;
		main.secCharObject = touch.gameObject.AddComponent<CommonCharacter>();
		main.bannerPosition = Host.Add<Transform>(go, "Banners");
		main.bannerPosition.localPosition = new Vector3(3, 2, 0);
		main_banner_object b = PrefabButton<main_banner_object>("banner", new Vector3(1, 0.5f, 0.1f));
		GameObject banner = b.gameObject;
		b.bannerImage = Host.Add<SpriteRenderer>(banner, "Image");
		b.bannerName = Host.Add<TextMesh>(banner, "Name");
		b.bannerText = Host.Add<TextMesh>(banner, "Text");
		b.bannersprites = new Sprite[] { new Sprite { name = "event" }, new Sprite { name = "auction_vote" } };
		main.bannerObjectPrefab = banner;
		go.SetActive(true);
	}

	static main_button MainButton(GameObject parent, string name, float x, string func, string value)
	{
		main_button b = Button<main_button>(parent, name, new Vector3(x, -4, 0), func);
		b.menuFuncValue = value;
		b.noticeNumberObject = Host.Add<SpriteRenderer>(b.gameObject, "Badge");
		b.noticeNumberSprite = Enumerable.Range(1, 10).Select(i => new Sprite { name = i < 10 ? i.ToString() : "9+" }).ToArray();
		return b;
	}

	// The status bar's AP/SC charge popup: two item choices, each with its "use" and "buy" numbers.
	static GameObject ChargePopupPrefab()
	{
		GameObject p = Host.PopupPrefab<CommonPointChargePopup>("pointChargePopup");
		CommonPointChargePopup popup = p.GetComponent<CommonPointChargePopup>();
		popup.checker = Host.Add<SpriteRenderer>(p, "Checker");
		popup.itemButtons = new CommonPopupItemButton[2];
		for (int i = 0; i < 2; i++) {
			CommonPopupItemButton b = Host.Button<CommonPopupItemButton>(p, "Item" + i, new Vector3(i * 2 - 1, 0, 0));
			b.useObject = Host.Add<Transform>(b.gameObject, "Use").gameObject;
			b.buyObject = Host.Add<Transform>(b.gameObject, "Buy").gameObject;
			b.useNumber = Number(b.useObject);
			b.buyNumber = Number(b.buyObject);
			popup.itemButtons[i] = b;
		}
		return p;
	}

	static CommonPopupItemButtonNumber Number(GameObject parent)
	{
		CommonPopupItemButtonNumber n = Host.Add<CommonPopupItemButtonNumber>(parent, "Number");
		n.numberObject = Enumerable.Range(0, 4).Select(i => Host.Add<SpriteRenderer>(n.gameObject, "Digit" + i)).ToArray();
		n.numberSprite = Digits();
		n.etcObject = Host.Add<SpriteRenderer>(n.gameObject, "Etc");
		return n;
	}

	// ---- the way in: the seeded user 1 logs in, and scene_Main loads the main frame itself ----
	void LoginToMain()
	{
		LogInAsSeededUser(loadMainFrame: false);
		Assert.Equal(1, GM.GM.User.user_id);
		OpenScene("scene_Main", () => main != null);
	}

	string Bar(string child)
	{
		return GM.NoticeBar.transform.Find(child).GetComponent<TextMesh>().text;
	}

	// ---- tests ----
	[Fact]
	public void MainAfterLoginShowsTheSecretaryTheNewsAndTheAlarmBadges()
	{
		// Rare quest 1, which user 1 has played, is over and waits to be claimed.
		lock (Server.S) Server.S["quests"]["rare"][0]["end_time"] = 0;
		LoginToMain();
		Run(() => false, 120);
		Assert.Equal("Welcome to the agency!", main.newsText.text);
		Assert.True(main.newsIcon.enabled);
		// The secretary (user card 1 = card 101) as its still image, drawn into the character's texture.
		Assert.Equal("101_rendererTexture", main.secCharObject.renderer.material.mainTexture.name);
		Assert.Equal("101_1_1", Object.FindObjectOfType<CommonCharacterPNG>().GetComponent<SpriteRenderer>().sprite.name);
		// Badges from the main frame's alarm: two news, gifts 3 seeded + the day's attendance gift, one unanswered follower,
		// two messages, one rare quest to claim.
		Assert.Equal("4", main.giftButton.noticeNumberObject.sprite.name);
		Assert.True(main.giftButton.noticeNumberObject.enabled);
		Assert.Equal("1", main.officeButton.noticeNumberObject.sprite.name);
		Assert.Equal("2", main.messageButton.noticeNumberObject.sprite.name);
		Assert.Equal("2", main.newsButton.noticeNumberObject.sprite.name);
		Assert.Equal("1", main.questButton.noticeNumberObject.sprite.name);
		Assert.True(main.questButton.noticeNumberObject.enabled);
		Assert.Equal("30/50", Bar("AP"));
		Assert.Equal("10", Bar("Level"));
		// Both banners of the frame (auction and vote), each its own button.
		Assert.Equal(new[] { "Rare Card Auction", "Summer Idol Vote" },
			main.bannerPosition.GetComponentsInChildren<main_banner_object>().Select(b => b.bannerText.text).OrderBy(t => t));
	}

	[Fact]
	public void TapOnAMainButtonLoadsItsScene()
	{
		LoginToMain();
		Host.Tap(main.questButton.gameObject);
		Assert.True(Run(() => Application.loadedLevelName == "scene_Quest_main", 10));
	}

	[Fact]
	public void LongPressRunsButtonLongFuncInsteadOfTheTap()
	{
		LoginToMain();
		main_button quest = main.questButton;
		Input.SetMouse(Camera.main.WorldToScreenPoint(quest.transform.position), true);
		Run(() => false, 60);
		// Held past longLimit: buttonLongFunc ran (a main_button has none of its own) and the button waits for the release.
		Assert.Equal(CommonButton.State.ButtonUP, quest.currentState);
		Input.SetMouse(Camera.main.WorldToScreenPoint(quest.transform.position), false);
		Run(() => false, 30);
		Assert.Equal("scene_Main", Application.loadedLevelName);
		Assert.Equal(CommonButton.State.Idle, quest.currentState);
	}

	// The status bar's AP charge popup, opened as the scenes open it when AP runs short.
	CommonPointChargePopup OpenApCharge()
	{
		GM.NoticeBar.pointChargePopup = ChargePopupPrefab();
		GM.NoticeBar.showPointChargePopup("AP");
		CommonPointChargePopup popup = null;
		Assert.True(Run(() => (popup = Object.FindObjectOfType<CommonPointChargePopup>()) != null && popup.itemButtons[0].menuFunc != null));
		return popup;
	}

	[Fact]
	public void ApRefillWithAnOwnedItemRaisesApAndSpendsTheItem()
	{
		LoginToMain();
		CommonPointChargePopup popup = OpenApCharge();
		CommonPopupItemButton drink = popup.itemButtons[0];
		Assert.Equal("1", drink.menuFuncValue);			// the owned Stamina Drink (x3), to use
		Assert.False(drink.buyObject.activeSelf);
		Host.Tap(drink.gameObject);
		Host.Tap(popup.buttonAccept);
		Assert.True(Run(() => GM.GM.User.ap == 50 && GM.networkQueue.Count == 0));
		Assert.Equal(2, GM.GM.itemList.Find(x => x.item_id == 1).quantity);
		Assert.Equal("50/50", Bar("AP"));
		Assert.Contains(Server.Posts, p => p.Key == "user/1/item" && p.Value["item_id"] == "1");
		lock (Server.S) Assert.Equal(50, (int)Server.S["users"][0]["action_point"]);
	}

	// With no drink left, the first choice is the shop's drink (1000 gold) to buy and use: chosen, asked, accepted.
	void BuyAndUseTheShopsDrink()
	{
		lock (Server.S) Server.S["user_items"][0]["quantity"] = 0;
		LoginToMain();
		CommonPointChargePopup popup = OpenApCharge();
		CommonPopupItemButton first = popup.itemButtons[0];
		Assert.False(first.useObject.activeSelf);
		Assert.Equal("1", first.menuFuncValue);
		Host.Tap(first.gameObject);
		Host.Tap(popup.buttonAccept);
		CommonPopupCore ask = null;
		Assert.True(Run(() => (ask = Object.FindObjectOfType<CommonPopupCore>()) != null && ask != popup
			&& ask.buttonAccept.GetComponent<CommonPopupButton>().menuFunc == "common_point_buy_n_use_checked"));
		Host.Tap(ask.buttonAccept);
	}

	[Fact]
	public void RefillWithNoItemLeftBuysOneAndUsesIt()
	{
		BuyAndUseTheShopsDrink();
		Assert.True(Run(() => GM.GM.User.ap == 50 && GM.networkQueue.Count == 0));
		Assert.Equal(49000, GM.GM.User.gold);
		Assert.Contains(Server.Posts, p => p.Key == "shop/immediately/1");
		lock (Server.S) Assert.Equal(0, (int)Server.S["user_items"][0]["quantity"]);
	}

	[Fact]
	public void RefillWithNoItemLeftAndTooLittleGoldIsRefusedByTheCodesOwnCheck()
	{
		lock (Server.S) Server.S["users"][0]["gold"] = 500;
		BuyAndUseTheShopsDrink();
		CommonPopupCore refusal = null;
		Assert.True(Run(() => (refusal = Object.FindObjectOfType<CommonPopupCore>()) != null
			&& refusal.objectTextContents.GetComponent<TextMesh>().text == StringManager.getString("common_1")));
		Assert.Equal(30, GM.GM.User.ap);
		Assert.DoesNotContain(Server.Posts, p => p.Key == "user/1/item" || p.Key.StartsWith("shop/"));
	}

	[Fact]
	public void TouchingTheSecretaryPlaysHerTouchVoiceOnceHerVoicePackIsThere()
	{
		LoginToMain();
		// Her voice pack, fetched as the voice download screen fetches it (the boot leaves voices out).
		GM.StartCoroutine(GM.network(Constains.networkType.getVoiceDownload, "1"));
		Assert.True(Run(() => GM.networkQueue.Count == 0));
		foreach (Constains.assetFileStruct a in GM.GM.assetDownloadList)
			GM.StartCoroutine(AssetBundleManager.downloadAssetBundle(a.name, a.url));
		Assert.True(Run(() => System.IO.File.Exists(CommonFunc.pathForDocumentsFile("L_1_01.unity3d"))));
		Host.Tap(main.secCharObject.gameObject);
		// V_Ctouch_1_0n of v_1.xml: clip L_1_01_01 of L_1_01.unity3d, on the GAMEMASTER.
		Assert.True(Run(() => GM.GetComponents<AudioSource>().Any(s => s.clip != null && s.clip.name == "L_1_01_01"), 30));
	}
}
