// Stand-in for UnityEngine.Screen: a fixed portrait screen the host may resize.
namespace UnityEngine {
	public static class Screen {
		public static int width = 640, height = 1136;
	}
}
