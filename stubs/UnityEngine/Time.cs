// Stand-in for UnityEngine.Time: simulated time that the player loop advances by Player.frameTime each frame.
namespace UnityEngine {
	public static class Time {
		internal static double now, levelStart;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return Player.frameTime; } }
		public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
		public static float realtimeSinceStartup { get { return (float)now; } }
		public static int frameCount { get; internal set; }
	}
}
