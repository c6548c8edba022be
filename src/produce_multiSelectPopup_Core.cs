/*
 * Popup that confirms a batch action on the cards in produce.characterCheckID. initBuildupPopup
 * prices a compose and wires the accept button to "produce_compose" with the gold cost.
 * initEjectPopup prices an eject, stores the rewards on produce_core and wires "produce_eject".
 * Both then lay out one character icon per checked card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class produce_multiSelectPopup_Core : CommonPopupCore
{
    public SpriteRenderer value1_gold;
    public SpriteRenderer value2_ac;
    public SpriteRenderer value2_tier;
    public SpriteRenderer value3_exp;
    public TextMesh text1_value;
    public TextMesh text2_value;
    public TextMesh text3_value;
    public Transform iconSpot;

    public List<Sprite> titleSprites;
    public GameObject CharacterIconPrefab;
    /// <summary>
    /// Ten icon slots: the top row at y 85 fills from the centre outward (115, 32, 198, -51, 281),
    /// the second row at y -9 from left to right, so at most ten icons have a place.
    /// </summary>
    private Vector3[] iconPosition = new Vector3[]{
        new Vector3(115, 85, -2),
        new Vector3(32, 85, -2),
        new Vector3(198, 85, -2),
        new Vector3(-51, 85, -2),
        new Vector3(281, 85, -2),
        new Vector3(-51, -9, -2),
        new Vector3(32, -9, -2),
        new Vector3(115, -9, -2),
        new Vector3(198, -9, -2),
        new Vector3(281, -9, -2),
    };

    private produce_core produce;

    protected override void Awake()
    {
        base.Awake();
        produce = GameObject.Find("Produce").GetComponent<produce_core>();

        value1_gold.enabled = false;
        value2_ac.enabled = false;
        value2_tier.enabled = false;
        value3_exp.enabled = false;
    }

    public IEnumerator initBuildupPopup()
    {
        objectSubject.GetComponent<SpriteRenderer>().sprite = titleSprites[0];
        
        // During the tutorial the accept button gets the hit blocker while the popup is set up,
        // and the blocker goes back to the current phase afterwards.
        if (GM.tutorial)
        {
            GM.TM.setHitBlocker(buttonAccept);
        }

        value1_gold.enabled = true;

        int goldPrice = 0;

        int costPerCard = 500;
        // The base 500 is reduced by 500 times composeCostSaleRate / 100, cast to int.
        if (GM.GM.Gamedata.composeCostSaleRate > 0)
        {
            costPerCard -= (int)(costPerCard * (GM.GM.Gamedata.composeCostSaleRate / 100));
        }

        for (int i = 0; i < produce.characterCheckID.Count; i++)
        {
            // Cards whose character_id is 900 or above cost nothing; every other card costs tier
            // times the per-card cost, e.g. tier 3 at 500 adds 1500.
            if (produce.characterCheckID[i].character_id < 900)
            {
                goldPrice += (produce.characterCheckID[i].tier * costPerCard);
            }
        }

        // The format groups thousands and always prints at least one digit, so 0 shows as "- 0"
        // and 12500 as "- 12,500" with the culture's separator.
        text1_value.text = "- " + string.Format("{0:###,###,##0}", goldPrice);

        if (GM.tutorial)
        {
            GM.TM.setHitBlocker(GM.TM.nowPhase);
        }

        yield return StartCoroutine(initCharIconList());

        buttonAccept.GetComponent<CommonPopupButton>().menuFunc = "produce_compose";
        // The accept button carries the gold cost as a string for its compose action.
        buttonAccept.GetComponent<CommonPopupButton>().menuFuncValue = goldPrice.ToString();

    }

    public IEnumerator initEjectPopup()
    {
        objectSubject.GetComponent<SpriteRenderer>().sprite = titleSprites[1];
        buttonAccept.GetComponent<CommonPopupButton>().menuFunc = "produce_eject";

        value1_gold.enabled = true;
        value2_ac.enabled = true;

        int goldPrice = 0;
        int acPrice = 0;

        for (int i = 0; i < produce.characterCheckID.Count; i++)
        {
            // Eject gold doubles per tier: 500 × 2^(tier-1), so tier 1 gives 500 and tier 3 gives
            // 2000; each card at level 60 or more adds 100 ac.
            goldPrice += (int)(500 * Mathf.Pow(2, (produce.characterCheckID[i].tier - 1)));
            if (produce.characterCheckID[i].level >= 60)
            {
                acPrice += 100;
            }
        }

        // The totals are kept on produce_core for the eject action to use.
        produce.frocksValue1 = goldPrice;
        produce.frocksValue2 = acPrice;

        text1_value.text = "+ "+ string.Format("{0:###,###,##0}", goldPrice);
        text2_value.text = "+ "+ string.Format("{0:###,###,##0}", acPrice);

        yield return StartCoroutine(initCharIconList());
    }

    private IEnumerator initCharIconList()
    {
        yield return null;

        // Five or fewer icons fit in one row, so the icon area moves 40 down; the shift is
        // relative to the current position and applies on every call.
        if (produce.characterCheckID.Count <= 5)
        {
            iconSpot.localPosition -= new Vector3(0, 40);
        }

        for (int i = 0; i < produce.characterCheckID.Count; i++)
        {
            GameObject iconObject = Instantiate(CharacterIconPrefab) as GameObject;
            iconObject.transform.parent = iconSpot;
            iconObject.transform.localPosition = iconPosition[i];
            iconObject.name = "icon" + i;

            // Icons initialize one at a time, each waiting for the previous one.
            yield return StartCoroutine(iconObject.GetComponent<CommonPopupCharIcon>().initCharacterIcon(produce.characterCheckID[i]));
        }
    }
}
