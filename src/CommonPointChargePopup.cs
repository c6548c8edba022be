using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Popup to refill AP or SC: one item button per owned item of that type (use it), then per item
/// of that type on sale (buy and use it). Choosing one arms OK with that action.
/// </summary>
public class CommonPointChargePopup : CommonPopupCore {
	public CommonPopupItemButton[] itemButtons;
	public SpriteRenderer checker;		// mark over the chosen item

	/// <summary>
	/// sdFace is the secretary face (GM.SDPopupSprites index) shown; the wait lets Start show the
	/// default face first.
	/// </summary>
	public IEnumerator initPointChargePopup(int sdFace, string pointType) {
		yield return null;
		initPopup(popupType.OK, "warning", StringManager.getString(pointType == "SC" ? "common_4" : "common_3"));
		if(sdFace < GM.SDPopupSprites.Length && GM.SDPopupSprites[sdFace]) {
			secretaryImage.sprite = GM.SDPopupSprites[sdFace];
			secretaryImage.enabled = true;
		}
		if(checker) {
			checker.enabled = false;
		}

		List<Constains.itemStruct> owned = GM.GM.itemList.FindAll(x => x.type == pointType && x.quantity > 0);
		List<Constains.itemStruct> onSale = GM.GM.itemShopList.FindAll(x => x.type == pointType && x.onShop);
		for(int i = 0; i < itemButtons.Length; i++) {
			itemButtons[i].menuFunc = "select_charge_item";
			if(i < owned.Count) {
				itemButtons[i].setNumber(owned[i].quantity, true);
				itemButtons[i].menuFuncValue = owned[i].item_id.ToString();
			} else if(i - owned.Count < onSale.Count) {
				Constains.itemStruct item = onSale[i - owned.Count];
				itemButtons[i].setNumber(item.price_type == "AC" ? item.price_cash : item.price_type == "GD" ? item.price_gold : item.price_etc, false);
				itemButtons[i].menuFuncValue = item.shop_item_id.ToString();
			} else {
				itemButtons[i].gameObject.SetActive(false);
			}
		}
	}

	// mode is "common_point_charge" (use the owned item) or "common_point_buy_n_use".
	public void changeChecker(string objName, string value, string mode) {
		CommonPopupItemButton selected = System.Array.Find(itemButtons, x => x.name == objName);
		if(checker && selected) {
			checker.transform.position = new Vector3(selected.transform.position.x, selected.transform.position.y, checker.transform.position.z);
			checker.enabled = true;
		}
		CommonPopupButton accept = buttonAccept.GetComponent<CommonPopupButton>();
		accept.menuFunc = mode;
		accept.menuFuncValue = value;
	}
}
