/// <summary>
/// Shared constants passed as ints.
/// </summary>
public static class CommonConstants
{
	public enum CARD_MODE {
		NORMAL = 0
	}

	// Passed as the AssetBundleManager version: a bundle loaded from the documents folder is
	// registered under version 1, as GameManager.loadAssetBundle does.
	public enum HTTP_ACCESS_METHOD {
		FILELOAD = 1
	}
}
