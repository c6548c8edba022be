// Shop and prism purchases: the shop scenes as they hold shop_core, its tiles and popups, bought
// through by taps; seeded user 1 has 50000 gold, 100 prisms and a 15% prism coupon.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each shop scene is built by BuildShop when it loads. Tests then tap tiles and popups and check
/// the client's user data and the fake server.
/// </summary>
public class ShopTests : TestHost
{
	public ShopTests()
	{
		// BuildShop is subscribed for every level load and ignores levels that are not shop
		// scenes.
		Player.LevelLoaded += BuildShop;
	}

	// ---- the tests ----

	[Fact]
	public void ItemBoughtForGoldThroughTheBuyPopup()
	{
		OpenShop("scene_Shop_item");
		Host.Tap(GameObject.Find("1"));
		shop_itemBuyPopup_Core buy = Popup().GetComponent<shop_itemBuyPopup_Core>();
		// Item 1 is sold as 1 for 1000 gold and as 3 for 5 prisms.
		Assert.Equal(new[] { "1", "3" }, buy.quantityNumbers.Select(Shown));
		Assert.Equal(new[] { "1000", "5" }, buy.priceNumbers.Select(Shown));
		// Two taps, the second button first, show that selection is exclusive: the last tap wins
		// and only its check is lit.
		Host.Tap(buy.selectButtons[1]);
		Host.Tap(buy.selectButtons[0]);
		Assert.True(buy.selectButtons[0].transform.FindChild("check").GetComponent<SpriteRenderer>().enabled);
		Assert.False(buy.selectButtons[1].transform.FindChild("check").GetComponent<SpriteRenderer>().enabled);
		// Accepting the buy popup opens a confirmation naming the item and quantity. Accepting
		// that sends the purchase.
		Host.Tap(buy.buttonAccept);
		Assert.Equal(StringManager.getString("store_10", new string[] { "Stamina Drink", "1" }), PopupText());
		Host.Tap(Popup().buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("store_1")));

		Assert.Contains(Server.Posts, p => p.Key == "shop/1");
		// 50000 gold less the 1000 price of the one-item entry.
		Assert.Equal(49000, GM.GM.User.gold);
		Assert.Equal(ServerItemCount(1), GM.GM.itemList.Find(x => x.item_id == 1).quantity);
		// The client's count matches the server row. It is 4 once the bought one is added to the
		// seeded count.
		Assert.Equal(4, GM.GM.itemList.Find(x => x.item_id == 1).quantity);
		Assert.Equal("4", Shown(GameObject.Find("1").GetComponent<shop_itemObject_Core>().amountNumber));
	}

	[Fact]
	public void BuyWithTooLittleGoldIsRefused()
	{
		// 500 gold is below the 1000 price of the gold entry.
		lock (Server.S) Server.S["users"][0]["gold"] = 500;
		OpenShop("scene_Shop_item");
		Host.Tap(GameObject.Find("1"));
		// The first accept is on the buy popup and the second on its confirmation. Neither leads
		// to a post.
		Host.Tap(Popup().buttonAccept);
		Host.Tap(Popup().buttonAccept);
		// Thirty steps give a stray request time to arrive before the checks.
		Run(() => false, 30);
		Assert.Equal(StringManager.getString("common_1"), PopupText());
		Assert.DoesNotContain(Server.Posts, p => p.Key.StartsWith("shop/"));
		Assert.Equal(500, GM.GM.User.gold);
	}

	[Fact]
	public void UnpaidPrismPurchaseAddsNothing()
	{
		OpenShop("scene_Shop_cash");
		// Pack 3's tile draws its store price on KR.
		Assert.Equal("11000", Shown(GameObject.Find("3").GetComponent<shop_itemObject_Core>().chargeNumber.numberObject));
		BuyPrismPack3();
		// With no completed store purchase, the flow ends on the common_8 message.
		Assert.True(Run(() => PopupText() == StringManager.getString("common_8")));
		// After 120 steps, no purchase post may have been made and the network indicator must be
		// hidden again.
		Run(() => false, 120);
		Assert.DoesNotContain(Server.Requests, r => r.StartsWith("POST purchase/"));
		Assert.Equal(100, GM.GM.User.amusement_coin);
		lock (Server.S) Assert.Equal(100, (int)Server.S["users"][0]["amusement_coin"]);
		Assert.False(GM.networkWorkingObjectSet.activeSelf);
	}

	[Fact]
	public void CompletedPrismPurchaseAddsThePrisms()
	{
		OpenShop("scene_Shop_cash");
		// This makes the next store purchase complete, which leads to the purchase post and the
		// common_10 message.
		GoogleIAB.testCompleteNextPurchase();
		BuyPrismPack3();
		Assert.True(Run(() => PopupText() == StringManager.getString("common_10")));

		KeyValuePair<string, Dictionary<string, string>> post = Server.Posts.Single(p => p.Key.StartsWith("purchase/"));
		// Pack 3 is posted under product key ACJ03, with the coupon id and the store name.
		Assert.Equal("purchase/ACJ03", post.Key);
		Assert.Equal("1", post.Value["coupon_id"]);
		Assert.Equal("GOOGLEPLAY", post.Value["store"]);
		// Pack 3: 100 prisms, 10 bonus, and the coupon's 15% of 100.
		Assert.Equal(100 + 125, GM.GM.User.amusement_coin);
		// The used coupon is gone, so the panel is hidden again.
		Assert.False(GameObject.Find("Shop").GetComponent<shop_core>().couponUsable);
	}

	[Fact]
	public void OfficeRenamedWithTheNameChangeItem()
	{
		OpenShop("scene_Shop_item");
		// Tile 6 is the name change item. It opens shop_nameChangePopup instead of the buy popup.
		Host.Tap(GameObject.Find("6"));
		Assert.NotNull(Popup().GetComponent<shop_nameChangePopup>());
		// The name is typed into the first GUI field. One step passes so the popup reads it before
		// OK is tapped.
		GUI.SetFieldText(0, "Neo");
		Player.Step();
		Host.Tap(Popup().buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("store_1")));

		Assert.Equal("Neo", Server.Posts.Single(p => p.Key == "shop/6").Value["param1"]);
		// 100 prisms less 50 for the name change.
		Assert.Equal(50, GM.GM.User.amusement_coin);
		// Reloading the main frame from the server shows that the new name is stored there, not
		// only on the client.
		Assert.True(RunToEnd(GM.network(Constains.networkType.getMainFrame)));
		Assert.False(GM.getNetworkError());
		Assert.Equal("Neo", GM.GM.User.name);
	}

	[Fact]
	public void EventShopPurchase()
	{
		OpenShop("scene_Shop_item");
		// This button is built only in the item shop; its loadScene value "Shop_event" opens
		// scene_Shop_event.
		Host.Tap(GameObject.Find("shopButton_eventShop"));
		WaitForScene("scene_Shop_event");
		shop_core shop = GameObject.Find("Shop").GetComponent<shop_core>();
		Assert.Equal("Spring Fair", shop.coupon.titleText.text);
		// Event item 1: three stamina drinks for 10 prisms.
		Host.Tap(GameObject.Find("1"));
		Assert.Equal(StringManager.getString("store_10", new string[] { "Fair Drink", "3" }), PopupText());
		Host.Tap(Popup().buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("store_1")));

		Assert.Contains(Server.Posts, p => p.Key == "item/event/1/1");
		// 100 prisms less the 10 for this entry; the quantity of 6 includes the three drinks just
		// added.
		Assert.Equal(90, GM.GM.User.amusement_coin);
		Assert.Equal(6, GM.GM.itemList.Find(x => x.item_id == 1).quantity);
		Assert.Equal("6", Shown(GameObject.Find("1").GetComponent<shop_albumObject_Core>().amountNumber));
	}

	// The gold shop's pack amount is the shop entry's quantity (no shop entry carries an effect).
	[Fact]
	public void GoldPackBoughtWithPrisms()
	{
		OpenShop("scene_Shop_gold");
		Host.Tap(GameObject.Find("7"));
		Assert.Equal(StringManager.getString("store_6", new string[] { "25000" }), PopupText());
		Host.Tap(Popup().buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("store_13")));

		// 50000 gold plus the 25000 pack, paid for with all 100 prisms.
		Assert.Equal(75000, GM.GM.User.gold);
		Assert.Equal(0, GM.GM.User.amusement_coin);
	}

	// ---- the path to the shop ----

	// Seeded user 1 logs in and opens a shop scene.
	void OpenShop(string scene)
	{
		LogInAsSeededUser();
		Assert.Equal("Tester", GM.GM.User.name);
		OpenScene(scene);
	}

	void BuyPrismPack3()
	{
		Host.Tap(GameObject.Find("3"));
		// With the 15% coupon: OK buys pack 3 with it.
		Assert.Equal(StringManager.getString("store_7", new string[] { "15" }), PopupText());
		Host.Tap(Popup().buttonAccept);
	}

	int ServerItemCount(int itemId)
	{
		// This reads user 1's row for the item. First throws when the user has no such row.
		lock (Server.S) return (int)Server.S["user_items"].AsArray().First(x => (int)x["user_id"] == 1 && (int)x["item_id"] == itemId)["quantity"];
	}

	// The number a shop_itemObject_Number (or a price's digits) shows: its enabled digits, most significant first.
	static string Shown(shop_itemObject_Number n) { return Shown(n.numberObject); }

	static string Shown(SpriteRenderer[] digits)
	{
		// Index 0 is the least significant digit, so the enabled digits are reversed before their
		// sprite names are joined. For example, if digits 0 to 3 show 0, 0, 0 and 1 and digits 4
		// and 5 are off, the result is "1000".
		return string.Concat(digits.Where(d => d.enabled).Reverse().Select(d => d.sprite.name));
	}

	// ---- the shop scenes' objects ----

	static void BuildShop(string level)
	{
		// Only these four levels are shop scenes; each maps to the SceneType that shop_core is
		// given.
		Dictionary<string, shop_core.SceneType> scenes = new Dictionary<string, shop_core.SceneType> {
			{ "scene_Shop_item", shop_core.SceneType.itemshop }, { "scene_Shop_cash", shop_core.SceneType.acshop },
			{ "scene_Shop_gold", shop_core.SceneType.goldshop }, { "scene_Shop_event", shop_core.SceneType.eventShop } };
		if (!scenes.ContainsKey(level)) return;
		GameObject go = new GameObject("Shop");
		// The shop object stays inactive until its fields and prefabs are set, so shop_core starts
		// with all of them in place.
		go.SetActive(false);
		shop_core shop = go.AddComponent<shop_core>();
		shop.sceneType = scenes[level];
		shop.itemListSpot = Host.Add<Transform>(go, "ItemList");
		shop.itemListSpot.position = new Vector3(10, 50, 0);
		// Only the prism shop's tiles are charge items with a price display.
		shop.shopObjectPrefab = ItemTilePrefab(shop.sceneType == shop_core.SceneType.acshop);
		shop.albumObjectPrefab = AlbumTilePrefab();
		shop.itemBuyPopup = BuyPopupPrefab();
		shop.nameChangePopup = Host.PopupPrefab<shop_nameChangePopup>("nameChangePopup");
		// The non-item shops get the coupon panel, and the item shop gets the event shop button
		// instead.
		if (shop.sceneType != shop_core.SceneType.itemshop) {
			shop.coupon = Host.Add<shop_coupon_Core>(go, "Coupon");
			shop.coupon.titleText = Host.Add<TextMesh>(shop.coupon.gameObject, "Title");
			shop.coupon.descText = Host.Add<TextMesh>(shop.coupon.gameObject, "Desc");
		} else {
			Button<shop_button>(go, "shopButton_eventShop", new Vector3(3, 4, 0), "loadScene").menuFuncValue = "Shop_event";
		}
		go.SetActive(true);
	}

	static GameObject ItemTilePrefab(bool charge)
	{
		shop_itemObject_Core t = PrefabButton<shop_itemObject_Core>("shopObject", new Vector3(1, 0.5f, 0.1f));
		GameObject p = t.gameObject;
		t.itemNameText = Host.Add<TextMesh>(p, "Name");
		t.itemDescText = Host.Add<TextMesh>(p, "Desc");
		t.icon = Host.Add<SpriteRenderer>(p, "Icon");
		t.costType = Host.Add<SpriteRenderer>(p, "CostType");
		t.costTypes = Sprites(3).ToList();
		t.priceNumber = Number(p, "Price");
		t.amountNumber = Number(p, "Amount");
		if (charge) {
			t.itemType = shop_itemObject_Core.ItemObjectType.chargeItem;
			CommonACChargeNumber c = t.chargeNumber = Host.Add<CommonACChargeNumber>(p, "Charge");
			// The charge price has seven digit renderers plus two comma renderers and a currency
			// sign.
			c.numberObject = Enumerable.Range(0, 7).Select(i => Sr(c.gameObject, "digit" + i)).ToArray();
			c.numberSprite = Digits();
			c.comma1 = Sr(c.gameObject, "comma1");
			c.comma2 = Sr(c.gameObject, "comma2");
			c.priceObject = Sr(c.gameObject, "sign");
			c.priceSprite = Sprites(3);
		}
		return p;
	}

	static GameObject AlbumTilePrefab()
	{
		shop_albumObject_Core t = PrefabButton<shop_albumObject_Core>("albumObject", new Vector3(1, 0.5f, 0.1f));
		GameObject p = t.gameObject;
		t.albumNameText = Host.Add<TextMesh>(p, "Name");
		t.albumDesc1Text = Host.Add<TextMesh>(p, "Desc1");
		t.albumDesc2Text = Host.Add<TextMesh>(p, "Desc2");
		t.icon = Host.Add<SpriteRenderer>(p, "Icon");
		t.costType = Host.Add<SpriteRenderer>(p, "CostType");
		t.costTypes = Sprites(5).ToList();
		t.bought = Host.Add<SpriteRenderer>(p, "Bought");
		t.sale = Host.Add<SpriteRenderer>(p, "Sale");
		t.priceNumber = Number(p, "Price");
		t.amountNumber = Number(p, "Amount");
		t.saleNumber = Number(p, "SalePrice");
		return p;
	}

	// The buy popup: one check button per shop entry of the item, each with its quantity and price.
	static GameObject BuyPopupPrefab()
	{
		GameObject p = Host.PopupPrefab<shop_itemBuyPopup_Core>("itemBuyPopup");
		shop_itemBuyPopup_Core core = p.GetComponent<shop_itemBuyPopup_Core>();
		// The popup has two select buttons, so it can show at most two entries of an item.
		core.selectButtons = new GameObject[2];
		core.quantityNumbers = new shop_itemObject_Number[2];
		core.priceNumbers = new shop_itemObject_Number[2];
		for (int i = 0; i < 2; i++) {
			// The buttons are placed at x -1 and 1. Each uses the shop_item_buy_select function
			// and has a check renderer for its selected state.
			shop_button b = Button<shop_button>(p, "Select" + (i + 1), new Vector3(-1 + 2 * i, 0, 0), "shop_item_buy_select");
			Host.Add<SpriteRenderer>(b.gameObject, "check");
			core.selectButtons[i] = b.gameObject;
			core.quantityNumbers[i] = Number(b.gameObject, "Quantity");
			core.priceNumbers[i] = Number(b.gameObject, "Price");
		}
		return p;
	}

	static shop_itemObject_Number Number(GameObject parent, string name)
	{
		shop_itemObject_Number n = Host.Add<shop_itemObject_Number>(parent, name);
		// Six digit renderers per number, with ten sprites to draw them from.
		n.numberObject = Enumerable.Range(0, 6).Select(i => Host.Add<SpriteRenderer>(n.gameObject, "digit" + i)).ToArray();
		n.numberSprite = Sprites(10);
		return n;
	}
}
