// Stand-in for the Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo):
// billing answers unpaid. Every purchase raises purchaseFailedEvent, unless a test has called
// GoogleIAB.testCompleteNextPurchase() just before it. The store's answers arrive as events at the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase {
	public string productId;
	public string orderId;
}

public class GoogleSkuInfo {
	public string productId;
}

public static class GoogleIAB {
	internal static bool completeNextPurchase;
	static int orderCount;

	// Test-only: the next purchaseProduct completes (once). Nothing else makes a purchase pass.
	public static void testCompleteNextPurchase() {
		completeNextPurchase = true;
	}

	public static void init(string publicKey) {
		GoogleIABManager.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void enableLogging(bool enable) {
	}

	public static void setAutoVerifySignatures(bool verify) {
	}

	public static void unbindService() {
	}

	// Answers with no owned purchases and one GoogleSkuInfo per asked sku.
	public static void queryInventory(string[] skus) {
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus) {
			skuInfos.Add(new GoogleSkuInfo { productId = sku });
		}
		GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), skuInfos));
	}

	public static void purchaseProduct(string sku) {
		if (!completeNextPurchase) {
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseFailed("the purchase was not paid"));
			return;
		}
		completeNextPurchase = false;
		orderCount++;
		GooglePurchase purchase = new GooglePurchase { productId = sku, orderId = "test-order-" + orderCount };
		string purchaseData = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseToken\":\"test-token-" + orderCount + "\"}";
		GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseCompleted(purchaseData, "unsigned", purchase));
	}

	public static void consumeProduct(string sku) {
		GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumeSucceeded(new GooglePurchase { productId = sku }));
	}

	public static void consumeProducts(string[] skus) {
		foreach (string sku in skus) {
			consumeProduct(sku);
		}
	}
}

// Holds the billing events and raises the posted answers from its Update, on a hidden object kept across
// level loads.
public class GoogleIABManager : MonoBehaviour {
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager instance;
	List<Action> answers = new List<Action>();

	internal static void Post(Action answer) {
		if (instance == null) {
			instance = new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
			DontDestroyOnLoad(instance.gameObject);
		}
		instance.answers.Add(answer);
	}

	void Update() {
		List<Action> now = new List<Action>(answers);
		answers.Clear();
		foreach (Action answer in now) {
			answer();
		}
	}

	// Only Player.Reset destroys this object: the subscribers of the finished run, and a completion it left unused,
	// are dropped with it.
	void OnDestroy() {
		GoogleIAB.completeNextPurchase = false;
		billingSupportedEvent = null;
		billingNotSupportedEvent = null;
		queryInventorySucceededEvent = null;
		queryInventoryFailedEvent = null;
		purchaseCompleteAwaitingVerificationEvent = null;
		purchaseSucceededEvent = null;
		purchaseFailedEvent = null;
		consumePurchaseSucceededEvent = null;
		consumePurchaseFailedEvent = null;
	}

	internal static void RaiseBillingSupported() {
		if (billingSupportedEvent != null) {
			billingSupportedEvent();
		}
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos) {
		if (queryInventorySucceededEvent != null) {
			queryInventorySucceededEvent(purchases, skuInfos);
		}
	}

	internal static void RaisePurchaseFailed(string error) {
		if (purchaseFailedEvent != null) {
			purchaseFailedEvent(error);
		}
	}

	internal static void RaisePurchaseCompleted(string purchaseData, string signature, GooglePurchase purchase) {
		if (purchaseCompleteAwaitingVerificationEvent != null) {
			purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
		}
		if (purchaseSucceededEvent != null) {
			purchaseSucceededEvent(purchase);
		}
	}

	internal static void RaiseConsumeSucceeded(GooglePurchase purchase) {
		if (consumePurchaseSucceededEvent != null) {
			consumePurchaseSucceededEvent(purchase);
		}
	}
}
