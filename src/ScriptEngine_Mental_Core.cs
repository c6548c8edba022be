/*
 * Shows a mental value from 0 to 100 as digit sprites and animates it toward a new target. Update
 * clamps nowMental every frame and redraws the digits, while the setMental coroutine only changes
 * nowMental, so the display follows the animation.
 */
using UnityEngine;
using System.Collections;

public class ScriptEngine_Mental_Core : MonoBehaviour {
	public SpriteRenderer[] numberObject;
	public Sprite[] numberSprite;
	float nowMental;

	void Awake(){
	}

	// Update is called once per frame
	void Update () {

		if(nowMental <= 0) {
			nowMental = 0;
		} else if (nowMental >= 100) {
			nowMental = 100;
		}
		// numberObject[0] holds the ones digit, [1] the tens and [2] the hundreds, which only 100
		// needs; for 47.6 the tens index is floor(4.76)%10 = 4 and the ones index floor(7.6) = 7.
		if (nowMental != 100)
		{
			numberObject[2].enabled = false;
			if(nowMental >= 10)
			{
				numberObject[1].enabled = true;
				numberObject[1].sprite = numberSprite[Mathf.FloorToInt(nowMental/10)%10];
				numberObject[0].sprite = numberSprite[Mathf.FloorToInt(nowMental%10)];
			}
			else
			{
				numberObject[1].enabled = false;
				numberObject[0].sprite = numberSprite[Mathf.FloorToInt(nowMental%10)];
			}
		}
		else
		{
			numberObject[2].enabled = true;
			numberObject[2].sprite = numberSprite[1];
			numberObject[1].sprite = numberSprite[0];
			numberObject[0].sprite = numberSprite[0];
		}
	}
	public IEnumerator setMental(float newMental)
	{
		// Each step adds the whole difference times Time.deltaTime, so the target is passed once
		// the accumulated delta time reaches about one second; the final assignment then sets it
		// exactly.
		float tempFloat = newMental - nowMental;
		
		// 바꾸기 전 mental 점점 변경 하는 용도로 사용.
		while(newMental != nowMental)
		{
			nowMental += tempFloat * Time.deltaTime;
			if(tempFloat > 0)
			{
				if(nowMental >= newMental)
				{
					break;
				}
			}
			else if(tempFloat < 0)
			{
				if(nowMental <= newMental)
				{
					break;
				}
			}
			yield return new WaitForFixedUpdate();
		}
		nowMental = newMental;
		yield return null;
	}
}
