using UnityEngine;

/// <summary>
/// Rename popup of the item shop: the name is typed in a text field, and OK runs
/// "shop_namechange", which has shop_core.nameChange check it and buy the rename item.
/// </summary>
public class shop_nameChangePopup : CommonPopupCore {
	bool loaded;

	protected override void OnGUI(){
		if(loaded){
			popupStyle.fontSize = CommonFunc.calcFontSize(23);
			popupInputText = GUI.TextField(popupInputTextRect, popupInputText, 15, popupStyle);
		}
	}

	public void initNameChangePopup(string itemID){
		Constains.itemStruct item = GM.GM.itemShopList.Find(x => x.shop_item_id.ToString() == itemID);
		initPopup(popupType.InputText, "namechange", item.itemDesc, "shop_namechange", itemID);
		loaded = true;
	}
}
