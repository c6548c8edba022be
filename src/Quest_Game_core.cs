/*
 * Runs one stage of the rhythm game. Start drives a fixed chain of coroutines (stage intro,
 * character intro, game, outro, endGame), while initRhythmGame builds the notes alongside;
 * stageIntro holds until that build sets initRhythmComplete. During the game phase, Update calls
 * gameUpdate every frame. It turns the two lane transforms with the music clock, reveals and
 * expires notes from the front of noteListL and noteListR, runs auto play and polls time-triggered
 * skills. Presses go through scoreCalculate, which updates the counters, the combo, the score
 * (kept only in encrypted form) and HP; HP reaching 0 pauses into a game-over panel with a paid
 * continue. endGame packs the counters into the quest result, sends them through GM.network when
 * the stage is cleared, and changes scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Security.Cryptography;

using System.Xml.Serialization;

using UnityEngine.UI;

public partial class Quest_Game_core : MonoBehaviour {
	
	/// <summary>
	/// GM is the GameManager component found in Start on the object named GAMEMASTER; the stage
	/// data, user data, voices and network calls used here are all reached through it.
	/// </summary>
	protected GameManager GM;
	protected NetworkManager NM;
    /// <summary>
    /// AM wraps the AudioSource on this object. AS, taken from it in initRhythmGame, is the clock
    /// that every note time, skill timer and HP grace period is compared with.
    /// </summary>
    protected rhythmAudioControl AM;
	
	/// <summary>
	/// Note_Object_Prefab
	/// </summary>
	public GameObject characterPrefab;
	public GameObject SDcharacterPrefab;
	public GameObject[] rhythmNotePrefabSet;
	public GameObject[] rhythmTextPrefabSet;
	public GameObject rhythmNoteDoubleLinePrefab;
	public GameObject gameoverPrefab;
	public GameObject counterPrefab;
	public GameObject pausePrefab;
	
	/// <summary>
	/// UI_Prefabs
	/// </summary>
	public Sprite[] scoreTextSpriteSet;
	public Sprite[] comboTextSpriteSet;
	public Sprite[] hpSpriteSet;
	public Sprite[] introAutoButtonSpriteSet;
    public Quest_Game_Button buttonL;
    public Quest_Game_Button buttonR;
    public Transform noteL;
    public Transform noteR;
    public SpriteRenderer noteHitArea1L;
    public SpriteRenderer noteHitArea2L;
    public SpriteRenderer noteHitArea1R;
    public SpriteRenderer noteHitArea2R;
    public Transform musicSeekBar;
    public TextMesh musicNameObject;
	
	public GameObject charObject;
	public GameObject mobObject;
	
	public SpriteRenderer backgroundCenter;
	public SpriteRenderer backgroundLeft;
	public SpriteRenderer backgroundRight;
	
	public GameObject introObject;
	public GameObject introStartButtonObject;
	public SpriteRenderer[] introBackground;
	public SpriteRenderer introAutoButton;
	public SpriteRenderer introMusicAlbum;
	public TextMesh[] introTextSet;
	public TextMesh introAutoText;
	
	public SpriteRenderer[] comboTextObjectSet;
	public SpriteRenderer[] scoreTextObjectSet;
	public SpriteRenderer[] hpObjectSet;
	
	public GameObject skillCutinObject;
	public SpriteRenderer skillCutinCharacter;
	public SpriteRenderer skillCutinBackground;
	public SpriteRenderer skillCutinTextTop;
	public SpriteRenderer skillCutinTextBot;
	
	public Quest_Game_CharAnim charAnimManager;
	
	protected GameObject gameoverObject;
	protected GameObject textObject;
	
	/// <summary>
	/// Per-lane note queues in time order, with the next note to judge at index 0. A LongStart is
	/// followed directly by its LongIng pieces, and later by its LongEnd. Notes leave only from the
	/// front: by a hit, by a release or as a miss.
	/// </summary>
	protected List<Constains.stage_note> noteListL = new List<Constains.stage_note>();
	protected List<Constains.stage_note> noteListR = new List<Constains.stage_note>();
	
	protected Constains.stageData stageData;
	protected Constains.unitStruct unitData;
	
	protected float musicPauseTime;
	/// <summary>
	/// Audio sample position saved by gamePause(true) and written back on resume, so the song
	/// continues from the point where it was paused.
	/// </summary>
	protected int musicPauseStartTime;
	
	
	/// <summary>
	/// Set on resume. For the next four frames gameUpdate sets the lane angles from the audio time
	/// instead of adding per-frame deltas; musicpauseRestartFlagCount counts those frames.
	/// </summary>
	protected bool musicPauseRestartFlag;
	protected int musicpauseRestartFlagCount;
	
	/// <summary>
	/// The music AudioSource. AS.time is the song clock for notes, skills and the HP grace period.
	/// It is null until initRhythmGame has loaded the music.
	/// </summary>
	protected AudioSource AS;
	
	/// <summary>
	/// Current stage phase. Update runs gameUpdate only while this is game, and game() leaves its
	/// wait loop when it changes.
	/// </summary>
	protected phaseType nowPhase;
	
	protected enum phaseType
	{
		stageIntro,
		charIntro,
		game,
		stageOutro
	}
	
	/// <summary>
	/// Set at the end of initRhythmGame; stageIntro waits for it before hiding the loading screen
	/// and showing the start button.
	/// </summary>
	protected bool initRhythmComplete;

    [HideInInspector]
    public bool RhythmStart;
	/// <summary>
	/// Multiplies both the lane spin speed and the number of long-note pieces, so note angles and
	/// spin stay in proportion when it changes.
	/// </summary>
	protected float rhythmSpeed = 3.0f;
	protected float rhythmSpinSpeed;
	/// <summary>
	/// Audio time at which the lane angles are next snapped to their exact value; each snap moves
	/// it 10 seconds on.
	/// </summary>
	protected float rhythmUpdateCount;
	/// <summary>
	/// Number of 8-beat character animation cues already fired.
	/// </summary>
	protected int animCount; 

	/// <summary>
	/// True while paused or at game over. It stops gameUpdate and keeps OnApplicationPause from
	/// pausing a second time.
	/// </summary>
	public bool rhythmGamePause;
    /// <summary>
    /// Judgement counters copied into the result by resultCalc. rhythmCombo goes back to 0 on a
    /// good, a bad or a missed note, and rhythmMaxCombo keeps its highest value.
    /// </summary>
    protected int rhythmMaxCombo;
	protected int rhythmCombo;
	protected int rhythmPerfect;
	protected int rhythmGreat;
	protected int rhythmGood;
	protected int rhythmBad;
	/// <summary>
	/// Number of family-A skill activations; skillEndgame turns it into extra score at the end.
	/// </summary>
	protected int rhythmSkill;
	protected int rhythmExtraScore;
	/// <summary>
	/// Earliest audio time for the next check of a time-triggered skill. It starts at 20, so no
	/// such skill fires in the first 20 seconds of the song.
	/// </summary>
	protected float rhythmSkillStartTime = 20.0f;
	/// <summary>
	/// Guard that lets only one skill cut-in animation run at a time.
	/// </summary>
	protected bool skillActionRunning;
	/// <summary>
	/// End time of a family-D upgrade window. scoreCalculate promotes judgements only while AS.time
	/// is below it and rhythmSkillHitUpgrade is set.
	/// </summary>
	protected float rhythmSkillDurationTime;
	protected bool rhythmSkillHitUpgrade;
	/// <summary>
	/// Perfects in a row. Any great, good, bad or miss resets it to 0, and the C-trigger skills
	/// test its multiples.
	/// </summary>
	protected int rhythmPerfectCounter;
	/// <summary>
	/// Backing store of rhythmScore: the score exists only as the string returned by
	/// CommonCrypt.Encrypt_score.
	/// </summary>
	protected string rhythmScoreEncrypted;
	/// <summary>
	/// Health from 0 to 10, clamped in addUserHP. gameUpdate ends the game when it reaches 0, and
	/// setHPObject shows only whole points.
	/// </summary>
	protected float userHP = 10.0f;

	/// <summary>
	/// SD character slots. initRhythmGame uses the first three for unit members 1 to 3: member 1 at
	/// the centre, the others at x 180 and -180, pushed back to z 2.
	/// </summary>
	[HideInInspector]
	protected Vector3[] basicCharPos = new Vector3[] {
		new Vector3(0, -20.0f, 0),
		new Vector3(180.0f, -20.0f, 2.0f),
		new Vector3(-180.0f, -20.0f, 2.0f),
		new Vector3(400.0f, -20.0f, 1.0f),
		new Vector3(-400.0f, -20.0f, 1.0f) };
	/// <summary>
	/// Scales for the same three slots: the centre character is drawn at 1.5, the side ones at
	/// 1.35.
	/// </summary>
	[HideInInspector]
	protected Vector3[] basicCharScale = new Vector3[] {
		new Vector3(1.5f, 1.5f, 1.0f),
		new Vector3(1.35f, 1.35f, 1.0f),
		new Vector3(1.35f, 1.35f, 1.0f) };
	protected List<charData> charList = new List<charData>();

	/// <summary>
	/// Every read decrypts and every write encrypts, so "rhythmScore += n" costs one decrypt and
	/// one encrypt. The decoded value is cast to int.
	/// </summary>
	protected int rhythmScore
	{
		get
		{
			return (int)(CommonCrypt.Decrypt_score(rhythmScoreEncrypted));
		}
			
		set
		{
			rhythmScoreEncrypted = CommonCrypt.Encrypt_score(value);
		}
	}
	

	/// <summary>
	/// Unity calls this with true when the app goes to the background. If the game isn't already
	/// paused, it pauses the music and input and spawns the pause overlay. The overlay is named
	/// pauseObject so that a later call finds it and does not stack a second one.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (!rhythmGamePause)
			{
				gamePause(true);
				if(!GameObject.Find("pauseObject"))
				{
					GameObject tempPauseObject = Instantiate(pausePrefab) as GameObject;
					tempPauseObject.name = "pauseObject";
					tempPauseObject.transform.position = new Vector3(0, 0, -400.0f);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs the whole stage as one coroutine. initRhythmGamePlayStage comes first because the
	/// background bundle name uses the stage difficulty. initRhythmGame is started without waiting,
	/// so note building overlaps the intro. Each later phase starts only after the previous one
	/// finishes, and endGame(true) runs after the outro.
	/// </summary>
	IEnumerator Start () {
		
		GM = GameObject.Find("GAMEMASTER").GetComponent<GameManager>();
        AM = new rhythmAudioControl();
        AM.initAC(gameObject.GetComponent<AudioSource>());

		// Stops the game manager's own audio before the stage music is set up.
		GM.AM.StopAudio();
		
		// Both buttons stay unclickable through the intro and the countdown; game() enables them
		// only when auto play is off.
		buttonL.GetComponent<BoxCollider>().enabled = false;
		buttonR.GetComponent<BoxCollider>().enabled = false;
		
		initRhythmGamePlayStage();
		
		// Both bundles must be loaded before stageIntro reads the album art and the difficulty
		// background from them.
		yield return StartCoroutine(GM.loadAssetBundle("musicalbum.unity3d"));
		yield return StartCoroutine(GM.loadAssetBundle("ui_stageaction_background_" + stageData.difficulty.ToString() + ".unity3d"));

		StartCoroutine(initRhythmGame());
		
		yield return StartCoroutine(stageIntro());
        yield return StartCoroutine(charIntro());
		yield return StartCoroutine(game());
		yield return StartCoroutine(stageOutro());
		
		yield return StartCoroutine(endGame(true));
	}
	
	/// <summary>
	/// Stores the result, sends it when the stage is cleared, then changes scene. Rare stages take
	/// precedence over event stages, which take precedence over normal ones. All three send score
	/// plus extra, the four judgement counts and the full-combo flag as strings. A failed stage
	/// sends nothing and only marks success false. If GM reports a network error, popLoadScene is
	/// used instead of loading the result scene.
	/// </summary>
	public virtual IEnumerator endGame(bool stageclear)
	{
		GM.GM.Gamedata.questResult.gameResult = resultCalc(stageclear);
		// Emptied before posting: only a success answer fills the rewards again.
		GM.GM.Gamedata.questResult.rewards = new List<Constains.questResultReward>();
		
		Constains.questGameResult QGR = GM.GM.Gamedata.questResult.gameResult;
		if (stageclear)
		{
			// A full combo means no good and no bad. Greats do not break it, matching
			// scoreCalculate, where only goods, bads and misses reset the combo.
			bool isFullCombo;
			if (QGR.bad == 0 && QGR.good == 0)
                isFullCombo = true;
			else
                isFullCombo = false;
            // The sent score is the raw score plus the skill bonus from resultCalc; for example
            // 12345 + 1476 = 13821.
            int totalscore = QGR.score + QGR.extra;
            if (GM.GM.Gamedata.isRareStage)
				yield return StartCoroutine(GM.network(Constains.networkType.postQuestResultRare,
								new string[] {totalscore.ToString(),
											  QGR.perfect.ToString(), 
											  QGR.great.ToString(), 
											  QGR.good.ToString(), 
											  QGR.bad.ToString(),
											  isFullCombo.ToString()}));
		    else if (GM.GM.Gamedata.isEventStage)
				yield return StartCoroutine(GM.network(Constains.networkType.postQuestResultEvent,
								new string[] {totalscore.ToString(),
											  QGR.perfect.ToString(), 
											  QGR.great.ToString(), 
											  QGR.good.ToString(), 
											  QGR.bad.ToString(),
											  isFullCombo.ToString()}));
			else
				yield return StartCoroutine(GM.network(Constains.networkType.postQuestResultNormal,
								new string[] {totalscore.ToString(),
											  QGR.perfect.ToString(), 
											  QGR.great.ToString(), 
											  QGR.good.ToString(), 
											  QGR.bad.ToString(),
											  isFullCombo.ToString()}));
		}
		else
		{
			GM.GM.Gamedata.questResult.success = false;
		}
		
		if(!GM.getNetworkError())
			GM.loadScene("scene_Quest_Result");
		else
			GM.popLoadScene();
	}
	
	/// <summary>
	/// Copies the counters into a new result and adds two bonuses. chara sums, over every card in
	/// the unit, the stage bonus of each of ch1 to ch3 whose id matches that card's character. The
	/// extra score comes from the skill of member 1 through skillEndgame, and is added onto
	/// rhythmExtraScore, so each call raises that field again.
	/// </summary>
	Constains.questGameResult resultCalc (bool v)
	{
		Constains.questGameResult QGR = new Constains.questGameResult();
		QGR.musicID = stageData.musicID;
		QGR.perfect = rhythmPerfect;
		QGR.great = rhythmGreat;
		QGR.good = rhythmGood;
		QGR.bad = rhythmBad;
		QGR.maxcombo = rhythmMaxCombo;
		QGR.score = rhythmScore;
		// Member 1 (memberList[1]) is the card whose skill, voices and cut-in are used throughout
		// the stage.
		string skillCode = stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1]).skill_battle;
		QGR.chara = 0;
		foreach (Constains.cardStruct card in stageData.cardData)
		{
			if (card.character_id == stageData.ch1)
				QGR.chara += stageData.ch1_bonus;
			if (card.character_id == stageData.ch2) 
				QGR.chara += stageData.ch2_bonus;
			if (card.character_id == stageData.ch3) 
				QGR.chara += stageData.ch3_bonus;
		}
		
        rhythmExtraScore += skillEndgame(skillCode, rhythmScore, rhythmSkill);
		
        QGR.extra = rhythmExtraScore;

        return QGR;
	}

	
	/// <summary>
	/// Only the game phase has per-frame work. It is skipped while this stage is paused
	/// (rhythmGamePause) or while GM.paused is set.
	/// </summary>
	void Update () {
		switch (nowPhase)
		{
			case phaseType.stageIntro:
                break;
            case phaseType.charIntro:
                break;
			case phaseType.game:
				if (!rhythmGamePause && !GM.paused)
					gameUpdate();
				break;
			case phaseType.stageOutro:
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// One frame of play, in this order: HP display and game-over check, lane rotation, character
	/// animation cue, note reveal, then hit-area glow and misses per lane, the seek bar,
	/// time-triggered skills and finally auto play. The early return after gameOver matters:
	/// gameOver pauses, so nothing else runs on the frame HP reaches 0.
	/// </summary>
	protected virtual void gameUpdate()
	{
		setHPObject(userHP);
		
		if (userHP <= 0.0f)
		{
			gameOver();
			return;
		}
			
		
		// All timing in this frame reads the audio clock, not Time.time, so stopping the audio on
		// pause also stops the chart.
		float nowTime = AS.time;
		
		// The angle normally grows by spin speed times frame time, which can drift from the music.
		// Whenever audio time passes rhythmUpdateCount (starting at 0), the angle is set exactly
		// to spin speed × time and the next snap is moved 10 s on. At 45°/s, a snap at 10.02 s
		// sets 450.9°, and the next one waits for 20 s.
		if (rhythmUpdateCount < nowTime)
		{
			noteL.localEulerAngles = new Vector3(0, 0, rhythmSpinSpeed * nowTime);
			noteR.localEulerAngles = new Vector3(0, 0, rhythmSpinSpeed * nowTime);
			rhythmUpdateCount += 10.0f;
		}
		else
		{
			// After a resume the angle is also set exactly for four frames; the counter reaches 4
			// on the fourth frame and clears the flag.
			if (musicPauseRestartFlag)
			{
				noteL.localEulerAngles = new Vector3(0, 0, rhythmSpinSpeed * nowTime);
				noteR.localEulerAngles = new Vector3(0, 0, rhythmSpinSpeed * nowTime);
				musicpauseRestartFlagCount++;
				if (musicpauseRestartFlagCount > 3)
				{
					musicpauseRestartFlagCount = 0;
					musicPauseRestartFlag = false;
				}
			}
			else
			{
				noteL.localEulerAngles += new Vector3(0, 0, rhythmSpinSpeed * Time.deltaTime);
				noteR.localEulerAngles += new Vector3(0, 0, rhythmSpinSpeed * Time.deltaTime);
			}
		}
		
		// A dance cue every 8 beats from the music start: cue n fires at n × 8 × musicMPB plus
		// both delays. With musicMPB 0.5 and delays totalling 1.1 s, cues fire at 1.1, 5.1, 9.1 s
		// and so on, each picking a random animation from 0 to 5.
		if (animCount * stageData.musicMPB * 8.0f + stageData.musicStartDelay + stageData.musicStartDeviceDelay <= nowTime)
		{
			//Play Anim
			charAnimManager.playAnim(UnityEngine.Random.Range(0, 6));
			animCount++;
		}

		// Reveals notes (3 - musicMPB) seconds before their time, 2.5 s at musicMPB 0.5, but only
		// once the note image has turned round to this lane's side (x < 0 here). The loop stops at
		// the first note that fails either test, relying on the list's time order. A note that is
		// already visible is simply enabled again.
		foreach (Constains.stage_note sn in noteListL)
		{
			if (AS.time - stageData.musicMPB + 3.0f > loadTimeConverter(sn.startTime))
			{
				if (sn.noteObject.GetComponent<Quest_Game_Note>().noteImage[0].transform.position.x < 0)
				{
					foreach (SpriteRenderer sr in sn.noteObject.GetComponent<Quest_Game_Note>().noteImage)
						sr.enabled = true;
					foreach (SpriteRenderer sr in sn.noteObject.GetComponent<Quest_Game_Note>().doubleLineImage)
						sr.enabled = true;
				}
				else
					break;
			}
			else
				break;
		}
		
		// Same reveal for the right lane, where a note must be at x > 0.
		foreach (Constains.stage_note sn in noteListR)
		{
			if (AS.time - stageData.musicMPB + 3.0f > loadTimeConverter(sn.startTime))
			{
				if (sn.noteObject.GetComponent<Quest_Game_Note>().noteImage[0].transform.position.x > 0)
				{
					foreach (SpriteRenderer sr in sn.noteObject.GetComponent<Quest_Game_Note>().noteImage)
						sr.enabled = true;
					foreach (SpriteRenderer sr in sn.noteObject.GetComponent<Quest_Game_Note>().doubleLineImage)
						sr.enabled = true;
				}
				else
					break;
			}
			else
				break;
		}
		
		// Hit-area glow for the head note. The wide area lights while its first child is between y
		// -315 and -175, the narrow one between -270 and -210. Both need the note to be inside the
		// reveal window and right of x 0. noteDestroy then consumes held long pieces or counts a
		// miss for this lane.
		if (noteListL.Count > 0)
		{
			if (noteListL[0].noteObject.transform.GetChild (0).transform.position.y < -175.0f &&
                noteListL[0].noteObject.transform.GetChild (0).transform.position.y > -315.0f &&
			    AS.time - stageData.musicMPB + 3.0f > loadTimeConverter(noteListL[0].startTime) &&
				noteListL[0].noteObject.transform.GetChild(0).transform.position.x > 0)
			    noteHitArea1L.enabled = true;
            else
				noteHitArea1L.enabled = false;
			if (noteListL[0].noteObject.transform.GetChild (0).transform.position.y < -210.0f && 
                noteListL[0].noteObject.transform.GetChild (0).transform.position.y > -270.0f &&
			    AS.time - stageData.musicMPB + 3.0f > loadTimeConverter(noteListL[0].startTime) &&
				noteListL[0].noteObject.transform.GetChild(0).transform.position.x > 0)
			    noteHitArea2L.enabled = true;
            else
				noteHitArea2L.enabled = false;
			
			noteDestroy(noteListL, pressButtonL, Constains.stage_noteLR.L);
		}
		else
		{
			// With the lane empty, both glows are switched off so they don't stay lit after its
			// last note.
			noteHitArea1L.enabled = false;
			noteHitArea2L.enabled = false;
		}

		
		if (noteListR.Count > 0)
		{
			if (noteListR[0].noteObject.transform.GetChild (0).transform.position.y < -175.0f && 
                noteListR[0].noteObject.transform.GetChild (0).transform.position.y > -315.0f &&
			    AS.time - stageData.musicMPB + 3.0f > loadTimeConverter(noteListR[0].startTime) &&
				noteListR[0].noteObject.GetComponent<Quest_Game_Note>().noteImage[0].transform.position.x > 0)
			    noteHitArea1R.enabled = true;
            else
				noteHitArea1R.enabled = false;
			if (noteListR[0].noteObject.transform.GetChild (0).transform.position.y < -210.0f && 
                noteListR[0].noteObject.transform.GetChild (0).transform.position.y > -270.0f &&
			    AS.time - stageData.musicMPB + 3.0f > loadTimeConverter(noteListR[0].startTime) &&
				noteListR[0].noteObject.GetComponent<Quest_Game_Note>().noteImage[0].transform.position.x > 0)
			    noteHitArea2R.enabled = true;
            else
				noteHitArea2R.enabled = false;
			
			noteDestroy(noteListR, pressButtonR, Constains.stage_noteLR.R);
		}
		else
		{
			noteHitArea1R.enabled = false;
			noteHitArea2R.enabled = false;
		}
		
		// Seek bar: the played fraction of the song (audio time over beats × musicMPB) times 300,
		// shifted by -150. It moves from x -150 at the start to 150 at the end and sits at 0
		// halfway.
		float seekTime = AM.getAudioSource().time / (stageData.musicMPB * stageData.musicTotalBeat);
		
		musicSeekBar.position = new Vector3(seekTime * 300 - 150.0f, musicSeekBar.position.y, musicSeekBar.position.z);
		
		// Polls member 1's skill with hitType false; only the time-triggered variants (second
		// letter A) react to that.
		skill(stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1]).skill_battle, false);
		
		// Auto play presses a lane's head note, or releases on a LongEnd, once audio time reaches
		// the note's time minus autoInterval. The press therefore lands that far early, and
		// scoreCalculate grades that gap. LongIng heads get no press: the held state set by the
		// LongStart press lets noteDestroy consume them.
		if (isAuto)
		{
			if (noteListL.Count > 0)
			{
				if ((noteListL[0].type == Constains.stage_noteType.Normal ||
					noteListL[0].type == Constains.stage_noteType.Double ||
                    noteListL[0].type == Constains.stage_noteType.Special ||
					noteListL[0].type == Constains.stage_noteType.LongStart) && 
					loadTimeConverter(noteListL[0].startTime) - autoInterval(noteListL[0].auto) <= AS.time)
				{
					buttonDownInput(Constains.stage_noteLR.L);
				}
				else if (noteListL[0].type == Constains.stage_noteType.LongEnd &&
					loadTimeConverter(noteListL[0].startTime) - autoInterval(noteListL[0].auto) <= AS.time)
				{
					buttonUpFunc(Constains.stage_noteLR.L);
				}
			}
			if (noteListR.Count > 0)
			{
				if ((noteListR[0].type == Constains.stage_noteType.Normal ||
					noteListR[0].type == Constains.stage_noteType.Double ||
                    noteListR[0].type == Constains.stage_noteType.Special ||
					noteListR[0].type == Constains.stage_noteType.LongStart) && 
					loadTimeConverter(noteListR[0].startTime) - autoInterval(noteListR[0].auto) <= AS.time)
				{
					buttonDownInput(Constains.stage_noteLR.R);
				}
				else if (noteListR[0].type == Constains.stage_noteType.LongEnd &&
					loadTimeConverter(noteListR[0].startTime) - autoInterval(noteListR[0].auto) <= AS.time)
				{
					buttonUpFunc(Constains.stage_noteLR.R);
				}
			}
		}
	}
	
	/// <summary>
	/// How early an auto press is made: 0 for perfect, a third of a beat for great, half a beat for
	/// good. Any other value gives 0. At musicMPB 0.6, great presses 0.2 s early and good 0.3 s
	/// early.
	/// </summary>
	protected float autoInterval(Constains.stage_note.autoFunction inputFunction)
	{
		switch (inputFunction)
		{
			case Constains.stage_note.autoFunction.perfect:
				return 0.0f;
            case Constains.stage_note.autoFunction.great:
				return (float)stageData.musicMPB / 3.0f;
            case Constains.stage_note.autoFunction.good:
				return (float)stageData.musicMPB / 2.0f;
		}
		return 0.0f;
	}
	
	/// <summary>
	/// Per-frame lane upkeep. While the lane is held and its head is a long piece, it shows the
	/// hold effect and removes pieces whose image has passed y -213.5, stopping at the first one
	/// that hasn't. Otherwise the head counts as missed once it is a full beat late. It also counts
	/// as missed once the next note, if that note is not part of a long note, is a quarter beat
	/// late, so a skipped note cannot hold up the one behind it.
	/// </summary>
	protected void noteDestroy(List<Constains.stage_note> inputList, buttonStatus bt, Constains.stage_noteLR LR)
	{
		if (inputList.Count > 0)
        {
			if (bt == buttonStatus.press && inputList[0].type == Constains.stage_noteType.LongIng)
			{
				while (inputList[0].type == Constains.stage_noteType.LongIng)
				{
					if (LR == Constains.stage_noteLR.L)
						buttonL.hitLongEffect.SetActive(true);
					else
						buttonR.hitLongEffect.SetActive(true);
					
					if (inputList[0].noteObject.GetComponent<Quest_Game_Note>().noteImage[0].transform.position.y < -213.5f)
                    {
						inputList[0].noteObject.GetComponent<Quest_Game_Note>().noteDestroy();
				        inputList.RemoveAt(0);
					}
					else 
						break;
				}
			}
			else if (AS.time > loadTimeConverter(inputList[0].startTime) + stageData.musicMPB ||
		        	(inputList.Count > 1 &&
					inputList[1].type != Constains.stage_noteType.LongIng &&
					inputList[1].type != Constains.stage_noteType.LongEnd &&
					AS.time > loadTimeConverter(inputList[1].startTime) + stageData.musicMPB / 4.0f))
		    {
				// A miss: combo and perfect streak reset, a bad is counted and the hold effect is
				// cleared. A bad label is shown and HP drops by 1 through addUserHP, which ignores
				// the loss for 2 s after a resume.
				rhythmCombo = 0;
				rhythmBad++;
				rhythmPerfectCounter = 0;
				inputList[0].noteObject.GetComponent<Quest_Game_Note>().noteDestroy();
				
				if (LR == Constains.stage_noteLR.L)
					buttonL.hitLongEffect.SetActive(false);
				else
					buttonR.hitLongEffect.SetActive(false);
				
				// Missing a long note drops the whole chain. For [LongStart, LongIng, LongIng,
				// LongEnd, Normal] the LongEnd index is 3. The objects at 1 to 3 are destroyed (0
				// already was), RemoveRange takes 0 to 2, and the RemoveAt below takes the
				// LongEnd, leaving [Normal].
				if (inputList[0].type == Constains.stage_noteType.LongStart || inputList[0].type == Constains.stage_noteType.LongIng)
				{
					for (int i = 0; i < inputList.FindIndex(x => x.type == Constains.stage_noteType.LongEnd); i++)
					{
						inputList[i+1].noteObject.GetComponent<Quest_Game_Note>().noteDestroy();
					}
					inputList.RemoveRange(0,inputList.FindIndex(x => x.type == Constains.stage_noteType.LongEnd));
				}
				
				inputList.RemoveAt(0);
				
				// Only one judgement label exists at a time: the previous one is destroyed before
				// label 3, the bad text, is created.
				if (textObject != null)
				{
		        	DestroyObject(textObject);
		        }
		        textObject = Instantiate(rhythmTextPrefabSet[3]) as GameObject;
		        textObject.transform.position = new Vector3(0, -160.0f, -300.0f);
				
				setComboText(rhythmCombo);
				setTenstion(rhythmCombo);
				
				addUserHP(-1.0f);
			}
		}
	}
	
	/// <summary>
	/// Takes the stage to play from the game data, clears its start and pause times and stores the
	/// device delay, which loadTimeConverter adds to every note time. No note time can be converted
	/// correctly before this has run.
	/// </summary>
	protected virtual void initRhythmGamePlayStage()
	{
		stageData = GM.GM.Gamedata.nowPlayStage;
		
		stageData.musicStartTime = 0;
		stageData.musicPauseTime = 0;
		
		stageData.musicStartDeviceDelay = GM.GM.Gamedata.deviceDelay;
	}

	/// <summary>
	/// Fills the intro panel, waits for note building and the start signal, then fades the intro
	/// out. The background and album art come from the two bundles that Start has already loaded.
	/// </summary>
	protected virtual IEnumerator stageIntro()
	{
		nowPhase = phaseType.stageIntro;
		
		AssetBundle stageBGAssetBundle = GM.getAssetBundle("ui_stageaction_background_" + stageData.difficulty.ToString() + ".unity3d");
		introBackground[0].sprite = GM.getAssetBundleSprite(stageBGAssetBundle, "ui_stageaction_background_" + stageData.difficulty.ToString() + "_0");
		introMusicAlbum.sprite = GM.getAssetBundleSprite("musicalbum.unity3d", "music_itemcard_" + stageData.musicID);
		
		if (GM.GM.Gamedata.isAuto)
			introAutoButton.sprite = introAutoButtonSpriteSet[1];
		else
			introAutoButton.sprite = introAutoButtonSpriteSet[0];
		
		// Difficulty 1 to 4 shows that many stars; any other value shows nothing.
		string difficultyString;
		switch (stageData.difficulty)
		{
			case 1:
				difficultyString = "★";
				break;
			case 2:
				difficultyString = "★★";
				break;
			case 3:
				difficultyString = "★★★";
				break;
			case 4:
				difficultyString = "★★★★";
				break;
			default:
				difficultyString = string.Empty;
				break;
		}
		
		// The music entry for this stage is matched on id and difficulty. Its ch1 to ch3 name the
		// bonus characters, where "0", "null" or an empty string mean none.
		Constains.questMusicStruct musicData = GM.GM.questMusicList.Find(x => x.music_id.ToString() == stageData.musicID && x.difficulty == stageData.difficulty);
		
		// Names appear only if ch1 is set, and ch2 and ch3 are checked only in that case. Without
		// ch1, the first line shows a fixed localized string instead.
		if (musicData.ch1 != "0" && musicData.ch1 != "null" && musicData.ch1 != string.Empty)
		{
			introTextSet[0].text = GM.GM.characterList.Find(x => x.character_id == musicData.ch1).name;
			if (musicData.ch2 != "0" && musicData.ch2 != "null" && musicData.ch2 != string.Empty)
				introTextSet[1].text = GM.GM.characterList.Find(x => x.character_id == musicData.ch2).name;
			if (musicData.ch3 != "0" && musicData.ch3 != "null" && musicData.ch3 != string.Empty)
				introTextSet[2].text = GM.GM.characterList.Find(x => x.character_id == musicData.ch3).name;
		}
		else
			introTextSet[0].text = StringManager.getString("questNormal_8");
		
		introTextSet[3].text = difficultyString;
		introTextSet[4].text = musicData.clearscore.ToString();
		introTextSet[5].text = musicData.musicName;
		
		// initRhythmComplete is set by initRhythmGame, which Start runs alongside this coroutine,
		// so the loading screen is hidden only once all notes exist.
		while (!initRhythmComplete)
			yield return null;
		
		GM.setLoadingScreen(false);
		introStartButtonObject.SetActive(true);
		
		while (!RhythmStart)
			yield return null;
		
		// In auto mode the colliders stay off; game() enables them only when isAuto, read in
		// initRhythmGame, is false.
		if (isAuto)
		{
			buttonL.GetComponent<BoxCollider>().enabled = false;
			buttonR.GetComponent<BoxCollider>().enabled = false;
		}
		
		// Alpha falls by the frame time, so the backgrounds fade out over about one second, the
		// second one from half strength. Meanwhile the popup eases 600 units up over the same
		// second.
		float alpha = 1.0f;
		iTween.MoveAdd(introObject.transform.FindChild("introPopup").gameObject,
			iTween.Hash("y", 600, "easetype", iTween.EaseType.easeInCubic, "time", 1.0f));
		
		do
		{
			introBackground[0].color = new Color(1, 1, 1, alpha);
			introBackground[1].color = new Color(1, 1, 1, alpha / 2.0f);
			alpha -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		} while (alpha > 0.0f);
		
		Destroy(introObject);
		yield return null;
	}
	
	/// <summary>
	/// Only records the phase and waits one frame.
	/// </summary>
	protected IEnumerator charIntro()
	{
		nowPhase = phaseType.charIntro;
		yield return null;
	}
	
	/// <summary>
	/// Asks GM.VM.playVoice for a start clip of member 1's character (suffix 01 to 03), then runs
	/// the countdown unless in the tutorial and enables input when not in auto mode. Setting
	/// nowPhase to game is what makes Update start calling gameUpdate. The music then starts, and
	/// the coroutine waits until the phase changes or the audio time reaches beats × musicMPB.
	/// </summary>
	protected virtual IEnumerator game()
	{
		StartCoroutine(GM.VM.playVoice("V_Qstart_" + stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1]).character_id.ToString() + "_" + UnityEngine.Random.Range(1, 4).ToString("D2"), null,
			"v_" + stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1]).character_id.ToString() + ".xml"));
		
		GameObject counterObj = Instantiate(counterPrefab) as GameObject;
		counterObj.transform.position = new Vector3(0, 0, -400.0f);
		if (!GM.tutorial)
			yield return StartCoroutine(counterObj.GetComponent<Quest_Game_Counter>().initCounter());
		DestroyObject(counterObj);
		
		if (!isAuto)
		{
			buttonL.GetComponent<BoxCollider>().enabled = true;
			buttonR.GetComponent<BoxCollider>().enabled = true;
		}
		
		nowPhase = phaseType.game;
		musicPauseTime = 0;
		stageData.musicStartTime = Time.time;
		rhythmScore = 0;
		
		// The crowd object is set up only in the scene of that name, the same check setTenstion
		// makes.
		if (Application.loadedLevelName == "scene_Quest_Game")
			mobObject.GetComponent<Quest_Game_Mob>().initMobControl(AS, stageData.musicMPB, stageData.musicStartDelay + stageData.musicStartDeviceDelay);
		
		gameStart();
		
		// While paused or at game over the audio is stopped, so this loop keeps waiting until play
		// resumes.
		while (nowPhase == phaseType.game && AS.time < stageData.musicMPB * stageData.musicTotalBeat)
			yield return null;
		
		yield return null;
	}

	/// <summary>
	/// Pairs a character object with its lane and its card data.
	/// </summary>
	protected struct charData
	{
		public GameObject charObject;
        public Constains.stage_noteLR charPos;
        public Constains.cardStruct charStructData;

        public charData(GameObject obj, Constains.stage_noteLR pos, Constains.cardStruct charStrdata)
		{
			charObject = obj;
			charPos = pos;
			charStructData = charStrdata;
		}
	}
	
	/// <summary>
	/// Turns a note's chart time into audio seconds. Time charts add the two delays to the value.
	/// Beat charts multiply by musicMPB and add musicStartDelay before those same delays are added,
	/// so in beat charts musicStartDelay is included twice. Beat 4, musicMPB 0.5, start delay 1.0,
	/// device delay 0.1: 4 × 0.5 + 1.0 = 3.0, then 0.1 + 1.0 + 3.0 = 4.1 s. Any other noteType
	/// yields only the delays.
	/// </summary>
	protected float loadTimeConverter(float inputData)
	{
		float convertedData = 0;
		float tmpConvert = 0;
		
		if (stageData.noteType == Constains.stageData.eNoteType.time) {
			tmpConvert = inputData;
		} else if (stageData.noteType == Constains.stageData.eNoteType.beat) {
			tmpConvert = ((inputData) * stageData.musicMPB + stageData.musicStartDelay);
		}
		
		convertedData = (stageData.musicStartDeviceDelay + stageData.musicStartDelay + tmpConvert);
		
		return convertedData;
	}
	
	protected float loadBeatConverter(float inputData)
	{
		return inputData;
	}
	
	/// <summary>
	/// Positive x on an ellipse with half-width 250 and half-height 500 at height y: y 300 gives
	/// sqrt(62500 × 0.64) = 200. Any |y| above 500 makes the root's argument negative, and
	/// Mathf.Sqrt then returns NaN.
	/// </summary>
	protected float convertYtoX(float inputY)
	{
		float xPos = Mathf.Sqrt (250*250*(1.0f-inputY*inputY/(500.0f*500.0f)));
		
		return xPos;
	}

	#region buttonDown
	/// <summary>
	/// Shows whole HP points: floor(HP) slots get the full sprite and the rest the empty one. HP
	/// 6.5 fills slots 0 to 5.
	/// </summary>
	protected void setHPObject(float inputHP)
	{
		int fullHP = Mathf.FloorToInt(inputHP);
		
		for (int i=0; i<fullHP; i++)
		{
			hpObjectSet[i].sprite = hpSpriteSet[1];
		}
		for (int i=fullHP; i<hpObjectSet.Length; i++)
		{
			hpObjectSet[i].sprite = hpSpriteSet[0];
		}
	}

	/// <summary>
	/// Changes HP within 0 to 10. For 2 seconds of audio time after the last pause point
	/// (retryASTime, set by gamePause), losses are clamped to 0 while gains pass through; a
	/// retryASTime of 0 means there has been no pause yet. Paused at 30 s, a miss at 31.5 s costs
	/// nothing, while one at 32.5 s costs 1.
	/// </summary>
	protected virtual void addUserHP(float addHP)
	{
		if (retryASTime != 0 && retryASTime + 2.0f > AS.time)
		{
			addHP = Mathf.Clamp(addHP, 0, 10.0f);
		}
		userHP = Mathf.Clamp(userHP + addHP, 0, 10.0f);
	}
	#endregion
	
	#region other
	/// <summary>
	/// Every 30th combo asks for a combo voice clip (suffix 01 or 02) for member 1. The display has
	/// four sprite slots: slot 0 shows for any non-zero combo, and digits go right-aligned into
	/// slots 1 to 3. 47 puts 4 in slot 2 and 7 in slot 3 and hides slot 1, while 0 hides every
	/// slot. Four or more digits match no branch and leave the display as it was.
	/// </summary>
	protected void setComboText(int comboNum)
	{
		if (comboNum != 0 && comboNum % 30 == 0) {
			GM.VM.playVoiceRhythmgame("V_Combo_" + stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1]).character_id.ToString() + "_"+ UnityEngine.Random.Range(1,3).ToString("D2"), null, 
				"v_" + stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1]).character_id.ToString() + ".xml", false);
 		}
		
		string text = comboNum.ToString();
        
		if (comboNum == 0)
        {
            foreach(SpriteRenderer s in comboTextObjectSet)
                s.color = new Color(1,1,1,0);
        }
        else if (text.Length == 1)
        {
            comboTextObjectSet[0].color = new Color(1,1,1,1);
            comboTextObjectSet[1].color = new Color(1,1,1,0);
            comboTextObjectSet[2].color = new Color(1,1,1,0);
            comboTextObjectSet[3].color = new Color(1,1,1,1);
            
            comboTextObjectSet[3].sprite = comboTextSpriteSet[int.Parse(text[0].ToString())];
        }
        else if (text.Length == 2)
        {
            comboTextObjectSet[0].color = new Color(1,1,1,1);
            comboTextObjectSet[1].color = new Color(1,1,1,0);
            comboTextObjectSet[2].color = new Color(1,1,1,1);
            comboTextObjectSet[3].color = new Color(1,1,1,1);
            
            comboTextObjectSet[2].sprite = comboTextSpriteSet[int.Parse(text[0].ToString())];
            comboTextObjectSet[3].sprite = comboTextSpriteSet[int.Parse(text[1].ToString())];
        }
        else if (text.Length == 3)
        {
            comboTextObjectSet[0].color = new Color(1,1,1,1);
            comboTextObjectSet[1].color = new Color(1,1,1,1);
            comboTextObjectSet[2].color = new Color(1,1,1,1);
            comboTextObjectSet[3].color = new Color(1,1,1,1);
            
            
            comboTextObjectSet[1].sprite = comboTextSpriteSet[int.Parse(text[0].ToString())];
            comboTextObjectSet[2].sprite = comboTextSpriteSet[int.Parse(text[1].ToString())];
            comboTextObjectSet[3].sprite = comboTextSpriteSet[int.Parse(text[2].ToString())];
        }
    }
    
    /// <summary>
    /// Writes digits from the lowest place up, so slot 0 gets the ones digit. Slots beyond the
    /// number's length, up to slot 8, get sprite 10. 1234 puts 4, 3, 2 and 1 in slots 0 to 3 and
    /// sprite 10 in slots 4 to 8.
    /// </summary>
    protected void setScore(int inputScore)
    {
        string text = inputScore.ToString();

        for (int j = 0; j < text.Length; j++)
        {
            scoreTextObjectSet[j].sprite =
                scoreTextSpriteSet[int.Parse(text[text.Length - 1 - j].ToString())];
        }
        for (int j = text.Length; j < 9; j++)
        {
            scoreTextObjectSet[j].sprite = scoreTextSpriteSet[10];
        }
    }
    #endregion

	#region skillAction
    void gameStart()
    {
        AM.StartAudio();
    }

    /// <summary>
    /// Pauses music and input and shows the game-over panel; gameOverResumeCoroutine destroys that
    /// panel when a continue succeeds.
    /// </summary>
    void gameOver()
    {
        gamePause(true);
        gameoverObject = Instantiate(gameoverPrefab) as GameObject;
        gameoverObject.transform.position = new Vector3(0, 0, -250.0f);
    }
	
	/// <summary>
	/// Continue after a game over. Outside the tutorial the user's coins must cover continueCost;
	/// otherwise only a warning popup appears and the game stays paused. The tutorial continues
	/// without that check.
	/// </summary>
	public void gameOverResume()
	{
		if (!GM.tutorial) {
			if (GM.GM.User.amusement_coin < GM.GM.Gamedata.continueCost) {
				GameObject go = Instantiate(GM.popupPrefab) as GameObject;
				go.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_0"), "common_ac_charge_popup");
				go.transform.localPosition += new Vector3(0, 0, -300);
			}
			else
				StartCoroutine(gameOverResumeCoroutine());
		}
		else
			StartCoroutine(gameOverResumeCoroutine());
	}
    
    /// <summary>
    /// Outside the tutorial, the continue request goes through GM.network first. Only if no network
    /// error is reported does it remove the panel, refill HP, run the countdown and resume.
    /// addUserHP(10) always ends at 10, because the clamp caps it and the grace period only blocks
    /// losses.
    /// </summary>
    public IEnumerator gameOverResumeCoroutine()
	{
		if (!GM.tutorial)
			yield return StartCoroutine(GM.network(Constains.networkType.postQuestContinue));
		if (!GM.getNetworkError())
		{
			DestroyObject(gameoverObject);

			addUserHP(10.0f);
            setHPObject(userHP);
			GameObject counterObj = Instantiate(counterPrefab) as GameObject;
			counterObj.transform.position = new Vector3(0, 0, -400.0f);
			yield return StartCoroutine(counterObj.GetComponent<Quest_Game_Counter>().initCounter());
			DestroyObject(counterObj);
			gamePause(false);
		}
    }
    
    /// <summary>
    /// Pausing saves the audio sample position and time, stops the music, disables both buttons and
    /// mutes the hold sound. Resuming writes the sample position back before Play, re-enables the
    /// buttons and restores the hold volume from the settings. It also sets the lane angles from
    /// the audio time and flags gameUpdate to keep them exact for the next few frames.
    /// </summary>
    public void gamePause(bool v)
    {
        if (v)
        {
            musicPauseStartTime = AS.timeSamples;
			// retryASTime starts the 2-second grace period in addUserHP that applies once the game
			// resumes.
			retryASTime = AS.time;
            AM.StopAudio();

			buttonL.GetComponent<BoxCollider>().enabled = false;
			buttonR.GetComponent<BoxCollider>().enabled = false;
			
			buttonL.buttonLongSound.volume = 0;
			buttonR.buttonLongSound.volume = 0;
            
            rhythmGamePause = true;
        }
        else
        {
			AS.timeSamples = musicPauseStartTime;
			
			buttonL.GetComponent<BoxCollider>().enabled = true;
			buttonR.GetComponent<BoxCollider>().enabled = true;
			
			rhythmGamePause = false;
			
			AM.StartAudio();
			
			buttonL.buttonLongSound.volume = GM.GM.Gamedata.effectVol;
			buttonR.buttonLongSound.volume = GM.GM.Gamedata.effectVol;
			
			float nowTime = AS.time;
			noteL.localEulerAngles = new Vector3(0, 0, rhythmSpinSpeed * nowTime);
			noteR.localEulerAngles = new Vector3(0, 0, rhythmSpinSpeed * nowTime);
			musicPauseRestartFlag = true;
        }
    }
	
	#endregion

	#region skillEffect
	/// <summary>
	/// Applies the member's battle skill, coded as three characters: family A to D, trigger, level
	/// 1 to 3. Trigger A is time-based and is checked only with hitType false, every frame from
	/// gameUpdate. Triggers B and C are checked with hitType true after each judgement, on
	/// multiples of the combo or of the perfect streak. Levels choose the chance from
	/// Random.Range(0, 100), which yields 0 to 99: "&lt; 30" is 30% and "&lt;= 20" is 21%. A null
	/// code does nothing.
	/// </summary>
	protected virtual void skill(string skillCode, bool hitType)
    {
        float duration = 0.0f;
		float skillTotalTime = 0.0f;
		float skillIntervalTime = 0.0f;
		
		
        if (skillCode != null)
        {
			switch (skillCode[0])
			{
				// Family A only counts activations in rhythmSkill; skillEndgame adds the score
				// bonus at the end.
				case 'A' :
					switch (skillCode[1])
					{
						// Time trigger: once audio time passes rhythmSkillStartTime, one roll is
						// made and the next check is set duration percent of the song later,
						// whether or not the roll succeeded. Song length here is beats × musicMPB
						// + start delay: 120 beats at 0.5 with a 2 s delay give 62 s, so checks
						// come every 6.2 s.
						case 'A' :
							duration = 10.0f;
					        skillTotalTime = stageData.musicMPB * stageData.musicTotalBeat + stageData.musicStartDelay;
					        skillIntervalTime = skillTotalTime / 100 * duration;
					        if (AS.time > rhythmSkillStartTime && !hitType)
					        {
					        	switch (skillCode[2])
								{
									case '1' :
										if (UnityEngine.Random.Range(0, 100) < 30) {
											rhythmSkill++;
											CommonFunc.DebugLOG<String>("Skill++");
											StartCoroutine (skillAction (skillCode));
										}
										break;
									case '2' :
										if (UnityEngine.Random.Range(0, 100) < 35) {
											rhythmSkill++;
											CommonFunc.DebugLOG<String>("Skill++");
											StartCoroutine (skillAction (skillCode));
										}
										break;
									case '3' :
										if (UnityEngine.Random.Range(0, 100) < 40) {
											rhythmSkill++;
											CommonFunc.DebugLOG<String>("Skill++");
											StartCoroutine (skillAction (skillCode));
										}
										break;
								}

					        	rhythmSkillStartTime = AS.time + skillIntervalTime;
					        }
							break;
						
						// 20combo
						case 'B' :
							// Checked after each judgement that leaves the combo at a multiple of
							// 20. The combo rises by one per judgement, so each multiple is tested
							// once each time it is reached.
							if (rhythmCombo != 0 && rhythmCombo % 20 == 0 && hitType)
					        {
								switch (skillCode[2])
								{
									case '1' :
										if (UnityEngine.Random.Range(0, 100) < 20) {
										rhythmSkill++;
										CommonFunc.DebugLOG<String>("Skill++");
										StartCoroutine (skillAction (skillCode));
										}
										break;
									case '2' :
										if (UnityEngine.Random.Range(0, 100) < 30) {
										rhythmSkill++;
										CommonFunc.DebugLOG<String>("Skill++");
										StartCoroutine (skillAction (skillCode));
										}
										break;
									case '3' :
										if (UnityEngine.Random.Range(0, 100) < 40) {
											rhythmSkill++;
											CommonFunc.DebugLOG<String>("Skill++");
											StartCoroutine (skillAction (skillCode));
										}	
										break;
								}

					        }
							break;
							
						// 15 perfect
						case 'C' :
							if (rhythmPerfectCounter != 0 && rhythmPerfectCounter % 15 == 0 && hitType)
					        {
								switch (skillCode[2])
								{
									case '1' :
									if (UnityEngine.Random.Range(0, 100) < 20) {
									rhythmSkill++;
										CommonFunc.DebugLOG<String>("Skill++");
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '2' :
									if (UnityEngine.Random.Range(0, 100) < 30) {
									rhythmSkill++;
									CommonFunc.DebugLOG<String>("Skill++");
									StartCoroutine (skillAction (skillCode));
									}
										break;
									case '3' :
									if (UnityEngine.Random.Range(0, 100) < 40) {
										rhythmSkill++;
											CommonFunc.DebugLOG<String>("Skill++");
											StartCoroutine (skillAction (skillCode));
									}	
										break;
								}

					        }
							break;
						
						default :
							break;
					}
					break;
				// Family B marks upcoming notes special, worth double in scoreCalculate, through
				// skillSetSpecialNote. The window is a percentage of the song length by level:
				// 5/7/10 for the time trigger, 5/6/8 for the combo trigger and 3/4/6 for the
				// perfect trigger. In a 62 s song, BA3 marks every note due in the next 6.2 s.
				case 'B' :
					switch (skillCode[1])
					{
						case 'A' :
							duration = 20.0f;
					        skillTotalTime = stageData.musicMPB * stageData.musicTotalBeat + stageData.musicStartDelay;
					        skillIntervalTime = skillTotalTime / 100 * duration;
					        if (AS.time > rhythmSkillStartTime && !hitType)
					        {
					        	switch (skillCode[2])
								{
									case '1' :
									if (UnityEngine.Random.Range(0, 100) < 20) 
									{
										skillSetSpecialNote(skillTotalTime / 100 * 5);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '2' :
									if (UnityEngine.Random.Range(0, 100) < 30) 
									{
										skillSetSpecialNote(skillTotalTime / 100 * 7);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '3' :
									if (UnityEngine.Random.Range(0, 100) < 40) 
									{
										skillSetSpecialNote(skillTotalTime / 100 * 10);
										StartCoroutine (skillAction (skillCode));
									}
										break;
								}
					        	rhythmSkillStartTime = AS.time + skillIntervalTime;
					        }
							break;
							
						case 'B' : // 20 combo
							
							if (rhythmCombo != 0 && rhythmCombo % 20 == 0 && hitType)
					        {
								skillTotalTime = stageData.musicMPB * stageData.musicTotalBeat + stageData.musicStartDelay;
					        	skillIntervalTime = skillTotalTime / 100f;
					        	
								switch (skillCode[2])
								{
									case '1' :
										if (UnityEngine.Random.Range(0, 100) < 15) 
										{
											skillSetSpecialNote(skillIntervalTime * 5f);
											StartCoroutine (skillAction (skillCode));
										}
										break;
									case '2' :
										if (UnityEngine.Random.Range(0, 100) < 20) 
										{
											skillSetSpecialNote(skillIntervalTime * 6f);
											StartCoroutine (skillAction (skillCode));
										}
										break;
									case '3' :
										if (UnityEngine.Random.Range(0, 100) < 30) 
										{
											skillSetSpecialNote(skillIntervalTime * 8f);
											StartCoroutine (skillAction (skillCode));
										}
										break;
								}
					        }
							break;
							
						case 'C' : // 15 perfect
							if (rhythmPerfectCounter != 0 && rhythmPerfectCounter % 15 == 0 && hitType)
					        {
						        skillTotalTime = stageData.musicMPB * stageData.musicTotalBeat + stageData.musicStartDelay;
					        	skillIntervalTime = skillTotalTime / 100f;
					        	
						        switch (skillCode[2])
								{
									case '1' :
									if (UnityEngine.Random.Range(0, 100) < 15) 
									{
										skillSetSpecialNote(skillIntervalTime * 3f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '2' :
									if (UnityEngine.Random.Range(0, 100) < 20) 
									{
										skillSetSpecialNote(skillIntervalTime * 4f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '3' :
									if (UnityEngine.Random.Range(0, 100) < 25) 
									{
										skillSetSpecialNote(skillIntervalTime * 6f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
					        	}
					        }
							break;
						
						default :
							break;
					}
					break;
				// Family C heals through addUserHP, capped at 10 HP. The time trigger gives +3,
				// every 30 combo gives +2 and every 20 perfects in a row give +1. The chances by
				// level are 21/26/31%, 21/16/11% and 21/16/11%, since these tests use "<=" on 0 to
				// 99.
				case 'C' :
					switch (skillCode[1])
					{
						case 'A' :
							duration = 20.0f;
					        skillTotalTime = stageData.musicMPB * stageData.musicTotalBeat + stageData.musicStartDelay;
					        skillIntervalTime = skillTotalTime / 100f * duration;
					        if (AS.time > rhythmSkillStartTime && !hitType)
					        {
					        	switch (skillCode[2])
								{
									case '1' :
									if (UnityEngine.Random.Range(0, 100) <= 20) 
									{
										addUserHP(3.0f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '2' :
									if (UnityEngine.Random.Range(0, 100) <= 25) 
									{
										addUserHP(3.0f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '3' :
									if (UnityEngine.Random.Range(0, 100) <= 30) 
									{
										addUserHP(3.0f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
								}
					        	rhythmSkillStartTime = AS.time + skillIntervalTime;
					        }
							break;
						
						// 30 combo
						case 'B' :
							if (rhythmCombo != 0 && rhythmCombo % 30 == 0 && hitType)
					        {
								switch (skillCode[2])
								{
									case '1' :
									if (UnityEngine.Random.Range(0, 100) <= 20) 
									{
										addUserHP(2.0f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '2' :
									if (UnityEngine.Random.Range(0, 100) <= 15) 
									{
										addUserHP(2.0f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '3' :
									if (UnityEngine.Random.Range(0, 100) <= 10) 
									{
										addUserHP(2.0f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
								}

					        }
							break;
							
						case 'C' :
							if (rhythmPerfectCounter != 0 && rhythmPerfectCounter % 20 == 0 && hitType)
					        {
								switch (skillCode[2])
								{
									case '1' :
									if (UnityEngine.Random.Range(0, 100) <= 20) 
									{
										addUserHP(1.0f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '2' :
									if (UnityEngine.Random.Range(0, 100) <= 15) 
									{
										addUserHP(1.0f);
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '3' :
									if (UnityEngine.Random.Range(0, 100) <= 10) 
									{									
										//gauge increase
										addUserHP(1.0f);
										StartCoroutine (skillAction (skillCode));
									}
											
										break;
								}

					        }
							break;
						
						default :
							break;
					}
					break;
				// Family D opens a window in which scoreCalculate promotes greats to perfects and
				// goods to greats. It lasts 5, 4 or 3 percent of the song for the time, combo
				// (every 30) and perfect-streak (every 20) triggers. Unlike the other time
				// triggers, DA always waits a fixed 20 s before its next check.
				case 'D' :
					switch (skillCode[1])
					{
						case 'A' :
							duration = 5.0f;
					        skillTotalTime = stageData.musicMPB * stageData.musicTotalBeat + stageData.musicStartDelay;
					        skillIntervalTime = skillTotalTime / 100f * duration;
					        if (AS.time > rhythmSkillStartTime && !hitType)
					        {
					        	switch (skillCode[2])
								{
									case '1' :
									if (UnityEngine.Random.Range(0, 100) < 30) 
									{
										rhythmSkillDurationTime = AS.time + skillIntervalTime;
										rhythmSkillHitUpgrade = true;
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '2' :
									if (UnityEngine.Random.Range(0, 100) < 25) 
									{
										rhythmSkillDurationTime = AS.time + skillIntervalTime;
										rhythmSkillHitUpgrade = true;
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '3' :
									if (UnityEngine.Random.Range(0, 100) < 20) 
									{
										rhythmSkillDurationTime = AS.time + skillIntervalTime;
										rhythmSkillHitUpgrade = true;
										StartCoroutine (skillAction (skillCode));
									}
										break;
								}
					        	rhythmSkillStartTime = AS.time + 20.0f;
					        }
							break;
						
						case 'B' :
							duration = 4.0f;
					        skillTotalTime = stageData.musicMPB * stageData.musicTotalBeat + stageData.musicStartDelay;
					        skillIntervalTime = skillTotalTime / 100f * duration;
					        if (rhythmCombo != 0 && rhythmCombo % 30 == 0 && hitType)
					        {
								switch (skillCode[2])
								{
									case '1' :
									if (UnityEngine.Random.Range(0, 100) < 30) 
									{
										rhythmSkillDurationTime = AS.time + skillIntervalTime;
										rhythmSkillHitUpgrade = true;
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '2' :
									if (UnityEngine.Random.Range(0, 100) < 25) 
									{
										rhythmSkillDurationTime = AS.time + skillIntervalTime;
										rhythmSkillHitUpgrade = true;
										StartCoroutine (skillAction (skillCode));
									}
										break;
									case '3' :
									if (UnityEngine.Random.Range(0, 100) < 20) 
									{
										rhythmSkillDurationTime = AS.time + skillIntervalTime;
										rhythmSkillHitUpgrade = true;
										StartCoroutine (skillAction (skillCode));
									}
											
										break;
								}

					        }
							break;
							
						case 'C' :
							duration = 3.0f;
					        skillTotalTime = stageData.musicMPB * stageData.musicTotalBeat + stageData.musicStartDelay;
					        skillIntervalTime = skillTotalTime / 100f * duration;
					        if (rhythmPerfectCounter != 0 && rhythmPerfectCounter % 20 == 0 && hitType)
					        {
                                switch (skillCode[2])
                                {
                                    case '1':
                                        if (UnityEngine.Random.Range(0, 100) < 20)
                                        {
                                            rhythmSkillDurationTime = AS.time + skillIntervalTime;
                                            rhythmSkillHitUpgrade = true;
                                            StartCoroutine(skillAction(skillCode));
                                        }
                                        break;
                                    case '2':
                                        if (UnityEngine.Random.Range(0, 100) < 15)
                                        {
                                            rhythmSkillDurationTime = AS.time + skillIntervalTime;
                                            rhythmSkillHitUpgrade = true;
                                            StartCoroutine(skillAction(skillCode));
                                        }
                                        break;
                                    case '3':
                                        if (UnityEngine.Random.Range(0, 100) < 10)
                                        {
                                            rhythmSkillDurationTime = AS.time + skillIntervalTime;
                                            rhythmSkillHitUpgrade = true;
                                            StartCoroutine(skillAction(skillCode));
                                        }
                                        break;
                                }


					        }
							break;
						
						default :
							break;
					}
					break;
				default :
					break;
			}
        }
    }

	/// <summary>
	/// Extra score for family-A skills. The bonus percent is rate × activations, capped by the
	/// level's limit (2 up to 10, 3 up to 15, 5 up to 25), and is applied to the score in whole
	/// hundreds. Score 12345, level 2, 4 activations: 12345 / 100 = 123, min(12, 15) = 12, 123 × 12
	/// = 1476. Only family A increments rhythmSkill, so other codes pass a count of 0 and get 0.
	/// </summary>
	protected virtual int skillEndgame(string skillCode, int inputScore, int skillCount)
	{
		int bonusRate = 1;
		int bonusLimit = 1;
		
		if (skillCode != null && skillCode[0] == 'A')
		{
			switch (skillCode[1])
			{
				case 'A' :
				case 'B' :
				case 'C' :
					switch (skillCode[2])
					{
						case '1' :
							bonusRate = 2;
							bonusLimit = 10;
							break;
						case '2' :
							bonusRate = 3;
							bonusLimit = 15;
							break;
						case '3' :
							bonusRate = 5;
							bonusLimit = 25;
							break;
					}
					break;
			}
		}
		
		return Mathf.FloorToInt(inputScore / 100 * Mathf.Clamp(bonusRate * skillCount, 0, bonusLimit));
	}
	
	/// <summary>
	/// Marks every note from the head up to the last one before now + duration as special.
	/// startTime is converted to clip seconds with loadTimeConverter. Notes are structs, so
	/// each is copied, changed and written back.
	/// </summary>
	protected void skillSetSpecialNote(float skilldurationTime)
	{
		CommonFunc.DebugLOG<String>("Skill Start!!");
		float nowTime = AS.time;
		float skillEndTime = nowTime + skilldurationTime;
			
		// Returns -1 when no note in this lane is due before the window end, and the lane is then
		// skipped. Long pieces carry their LongStart's time, so they are marked along with it.
		int tmpLeftCount = noteListL.FindLastIndex(x => loadTimeConverter(x.startTime) < skillEndTime);
			
		if (tmpLeftCount >= 0)
		{
			for (int i=0; i<tmpLeftCount + 1; i++)
			{
				Constains.stage_note tmpNote = noteListL[i];
                tmpNote.special = true;
				tmpNote.noteObject.GetComponent<Quest_Game_Note>().noteImage[0].sprite = noteListL[i].noteObject.GetComponent<Quest_Game_Note>().specialSprite;
				noteListL[i] = tmpNote;
			}
		}
		
		int tmpRightCount = noteListR.FindLastIndex(x => loadTimeConverter(x.startTime) < skillEndTime);
	
		if (tmpRightCount >= 0)
		{
			for (int i=0; i<tmpRightCount + 1; i++)
			{
				Constains.stage_note tmpNote = noteListR[i];
                tmpNote.special = true;
				tmpNote.noteObject.GetComponent<Quest_Game_Note>().noteImage[0].sprite = noteListR[i].noteObject.GetComponent<Quest_Game_Note>().specialSprite;
				noteListR[i] = tmpNote;
			}
		}
	}
	
	/// <summary>
	/// Plays the skill cut-in one at a time: a call made while one is running returns at once, so
	/// overlapping activations show a single cut-in, though each has already applied its effect.
	/// The character starts 1000 units left of its parent. After 0.1 s and the voice request it
	/// slides in over 1 s and stays until 1.5 s later, then starts sliding out. The panel hides 0.5
	/// s into that slide, about 2.1 s after the start.
	/// </summary>
	IEnumerator skillAction(string skillCode)
	{
		if (!skillActionRunning)
		{
			skillActionRunning = true;
			skillCutinObject.SetActive(true);
			
			//Move to Start
			iTween.Stop(skillCutinCharacter.gameObject);
			skillCutinCharacter.transform.position = skillCutinCharacter.transform.parent.position + new Vector3(-1000, 0, -50);
			yield return new WaitForSeconds(0.1f);
			GM.VM.playVoiceRhythmgame("V_Skill_" + stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1])
				.character_id.ToString() + "_01", null, "v_" + stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1])
				.character_id.ToString() + ".xml", true);
			iTween.MoveTo(skillCutinCharacter.gameObject,
				iTween.Hash("x", skillCutinCharacter.transform.parent.position.x,
				"time", 1.0f));
			
			yield return new WaitForSeconds(1.5f);
			//Move to end

			iTween.MoveTo(skillCutinCharacter.gameObject,
				iTween.Hash("x", skillCutinCharacter.transform.parent.position.x + 1000,
				"time", 1.0f));
			yield return new WaitForSeconds(0.5f);
	
			//Deactivate Cutin
			skillCutinObject.SetActive(false);
			skillActionRunning = false;
		}
	}
	#endregion

	#region endGame
    /// <summary>
    /// Records the outro phase, which stops gameUpdate, and waits one frame before Start calls
    /// endGame.
    /// </summary>
    protected IEnumerator stageOutro()
    {
        nowPhase = phaseType.stageOutro;
        yield return null;
	}
	
	#endregion
}
