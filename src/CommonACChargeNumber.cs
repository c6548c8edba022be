/*
 * Draws a price of up to seven digits using digit sprites, thousands commas and a currency sign
 * chosen by region. setNumberSprite clamps the value, fills the digits ones-first, toggles each
 * comma by digit count, then shifts the sign by the number of unused digit places.
 */
using UnityEngine;
using static CommonFunc;

public class CommonACChargeNumber : MonoBehaviour
{
	GameManager GM;
	public SpriteRenderer[] numberObject;
    public Sprite[] numberSprite;

    public SpriteRenderer comma1;
    public SpriteRenderer comma2;

    public SpriteRenderer priceObject;
    public Sprite[] priceSprite;

    Vector3 numberObjectOriginPos;
    Vector3 xMarkOriginPos;
    Vector3 priceObjectOriginPos;

    double maxNumber;

    void Awake () {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager> ();
        numberObjectOriginPos = numberObject[0].transform.localPosition;
        priceObjectOriginPos = priceObject.transform.localPosition;
        maxNumber = 9999999;
    }

    /// <summary>
    /// Toggles the SpriteRenderer on every direct child, so each child needs one.
    /// </summary>
    public void setVisible(bool onoff)
    {
        foreach (Transform child in this.transform)
            child.GetComponent<SpriteRenderer>().enabled = onoff;
    }

    /// <summary>
    /// Values are clamped to 0..9999999. 1234567 has seven digits and turns on both commas; 4500
    /// turns on only comma1. Digit i shows the i-th decimal place counting from the ones.
    /// </summary>
    public void setNumberSprite(float inputData, Constains.regionCode reg)
    {

        if (inputData <= 0)
        {
            inputData = 0;
        }
        else if (inputData >= maxNumber)
        {
            inputData = (float)maxNumber;
        }
        int tempLength = Mathf.FloorToInt(inputData).ToString().Length;

        for (int i = 0; i < numberObject.Length; i++)
        {
            if (i < tempLength)
            {
                numberObject[i].enabled = true;
                    numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData / Mathf.Pow(10, i)) % 10];
            }
            else
            {
                numberObject[i].enabled = false;
            }
        }

        if (comma1)
        {
            if (tempLength > 3)
            {
                comma1.enabled = true;
            }
            else
            {
                comma1.enabled = false;
            }
        }

        if (comma2)
        {
            if (tempLength > 6)
            {
                comma2.enabled = true;
            }
            else
            {
                comma2.enabled = false;
            }
        }

        // A region other than KR, JP or EN leaves the sign with whatever sprite it already had.
        switch (reg)
        {
            case Constains.regionCode.KR:
                priceObject.sprite = priceSprite[0];
                break;

            case Constains.regionCode.JP:
                priceObject.sprite = priceSprite[1];
                break;

            case Constains.regionCode.EN:
                priceObject.sprite = priceSprite[2];
                break;
        }

        // Moves the sign by one digit width per unused digit, e.g. 5 digits moves it 2 widths. The
        // move is measured from the sign's starting position, so repeated calls give the same place.
        priceObject.transform.localPosition = priceObjectOriginPos;
        priceObject.transform.position += new Vector3(numberObject[0].sprite.bounds.size.x * (maxNumber.ToString().Length - tempLength), 0);
	}
}
