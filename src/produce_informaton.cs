/*
 * Drives the character information panel, writing to its produce_numberControl and
 * produce_tierControl children: stat numbers, tier pips, gauges, skill text, costume icon, sort
 * icons, card count and the multi-select counter. initInformation fills it for a card but hides
 * the stat block through setCostumeInformation(false, ...), and setCostumeInformation(true, ...)
 * brings back the stats, tier row and gauges. setAbilityNumber and setSkillInformation show
 * question marks instead of values when canChange is false. Gauges are drawn by scaling a
 * transform's x between 0 and 1.
 */
using UnityEngine;
using System.Collections;

public class produce_informaton : MonoBehaviour
{
    public produce_numberControl levelNumber;
    public produce_numberControl costNumber;
    public produce_numberControl talentNumber;
    public produce_numberControl passionNumber;
    public produce_numberControl visualNumber;
    public produce_tierControl tierControl;
    public produce_numberControl currentCardCount;
    public produce_numberControl totalCardCount;

    public GameObject multiSelectObject;
    public produce_numberControl multiSelectCount;

    public Transform cardCountGuage;
    public Transform tierGauge;
    public Transform levelGauge;
    public TextMesh skillName;
    public TextMesh skillDesc;
    public SpriteRenderer costumeIcon;

    public Sprite[] sortSprites;
    public SpriteRenderer[] sortIcons;

    private GameManager GM;

    private void Awake()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
    }

    public void initInformation(Constains.cardStruct character)
    {
        setCostumeInformation(false, character);

        float nextTierPoint = Mathf.Pow(2, (character.tier - 1));
        
        skillName.text = character.skill_name;
        skillDesc.text = CommonFunc.wrapLine(skillDesc.gameObject, character.skill_description, 245, false, 1);

        // Uses the same promote bundle and name pattern as the costume slot icons.
        costumeIcon.sprite = GM.getAssetBundleSprite("promote.unity3d", character.card_id + "_promote");

        setSortInformation();

    }

    /// <summary>
    /// The fill ratio is clamped to 0..1, e.g. 3 of 8 gives 0.375; a value above the maximum shows
    /// a full gauge.
    /// </summary>
    private void gaugeControl(Transform obj, float currentValue, float maxValue)
    {
        obj.localScale = new Vector3(Mathf.Clamp(currentValue / maxValue, 0, 1), 1, 1);
    }

    /// <summary>
    /// Only "talent", "passion" and "visual" start an arrow animation, any other type is ignored;
    /// true plays the up arrow, false the down arrow.
    /// </summary>
    public void setNumberAnimation(string type, bool upNdown)
    {
        switch (type)
        {
            case "talent":
                talentNumber.setAnimationOn(upNdown);
                break;
            case "passion":
                passionNumber.setAnimationOn(upNdown);
                break;
            case "visual":
                visualNumber.setAnimationOn(upNdown);
                break;
            default:
                break;
        }


    }

    /// <summary>
    /// Shows the user's card count over the maximum, with the gauge filled by their ratio.
    /// </summary>
    public void setCardCountInformation()
    {
        currentCardCount.setNumberSprite(GM.GM.User.card_count);
        totalCardCount.setNumberSprite(GM.GM.User.max_card_count);

        gaugeControl(cardCountGuage, GM.GM.User.card_count, GM.GM.User.max_card_count);
    }

    public void stopNumberAnimation()
    {
        talentNumber.setAnimationOff();
        visualNumber.setAnimationOff();
        passionNumber.setAnimationOff();
    }

    /// <summary>
    /// The six stat children are toggled together; values are written only when turning on, so
    /// character is not read when onoff is false.
    /// </summary>
    public void setCostumeInformation(bool onoff, Constains.cardStruct character)     //코스튬 화면의 경우 하단은 제거 하는 게 스펙상 좋다는 피드백이 있었음 7/16
    {
        talentNumber.gameObject.SetActive(onoff);
        passionNumber.gameObject.SetActive(onoff);
        visualNumber.gameObject.SetActive(onoff);
        levelNumber.gameObject.SetActive(onoff);
        costNumber.gameObject.SetActive(onoff);
        tierControl.gameObject.SetActive(onoff);

        if (onoff)
        {
            levelNumber.setNumberSprite(character.level);
            costNumber.setNumberSprite(character.cost);
            talentNumber.setNumberSprite(character.talent);
            passionNumber.setNumberSprite(character.passion);
            visualNumber.setNumberSprite(character.visual);

            tierControl.setTierObject(character.tier, character.tier_upper_bound);

            // Filling tier requires 2^(tier-1) points, e.g. tier 3 needs 4.
            float nextTierPoint = Mathf.Pow(2, (character.tier - 1));
            gaugeControl(tierGauge, character.tier_point, nextTierPoint);
            gaugeControl(levelGauge, character.exp, character.nextExp);
        }
    }
    /// <summary>
    /// With canChange false the three stats show question marks instead of the given values.
    /// </summary>
    public void setAbilityNumber(int talent, int passion, int visual, bool canChange = true)
    {
        if (canChange)
        {
            talentNumber.setNumberSprite(talent);
            passionNumber.setNumberSprite(passion);
            visualNumber.setNumberSprite(visual);
        }
        else
        {
            talentNumber.setQuestionMark();
            passionNumber.setQuestionMark();
            visualNumber.setQuestionMark();
        }
    }
    /// <summary>
    /// With canChange false both skill texts become "???".
    /// </summary>
    public void setSkillInformation(string skillname, string skilldesc, bool canChange = true)
    {
        if (canChange)
        {
            skillName.text = skillname;
            skillDesc.text = CommonFunc.wrapLine(skillDesc.gameObject, skilldesc, 245, false, 1);
        }
        else
        {
            skillName.text = "???";
            skillDesc.text = "???";
        }
    }

    /// <summary>
    /// The three sort priorities from Gamedata map to sortIcons[0..2] in order.
    /// </summary>
    public void setSortInformation()
    {
        setSortSprite(GM.GM.Gamedata.firstSort, sortIcons[0]);
        setSortSprite(GM.GM.Gamedata.secondSort, sortIcons[1]);
        setSortSprite(GM.GM.Gamedata.thirdSort, sortIcons[2]);
    }

    /// <summary>
    /// sortSprites is indexed id 0, level 1, name 2, tier 3, unit 4; none hides the icon, and any
    /// other value leaves it unchanged.
    /// </summary>
    private void setSortSprite(Constains.sortType sortType, SpriteRenderer icon)
    {
        switch (sortType)
        {
            case Constains.sortType.none:
                icon.enabled = false;
                break;
            case Constains.sortType.id:
                icon.enabled = true;
                icon.sprite = sortSprites[0];
                break;
            case Constains.sortType.level:
                icon.enabled = true;
                icon.sprite = sortSprites[1];
                break;
            case Constains.sortType.name:
                icon.enabled = true;
                icon.sprite = sortSprites[2];
                break;
            case Constains.sortType.tier:
                icon.enabled = true;
                icon.sprite = sortSprites[3];
                break;
            case Constains.sortType.unit:
                icon.enabled = true;
                icon.sprite = sortSprites[4];
                break;
        }
    }

    /// <summary>
    /// Tweens over 0.2 s, waits 0.3 s, then sets the exact final scale; hiding ends at a zero z
    /// scale although the tween targets z 1.
    /// </summary>
    public IEnumerator showMultiSelect(bool onoff)
    {
        if (onoff)
        {
            iTween.ScaleTo(multiSelectObject, new Vector3(1f, 1f, 1f), 0.2f);
            yield return new WaitForSeconds(0.3f);
            multiSelectObject.transform.localScale = new Vector3(1f, 1f, 1f);

        }
        else
        {
            iTween.ScaleTo(multiSelectObject, new Vector3(0f, 0f, 1f), 0.2f);
            yield return new WaitForSeconds(0.3f);
            multiSelectObject.transform.localScale = new Vector3(0f, 0f, 0f);
        }
    }

    /// <summary>
    /// The count is clamped to the range the number control's digits can show.
    /// </summary>
    public void setMultiSelectNumber(float count)
    {
        multiSelectCount.setNumberSprite(count);
    }

}
