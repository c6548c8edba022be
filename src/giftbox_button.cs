using UnityEngine;
using System.Collections;

/// <summary>
/// Claim button of the gift box: menuFuncValue holds the gift id ("0" takes every gift).
/// </summary>
public class giftbox_button : CommonButton {
	giftbox_core giftbox;

	protected override void Awake(){
		base.Awake();
		buttonSound = true;
		giftbox = GameObject.Find("Giftbox").GetComponent<giftbox_core>();
	}

	public override IEnumerator buttonFunc(){
		switch(menuFunc){
			case "loadScene":
				GM.pushLoadScene("scene_" + menuFuncValue);
				break;
			case "back":
				GM.setLoadingScreen(true);
				GM.popLoadScene();
				break;
			case "giftbox_get_all":
				// Run on the gift box, since the rows and this button are rebuilt after the claim.
				giftbox.StartCoroutine(giftbox.doGetGift("0"));
				break;
			default:
				giftbox.StartCoroutine(giftbox.doGetGift(menuFuncValue));
				break;
		}
		yield return null;
	}
}
