/*
 * Sort-order popup with three slots. Awake points the accept button at the current scene's sort
 * action. Start draws each slot's icon from the sort types saved in Gamedata. Choosing a slot and
 * then an option goes through CommonPopupSortButton to showSelection and setSelectedSortType,
 * which saves the type and redraws the icons.
 */
using UnityEngine;
using System.Collections.Generic;

public class Common_SortPopup_Core : CommonPopupCore {
	public List<Sprite> sortSprite;
	public List<GameObject> sortSelection;
	public GameObject firstSort;
	public GameObject secondSort;
	public GameObject thirdSort;

	private List<Constains.sortType> sortTypes;
	private GameObject selectedButton;

	protected override void Awake () {
		base.Awake ();
		sortTypes = new List<Constains.sortType>();

		showSelection (false);
		// Only the secretary, produce and unit scenes get a sort action; in any other scene the
		// accept button keeps its existing menuFunc.
		switch(Application.loadedLevelName){
			case "scene_Office_secretary":
				buttonAccept.GetComponent<CommonPopupButton>().menuFunc = "office_secretary_sort";
				break;
			case "scene_Produce":
				buttonAccept.GetComponent<CommonPopupButton>().menuFunc = "produce_sort";
				break;
			case "scene_Unit":
				buttonAccept.GetComponent<CommonPopupButton>().menuFunc = "unit_sort";
				break;
		}

	}

	protected override void Start(){
		base.Start ();
		initSortButtons ();
	}


	private void initSortButtons(){
		// sortSprite is indexed by each sort type's integer value, so it needs an entry for every
		// value in use.
		firstSort.transform.FindChild("sortIcon").GetComponent<SpriteRenderer>().sprite = sortSprite[(int)GM.GM.Gamedata.firstSort];
		secondSort.transform.FindChild("sortIcon").GetComponent<SpriteRenderer>().sprite = sortSprite[(int)GM.GM.Gamedata.secondSort];
		thirdSort.transform.FindChild("sortIcon").GetComponent<SpriteRenderer>().sprite = sortSprite[(int)GM.GM.Gamedata.thirdSort];
	}

	public void showSelection(bool onoff, GameObject selected = null){
		if(onoff){
			// Opening moves the mask to z -3 and pulls the chosen slot 4 units further along
			// negative z.
			screenMask.transform.localPosition = new Vector3( 0, 0, -3);
			foreach(GameObject go in sortSelection){
				go.GetComponent<BoxCollider>().enabled = true;
				go.GetComponent<SpriteRenderer>().enabled = true;
			}
			if(selected){
				selected.transform.localPosition += new Vector3(0,0,-4);
				selectedButton = selected;
			}
		}else{
			screenMask.transform.localPosition = new Vector3( 0, 0, 1);
			foreach(GameObject go in sortSelection){
				go.GetComponent<BoxCollider>().enabled = false;
				go.GetComponent<SpriteRenderer>().enabled = false;
			}
			// Closing puts the three slots back at fixed positions, undoing the z shift applied on
			// open.
			firstSort.transform.localPosition = new Vector3(11,23,-1);
			secondSort.transform.localPosition = new Vector3(135,23,-1);
			thirdSort.transform.localPosition = new Vector3(258,23,-1);
		}
	} 

	public void setSelectedSortType(int type){
		// Relies on showSelection(true, button) having set selectedButton. A name other than the
		// three slot names changes no sort type but still redraws.
		switch(selectedButton.name){
			case "SortFirst":
				GM.GM.Gamedata.firstSort = (Constains.sortType)type;
				break;
			case "SortSecond":
				GM.GM.Gamedata.secondSort = (Constains.sortType)type;
				break;
			case "SortThird":
				GM.GM.Gamedata.thirdSort = (Constains.sortType)type;
				break;
		}
		initSortButtons ();
	}

}
