/*
 * One costume slot button. produce_costume_core feeds it card tree and optional costume data, then
 * runs initCostumeObject, which picks a frame sprite from the slot name, loads the icon and arms
 * the click to call back into selectCostume. A costume card_id of "0" marks the costume as not
 * owned: the icon is drawn at half opacity and canChange is false, though the slot stays
 * clickable. resetBoxSprite returns the slot to an empty, unclickable state.
 */
using UnityEngine;
using System.Collections;

public class produce_costume_object : CommonButton
{
    public SpriteRenderer Icon;
    public SpriteRenderer checker;
    public SpriteRenderer backBox;
    public SpriteRenderer l2d;

    public Sprite blankCostume;
    public Sprite basicCostume;
    public Sprite lv10Costume;
    public Sprite lv30Costume;
    public Sprite specialCostume;

    private Constains.cardtreeStruct cardtree;
    private Constains.costumeStruct costume;

    private produce_core produce;
    private produce_costume_core produce_costume;

    private bool selected;
    private bool canChange;

    /// <summary>
    /// Slots start hidden and unclickable until initCostumeObject runs; the costume card_id of "0"
    /// means no costume data was supplied.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        cardtree = new Constains.cardtreeStruct();
        costume = new Constains.costumeStruct();

        produce = GameObject.Find("Produce").GetComponent<produce_core>();
        // The owning list is found by the object name "produceCostumeList".
        produce_costume = GameObject.Find("produceCostumeList").GetComponent<produce_costume_core>();
        costume.card_id = "0";
        Icon.enabled = false;
        checker.enabled = false;

        clickEffect = false;
        GetComponent<BoxCollider>().enabled = false;
    }

    protected override void Start()
    {
        base.Start();
    }

    public void setCardTreeData(Constains.cardtreeStruct ct)
    {
        cardtree = ct;
    }

    public void setCostumeData(Constains.costumeStruct cos)
    {
        costume = cos;
    }

    public IEnumerator initCostumeObject()
    {
        setBoxSprite();
        // The icon comes from the "promote.unity3d" bundle under card_id plus "_promote".
        yield return StartCoroutine(setIcon(cardtree.card_id));

        menuFunc = "produce_costume_select";
        // card_id becomes the cardId argument of selectCostume, which parses it as an int.
        menuFuncValue = cardtree.card_id;

        // Both branches enable the click; they differ only in icon opacity and in the canChange
        // value passed on to compareStatPoint.
        if (costume.card_id != "0")
        {
            Icon.color = new Color(1, 1, 1, 1);
            GetComponent<BoxCollider>().enabled = true;
            canChange = true;
        }
        else
        {
            Icon.color = new Color(1, 1, 1, 0.5f);
            GetComponent<BoxCollider>().enabled = true;
            canChange = false;
        }

        // Only resetBoxSprite hides the l2d marker again.
        if (cardtree.l2d)
        {
            l2d.enabled = true;
        }

        Icon.enabled = true;
    }

    private IEnumerator setIcon(string cardID)
    {
        AssetBundle imageAsset = GM.getAssetBundle("promote.unity3d");
        Icon.sprite = GM.getAssetBundleSprite(imageAsset, cardID + "_promote");
        yield return null;
    }

    private void setBoxSprite()
    {
        // Slot names 01/10/20 get the basic frame, 02/11/21 the lv10 frame, 03/12/22 the lv30
        // frame, and any other name, e.g. "05", the special frame.
        switch (name)
        {
            case "01":
            case "10":
            case "20":
                backBox.sprite = basicCostume;
                break;
            case "02":
            case "11":
            case "21":
                backBox.sprite = lv10Costume;
                break;
            case "03":
            case "12":
            case "22":
                backBox.sprite = lv30Costume;
                break;
            default:
                backBox.sprite = specialCostume;
                break;
        }
    }

    public void resetBoxSprite()
    {
        backBox.sprite = blankCostume;
        Icon.enabled = false;
        checker.enabled = false;
        l2d.enabled = false;

        GetComponent<BoxCollider>().enabled = false;
        // With menuFunc "None", buttonFunc matches no case and does nothing.
        menuFunc = "None";
        menuFuncValue = "0";
        costume = new Constains.costumeStruct();
        costume.card_id = "0";
    }

    public void setSelected(bool onoff)
    {
        if (onoff)
        {
            checker.enabled = true;
            // A selected slot's collider is off so it cannot be picked again; deselecting turns it
            // back on.
            gameObject.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            checker.enabled = false;
            gameObject.GetComponent<BoxCollider>().enabled = true;
        }

        selected = !selected;
    }

    /// <summary>
    /// Waits one frame, then handles only "produce_costume_select", forwarding this slot's card id,
    /// name, costume data and canChange.
    /// </summary>
    public override IEnumerator buttonFunc()
    {
        yield return null;

        switch (menuFunc)
        {
            case "produce_costume_select":
                yield return StartCoroutine(produce_costume.selectCostume(menuFuncValue, name, costume, canChange));
                break;
        }
    }


}
