/*
 * Fills one scout banner tile from a scoutListStruct and keeps its remaining-time readout up to
 * date. initScoutObject is the entry point, and it relies on GM and the sibling Scout_Button that
 * Awake caches. It sets the texts and the button's action, waits for the scout bundle before
 * reading the banner sprite, picks a cost icon and a layout by scout_type, and finally lets
 * setDescImage show coupon or bonus hints. Timed scouts start CalculateTime, which either shows a
 * day count once or ticks an HHMMSS readout every second through setRemainTime.
 */
using UnityEngine;
using System;
using System.Collections;

public class Scout_Object_core : MonoBehaviour
{
	protected GameManager GM;
	protected Scout_Button SButton;

	public Sprite normalBackPlate;
	public Sprite auditionBackPlate;
	public SpriteRenderer banner;
    public SpriteRenderer GPSImage;
    public SpriteRenderer GPSImageBG;
	public SpriteRenderer costImage;
    public SpriteRenderer couponDesc1;
    public SpriteRenderer couponDesc2;
    /// <summary>
    /// These are digit slots for the countdown, and setRemainTime writes one character per slot, so
    /// six are needed for the HHMMSS string.
    /// </summary>
    public SpriteRenderer [] remainTimeObject;

	public TextMesh textTitle;
	public TextMesh textDesc;

	/// <summary>
	/// setRemainTime indexes this by digit value, so it needs entries for 0 to 9.
	/// </summary>
	public Sprite[] numberSprite;
    public Sprite [] GPSStatusSprite;
	/// <summary>
	/// The order must match the cost-type switch: AC, SC, GD, AP and AS at indices 0 to 4.
	/// </summary>
	public Sprite [] costImageSprite;
    public Sprite[] descImageSprite;

	public Scout_numberControl costNumber;
    public Scout_numberControl bonusNumber;
    public Scout_numberControl ticketNumber;
    public Scout_numberControl continueNumber;
    public SpriteRenderer dayObject;
    public Scout_numberControl dayNumber;


	protected System.DateTime baseDate = new System.DateTime(1970, 1, 1, 0, 0, 0);
	private Constains.scoutListStruct scout;

	// Use this for initialization
	void Awake ()
	{
	    GM = GameObject.FindGameObjectWithTag ("GAMEMASTER").GetComponent <GameManager>();
		SButton = GetComponent<Scout_Button> ();
	}
	
	public IEnumerator initScoutObject(Constains.scoutListStruct inputData)
	{
		scout = inputData;
        name = "scout" + scout.scout_id;
		textTitle.text = scout.scout_title;
		textDesc.text = scout.scout_desc;
		// The default tap action opens the scout event, and setOrderdScoutObject overrides it for
		// ordered gacha tiles.
		SButton.menuFunc = "scout_select";
		SButton.menuFuncValue = scout.scout_id;

	    // The bundle must finish loading before getAssetBundleSprite can read the banner image
	    // from it.
	    yield return StartCoroutine(GM.loadAssetBundle("scout.unity3d"));

 
        banner.sprite = GM.getAssetBundleSprite("scout.unity3d", inputData.img_url);
		switch (scout.scout_cost_type)
		{
		case "AC":
			costImage.sprite = costImageSprite[0];
			break;
		case "SC":
			costImage.sprite = costImageSprite[1];
			break;
		case "GD":
				costImage.sprite = costImageSprite[2];
			break;
		case "AP":
			costImage.sprite = costImageSprite[3];
			break;
		case "AS":
			costImage.sprite = costImageSprite[4];
			break;
		// An unknown cost type hides the icon by making it fully transparent, yet the cost number
		// below is still drawn.
		default:
			costImage.color = new Color(1.0f, 1.0f, 1.0f,0);
			break;
		}
		costNumber.setNumberSprite(scout.scout_cost);
		switch (scout.scout_type)
		{
		case "normal" :
        case "event" :
			setNormalScoutObject();
			break;
         case "specific_area":
			setSpecificAreaScoutObject();
			break;
		case "ordered_gacha" :
        setOrderdScoutObject();
			break;
        // box_gacha gets no layout setup here, and only setDescImage acts on it.
        case "box_gacha" :
        
            break;
		}
        setDescImage();
        yield return null;
		
	}
	private void setNormalScoutObject()
	{
        GetComponent<SpriteRenderer>().sprite = normalBackPlate;
		// Normal and event tiles hide the GPS badge and every countdown part.
		GPSImage.color = new Color(1.0f, 1.0f, 1.0f,0);
		GPSImageBG.color = new Color(1.0f, 1.0f, 1.0f,0);
		foreach(SpriteRenderer remainTimeObjectsr in remainTimeObject)
		{
			remainTimeObjectsr.color = new Color(1.0f, 1.0f, 1.0f,0);
		}
		dayNumber.setVisible(false);
		dayObject.enabled =false;
	}
	private void setSpecificAreaScoutObject()
	{
		GetComponent <SpriteRenderer>().sprite = normalBackPlate;
        // The colour picks the GPS status sprite, so GPSStatusSprite needs at least three entries:
        // Green uses 2, Yellow uses 1 and anything else uses 0.
        switch (scout.color)
        {
            case "Green":
                GPSImage.sprite = GPSStatusSprite[2];
                break;
            case "Yellow":
                GPSImage.sprite = GPSStatusSprite[1];
                break;
            default:
                GPSImage.sprite = GPSStatusSprite[0];
                break;
        }


        // end_time is compared in milliseconds against CommonFunc's current Unix time, and zero
        // means no deadline, so the countdown parts are hidden.
        if (scout.end_time != 0)
		{
			StartCoroutine(CalculateTime(scout.end_time));
		}
		else
		{
			foreach(SpriteRenderer remainTimeObjectsr in remainTimeObject)
			{
				remainTimeObjectsr.color = new Color(1.0f, 1.0f, 1.0f,0);
			}
			dayNumber.setVisible(false);
			dayObject.enabled =false;
		}
	}
	private void setOrderdScoutObject()
	{
		GetComponent<SpriteRenderer>().sprite = auditionBackPlate;
		// Ordered gacha tiles switch the button to audition_select, so a tap calls the scout
		// core's audition selection instead of loading the event scene.
		SButton.menuFunc = "audition_select";
		SButton.menuFuncValue = scout.scout_id;
        GPSImage.color = new Color(1.0f,1.0f, 1.0f, 0);
		GPSImageBG.color = new Color(1.0f, 1.0f, 1.0f, 0);
		if(scout.end_time != 0)
		{
			StartCoroutine(CalculateTime(scout.end_time));
		}
		else
		{
			foreach(SpriteRenderer remainTimeObjectsr in remainTimeObject)
			{
				remainTimeObjectsr.color = new Color(1.0f, 1.0f, 1.0f,0);
			}
			dayNumber.setVisible(false);
			dayObject.enabled =false;
		}
	}

    private void setDescImage()
    {
        switch (scout.scout_type)
        {
            case "normal":
            case "event":
            case "specific_area":
                couponDesc2.enabled = false;
                bonusNumber.gameObject.SetActive(false);
                continueNumber.gameObject.SetActive(false);
                ticketNumber.gameObject.SetActive(false);
                couponDesc1.sprite = descImageSprite[0];
                if (scout.free > 0)
                {
                    couponDesc1.enabled = true;
                }
                else
                {
                    couponDesc1.enabled = false;
                }
                break;
            case "ordered_gacha":
            case "box_gacha":
                // A number of 1 shows the ticket count from the item whose effect equals this
                // scout_id, or hides the coupon parts when its quantity is zero. Any other number
                // shows the bonus and continue counts.
                if (scout.number == 1)
                {
                    Constains.itemStruct ticket = GM.GM.itemList.Find(x => x.effect == scout.scout_id);
                    bonusNumber.gameObject.SetActive(false);
                    continueNumber.gameObject.SetActive(false);
                    if (ticket.quantity > 0)
                    {
                        couponDesc1.sprite = descImageSprite[2];
                        couponDesc2.sprite = descImageSprite[3];
                        ticketNumber.setNumberSprite(ticket.quantity);
                    }
                    else
                    {
                        couponDesc1.enabled = false;
                        couponDesc2.enabled = false;
						ticketNumber.setVisible(false);
                    }
                }
                else
                {
                    couponDesc1.sprite = descImageSprite[1];
                    couponDesc2.sprite  = descImageSprite[4];
                    ticketNumber.gameObject.SetActive(false);
                    bonusNumber.setNumberSprite(scout.bonus);
                    // For example, number 11 with bonus 1 shows a bonus of 1 and a continue count
                    // of 10.
                    continueNumber.setNumberSprite(scout.number - scout.bonus);
                }
                break;
        }
    }

	protected void setRemainTime(string inputTime)
	{
		// Each character must be a digit: its value indexes numberSprite and its position indexes
		// remainTimeObject, so "010204" puts digit 1 in slot 1 and digit 4 in slot 5.
		for(int i = 0; i < inputTime.Length; i++)
		{
			remainTimeObject[i].sprite = numberSprite[int.Parse(inputTime[i].ToString())];
		}
	}
	private IEnumerator CalculateTime(long endtime)
	{
		// The remaining time is clamped at zero, so a past deadline counts as no time left instead
		// of a negative span.
		long millisecond = endtime - CommonFunc.GetCurrentUnixTimestampMillis();
		if(millisecond<0)
			millisecond = 0;
		TimeSpan time = TimeSpan.FromMilliseconds(millisecond);
		float hour = (float)time.TotalHours;
		// Over 24 hours shows a day count instead of a clock, set once with no later updates; 60
		// hours passes the float 2.5 to setNumberSprite. Exactly 24 hours takes the clock branch
		// and first shows 235959.
		if(hour > 24)
		{
			float day = hour/24;
			dayNumber.setNumberSprite(day);
			foreach(SpriteRenderer srNote in remainTimeObject)
			{
				srNote.color = new Color(1.0f, 1.0f, 1.0f,0);
			}
		}
		else
		{
			dayObject.enabled =false;
			dayNumber.setVisible(false);
			// The loop takes one second off before each display and then waits one second. For
			// example, 3,725,000 ms becomes 3,724,000 ms, which shows 010204.
			while(millisecond>=0)
			{
				millisecond-=1000;
				if(millisecond<0)
					millisecond=0;
				time = TimeSpan.FromMilliseconds(millisecond);
				setRemainTime(string.Format("{0:00}{1:00}{2:00}", time.Hours, time.Minutes, time.Seconds));
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
}
