/*
 * Shows help pages from two parallel sprite arrays that share helpIndex. The popup is shown and
 * hidden by moving it rather than disabling it.
 */
using UnityEngine;

public class help_core : MonoBehaviour {
	public Sprite[] helpImages;
	public Sprite[] helpTitleImages;
	
	public SpriteRenderer helpPopupTitle;
	public SpriteRenderer helpPopupImage;
	public SpriteRenderer screenMask;
	public Transform helpPopup;
	[HideInInspector]
	public int helpIndex = 0;

	GameManager GM;
	void Awake () {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		// The mask is half-transparent white and is enabled from the start.
		screenMask.color = new Color(1,1,1,.5f);
		screenMask.enabled = true;
	}
	void Start () {
		GM.setLoadingScreen(false);
	}

	public void ImageChange(bool prevNext)
	{
		// Paging wraps around: with 4 images, next from 3 goes to 0 and previous from 0 goes to 3.
		// The title array must be at least as long as helpImages.
		if(prevNext)
		{
			helpIndex--;
			if(helpIndex < 0)
			helpIndex = helpImages.Length-1;
		}
		else
		{
			helpIndex++;
			if(helpIndex > helpImages.Length-1)
			helpIndex = 0;
		}
		
		setPopupImage(helpIndex);
	}
	
	public void setPopupImage(int index)
	{
		helpIndex = index;
		helpPopupImage.sprite = helpImages[helpIndex];
		helpPopupTitle.sprite = helpTitleImages[helpIndex];
	}
	
	public void setPopupPosition(bool onoff)
	{
		// On screen at x 0, off screen at x 1500, with the same depth in both.
		if(onoff)
		helpPopup.position = new Vector3(0,0,-150);
		else
		helpPopup.position = new Vector3(1500,0,-150);
	}
}
