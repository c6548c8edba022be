using UnityEngine;
using System.Collections;

/// <summary>
/// Slides the unit screen's save and cancel buttons between the shown row (y=-280) and the hidden
/// row (y=-364); they are shown only while the edited teams differ from the saved ones.
/// </summary>
public class unit_button_control : MonoBehaviour {
	public GameObject saveButton;
	public GameObject cancelButton;
	private GameManager GM;

	void Awake(){
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
	}

	public IEnumerator moveSavePosition(bool onoff){
		float y = onoff ? -280 : -364;
		saveButton.GetComponent<BoxCollider>().enabled = false;
		cancelButton.GetComponent<BoxCollider>().enabled = false;
		iTween.MoveTo(saveButton, new Vector3(saveButton.transform.position.x, y, saveButton.transform.position.z), 0.5f);
		iTween.MoveTo(cancelButton, new Vector3(cancelButton.transform.position.x, y, cancelButton.transform.position.z), 0.5f);
		// Colliders come back only after the 0.5 s move, and only on the shown row.
		yield return new WaitForSeconds(0.6f);
		saveButton.GetComponent<BoxCollider>().enabled = onoff;
		cancelButton.GetComponent<BoxCollider>().enabled = onoff;
		// The tutorial's save step leaves only the shown save button free.
		if(onoff && GM.tutorial && GM.TM.nowPhase == tutorialManager.phase.unitSave){
			GM.TM.setHitBlocker(GM.TM.nowPhase);
		}
	}
}
