/*
 * Plays music and sound effects from an object that survives scene loads. SoundBGM is the
 * AudioSource already on the object, while currentAudio is an AudioSource added at run time for a
 * clip from a bundle named after the track plus ".unity3d". Bundles are loaded through
 * GM.loadAssetBundle and then fetched from AssetBundleManager with version 1. Music volume follows
 * the bgmVol setting each frame, through Update for SoundBGM and the UpdateAudioVolume coroutine
 * for currentAudio. One-shot effects use effectVol on extra AudioSources, which OneShotPlayEnd
 * destroys when they stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AudioManager : MonoBehaviour
{
	private GameManager GM;
	Dictionary<string,AudioSource> audios;
	AudioSource currentAudio, asset;
	AssetBundle audioAssets;
	AudioSource SoundBGM;
	AudioClip audioClipLoaded;
	void Awake(){
		DontDestroyOnLoad(gameObject);
		GM = GetComponent<GameManager>();
		SoundBGM = GetComponent<AudioSource>();
		currentAudio = null;
		audios = new Dictionary<string, AudioSource>();
		// Keeps the source silent until Start applies the stored volume.
		SoundBGM.volume = 0.0f;
	}
	void Start () {
		SoundBGM.volume = GM.GM.Gamedata.bgmVol;
		SoundBGM.Play();
	}
	void Update () {
		if(SoundBGM.isPlaying)
		{
			SoundBGM.volume = GM.GM.Gamedata.bgmVol;
		}
	}
	IEnumerator UpdateAudioVolume(){
		while(true){
			currentAudio.volume = GM.GM.Gamedata.bgmVol;
			yield return null;			
		}
	}
	/// <summary>
	/// Removes only the AudioSource component, while the GameObject overload destroys the whole
	/// object.
	/// </summary>
	IEnumerator OneShotPlayEnd(AudioSource Source){
		while(true){
			if(!Source.isPlaying){
				Destroy(Source);
				break;
			}
			yield return null;
		}
	}	
	IEnumerator OneShotPlayEnd(GameObject offering){
		AudioSource Source = offering.GetComponent<AudioSource>();
		while(true){
			if(!Source.isPlaying){
				Destroy(offering);
				break;
			}
			yield return null;
		}
	}
	
	public IEnumerator InitAudios()
	{
		yield return StartCoroutine(GM.loadAssetBundle("SE.unity3d"));
		// PlayAudioOnce takes its effects from this bundle, so this coroutine must have run before
		// effects can play.
		audioAssets = AssetBundleManager.getAssetBundle("SE.unity3d",1);

		yield break;
	}
	public IEnumerator PlayAudio(string audioName, bool loop)
	{
		bool isSameBGM = false;
		if(SoundBGM.isPlaying)
		{
			if(SoundBGM.clip.name != audioName)
			{
				SoundBGM.Stop();
			}
			else if(SoundBGM.clip.name == audioName)
			{
				isSameBGM = true;
			}
		}
		// A track already playing on either source under the same clip name is left running
		// instead of being restarted.
		if(currentAudio != null  && !isSameBGM)
		{
			if(currentAudio.clip.name == audioName)
			{
				isSameBGM = true;
			}
			else
			{
				try{
					// The volume coroutine is started by name so that it can be stopped by name
					// here, before its AudioSource is destroyed.
					StopCoroutine("UpdateAudioVolume");
				}catch{}
				Destroy(currentAudio);
			}
		}
		if(audioName != null && !string.Empty.Equals(audioName) && !isSameBGM){
			yield return StartCoroutine(GM.loadAssetBundle(audioName+".unity3d"));
			AssetBundle BGMAsset = AssetBundleManager.getAssetBundle(audioName+".unity3d",1);
			AudioClip tempac = BGMAsset.mainAsset as AudioClip;
			StopAudio();
			currentAudio = gameObject.AddComponent("AudioSource") as AudioSource;
			currentAudio.clip = tempac;
			currentAudio.loop = loop;
			currentAudio.volume = GM.GM.Gamedata.bgmVol;
			currentAudio.Play();
			StartCoroutine("UpdateAudioVolume");
			
		}
	}
	
	/// <summary>
	/// Prepares currentAudio with the bundle's main clip, non-looping, without playing it;
	/// RestartAudio plays it later.
	/// </summary>
	public IEnumerator loadAudioAsset(string assetName)
	{
		if(SoundBGM.isPlaying)
		{
			SoundBGM.Stop();
		}
		if(currentAudio != null)
		{
			try{
				StopCoroutine("UpdateAudioVolume");
			}catch{}
			Destroy(currentAudio);
		}
		if(assetName != null && !string.Empty.Equals(assetName)){
			yield return StartCoroutine(GM.loadAssetBundle(assetName+".unity3d"));
			AssetBundle BGMAsset = AssetBundleManager.getAssetBundle(assetName+".unity3d",1);
			audioClipLoaded = BGMAsset.mainAsset as AudioClip;
			StopAudio();
			currentAudio = gameObject.AddComponent<AudioSource>();
			currentAudio.clip = audioClipLoaded;
			currentAudio.loop = false;
			currentAudio.volume = GM.GM.Gamedata.bgmVol;
		}
		yield return null;
	}

	public IEnumerator PlayTitleCall()
	{
		yield return StartCoroutine(GM.loadAssetBundle("titlecall.unity3d"));
		AssetBundle AB = GM.getAssetBundle("titlecall.unity3d");
		UnityEngine.Object[] ACs = AB.LoadAll();
		AudioSource Source = gameObject.AddComponent("AudioSource") as AudioSource;
		// Random.Range with integers excludes the upper bound, so the index stays within 0 to
		// ACs.Length - 1.
		Source.clip = ACs[Random.Range(0,ACs.Length)] as AudioClip;
		Source.volume = GM.GM.Gamedata.effectVol;
		Source.loop = false;
		Source.Play();
		StartCoroutine(OneShotPlayEnd(Source));
	}

	public IEnumerator PlayBGMShort(GameObject obj,string musicID){
		yield return StartCoroutine(GM.loadAssetBundle("BGM_QUEST_SHORT.unity3d"));
		AssetBundle BGMAsset = AssetBundleManager.getAssetBundle("BGM_QUEST_SHORT.unity3d",1);
		AudioClip audioClip = BGMAsset.Load("BGM_QUEST_SHORT_"+musicID) as AudioClip;
		if(audioClip.isReadyToPlay){
		PauseAudio();
		// This looping source goes on obj rather than on this manager, so it is not tracked in
		// currentAudio or destroyed here.
		AudioSource Source = obj.AddComponent("AudioSource") as AudioSource;
		Source.clip = audioClip;
		Source.volume = GM.GM.Gamedata.bgmVol;
		Source.loop = true;	
		Source.Play();
		}
	}
	public void PauseAudio(){
		if(currentAudio != null && currentAudio.isPlaying){
			currentAudio.Pause();
		}else if(SoundBGM.isPlaying){
			SoundBGM.Pause();
		}
	}	
	public void StartAudio(){
		if(currentAudio != null){
			RestartAudio();
		}
	}
	public void RestartAudio(){
		if(currentAudio != null && !currentAudio.isPlaying){
			currentAudio.Play();
			StartCoroutine("UpdateAudioVolume");
		}else if(SoundBGM.isPlaying){
			SoundBGM.Play();
		}
	}		
	public void PlayAudioOnce(string audioName, bool loop = false){
		if(GM.initialized){
		// Plays nothing unless the game manager reports it is initialized and the effects bundle
		// holds a clip of that name.
		if(audioAssets.Contains(audioName))
		{
			AudioClip clip = audioAssets.Load(audioName, typeof(AudioClip)) as AudioClip;
			AudioSource Source = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
			Source.clip = clip;
			Source.volume = GM.GM.Gamedata.effectVol;
			Source.loop = loop;
			Source.Play();
			StartCoroutine(OneShotPlayEnd(Source));
		}
		}
	}

	public void StopAudio(){
		if(currentAudio != null){
			currentAudio.Stop();
		}
	}
	
	public AudioSource getAudioSource(){
		return currentAudio;
	}
	
}
