/*
 * Script-engine button that dispatches on its menuFunc string: it pushes or pops a scene, starts
 * skip playback once, or toggles auto playback on the ScriptEngine_Core found by name in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptEngine_Button : CommonButton {
	private ScriptEngine_Core SEC;

	protected override void Awake()
	{
		base.Awake();

		SEC = GameObject.Find("ScriptEngine").GetComponent<ScriptEngine_Core>();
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
			if( !SEC.isSkip ) {
				SEC.isSkip = true;
				StartCoroutine(SEC.skipPlay());
			}
			break;
		case "auto":
			if( !SEC.isAuto ) {
				SEC.isAuto = true;
				StartCoroutine(SEC.AutoPlay());
			} else {
				// Turning auto off only clears the flag; no coroutine is stopped here.
				SEC.isAuto = false;
			}
			break;
		}
		yield return null;
	}
}
