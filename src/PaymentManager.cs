/*
 * Runs in-app cash purchases for several Android stores, and its purchaseToServer also has an
 * APPSTORE branch. payCashItem checks the server version, turns on the loading screen and hands
 * the item to the store chosen in initPaymentManager. Each store's result callback turns its data
 * into an '@'-joined string and, after a short wait, passes it to purchaseToServer.
 * purchaseToServer sends the receipt to the game server through GM.network; if no network error
 * occurred, it records analytics, refreshes shop coupons and shows a result popup. TSTORE and
 * UPLUS share the isResponse flag to detect a reply that never arrives within their wait.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class PaymentManager : MonoBehaviour
{
	// GameManager
	private GameManager GM;
	/// <summary>
	/// Set in initPaymentManager; it selects the purchase call in payCashItem and how many fields
	/// purchaseToServer sends.
	/// </summary>
	private Constains.storeType storeType;
	/// <summary>
	/// When true, TStore_Purchase uses the main-server purchase call whatever the server type.
	/// </summary>
	private bool serverChanged;

	/// <summary>
	/// Set by other code before a purchase. purchaseToServer reads it once, attaches the first
	/// coupon of type "AC", then clears it, so a coupon applies to only one purchase.
	/// </summary>
	[HideInInspector]
	public bool
		useCoupon;

	// 온라인 로딩
	private GameObject onlineLoading;
	private GameObject onlineLoadingScreen;
	
	// 팝업 프리팹
	private GameObject popupPrefab;

	// 구글 IAP
	List<GooglePurchase> purchaseList;
	/// <summary>
	/// Filled by the inventory query after billing is reported as supported; null until that event
	/// arrives.
	/// </summary>
	List<GoogleSkuInfo> skuInfoList;
	public List<GoogleSkuInfo> SkuInfoList {
		get {
			return skuInfoList;
		}
		private set {
			skuInfoList = value;
		}
	}

	/// <summary>
	/// Must run before payCashItem, since it sets GM and storeType. Only GOOGLEPLAY needs setup
	/// here, and its plugin events are subscribed with +=, so a second call would attach every
	/// handler twice.
	/// </summary>
	public void initPaymentManager(Constains.storeType ST) {
		// GameManager 할당
		GM = GetComponent<GameManager>();
		storeType = ST;
		
		if (storeType == Constains.storeType.GOOGLEPLAY) {
			initGoogleIAB ();
		}
	}

	#region init payment
	//=============================================================================================
	//          결제 시도 함수
	//=============================================================================================
	public IEnumerator payCashItem(string itemID) {
		
		// Fetches the version first so that GM.currentVersion is current before the regular_check
		// test below.
		yield return this.StartCoroutine(GM.network(Constains.networkType.getVersion, GM.storeType.ToString()));

		// When regular_check is set, no purchase starts: a one-button popup shows
		// regular_check_msg and receives "common_SceneMove" and "Login" as its action arguments.
		if (GM.currentVersion.regular_check) {
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -300f);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", GM.currentVersion.regular_check_msg, "common_SceneMove", "Login");
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
		}
		
		else {
			// Switched on before dispatch; the store result handlers switch it off again.
			onlineLoadingScreenSwitch(true);

			switch (storeType) {
			case Constains.storeType.GOOGLEPLAY :
				// GOOGLEPLAY and KT take the full SKU, so itemID "2" becomes "acj02". TSTORE and
				// UPLUS take the bare number, which their methods pass through int.Parse, so
				// itemID must be numeric there.
				GoogleIAB.purchaseProduct("acj0" + itemID);
				break;
			case Constains.storeType.KT :
				OllehMarketPurchase ("acj0" + itemID);
				break;
			case Constains.storeType.TSTORE :
				this.StartCoroutine(TStore_Purchase(itemID));
				break;
			case Constains.storeType.UPLUS :
				this.StartCoroutine(UPlus_Purchase(itemID));
				break;
			}
		}
	}
	#endregion

	#region For Google Play Store
	/// <summary>
	/// The billingSupported event leads to an inventory query. The awaiting-verification event
	/// starts server delivery, and purchaseFailed closes the loading screen. The plugin's own
	/// signature check is turned off. payCashIenum forwards the purchase data and signature to the
	/// game server.
	/// </summary>
	private void initGoogleIAB() {
	
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		GoogleIAB.enableLogging (true);
		GoogleIAB.setAutoVerifySignatures (false);

		GoogleIABManager.billingSupportedEvent += GoogleIABManager_billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += GoogleIABManager_billingNotSupportedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += GoogleIABManager_purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += GoogleIABManager_consumePurchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += GoogleIABManager_queryInventoryFailedEvent;
	}

	void GoogleIABManager_billingSupportedEvent() {
		CommonFunc.DebugLOG("GoogleIABManager_billingSupportedEvent()");

		// Builds one SKU per entry of Constains.cashAmount, numbered from 1: with six entries the
		// list runs from "acj01" to "acj06".
		List<string> skuList = new List<string> ();
		for (int i = 0; i < Constains.cashAmount.Length; i++) {
			string skuInfo = "acj0" + string.Format ("{0:0}", i + 1);
			skuList.Add (skuInfo);
		}
		GoogleIAB.queryInventory(skuList.ToArray());
	}
	
	void GoogleIABManager_billingNotSupportedEvent(string obj) {
		CommonFunc.DebugLOG("GoogleIABManager_billingNotSupportedEvent(string obj)");
		CommonFunc.DebugLOG(obj);
	}
	
	void GoogleIABManager_purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
		CommonFunc.DebugLOG("GoogleIABManager_purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)");

		// The text after the last '.' of productId, upper-cased, becomes the item code; an id
		// without '.' is used whole, so "acj03" becomes "ACJ03". purchaseToServer later reads only
		// its last digit.
		var tmpNode = SimpleJSON.JSON.Parse (purchaseData);
		string productId = (string)tmpNode["productId"];
		string orderId = (string)tmpNode["orderId"];
		string[] stringArray = productId.Split('.');
		string last = stringArray[stringArray.Length-1].ToUpper();

		StartCoroutine(payCashIenum(last, orderId, purchaseData, signature,productId));
	}
	
	void GoogleIABManager_purchaseSucceededEvent(GooglePurchase obj) {
		CommonFunc.DebugLOG("GoogleIABManager_purchaseSucceededEvent(GooglePurchase obj)");
		CommonFunc.DebugLOG(obj.ToString());
	}
	
	/// <summary>
	/// Closes the loading screen opened by payCashItem and shows the generic failure text
	/// "common_8".
	/// </summary>
	void GoogleIABManager_purchaseFailedEvent(string obj) {
		CommonFunc.DebugLOG("GoogleIABManager_purchaseFailedEvent(string obj)");
		CommonFunc.DebugLOG(obj);
		onlineLoadingScreenSwitch(false);
		GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
		popupObject.transform.position += new Vector3 (0f, 0f, -300f);
		popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_8"));
	}
	
	void GoogleIABManager_consumePurchaseSucceededEvent(GooglePurchase obj) {
		CommonFunc.DebugLOG("GoogleIABManager_consumePurchaseSucceededEvent(GooglePurchase obj)");
		CommonFunc.DebugLOG(obj.ToString());
	}
	
	void GoogleIABManager_consumePurchaseFailedEvent(string obj) {
		CommonFunc.DebugLOG("GoogleIABManager_consumePurchaseFailedEvent(string obj)");
		CommonFunc.DebugLOG(obj);
	}

	/// <summary>
	/// Stores the owned purchases and SKU details, then consumes each owned product the query
	/// returned; SkuInfoList exposes the details publicly.
	/// </summary>
	void GoogleIABManager_queryInventorySucceededEvent(List<GooglePurchase> arg1, List<GoogleSkuInfo> arg2) {
		CommonFunc.DebugLOG("GoogleIABManager_queryInventorySucceededEvent(List<GooglePurchase> arg1, List<GoogleSkuInfo> arg2)");
		purchaseList = arg1;
		SkuInfoList = arg2;

		// 구글인벤토리 조회후 소모성 제품일때 소모처리하는 부분
		if(purchaseList != null && purchaseList.Count > 0){
			GoogleIAB.consumeProducts (purchaseList.Select (content => content.productId).ToArray ());
		}
	}
	
	void GoogleIABManager_queryInventoryFailedEvent(string obj) {
		CommonFunc.DebugLOG("GoogleIABManager_queryInventoryFailedEvent(string obj)");
		CommonFunc.DebugLOG(obj);
	}


	/// <summary>
	/// purchaseId receives the raw purchase JSON. The product is consumed before delivery. After
	/// one second the fields go to purchaseToServer as itemCode@orderId@purchaseData@signature,
	/// which its GOOGLEPLAY branch splits back into four arguments.
	/// </summary>
	public IEnumerator payCashIenum(string itemCode, string orderId, string purchaseId, string signature, string productId) {
		CommonFunc.DebugLOG("CASH DEBUG : pay complete!!");
		string popupValue = itemCode + "@" + orderId + "@" + purchaseId + "@" + signature;
		GoogleIAB.consumeProduct (productId);
		yield return new WaitForSeconds(1f);
		yield return this.StartCoroutine(purchaseToServer(popupValue));
		CommonFunc.DebugLOG("CASH DEBUG : server network complete!!");
		onlineLoadingScreenSwitch(false);

		if (!GM.getNetworkError()) {
		}
	
		yield return null;
	}



	#endregion

	#region KT
	//********************************************
	//         KT
	//********************************************
	public void OllehMarketPurchase(string itemID) {
		//ollehIAP_Purchase
		GM.androidActivityObject.Call("ollehIAP_Purchase", itemID);
	}
	
	/// <summary>
	/// Expects '/'-separated text. "fail/&lt;message&gt;" shows the message in a popup.
	/// "success/a/b/c" becomes "a@b@c" for purchaseToServer, whose KT branch sends these three
	/// fields.
	/// </summary>
	public void OllehMarketAfterPurchase(string result) {
		CommonFunc.DebugLOG(result);
		string[] splitResult = result.Split('/');
		if (splitResult[0] == "fail") {
			onlineLoadingScreenSwitch(false);
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			// These popups move only 10 units along z and put their "HitBlocker" child at the
			// world origin, unlike the -300 shift used in the Google and common paths.
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", splitResult[1]);
		}
		else if (splitResult[0] == "success") {
			string popupValue = splitResult[1] + "@" + splitResult[2] + "@" + splitResult[3];
			StartCoroutine(OllehMarketAfterPurchaseSuccess(popupValue));
		}
	}
	
	IEnumerator OllehMarketAfterPurchaseSuccess(string success) {
		// Waits two seconds before contacting the game server.
		yield return new WaitForSeconds(2f);
		yield return this.StartCoroutine (purchaseToServer (success));
		onlineLoadingScreenSwitch (false);

		// On a network error no popup appears here, and purchaseToServer has skipped its own
		// popups as well.
		if (!GM.getNetworkError()) {
			GameObject popupObject = Instantiate (GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild ("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore> ().buttonCancel.SetActive (false);
			popupObject.GetComponent<CommonPopupCore> ().initPopup (CommonPopupCore.popupType.OK, "purchasesuccess", StringManager.getString ("common_7"), "purchaseToServer", success);
		}
	}
	#endregion

	#region Toast
	//********************************************
	//        토스트
	//********************************************
	public void TTP_Purchase(string itemNum) {
		//TtpPurchase
		GM.androidActivityObject.Call("TtpPurchase", int.Parse(itemNum));
	}


	/// <summary>
	/// Same format as OllehMarketAfterPurchase: "fail/&lt;message&gt;", or "success/a/b/c" joined
	/// as "a@b@c".
	/// </summary>
	public void TTP_AfterPurchase(string result) {
		string[] splitResult = result.Split('/');
		if (splitResult[0] == "fail") {
			onlineLoadingScreenSwitch(false);
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", splitResult[1]);
		}
		else if (splitResult[0] == "success") {
			string popupValue = splitResult[1] + "@" + splitResult[2] + "@" + splitResult[3];
			StartCoroutine(TTP_AfterPurchaseSuccess(popupValue));
		}
	}
	
	/// <summary>
	/// The success popup below is shown after the server call whether or not it reported a network
	/// error.
	/// </summary>
	IEnumerator TTP_AfterPurchaseSuccess(string success) {
		yield return new WaitForSeconds(1f);
		yield return this.StartCoroutine (purchaseToServer (success));
		onlineLoadingScreenSwitch (false);

		GameObject popupObject = Instantiate (GM.popupPrefab) as GameObject;
		popupObject.transform.position += new Vector3 (0f, 0f, -10f);
		popupObject.transform.FindChild ("HitBlocker").position = new Vector3 (0f, 0f, 0f);
		popupObject.GetComponent<CommonPopupCore> ().buttonCancel.SetActive (false);
		popupObject.GetComponent<CommonPopupCore> ().initPopup (CommonPopupCore.popupType.OK, "purchasesuccess", StringManager.getString ("common_7"), "purchaseToServer", success);
	}
	#endregion

	#region For T-Store
	//********************************************
	//          T-Store
	//********************************************
	public IEnumerator TStore_Purchase(string itemNum) {
		// The main server, or serverChanged, uses the live purchase call, and the test server uses
		// the dev call. On any other server no call is made, but the timeout below still runs.
		if (GM.NM.getServerType() == Constains.serverList.KR_MainServer || serverChanged) {
			GM.androidActivityObject.Call("tstoreIAP_Purchase", int.Parse(itemNum));
		}
		else if (GM.NM.getServerType() == Constains.serverList.KR_TestServer) {
			GM.androidActivityObject.Call("tstoreIAP_DevPurchase", int.Parse(itemNum));
		}
		

		// Gives the native side two seconds to answer through TStore_PurchaseComplete, which sets
		// isResponse. Without that, a failure popup is shown. The flag is then reset for the next
		// purchase.
		yield return new WaitForSeconds(2f);
		if (!isResponse) {
			onlineLoadingScreenSwitch(false);
			GameObject popupObject = Instantiate (GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild ("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore> ().initPopup (CommonPopupCore.popupType.OK, "purchasefail", StringManager.getString ("common_8"));
		}

		isResponse = false;
		yield return null;
	}

	/// <summary>
	/// Shared by TStore_Purchase and UPlus_Purchase and by their completion callbacks; true means a
	/// reply arrived before the two-second check.
	/// </summary>
	private bool isResponse;
	public void TStore_PurchaseComplete(string result) {
		isResponse = true;
		// Splits on a space: the first part is "fail" or "success". On success, the second part is
		// parsed as JSON carrying itemid, appid, txid and signdata.
		string[] splitResult = result.Split(' ');
		if (splitResult[0] == "fail") {
			onlineLoadingScreenSwitch(false);
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "purchasefail", StringManager.getString("common_8"));
		}
		else if (splitResult[0] == "success") {
			var tstoreResult = SimpleJSON.JSON.Parse (splitResult[1]);
			string itemCode = tstoreResult["itemid"].Value;
			string appId = tstoreResult["appid"].Value;
			string txId = tstoreResult["txid"].Value;
			string asignData = tstoreResult["signdata"].Value;

			// Ordered itemid@txid@signdata@appid. purchaseToServer takes the price index from the
			// last digit of the first field and sends all four fields in this order.
			string popupValue = itemCode + "@" + txId + "@" + asignData + "@" + appId;
			StartCoroutine(TStore_PurchaseSucess(popupValue));
		}
	}
	
	public IEnumerator TStore_PurchaseSucess(string success) {
		yield return new WaitForSeconds(0.5f);
		
		yield return this.StartCoroutine(purchaseToServer(success));
		onlineLoadingScreenSwitch(false);

		if (!GM.getNetworkError()) {
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "purchasesuccess", StringManager.getString("common_7"), "purchaseToServer", success);
		}
	}
	
	/// <summary>
	/// Only logs the result and closes the loading screen.
	/// </summary>
	public void TStore_CommandComplete(string result) {
		CommonFunc.DebugLOG(result);
		onlineLoadingScreenSwitch(false);
	}
	#endregion

	#region For U+
	//********************************************
	//          U+
	//********************************************
	public IEnumerator UPlus_Purchase(string itemID) {
		// itemID must parse as an int. The two-second timeout below works like the one in
		// TStore_Purchase and shares isResponse with it.
		GM.androidActivityObject.Call("uPlusIAP_Purchase", int.Parse(itemID));

		yield return new WaitForSeconds(2f);
		if (!isResponse) {
			onlineLoadingScreenSwitch(false);
			GameObject popupObject = Instantiate (GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild ("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore> ().initPopup (CommonPopupCore.popupType.OK, "purchasefail", StringManager.getString ("common_8"));
		}
		
		isResponse = false;
		yield return null;
	}

	public void UPlus_AfterPurchase(string result) {
		isResponse = true;

		// Expects "fail/..." or "success/<a>/<b>". On success the third field is placed first,
		// where purchaseToServer reads the price index.
		string[] splitResult = result.Split('/');
		if (splitResult[0] == "fail") {
			onlineLoadingScreenSwitch(false);
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "purchasefail", StringManager.getString("common_8"));
		}
		else if (splitResult[0] == "success") {
			// Concatenates the user id with date and time parts without zero padding, so a month
			// of 3 adds "3", not "03".
			string txId = GM.GM.User.user_id.ToString() +
						  System.DateTime.UtcNow.Year.ToString() +
						  System.DateTime.UtcNow.Month.ToString() +
						  System.DateTime.UtcNow.Day.ToString() +
						  System.DateTime.Now.Hour.ToString() +
						  System.DateTime.UtcNow.Minute.ToString() +
						  System.DateTime.UtcNow.Second.ToString() +
						  System.DateTime.UtcNow.Millisecond.ToString();
			CommonFunc.DebugLOG(txId);
			// Three fields, matching the three that purchaseToServer's UPLUS branch sends.
			string popupValue = splitResult[2] + "@" + txId + "@" + splitResult[1];
			StartCoroutine(UPlus_PurchaseSuccess(popupValue));
		}
	}

	public IEnumerator UPlus_PurchaseSuccess(string success) {
		yield return new WaitForSeconds(0.5f);
		
		yield return this.StartCoroutine(purchaseToServer(success));
		onlineLoadingScreenSwitch(false);
		
		if (!GM.getNetworkError()) {
			GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
			popupObject.transform.position += new Vector3 (0f, 0f, -10f);
			popupObject.transform.FindChild("HitBlocker").position = new Vector3 (0f, 0f, 0f);
			popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
			popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "purchasesuccess", StringManager.getString("common_7"), "purchaseToServer", success);
		}
	}
	#endregion

	#region For Android - Ollehmarket and Toast
	//********************************************
	//        Ollehmarket and Toast
	//********************************************
	public void onlineLoadingScreenSwitch(bool setScreenOn) {
		// Both branches make the same call, forwarding the flag to GM.setNetworkWorkingObject.
		if (setScreenOn) {
			GM.setNetworkWorkingObject(setScreenOn);
		}
		else {
			GM.setNetworkWorkingObject(setScreenOn);
		}
	}
	#endregion
	
	#region Common

	/// <summary>
	/// funcValue holds '@'-separated receipt fields, and the first field ends in the price digit.
	/// Sends the fields to the server for the current store. Only when GM.getNetworkError() is
	/// false does it report analytics, reload shop coupons and show the result popup.
	/// </summary>
	private IEnumerator purchaseToServer(string funcValue) {
		// purchasetoserver 의 id, 인앱영수증, 타입 삽입
		Constains.couponStruct coupon = new Constains.couponStruct();

		if (useCoupon){
			// List.Find returns a default couponStruct when no "AC" coupon exists, which is the
			// same value sent when no coupon is used.
			coupon = GM.GM.couponList.Find (x => x.type == "AC");
			useCoupon = false;
		}
		// 팝업인지 상점인지 어떤 씬에서 왔는지 체크
		string scene = Application.loadedLevelName.Substring(6);
		if (scene != "Shop_cash") {
			scene = "Popup";
		}
		else {
			scene = "Shop";
		}

		// 동일한 과금코드인지 체크하기 위해 @ 기준으로 잘라내본다
		string[] purStr = funcValue.Split('@');
		string tmpString = purStr[0];
		// 예) acj02  => @ 기준 => acj02   => 맨 끝 숫자 2를 알기위해 acj02[length-1] 해줌. 0~5까지 숫자가 나오고 5.99 달러 개수가 0부터시작함 그래서 인덱스 -1 해줌
		int index = int.Parse (tmpString[tmpString.Length-1].ToString())-1;
			// 안드로이드 구글 플레이스토어
		if (storeType == Constains.storeType.GOOGLEPLAY) {
			// GOOGLEPLAY and APPSTORE send four fields plus coupon_id, and TSTORE sends four. KT
			// and UPLUS send three. Only the first two store types send the coupon.
			yield return this.StartCoroutine (GM.network (Constains.networkType.purchasetoserver, purStr[0], purStr[1], purStr[2], purStr[3], coupon.coupon_id.ToString()));
		}
			// 애플 앱스토어
		else if (storeType == Constains.storeType.APPSTORE) {
			yield return this.StartCoroutine (GM.network (Constains.networkType.purchasetoserver, purStr[0], purStr[1], purStr[2], purStr[3], coupon.coupon_id.ToString()));
		}
			// KT
		else if (storeType == Constains.storeType.KT) {
			yield return this.StartCoroutine (GM.network (Constains.networkType.purchasetoserver, purStr[0], purStr[1], purStr[2]));
		}
			// T-store
		else if (storeType == Constains.storeType.TSTORE) {
			yield return this.StartCoroutine (GM.network (Constains.networkType.purchasetoserver, purStr[0], purStr[1], purStr[2], purStr[3]));
		}
			// U+
		else if (storeType == Constains.storeType.UPLUS) {
			yield return this.StartCoroutine (GM.network (Constains.networkType.purchasetoserver, purStr[0], purStr[1], purStr[2]));
		}

		if (!GM.getNetworkError ()) {
			// 구매가 완료 됐을시 패킷 서버로 보내야됨

			GM.sendFiveRocksValueEvent("AC", storeType.ToString (), Constains.cashAmount [index] + Constains.cashBonus [index], false, scene);


			// Revenue tracking depends on the server. The KR main server sends won on Android and
			// dollars on iPhone. The JP main server sends yen to both trackers on either mobile
			// platform. Other servers track nothing here.
			if (GM.NM.getServerType () == Constains.serverList.KR_MainServer) {
				// FiveRocks 
				switch (Application.platform) {
				case RuntimePlatform.Android:
					FiveRocksUnity.FiveRocks.TrackPurchase (purStr [0].ToUpper (), "KRW", Constains.cashPriceWon [index], null);
					break;
				case RuntimePlatform.IPhonePlayer:
					FiveRocksUnity.FiveRocks.TrackPurchase (purStr [0].ToUpper (), "USD", (double)Constains.cashPriceDollar [index], null);
					break;
				}
				// 대한민국 서버일때만 결제 정보 서버로 넘기기
			} else if (GM.NM.getServerType () == Constains.serverList.JP_MainServer) {
				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
					// 애드제너레이션 결제정보 전송
					FoxPlugin.sendEventPurchase ("Buy Prism", null, null, null, null, Constains.cashAmount [index] + " Prism", Constains.cashPriceYen [index], 1, "JPY");
					// FiveRocks
					FiveRocksUnity.FiveRocks.TrackPurchase (purStr [0].ToUpper (), "JPY", Constains.cashPriceYen [index], null);
				}
			}
			// 상점cs 이면 쿠폰정보 다시받아오기
			if (GameObject.Find ("Shop")) {
				// When a Shop object whose sceneType is acshop exists, coupons are fetched again
				// and its coupon display is refreshed.
				shop_core shop = GameObject.Find ("Shop").GetComponent<shop_core> ();
				if (shop.sceneType == shop_core.SceneType.acshop) {
					yield return this.StartCoroutine (GM.network (Constains.networkType.getCoupons));
					if (!GM.getNetworkError ())
						shop.coupon.setCouponInfo ();
				}
			}

			// A non-zero bonus for this tier selects the text "common_10"; otherwise "common_7" is
			// used.
			if(Constains.cashBonus[index] > 0){
				GameObject popupObject = Instantiate (GM.popupPrefab) as GameObject;
				popupObject.transform.position += new Vector3 (0f, 0f, -300f);
				popupObject.GetComponent<CommonPopupCore> ().buttonCancel.SetActive (false);
				popupObject.GetComponent<CommonPopupCore> ().initPopup (CommonPopupCore.popupType.OK, "warning", StringManager.getString ("common_10"));
			} else {
				GameObject popupObject = Instantiate (GM.popupPrefab) as GameObject;
				popupObject.transform.position += new Vector3 (0f, 0f, -300f);
				popupObject.GetComponent<CommonPopupCore> ().buttonCancel.SetActive (false);
				popupObject.GetComponent<CommonPopupCore> ().initPopup (CommonPopupCore.popupType.OK, "warning", StringManager.getString ("common_7"));
			}
		}
	}
	#endregion
}
