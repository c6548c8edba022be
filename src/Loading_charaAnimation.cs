/*
 * Cycles a SpriteRenderer through charaSprite, showing one frame per whole second since the level
 * loaded and wrapping back to the first frame after the last.
 */
using UnityEngine;

public class loading_charaAnimation : MonoBehaviour
{
    public Sprite[] charaSprite;
    SpriteRenderer spriteRenderer;

    private int charaSpriteIndex;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        charaSpriteIndex = (int)Time.timeSinceLevelLoad;
        charaSpriteIndex = charaSpriteIndex % charaSprite.Length;
        spriteRenderer.sprite = charaSprite[charaSpriteIndex];
    }
}
