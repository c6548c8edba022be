/*
 * Slides this object to one of two y positions with iTween, stopping any running tween first so
 * two moves never overlap.
 */
using UnityEngine;

public class unit_deletearea : MonoBehaviour {
	public unit_core UC;
	float[] positionSet = {-378f, -276f};
	void Start () {
	
	}
	
	void Update () {
	
	}

	public void showArea(bool showSwitch){
		iTween.Stop(this.gameObject);
		if(showSwitch){
			iTween.MoveTo(this.gameObject, iTween.Hash("y", positionSet[1], "time", 0.5f));
		}else{
			iTween.MoveTo(this.gameObject, iTween.Hash("y", positionSet[0], "time", 0.5f));
		}
	}
}
