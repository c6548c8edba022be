/*
 * Fills one row of the gift list. initGiftObject stores the gift, waits a frame, and then picks
 * the icon and quantity by gift type. It also sets the texts and puts the gift id into the
 * button's menuFuncValue for the claim. Icons are read from the shopitem and charicon bundles that
 * giftbox_core loads before creating rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class giftbox_object_core : MonoBehaviour {
public Sprite goldSprite;
public Sprite acSprite;
public SpriteRenderer icon;
public giftbox_button getButton;
public TextMesh nameText;
public TextMesh descText;
public TextMesh timeText;
public Common_reward_number quantity;

private GameManager GM;
private giftbox_core giftbox;
private Constains.giftStruct current;
private Constains.itemStruct item;

	// Use this for initialization
	void Awake () {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		giftbox = GameObject.Find("Giftbox").GetComponent<giftbox_core>();
		// Hidden until initGiftObject sets a sprite; it is shown again for any gift type,
		// including one that matches no case.
		icon.enabled = false;
	}
	
	public IEnumerator initGiftObject(Constains.giftStruct gift)
	{
		current = gift;
		quantity.setVisible(true);
		yield return null;
		// AC and GD use the inspector sprites and show the gift value as the number; IT and CA
		// read icons from bundles, and CA hides the number.
		switch(current.gift_type)
		{
			case "IT" :
			setItemIcon();
			break;
			case "AC" :
			icon.sprite = acSprite;
			quantity.setNumberSprite(current.gift,false);
			
			break;
			case "GD" :
			icon.sprite = goldSprite;
			quantity.setNumberSprite(current.gift,false);
			break;
			case "CA" :
			setCharIcon();
			quantity.setVisible(false);
			break;
		}
		icon.enabled = true;
		nameText.text = current.gift_name;
		descText.text = CommonFunc.wrapLine(descText.gameObject,current.gift_description,650,false);
		
		try
		{
		// createdTime is parsed as a number, converted by UnixTimeStampToDateTime and shown as
		// year-month-day hour:minute; if parsing fails, the raw string is shown.
		timeText.text = string.Format("{0:yyyy-MM-dd HH:mm}", CommonFunc.UnixTimeStampToDateTime(double.Parse(current.createdTime)));
		}
		catch
		{
		timeText.text = current.createdTime;	
		}
		getButton.menuFuncValue = gift.gift_id.ToString();
	}
	
	void setItemIcon()
	{
		AssetBundle ab = AssetBundleManager.getAssetBundle("shopitem.unity3d");
		// MA and DRES get fixed icons and no number. Other items look up the shop item by the gift
		// value; e.g. item_id 5 gives "ui_shop_icon_item_5", with that item's quantity shown.
		switch(current.item_type)
		{
			case "MA":
			icon.sprite = GM.getAssetBundleSprite(ab,"ui_shop_icon_item_album");
			quantity.setVisible(false);
			break;
			
			case "DRES":
			icon.sprite = GM.getAssetBundleSprite(ab,"ui_shop_icon_item_costume");
			quantity.setVisible(false);
			break;
			
			default:
			item = GM.GM.itemShopList.Find((Constains.itemStruct x) => x.shop_item_id == current.gift);
			icon.sprite = GM.getAssetBundleSprite(ab,"ui_shop_icon_item_"+item.item_id);
			quantity.setNumberSprite(item.quantity,true);
			break;
		}
	}
	
	void setCharIcon()
	{
		AssetBundle ab = GM.getAssetBundle("charicon.unity3d");
		// A character icon is named by the gift value plus "_icon".
		icon.sprite = GM.getAssetBundleSprite(ab,current.gift+"_icon");
	}
}
