/*
 * Displays one card as a row in a scrolling character list and also acts as its button.
 * initCharListObject stores the card, sets the badge overlays and marks the row as loaded. The
 * heavier work of loading the icon from the charicon asset bundle and filling in numbers, gauges,
 * tier slots and rarity is left to spriteLoader, which Update calls once the row is near the
 * middle of the scroll area. buttonFunc sends a tap to the produce, office secretary or unit
 * screen according to menuFunc, which is set through setButtonFunc; each screen is found by its
 * object name. setSelectedMove slides the row out when it is chosen and back when it is released.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static CommonFunc;

public class CharacterListObject_core : CommonButton {
 
    /// <summary>
    /// objectLoaded is set by initCharListObject. spriteLoaded is cleared there and set again by
    /// spriteLoader, so Update builds a card's sprites once per init.
    /// </summary>
    bool objectLoaded = false;
    bool spriteLoaded = false;

	public SpriteRenderer iconObject;
	public SpriteRenderer inUnitObject;
	public SpriteRenderer checkObject;
	public SpriteRenderer isNewCard;
	public SpriteRenderer lowMental;
    public SpriteRenderer isSecretary;
	
	public Transform expGauge;
	public Transform tierGauge;
	
	public TextMesh nameText;
	
	public CharacterListObject_number costNumber;
	public CharacterListObject_number levelNumber;
	public CharacterListObject_number mentalNumber;
	public CharacterListObject_number talentNumber;
	public CharacterListObject_number passionNumber;
	public CharacterListObject_number visualNumber;
	
	public Transform tierSpot;
	public GameObject tierPrefab;
	public Sprite tierFullSprite;
	public Sprite tierBlankSprite;

	public Sprite uncheckedSprite;
	public Sprite checkedSprite;

	/// <summary>
	/// The card this row shows. Every display and button step reads it, so initCharListObject has
	/// to run before spriteLoader or buttonFunc.
	/// </summary>
	Constains.cardStruct cardData;
	Vector3 originPosition;
	/// <summary>
	/// Tier slot objects made by setTierObject, kept so the next call can destroy them.
	/// </summary>
	List<GameObject> tierList;

	/// <summary>
	/// Holds the multi-select mark. changeChecked flips it only when the produce screen accepts the
	/// change.
	/// </summary>
	bool ischecked = false;
    [HideInInspector]
    public bool selected = false;

    public SpriteRenderer rarityObject;
    public Sprite[] raritySprites;

	/// <summary>
	/// Hides every badge overlay up front; initCharListObject turns back on the ones that apply.
	/// </summary>
	protected override void Awake(){
        base.Awake();
		tierList = new List<GameObject>();
		inUnitObject.enabled = false;
		checkObject.enabled = false;
		isNewCard.enabled = false;
        lowMental.enabled = false;
        isSecretary.enabled = false;
        clickEffect = false;
	}
	
	protected override void Start () {	
        base.Start();
	}
	
	protected override void Update () {
        base.Update();
        // Rows build their sprites only when y is between -400 and 400, both ends excluded, so
        // offscreen rows in a long list skip the asset bundle lookups until they scroll near.
        if (objectLoaded && !spriteLoaded)
        {
            if (transform.position.y < 400.0f)
            {
                if (transform.position.y > -400.0f)
                {
                    spriteLoader();
                }
            }
        }
	}

    /// <summary>
    /// The icon name is card_id followed by a suffix: "s" for special cards, then "_m" when mental
    /// is 30 or less. For example, special card 1002 with mental 20 gives "1002s_m_icon", and plain
    /// card 1002 with mental 50 gives "1002_icon".
    /// </summary>
    public void spriteLoader(){
        AssetBundle tempCharicon = GM.getAssetBundle("charicon.unity3d");
        if (cardData.mental <= 30)
        {
            if (cardData.is_special)
                iconObject.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(tempCharicon, cardData.card_id + "s_m_icon");
            else
                iconObject.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(tempCharicon, cardData.card_id + "_m_icon");
                // This sits outside the inner if/else, so the low-mental badge turns on for every
                // card with mental at or below 30, special or not.
                lowMental.enabled = true;
        }
        else
        {
            if (cardData.is_special)
                iconObject.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(tempCharicon, cardData.card_id + "s_icon");
            else
                iconObject.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(tempCharicon, cardData.card_id + "_icon");
        }
        
        levelNumber.setNumberSprite(cardData.level);
        costNumber.setNumberSprite(cardData.cost);
        talentNumber.setNumberSprite(cardData.talent);
        passionNumber.setNumberSprite(cardData.passion);
        visualNumber.setNumberSprite(cardData.visual);
        mentalNumber.setNumberSprite(cardData.mental);
        // The tier points needed double with each tier. Tier 1 needs 1 and tier 3 needs 4, so a
        // card at tier 3 with 2 points shows a half-full gauge.
        float maxTierPoint = Mathf.Pow(2, cardData.tier - 1);
        gaugeControl(tierGauge, cardData.tier_point, maxTierPoint);
        gaugeControl(expGauge, cardData.exp, cardData.nextExp);
        setTierObject(cardData.tier, cardData.tier_upper_bound);

        // Rarity is a string. "1" to "3" select raritySprites 0 to 2, and any other value hides
        // the rarity icon.
        switch (cardData.rarity)
        {
            case "1":
                rarityObject.sprite = raritySprites[0];
                rarityObject.enabled = true;
                break;
            case "2":
                rarityObject.sprite = raritySprites[1];
                rarityObject.enabled = true;
                break;
            case "3":
                rarityObject.sprite = raritySprites[2];
                rarityObject.enabled = true;
                break;
            default:
                rarityObject.enabled = false;
                break;
        }


        spriteLoaded = true;
        
	}

    /// <summary>
    /// Resets the overlays, then shows the new-card badge on a first scout and the secretary badge
    /// when the user's secretary_card matches. A card in any unit shows the in-unit badge and hides
    /// the new badge. Clearing spriteLoaded makes Update rebuild the sprites for the new card.
    /// </summary>
    public IEnumerator initCharListObject(Constains.cardStruct character)
    {

        inUnitObject.enabled = false;
        checkObject.enabled = false;
        isNewCard.enabled = false;
        lowMental.enabled = false;
        isSecretary.enabled = false;


        cardData = character;
        spriteLoaded = false;
        // unit_member_select later turns this id text back into a number with int.Parse.
        menuFuncValue = cardData.id.ToString();
        originPosition = tierSpot.position;

        nameText.text = cardData.character_name;

        if (cardData.firstScout)
        {
            isNewCard.enabled = true;
        }

        if (GM.GM.User.secretary_card == cardData.id)
        {
            isSecretary.enabled = true;
        }

        if (checkInUnit())
        {
            inUnitObject.enabled = true;
            isNewCard.enabled = false;
        }
        objectLoaded = true;
        yield return null;
	}

    private void gaugeControl(Transform gauge, float currentValue, float maxValue){

		// Scales only x, by the filled fraction clamped to 0..1. Exp 30 out of nextExp 120 gives
		// 0.25, and values past the maximum show a full bar.
		gauge.localScale = new Vector3(Mathf.Clamp(currentValue / maxValue, 0, 1), 1, 1);
	}
	
    /// <summary>
    /// Creates maxTierNum slots under tierSpot, 12 units apart, and gives the first tierNum of them
    /// the full sprite. Tier 2 with a bound of 4 gives two full slots followed by two blank ones.
    /// </summary>
    private void setTierObject(int tierNum, int maxTierNum){
		GameObject obj;

		// Slots from an earlier call are destroyed first so that a rebuild does not stack copies
		// on screen.
		if(tierList.Count > 0){
			foreach(GameObject tempTier in tierList){
				DestroyObject(tempTier);
			}
		}

		for(int i=0; i<maxTierNum; i++){
            obj = Instantiate(tierPrefab) as GameObject;
			obj.transform.parent = tierSpot;
			obj.transform.localPosition = new Vector3(i*12, 0);
			tierList.Add(obj);
			if(i < tierNum){
				obj.GetComponent<SpriteRenderer>().sprite = tierFullSprite;
			}
			else{
				obj.GetComponent<SpriteRenderer>().sprite = tierBlankSprite;
			}
		}
	}
	
	/// <summary>
	/// Returns true when cardData.id appears as a value in any unit's memberList. A null UnitList
	/// gives false.
	/// </summary>
	public bool checkInUnit(){
        bool isIn = false;
        if (GM.GM.UnitList != null)
        {
            foreach (KeyValuePair<int, Constains.unitStruct> tempStruct in GM.GM.UnitList)
            {
                foreach (KeyValuePair<int, int> tempID in tempStruct.Value.memberList)
                {
                    if (tempID.Value == cardData.id)
                    {
                        isIn = true;
                    }
                }
            }
        }

        return isIn;
	}

	/// <summary>
	/// Unchecking always goes through. Checking happens only while the produce screen holds fewer
	/// than 10 checked ids, so an eleventh tap leaves the row unchecked. Both paths report the card
	/// to controlMultiChecking before flipping the flag.
	/// </summary>
	public void changeChecked(){
		if(ischecked){
			checkObject.sprite = uncheckedSprite;
            GameObject.Find("Produce").GetComponent<produce_core>().controlMultiChecking(cardData, false);
            ischecked = !ischecked;
		}
		else{
            if (GameObject.Find("Produce").GetComponent<produce_core>().characterCheckID.Count < 10){
                checkObject.sprite = checkedSprite;
                GameObject.Find("Produce").GetComponent<produce_core>().controlMultiChecking(cardData, true);
                ischecked = !ischecked;
            }
		}
	}
	/// <summary>
	/// Clears the mark on this row without telling the produce screen.
	/// </summary>
	public void setCheck(){
		checkObject.sprite = uncheckedSprite;
		ischecked = false;
	}
	

	public override IEnumerator buttonFunc()
	{
		// A menuFunc value that matches no case does nothing except yield once.
		switch(menuFunc){

            case "produce_select":
			    // The selection is stored in Gamedata before the produce screen receives the card.
			    GM.GM.Gamedata.now_select_card = cardData.id;
			    yield return StartCoroutine(GameObject.Find("Produce").GetComponent<produce_core>().selectCard (cardData));	
                break;

            case "produce_check":
			    changeChecked();
                break;

            case "office_secretary_select":
                GM.GM.Gamedata.now_select_secretary = cardData.id;
                yield return StartCoroutine(GameObject.Find("Office").GetComponent<office_secretary_core>().selectCard(cardData));
                break;

            case "unit_member_select":
                yield return StartCoroutine(GameObject.Find("Unit_core").GetComponent<unit_core>().insertMember(int.Parse(menuFuncValue)));
                break;
		}
        yield return null;
	}
	
	public void setButtonFunc(string buttonFunc){
		menuFunc = buttonFunc;
	}

	/// <summary>
	/// Any running tween is stopped and one frame is waited before moving. Selecting moves the row
	/// so x lands at parent x minus 20. From there, deselecting moves it by 20 - ((parent.x - 20) -
	/// x) = 20, which returns it to parent x. The collider stays off while the row is selected and
	/// comes back only after the 0.6 s wait, which is longer than the 0.5 s tween, so the row
	/// cannot be tapped mid-slide.
	/// </summary>
	public IEnumerator setSelectedMove(bool onoff){
        iTween.Stop (gameObject);
        yield return 0;
        if (onoff)
        {
            this.GetComponent<BoxCollider>().enabled = false;
            selected = true;
            var moveRange = -20 + (transform.parent.position.x)- transform.position.x;
            iTween.MoveBy(gameObject, new Vector3(moveRange, 0), 0.5f);
            yield return new WaitForSeconds(0.6f);
        }
        else
        {
            selected = false;
            var moveRange = 20 - ((transform.parent.position.x - 20) - transform.position.x);
            iTween.MoveBy(gameObject, new Vector3(moveRange, 0), 0.5f);
            yield return new WaitForSeconds(0.6f);
            this.GetComponent<BoxCollider>().enabled = true;
            
        }
	}
}
