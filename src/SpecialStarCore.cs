/*
 * Plays a burst of star sprites above a character position. Eight copies of the prefab are spawned
 * as children, one every 0.15 s, at random offsets of x -200 to 200 and y 100 to 540 with z
 * lowered by 1. All of them are destroyed 2 s after the last one appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpecialStarCore : MonoBehaviour {
	public GameObject starObjectPrefeb;

	void Start () {

	}
	
	void Update () {

	}




	public IEnumerator starObjectInit(Vector3 charObjectPosition) {
		Vector3 pos = charObjectPosition + new Vector3(0, 0, -1f);
		
		List<GameObject> starChildList = new List<GameObject>();
		
		for(int i = 0; i < 8; i++) {
			GameObject starObjectNode = Instantiate(starObjectPrefeb) as GameObject;
			
			starObjectNode.transform.parent = this.transform;
			starObjectNode.transform.position = pos + new Vector3(Random.RandomRange(-200f, 200f), Random.RandomRange(100f, 540f));
			
			starChildList.Add(starObjectNode);
			
			yield return new WaitForSeconds(0.15f);
		}
		
		yield return new WaitForSeconds(2f);
		
		foreach(GameObject kiraChildNode in starChildList) {
			DestroyObject(kiraChildNode);
		}
	}
}
