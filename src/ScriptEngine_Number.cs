/*
 * Draws a clamped, non-negative whole number as digit sprites from the ones slot upward, capped at
 * 999 for cost and 99 for ticket by the type field read in Awake. Awake records the first digit's
 * starting position, which setNumberSprite restores on every call before it may move a single
 * digit.
 */
using UnityEngine;

public class ScriptEngine_Number : MonoBehaviour {
	public SpriteRenderer[] numberObject;
	public Sprite[] numberSprite;
	public SpriteRenderer commaSpriteObject;
	public SpriteRenderer costTypeObject;
	public enum numberType {
		cost = 0,
		ticket = 1
	}
	public numberType type;
	Vector3 numberObjectOriginPos;
	Vector3 costObjectOriginPos;
	double maxNumber;

	void Awake(){
		numberObjectOriginPos = numberObject[0].transform.position;
		costObjectOriginPos = costTypeObject.transform.position;

		switch (type)
		{
			case numberType.cost:
				maxNumber = 999;
			break;
			
			case numberType.ticket:
				maxNumber = 99;
			break;
		}
	}

	public void setNumberSprite (float inputData)
	{
		numberObject[0].transform.position = numberObjectOriginPos;
		if (inputData <= 0)
		{
			inputData = 0;
		} else if (inputData >= maxNumber) {
			inputData = (float)maxNumber;
		}
		int cnt, i;
		// The digit count is the length of the floored value's text, so a clamped negative gives
		// "0" and a count of 1.
		cnt = Mathf.FloorToInt(inputData).ToString().Length;

		for(i = 0 ; i < numberObject.Length ; i++)
		{
			if(i < cnt)
			{
				numberObject[i].enabled = true;
				// Slot i shows floor(value / 10^i) % 10, so 250 fills slots 0, 1 and 2 with 0, 5
				// and 2 and hides any further slots.
				numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData/Mathf.Pow(10, i))%10];
			}
			else
			{
				numberObject[i].enabled = false;
			}
		}
		if(commaSpriteObject)
		{
			if(cnt > 3)
			{
				commaSpriteObject.enabled = true;
			}
			else
			{
				commaSpriteObject.enabled = false;
			}
		}

		// 한 자리 수일 경우 숫자의 포지션을 두 번째 자리 위치로 옮긴다.
		switch(cnt)
		{
			// A single digit moves to the tens slot's position, and the reset at the top of the
			// method undoes this on the next call.
			case 1:
				numberObject[0].transform.position = numberObject[1].transform.position;
				break;
		}
	}

	public void setVisible(bool onoff)
	{
		if(commaSpriteObject)
		{
			commaSpriteObject.enabled = onoff;;
		}
		for(int i = 0 ; i < numberObject.Length ; i++)
		{
				numberObject[i].enabled = onoff;
		}
		if(type == numberType.ticket)
		{
			costTypeObject.enabled = onoff;
		}
	}
}
