/*
 * Shows the region chosen by the player. selectLocation marks the matching object in localList as
 * selected and clears the others. It then shows the sprite and label at index local - 1, so object
 * names must be 1-based numbers that match the order of areaSprites and localTexts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class office_area_change : MonoBehaviour 
{
	public SpriteRenderer localArea;
	public TextMesh localText;
	public Sprite[] areaSprites;
	public string[] localTexts = { "서울", "인천", "경기", "강원", "충북", "대전", "충남", "전북", "광주", "전남", "대구", "경북", "울산", "부산", "경남", "제주" };

	public List<GameObject> localList;

	string selectedLocation;
	GameManager GM;

	void Awake()
	{
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		GM.setLoadingScreen(false);
	}

	void Start () 
	{
	
	}

	public void selectLocation(string local)
	{
		foreach(GameObject loObj in localList)
		{
			if(loObj.name == local)
				loObj.GetComponent<office_area_local_object>().changeSelected(true);
			else
				loObj.GetComponent<office_area_local_object>().changeSelected(false);
		}
		selectedLocation = local;
		// A name of "3" selects areaSprites[2] and localTexts[2].
		changeLocationInformation(int.Parse(local) - 1);
	}

	void changeLocationInformation(int index)
	{
		localArea.sprite = areaSprites[index];
		localText.text = localTexts[index];
	}

	/// <summary>
	/// Only waits one frame.
	/// </summary>
	public IEnumerator changeLocalArea()
	{
		yield return null;
	}
}
