/*
 * Fades a star sprite in and then out over about 0.6 s. Alpha rises at twice the elapsed time, so
 * it reaches about 0.6 by 0.3 s and is then set to 1; the fade-out mirrors this and ends at 0.
 */
using UnityEngine;
using System.Collections;

public class SpecialStarObject : MonoBehaviour {
	SpriteRenderer star;

	IEnumerator Start () {
		star = GetComponent<SpriteRenderer>();
		star.color = new Color (1f, 1f, 1f, 0f);
		
		float startTime = Time.time;
		
		while(startTime + 0.3f > Time.time){
			star.color = new Color (1f, 1f, 1f, (Time.time - startTime) * 2);
			yield return new WaitForEndOfFrame();
		}
		
		star.color = new Color (1f, 1f, 1f, 1f);
		
		startTime = Time.time;
		
		while(startTime + 0.3f > Time.time){
			star.color = new Color (1f, 1f, 1f, 1f - (Time.time - startTime) * 2);
			yield return new WaitForEndOfFrame();
		}				
		
		star.color = new Color (1f, 1f, 1f, 0f);
	}	
}
