/*
 * Cancel button: a click calls stopCompose on the produce_compose_animation of the same
 * GameObject, ending the current step and skipping the remaining card animations.
 */
using System.Collections;
using UnityEngine;

public class produce_compose_cancelbutton : CommonButton {

	protected produce_compose_animation pca;
	
	// Use this for initialization
	override protected void Start () {
		base.Start();
		clickEffect = false;
		buttonSound = true;
	}
	
	public override IEnumerator buttonFunc(){
		pca = this.gameObject.GetComponent<produce_compose_animation>();
		pca.stopCompose();
		yield return null;
	}
}
