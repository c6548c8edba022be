/*
 * Builds one shop or inventory screen, chosen by sceneType, from lists loaded over the network and
 * from the Constains charge tables. Start fetches the data the scene needs, then initShop loads
 * asset bundles, fills itemList or eItemList through getItemList, lays out one tile per entry in a
 * three-column grid, and sizes the scroll area. Clicks come back through showItemPopup,
 * showAlbumPopup and showNameChangePopup. These build popups whose buttons carry a menu function
 * name and an id. Follow-up calls such as itemPurchase, itemUse, nameChange and eventItemPurchase
 * check balances or limits, then start a network coroutine and refresh the affected tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// One component drives all nine screen types, so nearly every method branches on sceneType. Most
/// branches group the scenes into small-tile and large-tile layouts.
/// </summary>
public class shop_core : MonoBehaviour {
    public enum SceneType {
        itemshop,       // 아이템샵
        acshop,         // 에이씨충전샵
        goldshop,       // 골드충전샵
        albumshop,      // 음악앨범샵
        costumeshop,    // 뮤즈복식
        iteminventory,  // 아이템 인벤토리
        albuminventory, // 음악앨범 인벤토리
        costumeinventory,// 복식 인벤토리
        eventShop       // 이벤트샵
    }

    /// <summary>
    /// Hidden in the inspector and assigned from outside this class. It picks the coupon wording in
    /// the gold and charge popups, and whether doItemPurchase sends the coupon id.
    /// </summary>
    [HideInInspector]
    public bool couponUsable;

    public SceneType sceneType;

    public GameObject shopObjectPrefab;
    public GameObject chargeObjectPrefab;
    public GameObject albumObjectPrefab;
    public GameObject itemBuyPopup;
    public GameObject nameChangePopup;
    public Transform itemListSpot;

    /// <summary>
    /// Optional in initShop, which checks it before use. doItemPurchase still calls setCouponInfo
    /// on it for the gold shop, and doPurchaseEventItem calls setEventInfo on it after a successful
    /// event purchase.
    /// </summary>
    public shop_coupon_Core coupon;

    /// <summary>
    /// Holds the entries shown by every scene except eventShop. Awake creates it empty, and most
    /// getItemList branches replace it with a FindAll result. The itemshop and acshop branches
    /// append to the list instead.
    /// </summary>
    List<Constains.itemStruct> itemList;
    /// <summary>
    /// Filled only for eventShop and left null in other scenes.
    /// </summary>
    List<Constains.eventItemStruct> eItemList;
    /// <summary>
    /// Holds tiles in the same order as the list entries. Its count sets the scroll bounds in
    /// initShop.
    /// </summary>
    List<GameObject> itemObjects;

    /// <summary>
    /// Stores the list anchor's starting world position, so tile positions stay based on the
    /// unscrolled origin.
    /// </summary>
    Vector3 listOriginPosition;

    /// <summary>
    /// Looked up in Awake through the object tagged GAMEMASTER.
    /// </summary>
    GameManager GM;

    /// <summary>
    /// Runs before Start. itemListSpot must be assigned, or reading its position here throws.
    /// </summary>
    void Awake() {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        itemList = new List<Constains.itemStruct>();
        itemObjects = new List<GameObject>();
        listOriginPosition = itemListSpot.position;
    }

    /// <summary>
    /// The order of steps matters. Each scene's data request finishes before initShop reads the
    /// lists it fills. The loading screen is turned off only after every tile has been built.
    /// </summary>
    IEnumerator Start() {
        switch (sceneType) {
            case SceneType.itemshop:
                StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_07", true));
                yield return StartCoroutine(GM.network(Constains.networkType.getShopItem, new string[]{}));

                // Outside an item event, the event shop button is hidden and can't be clicked. Its
                // renderer and collider are both turned off.
                if (!GM.GM.Gamedata.isItemEventInProgress) {
                    GameObject.Find("shopButton_eventShop").GetComponent<SpriteRenderer>().enabled = false;
                    GameObject.Find("shopButton_eventShop").GetComponent<BoxCollider>().enabled = false;
                }
                break;

            case SceneType.acshop:
            case SceneType.goldshop:
                yield return StartCoroutine(GM.network(Constains.networkType.getCoupons, new string[]{}));
                break;

            case SceneType.eventShop:
                yield return StartCoroutine(GM.network(Constains.networkType.getEventShop, new string[]{}));
                break;
        }

        // Runs for every scene type. Scenes without a case above use data that is already loaded.
        yield return StartCoroutine(initShop());
        setFRocks();

        GM.setLoadingScreen(false);
        yield break;
    }

    /// <summary>
    /// Only four scene types have a placement name. The others fall to default and show nothing.
    /// </summary>
    void setFRocks() {
        switch (sceneType) {
            case SceneType.itemshop :
                GM.showFiveRocksPlacement("OnShop");
                break;
            case SceneType.albumshop :
                GM.showFiveRocksPlacement("OnShopMusic");
                break;
            case SceneType.acshop :
                GM.showFiveRocksPlacement("OnShopPrism");
                break;
            case SceneType.eventShop :
                GM.showFiveRocksPlacement("OnShopEvent");
                break;
            default :
                break;
        }
    }

    /// <summary>
    /// The four bundles load one after another before any tile is made, so tile init coroutines can
    /// draw from them.
    /// </summary>
    IEnumerator initShop() {
        yield return StartCoroutine(GM.loadAssetBundle("shopitem.unity3d"));
        yield return StartCoroutine(GM.loadAssetBundle("musicalbum.unity3d"));
        yield return StartCoroutine(GM.loadAssetBundle("costumeitem.unity3d"));
        yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));

        // getItemList runs synchronously, so the list is complete before the loop reads its count.
        getItemList();

        switch (sceneType) {
            case SceneType.itemshop :
            case SceneType.iteminventory:
                // Each tile's init is awaited before the next one is made. This keeps the tiles
                // appearing one by one and keeps itemObjects in list order.
                for (int i=0; i<itemList.Count; i++) {
                    GameObject itemNode = Instantiate(shopObjectPrefab) as GameObject;
                    itemNode.transform.parent = itemListSpot;
                    itemNode.transform.position = setItemObjectPosition(i);
                    yield return StartCoroutine(itemNode.GetComponent<shop_itemObject_Core>().initItemObject(itemList[i]));
                    itemObjects.Add(itemNode);
                }
                break;

            case SceneType.acshop :
            case SceneType.goldshop :
                for (int i=0; i<itemList.Count; i++) {
                    GameObject itemNode = Instantiate(shopObjectPrefab) as GameObject;
                    itemNode.transform.parent = itemListSpot;
                    itemNode.transform.position = setItemObjectPosition(i);
                    // The charge type is assigned before the init coroutine starts, so it is
                    // already set when that coroutine runs.
                    itemNode.GetComponent<shop_itemObject_Core>().itemType = shop_itemObject_Core.ItemObjectType.chargeItem;
                    yield return StartCoroutine(itemNode.GetComponent<shop_itemObject_Core>().initItemObject(itemList[i]));
                    itemObjects.Add(itemNode);
                }
                break;

            case SceneType.albumshop :
            case SceneType.costumeshop :
            case SceneType.albuminventory :
            case SceneType.costumeinventory :
                for (int i=0; i<itemList.Count; i++) {
                    GameObject itemNode = Instantiate(albumObjectPrefab) as GameObject;
                    itemNode.transform.parent = itemListSpot;
                    itemNode.transform.position = setItemObjectPosition(i);
                    yield return StartCoroutine(itemNode.GetComponent<shop_albumObject_Core>().initItem(itemList[i]));
                    itemObjects.Add(itemNode);
                }
                break;

            // The event shop reuses the large album tile and reads from eItemList instead of
            // itemList.
            case SceneType.eventShop :
                for (int i=0; i<eItemList.Count; i++) {
                    GameObject itemNode = Instantiate(albumObjectPrefab) as GameObject;
                    itemNode.transform.parent = itemListSpot;
                    itemNode.transform.position = setItemObjectPosition(i);
                    yield return StartCoroutine(itemNode.GetComponent<shop_albumObject_Core>().initEventItem(eItemList[i]));
                    itemObjects.Add(itemNode);
                }
                break;

            default :
                break;
        }

        // The scroll area grows only when the tiles overflow one screen. That happens above 12
        // small tiles or above 6 large ones.
        if (sceneType == SceneType.itemshop || sceneType == SceneType.goldshop || sceneType == SceneType.acshop || sceneType == SceneType.iteminventory) {
            if (itemObjects.Count > 12) {
                // Count/3 is already integer division. For 15 small tiles: rows = 5, the collider
                // height is 550, and the center y is -275. That places the collider's top edge at
                // the anchor.
                itemListSpot.GetComponent<BoxCollider>().size = new Vector3(1100, Mathf.FloorToInt(itemObjects.Count/3)*110, 1);
                itemListSpot.GetComponent<BoxCollider>().center = new Vector3(520, -(Mathf.FloorToInt(itemObjects.Count/3)*110)/2, 0);
                itemListSpot.GetComponent<SmoothMove>().limitXStart = itemListSpot.transform.position.x;
                itemListSpot.GetComponent<SmoothMove>().limitXEnd = itemListSpot.transform.position.x;
                itemListSpot.GetComponent<SmoothMove>().limitYStart = itemListSpot.transform.position.y;
                // The scroll range is (rows - 1) times the row height, clamped to 0..30000. For 15
                // tiles, limitYEnd = limitYStart + 4*110 = limitYStart + 440. X start and end are
                // equal, so only vertical dragging moves the list.
                itemListSpot.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(itemListSpot.GetComponent<SmoothMove>().limitYStart + (Mathf.FloorToInt(itemObjects.Count/3)-1)*110, 0, 30000);
            }
        } else if (sceneType == SceneType.albumshop || sceneType == SceneType.costumeshop || sceneType == SceneType.albuminventory || sceneType == SceneType.costumeinventory || sceneType == SceneType.eventShop) {
            if (itemObjects.Count > 6) {
                itemListSpot.GetComponent<BoxCollider>().size = new Vector3(1100, Mathf.FloorToInt(itemObjects.Count/3)*210, 1);
                itemListSpot.GetComponent<BoxCollider>().center = new Vector3(520, -(Mathf.FloorToInt(itemObjects.Count/3)*210)/2, 0);
                itemListSpot.GetComponent<SmoothMove>().limitXStart = itemListSpot.position.x;
                itemListSpot.GetComponent<SmoothMove>().limitXEnd = itemListSpot.position.x;
                itemListSpot.GetComponent<SmoothMove>().limitYStart = itemListSpot.position.y;
                itemListSpot.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(itemListSpot.GetComponent<SmoothMove>().limitYStart + (Mathf.FloorToInt(itemObjects.Count/3)-1)*210, 0, 30000);
            }
        }

        // The charge shops show coupon details. The event shop shows event details through the
        // same component.
        if (coupon) {
            if (sceneType != SceneType.eventShop) {
                coupon.setCouponInfo();
            } else {
                coupon.setEventInfo();
            }
        }

        yield break;
    }

    /// <summary>
    /// Fills the list for the current scene. Shop scenes read GM.GM.itemShopList and keep only
    /// entries whose onShop is true. Inventory scenes read GM.GM.itemList with no onShop filter.
    /// </summary>
    void getItemList() {
        switch (sceneType) {
            case SceneType.itemshop :
                // Keeps one entry per item_id, sorted ascending. ElementAt(0) keeps the first
                // match in source order. For example, two entries with item_id 7 give one tile.
                // Types "GD" and "MA" have their own scenes, so they are left out here.
                var items = from shopitem in GM.GM.itemShopList
                            where shopitem.type != "GD" && shopitem.type != "MA" && shopitem.onShop == true
                            group shopitem by shopitem.item_id into item
                            orderby item.Key
                            select item;

                foreach (var item in items) {
                    itemList.Add(item.ElementAt(0));
                }
                break;

            case SceneType.albumshop :
                // FindAll returns a new list, which replaces the one made in Awake.
                itemList = GM.GM.itemShopList.FindAll(x => x.type == "MA" && x.onShop == true);
                break;

            case SceneType.goldshop :
                itemList = GM.GM.itemShopList.FindAll(x => x.type == "GD" && x.onShop == true);
                break;

            case SceneType.acshop :
                // Charge entries are built locally, one per cashAmount slot, not read from the
                // server list. item_id and shop_item_id run from 1, so slot i is looked up later
                // as item_id-1.
                for (int i=0; i<Constains.cashAmount.Length; i++) {
                        Constains.itemStruct item = new Constains.itemStruct();
                        item.item_id = i+1;
                        item.shop_item_id = i+1;
                        item.type = "AC";
                        item.price_type = "MONEY";
                        item.itemName = StringManager.getString("store_0");
                        // itemDesc becomes the key that showItemPopup matches for this scene. The
                        // shown total adds the bonus. For example, an amount of 100 with a bonus
                        // of 10 gives "+110" and an effect of "110".
                        item.itemDesc = "acj0"+(i+1);
                        item.itemDesc2 = "+"+(Constains.cashAmount[i]+Constains.cashBonus[i]);
                        item.bonus = Constains.cashBonus[i];
                        item.effect = (Constains.cashAmount[i]+Constains.cashBonus[i]).ToString();
                        itemList.Add(item);
                }
                break;

            case SceneType.costumeshop :
                itemList = GM.GM.itemShopList.FindAll(x => x.type == "DRES" && x.onShop == true);
                break;

            case SceneType.iteminventory :
                itemList = GM.GM.itemList.FindAll(x => x.type != "MA" && x.type != "DRES");
                break;

            case SceneType.albuminventory :
                itemList = GM.GM.itemList.FindAll(x => x.type == "MA");
                break;

            case SceneType.costumeinventory :
                itemList = GM.GM.itemList.FindAll(x => x.type == "DRES");
                break;

            case SceneType.eventShop :
                eItemList = GM.GM.eventShop.shopitems;
                break;


            default :
                break;
        }
    }

    /// <summary>
    /// Turns a list index into a grid cell with three columns, where rows go downward from
    /// listOriginPosition. Small tiles step 349 across and 100 down. Large tiles step 330 across
    /// and 200 down. For example, index 4 with small tiles lands at origin.x + 349 and origin.y -
    /// 100.
    /// </summary>
    Vector2 setItemObjectPosition(int i) {
        int x = 0;
        int y = 0;

        switch (sceneType) {
            case SceneType.itemshop :
            case SceneType.acshop :
            case SceneType.goldshop :
            case SceneType.iteminventory :
                x = Mathf.FloorToInt(listOriginPosition.x) + i%3 * 349;
                y = Mathf.FloorToInt(listOriginPosition.y) - Mathf.FloorToInt(i/3) * 100;
                break;

            case SceneType.albumshop :
            case SceneType.costumeshop :
            case SceneType.albuminventory :
            case SceneType.costumeinventory :
            case SceneType.eventShop :
                x = Mathf.FloorToInt(listOriginPosition.x) + i%3 * 330;
                y = Mathf.FloorToInt(listOriginPosition.y) - Mathf.FloorToInt(i/3) * 200;
                break;

            default :
                break;
        }

        return new Vector2(x, y);
    }

    /// <summary>
    /// The id string means something different in each scene. It is a shop item id in itemshop and
    /// goldshop, the itemDesc key in acshop, and an item_id in iteminventory. Other scenes do
    /// nothing here.
    /// </summary>
    public void showItemPopup(string itemId) {
        if (sceneType == SceneType.itemshop) {
            GameObject popupObject = Instantiate(itemBuyPopup) as GameObject;
            popupObject.GetComponent<shop_itemBuyPopup_Core>().initItemBuyPopup(Int32.Parse(itemId));

        } else if (sceneType == SceneType.goldshop) {
            // Int32.Parse throws when itemId isn't numeric.
            Constains.itemStruct itemBuyInfo = GM.GM.itemShopList.Find(x => x.shop_item_id == Int32.Parse(itemId));

            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            if (couponUsable) {
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "buy", StringManager.getString("store_8", new string[]{itemBuyInfo.quantity.ToString()}), "shop_gold_purchase", itemBuyInfo.shop_item_id.ToString());
            } else {
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "buy", StringManager.getString("store_6", new string[]{itemBuyInfo.quantity.ToString()}), "shop_gold_purchase", itemBuyInfo.shop_item_id.ToString());
            }

        } else if (sceneType == SceneType.acshop) {
            // Matched on itemDesc, the key built in getItemList.
            Constains.itemStruct itemBuyInfo = itemList.Find(x => x.itemDesc == itemId);

            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            if (couponUsable) {
                // The coupon figure is the base amount without its bonus, scaled by effect percent
                // and truncated by the int cast. For example, an amount of 100 with an effect of
                // 15 gives 15.
                int val = (int)(Constains.cashAmount[itemBuyInfo.item_id-1] * (coupon.couponData.effect/100.0f));
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "buy", StringManager.getString("store_7", new string[]{val.ToString()}), "shop_ac_purchase_coupon", itemBuyInfo.shop_item_id.ToString());
                // With a coupon, OK buys with the coupon, and the cancel button is repurposed to
                // buy the same item without one.
                popupObject.GetComponent<CommonPopupCore>().buttonCancel.GetComponent<CommonPopupButton>().menuFunc = "shop_ac_purchase";
                popupObject.GetComponent<CommonPopupCore>().buttonCancel.GetComponent<CommonPopupButton>().menuFuncValue = itemBuyInfo.shop_item_id.ToString();
            } else {
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "buy", StringManager.getString("store_5", new string[]{itemBuyInfo.effect}), "shop_ac_purchase", itemBuyInfo.shop_item_id.ToString());
            }

        } else if (sceneType == SceneType.iteminventory) {
            Constains.itemStruct itemIssueInfo = GM.GM.itemList.Find(x => x.item_id == Int32.Parse(itemId));

            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            // The use popup appears only while the item is in stock and its type is AP or SC below
            // the user's maximum. Every other case shows a warning with the item's description.
            if (itemIssueInfo.quantity > 0) {
                if ((itemIssueInfo.type == "AP" && GM.GM.User.ap < GM.GM.User.maxap) || (itemIssueInfo.type == "SC" && GM.GM.User.sc < GM.GM.User.maxsc)) {
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "useitem", StringManager.getString("store_11", new string[]{itemIssueInfo.itemDesc}), "office_item_use", itemIssueInfo.item_id.ToString());
                } else {
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", itemIssueInfo.itemDesc);
                }
            } else {
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", itemIssueInfo.itemDesc);
            }
        }
    }

    /// <summary>
    /// Runs in two passes. With check true, it only shows a confirmation whose button carries
    /// "shop_item_purchase_checked" and the id. With check false, it compares the balance for the
    /// item's price_type before buying.
    /// </summary>
    public void itemPurchase(string itemID, bool check) {
        Constains.itemStruct item = GM.GM.itemShopList.Find(x => x.shop_item_id == Int32.Parse(itemID));

        if (check) {
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("store_10", new string[]{item.itemName, item.quantity.ToString()}), "shop_item_purchase_checked", itemID);

        } else {
            // Each currency is compared against its own price field. A price_type other than AC,
            // GD or AS shows nothing and buys nothing.
            if (item.price_type == "AC") {
                if (GM.GM.User.amusement_coin < item.price_cash) {
                    GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_0"), "common_ac_charge_popup");
                } else {
                    StartCoroutine(doItemPurchase(itemID));
                }
            } else if (item.price_type == "GD") {
                if (GM.GM.User.gold < item.price_gold) {
                    GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_1"));
                } else {
                    StartCoroutine(doItemPurchase(itemID));
                }
            } else if (item.price_type == "AS") {
                if (GM.GM.User.activity_point < item.price_etc) {
                    GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_2"));
                } else {
                    StartCoroutine(doItemPurchase(itemID));
                }
            }
        }
    }

    /// <summary>
    /// nickName stays null unless nameChange starts this. Both values go into the request array and
    /// may be null.
    /// </summary>
    IEnumerator doItemPurchase(string itemID, string nickName = null) {
        // The coupon id is sent only while couponUsable is set. Otherwise its slot is null.
        if (couponUsable) {
            yield return StartCoroutine(GM.network(Constains.networkType.postPurchaseItem, new string[]{itemID, coupon.couponData.coupon_id.ToString(), nickName}));
        } else {
            yield return StartCoroutine(GM.network(Constains.networkType.postPurchaseItem, new string[]{itemID, null, nickName}));
        }

        // All follow-up work is skipped when the request reports a network error.
        if (!GM.getNetworkError()) {
            if (sceneType != SceneType.goldshop && sceneType != SceneType.acshop) {
                GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("store_1"));

                // Both lookups run after the request completes. The tile refresh below finds its
                // object by a name equal to item_id.
                Constains.itemStruct shopItem = GM.GM.itemShopList.Find(x => x.shop_item_id.ToString() == itemID);
                Constains.itemStruct item = GM.GM.itemList.Find(x => x.item_id == shopItem.item_id);

                int price = 0;
                switch (shopItem.price_type) {
                    case "AC" : price = shopItem.price_cash; break;
                    case "GD" : price = shopItem.price_gold; break;
                    case "AS" : price = shopItem.price_etc; break;
                    default : break;
                }
                GM.sendFiveRocksValueEvent(shopItem.price_type, "Shop", price, true, "Shop");
                GM.sendFiveRocksItemEvent(shopItem.shop_item_id, false);

                // NAME purchases have no tile to refresh.
                if (shopItem.type != "NAME") {
                    if (sceneType == SceneType.itemshop || sceneType == SceneType.goldshop || sceneType == SceneType.acshop) {
                        GameObject.Find(item.item_id.ToString()).GetComponent<shop_itemObject_Core>().changeQuantity(item);
                    } else if (sceneType == SceneType.albumshop || sceneType == SceneType.costumeshop) {
                        GameObject.Find(item.item_id.ToString()).GetComponent<shop_albumObject_Core>().changeQuantity(item);
                    }
                }
                GM.AM.PlayAudioOnce("SE_SYSTEM_15", false);
            } else if (sceneType == SceneType.goldshop) {
                Constains.itemStruct shopItem = GM.GM.itemShopList.Find(x => x.shop_item_id.ToString() == itemID);
                // Two analytics events are sent: prism spent (price_cash) and gold gained (the pack's
                // quantity).
                GM.sendFiveRocksValueEvent(shopItem.price_type, "BuyGold", shopItem.price_cash, true, "Shop");
                GM.sendFiveRocksValueEvent("GD", "BuyGold", shopItem.quantity, false, "Shop");

                yield return StartCoroutine(GM.network(Constains.networkType.getCoupons, new string[]{}));
                if (!GM.getNetworkError()) {
                    coupon.setCouponInfo();
                }

                GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("store_13"));
            }
        }

        yield break;
    }

    /// <summary>
    /// Inventory scenes show the item name only, with no purchase action. Shop scenes show a buy
    /// popup that carries "shop_item_purchase" and the shop item id.
    /// </summary>
    public void showAlbumPopup(Constains.itemStruct item) {
        // For "MA" items, both branches start a short preview tied to the popup and set
        // audioRestart on it.
        if (sceneType == SceneType.albuminventory || sceneType == SceneType.costumeinventory) {
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "useitem", item.itemName);
            if (item.type == "MA") {
                StartCoroutine(GM.AM.PlayBGMShort(popupObject, item.shop_item_id.ToString()));
                popupObject.GetComponent<CommonPopupCore>().audioRestart = true;
            }
        } else {
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "buy", StringManager.getString("store_3", new string[]{item.itemName, item.itemDesc}), "shop_item_purchase", item.shop_item_id.ToString());
            if (item.type == "MA") {
                StartCoroutine(GM.AM.PlayBGMShort(popupObject, item.shop_item_id.ToString()));
                popupObject.GetComponent<CommonPopupCore>().audioRestart = true;
            }
        }
    }

    /// <summary>
    /// Only AP and SC items can be used, and only while the matching user value is below its
    /// maximum. Any other item is ignored silently.
    /// </summary>
    public void itemUse (string itemID) {
        Constains.itemStruct item = GM.GM.itemList.Find(x => x.item_id == Int32.Parse(itemID));

        if (item.type == "AP" || item.type == "SC") {
            if (item.type == "AP" && GM.GM.User.ap < GM.GM.User.maxap) {
                StartCoroutine(doItemUse(itemID));
            } else if (item.type == "SC" && GM.GM.User.sc < GM.GM.User.maxsc) {
                StartCoroutine(doItemUse(itemID));
            }
        }
    }

    /// <summary>
    /// The item is read before the request, so the value decremented below comes from that earlier
    /// copy.
    /// </summary>
    IEnumerator doItemUse(string itemID) {
        Constains.itemStruct item = GM.GM.itemList.Find(x => x.item_id == Int32.Parse(itemID));

        yield return StartCoroutine(GM.network(Constains.networkType.postUseItem, new string[]{itemID, null}));

        if (!GM.getNetworkError()) {
            GM.sendFiveRocksItemEvent(item.shop_item_id, true);

            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("store_4"));

            // The tile is given one less than the quantity read before the request. For example, 3
            // becomes 2.
            item.quantity--;

            // The tile is found by a name equal to item_id.
            GameObject.Find(item.item_id.ToString()).GetComponent<shop_itemObject_Core>().changeQuantity(item);
        }

        yield break;
    }

    public void showNameChangePopup(string itemID) {
        GameObject popupObject = Instantiate(nameChangePopup) as GameObject;
        popupObject.GetComponent<shop_nameChangePopup>().initNameChangePopup(itemID);
    }

    /// <summary>
    /// Checks the nickname before buying the name change with it.
    /// </summary>
    public void nameChange(string itemID, string nickName) {
        // Only an empty string or a single space is rejected here. Longer blank strings pass to
        // the length check.
        if (nickName.Length == 0 || nickName.Equals(string.Empty) || nickName.Equals(" ")) {
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("join_12"));
        } else if (nickName.Length > 8) {
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("join_13"));
        } else {
            StartCoroutine(doItemPurchase(itemID, nickName));
        }
    }

    /// <summary>
    /// Follows the same two-pass flow as itemPurchase, matching on the event item's id as a string.
    /// All five currencies are compared against the single price field. Any other price_type does
    /// nothing.
    /// </summary>
    public void eventItemPurchase(string itemID, bool check) {
        Constains.eventItemStruct item = GM.GM.eventShop.shopitems.Find(x => x.id.ToString() == itemID);

        if (check) {
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("store_10", new string[]{item.name, item.quantity.ToString()}), "shop_event_item_purchase_checked", item.id.ToString());

        } else {
            if (item.price_type == "AC") {
                if (GM.GM.User.amusement_coin < item.price) {
                    GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_0"), "common_ac_charge_popup");
                } else {
                    StartCoroutine(doPurchaseEventItem(itemID));
                }
            } else if (item.price_type == "GD") {
                if (GM.GM.User.gold < item.price) {
                    GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_1"));
                } else {
                    StartCoroutine(doPurchaseEventItem(itemID));
                }
            } else if (item.price_type == "AS") {
                if (GM.GM.User.activity_point < item.price) {
                    GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_2"));
                } else {
                    StartCoroutine(doPurchaseEventItem(itemID));
                }
            } else if (item.price_type == "AP") {
                if (GM.GM.User.ap < item.price) {
                    GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_3"));
                } else {
                    StartCoroutine(doPurchaseEventItem(itemID));
                }
            } else if (item.price_type == "SC") {
                if (GM.GM.User.sc < item.price) {
                    GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_4"));
                } else {
                    StartCoroutine(doPurchaseEventItem(itemID));
                }
            }
        }
    }

    /// <summary>
    /// After success, a spend event is always sent. Item follow-up is skipped for type "CA".
    /// </summary>
    IEnumerator doPurchaseEventItem(string itemID) {
        yield return StartCoroutine(GM.network(Constains.networkType.postPurchaseEventItem, new string[]{itemID}));

        if (!GM.getNetworkError()) {
            Constains.eventItemStruct eitem = GM.GM.eventShop.shopitems.Find(x => x.id.ToString() == itemID);
            Constains.itemStruct item = GM.GM.itemList.Find(x => x.item_id == eitem.target);

            GM.sendFiveRocksValueEvent(eitem.price_type, "EventShop", eitem.price, true, "Shop");

            if (eitem.type != "CA") {
                GM.sendFiveRocksItemEvent(eitem.target, false);

                // Only "IT" items refresh a tile. The tile is found by the event entry's id, not
                // by item_id.
                if (eitem.type == "IT") {
                    GameObject.Find(eitem.id.ToString()).GetComponent<shop_albumObject_Core>().changeQuantity(item);
                }
            }

            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("store_1"));

            // Event info is redrawn after every successful event purchase.
            coupon.setEventInfo();
        }

        yield break;
    }
}
