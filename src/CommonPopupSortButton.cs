/*
 * Handles the sort popup's buttons. "select_sort_type" opens the option list and marks this button
 * as the slot being changed. "sort_type_select" closes the list and stores menuFuncValue, parsed
 * as an int, as that slot's sort type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonPopupSortButton : CommonButton {
	CommonPopupCore popup;
	protected override void Awake(){
		base.Awake ();
		popup = GameObject.FindGameObjectWithTag ("Popup").GetComponent<CommonPopupCore> ();
	}
	
	public override IEnumerator buttonFunc(){
		if(menuFunc == "None" || menuFunc == "0" || menuFunc == null){
			DestroyObject (GameObject.FindGameObjectWithTag("Popup"));
		}else{
			switch(menuFunc){
				case "select_sort_type":
					GameObject.FindGameObjectWithTag ("Popup").GetComponent<Common_SortPopup_Core> ().showSelection (true, gameObject);
					break;
				case "sort_type_select":
					GameObject.FindGameObjectWithTag ("Popup").GetComponent<Common_SortPopup_Core> ().showSelection (false);
					// menuFuncValue must be an integer string, and the popup must already hold a
					// selected slot from an earlier select_sort_type press.
					GameObject.FindGameObjectWithTag ("Popup").GetComponent<Common_SortPopup_Core> ().setSelectedSortType (int.Parse(menuFuncValue));
					break;
			}
		}
		yield return null;
	}
}
