// Stand-in for UnityEngine's immediate-mode GUI: nothing is drawn; text fields return what the host typed.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;
	}

	public class GUILayoutOption
	{
	}

	public static class GUI
	{
		static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
		static int field, frame = -1;

		static GUI() {
			Player.ResetHooks += () => { typed.Clear(); frame = -1; };
		}

		// Host side: the index-th TextField/PasswordField of a frame's OnGUI pass (0-based) returns text once.
		public static void SetFieldText(int index, string text) {
			typed[index] = text;
		}

		static string Field(string text, int maxLength) {
			if (frame != Time.frameCount) {
				frame = Time.frameCount;
				field = 0;
			}
			string t;
			int i = field++;
			if (!typed.TryGetValue(i, out t))
				return text;
			typed.Remove(i);
			return t.Length > maxLength ? t.Substring(0, maxLength) : t;
		}

		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) {
			return Field(text, maxLength);
		}

		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) {
			return Field(password, maxLength);
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) {}
		public static void EndArea() {}
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() {}
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) {}
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}
}
