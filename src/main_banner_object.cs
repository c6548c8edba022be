/*
 * Turns one banner record into a tappable button: initBanner fills the image, frame, texts and
 * menuFunc from the record, and buttonFunc later maps that type to a scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class main_banner_object : CommonButton {

	public SpriteRenderer bannerImage;
	public TextMesh bannerName;
	public TextMesh bannerText;
	public Sprite[] bannersprites;

	private Constains.bannerStruct banner;

	protected override void Awake() {
		base.Awake();
	}

	public void initBanner(Constains.bannerStruct inputdata)
	{
		banner = inputdata;
		
		// The image is looked up by banner.img in the banner.unity3d bundle.
		AssetBundle ab	= GM.getAssetBundle("banner.unity3d");
		bannerImage.sprite = GM.getAssetBundleSprite(ab, banner.img);

		// Event types use frame 0 and auction or vote use frame 1; any other type, event_produce
		// included, keeps the frame already on the renderer.
		switch(banner.type)
		{
			case "event_quest":
			case "event_shop":
			case "event_ac":
			case "event_costume":
			case "event_album":
			case "event_gold":
			case "event_scout":
				GetComponent<SpriteRenderer>().sprite = bannersprites[0];
				break;
			case "auction":
			case "vote":
				GetComponent<SpriteRenderer>().sprite = bannersprites[1];
				break;
		}
		
		bannerName.text = banner.name;
		bannerText.text = banner.text;
		
		// buttonFunc switches only on menuFunc, so the scene depends on the banner type alone;
		// target_id is stored but no case reads it.
		menuFunc = banner.type;
		menuFuncValue = banner.target_id;		
	}

	public override IEnumerator buttonFunc()
	{
		yield return null;

		// An unlisted type requests no scene.
		switch(menuFunc)
		{
		case "event_quest":
			GM.pushLoadScene("scene_Quest_main");
			break;
		case "event_shop":
			GM.pushLoadScene("scene_Shop_item");
			break;
		case "event_ac":
			GM.pushLoadScene("scene_Shop_cash");
			break;
		case "event_costume":
			GM.pushLoadScene("scene_Shop_costume");
			break;
		case "event_album":
			GM.pushLoadScene("scene_Shop_album");
			break;
		case "event_gold":
			GM.pushLoadScene("scene_Shop_gold");
			break;
		case "event_scout":
			GM.pushLoadScene("scene_Scout");
			break;
		case "event_produce":
			GM.pushLoadScene("scene_Produce");
			break;
		case "auction":
			GM.pushLoadScene("scene_Auction");
			break;
		case "vote":
			GM.pushLoadScene("scene_Vote");
			break;
		}
	}

}
