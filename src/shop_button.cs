/*
 * Shop navigation button that acts on menuFunc: loadScene pushes scene_ plus menuFuncValue, back
 * shows the loading screen before popping the scene, and shop_item_buy_select passes this button's
 * name and value to the popup tagged Popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class shop_button : CommonButton {
	shop_core shop;

	protected override void Awake()
	{
		base.Awake();
		buttonSound = true;
	}

	protected override void Start()
	{
		base.Start();
		shop = GameObject.Find("Shop").GetComponent<shop_core>();
	}

	public override IEnumerator buttonFunc(){
		switch (menuFunc)
		{
			case "loadScene":
				GM.pushLoadScene("scene_" + menuFuncValue);
				break;
			case "back":
				GM.setLoadingScreen(true);
				GM.popLoadScene();
				break;
			case "shop_item_buy_select":
				GameObject.FindGameObjectWithTag("Popup").GetComponent<shop_itemBuyPopup_Core>().changeChecker(name, menuFuncValue);
				break;
		}


		yield return null;
	}
}
