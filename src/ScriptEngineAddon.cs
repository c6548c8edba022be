using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Script engine put over another scene (album replays, level and rank-up events): it plays the
/// scene GM.GM.Gamedata.now_script_id of the file loadXMLName, then marks that event seen and
/// destroys itself; its callers wait until the object is gone.
/// </summary>
public class ScriptEngineAddon : ScriptEngine_Core {

	protected override IEnumerator Start(){
		// As a module the base Start only makes the queues and starts the line controller.
		isModule = true;
		yield return StartCoroutine(base.Start());
		yield return StartCoroutine(playStart());
	}

	protected virtual IEnumerator playStart(){
		yield return StartCoroutine(playScript(GM.GM.Gamedata.loadXMLName, GM.GM.Gamedata.now_script_id));
		GM.setLoadingScreen(false);
	}

	/// <summary>
	/// Loads the file and starts at the scene of that id; a file without it starts at its first
	/// scene, which leads there itself through MoveScene (now_script_id), as normalStart.xml does.
	/// </summary>
	protected IEnumerator playScript(string xmlName, string sceneName){
		yield return StartCoroutine(GM.loadAssetBundle("script.unity3d"));
		GM.GM.Gamedata.now_script_id = sceneName;
		scriptDB = GetComponent<ScriptEngine_XML_Loader>().XMLReadFile(xmlName);
		scriptDB.scriptName = xmlName;
		scriptCharacterList = new Dictionary<string, Constains.scriptCharacterList>();
		assetBundleList = new List<Constains.assetBundleListStruct>();
		loadedAssetBundleList = new List<AssetBundle>();
		SceneCount = Mathf.Max(0, scriptDB.Scene.FindIndex(x => x.id == sceneName));
		LineCount = 0;
		isSkip = false;
		isAuto = false;
		isSelect = false;
		isTextShow = false;
		isTextWindowOpen = false;
		nextXML = new Queue<string>();
		autoWaitTime = 1.0f;
		skipWaitTime = 0.03f;
		textShowTime = 0.02f;
		maxTextLength = 35;
		StartCoroutine(showTextWindow());
		scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
		currentState = State.Idle;
		NextState();
	}

	protected void stopEngine(){
		isAuto = false;
		isSkip = false;
		closeSelect();
		scriptFuncQueue.Clear();
		scriptLineQueue.Clear();
	}

	/// <summary>
	/// Scene ids start with the character id ("12_1"), under which GM.EM keeps the seen events.
	/// </summary>
	public override void closeEngine(){
		stopEngine();
		int characterID;
		if(int.TryParse(GM.GM.Gamedata.now_script_id.Split('_')[0], out characterID)){
			GM.EM.addSeenEvent(characterID, GM.GM.Gamedata.loadXMLName, GM.GM.Gamedata.now_script_id);
		}
		Destroy(gameObject);
	}
}
