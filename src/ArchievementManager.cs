/*
 * Shows achievements one at a time as a sliding banner, and finds unit achievements whose
 * conditions are met so their codes can be sent through GM.network. Callers enqueue entries on
 * achievementAnimQueue. Update starts one banner coroutine when the queue has items and no banner
 * is running, and that coroutine clears the flag after the banner slides back out.
 * checkarchievement picks a checker by scene code and posts each result code in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ArchievementManager : MonoBehaviour {
	private GameManager GM;
	
	
	public Queue<Constains.achievementStruct> achievementAnimQueue;
	
	public GameObject archivementObject;
	public SpriteRenderer archivementIcon;
	public TextMesh archivementText;
	
	private bool isAnimationWorking;
	
	
	
	
	
	void Start() {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		
		achievementAnimQueue = new Queue<Constains.achievementStruct>();
		
		isAnimationWorking = false;
	}
	
	void Update() {
		if(achievementAnimQueue.Count > 0) {
			if(!isAnimationWorking) { 
				isAnimationWorking = true;
				
				StartCoroutine(archievementAnimation(achievementAnimQueue.Dequeue()));
			}
		}
	}
	
	
	/// <summary>
	/// The 0.5 s slide-in to x -398 runs inside the 3.5 s wait, so the banner rests for about 3 s;
	/// the 0.6 s wait outlasts the 0.5 s slide-out before the next entry may start.
	/// </summary>
	IEnumerator archievementAnimation(Constains.achievementStruct animAchiStruct) {
		
		archivementText.text = CommonFunc.wrapLine(archivementText.gameObject, animAchiStruct.name, 260, false, 1);

		AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("achievement.unity3d", 1);
		GameObject.Find("achievementIcon").GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(ImageAsset, animAchiStruct.achieve_id.ToString());

		iTween.MoveTo(archivementObject, iTween.Hash("x", -398,
													 "time", 0.5f));
		
		yield return new WaitForSeconds(3.5f);
		
		iTween.MoveTo(archivementObject, iTween.Hash("x", -745,
													 "time", 0.5f));
		
		
		
		yield return new WaitForSeconds(0.6f);
		
		isAnimationWorking = false;
	}
	





	#region ArchievementCheckcer
	public IEnumerator requestarchievement(string requestCode) {
		yield return StartCoroutine(GM.network(Constains.networkType.archievementPost, requestCode));
		
		if(!GM.getNetworkError()) {
				
		}
	}
	
	
	public virtual IEnumerator checkarchievement(string requestSceneCode) {
		List<Constains.achievementStruct> cleararchievementList = new List<Constains.achievementStruct>();
		
		// Only scene_Unit has a checker; any other code leaves the list empty and posts nothing.
		switch(requestSceneCode) {
			case "scene_Unit":
				cleararchievementList = archievementUnit();
			break;	
		}
		
		foreach(Constains.achievementStruct archNode in cleararchievementList) {
			// Each post finishes before the next one starts.
			yield return StartCoroutine(requestarchievement(archNode.code));
		}
		
		yield return null;
	}
	
	
	public virtual List<Constains.achievementStruct> archievementUnit() {
		
		CommonFunc.DebugLOG("archievementUnit");
		
		List<Constains.achievementStruct> refData = new List<Constains.achievementStruct>();
		
		// Entries are tested only while targetPoint exceeds userPoint, and only codes A5000 and
		// A5010 have conditions, so any other code is never added.
		List<Constains.achievementStruct> cleararchievementList = GM.GM.archievementList.FindAll(x => x.category == "유닛");
		
		CommonFunc.DebugLOG(cleararchievementList.Count);
		
		for(int i = 0; i < cleararchievementList.Count; i++) {
			if(cleararchievementList[i].targetPoint > cleararchievementList[i].userPoint) {
				switch(cleararchievementList[i].code) {
					case "A5000":
						// 저장되게 되어있는 유닛이 정확히 4개면
						if(GM.GM.UnitList.Count == 4)  {
							refData.Add(cleararchievementList[i]);
						}
					break;
					
					case "A5010":
						// The break adds the entry once, at the first unit with exactly five
						// members.
						foreach(KeyValuePair<int, Constains.unitStruct> unitNode in GM.GM.UnitList) {
							if(unitNode.Value.memberList.Count == 5) {
								refData.Add(cleararchievementList[i]);
								break;
							}
						}
					break;
				}
			}
		}
		return refData;
	}
	#endregion
}
