/*
 * Dispatches this button's menuFunc string to scene navigation or to help popup actions on the
 * help_core of the object named "Help". It yields a single frame after acting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class help_button : CommonButton {
	help_core help;
	protected override void Awake ()
	{
		base.Awake();
		buttonSound = true;
		help = GameObject.Find("Help").GetComponent<help_core>();
	}
	
	protected override void Start () {
		base.Start();
	}
	
	public override IEnumerator buttonFunc()
	{
		switch(menuFunc)
		{
			case "loadScene": 
			GM.pushLoadScene("scene_"+menuFuncValue);
			break;
			
			case "back":
			GM.setLoadingScreen(true);
			GM.popLoadScene();
			break;
			//navigation
			
			case "help_ok":
			help.setPopupPosition(false);
			break;
			
			case "help_next":
			// Next passes false and previous passes true, matching help_core.ImageChange.
			help.ImageChange(false);
			break;
			
			case "help_prev":
			help.ImageChange(true);
			break;
			
			case "show_help":
			help.setPopupPosition(true);
			// The popup is moved on screen first, then menuFuncValue is parsed as the image index
			// to show.
			help.setPopupImage(int.Parse(menuFuncValue));
			break;
		}
		yield return null;
	}
}
