// The tests' host: a fresh engine, data folder and server stand-in for each test, and the boot that the
// example runs. The engine's state is static, so tests run one at a time.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestHost : IDisposable
{
	public GameServer.Server Server;
	public GameManager GM;
	public string DataPath;

	public TestHost()
	{
		Player.Reset();
		// A new run of the game: AssetBundleManager's static lists forget the last run's bundles.
		foreach (FieldInfo f in typeof(AssetBundleManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) {
			object v = f.GetValue(null);
			MethodInfo clear = v == null ? null : v.GetType().GetMethod("Clear", Type.EmptyTypes);
			if (clear != null) clear.Invoke(v, null);
		}
		DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", Path.Combine(Host.Root, "Resources"));
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Server = Host.StartServer("http://127.0.0.1:" + port + "/");
		Player.LevelLoaded += Host.OnLevelLoaded;
	}

	// scene_Intro with the GAMEMASTER, the data-charge popup tapped away, run until scene_Logo.
	public void Boot(bool untilLogo = true)
	{
		Application.LoadLevel("scene_Intro");
		Player.Step();
		GM = Host.CreateGameMaster();
		Run(() => GameObject.FindGameObjectWithTag("Popup") != null || GM.initialized);
		GameObject popup = GameObject.FindGameObjectWithTag("Popup");
		if (popup != null && untilLogo) Host.Tap(popup.GetComponent<CommonPopupCore>().buttonAccept);
		if (untilLogo) Assert.True(Run(() => Application.loadedLevelName == "scene_Logo"));
	}

	public bool Run(Func<bool> cond, int frames = 60 * 60)
	{
		return Player.RunUntil(cond, frames);
	}

	public void Dispose()
	{
		Player.Reset();
		Server.Stop();
		try { Directory.Delete(DataPath, true); } catch { }
	}
}
