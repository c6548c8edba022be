/*
 * Fills the header of the normal-quest screen from GM.GM.Gamedata.nowNormalQuest, which
 * quest_object_core stores before calling GM.pushLoadScene("scene_Quest_normal"), and shows the
 * chosen unit and song. initTop draws the quest title, AP cost and difficulty stars. initUnit and
 * initMusic are coroutines that wait one frame and then set an icon and a name; cancelSelect hides
 * and clears what those two set. Awake needs a GameObject named "Quest" and one tagged
 * "GAMEMASTER" to exist in the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class quest_normal_top : MonoBehaviour
{

    quest_normal_core quest;
    GameManager GM;

    public Transform diffcultyStarSpot;
    public GameObject diffcultyStarPrefab;
    public TextMesh titleText;
    public TextMesh questTitleText;
    public TextMesh difficultyText;
    public TextMesh apCostText;
    public TextMesh unitNumberText;
    public TextMesh unitNameText;
    public TextMesh musicText;
    public TextMesh musicNameText;

    public SpriteRenderer unitIcon;
    public SpriteRenderer musicIcon;

    public quest_number apNumber;

    void Awake()
    {
        quest = GameObject.Find("Quest").GetComponent<quest_normal_core>();
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
    }

    void Start()
    {

    }

    public void initTop(bool onoff = true)
    {
        questTitleText.text = GM.GM.Gamedata.nowNormalQuest.quest_name;
        // onoff only decides whether the song label shows the "questNormal_7" string or stays
        // empty; everything else is drawn either way.
        if (onoff == true) {
            musicText.text = StringManager.getString("questNormal_7");
        }
        else {
            musicText.text = string.Empty;
        }

        apNumber.setNumberSprite(GM.GM.Gamedata.nowNormalQuest.ap_cost);
        GameObject starTemp = null;
        // Stars are added under diffcultyStarSpot, 28 units apart leftwards, without removing any
        // from an earlier call.
        for (int i = 0; i < GM.GM.Gamedata.nowNormalQuest.difficulty; i++) {
            starTemp = Instantiate(diffcultyStarPrefab) as GameObject;
            starTemp.transform.parent = diffcultyStarSpot;
            starTemp.transform.localPosition = new Vector3(-28 * i, 0);
        }
    }

    public IEnumerator initUnit(Constains.unitStruct unit)
    {
        yield return null;
        Constains.cardStruct leader = GM.GM.CardList.Find(x => x.id == unit.leader_id);

        // Unlike quest_object_core.initRareQuest, no GM.loadAssetBundle call precedes this lookup.
        AssetBundle CharaAsset = GM.getAssetBundle("charicon.unity3d");
        unitIcon.sprite = GM.getAssetBundleSprite(CharaAsset, leader.card_id + "_icon");
        unitIcon.enabled = true;
        unitNameText.text = unit.name;
    }

    public IEnumerator initMusic(Constains.questMusicStruct music)
    {
        yield return null;
        AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("musicalbum.unity3d", 1);
        musicIcon.sprite = (Sprite)GM.getAssetBundleSprite(ImageAsset, "music_itemicon_" + music.music_id);
        musicIcon.enabled = true;
        musicNameText.text = "♪ " + music.musicName;
    }

    public void cancelSelect()
    {
        unitIcon.enabled = false;
        musicIcon.enabled = false;
        unitNameText.text = string.Empty;
        musicNameText.text = string.Empty;
    }
}
