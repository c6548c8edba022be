using UnityEngine;

/// <summary>
/// Draws a number on a shop tile with one sprite per digit, least significant digit in
/// numberObject[0], as quest_number does.
/// </summary>
public class shop_itemObject_Number : MonoBehaviour {
	public SpriteRenderer[] numberObject;
	public Sprite[] numberSprite;
	public SpriteRenderer commaSpriteObject;

	/// <summary>
	/// Negative input shows 0; input past the digit slots is clamped to all 9s.
	/// </summary>
	public void setNumberSprite(int inputData){
		int maxNumber = (int)Mathf.Pow(10, numberObject.Length) - 1;
		inputData = Mathf.Clamp(inputData, 0, maxNumber);
		int length = inputData.ToString().Length;
		for(int i=0; i<numberObject.Length; i++){
			if(i < length){
				numberObject[i].enabled = true;
				numberObject[i].sprite = numberSprite[(inputData / (int)Mathf.Pow(10, i)) % 10];
			}else{
				numberObject[i].enabled = false;
			}
		}
		if(commaSpriteObject){
			commaSpriteObject.enabled = length > 3;
		}
	}

	public void setVisible(bool onoff){
		if(commaSpriteObject){
			commaSpriteObject.enabled = onoff;
		}
		for(int i=0; i<numberObject.Length; i++){
			numberObject[i].enabled = onoff;
		}
	}
}
