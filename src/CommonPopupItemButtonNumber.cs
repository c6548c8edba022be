/*
 * Draws a number up to 9999 as digit sprites, with the least significant digit in numberObject[0].
 * It also handles an optional comma and moves a trailing object so it sits just after the digits.
 */
using UnityEngine;

public class CommonPopupItemButtonNumber : MonoBehaviour {

	public SpriteRenderer[] numberObject;
	public Sprite[] numberSprite;
	public SpriteRenderer commaSpriteObject;
	public SpriteRenderer etcObject;
	
	private Vector3 numberObjectOriginPos;
	private Vector3 etcObjectOriginPos;
	
	private double maxNumber;
	// Use this for initialization
	void Awake () {
		numberObjectOriginPos = numberObject[0].transform.localPosition;
		etcObjectOriginPos = etcObject.transform.localPosition;
		maxNumber = 9999;
	}
	
	void Start () {
	}

	
	public void setNumberSprite(float inputData){
		// Input is clamped to the range 0 to 9999, so 12000 shows as 9999. For 1234 the loop
		// places 4, 3, 2 and 1 at indexes 0 to 3, and the comma shows because the length exceeds
		// 3.
		if(inputData <= 0){
			inputData = 0;
		}else if(inputData >= maxNumber){
			inputData = (float)maxNumber;
		}
		int length = Mathf.FloorToInt(inputData).ToString().Length;
		for(int i=0; i<numberObject.Length; i++){
			if(i < length){
				numberObject[i].enabled = true;
				numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData/Mathf.Pow(10,i)) % 10];
			}else{
				numberObject[i].enabled = false;
			}
		}
		
		if(commaSpriteObject){
			if(length > 3){
				commaSpriteObject.enabled = true;
			}else{
				commaSpriteObject.enabled = false;
			}
		}
		
		// Offsets etcObject along x by one digit width per unused place, counted against the four
		// digits of 9999; for 56 that is two widths.
		etcObject.transform.localPosition = etcObjectOriginPos + new Vector3(numberObject[0].sprite.bounds.size.x * (maxNumber.ToString().Length - length), 0);
		
	}
	
	
	public void setVisible(bool onoff){
		if(commaSpriteObject){
			commaSpriteObject.enabled = onoff;
		}
		if(etcObject){
			etcObject.enabled = onoff;
		}
		for(int i=0; i<numberObject.Length; i++){
			numberObject[i].enabled = onoff;
		}
	}
}
