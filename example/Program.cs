// The start: does Unity's part. Loads the first scene (scene_Intro) with its GAMEMASTER object, starts the
// server stand-in in-process unless GAME_SERVER_URL is set, runs the player loop and prints the game's log
// until the game reaches scene_Login. The data-charge popup is closed by tapping its OK button.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		GameServer.Server server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			server = Host.StartServer("http://127.0.0.1:5080/");
		Player.LevelLoaded += Host.OnLevelLoaded;
		Player.LevelLoaded += level => Console.WriteLine("[engine] loaded " + level);
		Application.LoadLevel("scene_Intro");
		Player.Step();
		Host.CreateGameMaster();
		bool tapped = false, done = false;
		for (int frame = 0; frame < 60 * 120 && !done; frame++) {
			Player.Step();
			GameObject popup = GameObject.FindGameObjectWithTag("Popup");
			if (popup != null && !tapped && Application.loadedLevelName == "scene_Intro") {
				Console.WriteLine("[player] taps OK on the popup");
				Host.Tap(popup.GetComponent<CommonPopupCore>().buttonAccept);
				tapped = true;
			}
			done = Application.loadedLevelName == "scene_Login";
		}
		if (server != null) server.Stop();
		Console.WriteLine(done ? "[engine] reached scene_Login" : "[engine] did not reach scene_Login");
		return done ? 0 : 1;
	}
}
