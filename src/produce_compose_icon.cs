/*
 * Shows an integer as digit sprites in the numberObjectSet slots, least significant digit first,
 * and hides the slots it does not need.
 */
using UnityEngine;

public class produce_compose_icon : MonoBehaviour {

	public Sprite[] sdNumberSpriteSet;
	public SpriteRenderer[] numberObjectSet;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Digit i from the right uses sdNumberSpriteSet[digit]: 305 shows 5, 0 and 3 in slots 0, 1 and
	/// 2. A minus sign fails int.Parse, and more digits than slots runs past numberObjectSet, so
	/// the input has to be non-negative and short enough.
	/// </summary>
	public void initNumber(int inputNum){
		string inputNumStr = inputNum.ToString();
		for(int i=0;i<inputNumStr.Length;i++){
			numberObjectSet[i].gameObject.SetActive(true);
			numberObjectSet[i].sprite = sdNumberSpriteSet[int.Parse(inputNumStr[inputNumStr.Length-1-i].ToString())];
		}
		for(int i=inputNumStr.Length; i<numberObjectSet.Length; i++){
			numberObjectSet[i].gameObject.SetActive(false);
		}
	}
}
