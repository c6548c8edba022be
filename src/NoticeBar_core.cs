using UnityEngine;
using System.Collections;

/// <summary>
/// The status bar over the scenes (object "NoticeBar", GM.NoticeBar): the user's level, AP, SC,
/// gold and prisms on its TextMesh children "Level", "AP", "SC", "Gold" and "Prism", and the
/// AP/SC and prism charge popups.
/// </summary>
public class NoticeBar_core : MonoBehaviour {
	public GameObject pointChargePopup;		// CommonPointChargePopup prefab
	public GameObject acChargePopup;		// one CommonPopupButton per prism pack, menuFuncValue = pack number 1 to 6
	[HideInInspector]
	public bool canCharge = true;			// off while a scene must not open charge popups

	private GameManager GM;

	void Awake() {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
	}

	public void setNoticeBar(Constains.user userData) {
		setText("Level", userData.level.ToString());
		setText("AP", userData.ap + "/" + userData.maxap);
		setText("SC", userData.sc + "/" + userData.maxsc);
		setText("Gold", userData.gold.ToString());
		setText("Prism", userData.amusement_coin.ToString());
	}

	void setText(string childName, string text) {
		Transform child = transform.Find(childName);
		if(child != null) {
			child.GetComponent<TextMesh>().text = text;
		}
	}

	// Called before a scene loads: full-screen scenes keep the bar above the screen, as the login
	// does; the others show it at the top, as the main scene does.
	public void changeLevelObjectPosition(string sceneName) {
		bool hide = sceneName == "scene_Login" || sceneName == "scene_Logo" || sceneName == "scene_Intro"
			|| sceneName == "scene_ScriptEngine" || sceneName == "scene_Scout_event" || sceneName.StartsWith("scene_Quest_Game");
		transform.localPosition = new Vector3(-568f, hide ? 380f : 320f, -20f);
	}

	public void showPointChargePopup(string pointType) {
		if(!canCharge) {
			return;
		}
		GameObject popupObject = Instantiate(pointChargePopup) as GameObject;
		StartCoroutine(popupObject.GetComponent<CommonPointChargePopup>().initPointChargePopup(pointType == "SC" ? 4 : 1, pointType));
	}

	// Uses an owned AP/SC item (by item_id).
	public void doPointCharge(string itemID) {
		StartCoroutine(pointCharge(Constains.networkType.postUseItem, itemID, null));
	}

	// Buys an AP/SC item (by shop_item_id) and uses it at once; check asks first.
	public void doPointBuynUse(string shopItemID, bool check) {
		Constains.itemStruct item = GM.GM.itemShopList.Find(x => x.shop_item_id.ToString() == shopItemID);
		int price = item.price_type == "AC" ? item.price_cash : item.price_type == "GD" ? item.price_gold : item.price_etc;
		if(check) {
			showPopup(StringManager.getString("topbar_6", new string[]{item.itemName, price.ToString()}), "common_point_buy_n_use_checked", shopItemID);
		} else if(item.price_type == "AC" && GM.GM.User.amusement_coin < price) {
			showPopup(StringManager.getString("common_0"), "common_ac_charge_popup", null);
		} else if(item.price_type == "GD" && GM.GM.User.gold < price) {
			showPopup(StringManager.getString("common_1"), null, null);
		} else {
			StartCoroutine(pointCharge(Constains.networkType.postBuyNUseItem, shopItemID));
		}
	}

	// The bar shows the new values itself: GM.network refreshes it after every success.
	IEnumerator pointCharge(Constains.networkType netType, params string[] value) {
		yield return StartCoroutine(GM.network(netType, value));
		if(!GM.getNetworkError()) {
			showPopup(StringManager.getString("store_4"), null, null);
		}
	}

	// The prism packs; with an AC coupon a pack asks whether to use it.
	public IEnumerator showACChargePopup() {
		if(!canCharge) {
			yield break;
		}
		yield return StartCoroutine(GM.network(Constains.networkType.getCoupons));
		bool coupon = !GM.getNetworkError() && GM.GM.couponList != null && GM.GM.couponList.Exists(x => x.type == "AC" && x.qty > 0);
		GameObject popupObject = Instantiate(acChargePopup) as GameObject;
		foreach(CommonPopupButton button in popupObject.GetComponentsInChildren<CommonPopupButton>()) {
			if(coupon && button.menuFunc == "common_ac_charge_popup_ok") {
				button.menuFunc = "common_ac_charge_popup_coupon";
			}
		}
	}

	public void acCharge(string packID, bool coupon) {
		GM.selectPayItem(packID, coupon);
	}

	// As in the prism shop: OK buys with the coupon, cancel buys the same pack without it.
	public void checkCouponUsePopup(string packID) {
		Constains.couponStruct coupon = GM.GM.couponList.Find(x => x.type == "AC");
		int bonus = (int)(Constains.cashAmount[int.Parse(packID) - 1] * (coupon.effect / 100.0f));
		GameObject popupObject = showPopup(StringManager.getString("store_7", new string[]{bonus.ToString()}), "common_ac_charge_popup_coupon_ok", packID);
		CommonPopupButton cancel = popupObject.GetComponent<CommonPopupCore>().buttonCancel.GetComponent<CommonPopupButton>();
		cancel.menuFunc = "common_ac_charge_popup_ok";
		cancel.menuFuncValue = packID;
	}

	GameObject showPopup(string contents, string function, string functionValue) {
		GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
		popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", contents, function, functionValue);
		return popupObject;
	}
}
