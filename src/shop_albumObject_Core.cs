/*
 * Sets up one shop card for an album, costume or event item and routes its tap to the shop.
 * initItem or initEventItem fills icon, texts, price and owned count from the item and
 * GM.GM.itemList, and stores menuFunc and menuFuncValue, which buttonFunc later switches on;
 * changeQuantity refreshes the card after a purchase. An album the player already owns is shown as
 * bought with its collider off, so it can no longer be tapped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class shop_albumObject_Core : CommonButton {
	public enum ItemObjectType {albumItem, costumeItem, eventItem}
	public ItemObjectType itemType;
	public enum ItemPriceType {AC,GD,IP,AP,SC}
	//AC = 모야 GD = 빠야 IP = 유니크 포인트 AP = AP임 SC = 스타리아 코인 
	public TextMesh albumDesc2Text;
	public TextMesh albumNameText;
	public TextMesh albumDesc1Text;
	Constains.itemStruct itemData;
	public SpriteRenderer icon;
	public SpriteRenderer costType;
	public List<Sprite> costTypes;
	public SpriteRenderer bought;
	public SpriteRenderer sale;
	public shop_itemObject_Number priceNumber;
	public shop_itemObject_Number amountNumber;
	public shop_itemObject_Number saleNumber;
	shop_core shop;

	// Use this for initialization
	protected override void Awake () {
		base.Awake();
		clickEffect = false;
		shop = GameObject.Find("Shop").GetComponent<shop_core>();
		// The sale number stays hidden until a discounted album turns it on.
		saleNumber.setVisible(false);
	}
	
	public IEnumerator initItem(Constains.itemStruct item)
	{
		// Both init coroutines wait one frame before touching the card.
		yield return null;
		itemData = item;
		name = item.item_id.ToString();
		if(item.type == "MA")
		{
			AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("musicalbum.unity3d");
			icon.sprite = GM.getAssetBundleSprite(ImageAsset, "music_itemcard_" + item.item_id);
			menuFunc = "shop_purchase_album";
			menuFuncValue = item.shop_item_id.ToString();
			amountNumber.gameObject.SetActive(false);
		}
		else if(item.type == "DRES")
		{
			AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("costumeitem.unity3d");
			icon.sprite = GM.getAssetBundleSprite(ImageAsset, "dres_itemcard_" + item.item_id);
			menuFunc = "shop_purchase_costume";
			menuFuncValue = item.shop_item_id.ToString();
		}
		icon.enabled = true;
		// Price and cost icon are shown only in the album and costume shops; elsewhere the card
		// shows ownership or count instead.
		if(shop.sceneType == shop_core.SceneType.albumshop || shop.sceneType == shop_core.SceneType.costumeshop)
		{
			// Only AC and GD pick a cost icon here; any other price type keeps the existing
			// sprite.
			switch(item.price_type)
			{
				case "AC":
					costType.sprite = costTypes[0];
					break;
				case "GD":
					costType.sprite = costTypes[1];
					break;
			}
			if(item.type == "MA")
			{
				// Ownership comes from the player's item list rather than the shop entry, matched
				// by item_id.
				Constains.itemStruct album = GM.GM.itemList.Find( delegate (Constains.itemStruct x) { return x.item_id == item.item_id ;} );
				if(album.quantity > 0)
				{
					priceNumber.setVisible(false);
					costType.enabled = false;
					bought.enabled = true;
					GetComponent<BoxCollider>().enabled = false;
				}
				else
				{
					
					// A discount moves price and cost icon up by 30 to make room for the sale
					// number, which shows the current price for the price type, while priceNumber
					// keeps showing cover_price.
					if(item.onDiscount)
					{
						priceNumber.transform.localPosition += new Vector3(0,30,0);
						costType.transform.localPosition += new Vector3(0,30,0);
						sale.enabled = true;
						saleNumber.setVisible(true);


						switch(item.price_type)
						{
							case "AC":
								saleNumber.setNumberSprite(item.price_cash);
								break;
							case "GD":
								saleNumber.setNumberSprite(item.price_gold);
								break;
							case "AS":
								saleNumber.setNumberSprite(item.price_etc);
								break;
						}
					}
					priceNumber.setNumberSprite(item.cover_price);
				}
			}
			else
			{
				// 아이템 북 카운트
				amountNumber.setNumberSprite(GM.GM.itemList.Find( delegate (Constains.itemStruct x) { return x.item_id == item.item_id ;} ).quantity);
				priceNumber.setNumberSprite(item.cover_price);
			}
		}
		else
		{
			// Outside the shops the price is hidden, and an album counts as bought from the passed
			// item's own quantity, not from the item list.
			costType.enabled = false;
			priceNumber.setVisible(false);
			//앨범인데 획득 했으면 true
			if(item.type == "MA" && item.quantity > 0)
			{
				bought.enabled = true;
			}
			else
			{
				// 아이템 북 카운트
				amountNumber.setNumberSprite(GM.GM.itemList.Find( delegate (Constains.itemStruct x) { return x.item_id == item.item_id ;} ).quantity);
			}

		}

		albumDesc2Text.text = item.itemDesc2;
		albumNameText.text = CommonFunc.wrapLine(albumNameText.gameObject,item.itemName,175);
	}

	public IEnumerator initEventItem(Constains.eventItemStruct item)
	{
		yield return null;
		name = item.id.ToString();
		amountNumber.gameObject.SetActive(false);
		// itemData is the player's list entry for the event's target, so the owned count and
		// ownership checks below use the player's data.
		itemData = GM.GM.itemList.Find( delegate (Constains.itemStruct x) { return x.item_id == item.target ;} );
		albumDesc2Text.text = CommonFunc.wrapLine(albumDesc2Text.gameObject,item.desc2,175);
		albumNameText.text = CommonFunc.wrapLine(albumNameText.gameObject,item.name,175);
		priceNumber.setNumberSprite(item.price);
		// costTypes is indexed 0 to 4 for AC, GD, AS, AP and SC, so it needs at least five sprites
		// for every type to show.
		switch(item.price_type)
		{
			case "AC":
				costType.sprite = costTypes[0];
				break;
			case "GD":
				costType.sprite = costTypes[1];
				break;
			case "AS":
				costType.sprite = costTypes[2];
				break;
			case "AP":
				costType.sprite = costTypes[3];
				break;
			case "SC":
				costType.sprite = costTypes[4];
				break;
		}

		if(item.price_type != "AC" && item.price_type != "GD")
		{
			costType.transform.localPosition += new Vector3(5,0,0);
		}

		if(item.type == "CA")
		{
			// Card icons come from a per-card bundle named from the target id, with an s before
			// _card_small for special cards; the load is awaited before the sprite is read.
			if(item.special)
			{
				yield return StartCoroutine(GM.loadAssetBundle(item.target + "s_card_small.unity3d"));
				icon.sprite = GM.getAssetBundleSprite(item.target + "s_card_small.unity3d");
			}
			else
			{
				yield return StartCoroutine(GM.loadAssetBundle(item.target + "_card_small.unity3d"));
				icon.sprite = GM.getAssetBundleSprite(item.target + "_card_small.unity3d");
			}
		}
		else if(item.type == "MA")
		{
			AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("musicalbum.unity3d");
			icon.sprite = GM.getAssetBundleSprite(ImageAsset, "music_itemcard_" + item.target);
			Constains.itemStruct album = GM.GM.itemList.Find( delegate (Constains.itemStruct x) { return x.item_id == itemData.item_id ;} );
			if(album.quantity > 0)
			{
				priceNumber.setVisible(false);
				costType.enabled = false;
				bought.enabled = true;
				GetComponent<BoxCollider>().enabled = false;
			}

		}
		else if(item.type == "DRES")
		{
			AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("costumeitem.unity3d");
			icon.sprite = GM.getAssetBundleSprite(ImageAsset, "dres_itemcard_" + item.target);
		}
		else if(item.type == "IT")
		{
			// Only item-type rewards bring back the owned count that was hidden at the start.
			amountNumber.gameObject.SetActive( true );
			AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("shopitem.unity3d");
			icon.sprite = GM.getAssetBundleSprite(ImageAsset, "ui_shop_card_item_" + item.target);

		}
		if(amountNumber.gameObject.activeSelf)
		{
			amountNumber.setNumberSprite(itemData.quantity);
		}

		menuFunc = "shop_purchase_event";
		menuFuncValue = item.id.ToString();
	}

	public void changeQuantity (Constains.itemStruct item)
	{
		// The count is refreshed from the item list only if the card shows it, then an owned album
		// switches to the bought state.
		if(amountNumber.gameObject.activeSelf)
		{
			amountNumber.setNumberSprite(GM.GM.itemList.Find( delegate (Constains.itemStruct x) { return x.item_id == item.item_id ;} ).quantity);
		}
		if(item.type == "MA" && item.quantity > 0)
		{
			priceNumber.setVisible(false);
			costType.enabled = false;
			bought.enabled = true;
			GetComponent<BoxCollider>().enabled = false;
		}
	}

	/// <summary>
	/// Album and costume cards open the purchase popup with the stored item, while event cards buy
	/// directly by event id.
	/// </summary>
	public override IEnumerator buttonFunc(){
		switch(menuFunc)
		{
			case "shop_purchase_album":
			case "shop_purchase_costume":
				shop.showAlbumPopup(itemData);
				break;
			case "shop_purchase_event":
				shop.eventItemPurchase(menuFuncValue,true);
				break;
		}
		yield return null;
	}
}
