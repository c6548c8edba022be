/*
 * Plays a short result effect: a text sprite bounces into place, a white overlay flashes, and ten
 * stars burst around it. Then the text slides out and the object destroys itself. Selection 0
 * picks the second sprite of each pair, and any other value picks the first.
 */
using UnityEngine;
using System.Collections;

public class ScriptEngine_Conv_Effect : MonoBehaviour {
	public SpriteRenderer successText;
	public SpriteRenderer whiteText;
	public Sprite[] successSprites;
	public Sprite[] whiteSprites;

	public GameObject starObject;

	void Awake () {
		//最初は不可視
		iTween.FadeTo(whiteText.gameObject, 0, 0.1f);
	}

	public IEnumerator showEffect(int selection) {
		if( selection==0 ) {
			successText.sprite = successSprites[1];
			whiteText.sprite = whiteSprites[1];
		} else {
			successText.sprite = successSprites[0];
			whiteText.sprite = whiteSprites[0];
		}

		StartCoroutine(textEffect(true));
		StartCoroutine(starEffect(selection));

		// 1.5 s matches the three 0.5 s steps of textEffect(true), so the exit starts right after
		// the flash fades.
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(textEffect(false));

		// Stars are parented to this object, so they are destroyed with it.
		Destroy(this.gameObject);
	}

	private IEnumerator textEffect(bool onoff)
	{
		if( onoff ) {
			iTween.MoveTo(successText.gameObject,iTween.Hash("time",0.5f,
			                                                 "easetype","easeOutBounce",
			                                                 "y",200f));
			yield return new WaitForSeconds(0.5f);
			iTween.FadeTo(whiteText.gameObject,0.75f,0.5f);
			yield return new WaitForSeconds(0.5f);
			iTween.FadeTo(whiteText.gameObject,0,0.5f);
			yield return new WaitForSeconds(0.5f);
		} else {
			//消える動作
			iTween.MoveTo(successText.gameObject,new Vector3(0,400,0),0.25f);
			yield return new WaitForSeconds(0.25f);
		}
	}

	private IEnumerator starEffect(int selection) {
		// Stars appear as the bounce ends, 0.5 s in.
		yield return new WaitForSeconds(0.5f);
		for( int i=0; i<10; i++ ) {
			GameObject star = (GameObject)Instantiate(starObject);
			star.transform.parent = transform;
			star.name = "starEffect"+i;
			star.GetComponent<ScriptEngine_Conv_Star_Effect>().setStar(selection);
		}
	}
}
