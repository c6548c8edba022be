/*
 * Plays a one-off shimmer. On Start it runs yugami for 2 seconds and 1 loop, cycling the sprites
 * back and forth while scaling and fading the object up then down, then destroys the object. The
 * sprite cycle never ends by itself and stops only when the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class tutorial_yugami : MonoBehaviour
{
    public Sprite[] yugamiSprite;
    public float frameTime;
    private SpriteRenderer yugamiSpriteRenderer;
    public float totalTime = 4;
	// Use this for initialization
	void Start () {
        StartCoroutine(yugami(2, 1));
	}
	
	// Update is called once per frame
	void Update () {
	

	}

    public IEnumerator yugami(float totalT = 2, int loop = 1)
    {
        // This overwrites the public totalTime, so the value of 4 set in the field declaration is
        // replaced by the argument.
        totalTime = totalT;
        yugamiSpriteRenderer = this.GetComponent<SpriteRenderer>();
        StartCoroutine(yugamiSpriteCoroutine());
        for (int i = 0; i < loop; i++)
        {
            yield return StartCoroutine(yugamiScaleCoroutine());
        }
        Destroy(this.gameObject);
    }

    //ゆらめきエフェクトコルーチン
    private IEnumerator yugamiSpriteCoroutine()
    {
        while (true)
        {

            // With 4 sprites, the indices go 0,1,2 and then 3,2,1, so each end frame shows once
            // per cycle.
            for (int i = 0; i < (yugamiSprite.Length - 1); i++)
            {
                yugamiSpriteRenderer.sprite = yugamiSprite[i];
                yield return new WaitForSeconds(frameTime);
            }
            for (int i = yugamiSprite.Length; i > 1; i--)
            {
                yugamiSpriteRenderer.sprite = yugamiSprite[i - 1];
                yield return new WaitForSeconds(frameTime);
            }
        }
    }

    //拡大縮小コルーチン
    private IEnumerator yugamiScaleCoroutine()
    {
        float startTime = Time.time;

        while (Time.time < (startTime + totalTime / 2))
        {
            // Over the first half, scale and alpha rise from 0 toward 1. With totalTime 2, the
            // scale is 0.5 at 0.5 seconds.
            float scaler = (Time.time - startTime) / totalTime * 2;
            transform.localScale = new Vector3(scaler, scaler, 1);
            yugamiSpriteRenderer.color = new Color(1, 1, 1, scaler);
            yield return null;
        }
        while (Time.time < (startTime + totalTime))
        {
            // Over the second half they fall from 1 toward 0. At 1.5 seconds of 2, this gives (1 -
            // 0.75) * 2 = 0.5.
            float scaler = (1 - (Time.time - startTime) / totalTime) * 2;

            transform.localScale = new Vector3(scaler, scaler, 1);
            yugamiSpriteRenderer.color = new Color(1, 1, 1, scaler);
            yield return null;
        }
    }

}
