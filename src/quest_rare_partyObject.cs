/*
 * Shows one row of the rare-quest party list. The core sets type first and then awaits
 * initPartyObject. That method loads the player's icon from the already-loaded charicon bundle and
 * fills one of two layouts: the normal row with name, score and list order, or the leader row with
 * name and leader score.
 */
using UnityEngine;
using System.Collections;

public class quest_rare_partyObject : MonoBehaviour {

	private GameManager GM;
	public partyType type = partyType.normal;
	public TextMesh partyNameText;
	public SpriteRenderer userIcon;
	public SpriteRenderer partyDescSprite;
	public Sprite leaderBoxSprite;
	public Sprite normalBoxSprite;
	public Sprite leaderDescSprite;
	public Sprite normalDescSprite;
	public quest_number leaderPointNumber;
	public quest_number partyPointNumber;
	public quest_number partyOrderNumber;

	public enum partyType{
		normal,
		leader,
	}

	void Awake(){

		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();

	}

	public IEnumerator initPartyObject(Constains.questUserStruct user, int orderNumber){

		// Waits one frame first, so the object's Awake has set GM before the bundle is read.
		yield return null;

		AssetBundle CharaAsset = GM.getAssetBundle("charicon.unity3d");
		userIcon.sprite = GM.getAssetBundleSprite(CharaAsset, user.representative_card + "_icon");

		if(type == partyType.normal){
			leaderPointNumber.setVisible(false);
			GetComponent<SpriteRenderer>().sprite = normalBoxSprite;
			partyDescSprite.sprite = normalDescSprite;

			partyNameText.text = user.name;
			partyPointNumber.setNumberSprite(user.score);
			partyOrderNumber.setNumberSprite(orderNumber);
			// Single-digit order numbers move the description to x 225. Leader rows always use x
			// 210.
			if(orderNumber.ToString().Length < 2){
				partyDescSprite.transform.localPosition = new Vector3(225, -11.5f, -1f);
			}
		}
		else if(type == partyType.leader){
			partyPointNumber.setVisible(false);
			partyOrderNumber.setVisible(false);
			GetComponent<SpriteRenderer>().sprite = leaderBoxSprite;
			partyDescSprite.sprite = leaderDescSprite;
			partyDescSprite.transform.localPosition = new Vector3(210, -11.5f, -1f);

			partyNameText.text = user.name;
			leaderPointNumber.setNumberSprite(user.score);
		}
	}
}
