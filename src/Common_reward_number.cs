/*
 * Shows a number from 0 to 999999 as a row of digit sprites, with an optional comma sprite and an
 * extra sprite whose position depends on how many digits are shown. setVisible and setAlpha switch
 * or fade the parent renderer and every child renderer together.
 */
using UnityEngine;

public class Common_reward_number : MonoBehaviour {
	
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
		// Cached once, so each setNumberSprite call offsets the extra sprite from this fixed base
		// instead of adding to the previous offset.
		etcObjectOriginPos = etcObject.transform.localPosition;
		maxNumber = 999999;
	}
	void Start()
	{
	}
	
	public void setNumberSprite(float inputData, bool iorg) {
		if (inputData <= 0) {
			inputData = 0;
		}
		else if (inputData >= maxNumber) {
			inputData = (float) maxNumber;
		}
		
		// Digit count after clamping, e.g. 12345 gives 5 and 0 gives 1. At least element 0
		// therefore always gets a sprite.
		int sizeInputData = Mathf.FloorToInt (inputData).ToString ().Length;
		
		for (int i=0; i<numberObject.Length; i++) {
			if(i < sizeInputData){
				numberObject[i].enabled = true;
				// Element i shows the 10^i digit: for 12345 and i=1, floor(1234.5) is 1234, and
				// 1234 % 10 is 4. Digits past numberObject.Length are not drawn.
				numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData / Mathf.Pow(10, i)) % 10];
			}else{
				numberObject[i].enabled = false;
			}
		}
		if (commaSpriteObject) 
		{
			if(sizeInputData > 3)commaSpriteObject.enabled = true;
			else commaSpriteObject.enabled = false;
		}
		etcObject.enabled = iorg;
		// Moves the extra sprite one digit width for each unused place out of the six in "999999".
		// For example, 12345 moves it one width and 0 moves it five.
		etcObject.transform.localPosition = etcObjectOriginPos + new Vector3(numberObject[0].sprite.bounds.size.x * (maxNumber.ToString().Length - sizeInputData), 0);
	}
	
	public void setVisible (bool onoff)
	{
		GetComponent<SpriteRenderer>().enabled = onoff;
		if(commaSpriteObject)commaSpriteObject.enabled = onoff;
		if(etcObject)etcObject.enabled = onoff;
		for(int i=0; i<numberObject.Length ; i++)numberObject[i].enabled = onoff;
	}
	
	public void setAlpha (float alpha)
	{
		GetComponent<SpriteRenderer>().color = new Color(1,1,1,alpha);
		for(int i=0; i<numberObject.Length ; i++)numberObject[i].color = new Color(1,1,1,alpha);
		if(commaSpriteObject)commaSpriteObject.color = new Color(1,1,1,alpha);
		if(etcObject)etcObject.color = new Color(1,1,1,alpha);
	}
}
