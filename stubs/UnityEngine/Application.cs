// Stand-in for UnityEngine.Application: level loading (carried out by the player loop), paths and platform (the editor).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application {
		internal static List<string> levels = new List<string>();
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }
		public static int targetFrameRate = -1;

		// The level loads at the end of the frame: every root object not kept by DontDestroyOnLoad goes.
		public static void LoadLevel(string name) { Player.pendingLevel = name; }

		// GAME_DATA_PATH, else a folder of this process under the system temp dir.
		public static string persistentDataPath {
			get {
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "game-data-" + Environment.ProcessId);
				Directory.CreateDirectory(p);
				return p.Replace('\\', '/');
			}
		}

		// "<repository root>/Assets", as in the editor.
		public static string dataPath {
			get {
				string d = AppContext.BaseDirectory;
				while (d != null && !File.Exists(Path.Combine(d, "Game.csproj"))) d = Path.GetDirectoryName(d);
				return Path.Combine(d ?? AppContext.BaseDirectory, "Assets").Replace('\\', '/');
			}
		}

		public static void OpenURL(string url) {
			Player.openedURL = url;
			Console.WriteLine("OpenURL " + url);
		}
		public static void Quit() { Player.quitRequested = true; }
	}
}
