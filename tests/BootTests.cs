/*
 * Boots the game from scene_Intro through TestHost and checks three outcomes: a normal boot
 * downloads and MD5-checks its bundles, loads strings and moves from scene_Logo to scene_Login; a
 * newer server version stops at the forced-update popup before any loading request; and a client
 * version of 1.10.0 is not taken as older than 1.9.0.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : TestHost
{
	[Fact]
	public void BootDownloadsBundlesLoadsStringsAndReachesLogo()
	{
		Boot();
		Assert.Equal("scene_Logo", Application.loadedLevelName);
		Assert.True(GM.initialized);
		Assert.NotEqual("", StringManager.getString("common_0"));
		// The game's own record of the downloads: "name<TAB>md5" per bundle, each file under the data path.
		string[] downloaded = File.ReadAllLines(CommonFunc.pathForDocumentsFile("AssetBundle.data"));
		Assert.Contains(downloaded, l => l.StartsWith("script.unity3d\t"));
		// Each line splits at the tab into a bundle name and its recorded MD5, and compareMD5
		// checks the file against it.
		foreach (string line in downloaded)
			Assert.True(CommonFunc.compareMD5(line.Split('\t')[0], line.Split('\t')[1]), line);
		Assert.True(Run(() => Application.loadedLevelName == "scene_Login"));
	}

	[Fact]
	public void NewerServerVersionLeavesTheForcedUpdatePopup()
	{
		lock (Server.S) Server.S["version"]["version"] = "9.9.9";
		Boot(false);
		// A condition that is never true makes Run simply play 120 frames so the popup can appear.
		Run(() => false, 120);
		GameObject popup = GameObject.FindGameObjectWithTag("Popup");
		Assert.NotNull(popup);
		Assert.Equal("forceupdate", popup.GetComponent<CommonPopupCore>().buttonAccept.GetComponent<CommonPopupButton>().menuFunc);
		Assert.False(GM.initialized);
		Assert.DoesNotContain(Server.Requests, r => r.StartsWith("GET loading"));
	}

	[Fact]
	public void GameVersionWithATwoDigitPartIsNotOlderThanAOneDigitOne()
	{
		lock (Server.S) Server.S["version"]["version"] = "1.9.0";
		Boot(versionCode: "1.10.0");
		Assert.True(GM.initialized);
	}
}
