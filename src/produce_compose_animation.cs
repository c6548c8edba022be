/*
 * Plays the card composition result sequence. composeAnimation loads icons, then sets up the SD
 * character, the gauges and the tier stars from the selected card. It then walks
 * GM.GM.composeResultList, running compose_anim_addcard once per result and waiting for that step
 * to set whenisdone. Each step can chain into the level-up, tier-up and tier-up success or fail
 * sub-animations, and a result that crosses level 60 or succeeds a tier-up may open a script
 * event. stopCompose shares the whenisdone and isSkip flags with that loop, and the object
 * destroys itself when the list is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class produce_compose_animation : MonoBehaviour {

	/// <summary>
	/// Game manager found by the "GAMEMASTER" tag; it is set only in compose_TierUpper and
	/// composeAnimation, so the other coroutines rely on composeAnimation having run first.
	/// </summary>
	protected GameManager GM;
	public commonSDChar sdChar;
	public SpriteRenderer textSpriteRenderer;
	/// <summary>
	/// One renderer per tier star slot, added in slot order by composeAnimation, so index i is the
	/// i-th star from the left; later code indexes it by before_tier.
	/// </summary>
	protected List<SpriteRenderer> tierStarSpriteRenderer;

	public Sprite[] textSpriteSet;
	public Sprite[] iconBoxSpriteSet;
	public Sprite[] tierStarSpriteSet;
	public Transform expGaugeObject;
	public Transform tierGaugeObject;
	public Transform backStarObject;
	public Transform iconsObjectParent;
	public Transform tierStarSetObject;
	public GameObject charIconObjectPrefab;
	public GameObject charExpObjectPrefab;
	public GameObject charTierObjectPrefab;
	public GameObject scriptEngineAddonPrefab;
	public GameObject tierStarObjectPrefab;
	/// <summary>
	/// Handshake flag: composeAnimation clears it before each result step, and compose_anim_addcard
	/// sets it at its end, or stopCompose sets it; the loop polls it to move on.
	/// </summary>
	public bool whenisdone;
	/// <summary>
	/// Once stopCompose sets this, the remaining results skip their card animation;
	/// composeAnimation clears it before the loop and again after each script event, so results
	/// after a script event animate again.
	/// </summary>
	public bool isSkip;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}

	/// <summary>
	/// Runs composeAnimation as a nested coroutine so a caller can yield on the whole sequence.
	/// </summary>
	public IEnumerator startCompose(int cardID){
		yield return StartCoroutine(composeAnimation(cardID));
	}

	/// <summary>
	/// Setting whenisdone releases the wait loop in composeAnimation at once; the string form of
	/// StopCoroutine matches because composeAnimation starts compose_anim_addcard by name.
	/// </summary>
	public void stopCompose(){
		isSkip = true;
		StopCoroutine("compose_anim_addcard");
		whenisdone = true;
	}

	/// <summary>
	/// Turns the last compose result into a successful tier-up and makes it the only entry: the
	/// before values take the old after values, the tier rises by one with zero points, and the
	/// break-limit flags mark success. Example: after_tier 2 with 3 points becomes before_tier 2,
	/// before_tier_point 3, after_tier 3, after_tier_point 0. A null or empty list is logged and
	/// left unchanged.
	/// </summary>
	public void compose_TierUpper(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		if(GM.GM.composeResultList == null){
			CommonFunc.DebugLOG("ComposeResultList is NULL!!");
			return;
		}
		if(GM.GM.composeResultList.Count == 0){
			CommonFunc.DebugLOG("ComposeResultList is 0!!");
			return;
		}
		Constains.composeResultStruct tp = GM.GM.composeResultList[GM.GM.composeResultList.Count-1];
		tp.before_exp = tp.after_exp; // 経験チェック
		tp.before_level = tp.after_level;
		tp.before_tier = tp.after_tier; // TP:前
		tp.before_tier_point = tp.after_tier_point; // TP:前
		tp.after_tier = tp.after_tier + 1; // TP:後
		tp.after_tier_point = 0;
		tp.breakLimit = true;
		tp.breakLimit_fail = false;
		tp.breakLimit_success = true;
		// Clear then Add leaves exactly one result, so composeAnimation plays one step through the
		// tier-up success branch, and breakLimit_success then leads to the tier script event.
		GM.GM.composeResultList.Clear();
		GM.GM.composeResultList.Add(tp);
	}

	public IEnumerator composeAnimation(int cardID){
		// 初期化
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		tierStarSpriteRenderer = new List<SpriteRenderer>();

		// アイコンロード
		yield return StartCoroutine(AssetBundleManager.loadAssetBundle("charicon.unity3d",1));

		// sdChar Init
		yield return StartCoroutine(sdChar.initSDChar(cardID,"stop"));
		sdChar.setScale(1.35f, new Transform[]{sdChar.transform});

		// The starting gauges and stars come from the card selected in game data
		// (now_select_card), not from the cardID argument, which only drives the SD character and
		// script events.
		Constains.cardStruct cardData = GM.GM.CardList.Find( x => x.id == GM.GM.Gamedata.now_select_card );
		// Gauges are drawn by scaling x from 0 to 1: exp 30 of nextExp 120 gives 0.25.
		expGaugeObject.localScale = new Vector3((float)cardData.exp/(float)cardData.nextExp,1,1);
		// The tier gauge divides by 2^(tier-1): tier 3 with 2 tier points gives 2/4 = 0.5, the
		// same maximum that tierMaxArray holds in compose_anim_addcard.
		tierGaugeObject.localScale = new Vector3(cardData.tier_point/Mathf.Pow(2,cardData.tier-1),1,1);

		// One star per possible tier, lit (sprite 1) for tiers already reached and unlit (sprite
		// 0) for the rest.
		for(int i=0;i<cardData.tier_upper_bound;i++){
			GameObject tierStarNode = Instantiate(tierStarObjectPrefab) as GameObject;
			tierStarNode.transform.parent = tierStarSetObject;
			// Centres the row on the parent with 40 units between stars: for a bound of 5 the x
			// offsets are -80, -40, 0, 40 and 80.
			tierStarNode.transform.position = tierStarNode.transform.parent.position + new Vector3(-(20*(cardData.tier_upper_bound-1))+i*40,0,0);
			tierStarSpriteRenderer.Add(tierStarNode.GetComponent<SpriteRenderer>());
			if(i < cardData.tier){
				tierStarSpriteRenderer[i].sprite = tierStarSpriteSet[1];
			}
			else{
				tierStarSpriteRenderer[i].sprite = tierStarSpriteSet[0];
			}
		}
		
		// Intro: two half-second beats facing left, then two facing right, alternating the
		// headturn with firecracker and cheers with streamer poses.
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.effectFront2Obj.gameObject.SetActive(true);
		sdChar.effectBackObj.gameObject.SetActive(false);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_headturn3);
		sdChar.setFrontEffect((int)commonSDChar.effect.firecracker);
		sdChar.setFront2Effect((int)commonSDChar.effect.scarlet_light);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.effectFront2Obj.transform);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_cheers);
		sdChar.setFrontEffect((int)commonSDChar.effect.streamer);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_headturn3);
		sdChar.setFrontEffect((int)commonSDChar.effect.firecracker);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.effectFront2Obj.transform);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_cheers);
		sdChar.setFrontEffect((int)commonSDChar.effect.streamer);
		yield return new WaitForSeconds(0.5f);

		isSkip=false;

		// Results play in list order; each step is started by name and polled every fixed update
		// until whenisdone is set.
		for(int i=0;i<GM.GM.composeResultList.Count;i++){
			Constains.composeResultStruct resultNode = GM.GM.composeResultList[i];
			if(!isSkip){
				whenisdone = false;
				StartCoroutine("compose_anim_addcard",resultNode);
				while(!whenisdone){
					yield return new WaitForFixedUpdate();
				}
			}
			// レベル60で出るスクリプトパッチだけは表示するっぽい感じに
			if(resultNode.before_level < 60 && resultNode.after_level >= 60 && resultNode.level_up_f ||
			   resultNode.breakLimit_success){
				CommonFunc.DebugLOG("scriptengine init");
				// Clearing isSkip here means results after a script event play their card
				// animation again even after a cancel.
				isSkip=false;
				yield return StartCoroutine(compose_scriptevent(resultNode, cardID.ToString()));
			}
		}

		// Removes the composition object once every result has been handled.
		DestroyObject(gameObject);
		yield return null;
	}

	/// <summary>
	/// One result step: it resets the stars to before_tier and shows the card icon and its gain
	/// number on the left or right. It then updates the gauges and plays whichever level-up and
	/// tier-up sub-animations the result calls for. whenisdone is set last.
	/// </summary>
	public IEnumerator compose_anim_addcard(Constains.composeResultStruct resultNode){
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.effectFront2Obj.gameObject.SetActive(true);
		sdChar.effectBackObj.gameObject.SetActive(false);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_headturn3);
		sdChar.setFrontEffect((int)commonSDChar.effect.firecracker);
		sdChar.setFront2Effect((int)commonSDChar.effect.scarlet_light);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.effectFront2Obj.transform);
		// Zero x scale hides the back star until a tier-up success or fail animation restarts it.
		backStarObject.localScale = new Vector3(0,1.5f,1);

		// star
		for(int i=0;i<tierStarSpriteRenderer.Count;i++){
			if(i < resultNode.before_tier){
				tierStarSpriteRenderer[i].sprite = tierStarSpriteSet[1];
			}
			else{
				tierStarSpriteRenderer[i].sprite = tierStarSpriteSet[0];
			}
		}


		CommonFunc.DebugLOG(iconsObjectParent.childCount);
		// GetComponentsInChildren includes iconsObjectParent itself, so it is skipped and only the
		// icons and numbers left from the previous step are removed.
		Transform[] tss = iconsObjectParent.GetComponentsInChildren<Transform>();
		for(int i=0; i<tss.Length; i++){
			if(tss[i] != iconsObjectParent){
				Destroy(tss[i].gameObject);
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_cheers);
		sdChar.setFrontEffect((int)commonSDChar.effect.streamer);
		
		// カード追加
		GameObject iconObj = Instantiate(charIconObjectPrefab) as GameObject;
		iconObj.transform.parent = iconsObjectParent;
		// A non-zero tier_point picks box sprite 0 and, further down, the tier number prefab; zero
		// picks box sprite 1 and the experience number prefab.
		if(resultNode.tier_point != 0){
			iconObj.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = iconBoxSpriteSet[0];
		}
		else{
			iconObj.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = iconBoxSpriteSet[1];
		}
		// Odd result numbers appear on the left (-220) and even ones on the right (220); the
		// number text below uses the same split at a higher y.
		if(resultNode.number % 2 == 1){
			iconObj.transform.position = transform.position + new Vector3(-220,85,-202);
		}else{
			iconObj.transform.position = transform.position + new Vector3(220,85,-202);
		}
		iconObj.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite("charicon.unity3d", resultNode.card_id.ToString()+"_icon");
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_headturn3);
		sdChar.setFrontEffect((int)commonSDChar.effect.firecracker);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.effectFront2Obj.transform);
		iconObj.transform.position += new Vector3(0,-45,0);
		
		// ニュルンとさせる
		GameObject textObj = null;
		if(resultNode.tier_point != 0){
			textObj = Instantiate(charTierObjectPrefab) as GameObject;
			CommonFunc.DebugLOG(resultNode.before_tier_point+"/"+resultNode.after_tier_point);
			
			// Index t holds the tier point maximum for tier t, 2^(t-1), the same denominator as
			// the tier gauge; before_tier indexes it, so it has to stay within 0..7.
			int[] tierMaxArray = new int[]{0,1,2,4,8,16,32,64};
			int afterPoint = 0;
			// On a break-limit the gain is counted up to the full gauge of the old tier instead of
			// using after_tier_point.
			if(resultNode.breakLimit){
				afterPoint = tierMaxArray[resultNode.before_tier];
			}
			else{
				afterPoint = resultNode.after_tier_point;
			}
			
			// The gain is shown as a percentage of the old tier's gauge: at tier 3 (max 4), going
			// from 1 to 3 points gives (3-1)/4*100 = 50, and a break-limit from 3 points gives
			// (4-3)/4*100 = 25. The int cast truncates.
			float risePt = (float)(afterPoint-resultNode.before_tier_point)/tierMaxArray[resultNode.before_tier]*100;
			textObj.GetComponent<produce_compose_icon>().initNumber((int)risePt);
		}
		else{
			textObj = Instantiate(charExpObjectPrefab) as GameObject;
			textObj.GetComponent<produce_compose_icon>().initNumber(resultNode.exp_up);
		}
		textObj.transform.parent = iconsObjectParent;
		if(resultNode.number % 2 == 1){
			textObj.transform.position = transform.position + new Vector3(-220,170,-202);
		}else{
			textObj.transform.position = transform.position + new Vector3(220,170,-202);
		}
		
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_cheers);
		sdChar.setFrontEffect((int)commonSDChar.effect.streamer);
		
		DestroyObject(iconObj);
		textObj.transform.position += new Vector3(0,-45,0);
		
		// A level-up shows a full experience gauge first; the level-up animation plays its own
		// sound, so this system sound plays only without a level-up.
		if(resultNode.level_up_f){
			expGaugeObject.localScale = new Vector3(1,1,1);
		}
		else{
			GM.AM.PlayAudioOnce("SE_SYSTEM_03", false);
			expGaugeObject.localScale = new Vector3((float)resultNode.after_exp/(float)resultNode.after_next_exp,1,1);
		}
		// A break-limit fills the tier gauge before the tier-up animation.
		if(resultNode.breakLimit){
			tierGaugeObject.localScale = new Vector3(1,1,1);
		}
		else{
			tierGaugeObject.localScale = new Vector3(resultNode.after_tier_point/Mathf.Pow(2,resultNode.after_tier-1),1,1);
		}
		yield return new WaitForSeconds(0.5f);
		DestroyObject(textObj);
		
		// textSpriteSet index 0 goes with the level-up animation, 1 with the tier-up attempt, 2
		// with success and 3 with failure; the banner stays on across the tier-up and its outcome.
		if(resultNode.level_up_f){
			textSpriteRenderer.sprite = textSpriteSet[0];
			textSpriteRenderer.enabled = true;
			yield return StartCoroutine(compose_anim_levelup(resultNode));
			textSpriteRenderer.enabled = false;
		}
		
		if(resultNode.breakLimit){
			textSpriteRenderer.sprite = textSpriteSet[1];
			textSpriteRenderer.enabled = true;
			yield return StartCoroutine(compose_anim_tierup(resultNode));
			if(resultNode.breakLimit_success){
				textSpriteRenderer.sprite = textSpriteSet[2];
				yield return StartCoroutine(compose_anim_tierup_success(resultNode));
				textSpriteRenderer.enabled = false;
			}else{
				textSpriteRenderer.sprite = textSpriteSet[3];
				yield return StartCoroutine(compose_anim_tierup_fail());
				textSpriteRenderer.enabled = false;
			}
		}
		
		// The final gauges always show the after values, so a full gauge drawn above settles to
		// the new progress; the tier gauge now divides by 2^(after_tier-1).
		expGaugeObject.localScale = new Vector3((float)resultNode.after_exp/(float)resultNode.after_next_exp,1,1);
		tierGaugeObject.localScale = new Vector3(resultNode.after_tier_point/Mathf.Pow(2,resultNode.after_tier-1),1,1);
		// This has to stay the last statement: it releases composeAnimation to start the next
		// result.
		whenisdone = true;
	}

	/// <summary>
	/// Level-up dance in 0.25 s beats; each 15-unit jump is undone a beat later, so the body ends
	/// where it started, facing left.
	/// </summary>
	IEnumerator compose_anim_levelup(Constains.composeResultStruct resultNode){
		GM.AM.PlayAudioOnce("SE_SYSTEM_11", false);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		sdChar.effectFront2Obj.gameObject.SetActive(false);
		sdChar.effectBackObj.gameObject.SetActive(false);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.effectFront2Obj.transform);
		sdChar.setBody((int)commonSDChar.mode.default_returns);
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_joy);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_jump);
		sdChar.bodyObj.transform.position += new Vector3 (0, 15, 0);
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle);
		yield return new WaitForSeconds(0.25f);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle2);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_joy);
		sdChar.bodyObj.transform.position += new Vector3 (0, -15, 0);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle);
		yield return new WaitForSeconds(0.25f);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.bodyObj.transform);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle2);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_jump);
		sdChar.bodyObj.transform.position += new Vector3 (0, 15, 0);
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle);
		yield return new WaitForSeconds(0.25f);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle2);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_joy);
		sdChar.bodyObj.transform.position += new Vector3 (0, -15, 0);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.default_returns);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		yield return new WaitForSeconds(0.25f);
	}
	
	IEnumerator compose_anim_tierup(Constains.composeResultStruct resultNode){
		GM.AM.PlayAudioOnce("SE_SYSTEM_21", false);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		sdChar.effectFront2Obj.gameObject.SetActive(false);
		sdChar.effectBackObj.gameObject.SetActive(false);
		sdChar.setBody((int)commonSDChar.mode.default_returns);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		yield return new WaitForSeconds(0.25f);
		// Two rounds blink the star at before_tier between lit and unlit and end unlit; the
		// success animation then lights it, while the failure leaves it unlit. before_tier has to
		// be below tier_upper_bound to index a star.
		for(int i=0;i<2;i++){
			sdChar.setBody((int)commonSDChar.mode.cmuse_echange_blank_sd);
			sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
			sdChar.effectFrontObj.gameObject.SetActive(false);
			tierStarSpriteRenderer[resultNode.before_tier].sprite = tierStarSpriteSet[1];
			yield return new WaitForSeconds(0.25f);
			sdChar.setBody((int)commonSDChar.mode.cmuse_echange_angry);
			sdChar.setFrontEffect((int)commonSDChar.effect.landstreaker);
			sdChar.effectFrontObj.gameObject.SetActive(true);
			tierStarSpriteRenderer[resultNode.before_tier].sprite = tierStarSpriteSet[0];
			yield return new WaitForSeconds(0.25f);
			sdChar.setBody((int)commonSDChar.mode.cmuse_echange_blank_sd);
			sdChar.setFlips(commonSDChar.flip.right, sdChar.bodyObj.transform);
			sdChar.effectFrontObj.gameObject.SetActive(false);
			tierStarSpriteRenderer[resultNode.before_tier].sprite = tierStarSpriteSet[1];
			yield return new WaitForSeconds(0.25f);
			sdChar.setBody((int)commonSDChar.mode.cmuse_echange_angry);
			sdChar.effectFrontObj.gameObject.SetActive(true);
			tierStarSpriteRenderer[resultNode.before_tier].sprite = tierStarSpriteSet[0];
			yield return new WaitForSeconds(0.25f);
		}
	}
	
	
	/// <summary>
	/// Same jump pattern as the level-up dance, plus lighting the newly earned star and starting
	/// the back-star spin.
	/// </summary>
	IEnumerator compose_anim_tierup_success(Constains.composeResultStruct resultNode){
		GM.AM.PlayAudioOnce("SE_SYSTEM_19", false);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		sdChar.effectFront2Obj.gameObject.SetActive(false);
		sdChar.effectBackObj.gameObject.SetActive(false);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.effectFront2Obj.transform);
		sdChar.setBody((int)commonSDChar.mode.default_returns);
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_joy);
		tierStarSpriteRenderer[resultNode.before_tier].sprite = tierStarSpriteSet[1];
		// Started without yield, so the two-second spin runs alongside this dance.
		StartCoroutine(backStarObject.GetComponent<produce_compose_backStar>().starAnimation(true));
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_jump);
		sdChar.bodyObj.transform.position += new Vector3 (0, 15, 0);
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle);
		yield return new WaitForSeconds(0.25f);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle2);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_joy);
		sdChar.bodyObj.transform.position += new Vector3 (0, -15, 0);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle);
		yield return new WaitForSeconds(0.25f);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.bodyObj.transform);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle2);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_jump);
		sdChar.bodyObj.transform.position += new Vector3 (0, 15, 0);
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle);
		yield return new WaitForSeconds(0.25f);
		sdChar.setFrontEffect((int)commonSDChar.effect.sparkle2);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_joy);
		sdChar.bodyObj.transform.position += new Vector3 (0, -15, 0);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.default_returns);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		yield return new WaitForSeconds(0.25f);
	}

	/// <summary>
	/// Failure shake: alternates two rebellion poses every half second, switching sides, with dust
	/// on the second pose, while the back star plays its fail variant in parallel.
	/// </summary>
	IEnumerator compose_anim_tierup_fail(){
		GM.AM.PlayAudioOnce("SE_SYSTEM_20", false);
		
		sdChar.effectFrontObj.gameObject.SetActive(false);
		sdChar.effectFront2Obj.gameObject.SetActive(false);
		sdChar.effectBackObj.gameObject.SetActive(false);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.effectFrontObj.transform);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.effectFront2Obj.transform);
		sdChar.setBody((int)commonSDChar.mode.default_returns);
		yield return new WaitForSeconds(0.25f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_rebellion);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.effectFrontObj.transform);
		StartCoroutine(backStarObject.GetComponent<produce_compose_backStar>().starAnimation(false));
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_rebellion2);
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.setFrontEffect((int)commonSDChar.effect.dust);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_rebellion);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.effectFrontObj.transform);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_rebellion2);
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.setFrontEffect((int)commonSDChar.effect.dust);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_rebellion);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.left, sdChar.effectFrontObj.transform);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_rebellion2);
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.setFrontEffect((int)commonSDChar.effect.dust);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_rebellion);
		sdChar.effectFrontObj.gameObject.SetActive(false);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.bodyObj.transform);
		sdChar.setFlips(commonSDChar.flip.right, sdChar.effectFrontObj.transform);
		yield return new WaitForSeconds(0.5f);
		sdChar.setBody((int)commonSDChar.mode.cmuse_echange_rebellion2);
		sdChar.effectFrontObj.gameObject.SetActive(true);
		sdChar.setFrontEffect((int)commonSDChar.effect.dust);
		yield return new WaitForSeconds(0.5f);
	}
	
	/// <summary>
	/// Picks a script for the result and plays it only if the event manager finds it and it is not
	/// yet seen; a level-60 crossing takes precedence over a tier-up, and any other result returns
	/// at once.
	/// </summary>
	IEnumerator compose_scriptevent(Constains.composeResultStruct resultNode, string cardID){
		string resultID = cardID;
		if(resultNode.before_level < 60 && resultNode.after_level >= 60 && resultNode.level_up_f){
			// The card ID loses its last two characters to form the script key: for "12345" the
			// file is "l_123.xml" and the scene is "123_1". An ID shorter than two characters
			// makes Substring throw.
			GM.GM.Gamedata.loadXMLName = "l_"+resultID.Substring(0, resultID.Length-2)+".xml";
			GM.GM.Gamedata.now_script_id = resultID.Substring(0, resultID.Length-2)+"_1";
		}
		else if(resultNode.breakLimit && resultNode.breakLimit_success){
			// Tier-up scripts use a "t_" file, and the scene adds the tier being left, for example
			// "123_3" for before_tier 3.
			GM.GM.Gamedata.loadXMLName = "t_"+resultID.Substring(0, resultID.Length-2)+".xml";
			GM.GM.Gamedata.now_script_id = resultID.Substring(0, resultID.Length-2)+"_"+resultNode.before_tier;
		}
		else{
			yield break;
		}
		GM.GM.conversation.scene = GM.GM.Gamedata.now_script_id;
		if(GM.EM.findEvent(int.Parse(resultID.Substring(0, resultID.Length-2)), GM.GM.Gamedata.loadXMLName, GM.GM.Gamedata.now_script_id)){
			if(!GM.EM.findSeenEvent(int.Parse(resultID.Substring(0, resultID.Length-2)), GM.GM.Gamedata.loadXMLName, GM.GM.Gamedata.now_script_id)){
				GM.AM.PauseAudio();
				GM.setLoadingScreen(true);
				GameObject sea = Instantiate(scriptEngineAddonPrefab) as GameObject;
				sea.name = "ScriptEngine";
				sea.transform.position = new Vector3(-2000,0,-300);
				// Unity's == treats a destroyed object as null, so this waits frame by frame until
				// the script engine object is gone, then resumes audio.
				while(true){
					if(sea == null){
						break;
					}
					yield return null;
				}
				GM.AM.RestartAudio();
			}
		}
	}
}
