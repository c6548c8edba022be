/*
 * Handles one tile in the vote list, showing its card, ranking, price and points. The tile is
 * clickable only while the vote is open, and a click hands its item to the vote_core on the object
 * named "Vote" to open the amount popup.
 */
using System.Collections;
using UnityEngine;

public class vote_object : CommonButton {
	private vote_core vote;
	private Constains.voteItem voteitem;
	public SpriteRenderer doVote;
	public CommonCardSmall characterCard;
	public vote_numbers rankingNumber;
	public vote_numbers priceNumber;
	public TextMesh pointText;
	
	protected override void Awake(){
		base.Awake();
		this.clickEffect = false;
		vote = GameObject.Find("Vote").GetComponent<vote_core>();
		doVote.enabled = false;
		GetComponent<BoxCollider>().enabled = false;
	}
	
	public void initVoteObject(Constains.voteItem item){
		voteitem = item;
		characterCard.initVoteNAuctionCard( item.card_id.ToString() ,false);
		if( !GM.GM.voteinfo.is_end ){
			doVote.enabled = true;
			GetComponent<BoxCollider>().enabled = true;
			menuFuncValue = item.card_id.ToString() ;
		}
		
		rankingNumber.setNumberSprite( item.ranking ) ;
		priceNumber.setNumberSprite( item.vote_price ) ;
		// Prices below 100 move the price number 5 units left.
		if( item.vote_price < 100) priceNumber.transform.localPosition += new Vector3(-5,0);
		// Example: 12345 points show as "12,345".
		pointText.text = string.Format("{0:###,##0}",item.point);
	}
	
	public override IEnumerator buttonFunc(){
		yield return null;
		vote.showVotePopup(voteitem);
	}
	
}
