/*
 * Shows the running auction and places the player's bids. Start fetches the auction into
 * GM.GM.auctionInfo and fills every text from it. auction_button calls showBiddingPopup, and the
 * popup's OK hands the typed amount to checkBidding, which either refuses it or stores it in
 * biddingGold and asks to confirm. doBidding then posts biddingGold and, on success, reports the
 * ranking and reloads the whole auction, so checkBidding must run before doBidding.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The auction scene (object "Auction"): shows the running auction from GM.GM.auctionInfo, its top
/// bidders, its rewards and the player's own bid, and places the player's bids.
/// </summary>
public class auction_core : MonoBehaviour {
	public GameObject biddingPopupPrefab;
	public CommonCardSmall rewardCard;
	public TextMesh titleText;
	public TextMesh descText;
	public TextMesh remainTimeText;
	public TextMesh entryPriceText;
	public TextMesh biddersText;
	public TextMesh rewardsText;
	public TextMesh myBidText;
	GameManager GM;
	/// <summary>
	/// Holds the last bid that passed checkBidding; doBidding posts this value.
	/// </summary>
	int biddingGold;

	IEnumerator Start(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		yield return StartCoroutine(initAuction());
		GM.showFiveRocksPlacement("OnAuction");
		GM.setLoadingScreen(false);
	}

	IEnumerator initAuction(){
		yield return StartCoroutine(GM.network(Constains.networkType.getAuction));
		// After a network error the texts keep what they showed before, and Start still hides the
		// loading screen.
		if(GM.getNetworkError()){
			yield break;
		}
		Constains.auctionStruct auction = GM.GM.auctionInfo;
		titleText.text = auction.title;
		descText.text = CommonFunc.wrapLine(descText.gameObject, auction.description, 450, false);
		// Remaining time is clamped at zero, so an ended auction shows 0d 00:00:00; 90,061,000 ms
		// left gives "1d 01:01:01".
		TimeSpan time = TimeSpan.FromMilliseconds(Math.Max(0, auction.end_time - CommonFunc.GetCurrentUnixTimestampMillis()));
		remainTimeText.text = string.Format("{0}d {1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
		// With this format 0 shows "0" and 1234567 shows "1,234,567".
		entryPriceText.text = string.Format("{0:###,###,##0}", auction.entry_price);
		// Only card rewards ("CA") set the reward card; other reward types leave it unchanged.
		if(auction.reward_type == "CA"){
			rewardCard.initVoteNAuctionCard(auction.reward_id, auction.special);
		}
		string bidders = string.Empty;
		foreach(Constains.auctionBidderStruct bidder in auction.bidders){
			bidders += bidder.ranking + ". " + bidder.name + "  " + string.Format("{0:###,###,##0}", bidder.bidding_price) + "\n";
		}
		biddersText.text = bidders;
		string rewards = string.Empty;
		foreach(Constains.auctionRewardStruct reward in auction.rewards){
			rewards += reward.start_rank + "-" + reward.end_rank + " : " + reward.desctiption + "\n";
		}
		rewardsText.text = rewards;
		// A bidding price of 0 means no bid and shows "-"; otherwise ranking and price, e.g. "3.
		// 12,000".
		myBidText.text = (auction.myBidInfo.bidding_price > 0) ? auction.myBidInfo.ranking + ". " + string.Format("{0:###,###,##0}", auction.myBidInfo.bidding_price) : "-";
	}

	/// <summary>
	/// A bid must reach the entry price and top the highest bid so far.
	/// </summary>
	int minimumBid(){
		int topBid = 0;
		foreach(Constains.auctionBidderStruct bidder in GM.GM.auctionInfo.bidders){
			topBid = Mathf.Max(topBid, bidder.bidding_price);
		}
		// Entry price 1,000 with a top bid of 1,500 gives 1,501; with no bidders it gives 1,000.
		return Mathf.Max(GM.GM.auctionInfo.entry_price, topBid + 1);
	}

	int ownedAmount(){
		// Bidding type "AC" spends amusement coins; any other type spends gold.
		return (GM.GM.auctionInfo.bidding_type == "AC") ? GM.GM.User.amusement_coin : GM.GM.User.gold;
	}

	/// <summary>
	/// Opens the bidding popup with the lowest acceptable bid typed in.
	/// </summary>
	public void showBiddingPopup(){
		GameObject popupObject = Instantiate(biddingPopupPrefab) as GameObject;
		popupObject.GetComponent<auction_bidding_popup>().initBiddingPopup(minimumBid(), GM.GM.auctionInfo.title);
	}

	/// <summary>
	/// Refuses a bid under the minimum or above what the player owns, with a popup and no
	/// request; otherwise asks to confirm, and the confirm runs "auction_bidding" (doBidding).
	/// </summary>
	public void checkBidding(int gold){
		GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
		CommonPopupCore popup = popupObject.GetComponent<CommonPopupCore>();
		string priceType = GM.GM.auctionInfo.bidding_type;
		// The minimum is checked first, so a bid that is too low and also unaffordable gets the
		// minimum warning.
		if(gold < minimumBid()){
			popup.initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("auction_1", new string[]{minimumBid().ToString(), priceType}));
			popup.buttonCancel.SetActive(false);
		}else if(gold > ownedAmount()){
			popup.initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString(priceType == "AC" ? "common_0" : "common_1"));
			popup.buttonCancel.SetActive(false);
		}else{
			biddingGold = gold;
			popup.initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("auction_0", new string[]{gold.ToString(), priceType}), "auction_bidding");
		}
	}

	public void doBidding(){
		StartCoroutine(doBiddingCoroutine());
	}

	IEnumerator doBiddingCoroutine(){
		yield return StartCoroutine(GM.network(Constains.networkType.postAuctionBidding, biddingGold.ToString()));
		// After an error there is no popup and no reload; biddingGold keeps its value.
		if(!GM.getNetworkError()){
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			// The ranking is read from myBidInfo before initAuction fetches the auction again.
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("auction_2", new string[]{biddingGold.ToString(), GM.GM.auctionInfo.bidding_type, GM.GM.auctionInfo.myBidInfo.ranking.ToString()}));
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			yield return StartCoroutine(initAuction());
		}
	}
}
