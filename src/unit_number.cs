/*
 * Shows a number clamped to 0..999999 using one sprite renderer per digit, with numberObject[0]
 * holding the ones digit. Digit renderers that aren't needed are hidden, and the comma sprite
 * appears from four digits up.
 */
using UnityEngine;

public class unit_number : MonoBehaviour {
	public SpriteRenderer[] numberObject;
	public Sprite[] numberSprite;
	public SpriteRenderer commaSpriteObject;
	Vector3 numberObjectOriginPos;
	double maxNumber;
	// Use this for initialization
	void Awake () {
		numberObjectOriginPos = numberObject[0].transform.localPosition;
	}
	void Start () {
	
	}
	
	public void setNumberSprite(float inputData)
	{
		if(inputData <= 0)
		{
			inputData = 0;
		}
		else if(inputData >= 999999)
		{
			inputData = 999999;
		}
		// The digit count decides how many renderers show. For example, 1234.7 floors to 1234,
		// which has 4 digits, so indices 0..3 get sprites 4, 3, 2 and 1 and the comma turns on. An
		// input of 0 still shows a single zero.
		int temp = Mathf.FloorToInt(inputData).ToString().Length;
		for(int i = 0 ; i < numberObject.Length; i++)
		{
		    if(i<temp)
		    {
		        numberObject[i].GetComponent<Renderer>().enabled = true;
		        numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData / Mathf.Pow(10, i))%10];
		    }
		    else
		    {
		        numberObject[i].GetComponent<Renderer>().enabled = false;
		    }
		}
		if(commaSpriteObject)
		{
			if(temp > 3)
			{
				commaSpriteObject.GetComponent<Renderer>().enabled = true;
			}
			else
			{
				commaSpriteObject.GetComponent<Renderer>().enabled = false;
			}
		}
	}
	public void setVisible(bool onoff)
	{
		if(commaSpriteObject)
		{
			commaSpriteObject.GetComponent<Renderer>().enabled = onoff;
		}
	    for(int i = 0 ; i < numberObject.Length; i++)
	    {
	        numberObject[i].GetComponent<Renderer>().enabled = onoff;
	    }
	}
}
