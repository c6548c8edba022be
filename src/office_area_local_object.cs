/*
 * A single region button for the area screen. It uses its own object name as the value it sends,
 * so clicking with local_select passes that name to office_area_change.selectLocation. That method
 * then calls changeSelected on every region.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class office_area_local_object : CommonButton 
{
	public SpriteRenderer check;
	bool selected = false;
	office_area_change office;

	protected override void Awake()
	{
		base.Awake();
		office = GameObject.Find("Office").GetComponent<office_area_change>();
		clickEffect = false;
		check.enabled = false;
		menuFuncValue = name;
	}

	public void changeSelected(bool onoff)
	{
		if(onoff)
		{
			selected = true;
			// The selected region loses its collider, so it can't be clicked again until another
			// region is chosen.
			GetComponent<BoxCollider>().enabled = false;
			check.enabled = true;
		}
		else
		{
			selected = false;
			GetComponent<BoxCollider>().enabled = true;
			check.enabled = false;
		}
	}

	public override IEnumerator buttonFunc()
	{
		yield return null;
		switch(menuFunc)
		{
			case "local_select":
				office.selectLocation(menuFuncValue);
				break;
		}
	}
}
