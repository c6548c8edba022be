/*
 * Fades and grows a click effect over half a second, then destroys it.
 */
using UnityEngine;
using System.Collections;

public class Quest_Game_button_ClickEffect : MonoBehaviour {

	float startTime = 0;
	// Use this for initialization
	void Start () {
		startTime = Time.time;
		StartCoroutine(animation());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	IEnumerator animation(){
		// Alpha starts at 0.5 and reaches 0; at 0.25 seconds alpha is 0.25 and scale is 1.15.
		while(Time.time -0.5f < startTime){
			GetComponent<SpriteRenderer>().color = new Color(1,1,1,(startTime + 0.5f - Time.time));
			transform.localScale = new Vector3(1.0f+(Time.time-startTime)*0.6f,1.0f+(Time.time-startTime)*0.6f,1.0f);
			yield return new WaitForEndOfFrame();
		}
		DestroyObject(gameObject);
	}
}
