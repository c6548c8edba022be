// Gift box, messages, vote and auction: each scene as it holds its core, rows and popups, used by taps
// after seeded user 1 (Tester) logs in. Seed: three gifts (1000 gold, a stamina drink, 10 prisms), messages from
// Friend and Rival, 100 activity points, a vote at 10 points a vote, an auction whose top bid is Rival's 20 prisms.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GiftMessageTests : TestHost
{
	public GiftMessageTests()
	{
		// Builds the objects of each of the four scenes as its level loads. Other levels get
		// nothing here. The scene's scripts therefore start with their fields already wired, and
		// each test can find them by name after OpenScene.
		Player.LevelLoaded += level => {
			if (level == "scene_Giftbox") BuildGiftbox();
			else if (level == "scene_Message") BuildMessage();
			else if (level == "scene_Vote") BuildVote();
			else if (level == "scene_Auction") BuildAuction();
		};
	}

	// ---- the tests ----

	[Fact]
	public void GiftTakenThenAllUntilTheBoxIsEmpty()
	{
		LogInAsSeededUser();
		OpenScene("scene_Giftbox");
		Transform list = GameObject.Find("Giftbox").GetComponent<giftbox_core>().listSpot;
		// Gift 5: the login's first-day attendance reward, 1000 gold.
		Assert.Equal(new[] { "5", "3", "2", "1" }, Rows(list));

		// Taps the get button of the row named 1. Rows are named by gift id.
		Host.Tap(list.FindChild("1").GetComponent<giftbox_object_core>().getButton.gameObject);
		// The popup text and the row count are checked together. The popup can open before the row
		// is removed, so checking only one of them could pass too early.
		Assert.True(Run(() => PopupText() == StringManager.getString("giftbox_0") && Rows(list).Length == 3));
		Assert.Equal("1", Server.Posts.Single(p => p.Key == "user/1/gift").Value["gift_id"]);
		// These asserts tie gift 1 to 1000 gold. Gold reads 51000 here, then 52000 once GetAll
		// adds gift 5's 1000.
		Assert.Equal(51000, GM.GM.User.gold);
		Assert.Equal(new[] { "5", "3", "2" }, Rows(list));
		// Closes the first popup, so the giftbox_0 check after GetAll can only pass on the second
		// popup.
		Host.Tap(Popup().buttonAccept);

		Host.Tap(GameObject.Find("GetAll"));
		Assert.True(Run(() => PopupText() == StringManager.getString("giftbox_0") && Rows(list).Length == 0));
		Assert.Contains(Server.Posts, p => p.Key == "user/1/gifts");
		Assert.Empty(GM.GM.giftList);
		Assert.Equal(52000, GM.GM.User.gold);
		Assert.Equal(100 + 10, GM.GM.User.amusement_coin);
		// Reads the server's store under its lock, as every direct read of Server.S in these tests
		// does.
		lock (Server.S) {
			Assert.Equal(52000, (int)Server.S["users"][0]["gold"]);
			// Item 1's quantity is the seeded 3 plus the one from the gift.
			Assert.Equal(3 + 1, (int)Server.S["user_items"].AsArray().First(x => (int)x["user_id"] == 1 && (int)x["item_id"] == 1)["quantity"]);
		}
	}

	[Fact]
	public void MessageWrittenToAFriendAndToAllThenDeletedByTheReceiver()
	{
		LogInAsSeededUser();
		OpenScene("scene_Message");
		message_core message = GameObject.Find("Message").GetComponent<message_core>();
		// Message rows are named by message id, the newest first.
		Assert.Equal(new[] { "2", "1" }, Rows(message.listSpot));
		Assert.Equal("Friend", Row(message, "1", "name"));

		// Reply to Friend's message, typed in the scene's own window.
		Host.Tap(message.listSpot.FindChild("1/reply").gameObject);
		Assert.True(message.inputWindow.activeSelf);
		Write(message, "Hello Friend");
		// Single fails if the reply was posted twice or not at all. The target is user 2.
		Assert.Equal("2", Server.Posts.Single(p => p.Key == "message").Value["to_user_ids"]);
		// Then to every friend.
		Host.Tap(GameObject.Find("SendAll"));
		Write(message, "Hello all");
		Assert.Equal("Hello all", Server.Posts.Single(p => p.Key == "messages/all").Value["message"]);

		// As the receiver, the two messages just sent (ids 4 and 3) sit above the seeded message
		// 2.
		LogInAsSeededUser("friend@example.com");
		OpenScene("scene_Message");
		message = GameObject.Find("Message").GetComponent<message_core>();
		Assert.Equal(new[] { "4", "3", "2" }, Rows(message.listSpot));
		Assert.Equal(new[] { "Tester", "Tester" }, new[] { Row(message, "4", "name"), Row(message, "3", "name") });
		Assert.Equal(new[] { "Hello all", "Hello Friend" }, new[] { Row(message, "4", "text"), Row(message, "3", "text") });

		Host.Tap(message.listSpot.FindChild("3/delete").gameObject);
		Assert.Equal(StringManager.getString("message_4"), PopupText());
		Host.Tap(Popup().buttonAccept);
		// The row goes only after the server answers, so the list is polled rather than read once.
		Assert.True(Run(() => Rows(message.listSpot).SequenceEqual(new[] { "4", "2" })));
		Assert.Contains(Server.Posts, p => p.Key == "message/3/delete");
	}

	[Fact]
	public void MessageWithABannedWordIsNotSent()
	{
		LogInAsSeededUser();
		OpenScene("scene_Message");
		Host.Tap(GameObject.Find("Write"));
		// Player.Step lets the typed text reach the script before its accept button is tapped.
		GUI.SetFieldText(0, "운영자 hello");
		Player.Step();
		Host.Tap(Popup().buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("common_11")));
		// Runs 30 more steps with no condition. A message that was wrongly sent would then have
		// time to reach Server.Posts before the check.
		Run(() => false, 30);
		Assert.DoesNotContain(Server.Posts, p => p.Key == "message" || p.Key == "messages/all");
	}

	[Fact]
	public void VoteCastSpendsActivityPoints()
	{
		LogInAsSeededUser();
		OpenScene("scene_Vote");
		vote_core vote = GameObject.Find("Vote").GetComponent<vote_core>();
		// The seeded 100 activity points, shown as text.
		Assert.Equal("100", vote.usablePoint.text);
		// Ten votes for the leading card (101) at 10 points each.
		OpenVotePopup();
		// Ten votes at 10 points each cost all 100 points.
		Host.Tap(GameObject.Find("Vote10"));
		Host.Tap(Popup().buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("vote_4")));

		// The post goes to vote/1 and carries the card and the number of votes.
		Dictionary<string, string> post = Server.Posts.Single(p => p.Key == "vote/1").Value;
		Assert.Equal(new[] { "101", "10" }, new[] { post["card_id"], post["number"] });
		Assert.Equal(0, GM.GM.User.activity_point);
		Assert.Equal("0", vote.usablePoint.text);

		// Back on the screen the card shows the stand-in's count and the player's votes.
		GM.pushLoadScene("scene_Vote");
		Assert.True(Run(() => !GM.loadingScreen.activeSelf));
		vote = GameObject.Find("Vote").GetComponent<vote_core>();
		Assert.Equal("130", vote.listSpot.FindChild("1").GetComponent<vote_object>().pointText.text);
		Assert.Equal(10, GM.GM.voteinfo.voteitems[0].user_vote);
	}

	[Fact]
	public void VoteBeyondThePointsIsRefused()
	{
		LogInAsSeededUser();
		OpenScene("scene_Vote");
		OpenVotePopup();
		// A hundred votes would cost 1000 points, over the 100 held, so the popup refuses with
		// vote_3 before any request.
		Host.Tap(GameObject.Find("Vote100"));
		Host.Tap(Popup().buttonAccept);
		Assert.Equal(StringManager.getString("vote_3"), PopupText());
		Run(() => false, 30);
		Assert.DoesNotContain(Server.Posts, p => p.Key.StartsWith("vote/"));
		// The points are unchanged because nothing was spent.
		Assert.Equal(100, GM.GM.User.activity_point);
	}

	[Fact]
	public void BidUnderTheTopBidIsRefused()
	{
		LogInAsSeededUser();
		OpenScene("scene_Auction");
		auction_core auction = GameObject.Find("Auction").GetComponent<auction_core>();
		// Each bidder line is the rank, a dot, the name, two spaces and the price, then a newline.
		Assert.Equal("1. Rival  20\n", auction.biddersText.text);
		// A dash means the player has no bid yet.
		Assert.Equal("-", auction.myBidText.text);
		Host.Tap(GameObject.Find("Bid"));
		// A bid equal to the top bid is refused. The lowest acceptable bid, 20 + 1 = 21, is named
		// in the auction_1 message.
		GUI.SetFieldText(0, "20");
		Player.Step();
		Host.Tap(Popup().buttonAccept);
		Assert.Equal(StringManager.getString("auction_1", new string[] { "21", "AC" }), PopupText());
		Run(() => false, 30);
		Assert.DoesNotContain(Server.Posts, p => p.Key.StartsWith("auction/"));
	}

	[Fact]
	public void BidOverThePlayersPrismsIsRefused()
	{
		LogInAsSeededUser();
		OpenScene("scene_Auction");
		Host.Tap(GameObject.Find("Bid"));
		// 500 is over what the player holds, so the refusal is the common_0 popup.
		GUI.SetFieldText(0, "500");
		Player.Step();
		Host.Tap(Popup().buttonAccept);
		Assert.Equal(StringManager.getString("common_0"), PopupText());
		Run(() => false, 30);
		Assert.DoesNotContain(Server.Posts, p => p.Key.StartsWith("auction/"));
	}

	[Fact]
	public void BidSentAndShownAsThePlayersOwn()
	{
		LogInAsSeededUser();
		OpenScene("scene_Auction");
		auction_core auction = GameObject.Find("Auction").GetComponent<auction_core>();
		// The popup opens with the lowest acceptable bid typed in: one over Rival's 20.
		Host.Tap(GameObject.Find("Bid"));
		// The first accept confirms the prefilled 21. The second sends it, and auction_2 reports
		// rank 1.
		Host.Tap(Popup().buttonAccept);
		Assert.Equal(StringManager.getString("auction_0", new string[] { "21", "AC" }), PopupText());
		Host.Tap(Popup().buttonAccept);
		Assert.True(Run(() => PopupText() == StringManager.getString("auction_2", new string[] { "21", "AC", "1" })));
		// Own bid text is rank, dot, space, price.
		Assert.True(Run(() => auction.myBidText.text == "1. 21"));

		Assert.Equal("21", Server.Posts.Single(p => p.Key == "auction/1").Value["bidding_price"]);
		// The list is re-ranked with the new top bid first.
		Assert.Equal("1. Tester  21\n2. Rival  20\n", auction.biddersText.text);
	}

	// ---- the path to the screens ----

	// Taps the leading card (101) of the vote list; its popup opens the frame after.
	void OpenVotePopup()
	{
		Host.Tap(GameObject.Find("Vote").GetComponent<vote_core>().listSpot.FindChild("1").gameObject);
		// The popup appears a frame after the tap, so it is waited for.
		Assert.True(Run(() => Popup() != null));
	}

	// Types into the message window and taps its send button, then closes the "sent" popup.
	void Write(message_core message, string text)
	{
		// Field 0 is the first text field on screen. Step passes the text on before msgStr is
		// checked.
		GUI.SetFieldText(0, text);
		Player.Step();
		Assert.Equal(text, message.msgStr);
		Host.Tap(message.inputWindow.transform.FindChild("Send").gameObject);
		// Also waits for the network indicator to go off, so the next tap is not taken while the
		// request is still running.
		Assert.True(Run(() => PopupText() == StringManager.getString("officeFriend_1") && !GM.networkWorkingObjectSet.activeSelf));
		// A successful send closes the input window.
		Assert.False(message.inputWindow.activeSelf);
		Host.Tap(Popup().buttonAccept);
	}

	// The rows a list holds (those not being destroyed), by name.
	static string[] Rows(Transform list)
	{
		// Unity's == null is true for a destroyed object. A child that is destroyed but not yet
		// removed still counts in childCount, and the null check skips it.
		return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject).Where(g => g != null).Select(g => g.name).ToArray();
	}

	static string Row(message_core message, string row, string field)
	{
		// Finds the TextMesh child named field under the row named row.
		return message.listSpot.FindChild(row + "/" + field).GetComponent<TextMesh>().text;
	}

	// ---- the scenes' objects ----

	static GameObject Scene(string name)
	{
		// Created inactive so that every field is wired before SetActive(true) runs the scripts'
		// Awake and OnEnable.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}


	static Transform List(GameObject parent)
	{
		Transform t = Host.Add<Transform>(parent, "List");
		t.position = new Vector3(100, 100, 0);
		t.gameObject.AddComponent<BoxCollider>();
		t.gameObject.AddComponent<SmoothMove>();
		return t;
	}

	static void BuildGiftbox()
	{
		GameObject go = Scene("Giftbox");
		giftbox_core core = go.AddComponent<giftbox_core>();
		core.listSpot = List(go);
		// The row prefab is cloned by the scene script once for each entry.
		GameObject row = Player.NewPrefab("giftRow");
		giftbox_object_core g = row.AddComponent<giftbox_object_core>();
		g.icon = Sr(row, "icon");
		g.nameText = Text(row, "name");
		g.descText = Text(row, "desc");
		g.timeText = Text(row, "time");
		g.getButton = Button<giftbox_button>(row, "get", new Vector3(300, 0, 0), "giftbox_get");
		g.quantity = Sr(row, "quantity").gameObject.AddComponent<Common_reward_number>();
		// Six digit sprites for the quantity number, with etc as an extra sprite.
		g.quantity.numberObject = Enumerable.Range(0, 6).Select(i => Sr(g.quantity.gameObject, "digit" + i)).ToArray();
		g.quantity.numberSprite = Digits();
		g.quantity.etcObject = Sr(g.quantity.gameObject, "etc");
		core.giftPrefab = row;
		Button<giftbox_button>(go, "GetAll", new Vector3(100, 300, 0), "giftbox_get_all");
		go.SetActive(true);
	}

	static void BuildMessage()
	{
		GameObject go = Scene("Message");
		message_core core = go.AddComponent<message_core>();
		core.listSpot = List(go);
		GameObject row = Player.NewPrefab("messageRow");
		// These TextMesh children are the ones Row reads by name.
		foreach (string n in new[] { "name", "time", "text" }) Text(row, n);
		Button<message_button>(row, "reply", new Vector3(200, 0, 0), "message_reply");
		Button<message_button>(row, "delete", new Vector3(300, 0, 0), "message_delete");
		core.messagePrefab = row;
		// Send is a child of the input window, so Write finds it through inputWindow.
		core.inputWindow = Host.Add<Transform>(go, "InputWindow").gameObject;
		// The send button that Write taps.
		Button<message_button>(core.inputWindow, "Send", new Vector3(-100, 300, 0), "message_send_target");
		Button<message_button>(go, "SendAll", new Vector3(100, 300, 0), "message_send_all");
		Button<message_button>(go, "Write", new Vector3(200, 300, 0), "message_write");
		go.SetActive(true);
	}

	static CommonCardSmall Card(GameObject parent)
	{
		CommonCardSmall card = Host.Add<CommonCardSmall>(parent, "card");
		card.BlankCardImage = Sr(card.gameObject, "blank");
		card.CardImageObject = Sr(card.gameObject, "image");
		card.maskObject = Sr(card.gameObject, "mask");
		card.selectObject = Sr(card.gameObject, "select");
		// Empty arrays, so level and tier have no sprites to set.
		card.LevelObject = new SpriteRenderer[0];
		card.TierObject = new SpriteRenderer[0];
		return card;
	}

	static vote_numbers VoteNumber(GameObject parent, string name)
	{
		vote_numbers n = Host.Add<vote_numbers>(parent, name);
		// Five digit sprites for each vote number.
		n.numberObject = Enumerable.Range(0, 5).Select(i => Sr(n.gameObject, "digit" + i)).ToArray();
		n.numberSprite = Digits();
		return n;
	}

	static void BuildVote()
	{
		GameObject go = Scene("Vote");
		vote_core core = go.AddComponent<vote_core>();
		core.listSpot = List(go);
		core.voteDesc = Text(go, "desc");
		core.usablePoint = Text(go, "usablePoint");
		core.remainTime = Text(go, "remainTime");
		core.refreshTime = Text(go, "refreshTime");
		// The card is itself a button; tapping a row opens the vote popup.
		vote_object v = PrefabButton<vote_object>("voteCard", new Vector3(100, 100, 1));
		GameObject card = v.gameObject;
		v.doVote = Sr(card, "doVote");
		v.characterCard = Card(card);
		v.rankingNumber = VoteNumber(card, "ranking");
		v.priceNumber = VoteNumber(card, "price");
		v.pointText = Text(card, "point");
		core.votePrefab = card;

		GameObject popup = Host.PopupPrefab<vote_select_popup>("votePopup");
		vote_select_popup p = popup.GetComponent<vote_select_popup>();
		p.buttonAccept.GetComponent<CommonPopupButton>().menuFunc = "vote_do_vote";
		// The three choices are spaced along x as -2 + 2i, which gives -2, 0 and 2.
		vote_button[] choices = new[] { "Vote1", "Vote10", "Vote100" }.Select((n, i) => Button<vote_button>(popup, n, new Vector3(-2 + 2 * i, 1, 0), "vote_select")).ToArray();
		SpriteRenderer[] checks = choices.Select(b => Sr(b.gameObject, "check")).ToArray();
		// Each button, check and number is wired by its order in choices: 1, 10, 100.
		p.vote1Button = choices[0].gameObject; p.vote10Button = choices[1].gameObject; p.vote100Button = choices[2].gameObject;
		p.vote1Check = checks[0]; p.vote10Check = checks[1]; p.vote100Check = checks[2];
		p.vote1Number = VoteNumber(choices[0].gameObject, "number");
		p.vote10Number = VoteNumber(choices[1].gameObject, "number");
		p.vote100Number = VoteNumber(choices[2].gameObject, "number");
		core.votePopupPrefab = popup;
		go.SetActive(true);
	}

	static void BuildAuction()
	{
		GameObject go = Scene("Auction");
		auction_core core = go.AddComponent<auction_core>();
		core.rewardCard = Card(go);
		core.titleText = Text(go, "title");
		core.descText = Text(go, "desc");
		core.remainTimeText = Text(go, "remainTime");
		core.entryPriceText = Text(go, "entryPrice");
		core.biddersText = Text(go, "bidders");
		core.rewardsText = Text(go, "rewards");
		core.myBidText = Text(go, "myBid");
		// The bid popup is cloned when Bid is tapped. It opens with the lowest acceptable bid.
		core.biddingPopupPrefab = Host.PopupPrefab<auction_bidding_popup>("biddingPopup");
		// Tapped by name as Bid in the auction tests.
		Host.Button<auction_button>(go, "Bid", new Vector3(100, 300, 0));
		go.SetActive(true);
	}
}
