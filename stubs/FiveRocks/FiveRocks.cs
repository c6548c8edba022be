// Stand-in for the 5Rocks (FiveRocksUnity) analytics and ad placement SDK: tracking records nothing and
// placement content is never ready, so no placement is ever shown.
using System;

namespace FiveRocksUnity {
	// What a placement asks the game to do when clicked or dismissed; the game implements the handler.
	public interface FiveRocksActionRequestHandler {
		void OnPurchaseRequest(string campaignId, string productId);
		void OnRewardRequest(string id, string name, int quantity, string token);
	}

	public interface FiveRocksActionRequest {
		void DispatchTo(FiveRocksActionRequestHandler handler);
	}

	public static class FiveRocks {
		public static event Action<string> OnPlacementContentNone;
		public static event Action<string> OnPlacementContentReady;
		public static event Action<string> OnPlacementContentShow;
		public static event Action<string> OnPlacementContentClose;
		public static event Action<string, FiveRocksActionRequest> OnPlacementContentClick;
		public static event Action<string, FiveRocksActionRequest> OnPlacementContentDismiss;

		public static void RequestPlacementContent(string placement) {
		}

		public static bool HasPlacementContent(string placement) {
			return false;
		}

		public static void ShowPlacementContent(string placement) {
		}

		public static void TrackEvent(string category, string name, params object[] values) {
		}

		public static void TrackPurchase(string productId, string currency, double price, string campaignId) {
		}

		public static void SetUserId(string userId) {
		}

		public static void SetUserLevel(int level) {
		}

		public static void SetUserFriendCount(int count) {
		}

		public static void SetUserCohortVariable(int index, string value) {
		}
	}
}
