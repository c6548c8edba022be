using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tutorial's script engine (tutorialScriptEnginePrefab). tutorialManager instantiates it for
/// each talk phase and starts initTutorialEngine("tutorialStart.xml", scene); the engine plays
/// that scene and destroys itself, which lets tutorialManager move on to the next phase.
/// </summary>
public class tutorialEngineAddon : ScriptEngineAddon {

	protected override IEnumerator playStart(){
		yield break;
	}

	public IEnumerator initTutorialEngine(string xmlName, string sceneName){
		// Started right after Instantiate, before Start has made the queues.
		while(scriptLineQueue == null){
			yield return null;
		}
		yield return StartCoroutine(playScript(xmlName, sceneName));
	}

	/// <summary>
	/// After the tutorial skip (phase end) the tutorial is ended here, which logs in, moves to the
	/// main scene and then destroys this engine.
	/// </summary>
	public override void closeEngine(){
		stopEngine();
		if(GM.TM.nowPhase == tutorialManager.phase.end){
			GM.TM.endTutorial(gameObject);
		}else{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Tutorial characters are still images.
	/// </summary>
	protected override IEnumerator LoadCharAssetBundle(string target, string assetName, string body, string face, int ABver){
		if(!scriptCharacterList.ContainsKey(target)){
			yield return StartCoroutine(addCharacter(target, assetName, 0, .3f));
		}
		yield return StartCoroutine(LoadCharAssetInTutorial(target, assetName, body, face, ABver));
	}

	/// <summary>
	/// SetHitBlocker: target names the one object left touchable, startX/startY/endX/endY the
	/// rectangle left open; with neither, every blocker is removed.
	/// </summary>
	protected override IEnumerator readScriptFuncSetHitBlocker(List<Constains.scriptElement> readData = null){
		string target = null;
		float[] rect = null;
		foreach(Constains.scriptElement element in readData){
			switch(element.name){
				case Constains.scriptElement.scriptEleName.target:
					target = element.value;
					break;
				case Constains.scriptElement.scriptEleName.startX:
				case Constains.scriptElement.scriptEleName.startY:
				case Constains.scriptElement.scriptEleName.endX:
				case Constains.scriptElement.scriptEleName.endY:
					if(rect == null){
						rect = new float[4];
					}
					rect[(int)element.name - (int)Constains.scriptElement.scriptEleName.startX] = float.Parse(element.value);
					break;
			}
		}
		if(target != null){
			GM.TM.setHitBlocker(target);
		}else if(rect != null){
			GM.TM.setHitBlocker(rect[0], rect[1], rect[2], rect[3]);
		}else{
			GM.TM.setHitBlocker(false, string.Empty);
		}
		yield return null;
	}

	/// <summary>
	/// The tutorial's choice buttons carry tutorial_SelectButton.
	/// </summary>
	protected override void showSelect(string select1Text, string select1Script, string select2Text, string select2Script, bool isFile, string selectOption){
		setSelectButton(transformSelect1, select1Text, select1Script, isFile);
		setSelectButton(transformSelect2, select2Text, select2Script, isFile);
		screenMaskBlack.GetComponent<SpriteRenderer>().enabled = true;
		transformSelect1.GetComponent<SmoothMove>().moveToPosition(transform.position.x - 370, transform.position.y);
		transformSelect2.GetComponent<SmoothMove>().moveToPosition(transform.position.x + 370, transform.position.y);
	}

	void setSelectButton(Transform button, string text, string script, bool isFile){
		button.FindChild("SelectText").GetComponent<TextMesh>().text = CommonFunc.wrapLine(button.FindChild("SelectText").gameObject, text, 750 / 2, false, 1.0f);
		button.GetComponent<tutorial_SelectButton>().scriptTarget = script;
		button.GetComponent<tutorial_SelectButton>().type = isFile ? tutorial_SelectButton.nextScriptType.File : tutorial_SelectButton.nextScriptType.Scene;
		button.GetComponent<BoxCollider>().enabled = true;
	}
}
