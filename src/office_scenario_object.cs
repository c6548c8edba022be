/*
 * A scenario list entry that acts as either a photo button or a text button. initScenarioObject
 * stores the scenario, sets the title, and fills menuFunc and menuFuncValue for its type.
 * buttonFunc then switches on menuFunc and hands the work to the office_album_character on the
 * object named Office.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class office_scenario_object : CommonButton {
	#region // init var 
	private office_album_character album;
	
	public	enum type
	{
		photo,
		text,
	}
	
	public	type			objectType;
	
	public	TextMesh		title;
	
	public	TextMesh		description;		// type == 1
	
	public	SpriteRenderer	imageObject;
	public	office_button 	memoriesButton;
	
	private Constains.scenarioStruct	scenario;
	#endregion
	
	// ================================================================================== //
	
	protected override void Awake()
	{
		base.Awake();
		
		// An object named Office carrying office_album_character must exist here.
		album = GameObject.Find("Office").GetComponent<office_album_character>();
	}
	
	// ================================================================================== //
	
	public IEnumerator initScenarioObject(Constains.scenarioStruct scene)
	{
		yield return null;
		
		scenario = scene;
		
		title.text = scenario.scene_title;
		
		if(objectType == type.text)
		{
			description.text	= scenario.description;
			
			menuFunc = "office_show_scenario";
			menuFuncValue	= scenario.order.ToString();
		}
		else
		{
			AssetBundle ECGAsset = AssetBundleManager.getAssetBundle("ECG_banner.unity3d", 1);
			// Photo entries use the first CG name as their banner sprite, so cgList needs at least
			// one entry.
			imageObject.sprite	= GM.getAssetBundleSprite(ECGAsset, scenario.cgList[0]);
			
			menuFunc = "office_show_photos";
			menuFuncValue	= scenario.order.ToString();
			// The memories button receives the same order value as this button.
			memoriesButton.menuFuncValue	= scenario.order.ToString();
		}
	}
	
	// ================================================================================== //
	
	public override IEnumerator buttonFunc()
	{
		yield return null;
		
		switch(menuFunc)
		{
			case "office_show_photos":
				// Photos are awaited. The script below is started without waiting, so buttonFunc
				// ends at once.
				yield return StartCoroutine (album.showScenarioCG(scenario.cgList));
				break;
			case "office_show_scenario":
				StartCoroutine (album.setScriptEngine(menuFuncValue));
				break;
		}
	}
	
	/// <summary>
	/// Photo entries toggle the memories button's collider along with their own.
	/// </summary>
	public void	setActive(bool onoff)
	{
		if(objectType == type.photo)
			memoriesButton.GetComponent<BoxCollider>().enabled = onoff;
		
		GetComponent<BoxCollider>().enabled = onoff;
	}
}
