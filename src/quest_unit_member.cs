/*
 * A tappable member icon inside a unit slot, shared by the normal, rare and event quest screens.
 * It looks up all three screen cores on the "Quest" object and sends calls to the one that matches
 * unit.isRare or unit.isEvent. A long press selects the member: the icon rises, the produce and
 * conversation buttons scale in, and the unit is told the card id. A short tap on a selected icon
 * asks the matching core to unselect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class quest_unit_member : CommonButton {

	private quest_normal_core questNormal;
	private quest_rare_core questRare;
	private quest_event_core questEvent;
	public SpriteRenderer memberIcon;
	public SpriteRenderer lowMental;
	public SpriteRenderer memberDesc;
	public GameObject conversationButton;
	public GameObject produceButton;
	public quest_unit_object unit;
	[HideInInspector]
	public bool selected = false;

	private Vector3 originPos;
	private Constains.cardStruct memberData;
	private int memberNumber;

	protected override void Awake(){

		base.Awake();
		selected = false;
		clickEffect = false;
		originPos = this.transform.localPosition;
		questRare = GameObject.Find("Quest").GetComponent<quest_rare_core>();
		questEvent = GameObject.Find("Quest").GetComponent<quest_event_core>();
		questNormal = GameObject.Find("Quest").GetComponent<quest_normal_core>();
		lowMental.enabled = false;
		// The collider stays off until initUnitMember has filled the icon.
		GetComponent<BoxCollider>().enabled = false;
	}

	public IEnumerator initUnitMember(int inputUnit, int inputMember, Constains.cardStruct card){

		yield return null;

		memberData = card;
		memberNumber = inputMember;
		AssetBundle CharaAsset = GM.getAssetBundle("charicon.unity3d");
		// Mental of 30 or below uses the "_m_icon" art and shows the low-mental marker. Special
		// cards use an "s" before the suffix, as in card_id + "s_m_icon".
		if(card.mental <= 30){
			if(card.is_special)
				memberIcon.sprite = GM.getAssetBundleSprite(CharaAsset, memberData.card_id + "s_m_icon");
			else
				memberIcon.sprite = GM.getAssetBundleSprite(CharaAsset, memberData.card_id + "_m_icon");
			lowMental.enabled = true;
		}
		else{
			if(card.is_special)
				memberIcon.sprite = GM.getAssetBundleSprite(CharaAsset, memberData.card_id + "s_icon");
			else
				memberIcon.sprite = GM.getAssetBundleSprite(CharaAsset, memberData.card_id + "_icon");
			lowMental.enabled = false;
		}
		memberIcon.GetComponent<SpriteRenderer>().enabled = true;

		// During the tutorial the icon stays untappable.
		if(GM.tutorial){
			GetComponent<BoxCollider>().enabled = false;
		}
		else{
			GetComponent<BoxCollider>().enabled = true;
		}
	}

	public override IEnumerator buttonFunc(){

		yield return null;

		if(selected){
			if(unit.isRare)
				questRare.unselectUnitMember();
			else if(unit.isEvent)
				questEvent.unselectUnitMember();
			else
				questNormal.unselectUnitMember();
		}
	}

	public override IEnumerator buttonLongFunc(){

		yield return null;

		// Only a long press selects, and a second long press on the same member does nothing.
		if(!selected){
			selected = true;
			setSelect(true);
			unit.selectUnitMember(memberData.id);
		}
	}
	/// <summary>
	/// Selecting raises the icon 20 units and brings it forward to z -120. Unselecting restores the
	/// saved spot and clears selected.
	/// </summary>
	public void setSelect(bool onoff){

		StartCoroutine(setButton(onoff));
		if(onoff){
			this.transform.localPosition = new Vector3(originPos.x, originPos.y + 20, -120f);
		}
		else{
			this.transform.localPosition = originPos;
			selected = false;
		}
	}

	public IEnumerator setButton(bool onoff){

		yield return null;

		// All three colliders are off while the buttons animate. The member's own collider is put
		// back to its earlier state, not forced on.
		bool memberTappable = GetComponent<BoxCollider>().enabled;
		GetComponent<BoxCollider>().enabled = false;
		produceButton.GetComponent<BoxCollider>().enabled = false;
		conversationButton.GetComponent<BoxCollider>().enabled = false;

		if(onoff){
			// The two buttons scale in 0.05 s apart. Taps return after 0.4 s in all. Hiding sets
			// their scale to zero at once.
			iTween.ScaleTo(produceButton, new Vector3(1, 1), 0.1f);
			yield return new WaitForSeconds(0.05f);
			iTween.ScaleTo(conversationButton, new Vector3(1, 1), 0.1f);
			yield return new WaitForSeconds(0.35f);
		}

		else{
			produceButton.transform.localScale = new Vector3(0, 0);
			conversationButton.transform.localScale = new Vector3(0, 0);
		}
		produceButton.GetComponent<BoxCollider>().enabled = true;
		conversationButton.GetComponent<BoxCollider>().enabled = true;
		GetComponent<BoxCollider>().enabled = memberTappable;
	}

	public void setVisible(bool onoff){

		GetComponent<SpriteRenderer>().enabled = onoff;
		memberDesc.enabled = onoff;
		// The icon and low-mental marker are turned off whatever onoff is, so only initUnitMember
		// shows them again.
		memberIcon.enabled = false;
		lowMental.enabled = false;
	}
}
