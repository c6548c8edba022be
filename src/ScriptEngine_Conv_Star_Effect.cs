/*
 * Animates one star of the result effect. It starts transparent and gets a random offset, angle
 * and inner offset. setStar then chooses its sprite and starts a 0.7 s fade in and out while the
 * sprite spins and the whole object turns.
 */
using UnityEngine;
using System.Collections;

public class ScriptEngine_Conv_Star_Effect : MonoBehaviour {
	public SpriteRenderer starObject;
	public Sprite[] starSprite;

	void Awake () {
		//不可視状態で始める
		iTween.FadeTo(starObject.gameObject,0,0.1f);
	}

	// Use this for initialization
	IEnumerator Start () {
		// Offsets are 20 to 150 in x and 20 to 200 in y, each with a random sign, so a star never
		// sits right on the centre.
		transform.localPosition = new Vector3(randomVal(Random.Range(20f,150f)),
		                                      randomVal(Random.Range(20f,200f)),
		                                      0);
		starObject.transform.localRotation = Quaternion.Euler(new Vector3(0,0,Random.Range(0f,360f)));
		starObject.transform.localPosition = new Vector3(randomVal(Random.Range(50f,70f)),
		                                                 randomVal(Random.Range(50f,70f)),
		                                                 0);
		yield return null;
	}

	public void setStar(int selection) {
		if( selection==0 ) {
			starObject.sprite = starSprite[1];
		} else {
			starObject.sprite = starSprite[0];
		}
		StartCoroutine(rotateStar());
	}

	public IEnumerator rotateStar() {
		//移動開始
		iTween.RotateAdd(starObject.gameObject,iTween.Hash("z",randomVal(540),
		                                                   "time",1f,
		                                                   "easetype","linear"));
		// Turning the parent moves the offset sprite along an arc around this object's position.
		iTween.RotateAdd(this.gameObject,iTween.Hash("z",randomVal(Random.Range(45f,90f)),
		                                             "time",1f,
		                                             "easetype","linear"));
		iTween.FadeTo(starObject.gameObject,1,0.35f);
		yield return new WaitForSeconds(0.35f);
		iTween.FadeTo(starObject.gameObject,0,0.35f);
		yield return new WaitForSeconds(0.35f);
	}

	//valueの値をランダムでマイナスにする
	private float randomVal(float value)
	{
		// A draw of exactly 0 also negates, so e.g. randomVal(540) gives 540 or -540 with about
		// equal odds.
		float i = Random.Range(-100f,100f);
		float f = value;
		if( i>0 ) {
			f*=1f;
		} else {
			f*=-1f;
		}
		return f;
	}
}
