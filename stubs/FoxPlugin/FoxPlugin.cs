// Stand-in for the FoxPlugin ad-tracking plug-in: every call records nothing.
public static class FoxPlugin {
	public static void sendStartSession() {
	}

	public static void sendEndSession() {
	}

	public static void sendLtv(int ltvId) {
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency) {
	}
}
