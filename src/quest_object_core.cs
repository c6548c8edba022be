/*
 * Sets up one quest list button in one of three layouts and routes its press. initQuest stores the
 * quest and fills the normal, rare or event layout by questType; each setup also sets menuFunc,
 * which picks the branch buttonFunc takes. Rare and event buttons start a countdown coroutine
 * that, with under a day left, redraws hours, minutes and seconds every second and sets clearQuest
 * once time runs out. A press stores the quest or its id in GM.GM.Gamedata and passes the matching
 * scene name to GM.pushLoadScene, or, for an expired rare quest, hands it to quest_main_core.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class quest_object_core : CommonButton
{

    public type questType;

    public Transform difficultyStarPoint;
    public Sprite[] difficultySprites;

    public TextMesh titleText;

    //パーツ読み込み用
    public GameObject normal_difficultyStar;
    public SpriteRenderer normal_quest_banner;
    public quest_number normal_goldNumber;
    public quest_number normal_expNumber;
    public quest_number normal_apNumber;
    public quest_number normal_scNumber;

    public SpriteRenderer rare_difficulty;
    public GameObject rare_difficultyStar;
    public SpriteRenderer rare_leaderIcon;
    public SpriteRenderer rare_musicIcon;
    public TextMesh rare_musicText;
    public TextMesh rare_leaderUserText;
    public quest_number rare_hourNumber;
    public quest_number rare_minuteNumber;
    public quest_number rare_secondNumber;
    public quest_number rare_successRatioNumber;
    public SpriteRenderer rare_dayDesc;
    public quest_number rare_dayNumber;
    public SpriteRenderer[] rareColons;

    public SpriteRenderer event_questImage;
    public quest_number event_apNumber;
    public quest_number event_dayNumber;
    public quest_number event_hourNumber;
    public quest_number event_minuteNumber;
    public quest_number event_secondNumber;
    public SpriteRenderer event_dayDesc;
    public SpriteRenderer[] eventColons;

    Constains.questStruct quest;
    quest_main_core qmain;

    /// <summary>
    /// Set only by the countdowns when remaining time reaches zero; buttonFunc reads it only in the
    /// rare branch.
    /// </summary>
    bool clearQuest;
    bool rareOrEvent;

    protected override void Awake()
    {
        base.Awake();
        qmain = GameObject.Find("Quest").GetComponent<quest_main_core>();
        clearQuest = false;
    }

    public IEnumerator initQuest(Constains.questStruct quest)
    {
        // Waits one frame before storing quest, so nothing is set up on the frame the coroutine
        // starts.
        yield return null;
        this.quest = quest;
        switch (questType) {
            case type.normalQuest:
                initNormalQuest();
                break;
            case type.rareQuest:
                // Rare and event setup are awaited, so initQuest ends only after they finish;
                // normal setup runs synchronously.
                yield return StartCoroutine(initRareQuest());
                break;
            case type.eventQuest:
                yield return StartCoroutine(initEventQuest());
                break;
        }
    }

    private void initNormalQuest()
    {
        AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("questbanner.unity3d", 1);
        
        // The banner name comes from difficulty: difficulty 2 selects "quest_n_banner_2".
        normal_quest_banner.sprite = GM.getAssetBundleSprite(ImageAsset, "quest_n_banner_" + quest.difficulty) as Sprite;
        normal_quest_banner.enabled = true;

        normal_apNumber.setNumberSprite(quest.ap_cost);
        normal_goldNumber.setNumberSprite(quest.gold);
        normal_expNumber.setNumberSprite(quest.exp);
        normal_scNumber.setNumberSprite(quest.sc_earn);

        menuFunc = "quest_normal_select";
    }

    private IEnumerator initRareQuest()
    {
        Constains.questMusicStruct music = GM.GM.questMusicList.Find(x => x.music_id == quest.music_id);

        AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("musicalbum.unity3d", 1);
        rare_musicIcon.sprite = (Sprite)GM.getAssetBundleSprite(ImageAsset, "music_itemicon_" + music.music_id);

        int leaderIconNumber = 0;
        // The owner is either the player or a friend; a friend is matched by comparing its id with
        // owner_id as text.
        if (quest.owner_id == GM.GM.User.user_id) {
            leaderIconNumber = GM.GM.User.representative_card;
            rare_leaderUserText.text = GM.GM.User.name;
        }
        else {
            leaderIconNumber = int.Parse(GM.GM.friendList.Find(x => x.id == quest.owner_id.ToString()).representative_card.ToString());
            rare_leaderUserText.text = GM.GM.friendList.Find(x => x.id == quest.owner_id.ToString()).name;
        }


        // Awaits GM.loadAssetBundle for the charicon bundle before getAssetBundle reads it.
        yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
        AssetBundle CharaAsset = GM.getAssetBundle("charicon.unity3d");
        rare_leaderIcon.sprite = (Sprite)GM.getAssetBundleSprite(CharaAsset, leaderIconNumber + "_icon");

        titleText.text = quest.quest_name;
        rare_musicText.text = music.musicName;
        // difficultySprites is indexed from 0 while difficulty starts at 1: difficulty 1 uses the
        // first sprite.
        rare_difficulty.sprite = difficultySprites[quest.difficulty - 1];

        // Score as a whole percentage of clear_score, rounded down: 750 of 1000 gives 75, and a
        // score above clear_score gives over 100.
        int successRatio = Mathf.FloorToInt((float)((float)quest.score / (float)quest.clear_score) * 100);
        rare_successRatioNumber.setNumberSprite(successRatio);

        setQuestStar();
        // Started without a yield, so the countdown runs alongside and menuFunc is set right away.
        StartCoroutine(CalculateTime_Rare());

        menuFunc = "quest_rare_select";
    }


    private IEnumerator initEventQuest()
    {
        yield return null;
        AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("questbanner.unity3d", 1);
        // Falls back to the shared basic banner when the bundle has no sprite for this event id.
        if (ImageAsset.Contains("quest_event_banner_" + quest.event_id)) {
            event_questImage.sprite = (Sprite)GM.getAssetBundleSprite(ImageAsset, "quest_event_banner_" + quest.event_id);
        }
        else {
            event_questImage.sprite = (Sprite)GM.getAssetBundleSprite(ImageAsset, "quest_event_banner_basic");
        }

        StartCoroutine(CalculateTime_Event());
        menuFunc = "quest_event_select";
    }

    public override IEnumerator buttonFunc()
    {
        // loadScene and back are not assigned in this class; the three quest branches match the
        // values the init methods assign.
        switch (menuFunc) {
            case "loadScene":
                GM.pushLoadScene("scene_" + menuFuncValue);
                break;

            case "back":
                GM.setLoadingScreen(true);
                GM.popLoadScene();
                break;

            case "quest_normal_select":
                // Stored before the scene switch because quest_normal_top reads nowNormalQuest to
                // draw its header.
                GM.GM.Gamedata.nowNormalQuest = quest;
                GM.pushLoadScene("scene_Quest_normal");
                break;

            case "quest_rare_select":
                // A rare quest whose countdown has reached zero is not opened; its gid goes to
                // quest_main_core.clearRareQuest instead.
                if (clearQuest == true) {
                    StartCoroutine(qmain.clearRareQuest(quest.rare_gid.ToString()));
                }
                else {
                    GM.GM.Gamedata.rareQuestID = quest.rare_gid;
                    GM.pushLoadScene("scene_Quest_rare");
                }
                break;

            case "quest_event_select":
                GM.GM.Gamedata.eventQuestID = quest.event_id;
                GM.pushLoadScene("scene_Quest_event");
                break;
        }
        yield return null;
    }

    private void setQuestStar()
    {
        GameObject starTemp = null;
        // One star per difficulty level, 28 units apart leftwards, using the prefab that matches
        // the button's questType.
        for (int i = 0; i < quest.difficulty; i++) {
            switch (questType) {
                case type.normalQuest:
                    starTemp = Instantiate(normal_difficultyStar) as GameObject;
                    break;
                case type.rareQuest:
                    starTemp = Instantiate(rare_difficultyStar) as GameObject;
                    break;
            }

            starTemp.transform.parent = difficultyStarPoint;
            starTemp.transform.localPosition = new Vector3(-28 * i, 0);
        }
    }

    private IEnumerator CalculateTime_Rare()
    {
        // Remaining time is end_time minus the current Unix time in milliseconds, clamped at zero
        // for quests already past their end.
        long millisecond = quest.end_time - CommonFunc.GetCurrentUnixTimestampMillis();

        if (millisecond < 0) {
            millisecond = 0;
        }
        TimeSpan time = TimeSpan.FromMilliseconds(millisecond);
        float hour = (float)time.TotalHours;

        // At 24 hours or more only the day count is drawn, once, and never refreshed: 36 hours
        // gives 1.5 days, which setNumberSprite shows as 1.
        if (hour >= 24) {
            // １日以上残り時間がある場合
            float day = hour / 24;
            rare_dayNumber.setNumberSprite(day);
            rare_hourNumber.setVisible(false);
            rare_minuteNumber.setVisible(false);
            rare_secondNumber.setVisible(false);
            for (int i = 0; i < rareColons.Length; i++) {
                rareColons[i].enabled = false;
            }
        }
        else {
            // 24時間以内の場合
            rare_dayDesc.enabled = false;
            rare_dayNumber.setVisible(false);

            // The condition still holds after clamping, so the loop ends only through the break
            // when the remaining time reaches zero.
            while (millisecond >= 0) {
                //残り時間を計算
                millisecond = quest.end_time - CommonFunc.GetCurrentUnixTimestampMillis();
                // One second is taken off before drawing: 90,500 ms left shows 0 hours, 1 minute,
                // 29 seconds.
                millisecond = millisecond - 1000;
                if (millisecond < 0) {
                    millisecond = 0;
                }

                time = TimeSpan.FromMilliseconds(millisecond);
                hour = time.Hours;
                float minute = time.Minutes;
                float seconds = time.Seconds;

                rare_hourNumber.setNumberSprite(hour);
                rare_minuteNumber.setNumberSprite(minute);
                rare_secondNumber.setNumberSprite(seconds);

                // Zero comes from the clamp, so clearQuest is set as soon as less than one second
                // remains before end_time.
                if (millisecond == 0) {
                    clearQuest = true;
                    break;
                }

                yield return new WaitForSeconds(1f);
            }
        }
        
    }

    private IEnumerator CalculateTime_Event()
    {
        long millisecond = quest.end_time - CommonFunc.GetCurrentUnixTimestampMillis();

        if (millisecond < 0) {
            millisecond = 0;
        }
        TimeSpan time = TimeSpan.FromMilliseconds(millisecond);

        // time.Days is already whole, so 36 hours shows 1 here too; below a full day the same
        // one-second loop as CalculateTime_Rare runs.
        if (time.Days > 0) {
            // １日以上残り時間がある場合
            float day = time.Days;
            event_dayNumber.setNumberSprite(day);
            event_hourNumber.setVisible(false);
            event_minuteNumber.setVisible(false);
            event_secondNumber.setVisible(false);
            for (int i = 0; i < eventColons.Length; i++) {
                eventColons[i].enabled = false;
            }
        }
        else {
            // 24時間以内の場合
            event_dayDesc.enabled = false;
            event_dayNumber.setVisible(false);

            while (millisecond >= 0) {
                //残り時間を計算
                millisecond = quest.end_time - CommonFunc.GetCurrentUnixTimestampMillis();
                millisecond = millisecond - 1000;
                if (millisecond < 0) {
                    millisecond = 0;
                }

                time = TimeSpan.FromMilliseconds(millisecond);
                float hour = time.Hours;
                float minute = time.Minutes;
                float seconds = time.Seconds;

                event_hourNumber.setNumberSprite(hour);
                event_minuteNumber.setNumberSprite(minute);
                event_secondNumber.setNumberSprite(seconds);

                if (millisecond == 0) {
                    clearQuest = true;
                    break;
                }

                yield return new WaitForSeconds(1f);
            }

        }
        
    }

    public enum type {
        normalQuest,
        rareQuest,
        eventQuest
    }


}
