using UnityEngine;

/// <summary>
/// Header of one achievement section (USER, CARD or QUEST) with its completion percent.
/// </summary>
public class office_achievement_category : MonoBehaviour {
	public SpriteRenderer categoryImage;
	public Sprite[] categorySprites;	// USER, CARD, QUEST
	public TextMesh percentText;

	public void InitCategoty(string category, string percent){
		switch(category){
			case "USER":
				categoryImage.sprite = categorySprites[0];
				break;
			case "CARD":
				categoryImage.sprite = categorySprites[1];
				break;
			case "QUEST":
				categoryImage.sprite = categorySprites[2];
				break;
		}
		percentText.text = percent + "%";
	}
}
