using UnityEngine;
using System.Collections;

/// <summary>
/// One member panel of the quest result: the card's icon, its level after the quest, its exp bar
/// and a level-up mark when the quest raised the level.
/// </summary>
public class Quest_Result_Character : MonoBehaviour {
	public SpriteRenderer charIcon;
	public Quest_Result_ScoreSet levelNumber;
	public Transform expBar;
	public SpriteRenderer levelUpMark;

	public IEnumerator initChar(Constains.cardStruct before, Constains.cardStruct after, Sprite[] digits){
		GameManager GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
		charIcon.sprite = GM.getAssetBundleSprite("charicon.unity3d", after.card_id + (after.is_special ? "s_icon" : "_icon"));
		yield return StartCoroutine(levelNumber.setScoreDirect(after.level, digits));
		// The bar is the exp fraction of the next level, clamped to 0..1 as office_main_core does.
		expBar.localScale = new Vector3(after.nextExp > 0 ? Mathf.Clamp((float)after.exp / after.nextExp, 0.0f, 1.0f) : 1.0f, 1.0f, 1.0f);
		levelUpMark.enabled = after.level > before.level;
	}
}
