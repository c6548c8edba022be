/*
 * Counts down by showing sprites 3, 2, 1 and 0 of counterNumberSprite in turn, each fading from
 * full to no opacity while growing. initCounter is a coroutine the caller must start and can wait
 * on; it finishes after about four seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Quest_Game_Counter : MonoBehaviour {
	public Sprite[] counterNumberSprite;
	public SpriteRenderer counterSpriteRenderer;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public IEnumerator initCounter()
	{
		// Each number lasts about one second, because alpha drops by the frame time from 1 until
		// it is no longer positive; scale 4 - 3 * alpha grows from 1 to 4, for example 2.5 at
		// alpha 0.5.
		float alpha = 1.0f;
		counterSpriteRenderer.color = new Color(1.0f,1.0f,1.0f,0);
		// Needs at least four sprites in counterNumberSprite.
		counterSpriteRenderer.sprite = counterNumberSprite[3];
		while(alpha > 0.0f)
		{
			counterSpriteRenderer.transform.localScale = new Vector3((4-3*alpha),(4-3*alpha));
			counterSpriteRenderer.color = new Color(1.0f,1.0f,1.0f,alpha);
			alpha-=Time.deltaTime;
			yield return null;
		}
		
		alpha = 1.0f;
		counterSpriteRenderer.color = new Color(1.0f,1.0f,1.0f,0);
		counterSpriteRenderer.sprite = counterNumberSprite[2];
		
		while(alpha > 0.0f)
		{
			counterSpriteRenderer.transform.localScale = new Vector3((4-3*alpha),(4-3*alpha));
			counterSpriteRenderer.color = new Color(1.0f,1.0f,1.0f,alpha);
			alpha-=Time.deltaTime;
			yield return null;
		}
		
		alpha = 1.0f;
		counterSpriteRenderer.color = new Color(1.0f,1.0f,1.0f,0);
		counterSpriteRenderer.sprite = counterNumberSprite[1];
		
		while(alpha > 0.0f)
		{
			counterSpriteRenderer.transform.localScale = new Vector3((4-3*alpha),(4-3*alpha));
			counterSpriteRenderer.color = new Color(1.0f,1.0f,1.0f,alpha);
			alpha-=Time.deltaTime;
			yield return null;
		}
		
		alpha = 1.0f;
		counterSpriteRenderer.color = new Color(1.0f,1.0f,1.0f,0);
		counterSpriteRenderer.sprite = counterNumberSprite[0];
		while(alpha > 0.0f)
		{
			counterSpriteRenderer.transform.localScale = new Vector3((4-3*alpha),(4-3*alpha));
			counterSpriteRenderer.color = new Color(1.0f,1.0f,1.0f,alpha);
			alpha-=Time.deltaTime;
			yield return null;
		}
		
		
		yield return null;
	}
}
