/*
 * Shows a card's icon in a popup, along with its level as one or two digit sprites.
 * initCharacterIcon loads the icon bundle through GameManager and then picks the special or normal
 * icon by card_id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonPopupCharIcon : MonoBehaviour {
	public SpriteRenderer charIcon;
	public SpriteRenderer levelNum1;
	public SpriteRenderer levelNum2;
	public List<Sprite>	numberSprite;
	private GameManager GM;
	// Use this for initialization
	void Awake () {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		levelNum1.enabled = false;
		levelNum2.enabled = false;
	}
	
	public IEnumerator initCharacterIcon(Constains.cardStruct cardData){
		yield return null;
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
		AssetBundle CharaAsset = GM.getAssetBundle("charicon.unity3d");
		if(cardData.is_special){
			charIcon.sprite = GM.getAssetBundleSprite(CharaAsset, cardData.card_id + "s_icon");
		}else{
			charIcon.sprite = GM.getAssetBundleSprite(CharaAsset, cardData.card_id + "_icon");
		}
		// Levels from 10 up show two digits: 27 gives tens sprite 2 and ones sprite 7. Below 10
		// only the ones sprite shows. The tens digit is taken modulo 10, so 127 displays as 27.
		if(cardData.level >= 10){
			levelNum2.enabled = true;
			levelNum1.enabled = true;
			levelNum2.sprite = numberSprite[Mathf.FloorToInt(cardData.level/10) % 10];
			levelNum1.sprite = numberSprite[Mathf.FloorToInt(cardData.level%10)];
		}else{
			levelNum2.enabled = false;
			levelNum1.enabled = true;
			levelNum1.sprite = numberSprite[Mathf.FloorToInt(cardData.level%10)];
		}
	}
}
