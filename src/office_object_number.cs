/*
 * Shows a non-negative number with one sprite per digit. Awake sets a cap from numType.
 * setNumberSprite clamps the input into 0..cap, fills digit renderers from the lowest digit
 * upward, hides or zero-pads the rest, then sets commas for the types that use them. numType must
 * be set before Awake, because the cap is assigned only there.
 */
using UnityEngine;

public class office_object_number : MonoBehaviour {
	public enum numberType
	{
		level,
		monthlyFame,
		totalFame,
		friendMax,
		friendCurrent,
		achievementMax,
		achievementCurrent,
		friendRanking,
		expFront,
		expRear,
		costumeLevel
	}
 	public numberType	numType;
	/// <summary>
	/// The largest value shown; larger inputs display this cap instead.
	/// </summary>
	double				maxNumber;
	
	/// <summary>
	/// numberObject[0] is the ones digit, and index i holds the i-th digit counted from the right.
	/// </summary>
	public SpriteRenderer[]	numberObject; // 1, 23, 45, 67
	public Sprite[]			numberSprite; // 0 ~ 9 <- 1, ~ 10 ^
 	
	// 3桁ごとのコンマ
	public SpriteRenderer 	comma1;
	public SpriteRenderer 	comma2;
	public SpriteRenderer 	comma3;
	
	void Awake()
	{
		switch(numType)
		{
			case numberType.level:
				maxNumber = 999;
				break;
			case numberType.monthlyFame:
				maxNumber = 100000000;
				break;
			case numberType.totalFame:
				maxNumber = 10000000000;
				break;
			case numberType.friendCurrent:
				maxNumber = 999;
				break;
			case numberType.friendMax:
				maxNumber = 99;
				break;
			case numberType.achievementCurrent:
				maxNumber = 999;
				break;
			case numberType.achievementMax:
				maxNumber = 999;
				break;
			case numberType.friendRanking:
				maxNumber = 9999999;
				break;
			case numberType.expFront:
				maxNumber = 99;
				break;
			case numberType.expRear:
				maxNumber = 99;
				break;
			case numberType.costumeLevel:
				maxNumber = 999;
				break;
		}
	}
	
	public void setNumberSprite(float inputData)
	{
		if(inputData <= 0)
			inputData = 0;
		else if(inputData >= maxNumber)
			inputData = (float)maxNumber;
		
		// The digit count of the whole part. An input of 0 gives length 1, so a single 0 is shown.
		int length = ((long)System.Math.Floor(inputData)).ToString().Length;
		
		for(int index = 0; index < numberObject.Length; ++index)
		{
			if(index < length)
			{
				numberObject[index].enabled = true;
				// Picks digit index by dividing by 10^index and taking the remainder. For 4052 at
				// index 2, floor(4052/100) = 40 and 40 % 10 = 0.
				numberObject[index].sprite = numberSprite[(int)((long)System.Math.Floor(inputData / Mathf.Pow(10, index)) % 10)];
			}
			else
			{
				// expRear pads unused higher digits with 0 so the fraction keeps its leading zero.
				// The 5 from "24.05" fills index 0 with 5 and index 1 with 0.
				if(numType == numberType.expRear)
				{
					numberObject[index].enabled = true;
					numberObject[index].sprite = numberSprite[0];
				}
				else
					numberObject[index].enabled = false;
			}
		}
		
		switch(numType)
		{
			case numberType.monthlyFame:
				
				// Comma 1 appears for more than three digits and comma 2 for more than six, so
				// 1234567 shows both.
				if(length > 3)
					comma1.enabled = true;
				else
					comma1.enabled = false;
				
				if(length > 6)
					comma2.enabled = true;
				else
					comma2.enabled = false;
				
				break;
			case numberType.totalFame:
				
				if(length > 3)
					comma1.enabled = true;
				else
					comma1.enabled = false;
				
				if(length > 6)
					comma2.enabled = true;
				else
					comma2.enabled = false;
				
				break;
			case numberType.friendRanking:
				
				if(length > 3)
					comma1.enabled = true;
				else
					comma1.enabled = false;
				
				if(length > 6)
					comma2.enabled = true;
				else
					comma2.enabled = false;
				
				break;
			case numberType.costumeLevel:
				// costumeLevel always shows comma1. It is moved left of the ones digit by length
				// times that digit's sprite width.
				comma1.transform.localPosition = numberObject[0].transform.localPosition - new Vector3(numberObject[0].sprite.bounds.size.x * length,0);
				comma1.enabled = true;
				break;
		}
	}
}
