/*
 * Fills a song-detail popup from one questMusicStruct: it starts GM.AM.PlayBGMShort with the song
 * id, shows the album card, title, difficulty stars and vocal credits, and writes the best rank,
 * best score and play counts. Three goal counters, for S-rank clears, full combos and stage
 * clears, each compare a record count with a per-song maximum from the same record. A met goal
 * caps the shown count at that maximum, switches its prizm sprite and draws the reward with the
 * white digit set instead of the gray one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class quest_normal_music_popup : CommonPopupCore
{
    public TextMesh titleText;
    public TextMesh cvText;
    public TextMesh difficultyText;
    public TextMesh clearScore;
    public TextMesh stageClear;
    public TextMesh maxScore;
    public TextMesh fullCombo;
    public TextMesh sRankClear;
    public TextMesh sRankClearMax;
    public TextMesh fullComboClear;
    public TextMesh fullComboClearMax;
    public TextMesh stageClearCount;
    public TextMesh stageClearCountMax;
    public SpriteRenderer albumCover;
    public SpriteRenderer rank;

    public SpriteRenderer[] prizmObjects;

    public Sprite[] prizmSprite;
    public List<Sprite> rankSprites;

    public GameObject difficultyStarPrefab;
    public Transform difficultyStarSpot;

    public quest_number sRankNumber;
    public quest_number ComboNumber;
    public quest_number ClearNumber;

    public Sprite[] whiteNumSprite;
    public Sprite[] grayNumSprite;
    public Sprite whiteXSprite;
    public Sprite grayXSprite;

    /// <summary>
    /// Defaults only; InitMusicPopup overwrites all three from music.record before any comparison
    /// uses them.
    /// </summary>
    int maxSRankCount = 10;
    int maxFullCobmoCount = 10;
    int maxClearCount = 100;

    float achievementReward = 10;

    protected override void Awake()
    {
        base.Awake();
        audioRestart = true;
    }

    /// <summary>
    /// Empty override: base Start is not called, so CommonPopupCore's Start logic does not run for
    /// this popup.
    /// </summary>
    protected override void Start()
    {

    }

    public void InitMusicPopup(Constains.questMusicStruct music)
    {
        // Runs as a coroutine on this component, so it stops if the popup object is disabled or
        // destroyed.
        StartCoroutine(GM.AM.PlayBGMShort(gameObject, music.music_id.ToString()));
        maxSRankCount = music.record.max_srank_count;
        maxFullCobmoCount = music.record.max_combo_count;
        maxClearCount = music.record.max_clear_count;

        AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("musicalbum.unity3d", 1);
        albumCover.sprite = (Sprite)GM.getAssetBundleSprite(ImageAsset, "music_itemcard_" + music.music_id);
        albumCover.enabled = true;

        titleText.text = "♪" + music.musicName;

        GameObject tmpstar = null;
        // One star per difficulty level, each 28 units further left: difficulty 3 puts stars at x
        // 0, -28 and -56, and zero adds none.
        for(int i=0; i<music.difficulty ; i++){
            tmpstar = Instantiate(difficultyStarPrefab) as GameObject;
            tmpstar.transform.parent = difficultyStarSpot;
                
            tmpstar.transform.localPosition = new Vector3(-28 * i, 0);
        }

        cvText.text = "Vocal: ";
        // "0", "null" and empty all mean no character; ch2 and ch3 are read only when ch1 is set,
        // otherwise only the fallback text follows the label.
        if (music.ch1 != "0" && music.ch1 != "null" && music.ch1 != string.Empty) {
            cvText.text += GM.GM.characterList.Find(x => x.character_id == music.ch1).name;
            if (music.ch2 != "0" && music.ch2 != "null" && music.ch2 != string.Empty) {
                cvText.text += ", " + GM.GM.characterList.Find(x => x.character_id == music.ch2).name;
            }
            if (music.ch3 != "0" && music.ch3 != "null" && music.ch3 != string.Empty) {
                cvText.text += ", " + GM.GM.characterList.Find(x => x.character_id == music.ch3).name;
            }
		} else {
			cvText.text += "無し";
		}
        // The rank letter is uppercased to match sprite names; with no match Find returns null and
        // no rank is drawn.
        rank.sprite = rankSprites.Find(x => x.name == "ui_stageselect_text_rank_" + music.record.best_rank.ToUpper());
        // 1234567 prints as 1,234,567 with the culture's group separator, and zero prints as 0
        // rather than an empty string.
        clearScore.text = string.Format("{0:###,###,###,##0}", music.clearscore);
        maxScore.text = string.Format("{0:###,###,###,##0}", music.record.best_score);
        stageClear.text = string.Format("{0:###,###,###,##0}", music.record.clear_count);
        fullCombo.text = string.Format("{0:###,###,###,##0}", music.record.combo_count);
        sRankClearMax.text = "/" + maxSRankCount;
        // At or above the maximum the count is capped, e.g. 14 S-ranks against a maximum of 10
        // shows 10, and prizm sprite index 1 replaces index 0. prizmObjects needs three entries
        // and prizmSprite two.
        if (music.record.srank_count >= maxSRankCount) {
            sRankClear.text = maxSRankCount + "";
            prizmObjects[0].sprite = prizmSprite[1];
            setRewardNumber(sRankNumber, true);
        } else {
            sRankClear.text = music.record.srank_count + "";
            prizmObjects[0].sprite = prizmSprite[0];
            setRewardNumber(sRankNumber, false);
        }
        
        fullComboClearMax.text = "/" + maxFullCobmoCount;
        if (music.record.combo_count >= maxFullCobmoCount) {
            fullComboClear.text = maxFullCobmoCount.ToString();
            prizmObjects[1].sprite = prizmSprite[1];
            setRewardNumber(ComboNumber, true);
        } else {
            fullComboClear.text = music.record.combo_count.ToString();
            prizmObjects[1].sprite = prizmSprite[0];
            setRewardNumber(ComboNumber, false);
        }

        stageClearCountMax.text = "/" + maxClearCount;
        if (music.record.clear_count >= maxClearCount) {
            stageClearCount.text = maxClearCount.ToString();
            prizmObjects[2].sprite = prizmSprite[1];
            setRewardNumber(ClearNumber, true);
        } else {
            stageClearCount.text = music.record.clear_count.ToString();
            prizmObjects[2].sprite = prizmSprite[0];
            setRewardNumber(ClearNumber, false);
        }
    }

    /// <summary>
    /// The digit set is swapped before drawing because setNumberSprite picks digits from
    /// number.numberSprite; setVisible(true) afterwards turns on every digit slot, comma and the
    /// sign.
    /// </summary>
    void setRewardNumber(quest_number number, bool clear)
    {
        if (clear == true) {
            number.numberSprite = whiteNumSprite;
            number.signObject.sprite = whiteXSprite;
        }
        else {
            number.numberSprite = grayNumSprite;
            number.signObject.sprite = grayXSprite;
        }
        number.setNumberSprite(achievementReward);
        number.setVisible(true);
    }


}
