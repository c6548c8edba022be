/*
 * Draws a clamped value of up to six digits as per-digit sprites, with the ones digit in slot 0.
 * Awake captures the start positions that setNumberSprite offsets from. setNumberSprite then picks
 * each digit's sprite, hides unused slots, and adjusts the comma, cost marker or ticket position
 * by type.
 */
using UnityEngine;

public class Scout_numberControl : MonoBehaviour {
	public enum numberType {
		normal = 0,
		ticket,
		cost,
	}
	public numberType type;		//numberのタイプ

	public SpriteRenderer[] numberObject;
	public Sprite[] numberSprite;
	public SpriteRenderer commaSpriteObject;
	public SpriteRenderer costTypeObject;

	private Vector3 numberObjectOriginPos;
	private Vector3 costObjectOriginPos;
	private double maxNumber;

	void Awake()
	{
		numberObjectOriginPos = numberObject[0].transform.position;

		if( costTypeObject ) {
			costObjectOriginPos = costTypeObject.transform.localPosition;
		}

		//最大数には999999を入れておく。（それ以上は扱えないので）
		maxNumber = 999999;
	}

	void Start () {
	}

	public void setNumberSprite(float inputData)
	{
		if( inputData<=0 ) {
			inputData = 0;
		} else if( inputData >= maxNumber ) {
			inputData = (float)maxNumber;
		}

		//inputDataの桁数をStringの文字数からもらう
		int digitValue = Mathf.FloorToInt(inputData).ToString().Length;
		
		for( int i=0; i<numberObject.Length; i++ ) {
			if( i<digitValue ) {
				//現在値が桁数より小さかったら数字を表示する
				numberObject[i].enabled = true;
				// Slot i gets digit i counted from the right: for 1234, slot 1 uses
				// floor(123.4)=123, and 123%10=3.
				numberObject[i].sprite = numberSprite[Mathf.FloorToInt(inputData/Mathf.Pow(10,i))%10];
			} else {
				//現在値が桁数で表示できない部分は不可視にする
				numberObject[i].enabled = false;
			}
		}

		//kなどのコンマ部分の処理（必要なら）
		if( commaSpriteObject ) {
			if( digitValue>3 ) {
				commaSpriteObject.enabled = true;
			} else {
				commaSpriteObject.enabled = false;
			}
		}

		//コスト部分
		if( type==numberType.cost && costTypeObject ) {
			// Moves the marker one digit width per missing digit below six, less 15: three digits
			// with width 20 give 20*3-15=45.
			costTypeObject.transform.localPosition = costObjectOriginPos + new Vector3(numberObject[0].sprite.bounds.size.x*(maxNumber.ToString().Length-digitValue)-15,0);
		}

		//チケット部分を一桁（0）の時だけ左に補正
		if( type==numberType.ticket && digitValue==1 ) {
			// This shifts digit 0 one digit width left of its captured world position.
			numberObject[0].transform.position = numberObjectOriginPos + new Vector3(-numberObject[0].sprite.bounds.size.x,0);
		}
	}

	public void setVisible(bool onoff)
	{
		if( commaSpriteObject ) {
			commaSpriteObject.enabled = onoff;
		}
		if( costTypeObject ) {
			costTypeObject.enabled = onoff;
		}

		for( int i=0; i<numberObject.Length; i++ ) {
			numberObject[i].enabled = onoff;
		}
	}
}
