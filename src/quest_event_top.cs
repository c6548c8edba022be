/*
 * Fills the event screen's top panel from the current event data: texts, icon, the player's score
 * and rank, three ratios, difficulty stars and the music icon. When the event has not ended, it
 * then runs two countdowns. The countdown to the end marks the quest ended and calls
 * checkStartable, and the countdown to the next refresh asks quest_event_core to rebuild the
 * ranking. Both countdowns are started by name so that resetTime can stop them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class quest_event_top : MonoBehaviour
{
    GameManager GM;
    /// <summary>
    /// This is the event core in the same scene. It is read for isEnd and called back when a timer
    /// expires.
    /// </summary>
    quest_event_core quest;

    [SerializeField]
    public Transform diffcultyStarSpot;
    /* Prefab */
    [SerializeField]
    public GameObject diffcultyStarPrefab;

    [SerializeField]
    public TextMesh questTitleText;
    [SerializeField]
    public TextMesh questDescText;
    [SerializeField]
    public TextMesh mesaureText;

    [SerializeField]
    public SpriteRenderer musicIcon;
    [SerializeField]
    public SpriteRenderer pointIcon;

    [SerializeField]
    public quest_number timeDayNumber;
    [SerializeField]
    public quest_number timeHourNumber;
    [SerializeField]
    public quest_number timeMinuteNumber;
    [SerializeField]
    public quest_number timeSecondNumber;

    [SerializeField]
    public quest_number refreshHourNumber;
    [SerializeField]
    public quest_number refreshMinuteNumber;
    [SerializeField]
    public quest_number refreshSecondNumber;

    [SerializeField]
    public quest_number myScoreNumber;
    [SerializeField]
    public quest_number myRankNumber;

    [SerializeField]
    public quest_number ratioTalentNumber;
    [SerializeField]
    public quest_number ratioPassionNumber;
    [SerializeField]
    public quest_number ratioVisualNumber;

    [SerializeField]
    public SpriteRenderer dayDesc;
    [SerializeField]
    public SpriteRenderer[] colons;

    [SerializeField]
    public SpriteRenderer rankSprite;

    [SerializeField]
    public SpriteRenderer plusSprite;
    [SerializeField]
    public SpriteRenderer norankSprite;


    void Awake()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        this.quest = GameObject.Find("Quest").GetComponent<quest_event_core>();
    }

    public IEnumerator initEventTop()
    {
        yield return 0;

        // Both sprites are hidden here and turned back on only by setMyRankingNumber when its case
        // needs them.
        this.plusSprite.enabled = false;
        this.norankSprite.enabled = false;

        //Setting Text
        questTitleText.text = GM.GM.Gamedata.nowEventQuest.quest_name;
        questDescText.text = GM.GM.Gamedata.nowEventQuest.description;
        mesaureText.text = GM.GM.Gamedata.nowEventQuest.measure;

        //Setting Event Icon
        AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("questbanner.unity3d", 1);
        pointIcon.sprite = GM.getAssetBundleSprite(ImageAsset, GM.GM.Gamedata.nowEventQuest.icon_img);

        //Setting My Rank
        this.setMyRankingNumber(GM.GM.Gamedata.nowEventQuest.myRank);

        //Init Ratio
        this.ratioTalentNumber.setRatioNumberSprite(string.Format("{0:f1}", GM.GM.Gamedata.nowEventQuest.t));
        this.ratioPassionNumber.setRatioNumberSprite(string.Format("{0:f1}", GM.GM.Gamedata.nowEventQuest.p));
        this.ratioVisualNumber.setRatioNumberSprite(string.Format("{0:f1}", GM.GM.Gamedata.nowEventQuest.v));

        //Setting diffculty Star
        GameObject starObj = null;
        // One star is placed per difficulty point, each 28 units left of the previous one.
        // Difficulty 3 puts stars at x 0, -28 and -56.
        for (int i = 0; i < GM.GM.Gamedata.nowEventQuest.difficulty; i++)
        {
            starObj = Instantiate(diffcultyStarPrefab) as GameObject;
            starObj.transform.parent = diffcultyStarSpot;
            starObj.transform.localPosition = new Vector3(-28 * i, 0);
        }

        //Setting MusicIcon
        Constains.questMusicStruct music = GM.GM.questMusicList.Find(x => x.music_id == GM.GM.Gamedata.nowEventQuest.music_id);
        ImageAsset = AssetBundleManager.getAssetBundle("musicalbum.unity3d", 1);
        musicIcon.sprite = GM.getAssetBundleSprite(ImageAsset, "music_itemicon_" + music.music_id);
        musicIcon.enabled = true;

        if (!this.quest.isEnd)
        {
            // Started by string name, because StopCoroutine with a string only stops coroutines
            // started with that string, and resetTime relies on this.
            StartCoroutine("CalculateRemainTime");
            StartCoroutine("TickingRefreshTime");
        }
    }

    public void resetTime()
    {
        try
        {

            StopCoroutine("CalculateRemainTime");
            StopCoroutine("TickingRefreshTime");
        }
        catch { }
    }

    void setMyRankingNumber(Constains.questUserStruct mine)
    {
        // The score shown is the event's score, while the cases below test mine.score and
        // mine.ranking.
        myScoreNumber.setNumberSprite(GM.GM.Gamedata.nowEventQuest.score);
        this.myRankNumber.transform.localPosition = new Vector3(0, 0, -0.5f);

        // There are three cases. No score shows the no-rank sprite. A score with ranking 0 shows
        // 9999 with the plus sprite, shifted 18 left. Otherwise, the actual ranking is shown.
        if (mine.score <= 0)
        {
            myRankNumber.setVisible(false);
            this.rankSprite.enabled = false;

            this.plusSprite.enabled = false;
            this.norankSprite.enabled = true;
        }
        else if (mine.ranking == 0)
        {
            this.norankSprite.enabled = false;
            myRankNumber.setVisible(true);
            this.rankSprite.enabled = true;
            this.plusSprite.enabled = true;
            this.myRankNumber.transform.localPosition = new Vector3(-18, 0, -0.5f);
            myRankNumber.setNumberSprite(9999);
        }
        else
        {
            this.norankSprite.enabled = false;
            this.plusSprite.enabled = false;
            myRankNumber.setNumberSprite(mine.ranking);
        }
    }
    IEnumerator CalculateRemainTime()
    {
        var millisecond = GM.GM.Gamedata.nowEventQuest.end_time - CommonFunc.GetCurrentUnixTimestampMillis();

        if (millisecond < 0)
            millisecond = 0;

        var time = System.TimeSpan.FromMilliseconds(millisecond);

        // With a day or more left, only the day count is shown, and the coroutine finishes without
        // ticking or ending the quest.
        if (time.Days > 0)
        {
            float day = time.Days;
            timeDayNumber.setNumberSprite(day);
            timeHourNumber.setVisible(false);
            timeMinuteNumber.setVisible(false);
            timeSecondNumber.setVisible(false);
            for (int i = 0; i < colons.Length; i++)
            {
                colons[i].enabled = false;
            }
        }
        else
        {
            dayDesc.enabled = false;
            timeDayNumber.setVisible(false);

            // The clamp keeps millisecond at 0 or above, so the loop ends only through the break
            // at zero.
            while (millisecond >= 0)
            {
                millisecond = GM.GM.Gamedata.nowEventQuest.end_time - CommonFunc.GetCurrentUnixTimestampMillis();
                // One second is taken off before display. With 3,500 ms left, the first pass shows
                // 0 hours, 0 minutes and 2 seconds.
                millisecond -= 1000;

                if (millisecond < 0)
                    millisecond = 0;

                time = System.TimeSpan.FromMilliseconds(millisecond);

                float hour = time.Hours;
                float minute = time.Minutes;
                float seconds = time.Seconds;
                timeHourNumber.setNumberSprite(hour);
                timeMinuteNumber.setNumberSprite(minute);
                timeSecondNumber.setNumberSprite(seconds);

                if (millisecond == 0)
                {
                    break;
                }

                yield return new WaitForSeconds(1.0f);
            }
            // Reaching zero marks the quest ended and reruns checkStartable, which shows the end
            // popup and moves the buttons.
            this.quest.isEnd = true;

            StartCoroutine(quest.checkStartable());
        }
    }

    IEnumerator TickingRefreshTime()
    {
        var millisecond = GM.GM.Gamedata.nowEventQuest.next_refresh_time - CommonFunc.GetCurrentUnixTimestampMillis();

        // If the refresh time has already passed, resetEventQuest(false) is called, which does
        // nothing in quest_event_core, and this timer stops.
        if (millisecond < 0)
        {
            this.quest.resetEventQuest(false);
            yield break;
        }

        while (millisecond >= 0)
        {
            millisecond = GM.GM.Gamedata.nowEventQuest.next_refresh_time - CommonFunc.GetCurrentUnixTimestampMillis();

            if (millisecond <= 0)
                millisecond = 0;

            var time = System.TimeSpan.FromMilliseconds(millisecond);

            float hour = time.Hours;
            float minute = time.Minutes;
            float seconds = time.Seconds;
            refreshHourNumber.setNumberSprite(hour);
            refreshMinuteNumber.setNumberSprite(minute);
            refreshSecondNumber.setNumberSprite(seconds);

            if (millisecond == 0)
            {
                break;
            }
            yield return new WaitForSeconds(1.0f);
        }
        // After reaching zero, the timer waits 2 seconds and then has quest_event_core fetch and
        // rebuild. That runs initEventTop again, which restarts both timers if the event has not
        // ended.
        yield return new WaitForSeconds(2.0f);
        this.quest.resetEventQuest(true);
    }
}
