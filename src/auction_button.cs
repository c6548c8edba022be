using UnityEngine;
using System.Collections;

/// <summary>
/// Bid button of the auction scene: opens auction_core's bidding popup, whose OK runs
/// "auction_checking".
/// </summary>
public class auction_button : CommonButton {
	protected override void Awake(){
		base.Awake();
		buttonSound = true;
	}

	public override IEnumerator buttonFunc(){
		GameObject.Find("Auction").GetComponent<auction_core>().showBiddingPopup();
		yield return null;
	}
}
