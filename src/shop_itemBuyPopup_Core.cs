using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Item shop popup: lists the shop entries of one item (packs of different quantity and price),
/// one check button each, as vote_select_popup does. The accept button runs "shop_item_purchase"
/// with the checked entry's shop_item_id, so shop_core confirms, checks the balance and buys it.
/// </summary>
public class shop_itemBuyPopup_Core : CommonPopupCore {
	public GameObject[] selectButtons;	// shop_button "shop_item_buy_select", each with a child "check"
	public shop_itemObject_Number[] quantityNumbers;
	public shop_itemObject_Number[] priceNumbers;

	public void initItemBuyPopup(int itemId){
		List<Constains.itemStruct> entries = GM.GM.itemShopList.FindAll(x => x.item_id == itemId && x.onShop);
		entries.Sort((a, b) => a.quantity.CompareTo(b.quantity));
		initPopup(popupType.OK, "buy", entries[0].itemName + "\n" + entries[0].itemDesc, "shop_item_purchase", entries[0].shop_item_id.ToString());
		for(int i=0; i<selectButtons.Length; i++){
			selectButtons[i].SetActive(i < entries.Count);
			if(i < entries.Count){
				selectButtons[i].GetComponent<shop_button>().menuFuncValue = entries[i].shop_item_id.ToString();
				quantityNumbers[i].setNumberSprite(entries[i].quantity);
				priceNumbers[i].setNumberSprite(entries[i].price_type == "AC" ? entries[i].price_cash : entries[i].price_type == "GD" ? entries[i].price_gold : entries[i].price_etc);
			}
		}
		changeChecker(selectButtons[0].name, entries[0].shop_item_id.ToString());
	}

	public void changeChecker(string objectName, string itemID){
		foreach(GameObject button in selectButtons){
			button.transform.FindChild("check").GetComponent<SpriteRenderer>().enabled = (button.name == objectName);
		}
		buttonAccept.GetComponent<CommonPopupButton>().menuFuncValue = itemID;
	}
}
