/*
 * Draws a number with digit sprites, clamped to the range 0 to 99999, with the ones digit in
 * numberObject[0] and unused digit objects hidden. A comma sprite shows when there are more than
 * three digits. The popup type also shifts its own position so that shorter numbers line up.
 */
using UnityEngine;

public class vote_numbers : MonoBehaviour
{
    public enum numberType
    {
        normal  = 0,
        popup  = 1
    }

    public SpriteRenderer[] numberObject;

    public Sprite[] numberSprite;

    public SpriteRenderer commaSpriteObject;

    private Vector3 numberObjectOriginPos;

    private double maxNumber;

    public numberType type;

    private void Awake()
    {
        this.numberObjectOriginPos = new Vector3(this.numberObject[0].transform.localPosition.x, 0);

        this.maxNumber = 99999;
    }

    // Use this for initialization
    private void Start()
    {
    }

    public void setNumberSprite(float inputData)
    {
        if (inputData <= 0)
        {
            inputData = 0;
        }
        else if (inputData >= this.maxNumber)
        {
            inputData = (float)this.maxNumber;   
        }
        // The digit count of the floored value; 0 gives length 1 and shows a single "0".
        int length = Mathf.FloorToInt(inputData).ToString().Length;
        
        for (int i = 0; i < this.numberObject.Length; i++)
        {
            if (i < length)
            {
                this.numberObject[i].enabled = true;
                // Digit i is floor(value / 10^i) % 10. Example: for 1234 and i 2, this gives 12 %
                // 10 = 2.
                this.numberObject[i].sprite = this.numberSprite[Mathf.FloorToInt(inputData / Mathf.Pow(10, i)) % 10];
            }
            else
            {
                this.numberObject[i].enabled = false;
            }
        }

        if (this.commaSpriteObject)
        {
            if (length > 3)
            {
                this.commaSpriteObject.enabled = true;
            }
            else
            {
                this.commaSpriteObject.enabled = false;
            }
        }

        if (this.type == numberType.popup) {
            // pivot 맞추기
            this.transform.localPosition -= new Vector3(this.numberObject[0].sprite.bounds.size.x * (this.maxNumber.ToString().Length - length), 0);
            
            if (length > 3)
            {
                this.transform.localPosition += new Vector3(this.commaSpriteObject.sprite.bounds.size.x * 0.5f, 0);
            }
        }
    }

    public void setVisible(bool onoff)
    {
        if ((bool)this.commaSpriteObject)
        {
            this.commaSpriteObject.enabled = onoff;
        }

        for (int i = 0; i < this.numberObject.Length; i++)
        {
            this.numberObject[i].enabled = onoff;
        }
    }
}
