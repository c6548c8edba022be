// Stand-in for the Live2D Cubism SDK and its Unity sample classes (LAppModel, FileManager): a renderer stand-in
// that draws nothing and remembers the face, motion, talk and voice it was given.
using System.Collections;
using UnityEngine;

namespace Live2D {
	// A motion file (.mtn) as read by FileManager; null text when the bundle lacks it.
	public class Live2DMotion {
		public string name;
		public string text;
	}
}

public static class FileManager {
	public static Live2D.Live2DMotion loadAssetsMotion(AssetBundle bundle, string fileName) {
		TextAsset asset = bundle.Load(fileName) as TextAsset;
		return new Live2D.Live2DMotion { name = fileName, text = asset != null ? asset.text : null };
	}
}

// The model component of the Live2D prefab (Live2dManager.live2dPrefeb).
public class LAppModel : MonoBehaviour {
	public int cardId;
	public GameObject owner;	// the object that shows this model's render texture
	public string face;
	public string motion;
	public bool talk;
	public bool touchEnabled = true;
	public bool updateEnabled = true;
	public Live2D.Live2DMotion voiceMotion;
	public AudioClip voice;

	public IEnumerator InitLive2D(int card_id, GameObject gameObj) {
		cardId = card_id;
		owner = gameObj;
		yield return null;
	}

	public void setFace(string faceName) {
		face = faceName;
	}

	public void setMotion(string motionName) {
		motion = motionName;
	}

	public void setTalk(bool v) {
		talk = v;
	}

	public void setTouchEnabled(bool v) {
		touchEnabled = v;
	}

	public void setEnableUpdate(bool v) {
		updateEnabled = v;
	}

	// Plays the voice clip on the model's AudioSource with the motion.
	public void startVoiceMotion(Live2D.Live2DMotion voiceMotion, AudioClip voice, int priority) {
		this.voiceMotion = voiceMotion;
		this.voice = voice;
		motion = voiceMotion.name;
		AudioSource source = GetComponent<AudioSource>();
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
		source.clip = voice;
		source.Play();
	}
}
