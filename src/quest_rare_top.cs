/*
 * Fills the rare-quest header from nowRareQuest: title, participant counts, points, the progress
 * ratio and gauge, three ratio numbers, difficulty stars, rank icon and music icon. It then starts
 * a countdown. When a countdown under a day reaches zero, the countdown sets the core's isEnd and
 * calls checkStartable(false).
 */
using UnityEngine;
using System;
using System.Collections;

public class quest_rare_top : MonoBehaviour {

	private GameManager GM;
	private quest_rare_core quest;
	public Transform diffcultyStarSpot;
	public GameObject diffcultyStarPrefab;
	public Transform successRatioGuage;

	public TextMesh titleText;
	public TextMesh questTitleText;
	public TextMesh musicText;
	public TextMesh musicNameText;
	public SpriteRenderer musicIcon;
	public SpriteRenderer rankIcon;
	public Sprite[] rankSprites;

	public quest_number partyCurrentNumber;
	public quest_number partyTotalNumber;
	public quest_number successRatioNumber;
	public quest_number timeDayNumber;
	public quest_number timeHourNumber;
	public quest_number timeMinuteNumber;
	public quest_number timeSecondNumber;
	public quest_number totalPointNumber;
	public quest_number earnedPointNumber;
	public quest_number ratioTalentNumber;
	public quest_number ratioPassionNumber;
	public quest_number ratioVisualNumber;

	public SpriteRenderer dayDesc;
	public SpriteRenderer[] colons;

	void Awake(){

		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		quest = GameObject.Find("Quest").GetComponent<quest_rare_core>();
	}

	public IEnumerator initRareTop(){

		yield return null;

		questTitleText.text = GM.GM.Gamedata.nowRareQuest.quest_name;
		partyCurrentNumber.setNumberSprite(GM.GM.Gamedata.nowRareQuest.partic_number);
		partyTotalNumber.setNumberSprite(GM.GM.Gamedata.nowRareQuest.total_number);
		// Single-digit counts are moved 5 units left.
		if(GM.GM.Gamedata.nowRareQuest.partic_number.ToString().Length == 1)
			partyCurrentNumber.transform.localPosition += new Vector3(-5, 0);
		if(GM.GM.Gamedata.nowRareQuest.total_number.ToString().Length == 1)
			partyTotalNumber.transform.localPosition += new Vector3(-5, 0);
		totalPointNumber.setNumberSprite(GM.GM.Gamedata.nowRareQuest.clear_score);
		earnedPointNumber.setNumberSprite(GM.GM.Gamedata.nowRareQuest.score);
		// Floors the score as a percent of clear_score, so 450 of 1200 gives 37. This number is
		// not clamped, but the gauge below is clamped to 0..1. 2400 of 1200 shows 200 with a full
		// gauge.
		int successRatio = Mathf.FloorToInt((float)GM.GM.Gamedata.nowRareQuest.score / (float)GM.GM.Gamedata.nowRareQuest.clear_score * 100);
		successRatioNumber.setNumberSprite(successRatio);

		successRatioGuage.localScale = new Vector3(Mathf.Clamp((float)GM.GM.Gamedata.nowRareQuest.score / (float)GM.GM.Gamedata.nowRareQuest.clear_score, 0, 1), 1, 1);

		ratioTalentNumber.setRatioNumberSprite(string.Format("{0:f1}", GM.GM.Gamedata.nowRareQuest.t));
		ratioPassionNumber.setRatioNumberSprite(string.Format("{0:f1}", GM.GM.Gamedata.nowRareQuest.p));
		ratioVisualNumber.setRatioNumberSprite(string.Format("{0:f1}", GM.GM.Gamedata.nowRareQuest.v));

		GameObject starObj = null;
		for(int i = 0; i < GM.GM.Gamedata.nowRareQuest.difficulty; i++){
			starObj = Instantiate(diffcultyStarPrefab) as GameObject;
			starObj.transform.parent = diffcultyStarSpot;
			// Stars go leftwards in steps of 28, one for each difficulty point.
			starObj.transform.localPosition = new Vector3(-28 * i, 0);
		}

		setRankSprite();
		Constains.questMusicStruct music = GM.GM.questMusicList.Find(x => x.music_id == GM.GM.Gamedata.nowRareQuest.music_id);
		AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("musicalbum.unity3d", 1);
		musicIcon.sprite = GM.getAssetBundleSprite(ImageAsset, "music_itemicon_" + music.music_id.ToString());
		musicIcon.enabled = true;

		StartCoroutine(CalculateTime());
	}

	/// <summary>
	/// Upper and lower case map to the same icon, from index 5 for S down to 0 for F or any unknown
	/// rank, so rankSprites needs six entries.
	/// </summary>
	private void setRankSprite(){

		switch(GM.GM.Gamedata.nowRareQuest.rank){
		case "S":
		case "s":
			rankIcon.sprite = rankSprites[5];
			break;
		case "A":
		case "a":
			rankIcon.sprite = rankSprites[4];
			break;
		case "B":
		case "b":
			rankIcon.sprite = rankSprites[3];
			break;
		case "C":
		case "c":
			rankIcon.sprite = rankSprites[2];
			break;
		case "D":
		case "d":
			rankIcon.sprite = rankSprites[1];
			break;
		case "F":
		case "f":
		default:
			rankIcon.sprite = rankSprites[0];
			break;
		}
	}

	private IEnumerator CalculateTime(){

		long millisecond = GM.GM.Gamedata.nowRareQuest.end_time - CommonFunc.GetCurrentUnixTimestampMillis();
		if(millisecond < 0)
			millisecond = 0;
		TimeSpan time = TimeSpan.FromMilliseconds(millisecond);
		float hour = (float)time.TotalHours;
		// Beyond 24 hours only days show, and hour / 24 is passed as a fraction: 60 hours gives
		// 2.5. This branch does not loop, so it never sets isEnd.
		if(hour > 24){
			float day = hour / 24;
			timeDayNumber.setNumberSprite(day);
			timeHourNumber.setVisible(false);
			timeMinuteNumber.setVisible(false);
			timeSecondNumber.setVisible(false);
			for(int i = 0; i < colons.Length; i++){
				colons[i].enabled = false;
			}
		}
		else{
			dayDesc.enabled = false;
			timeDayNumber.setVisible(false);
			while(millisecond >= 0){
				// Each tick re-reads the clock and takes off one second before display. 90,500 ms
				// left becomes 89,500, shown as 0 h 1 m 29 s.
				millisecond = GM.GM.Gamedata.nowRareQuest.end_time - CommonFunc.GetCurrentUnixTimestampMillis();
				millisecond -= 1000;
				if(millisecond < 0)
					millisecond = 0;
				time = TimeSpan.FromMilliseconds(millisecond);
				hour = time.Hours;
				float minute = time.Minutes;
				float seconds = time.Seconds;
				timeHourNumber.setNumberSprite(hour);
				timeMinuteNumber.setNumberSprite(minute);
				timeSecondNumber.setNumberSprite(seconds);
				if(millisecond == 0)
					break;

				yield return new WaitForSeconds(1f);
			}
			// Reached once the remaining time clamps to 0.
			quest.isEnd = true;
			quest.checkStartable(false);
		}
	}
}
