/*
 * Slides the quest screen's bottom buttons between a shown row (y -280) and a hidden row (y -380)
 * with 0.3-second tweens. Each slide coroutine turns off the colliders of all six buttons, starts
 * its tweens, waits the same 0.3 seconds, and then turns the colliders back on. This blocks taps
 * while the buttons are moving. The album/unit and cancel/back pairs swap places, so one of each
 * pair is always in the shown row.
 */
using UnityEngine;
using System.Collections;

public class quest_normal_buttonControl : MonoBehaviour {
	private quest_normal_core quest;
	
	public GameObject backButton;
	public GameObject cancelButton;
	public GameObject selectAlbumButton;
	public GameObject selectUnitButton;
	public GameObject startQuestButton;
	public GameObject unitSceneButton;
	
	/// <summary>
	/// Set to true the first time setStartButton runs, whether the button is being shown or hidden,
	/// and never set back to false here.
	/// </summary>
	[HideInInspector]
	public bool startable;
	
	void Awake(){
		quest = GameObject.Find("Quest").GetComponent<quest_normal_core>();
		startable = false;
	}
	
	public void setActive(bool onoff){
		backButton.GetComponent<BoxCollider>().enabled = onoff;
		cancelButton.GetComponent<BoxCollider>().enabled = onoff;
		selectAlbumButton.GetComponent<BoxCollider>().enabled = onoff;
		selectUnitButton.GetComponent<BoxCollider>().enabled = onoff;
		startQuestButton.GetComponent<BoxCollider>().enabled = onoff;
		unitSceneButton.GetComponent<BoxCollider>().enabled = onoff;
	}
	
	public IEnumerator setStartButton(bool onoff){
		if(startable == false){
			startable = true;
		}
		setActive(false);
		if(onoff == true){
			iTween.MoveTo(startQuestButton, new Vector3(-180f,-280f,-101.0f),0.3f);
		} else {
			iTween.MoveTo(startQuestButton, new Vector3(-180f,-380f,-101.0f),0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		setActive(true);
	}
	
	public IEnumerator setAlbumButton(bool onoff){
		setActive(false);
		if(onoff == true){
			iTween.MoveTo(selectAlbumButton, new Vector3(-20f,-280f,-101.0f),0.3f);
			iTween.MoveTo(selectUnitButton, new Vector3(-20f,-380f,-101.0f),0.3f);
		} else {
			iTween.MoveTo(selectAlbumButton, new Vector3(-20f,-380f,-101.0f),0.3f);
			iTween.MoveTo(selectUnitButton, new Vector3(-20f,-280f,-101.0f),0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		setActive(true);
	}
	
	/// <summary>
	/// Besides sliding the unit button, this retargets the back button. The "back" action is used
	/// when the unit button is shown, and "quest_album_list" is used otherwise.
	/// </summary>
	public IEnumerator switchUnitAlbumButton(bool onoff){
		setActive(false);
		if(onoff == true){
			backButton.GetComponent<quest_button>().menuFunc = "back";
			iTween.MoveTo(selectUnitButton, new Vector3(-20f,-280f,-101.0f),0.3f);
		} else {
			backButton.GetComponent<quest_button>().menuFunc = "quest_album_list";
			iTween.MoveTo(selectUnitButton, new Vector3(-20f,-380f,-101.0f),0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		setActive(true);
	}
	
	public IEnumerator setCancelButton(bool onoff){
		setActive(false);
		if(onoff == true){
			iTween.MoveTo(cancelButton, new Vector3(470f,-280f,-101.0f),0.3f);
			iTween.MoveTo(backButton, new Vector3(470f,-380f,-101.0f),0.3f);
		} else {
			iTween.MoveTo(cancelButton, new Vector3(470f,-380f,-101.0f),0.3f);
			iTween.MoveTo(backButton, new Vector3(470f,-280f,-101.0f),0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		setActive(true);
	}
}
