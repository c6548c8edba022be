/*
 * Shows each sprite in logoSprites in turn with a fade-in, a two-second hold and a fade-out, then
 * tracks the AfterSplash event and loads scene_Login.
 */
using UnityEngine;
using System.Collections;
using FiveRocksUnity;

public class logo_core : MonoBehaviour {

	public SpriteRenderer logoObject = null;
	public Sprite[] logoSprites;
	
	private GameManager GM;

	private void Awake()
	{
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();

		logoObject.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	}

	IEnumerator Start()
	{
		GM.setLoadingScreen(false);

		for(int i = 0; i < logoSprites.Length; i++)
		{
			logoObject.sprite = logoSprites[i];

            float startTime = Time.time;
            float alpha = 0.0f;
            // Alpha is the number of seconds since startTime, so the fade takes about one second:
            // at 0.5 s alpha is 0.5. The loop ends once alpha passes 1, and alpha is then pinned
            // to exactly 1.
            while(alpha <= 1.0f)
            {
                alpha = Time.time - startTime;
                logoObject.color = new Color(1.0f, 1.0f, 1.0f, alpha);
                yield return new WaitForEndOfFrame();
            }
            logoObject.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

            yield return new WaitForSeconds(2.0f);

            startTime = Time.time;
            while(alpha >= 0.0f)
            {
                alpha = 1.0f - (Time.time - startTime);
                logoObject.color = new Color(1.0f, 1.0f, 1.0f, alpha);
                yield return new WaitForEndOfFrame();
            }
            logoObject.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}

		FiveRocks.TrackEvent("StartUp", "AfterSplash", 0L);
		GM.loadScene("scene_Login");
	}
}
