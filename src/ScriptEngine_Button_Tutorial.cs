/*
 * Tutorial variant of the script button: the same scene, back, skip and auto actions, but on the
 * TEA addon field, plus a tutorialSkip action that opens a confirmation popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptEngine_Button_Tutorial : CommonButton {
	public tutorialEngineAddon TEA;

	protected override void Awake()
	{
		base.Awake();
		
		buttonSound = true;	//ボタン音有り
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	//押した時の処理　オーバーライド
	public override IEnumerator buttonFunc() {
		switch( menuFunc ) {
		case "loadScene":
			GM.pushLoadScene("scene_"+menuFuncValue);
			break;
		case "back":
			GM.setLoadingScreen(true);
			GM.popLoadScene();
			break;
			
		case "skip":
			if( !TEA.isSkip ) {
				TEA.isSkip = true;
				StartCoroutine(TEA.skipPlay());
			}
			break;
		case "auto":
			if( !TEA.isAuto ) {
				TEA.isAuto = true;
				StartCoroutine(TEA.AutoPlay());
			} else {
				// Clearing the flag is the only effect of pressing auto a second time.
				TEA.isAuto = false;
			}
			break;

		case "tutorialSkip":
			GameObject skipPopup = (GameObject)Instantiate(GM.popupPrefab);
			// The popup is placed at the addon's position, 25 units lower in z, and given no
			// title.
			skipPopup.transform.position = TEA.transform.position + new Vector3(0,0,-25);

			skipPopup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,
			                                               string.Empty,
			                                               StringManager.getString("tutorial_0"),
			                                               "tutorialSkip");
			break;
		}
		yield return null;
	}
}
