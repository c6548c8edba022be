using UnityEngine;

/// <summary>
/// Coupon panel of the charge shops (a coupon adds its effect as a percent bonus to a prism or
/// gold pack), and event panel of the event shop.
/// </summary>
public class shop_coupon_Core : MonoBehaviour {
	public TextMesh titleText;
	public TextMesh descText;
	[HideInInspector]
	public Constains.couponStruct couponData;
	shop_core shop;
	GameManager GM;

	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		shop = GameObject.Find("Shop").GetComponent<shop_core>();
	}

	/// <summary>
	/// Takes the player's coupon for this shop's currency (AC in the prism shop, GD in the gold
	/// shop) and tells shop_core whether one can be used; the panel shows only when it can.
	/// </summary>
	public void setCouponInfo(){
		string type = (shop.sceneType == shop_core.SceneType.acshop) ? "AC" : "GD";
		shop.couponUsable = GM.GM.couponList != null && GM.GM.couponList.Exists(x => x.type == type);
		couponData = shop.couponUsable ? GM.GM.couponList.Find(x => x.type == type) : new Constains.couponStruct();
		gameObject.SetActive(shop.couponUsable);
		if(shop.couponUsable){
			titleText.text = couponData.effect + "%";
			descText.text = CommonFunc.wrapLine(descText.gameObject, couponData.coupon_description, 450, false);
		}
	}

	public void setEventInfo(){
		gameObject.SetActive(true);
		titleText.text = GM.GM.eventShop.title;
		descText.text = CommonFunc.wrapLine(descText.gameObject, GM.GM.eventShop.description, 450, false);
	}
}
