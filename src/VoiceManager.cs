using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// Plays the characters' voices on the GAMEMASTER. A voice list in script.unity3d
/// (v_&lt;character_id&gt;.xml, tutorialVoice.xml) names each voice's clip and bundle:
/// &lt;voices&gt;&lt;voice name="V_Ctouch_1_01" file="V_Ctouch_1_01" bundle="V_Ctouch_1.unity3d" face="2"/&gt;&lt;/voices&gt;
/// face (optional) is the face the character makes with it; scene (optional) marks a voice
/// played on entering that scene. The character talks while its voice plays.
/// </summary>
public class VoiceManager : MonoBehaviour {
	struct voiceEntry {
		public string file;
		public string bundle;
		public string scene;
		public int face;
	}

	GameManager GM;
	AudioSource voiceSource;
	CommonCharacter talkingChar;
	string currentXML;
	Dictionary<string, voiceEntry> voiceList = new Dictionary<string, voiceEntry>();

	void Awake() {
		GM = GetComponent<GameManager>();
	}

	// Makes the list in xmlName the current one.
	public void XMLReadFile(string xmlName) {
		if(xmlName == currentXML) {
			return;
		}
		currentXML = xmlName;
		voiceList = new Dictionary<string, voiceEntry>();
		TextAsset xmlText = loadXML(xmlName);
		if(xmlText == null) {
			return;
		}
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(xmlText.text.Trim('\uFEFF'));
		foreach(XmlElement node in xmlDocument.DocumentElement.GetElementsByTagName("voice")) {
			voiceEntry entry = new voiceEntry();
			entry.file = node.GetAttribute("file");
			entry.bundle = node.GetAttribute("bundle");
			entry.scene = node.GetAttribute("scene");
			int.TryParse(node.GetAttribute("face"), out entry.face);
			voiceList[node.GetAttribute("name")] = entry;
		}
	}

	public bool checkXMLFile(string xmlName) {
		return loadXML(xmlName) != null;
	}

	TextAsset loadXML(string xmlName) {
		AssetBundle scriptAsset = AssetBundleManager.getAssetBundle("script.unity3d", 1);
		return scriptAsset == null ? null : scriptAsset.Load(xmlName) as TextAsset;
	}

	/// <summary>
	/// xmlName null keeps the current list. Voices are an optional download: without the bundle
	/// file only the face is set.
	/// </summary>
	public IEnumerator playVoice(string voiceName, GameObject charObj, string xmlName) {
		if(xmlName != null) {
			XMLReadFile(xmlName);
		}
		voiceEntry entry;
		if(voiceName == null || !voiceList.TryGetValue(voiceName, out entry)) {
			yield break;
		}
		CommonCharacter character = charObj ? charObj.GetComponent<CommonCharacter>() : null;
		if(character != null && entry.face > 0) {
			character.setFace(entry.face);
		}
		if(!File.Exists(CommonFunc.pathForDocumentsFile(entry.bundle))) {
			yield break;
		}
		yield return StartCoroutine(GM.loadAssetBundle(entry.bundle));
		AudioClip clip = GM.getAssetBundle(entry.bundle).Load(entry.file, typeof(AudioClip)) as AudioClip;
		yield return StartCoroutine(playVoiceFile(clip, charObj));
	}

	// Ends when the clip has played or another voice took over.
	public IEnumerator playVoiceFile(AudioClip clip, GameObject charObj) {
		StopVoice();
		if(clip == null) {
			yield break;
		}
		if(voiceSource == null) {
			voiceSource = gameObject.AddComponent<AudioSource>();
		}
		voiceSource.clip = clip;
		voiceSource.loop = false;
		voiceSource.volume = GM.GM.Gamedata.voiceVol;
		voiceSource.Play();
		talkingChar = charObj ? charObj.GetComponent<CommonCharacter>() : null;
		if(talkingChar != null) {
			talkingChar.setTalk(true);
		}
		while(voiceSource.isPlaying && voiceSource.clip == clip) {
			yield return null;
		}
		if(voiceSource.clip == clip) {
			StopVoice();
		}
	}

	// A combo voice waits its turn (skipped while one plays); a skill voice cuts in.
	public void playVoiceRhythmgame(string voiceName, GameObject charObj, string xmlName, bool interrupt) {
		if(!interrupt && getPlayingStatus()) {
			return;
		}
		StartCoroutine(playVoice(voiceName, charObj, xmlName));
	}

	// One of the current list's voices marked for the scene, if any.
	public IEnumerator playSceneStartVoice(string sceneName) {
		List<string> names = new List<string>();
		foreach(KeyValuePair<string, voiceEntry> pair in voiceList) {
			if(pair.Value.scene == sceneName) {
				names.Add(pair.Key);
			}
		}
		if(names.Count > 0) {
			yield return StartCoroutine(playVoice(names[Random.Range(0, names.Count)], null, null));
		}
	}

	public bool getPlayingStatus() {
		return voiceSource != null && voiceSource.isPlaying;
	}

	public void StopVoice() {
		if(voiceSource != null) {
			voiceSource.Stop();
		}
		if(talkingChar != null) {
			talkingChar.setTalk(false);
		}
		talkingChar = null;
	}
}
