using UnityEngine;

/// <summary>
/// Bidding popup of the auction: the bid is typed in a text field and kept in goldAmount; OK runs
/// "auction_checking", which hands goldAmount to auction_core.checkBidding.
/// </summary>
public class auction_bidding_popup : CommonPopupCore {
	[HideInInspector]
	public int goldAmount;
	bool loaded;

	protected override void Update(){
		base.Update();
		// Text that is not a number leaves 0, which checkBidding refuses.
		int.TryParse(popupInputText, out goldAmount);
	}

	protected override void OnGUI(){
		if(loaded){
			popupStyle.fontSize = CommonFunc.calcFontSize(23);
			popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 9, popupStyle);
		}
	}

	/// <summary>
	/// Opens with the lowest bid that can be accepted already typed in.
	/// </summary>
	public void initBiddingPopup(int minGold, string contents){
		initPopup(popupType.InputText, "auction", contents, "auction_checking");
		popupInputText = minGold.ToString();
		goldAmount = minGold;
		loaded = true;
	}
}
