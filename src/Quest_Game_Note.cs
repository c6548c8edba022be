/*
 * Spins a note's images, and any attached double line that follows it, at 180 degrees per second,
 * and removes both together.
 */
using UnityEngine;

public class Quest_Game_Note : MonoBehaviour {

	public SpriteRenderer[] noteImage;
	public SpriteRenderer[] doubleLineImage;
	public Transform doubleLineTransform;
	
	public Sprite normalSprite,specialSprite; 
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Objects named long are not spun.
		if(name != "long")
		{
			foreach(SpriteRenderer nImage in noteImage)
			{
				nImage.transform.eulerAngles += new Vector3(0,0,180f*Time.deltaTime);
			}
			if(doubleLineTransform != null)
			{
				// Reads noteImage[0], so a note with a double line needs at least one image.
				doubleLineTransform.position = noteImage[0].transform.position;
				
				foreach(SpriteRenderer dImage in doubleLineImage)
				{
					dImage.transform.eulerAngles += new Vector3(0,0,180f*Time.deltaTime);
				}
			}
			
		}
	}


	// 노트 파괴
	public void noteDestroy()
	{
		if(doubleLineTransform != null)
			Destroy(doubleLineTransform.gameObject);
		DestroyObject(gameObject);
	}
}
