using UnityEngine;
using System.Collections;

/// <summary>
/// The unit screen's save and cancel buttons (unitButton_save in the tutorial), which
/// unit_button_control slides in while the edited units differ from the saved ones, and its back button.
/// </summary>
public class unit_button : CommonButton {

	private unit_core unit;

	protected override void Awake() {
		base.Awake();
		unit = GameObject.Find("Unit_core").GetComponent<unit_core>();
		buttonSound = true;
	}

	public override IEnumerator buttonFunc() {
		switch(menuFunc) {
			case "unit_save":
				yield return StartCoroutine(unit.saveUnitList());
				if(GM.tutorial) GM.TM.loadScene();
				break;
			case "unit_cancel":
				yield return StartCoroutine(unit.cancelUnitListEdit());
				break;
			case "back":
				GM.setLoadingScreen(true);
				GM.popLoadScene();
				break;
		}
		yield return null;
	}
}
