/*
 * Animates the background star behind a tier-up result. starAnimation always restarts from zero
 * scale with the success sprite. With true it scales to 1.5 in half a second and adds 720 degrees
 * of z rotation over two seconds. With false it scales up in a quarter second, then swaps to the
 * fail sprite.
 */
using System.Collections;
using UnityEngine;

public class produce_compose_backStar : MonoBehaviour {

	public Sprite backStarSuccessSprite;
	public Sprite backStarFailSprite;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public IEnumerator starAnimation(bool v){
		transform.localScale = new Vector3(0,0,1); // init
		GetComponent<SpriteRenderer>().sprite = backStarSuccessSprite; // init
		if(v){
			iTween.ScaleTo(gameObject, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 0.5f));
			iTween.RotateAdd(gameObject, iTween.Hash("z", 720, "time", 2f, "easetype", "easeOutBack"));
			// iTween tweens run on their own, so this wait makes the coroutine end with the spin.
			yield return new WaitForSeconds(2);
		}else{
			iTween.ScaleTo(gameObject, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 0.25f));
			yield return new WaitForSeconds(0.25f);
			GetComponent<SpriteRenderer>().sprite = backStarFailSprite;
		}
		yield return null;
	}
}
