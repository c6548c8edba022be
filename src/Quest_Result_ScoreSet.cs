using UnityEngine;
using System.Collections;

/// <summary>
/// One counter of the result screen: digit sprites, least significant digit in numberObject[0].
/// setScore counts up to the value over countTime seconds; it is started and stopped by name, and
/// setScoreDirect draws the final value at once when the sequence is skipped.
/// </summary>
public class Quest_Result_ScoreSet : MonoBehaviour {
	public SpriteRenderer[] numberObject;
	public Sprite[] numberSprite;
	public float countTime = 0.5f;

	public IEnumerator setScore(int score){
		float time = 0.0f;
		while(time < countTime){
			drawNumber(Mathf.FloorToInt(score * time / countTime));
			time += Time.deltaTime;
			yield return null;
		}
		drawNumber(score);
	}

	public IEnumerator setScoreDirect(int score, Sprite[] sprites){
		if(sprites != null){
			numberSprite = sprites;
		}
		drawNumber(score);
		yield return null;
	}

	/// <summary>
	/// Leading zeros are hidden; 0 shows a single digit. Values past the slots are clamped to all 9s.
	/// </summary>
	void drawNumber(int number){
		number = Mathf.Clamp(number, 0, (int)Mathf.Pow(10, numberObject.Length) - 1);
		int length = number.ToString().Length;
		for(int i=0; i<numberObject.Length; i++){
			numberObject[i].enabled = i < length;
			if(i < length){
				numberObject[i].sprite = numberSprite[(number / (int)Mathf.Pow(10, i)) % 10];
			}
		}
	}
}
