/*
 * Shows a number with one sprite per digit, numberObject[0] being the ones digit, [1] the tens and
 * so on, and hides digits beyond the value's length. Awake derives the largest displayable value
 * from the digit count, and setNumberSprite clamps input into 0..that value. The comma sprite,
 * level sprite and up/down arrow animations are handled when assigned.
 */
using UnityEngine;

public class produce_numberControl : MonoBehaviour
{
    public SpriteRenderer[] numberObject;   //표현할 숫자 오브젝트 배열(모두가 일의 자리)
    public SpriteRenderer commaSpriteObject;    //콤마찍히는 스프라이트
    public Sprite[] numberSprite;           //스프라이트 목록
    public Sprite questionSprite;           //?스프라이트
    public Animation arrowDownAnimation;
    public Animation arrowUpAnimation;
    public SpriteRenderer arrowDown1;
    public SpriteRenderer arrowDown2;
    public SpriteRenderer arrowUP1;
    public SpriteRenderer arrowUp2;
    public SpriteRenderer levelSprite;

    private Vector3 numberObjectOriginPos;
    private float maxNumber;

    private void Awake()
    {
        numberObjectOriginPos = numberObject[0].transform.position;

        if (arrowDown1 && arrowDown2)
        {
            arrowDown1.enabled = arrowDown2.enabled = false;
        }
        if (arrowUP1 && arrowUp2)
        {
            arrowUP1.enabled = arrowUp2.enabled = false;
        }

        string tempString = string.Empty;
        for (int i = 0; i < numberObject.Length; i++)
        {
            tempString += "9";
        }

        // One "9" per digit object, e.g. three digits give a maximum of 999.
        maxNumber = float.Parse(tempString);
    }

    private void Start()
    {
    }

    public void setNumberSprite(float inputData)
    {
        // Negative input shows a single "0".
        if (inputData <= 0)
        {
            inputData = 0;
        }
        else if (inputData >= maxNumber)
        {
            inputData = maxNumber;
        }

        // Digit count of the floored value, e.g. 1234.7 gives "1234", 4 digits.
        int inputSpriteNum = Mathf.FloorToInt(inputData).ToString().Length;

        for (int i = 0; i < numberObject.Length; i++)
        {
            if (i < inputSpriteNum)
            {
                numberObject[i].enabled = true;
                // Digit i is floor(value / 10^i) % 10, e.g. for 1234 and i = 2, floor(12.347) =
                // 12, giving 2.
                numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData / Mathf.Pow(10, i)) % 10];
            }
            else
            {
                numberObject[i].enabled = false;

            }
        }

        if (commaSpriteObject)
        {
            // The comma appears only for more than three digits.
            if (inputSpriteNum > 3)
            {
                commaSpriteObject.enabled = true;
            }
            else
            {
                commaSpriteObject.enabled = false;
            }
        }

        if (levelSprite)
        {
            // The level sprite moves left of the ones digit by the ones sprite's width times the
            // digit count, e.g. 3 digits 20 wide put it 60 units left.
            levelSprite.transform.localPosition = numberObject[0].transform.localPosition - new Vector3(numberObject[0].sprite.bounds.size.x * inputSpriteNum, 0);
            levelSprite.enabled = true;

        }

    }

    public void setAnimationOn(bool upNdown)
    {
        if (upNdown)
        {
            arrowUpAnimation.Play();
        }
        else
        {
            arrowDownAnimation.Play();
        }
    }

    /// <summary>
    /// Unlike Awake, this assumes all four arrow renderers are assigned.
    /// </summary>
    public void setAnimationOff()
    {
        if (arrowUpAnimation.isPlaying)
        {
            arrowUpAnimation.Stop();
        }

        if (arrowDownAnimation.isPlaying)
        {
            arrowDownAnimation.Stop();
        }

        arrowDown1.enabled = arrowDown2.enabled = false;
        arrowUP1.enabled = arrowUp2.enabled = false;
    }

    /// <summary>
    /// Every digit slot and the comma are shown, with the question sprite in each slot.
    /// </summary>
    public void setQuestionMark()
    {
        setAnimationOff();

        for (int i = 0; i < numberObject.Length; i++)
        {
            numberObject[i].enabled = true;
            numberObject[i].sprite = questionSprite;
        }

        if (commaSpriteObject)
        {
            commaSpriteObject.enabled = true;
        }
    }

}
