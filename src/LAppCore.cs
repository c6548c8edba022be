/*
 * Wraps a Live2D model attached to this GameObject. InitLive2D asks the Live2dManager to create
 * the model and keeps the unique number it returns. That number is used to fetch the model, the
 * render texture and the teardown in OnDestroy. InitLive2D must have finished before any setter or
 * playVoice is called, because they all forward to l2dModel. playVoice loads a voice asset bundle
 * and then starts a voice motion with its clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LAppCore : MonoBehaviour {
	protected Live2dManager LM;
	protected int uniqueNum;
	protected LAppModel l2dModel;
	
	// Use this for initialization
	void Start () {
		LM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<Live2dManager>();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public IEnumerator InitLive2D(int card_id){
		// Looked up again here so the coroutine does not depend on Start having run first.
		LM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<Live2dManager>();
		if(LM.createLive2DObject(card_id,this.gameObject,out uniqueNum)){
			// The texture is assigned only when creation reports success, but the model is fetched
			// either way.
			this.transform.renderer.material.mainTexture = (Texture)LM.getRendererTexture(uniqueNum);
		}
		l2dModel = LM.getLAppModel(uniqueNum);
		yield return null;
	}
	
	public void setFace(int faceNum){
		l2dModel.setFace(faceNum.ToString());
		// Faces 2 to 5 also play the motion with the same number, so setFace(3) sets face "3" and
		// motion "3"; other faces change only the face.
		if(faceNum >= 2 && faceNum <= 5){
			setMotion(faceNum.ToString());
		}
	}
	public void setMotion(string motionNum){
		l2dModel.setMotion(motionNum);
	}
	public void setTalk(bool v){
		l2dModel.setTalk(v);
	}
	public void setTouchEnabled(bool v){
		l2dModel.setTouchEnabled(v);
	}
	
	public void setEnableUpdate(bool v){
		l2dModel.setEnableUpdate(v);
	}
	public void playVoice(string voiceName){
		StartCoroutine(playVoiceCoroutine(voiceName));
	}
	protected IEnumerator playVoiceCoroutine(string voiceName){
		GameManager GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		// The bundle must finish loading before getAssetBundle; every name derives from voiceName,
		// e.g. "v01" gives "v01.unity3d", motion "v01.mtn" and clip "v01".
		yield return StartCoroutine(GM.loadAssetBundle(voiceName+".unity3d"));
		AssetBundle AB = GM.getAssetBundle(voiceName+".unity3d");
		
		l2dModel.startVoiceMotion(FileManager.loadAssetsMotion(AB,voiceName+".mtn"),AB.Load(voiceName) as AudioClip,3);
	}
	
	
	void OnDestroy(){
		// Releases the model by the same unique number that InitLive2D stored.
		LM.destroyLive2dObject(uniqueNum);
	}
}
