/*
 * Holds the note-building, input-judging and scoring half of the stage class. initRhythmGame
 * parses the chart strings into stage_note structs and creates their objects on the two lane
 * transforms. makeLongNote expands each LongStart into a chain of LongIng pieces, and together
 * they fill the lane lists that the game loop consumes from the front. buttonDownInput and
 * buttonUpFuncWork measure the gap between a note's converted time and the audio clock and pass it
 * to scoreCalculate. scoreCalculate grades the gap against the windows set by setInterval and
 * updates score, combo and HP; pressButtonL and pressButtonR record whether a lane is held for
 * noteDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;


public partial class Quest_Game_core : MonoBehaviour {
    #region Public/Protected Variables
    /// <summary>
    /// Judgement windows in seconds on either side of a note's time, set by setInterval from
    /// musicMPB. Gaps from the good window up to one beat count as bad, and gaps of a beat or more
    /// aren't judged by a press at all.
    /// </summary>
    protected float rhythmIntervalPerfect;
    protected float rhythmIntervalGreat;
    protected float rhythmIntervalGood;
	/// <summary>
	/// Lane hold state: press after a successful hit, up only while a release is being handled,
	/// idle otherwise. noteDestroy consumes long pieces only while the lane is in press.
	/// </summary>
	private buttonStatus pressButtonL = buttonStatus.idle;
	private buttonStatus pressButtonR = buttonStatus.idle;
	
	
	/// <summary>
	/// Auto play, copied from the game data in initRhythmGame. It keeps the buttons disabled, lets
	/// gameUpdate make the presses and scales every score by 0.7.
	/// </summary>
	public bool isAuto;
    
	/// <summary>
	/// Base points for perfect, great, good and bad, built in initRhythmGame from the unit's stats.
	/// </summary>
	protected int[] addScoreValue;

	public AudioSource asBGM;
	
	/// <summary>
	/// Audio time of the last pause, 0 until the first one; addUserHP blocks HP loss for 2 s after
	/// it.
	/// </summary>
	protected float retryASTime = 0;

    #endregion

    #region Rhythm Object Build
    /// <summary>
    /// Builds the body of a long note as a chain of LongIng pieces added to the lane list right
    /// after the LongStart. The end is the earliest LongEnd in the same lane that is later than the
    /// start. Each piece is a copy of the start struct with its own object, so it shares the
    /// start's time and special flag.
    /// </summary>
    protected void makeLongNote(Constains.stage_note longStart, Constains.stage_note longEnd, Constains.stage_noteLR direction)
    {
        float endTime = 0;
        int startNoteIndex = stageData.noteList.FindIndex(x => x.Equals(longStart));

		List<Constains.stage_note> longEndlist = stageData.noteList.FindAll(x => x.LR == longStart.LR && x.type == Constains.stage_noteType.LongEnd);
		longEndlist.Sort((x, y) => x.startTime.CompareTo(y.startTime));
		
		foreach (Constains.stage_note note in longEndlist)
        {
			if (note.startTime > longStart.startTime)
			{
				endTime = note.startTime;
				break;
			}
		}
	
		
        // Hold length in chart units. With no later LongEnd, endTime stays 0, the length is not
        // positive and no pieces are made.
        float longIntervalTime = endTime - longStart.startTime;
        float longIntervalCount = 0;
		
		float nowTime = (stageData.musicStartDelay + stageData.musicStartDeviceDelay) / stageData.musicMPB;
		
        // Pieces per beat are 7.5 × 1.1, times rhythmSpeed; time charts first divide seconds by
        // musicMPB. A 2-beat hold: 2 × 8.25 = 16.5, × 3 = 49.5, rounded up to 50 pieces.
        switch (stageData.noteType)
        {
            case Constains.stageData.eNoteType.beat:
                longIntervalCount = longIntervalTime * (30.0f / 4.0f) * 1.1f;
                break;
            case Constains.stageData.eNoteType.time:    // time base
                longIntervalCount = longIntervalTime / (stageData.musicMPB) * (30.0f / 4.0f) * 1.1f;
                break;
        }

        for (int i = 0; i < Mathf.CeilToInt(longIntervalCount * rhythmSpeed); i++)
        {
			Constains.stage_note newnote = longStart;
			
            //makeLongNote
            GameObject tempCross = Instantiate(rhythmNotePrefabSet[1]) as GameObject;
            if (longStart.special)
            {
                tempCross.GetComponent<Quest_Game_Note>().noteImage[0].sprite = tempCross.GetComponent<Quest_Game_Note>().specialSprite;
            }
			
			tempCross.gameObject.name = "long";
			newnote.noteObject = tempCross;
			newnote.type = Constains.stage_noteType.LongIng;
			
            switch (direction)
            {
                case Constains.stage_noteLR.L:
                    tempCross.transform.parent = noteL;
                    // Pieces sit 1 unit forward in z from the lane; head notes sit 2.
                    tempCross.transform.position = tempCross.transform.parent.position - new Vector3(0, 0, 1);
                    break;
                case Constains.stage_noteLR.R:
                    tempCross.transform.parent = noteR;
                    tempCross.transform.position = tempCross.transform.parent.position - new Vector3(0, 0, 1);
                    break;
            }
	
			// Each piece is placed 1/1.1 degree further back than the one before, starting at the
			// head's angle. The lanes turn 90/12 × 3 = 22.5° per beat, so a 2-beat hold spans 45°,
			// and 50 pieces cover 50/1.1 ≈ 45.5°.
			tempCross.transform.eulerAngles =
                new Vector3(0.0f, 0.0f, -((loadTimeConverter(longStart.startTime) / stageData.musicMPB) * 90) / 12.0f * rhythmSpeed + 90 - i / 1.1f + 35.5f);
            
            switch (direction)
            {
                case Constains.stage_noteLR.L:
                    noteListL.Add(newnote);
                    break;
                case Constains.stage_noteLR.R:
                    noteListR.Add(newnote);
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the stage from stageData: music, judgement windows, note scores, the unit's SD
    /// characters and the notes. noteArray holds "L4,R5,..." (lane, then the start in beats or
    /// seconds by noteType), noteTypeArray one stage_noteType name per note, both in time order.
    /// </summary>
    protected virtual IEnumerator initRhythmGame()
    {
        yield return StartCoroutine(GM.loadAssetBundle(stageData.musicFile + ".unity3d"));
        AM.setAudioAsset(GM.getAssetBundle(stageData.musicFile + ".unity3d"));
        AS = AM.getAudioSource();
        musicNameObject.text = stageData.musicName;
        isAuto = GM.GM.Gamedata.isAuto;
        setInterval(stageData);
        // The lanes turn 90/12 degrees per beat (times rhythmSpeed), so a note placed by its time
        // reaches the hit point at that time.
        rhythmSpinSpeed = 90.0f / 12.0f * rhythmSpeed / stageData.musicMPB;

        // Note score (perfect, great, good, bad) is the unit's stats weighted by the stage bonus.
        int power = 0;
        foreach (Constains.cardStruct card in stageData.cardData)
            power += (int)(card.talent * stageData.bonusT + card.passion * stageData.bonusP + card.visual * stageData.bonusV);
        // Integer arithmetic: power 1000 gives 1000, 750, 500 and 0, so a bad adds nothing.
        addScoreValue = new int[] { power, power * 3 / 4, power / 2, 0 };

        // Members 1..3 stand at basicCharPos 0..2; member 1 is the centre.
        List<Quest_Game_SDChar> sdCharList = new List<Quest_Game_SDChar>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject sdObj = Instantiate(SDcharacterPrefab) as GameObject;
            sdObj.transform.parent = charObject.transform;
            sdObj.transform.localPosition = basicCharPos[i - 1];
            sdObj.transform.localScale = basicCharScale[i - 1];
            // Each SD character is initialised with its member's card and waited for before the
            // next one is made.
            yield return StartCoroutine(sdObj.GetComponent<Quest_Game_SDChar>().initSDChar(stageData.cardData.Find(x => x.id == stageData.unitData.memberList[i]).card_id));
            sdCharList.Add(sdObj.GetComponent<Quest_Game_SDChar>());
        }
        charAnimManager.initCharAnim(sdCharList, stageData.musicMPB);

        // Empty entries are dropped, and notes and types are paired by index, so both strings need
        // the same count and order. "R12.5" gives lane R, start 12.5.
        string[] notes = stageData.noteArray.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        string[] types = stageData.noteTypeArray.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        stageData.noteList = new List<Constains.stage_note>();
        for (int i = 0; i < notes.Length; i++)
        {
            Constains.stage_note note = new Constains.stage_note();
            note.LR = (Constains.stage_noteLR)Enum.Parse(typeof(Constains.stage_noteLR), notes[i].Trim().Substring(0, 1));
            note.startTime = float.Parse(notes[i].Trim().Substring(1));
            note.type = (Constains.stage_noteType)Enum.Parse(typeof(Constains.stage_noteType), types[i].Trim());
            // Special notes score double in scoreCalculate; family-B skills can also set this flag
            // later.
            note.special = (note.type == Constains.stage_noteType.Special);
            stageData.noteList.Add(note);
        }

        // makeLongNote finds the LongEnd in the whole noteList, so all notes are parsed first.
        for (int i = 0; i < stageData.noteList.Count; i++)
        {
            Constains.stage_note note = stageData.noteList[i];
            note.noteObject = Instantiate(rhythmNotePrefabSet[0]) as GameObject;
            Quest_Game_Note noteCore = note.noteObject.GetComponent<Quest_Game_Note>();
            if (note.special)
                noteCore.noteImage[0].sprite = noteCore.specialSprite;
            // Double notes get a connecting line object, whose images gameUpdate reveals together
            // with the note.
            if (note.type == Constains.stage_noteType.Double)
            {
                GameObject doubleLine = Instantiate(rhythmNoteDoubleLinePrefab) as GameObject;
                noteCore.doubleLineTransform = doubleLine.transform;
                noteCore.doubleLineImage = doubleLine.GetComponent<Quest_Game_DoubleLine>().getDoubleLineImage();
            }

            note.noteObject.transform.parent = (note.LR == Constains.stage_noteLR.L) ? noteL : noteR;
            note.noteObject.transform.position = note.noteObject.transform.parent.position - new Vector3(0, 0, 2);
            // The angle of makeLongNote's first piece, which follows this note.
            note.noteObject.transform.eulerAngles =
                new Vector3(0.0f, 0.0f, -((loadTimeConverter(note.startTime) / stageData.musicMPB) * 90) / 12.0f * rhythmSpeed + 90 + 35.5f);
            // stage_note is a struct, so the new object reference has to be written back into
            // noteList as well as added to the lane list.
            stageData.noteList[i] = note;

            if (note.LR == Constains.stage_noteLR.L)
                noteListL.Add(note);
            else
                noteListR.Add(note);
            // The LongStart is added before its pieces, so each lane list reads start, pieces and
            // then, later, the LongEnd.
            if (note.type == Constains.stage_noteType.LongStart)
                makeLongNote(note, default(Constains.stage_note), note.LR);
        }

        initRhythmComplete = true;
    }

    /// <summary>
    /// Windows shrink with tempo: musicMPB 0.6 gives perfect 0.15 s, great 0.2 s and good 0.3 s.
    /// </summary>
    void setInterval(Constains.stageData sdt)
    {
        rhythmIntervalPerfect = sdt.musicMPB / 4;
        rhythmIntervalGreat = sdt.musicMPB / 3;
        rhythmIntervalGood = sdt.musicMPB / 2;
    }

    #endregion

    #region Button Down
    /// <summary>
    /// Judges a press against the lane's head note; auto play calls it too. The gap is note time
    /// minus audio time, positive when early. Presses more than a beat away, and presses while the
    /// head is a long piece, do nothing. On a hit the note is scored (double if special) and
    /// removed, and the click sound plays. The hold sound starts if a long body follows, and the
    /// lane is marked held.
    /// </summary>
    public virtual void buttonDownInput(Constains.stage_noteLR bt)
    {
        float interval = 0.0f;
        switch (bt)
        {
            case Constains.stage_noteLR.L :
				if (noteListL.Count > 0)
                {
	                interval = loadTimeConverter(noteListL[0].startTime) - AS.time;

	                if (Mathf.Abs(interval) < stageData.musicMPB)
	                {
	                    if (noteListL[0].type != Constains.stage_noteType.LongIng) {
	                        
                            if (noteListL[0].special) {
                                scoreCalculate(interval, true);
                            } else {
                                scoreCalculate(interval);
                            }
	                        hitEffect(interval, bt);
	
	                        noteListL[0].noteObject.GetComponent<Quest_Game_Note>().noteDestroy();
	                        noteListL.RemoveAt(0);
	                        buttonL.buttonClickSound.Play();
	                        if (noteListL.Count > 0)
	                        {
	                            if (noteListL[0].type == Constains.stage_noteType.LongIng)
	                                buttonL.buttonLongSound.Play();
	                        }
						
							pressButtonL = buttonStatus.press;
	                    }
	                }
				}
				break;
				
            case Constains.stage_noteLR.R :
				if (noteListR.Count > 0)
                {
	                interval = loadTimeConverter(noteListR[0].startTime) - AS.time;

	                if (Mathf.Abs(interval) < stageData.musicMPB)
	                {
	                    if (noteListR[0].type != Constains.stage_noteType.LongIng)
	                    {
                            if (noteListR[0].special)
	                        {
	                            scoreCalculate(interval, true);
	                        }
	                        else{
	                            scoreCalculate(interval);
	                            
	                        }
	                        hitEffect(interval, bt);
	
	                        noteListR[0].noteObject.GetComponent<Quest_Game_Note>().noteDestroy();
	                        noteListR.RemoveAt(0);
	                        buttonR.buttonClickSound.Play();
	                        if (noteListR.Count > 0)
	                        {
	                            if (noteListR[0].type == Constains.stage_noteType.LongIng)
	                                buttonR.buttonLongSound.Play();
	                        }
						
							pressButtonR = buttonStatus.press;
	                    }
	                }
				}
				break;
        }
    }

    /// <summary>
    /// Perfect lights both flashes, great the main flash, and good the main flash at half strength;
    /// larger gaps leave both as they were.
    /// </summary>
    protected void hitEffect(float interval, Constains.stage_noteLR pos)
    {
        Quest_Game_Button hitButton;
        switch (pos)
        {
            case Constains.stage_noteLR.L :
                hitButton = buttonL;
                break;
            case Constains.stage_noteLR.R :
                hitButton = buttonR;
                break;
            default :
                hitButton = buttonL;
                break;
        }

        if (Mathf.Abs(interval) < rhythmIntervalPerfect)
        {
            hitButton.hitEffectAlpha = 1.0f;
            hitButton.hitStarEffectAlpha = 1.0f;
        }
        else if (Mathf.Abs(interval) < rhythmIntervalGreat)
        {
            hitButton.hitEffectAlpha = 1.0f;
        }
        else if (Mathf.Abs(interval) < rhythmIntervalGood)
        {
            hitButton.hitEffectAlpha = 0.5f;
        }
    }
    #endregion
    #region Button Up
    /// <summary>
    /// Release: the lane is marked up while the release is judged, then the hold sound stops and
    /// the lane returns to idle, so noteDestroy stops consuming long pieces.
    /// </summary>
    public void buttonUpFunc(Constains.stage_noteLR bt)
    {
        switch (bt)
        {
			case Constains.stage_noteLR.L : 
				pressButtonL = buttonStatus.up;
                buttonUpFuncWork(noteListL, bt);
			    buttonL.buttonLongSound.Stop();
				pressButtonL = buttonStatus.idle;
			    break;
			
            case Constains.stage_noteLR.R :
				pressButtonR = buttonStatus.up;
				buttonUpFuncWork(noteListR, bt);
                buttonR.buttonLongSound.Stop();
				pressButtonR = buttonStatus.idle;
				break;
        }
    }

	
    /// <summary>
    /// Release is judged against the first LongEnd in the lane, only while a long note is held (its
    /// body or end heads the lane). If none exists, Find returns a default struct; the catch and
    /// the 100 keep the release unjudged.
    /// </summary>
    protected void buttonUpFuncWork(List<Constains.stage_note> inputList, Constains.stage_noteLR bt)
    {
        float interval = 0.0f;
		
		if (inputList.Count > 0)
        {
			try
			{
	            interval = loadTimeConverter(inputList.Find(x => x.type == Constains.stage_noteType.LongEnd).startTime) - AS.time;
			}
			catch
			{
			   interval = 100;
			}
            // Judged only within a beat of that LongEnd. An early release leaves the chain in
            // place, and noteDestroy counts it as missed once its head is a beat late.
            if (Mathf.Abs(interval) < stageData.musicMPB
                && (inputList[0].type == Constains.stage_noteType.LongIng || inputList[0].type == Constains.stage_noteType.LongEnd))
            {
				scoreCalculate(interval);
				hitEffect(interval, bt);
				// With a piece at the head, every piece before the LongEnd is destroyed and
				// removed, and the LongEnd itself is removed just below.
				if (inputList[0].type == Constains.stage_noteType.LongStart || inputList[0].type == Constains.stage_noteType.LongIng)
				{
					for (int i = 0; i < inputList.FindIndex(x => x.type == Constains.stage_noteType.LongEnd); i++)
					{
                        DestroyObject(inputList[i].noteObject);
					}
					
					inputList.RemoveRange(0,inputList.FindIndex(x => x.type == Constains.stage_noteType.LongEnd));
				}
                inputList[0].noteObject.GetComponent<Quest_Game_Note>().noteDestroy();
                inputList.RemoveAt(0);
	        }
        }

		switch (bt)
        {
			case Constains.stage_noteLR.L :
			    buttonL.hitLongEffect.SetActive(false);
				break;
				
            case Constains.stage_noteLR.R :
			    buttonR.hitLongEffect.SetActive(false);
				break;
        }
    }
    #endregion
    #region Score Calculate
    /// <summary>
    /// Grades a gap against the windows and updates the counters, score, label and HP. Weight is 2
    /// for special notes and is multiplied by 0.7 in auto (1.4 for both). Perfect and great raise
    /// the combo before the combo bonus is applied. Good resets it and earns base points without a
    /// bonus. Bad earns addScoreValue[3] and costs 1 HP. During a family-D window, great-range gaps
    /// score as perfect and good-range gaps as great. It ends by checking hit-triggered skills.
    /// </summary>
    virtual protected void scoreCalculate(float interval, bool goldnote = false)
    {
		if (textObject != null)
        {
			DestroyObject(textObject);
		}
		Vector3 textObjectPosition = new Vector3(0, -160.0f, -300.0f);

        float weight = 1;

        if (goldnote)
        {
            weight = 2f;
        }
        if (isAuto) {
            weight *= 0.7f;
        }

		
        if (Mathf.Abs(interval) < rhythmIntervalPerfect)
        {
            rhythmCombo++;
            if (rhythmCombo > rhythmMaxCombo)
            {
                rhythmMaxCombo = rhythmCombo;
            }
            rhythmPerfect++;
            rhythmPerfectCounter++;
            // Power 1000 at combo 59: the combo becomes 60, the bonus is 1.2, and 1200 is added
            // (2400 for a special note, 840 in auto).
            rhythmScore += (int)(weight * scoreComboCalc(addScoreValue[0]));

			textObject = Instantiate(rhythmTextPrefabSet[0]) as GameObject;
	        textObject.transform.position = textObjectPosition;
        }
        else if (Mathf.Abs(interval) < rhythmIntervalGreat)
        {
			if (rhythmSkillHitUpgrade && AS.time < rhythmSkillDurationTime)
			{
				rhythmCombo++;
            	if (rhythmCombo > rhythmMaxCombo)
            	{
                	rhythmMaxCombo = rhythmCombo;
            	}
				rhythmPerfect++;
				rhythmPerfectCounter++;
                rhythmScore += (int)(weight * scoreComboCalc(addScoreValue[0]));
	            textObject = Instantiate(rhythmTextPrefabSet[0]) as GameObject;
		        textObject.transform.position = textObjectPosition;
            }
			else
			{
	            rhythmCombo++;
	            if (rhythmCombo > rhythmMaxCombo)
	            {
	                rhythmMaxCombo = rhythmCombo;
	            }
	            rhythmGreat++;
				rhythmPerfectCounter = 0;
                rhythmScore += (int)(weight * scoreComboCalc(addScoreValue[1]));
				textObject = Instantiate(rhythmTextPrefabSet[1]) as GameObject;
		        textObject.transform.position = textObjectPosition;
			}
        }
        else if (Mathf.Abs(interval) < rhythmIntervalGood)
        {
			if (rhythmSkillHitUpgrade && AS.time < rhythmSkillDurationTime)
			{
				rhythmCombo++;
            	if (rhythmCombo > rhythmMaxCombo)
            	{
                	rhythmMaxCombo = rhythmCombo;
            	}
				rhythmGreat++;
				rhythmPerfectCounter = 0;
                rhythmScore += (int)(weight * scoreComboCalc(addScoreValue[1]));
	            textObject = Instantiate(rhythmTextPrefabSet[1]) as GameObject;
		        textObject.transform.position = textObjectPosition;
			}
			else
			{
	            rhythmGood++;
	            rhythmCombo = 0;
				rhythmPerfectCounter = 0;
                rhythmScore += (int)(weight * addScoreValue[2]);
				textObject = Instantiate(rhythmTextPrefabSet[2]) as GameObject;
		        textObject.transform.position = textObjectPosition;
			}
        }
        else
        {
            rhythmBad++;
            rhythmCombo = 0;
			rhythmPerfectCounter = 0;
            rhythmScore += (int)(weight  * addScoreValue[3]);
			textObject = Instantiate(rhythmTextPrefabSet[3]) as GameObject;
	        textObject.transform.position = textObjectPosition;

            addUserHP(-1.0f);
        }

        setScore(rhythmScore);

        setComboText(rhythmCombo);

		setTenstion(rhythmCombo);
		
		skill(stageData.cardData.Find(x => x.id == stageData.unitData.memberList[1]).skill_battle, true);
    }
    
    /// <summary>
    /// Crowd tension is twice the combo, capped at 100, which is reached at a 50 combo; it applies
    /// only in scene_Quest_Game.
    /// </summary>
    protected void setTenstion(int inputCombo)
    {
    	if (Application.loadedLevelName == "scene_Quest_Game")
    	{
    		float tenstion = Mathf.Clamp(inputCombo * 2, 0, 100);
    		mobObject.GetComponent<Quest_Game_Mob>().setTension(tenstion);
    	}
    }
    
    /// <summary>
    /// Bonus by the combo already raised for this hit: ×1.1 from 30, ×1.2 from 60 and ×1.3 from
    /// 100.
    /// </summary>
    protected float scoreComboCalc(float inputScore)
    {
        if (rhythmCombo >= 100.0f)
        {
            return inputScore * 1.3f;
        }
        else if (rhythmCombo >= 60)
        {
            return inputScore * 1.2f;
        }
        else if (rhythmCombo >= 30)
        {
            return inputScore * 1.1f;
        }
        else
        {
            return inputScore;
        }
    }
    #endregion

    #region Audio
    /// <summary>
    /// Holds the stage music AudioSource. initAC must run first: it stores the source and sets its
    /// volume from the settings, finding the GameManager by tag rather than by name as Start does.
    /// Start, stop and pause check the source for null before acting.
    /// </summary>
    public class rhythmAudioControl
    {
        private GameManager GM;
        private AudioSource ASS_ASS_IN;

        public void initAC(AudioSource ASS)
        {
            GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
            ASS_ASS_IN = ASS;
            ASS_ASS_IN.volume = GM.GM.Gamedata.bgmVol;
        }

        public AudioSource getAudioSource()
        {
            return ASS_ASS_IN;
        }

        /// <summary>
        /// Stops any playing clip, takes the bundle's main asset as the clip, turns looping off and
        /// applies the volume again. A main asset that is not an AudioClip leaves the clip null.
        /// </summary>
        public void setAudioAsset(AssetBundle inputAsset)
        {
            if (ASS_ASS_IN.isPlaying)
                ASS_ASS_IN.Stop();

            AudioClip clip = inputAsset.mainAsset as AudioClip;
            ASS_ASS_IN.clip = clip;
            ASS_ASS_IN.loop = false;
            ASS_ASS_IN.volume = GM.GM.Gamedata.bgmVol;
        }

        public void PauseAudio()
        {
            if (ASS_ASS_IN != null)
                ASS_ASS_IN.Pause();
        }

        public void StartAudio()
        {
            if (ASS_ASS_IN != null)
                ASS_ASS_IN.Play();
        }

        public void StopAudio()
        {
            if (ASS_ASS_IN != null)
                ASS_ASS_IN.Stop();
        }
    }
    #endregion

    /// <summary>
    /// Values of pressButtonL and pressButtonR.
    /// </summary>
    protected enum buttonStatus
    {
        idle,
        press,
        up
    }
}
