/*
 * Plays a touch effect and destroys its object 0.5 s later. The ring grows to scale 4 and fades
 * over 0.3 s. After one frame, each star gets a random scale of 0.5 to 1, a turn of up to 45
 * degrees, and a move of up to 100 sideways and 50 to 100 up or down, and fades over 0.35 s.
 */
using UnityEngine;
using System.Collections;

public class TouchParticle : MonoBehaviour {
	public SpriteRenderer ring;
	public SpriteRenderer[] stars;
	
	IEnumerator Start () {
		yield return StartCoroutine(touchEffect());
		Destroy(gameObject);
	}
	
	IEnumerator touchEffect() {
		StartCoroutine(ringEffect());
		StartCoroutine(starEffect());
		yield return new WaitForSeconds(.5f);
	}
	
	IEnumerator ringEffect() {
		iTween.ScaleTo(ring.gameObject, new Vector3(4, 4, 1), .3f);
		iTween.FadeTo(ring.gameObject, 0, .3f);
		yield return new WaitForSeconds(.3f);
	}
	
	IEnumerator starEffect() {
		yield return null;
		int direction = 1;
		float scale = 0;
		for(int i = 0; i < stars.Length; i++) {
			// The integers run from -100 to 99, so up and down are equally likely.
			if(Random.Range(-100, 100) >= 0)
				direction = 1;
			else
				direction = -1;
			scale = Random.Range(.5f, 1);
			(stars[i]).transform.localScale	= new Vector3(scale, scale, 1);
			iTween.RotateAdd(stars[i].gameObject, new Vector3(0, 0, Random.Range(-45f, 45f)), .5f);
			iTween.MoveBy(stars[i].gameObject, new Vector3(Random.Range(-100f, 100f), (direction * Random.Range(50f, 100f))), .5f);
			iTween.FadeTo(stars[i].gameObject, 0, .35f);
		}
		yield return new WaitForSeconds(.4f);
	}
}
