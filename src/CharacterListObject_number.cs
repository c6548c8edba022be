/*
 * Shows a number as a row of digit sprites, with the ones digit in numberObject[0]; card rows use
 * it for their stats. Mental values of 30 or less are drawn with the mentalLowNumberSprite set.
 */
using UnityEngine;

public class CharacterListObject_number : MonoBehaviour {

	public enum type{
		cost,
		level,
		mental,
		talent,
		passion,
		visual
	}

	public type numberType;
	public SpriteRenderer[] numberObject;
    public SpriteRenderer commaSpriteObject;

	public Sprite[] numberSprite;
    public Sprite[] mentalLowNumberSprite;
	Vector3 numberObjectOriginPos;

	void Awake () {
		numberObjectOriginPos = numberObject[0].transform.position;
	}
	
	void Start () {
	
	}

	/// <summary>
	/// The input is clamped to 0..999999 and floored. For example, 1234 lights four slots showing
	/// 4, 3, 2, 1 from index 0 upward, hides the remaining slots, and turns on the comma because
	/// there are more than three digits.
	/// </summary>
	public void setNumberSprite(float inputData){

        if (inputData <= 0)
        {
            inputData = 0;
        }
        else if (inputData >= 999999)
        {
            inputData = 999999;
        }

		int tempLength = Mathf.FloorToInt (inputData).ToString () .Length;
	
        for (int i = 0; i < numberObject.Length; i++){
            //체력 30 이하이면 수치 표시를 다르게 해준다
            if (i < tempLength){
                numberObject[i].enabled = true;
                // The low sprite set applies only to mental-type numbers, and the choice is made
                // per digit from the whole value.
                if (this.numberType == type.mental && inputData <= 30)
                    numberObject[i].sprite = mentalLowNumberSprite[Mathf.FloorToInt(inputData / Mathf.Pow(10, i)) % 10];
                else
				    numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData / Mathf.Pow(10, i)) % 10];
			}
			else{
                numberObject[i].enabled = false;
			}
		}

        if (commaSpriteObject)
        {
            if (tempLength > 3)
            {
                commaSpriteObject.enabled = true;
            }
            else
            {
                commaSpriteObject.enabled = false;
            }
        }
	}
}
