/*
 * Closes the tutorial popup through tutorialCore when the button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Quest_Game_Tutorial_Popup : CommonButton {

	public Quest_Game_core_tutorial tutorialCore;
	public override IEnumerator buttonFunc()
	{
		tutorialCore.tutorialPopupDestroy();
		yield return null;
	}
}
