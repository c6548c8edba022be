using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Quest_Game_Text : MonoBehaviour {
	// Quest Text

	IEnumerator Start () {
		yield return new WaitForSeconds(1f);
		DestroyObject(gameObject);
	}


	// Update is called once per frame
	void Update () {
		
	}
}
