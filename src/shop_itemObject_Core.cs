using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One tile of the item shop, the item inventory or the gold/prism charge shops. The tile is named
/// by item_id so shop_core can find it again, and a tap opens the matching popup of shop_core.
/// </summary>
public class shop_itemObject_Core : CommonButton {
	public enum ItemObjectType {shopItem, chargeItem}
	public ItemObjectType itemType;
	public TextMesh itemNameText;
	public TextMesh itemDescText;
	public SpriteRenderer icon;
	public SpriteRenderer costType;
	public List<Sprite> costTypes;	// AC, GD, AS
	public shop_itemObject_Number priceNumber;
	public shop_itemObject_Number amountNumber;
	public CommonACChargeNumber chargeNumber;	// a prism pack's store price
	Constains.itemStruct itemData;
	shop_core shop;

	protected override void Awake(){
		base.Awake();
		clickEffect = false;
		shop = GameObject.Find("Shop").GetComponent<shop_core>();
	}

	public IEnumerator initItemObject(Constains.itemStruct item){
		yield return null;
		itemData = item;
		name = item.item_id.ToString();
		itemNameText.text = item.itemName;
		itemDescText.text = item.itemDesc2;
		menuFunc = "shop_item_select";
		// showItemPopup looks the entry up by a different key in each shop.
		switch(shop.sceneType){
			case shop_core.SceneType.acshop:
				menuFuncValue = item.itemDesc;
				break;
			case shop_core.SceneType.goldshop:
				menuFuncValue = item.shop_item_id.ToString();
				break;
			default:
				menuFuncValue = item.item_id.ToString();
				break;
		}
		if(item.type == "NAME"){
			menuFunc = "shop_name_change";
			menuFuncValue = item.shop_item_id.ToString();
		}
		if(itemType != ItemObjectType.chargeItem){
			icon.sprite = GM.getAssetBundleSprite("shopitem.unity3d", "ui_shop_card_item_" + item.item_id);
			changeQuantity(GM.GM.itemList.Find(x => x.item_id == item.item_id));
		}else{
			amountNumber.gameObject.SetActive(false);
			int[] prices = (GM.region == Constains.regionCode.JP) ? Constains.cashPriceYen : Constains.cashPriceWon;
			chargeNumber.setNumberSprite(prices[item.item_id-1], GM.region);
		}
		// Prices show in the shops only; prism packs (MONEY) draw their store price above instead.
		string priceType = (shop.sceneType == shop_core.SceneType.iteminventory) ? string.Empty : item.price_type;
		costType.enabled = true;
		switch(priceType){
			case "AC":
				costType.sprite = costTypes[0];
				priceNumber.setNumberSprite(item.price_cash);
				break;
			case "GD":
				costType.sprite = costTypes[1];
				priceNumber.setNumberSprite(item.price_gold);
				break;
			case "AS":
				costType.sprite = costTypes[2];
				priceNumber.setNumberSprite(item.price_etc);
				break;
			default:
				costType.enabled = false;
				priceNumber.setVisible(false);
				break;
		}
	}

	/// <summary>
	/// Shows the count the player owns of this item.
	/// </summary>
	public void changeQuantity(Constains.itemStruct item){
		amountNumber.setNumberSprite(item.quantity);
	}

	public override IEnumerator buttonFunc(){
		switch(menuFunc){
			case "shop_item_select":
				shop.showItemPopup(menuFuncValue);
				break;
			case "shop_name_change":
				shop.showNameChangePopup(menuFuncValue);
				break;
		}
		yield return null;
	}
}
