/*
 * Handles the popup for voting 1, 10 or 100 times. initVoteSelectPopup tags the buttons with those
 * amounts, shows each total price and preselects 1 on the accept button. Each vote_button calls
 * changeChecker with its own name and amount, which moves the check mark and passes the amount to
 * the accept button.
 */
using System;
using UnityEngine;

public class vote_select_popup : CommonPopupCore {
	public GameObject vote1Button;
	public GameObject vote10Button;
	public GameObject vote100Button;
	public SpriteRenderer vote1Check;
	public SpriteRenderer vote10Check;
	public SpriteRenderer vote100Check;
	public vote_numbers vote1Number;
	public vote_numbers vote10Number;
	public vote_numbers vote100Number;
	
	protected override void Awake(){
		base.Awake();
		// Hides the child named "check" on each amount button.
		vote1Button.transform.FindChild("check").GetComponent<SpriteRenderer>().enabled = false;
		vote10Button.transform.FindChild("check").GetComponent<SpriteRenderer>().enabled = false;
		vote100Button.transform.FindChild("check").GetComponent<SpriteRenderer>().enabled = false;
	}
	
	public void initVoteSelectPopup(Constains.voteItem vote){
		vote1Button.GetComponent<vote_button>().menuFuncValue = "1";
		vote10Button.GetComponent<vote_button>().menuFuncValue = "10";
		vote100Button.GetComponent<vote_button>().menuFuncValue = "100";
		// Example: price 5 shows 5, 50 and 500.
		vote1Number.setNumberSprite(vote.vote_price);
		vote10Number.setNumberSprite(vote.vote_price*10);
		vote100Number.setNumberSprite(vote.vote_price*100);
		buttonAccept.GetComponent<CommonPopupButton>().menuFuncValue = "1";
		vote1Check.enabled = true;
	}
	
	/// <summary>
	/// An unrecognised name leaves the checks as they are but still sets the accept value.
	/// </summary>
	public void changeChecker(String objectName, String itemID){
		switch( objectName ){
		case "Vote1":
			vote1Check.enabled = true;
			vote10Check.enabled = false;
			vote100Check.enabled = false;
		break;
		case "Vote10":
			vote1Check.enabled = false;
			vote10Check.enabled = true;
			vote100Check.enabled = false;
		break;
		case "Vote100":
			vote1Check.enabled = false;
			vote10Check.enabled = false;
			vote100Check.enabled = true;
		break;
		}
		buttonAccept.GetComponent<CommonPopupButton>().menuFuncValue = itemID;
	}
}
