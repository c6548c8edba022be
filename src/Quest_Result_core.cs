/*
 * Builds and plays the quest result screen. Start loads asset bundles and copies the pre-stage
 * unit and cards into QRS. It then picks the success or failure background and sound, and places
 * the unit's characters, member cards and reward icons. Finally it starts the voice, waits on
 * resultSeq, and either returns to the previous scene or hands over to the tutorial. resultSeq
 * runs four counting phases in turn; each sets nowPhase while it runs, and resultSeqSkip reads
 * nowPhase to stop the current phase and jump to its end state.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;

public partial class Quest_Result_core : MonoBehaviour {

	public Sprite[]		scoreNumberSprite;
	public Sprite[]		rankSprite;

	public GameObject	commonCharPrefab;
	public GameObject	itemRewardPrefab;
	public GameObject	memberPrefab;	
	public GameObject[]	backgroundPrefab;	
	public GameObject	levelupPrefab;
	public GameObject	scriptEngineAddonPrefab;
	public GameObject	rareGetPrefab;
	public Quest_Result_ScoreSet[]	gameObjSet;
	public Quest_Result_ScoreSet[]	scoreObjSet;
	public Quest_Result_ScoreSet[]	rewardObjSet;
	public Quest_Result_ScoreSet	totalScoreObj;

	public SpriteRenderer fullcombo;

	public GameObject	gameResultObject;
	public GameObject	scoreObject;
	public GameObject	rankObject;
	public GameObject	unitObject;
	public GameObject	rewardObject;
	public GameObject	totalscoreObject;

	public SpriteRenderer	rankSpriteRenderer;

	protected	GameManager			GM;
	protected	Constains.questResultStruct	QRS;

	private	List<GameObject>	unitMemberObjectList;
	
	//결과씬 데이터(점수,보상,재화)

	protected	GameObject	centerCharObject;
	
	/// <summary>
	/// Slot positions and scales for the unit characters, by member order: index 0 is the centre
	/// one at full size, and 1 and 2 stand to its right and left at 0.9.
	/// </summary>
	protected	Vector3[]	basicCharPos	= new Vector3[]{	new Vector3(-260, -320, -50), 
																					new Vector3(-80, -320, -30), 
																					new Vector3(-440, -320, -30)};
	protected	float[]		basicCharScale	= new float[]{	1.0f, 		0.9f, 		0.9f 		};
	
	/// <summary>
	/// The phase now playing; none means no phase is running, which both resultSeq and
	/// resultSeqSkip rely on.
	/// </summary>
	public resultPhase		nowPhase;

	/// <summary>
	/// Filled by resultSeq: gameSet holds perfect, great, good, bad and max combo; scoreSet holds
	/// score, extra and chara; rewardSet holds gold, exp and sc.
	/// </summary>
	protected int[]	scoreSet;
	protected int[]	rewardSet;
	protected int[]	gameSet;

	private IEnumerator Start () {		
		GM	= GameObject.FindGameObjectWithTag( "GAMEMASTER" ).GetComponent<GameManager>();

		// Loaded first because the reward icons below take their sprites from the shopitem bundle.
		yield return StartCoroutine( GM.loadAssetBundle( "shopitem.unity3d" ) );
		yield return StartCoroutine( GM.loadAssetBundle( "musicalbum.unity3d" ) );

		//데이터 셋팅
		QRS	= GM.GM.Gamedata.questResult;

		Constains.stageData QSD		= GM.GM.Gamedata.nowPlayStage;

		// The state before the quest comes from the stage data, while the after state is read from
		// QRS as it stands; the member cards compare the two.
		QRS.unit_before		= QSD.unitData;
		QRS.cardlist_before	= QSD.cardData;

		GameObject backgroundObject;

		//배경 및 SE 연출
		if( GM.GM.Gamedata.questResult.success == true ) {
			// Sends the value events, on a successful quest only.
			frocksValueSend();
			backgroundObject	= Instantiate( backgroundPrefab[0] ) as GameObject;
			GM.AM.PlayAudioOnce( "SE_SYSTEM_16" , false );
			}
		else {
			backgroundObject	= Instantiate( backgroundPrefab[1] ) as GameObject;
			GM.AM.PlayAudioOnce( "SE_SYSTEM_17" , false );
			}

		backgroundObject.transform.position	= new Vector3(0, 0, 0);
				
		//연출
		unitMemberObjectList	= new List<GameObject>();

		Constains.unitStruct UNIT	= GM.GM.UnitList[GM.GM.Gamedata.now_select_unit];

		// Members are read from entry i+1, so slot i of basicCharPos holds member i+1, and a zero
		// id leaves its slot empty.
		for( int i=0; i < UNIT.memberList.Count; i++ ) {
			if( UNIT.memberList[i+1] == 0 ) continue;

			GameObject objNode	= Instantiate( commonCharPrefab ) as GameObject;
			yield return StartCoroutine( objNode.GetComponent<CommonCharacter>().setUniqueID( UNIT.memberList[i+1] ) );
			objNode.transform.position	= basicCharPos[i];
			objNode.GetComponent<CommonCharacter>().setScale( basicCharScale[i] );
			
			if( i == 0 )	centerCharObject	= objNode;

			//카드리스트와 보스드롭카드가 다를수 있으므로..성공한경우만 카드상태에 따른 이펙 초기화
			
			if( QRS.success == true ) {
				objNode.GetComponent<CommonCharacter>().setFace( 5 );
				GameObject memberObj	= Instantiate( memberPrefab ) as GameObject;
				memberObj.transform.parent	= unitObject.transform;
				// The first member sits highest: with three members, i = 0, 1, 2 get y offsets 60,
				// -80 and -220.
				memberObj.transform.position	= memberObj.transform.parent.position + new Vector3( 255 , -220 + ( UNIT.memberList.Count -1 - i ) * 140 , 0 );

				unitMemberObjectList.Add( memberObj );
				// Each card is given its card data before and after the quest, found by the member
				// id in the matching unit.
				yield return StartCoroutine( memberObj.GetComponent<Quest_Result_Character>().initChar( QRS.cardlist_before.Find( x => x.id == QRS.unit_before.memberList[i+1] ) , QRS.cardlist_after.Find( x => x.id == QRS.unit_after.memberList[i+1] ), scoreNumberSprite ) );
				}
			else {
				objNode.GetComponent<CommonCharacter>().setFace( 4 );
				}
			}

		//보상출력 > 획득보상 클릭리스너

		for( int i=0; i < QRS.rewards.Count; i++ ) {
			if( QRS.rewards[i].id == "0" )	continue;

			GameObject rewardObj	= Instantiate( itemRewardPrefab ) as GameObject;
			rewardObj.transform.parent	= rewardObject.transform;
			// Rewards run right to left 140 apart, so i = 0, 1, 2 land at x 470, 330 and 190; a
			// skipped id of "0" leaves its slot empty rather than closing the gap.
			rewardObj.transform.position	= rewardObj.transform.parent.position + new Vector3( 470 - 140 * i , -225 , 0 );

			if( QRS.rewards[i].type == "IT" ) {
				// For an "IT" reward the id is a shop item id, and that shop item's item_id names
				// the icon sprite.
				rewardObj.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite	= GM.getAssetBundleSprite( "shopitem.unity3d" , "ui_shop_icon_item_" + GM.GM.itemShopList.Find( x => x.shop_item_id == int.Parse( QRS.rewards[i].id ) ).item_id.ToString() );
				}
			else if( QRS.rewards[i].type == "CA" ) {
				//릴리즈 이전 버전에서는 보상지급시 함수호출로 처리할수 있지만..
				yield return StartCoroutine( AssetBundleManager.loadAssetBundle( "charicon.unity3d" , 1 ) );

				// For a "CA" reward the charicon bundle is loaded each time round, and the id plus
				// "_icon" names the sprite.
				rewardObj.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite	= GM.getAssetBundleSprite( "charicon.unity3d" , QRS.rewards[i].id + "_icon" );
				}
			}	

		GM.setLoadingScreen( false );

		bool RSS	= GM.GM.Gamedata.questResult.success;

		Constains.cardStruct cardData		= GM.GM.CardList.Find( x => x.id == UNIT.memberList[1] );

		// Started without waiting, so the voice plays while resultSeq runs; it is chosen by the
		// character of member 1, the centre one.
		StartCoroutine( resultVoice( RSS , cardData.character_id.ToString() , centerCharObject ) );

		yield return StartCoroutine( resultSeq() );

		GM.AM.StartAudio();

		// In the tutorial the engine runs the success or fail step, then the main scene is pushed;
		// otherwise the scene stack is popped back.
		if( GM.tutorial ) {
			if( QRS.success == true ) {
				yield return StartCoroutine( GM.TM.StartTutorialEngine( tutorialManager.phase.resultSuccess ) );
				}
			else {
				yield return StartCoroutine( GM.TM.StartTutorialEngine( tutorialManager.phase.resultFail ) );
				}

			GM.TM.nowPhase	= tutorialManager.phase.main2;

			GM.pushLoadScene( "scene_Main" );
			}
		else {
			GM.popLoadScene();
			}
		}

	private IEnumerator resultVoice( bool success , string charID , GameObject charObj ) {
		// Without the character's voice file, the face is set instead: 5 for success and 4 for
		// failure, as on the characters placed in Start.
		if( GM.VM.checkXMLFile( "v_" + charID + ".xml" ) == true ) {
			if( success == true ) {
				// Random.Range with ints leaves out the top value, so the clip number is 01, 02 or
				// 03; for example, charID "12" on success might give V_Qsuccess_12_02.
				yield return StartCoroutine(GM.VM.playVoice( "V_Qsuccess_" + charID + "_" + Random.Range( 1 , 4 ).ToString( "D2" ) , charObj , "v_" + charID + ".xml" ) );
				}
			else {
				yield return StartCoroutine(GM.VM.playVoice( "V_Qfail_" + charID + "_" + Random.Range( 1 , 4 ).ToString( "D2" ) , charObj , "v_" + charID + ".xml" ) );
				}
			}
		else {
			if( success == true ) {
				charObj.GetComponent<CommonCharacter>().setFace( 5 );
				}
			else {
				charObj.GetComponent<CommonCharacter>().setFace( 4 );
				}
			}

		yield return null;
		}
	
	//연출 파츠
	public enum resultPhase {
		none	= 0,
		result	= 1,
		score	= 2,
		rank	= 3,
		reward	= 4
		}

	/// <summary>
	/// 결과 연출(1)- 타이밍결과, 맥스콤보, 접속시간,전체점수등
	/// </summary>
	/// <returns></returns>
	private IEnumerator resultSeqResult() {
		nowPhase	= resultPhase.result;

		//카운트업 연출

		for( int i=0; i < gameSet.Length; i++ ) {
			yield return gameObjSet[i].StartCoroutine( "setScore" , gameSet[i] );
			}

		//풀콤보 연출
		if( QRS.success == true && gameSet[2] == 0 && gameSet[3] == 0 ) {
			float alpha = 0.0f;
			float size = 1.5f;
			fullcombo.transform.localScale = new Vector3( size , size , 1.0f );
			iTween.ScaleTo( fullcombo.gameObject , iTween.Hash( "x" , 1 , "y" , 1 , "time" , 1 ) );

			// Alpha rises by the frame time, so the fade-in takes about one second, in step with
			// the one-second scale tween from 1.5 down to 1.
			while( true ) {
				fullcombo.color	= new Color( 1 , 1 , 1 , alpha );
				alpha += Time.deltaTime;

				if( alpha >= 1.0f )	break;
				yield return new WaitForEndOfFrame();
				}
			}

		yield return new WaitForSeconds( 1.0f );

		nowPhase	= resultPhase.none;
		}

	/// <summary>
	/// Stops whatever phase nowPhase names, including the counters it started on the score sets. It
	/// then runs that phase's skip, which shows the final values and sets nowPhase back to none so
	/// resultSeq moves on. When nowPhase is none, nothing happens.
	/// </summary>
	public IEnumerator resultSeqSkip() {
		switch( nowPhase ) {
			case resultPhase.result:	//스킵시 강제로 다음단계로 넘어가게됨
				StopCoroutine( "resultSeqResult" );

				for( int i=0; i < gameSet.Length; i++ ) {
					gameObjSet[i].StopCoroutine( "setScore" );
					}

				yield return StartCoroutine( "resultSeqResultSkip" );
				break;

			case resultPhase.score:
				scoreObjSet[0].StopCoroutine( "setScore" );
				scoreObjSet[1].StopCoroutine( "setScore" );
				scoreObjSet[2].StopCoroutine( "setScore" );
				totalScoreObj.StopCoroutine( "setScore" );
				StopCoroutine( "resultSeqScore" );
				yield return StartCoroutine( "resultSeqScoreSkip" );
				break;

			case resultPhase.rank:
				StopCoroutine( "resultSeqRank" );
				yield return StartCoroutine( "resultSeqRankSkip" );
				break;

			case resultPhase.reward:
				rewardObjSet[0].StopCoroutine( "setScore" );
				rewardObjSet[1].StopCoroutine( "setScore" );
				rewardObjSet[2].StopCoroutine( "setScore" );
				StopCoroutine( "resultSeqReward" );
				yield return StartCoroutine( "resultSeqRewardSkip" );
				break;
			}

		yield return null;
		}

	private IEnumerator resultSeqResultSkip() {
		for( int i=0; i < gameSet.Length; i++ ) {
			gameObjSet[i].StopCoroutine( "setScore" );
			yield return StartCoroutine(gameObjSet[i].setScoreDirect( gameSet[i] , scoreNumberSprite ));
			}

		// The full-combo badge is forced to its end state only when resultSeqResult would have
		// shown it.
		if( QRS.success == true && gameSet[2] == 0 && gameSet[3] == 0 ) {
			fullcombo.transform.localScale = new Vector3( 1.0f , 1.0f );
			fullcombo.color	= new Color( 1 , 1 , 1 , 1 );
			}

		nowPhase	= resultPhase.none;
		}

	private IEnumerator resultSeqScore() {
		nowPhase	= resultPhase.score;

		yield return scoreObjSet[0].StartCoroutine( "setScore" , scoreSet[0] );
		yield return new WaitForSeconds( 0.2f );

		yield return scoreObjSet[1].StartCoroutine( "setScore" , scoreSet[1] );
		yield return new WaitForSeconds( 0.2f );

		yield return scoreObjSet[2].StartCoroutine( "setScore" , scoreSet[2] );
		yield return new WaitForSeconds( 0.2f );

		// The total is the sum of the three parts, for example 1000 + 200 + 50 = 1250.
		yield return totalScoreObj.StartCoroutine( "setScore" , scoreSet[0] + scoreSet[1] + scoreSet[2] );
		yield return new WaitForSeconds( 0.2f );

		yield return new WaitForSeconds( 1.0f );
		
		nowPhase	= resultPhase.none;
		}

	private IEnumerator resultSeqScoreSkip() {
		yield return StartCoroutine(scoreObjSet[0].setScoreDirect( scoreSet[0] , scoreNumberSprite ));
		yield return StartCoroutine(scoreObjSet[1].setScoreDirect( scoreSet[1] , scoreNumberSprite ));
		yield return StartCoroutine(scoreObjSet[2].setScoreDirect( scoreSet[2] , scoreNumberSprite ));
		yield return StartCoroutine(totalScoreObj.setScoreDirect( scoreSet[0] + scoreSet[1] + scoreSet[2] , scoreNumberSprite ));
		nowPhase	= resultPhase.none;
		}

	private IEnumerator resultSeqRank() {
		nowPhase	= resultPhase.rank;

		iTween.ScaleTo( rankSpriteRenderer.gameObject , iTween.Hash( "x" , 1 , "y" , 1 , "time" , 1 ) );

		float alpha	= 0.0f;

		while( alpha < 1.0f ) {
			alpha	+= Time.deltaTime;

			rankSpriteRenderer.color	= new Color( 1.0f , 1.0f , 1.0f , alpha );
			yield return new WaitForEndOfFrame();
			}

		yield return new WaitForSeconds( 1.0f );

		nowPhase	= resultPhase.none;
		}

	private IEnumerator resultSeqRankSkip() {
		// The scale tween is stopped first so it cannot keep resizing the sprite after it is set
		// to full size.
		iTween.Stop( rankSpriteRenderer.gameObject );
		rankSpriteRenderer.transform.localScale	= new Vector3( 1.0f , 1.0f , 1.0f );
		rankSpriteRenderer.color	= new Color( 1.0f , 1.0f , 1.0f , 1.0f );
		yield return null;
		nowPhase	= resultPhase.none;
		}

	private IEnumerator resultSeqReward() {
		nowPhase	= resultPhase.reward;

		// On a failed quest these count up to zero, since resultSeq fills rewardSet with zeros.
		yield return rewardObjSet[0].StartCoroutine( "setScore" , rewardSet[0] );
		yield return new WaitForSeconds( 0.2f );

		yield return rewardObjSet[1].StartCoroutine( "setScore" , rewardSet[1] );
		yield return new WaitForSeconds( 0.2f );
		
		yield return rewardObjSet[2].StartCoroutine( "setScore" , rewardSet[2] );
		yield return new WaitForSeconds( 0.2f );
		
		nowPhase	= resultPhase.none;
		}

	private IEnumerator resultSeqRewardSkip() {
		yield return StartCoroutine(rewardObjSet[0].setScoreDirect( rewardSet[0] , scoreNumberSprite ));
		yield return StartCoroutine(rewardObjSet[1].setScoreDirect( rewardSet[1] , scoreNumberSprite ));
		yield return StartCoroutine(rewardObjSet[2].setScoreDirect( rewardSet[2] , scoreNumberSprite ));
		nowPhase	= resultPhase.none;
		}

	private IEnumerator resultSeqUnit() {
		yield return null;
		}

	/// <summary>
	/// Fills the counters from the quest result, then runs the phases in turn. Each is started by
	/// name so that resultSeqSkip can stop it, and is over once nowPhase is back to none.
	/// </summary>
	private IEnumerator resultSeq() {
		Constains.questGameResult QGR	= QRS.gameResult;
		gameSet		= new int[]{ QGR.perfect , QGR.great , QGR.good , QGR.bad , QGR.maxcombo };
		scoreSet	= new int[]{ QGR.score , QGR.extra , QGR.chara };
		// A failed quest earns nothing, so it shows no rewards and no rank.
		rewardSet	= QRS.success ? new int[]{ QRS.gold , QRS.exp , QRS.sc } : new int[3];
		// The rank sprite is named after the rank letter, e.g. ..._S for "s" or "S".
		if( QRS.success && QRS.rank != null )	rankSpriteRenderer.sprite	= System.Array.Find( rankSprite , x => x.name.EndsWith( "_" + QRS.rank.ToUpper() ) );

		foreach( string phase in new string[]{ "resultSeqResult" , "resultSeqScore" , "resultSeqRank" , "resultSeqReward" } ) {
			StartCoroutine( phase );
			// StartCoroutine runs the phase up to its first yield, so nowPhase is already set when
			// this loop begins; the do-while still waits at least one frame.
			do	yield return null;	while( nowPhase != resultPhase.none );
			}
		yield return StartCoroutine( "resultSeqUnit" );
		}

	/// <summary>
	/// 성공시 파이브락 이벤트 발생..
	/// </summary>
	private void frocksValueSend() {
		// For each "IT" reward whose id is not "0", sends an item event with its shop item id,
		// then sends the gold and sc values.
		if( QRS.success == true ) {
			//보상
			for( int i=0; i < QRS.rewards.Count; i++ ) {
				if( QRS.rewards[i].id == "0" ) continue;

				if( QRS.rewards[i].type == "IT" ) { 
					GM.sendFiveRocksItemEvent( GM.GM.itemShopList.Find( x => x.shop_item_id == int.Parse( QRS.rewards[i].id ) ).shop_item_id , false );
					}
				}

			//GD , ST , SC
			GM.sendFiveRocksValueEvent( "GD" , "StageClear" , QRS.gold  , false , "Stage" );
			GM.sendFiveRocksValueEvent( "SC" , "Stage" 		, QRS.sc 	, false , "Stage" );
			}
		}

	// Update is called once per frame
	void Update () {	
		}
	}
