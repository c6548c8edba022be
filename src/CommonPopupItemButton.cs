/*
 * A charge-item button that shows either a use count or a buy count. setNumber keeps one display
 * active and records the matching point action string. buttonFunc passes that string, with the
 * button's name and menuFuncValue, to CommonPointChargePopup.changeChecker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonPopupItemButton : CommonButton {
	CommonPopupCore popup;
	public GameObject useObject;
	public GameObject buyObject;
	public CommonPopupItemButtonNumber useNumber;
	public CommonPopupItemButtonNumber buyNumber;
	/// <summary>
	/// Stays empty until setNumber runs.
	/// </summary>
	private string buyorUse = string.Empty;
	protected override void Awake(){
		base.Awake ();
		popup = GameObject.FindGameObjectWithTag ("Popup").GetComponent<CommonPopupCore> ();
	}
	
	public override IEnumerator buttonFunc(){
		if(menuFunc == "None" || menuFunc == "0" || menuFunc == null){
			DestroyObject (GameObject.FindGameObjectWithTag("Popup"));
		}else{
			switch(menuFunc){
				case "select_charge_item":
					popup.GetComponent<CommonPointChargePopup>().changeChecker (name, menuFuncValue, buyorUse);
					break;

			}
		}
		yield return null;
	}

	public void setNumber(float number, bool usebuy){
		// True keeps the use display and selects common_point_charge; false keeps the buy display
		// and selects common_point_buy_n_use.
		if(usebuy){
			buyObject.SetActive(false);
			useNumber.setNumberSprite(number);
			buyorUse = "common_point_charge";
		}else{
			useObject.SetActive(false);
			buyNumber.setNumberSprite(number);
			buyorUse = "common_point_buy_n_use";
		}
	}

	public void setVisible(bool onoff){
		buyObject.SetActive(onoff);
		useObject.SetActive(onoff);
	}
}
