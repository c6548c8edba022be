/*
 * Runs a single costume tile on the album page. office_album_character gives it card tree and
 * collection data, starts initCostumeObject, and marks it selected or not. A tap on a tile whose
 * card has been collected passes the tile's name back to costumeChange.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class office_album_character_costume : CommonButton{

	public SpriteRenderer Icon;
	public SpriteRenderer checker;
	public SpriteRenderer backBox;
	public SpriteRenderer live2d;
	public Sprite basicCostume;
	public Sprite lv10Costume;
	public Sprite lv30Costume;
	public Sprite specialCostume;

	Constains.cardtreeStruct	cardtree ;
	Constains.collectionStruct collection ;

	office_album_character office;

	bool selected;
	protected override void Awake ()
	{
		base.Awake ();
		// Looks up the page controller by its object name "Office".
		office = GameObject.Find ("Office").GetComponent<office_album_character>();
		cardtree = new Constains.cardtreeStruct ();
		collection = new Constains.collectionStruct ();
		// A card_id of "0" means the costume has not been collected. setCollectionData replaces it
		// only for collected cards.
		collection.card_id = "0";
		Icon.enabled = false;
		checker.enabled = false;
		clickEffect = false;
		// The tile stays unclickable until initCostumeObject finds collection data.
		GetComponent<BoxCollider> ().enabled = false;
	}
	protected override void Start ()
	{
		base.Start ();
	}

	public void setCardTreeData ( Constains.cardtreeStruct ct )
	{
		cardtree = ct;
	}

	public void setCollectionData ( Constains.collectionStruct col )
	{
		collection = col;
	}

	/// <summary>
	/// A collected costume gets a click action carrying its card id. An uncollected one is drawn at
	/// half opacity and keeps its collider off. The Live2D marker follows the card tree's l2d flag.
	/// </summary>
	public IEnumerator initCostumeObject (){
		setBoxSprite ();
		yield return StartCoroutine ( setIcon ( cardtree.card_id ));
		if ( collection.card_id != "0" ) {
			menuFunc = "office_costume_select";
			menuFuncValue = collection.card_id;
			GetComponent<BoxCollider> ().enabled = true;
		} else {
			Icon.color = new Color ( 1f,1f,1f,0.5f);
		}
		if ( cardtree.l2d) {
			this.live2d.enabled = true;
		}
		Icon.enabled = true;
	}

	IEnumerator setIcon ( string cardID )
	{
		// The icon sprite is the card id plus "_icon", taken from the charicon bundle after it is
		// loaded.
		yield return StartCoroutine (GM.loadAssetBundle ("charicon.unity3d"));
		AssetBundle imageAsset = GM.getAssetBundle ("charicon.unity3d");
		Icon.sprite = GM.getAssetBundleSprite( imageAsset,cardID+ "_icon");
	}

	void setBoxSprite () {
		// The frame is chosen by the tile's object name, which is the last two digits of its card
		// id. Any name not listed here gets the special frame.
		switch (name) {
			case "01" :
			case "10" :
			case "20" :
				backBox.sprite = basicCostume;
				break;
			case "02" :
			case "11" :
			case "21" :
				backBox.sprite = lv10Costume;
				break;
			case "03" :
			case "12" :
			case "22" :
				backBox.sprite = lv30Costume;
				break;
			default :
				backBox.sprite = specialCostume;
				break;
		}
	}

	/// <summary>
	/// The selected tile shows the checker and turns off its collider, so it can't be picked again
	/// until it is deselected.
	/// </summary>
	public void setSelected ( bool onoff) {
		if ( onoff) {
			checker.enabled = true;
			gameObject.GetComponent<BoxCollider> ().enabled = false;
		} else {
			checker.enabled = false;
			gameObject.GetComponent<BoxCollider> ().enabled = true;
		}
		selected = !selected;
	}
	public override IEnumerator buttonFunc() {
		yield return null;
		switch ( menuFunc )
		{
			case "office_costume_select":
			{
				office.costumeChange(this.name);
				break;
			}
		}

	}
}
