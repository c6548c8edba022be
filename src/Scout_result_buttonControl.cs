/*
 * Switches the colliders of the five result-screen buttons together and runs the slide animation
 * that swaps the normal button row for the eject confirm and cancel pair. moveEjectPosition keeps
 * every collider off for the whole animation and turns them back on only at the end.
 */
using UnityEngine;
using System.Collections;

public class Scout_result_buttonControl : MonoBehaviour {
	private Scout_result_core result;

	public GameObject produceButton;
	public GameObject backButton;
	public GameObject ejectButton;
	public GameObject ejectExecButton;
	public GameObject cancelButton;

	void Awake () {
		result = GameObject.Find("Scout").GetComponent<Scout_result_core>();
	}

	public void setCollider(bool onoff)
	{
		produceButton.GetComponent<BoxCollider>().enabled		= onoff;
		backButton.GetComponent<BoxCollider>().enabled			= onoff;
		ejectButton.GetComponent<BoxCollider>().enabled			= onoff;
		ejectExecButton.GetComponent<BoxCollider>().enabled		= onoff;
		cancelButton.GetComponent<BoxCollider>().enabled		= onoff;
	}

	public IEnumerator moveEjectPosition(bool onoff) {
		setCollider(false);
		if( onoff ) {
			//ejectCardUI表示時の動き
			iTween.MoveBy(backButton, new Vector3(0,-100), 0.3f);
			iTween.MoveBy(produceButton, new Vector3(0,-100), 0.3f);
			iTween.MoveBy(ejectButton, new Vector3(0,-100), 0.3f);
			// Each 0.4 s wait outlasts the 0.3 s tween, so one row is fully out of the way before
			// the other starts moving.
			yield return new WaitForSeconds(0.4f);
			iTween.MoveBy(ejectExecButton, new Vector3(0,100), 0.3f);
			iTween.MoveBy(cancelButton, new Vector3(0,100), 0.3f);
			yield return new WaitForSeconds(0.4f);
		} else {
			//ejectCardUI終了時の動き
			iTween.MoveBy(ejectExecButton, new Vector3(0,-100), 0.3f);
			iTween.MoveBy(cancelButton, new Vector3(0,-100), 0.3f);
			yield return new WaitForSeconds(0.4f);
			iTween.MoveBy(backButton, new Vector3(0,100), 0.3f);
			iTween.MoveBy(produceButton, new Vector3(0,100), 0.3f);
			iTween.MoveBy(ejectButton, new Vector3(0,100), 0.3f);
			yield return new WaitForSeconds(0.4f);
		}
		// Runs in both branches, so colliders come back after entering and after leaving eject
		// mode.
		setCollider(true);
		yield return null;
	}
}
