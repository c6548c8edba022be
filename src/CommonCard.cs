/*
 * Base display for a card face: the image, level digits, tier pips, a mask overlay and a selection
 * frame. Each init method hides the blank image, clears the mask and selection, and starts
 * loadImage. loadImage loads an asset bundle named from the card id plus cardAssetNameAddon and
 * takes the sprite of the same name. Subclasses set cardAssetNameAddon before calling the base
 * init, because the load reads it when it starts. The image arrives when the coroutine finishes,
 * not when init returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static CommonFunc;

public class CommonCard : MonoBehaviour
{
    // 적용된 티어, 레벨에 따른 이미지
    public enum mask
    {
        none,
        white,
        black
    }

	public SpriteRenderer[] LevelObject;
    public SpriteRenderer[] TierObject;
    public SpriteRenderer BlankCardImage;
    public SpriteRenderer CardImageObject;

    public Sprite[] numberSprite;
    public Sprite[] tierSprite;

    public SpriteRenderer maskObject;
    public SpriteRenderer selectObject;
	public Sprite whiteMaskSprite;
	public Sprite blackMaskSprite;
	public Sprite selectCardSprite;
	protected mask maskSwitch;

    /// <summary>
    /// Empty by default, in which case the bundle and sprite name is the bare id.
    /// </summary>
    protected string cardAssetNameAddon = string.Empty;

    void Start() {
    }

    protected IEnumerator loadImage(string cardID)
    {
        GameManager GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        yield return StartCoroutine(GM.loadAssetBundle(cardID + cardAssetNameAddon));
        CardImageObject.sprite = GM.getAssetBundleSprite(cardID + cardAssetNameAddon);
    }

    public virtual void initCard(Constains.cardStruct cardData)
    {
        int digit_10 = Mathf.FloorToInt(cardData.level / 10f);
        int digit_1 = cardData.level % 10;

        BlankCardImage.enabled = false;
        setMask(mask.none);
        setSelect(false);
        StartCoroutine(loadImage(cardData.card_id.ToString()));

        // Level 37 puts 3 in LevelObject[1] and 7 in LevelObject[2]. Level 5 makes the tens slot
        // transparent rather than disabling it.
        if (Mathf.FloorToInt(cardData.level / 10f) == 0)
        {
            LevelObject[1].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
        else
        {
            LevelObject[1].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            LevelObject[1].sprite = numberSprite[Mathf.FloorToInt(cardData.level / 10f)];
        }
        LevelObject[2].sprite = numberSprite[(cardData.level % 10)];

        // Slots below tier get tierSprite[1], slots at or past tier_upper_bound turn transparent,
        // and slots in between keep their existing look. For example, tier 2 with a bound of 4 on
        // five slots gives slots 0-1 filled, 2-3 unchanged and 4 hidden.
        for (int i = 0; i < TierObject.Length; i++)
        {
            if (i < cardData.tier)
            {
                TierObject[i].sprite = tierSprite[1];
            }
            else if (i >= cardData.tier_upper_bound)
            {
                TierObject[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
        }
    }

    /// <summary>
    /// Album cards use the character's "01" card image and disable every level and tier object.
    /// </summary>
    public virtual void initAlbumCard(Constains.cardtreeStruct cardData) {
        BlankCardImage.enabled = false;
        setMask(mask.none);
        setSelect(false);
        StartCoroutine(loadImage(cardData.character_id + "01"));

        for (int i = 0; i < TierObject.Length; i++)
        {
            TierObject[i].enabled = false;
        }
        for (int i = 0; i < LevelObject.Length; i++)
        {
            LevelObject[i].enabled = false;
        }
    }

	/// <summary>
	/// Picks the small-image suffix itself from special, then hides the level and tier objects the
	/// same way album cards do.
	/// </summary>
	public virtual void initVoteNAuctionCard(string cardID, bool special=false){
        if(special)
            cardAssetNameAddon = "s_card_small.unity3d";
        else
            cardAssetNameAddon = "_card_small.unity3d";

		BlankCardImage.enabled = false;
		setMask(mask.none);
		setSelect(false);
        StartCoroutine(loadImage(cardID));
		
		for(int i=0; i<TierObject.Length; i++){
            TierObject[i].enabled = false;
		}
		for(int i=0; i<LevelObject.Length; i++){
            LevelObject[i].enabled = false;
		}
	}

    /// <summary>
    /// No image is loaded here; only the overlays and data objects are reset.
    /// </summary>
    public virtual void initItemCard() {
        BlankCardImage.enabled = false;
        setMask(mask.none);
        setSelect(false);
        for (int i = 0; i < TierObject.Length; i++)
        {
            TierObject[i].enabled = false;
        }
        for (int i = 0; i < LevelObject.Length; i++)
        {
            LevelObject[i].enabled = false;
        }
    }
	
	/// <summary>
	/// The chosen mask is also kept in maskSwitch so subclasses can read it.
	/// </summary>
	public virtual void setMask(mask inputMask){
		switch(inputMask){
		case mask.none:
			maskObject.enabled = false;
			break;
		case mask.black:
		    maskObject.sprite = blackMaskSprite;
			maskObject.enabled = true;
			break;
		case mask.white:
		    maskObject.sprite = whiteMaskSprite;
			maskObject.enabled = true;
			break;
		}
		maskSwitch = inputMask;
	}

    /// <summary>
    /// Keeps the white tint and changes only the alpha.
    /// </summary>
    public virtual void setMaskAlpha(float alPha) {
        maskObject.color = new Color(1f, 1f, 1f, alPha);
    }

	public virtual void setSelect(bool v){
		bool t = true;
		bool f = false;
		if(v == f){
			selectObject.enabled = false;
        }
		else if (v == t){
			selectObject.enabled = true;
		}
	}

    /// <summary>
    /// Disables every tier and level renderer whatever v is.
    /// </summary>
    public virtual void setDataVisible(bool v) {
        for (int i = 0; i < TierObject.Length; i++)
        {
            TierObject[i].enabled = false;
        }
        for (int i = 0; i < LevelObject.Length; i++)
        {
            LevelObject[i].enabled = false;
        }
    }
}
