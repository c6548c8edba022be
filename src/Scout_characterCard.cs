/*
 * Turns a card tile on the scout result screen into a toggle. Each tap flips its checked state,
 * swaps the check sprite and tells Scout_result_core to select or deselect the card named by
 * menuFuncValue for ejection. Awake starts the tile unchecked, with the check and new-card marks
 * hidden and its collider off, so taps register only after other code enables the collider.
 */
using UnityEngine;
using System.Collections;

public class Scout_characterCard : CommonButton
{
    private Scout_result_core result;

    public Sprite checkONSprite;
    public Sprite checkOFFSprite;
    public SpriteRenderer checker;
	public SpriteRenderer newCard;


    private bool ischeck;
    
    protected override void Awake()
    {
        base.Awake();
        result =GameObject.Find("Scout").GetComponent<Scout_result_core>();

        clickEffect = false;
		ischeck = false;
        checkerVisible(false);
		newCardVisible(false);

        GetComponent<BoxCollider>().enabled = false;
    }

    protected override void Start()
    {
        base.Start();
    }


    public override IEnumerator buttonFunc()
    {
        yield return null;
        changeCheck();
    }

    public void checkerVisible(bool onoff)
    {
        checker.enabled = onoff;
    }
	public void newCardVisible(bool onoff)
	{
		newCard.enabled = onoff;
	}

    public void changeCheck()
    {
        // The result core is told before the flag flips, so the bool it receives is the new
        // checked state.
        if(ischeck==true)
        {
            result.selectEjectCard(false, menuFuncValue);
			checker.sprite= checkOFFSprite;
        }
        else
        {
			result.selectEjectCard(true,menuFuncValue);
			checker.sprite = checkONSprite;
        }

        ischeck = !ischeck;
    }
}
