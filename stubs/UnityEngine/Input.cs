// Stand-in for UnityEngine.Input: mouse, key and touch state that the host sets (no real devices).
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		static Vector3 mouse;
		static bool pressed, wasPressed;
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static LocationService loc = new LocationService();

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && pressed; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && pressed && !wasPressed; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !pressed && wasPressed; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static LocationService location { get { return loc; } }

		// Host side: the pointer's screen position and whether button 0 is held; Down/Up hold for the next frame.
		public static void SetMouse(Vector3 screenPos, bool down) {
			mouse = screenPos;
			pressed = down;
		}
		// Host side: GetKeyDown(key) is true during the next frame.
		public static void SetKeyDown(KeyCode key) { keys.Add(key); }

		internal static void EndFrame() {
			wasPressed = pressed;
			keys.Clear();
		}
		internal static void Reset() {
			mouse = Vector3.zero;
			pressed = wasPressed = false;
			keys.Clear();
		}
	}
}
