/*
 * Draws a number with one sprite per digit slot, slot 0 holding the ones digit, after clamping it
 * between 0 and the largest value the slots can hold. Awake derives that limit; setNumberSprite
 * fills, zero-fills or hides slots by numberType, toggles the optional separators and places the
 * sign left of the highest digit. setVisible switches all parts together.
 */
using UnityEngine;

public class quest_number : MonoBehaviour
{

    public type numberType;

    public SpriteRenderer[] numberObject;
    public Sprite[] numberSprite;
    public SpriteRenderer comma1SpriteObject;
    public SpriteRenderer comma2SpriteObject;
    public SpriteRenderer signObject;

    Vector3 numberObjectOriginPos;
    double maxNumber;

    void Awake()
    {
        numberObjectOriginPos = numberObject[0].transform.position;
        string temp = string.Empty;
        // One 9 per slot: three slots give a limit of 999.
        for (int i=0; i<numberObject.Length; i++){
            temp += "9";
        }
        maxNumber = float.Parse(temp);

    }

    public void setNumberSprite(float inputData)
    {
        if (inputData <= 0) {
            inputData = 0;
        }
        else if (inputData >= maxNumber) {
            inputData = (float)maxNumber;
        }

        // Digit count of the whole part: 1234 gives 4, and a clamped 0 gives 1, so the ones slot
        // is always drawn.
        int length = Mathf.FloorToInt(inputData).ToString().Length;

        for (int i = 0; i < numberObject.Length; i++) {
            if (i < length) {
                numberObject[i].enabled = true;
                // Slot i gets floor(value / 10^i) mod 10, so 1234 puts 4 in slot 0 and 1 in slot
                // 3. Unused higher slots show 0 only for questTime (5 in two slots reads 05) and
                // are hidden otherwise.
                numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData / Mathf.Pow(10, i)) % 10];
            }
            else if (numberType == type.questTime) {
                numberObject[i].enabled = true;
                numberObject[i].sprite = numberSprite[0];
            }
            else {
                numberObject[i].enabled = false;
            }
        }

        if (comma1SpriteObject) {
			if (length > 3) {
				comma1SpriteObject.enabled = true;
			}
			else {
				comma1SpriteObject.enabled = false;
			}
        }

        if (comma2SpriteObject) {
            if (numberType == quest_number.type.questObject) {
                if (length > 6) {
                    comma2SpriteObject.enabled = true;
                }
                else {
                    comma2SpriteObject.enabled = false;
                }
            }
            else if (numberType == type.questButton) {
                // The offset of (6 - length) digit widths is added to the current position rather
                // than a stored one, so it builds up over repeated calls.
                comma2SpriteObject.transform.position = comma2SpriteObject.transform.position + new Vector3(numberObject[0].sprite.bounds.size.x * (6 - length), 0);
            }
        }
        
        if (signObject) {
            // The sign sits length digit widths left of slot 0: with 3 digits 20 units wide it
            // lands 60 units left.
            signObject.transform.localPosition = numberObject[0].transform.localPosition - new Vector3(numberObject[0].sprite.bounds.size.x * length, 0);
        }
    }

    /// <summary>
    /// Expects "a.b" (or "a,b" where the locale writes a decimal comma) and shows only the last
    /// digit of each part: slot 1 gets a's and slot 0 gets b's. Input without a separator throws.
    /// </summary>
    public void setRatioNumberSprite(string inputData)
    {
        string[] dot = inputData.Split('.', ',');

        float firstNumber = float.Parse(dot[0]);
        float secondNumber = float.Parse(dot[1]);

        numberObject[1].sprite = numberSprite[Mathf.FloorToInt(firstNumber % 10)];
        numberObject[0].sprite = numberSprite[Mathf.FloorToInt(secondNumber % 10)];
    }

    public void setVisible(bool onoff) 
    {
        if (comma1SpriteObject)
            comma1SpriteObject.enabled = onoff;
        if (comma2SpriteObject)
            comma2SpriteObject.enabled = onoff;
        if (signObject)
            signObject.enabled = onoff;

        for (int i = 0; i < numberObject.Length; i++) {
            numberObject[i].enabled = onoff;
        }
    }

    /// <summary>
    /// Only questObject, questButton and questTime change what setNumberSprite does; other values
    /// take its default path.
    /// </summary>
    public enum type
    {
        questObject,
        questButton,
        questTime,
        questRatio,
        questSuccess,
    }
}
