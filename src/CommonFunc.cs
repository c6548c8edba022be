using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Shared helpers: log, document paths, text wrapping, OnGUI scaling, time, hashes and parsing.
/// </summary>
public static class CommonFunc
{
	// Design screen of the layouts (16:9); OnGUI rects and font sizes are given in it.
	const float designWidth = 1136f;
	const float designHeight = 640f;
	static float screenScale, screenOffsetX, screenOffsetY;

	public static class Debug
	{
		public static void LOG(object message) {
			DebugLOG(message);
		}
	}

	public static void DebugLOG<T>(T message) {
		Console.WriteLine(message);
	}

	public static void CommLOG(string tag, object value) {
		Console.WriteLine(tag + " : " + value);
	}

	// 다큐먼츠 폴더 경로 (sub-folders allowed, e.g. "asset/voice/T_1")
	public static string pathForDocumentsFile(string filename) {
		Directory.CreateDirectory(Application.persistentDataPath);
		return Application.persistentDataPath + "/" + filename;
	}

	public static string pathForDocumentsDirectory(string directory) {
		return pathForDocumentsFile(directory);
	}

	// The earlier layout kept the files one folder up, as ScriptEngine_XML_Loader's Android path does.
	public static string OldPathForDocumentsFile(string filename) {
		string path = Application.persistentDataPath.TrimEnd('/');
		return path.Substring(0, Math.Max(0, path.LastIndexOf('/'))) + "/" + filename;
	}

	/// <summary>
	/// Breaks text so the object's TextMesh fits width (world units) and sets it on the TextMesh.
	/// A full-width character is characterSize * 3 * scale wide (the scenes' fonts are size 30, a
	/// TextMesh glyph is characterSize * fontSize / 10), an ASCII one half of that. breakAtSpace
	/// breaks between words where it can.
	/// </summary>
	public static string wrapLine(GameObject obj, string text, float width, bool breakAtSpace = true, float scale = 1f) {
		if(text == null) text = string.Empty;
		TextMesh textMesh = obj ? obj.GetComponent<TextMesh>() : null;
		float charWidth = (textMesh != null ? textMesh.characterSize : 1f) * 3f * scale;
		StringBuilder result = new StringBuilder();
		float lineWidth = 0;
		int lineStart = 0;
		foreach(char c in text) {
			if(c == '\n') {
				result.Append(c);
				lineWidth = 0;
				lineStart = result.Length;
				continue;
			}
			float w = c < 0x80 ? charWidth / 2 : charWidth;
			if(lineWidth + w > width && result.Length > lineStart) {
				int space = breakAtSpace ? result.ToString().LastIndexOf(' ') : -1;
				if(space > lineStart) {
					result[space] = '\n';
					lineStart = space + 1;
				} else {
					result.Append('\n');
					lineStart = result.Length;
				}
				lineWidth = 0;
				for(int i = lineStart; i < result.Length; i++) lineWidth += result[i] < 0x80 ? charWidth / 2 : charWidth;
			}
			result.Append(c);
			lineWidth += w;
		}
		if(textMesh != null) textMesh.text = result.ToString();
		return result.ToString();
	}

	// Reads the screen once: design pixels map into the centred 16:9 band that CameraScissor leaves.
	public static void UpdateResolution(Camera cam) {
		screenScale = Mathf.Min(Screen.width / designWidth, Screen.height / designHeight);
		screenOffsetX = (Screen.width - designWidth * screenScale) / 2;
		screenOffsetY = (Screen.height - designHeight * screenScale) / 2;
	}

	public static Rect calcScreenRect(float x, float y, float w, float h) {
		if(screenScale == 0) UpdateResolution(null);
		return new Rect(screenOffsetX + x * screenScale, screenOffsetY + y * screenScale, w * screenScale, h * screenScale);
	}

	public static int calcFontSize(float size) {
		if(screenScale == 0) UpdateResolution(null);
		return Mathf.RoundToInt(size * screenScale);
	}

	public static long GetCurrentUnixTimestampMillis() {
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	// Seconds since 1970 (UTC) to local time.
	public static DateTime UnixTimeStampToDateTime(double unixTimeStamp) {
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimeStamp).ToLocalTime();
	}

	// MD5 of the UTF-8 text, lower-case hex.
	public static string GetMd5Hash(string input) {
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
	}

	// A downloaded document file against the server's checksum.
	public static bool compareMD5(string fileName, string md5) {
		string path = pathForDocumentsFile(fileName);
		if(!File.Exists(path) || md5 == null) return false;
		return string.Equals(Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(path))), md5.Trim(), StringComparison.OrdinalIgnoreCase);
	}

	// Half-width katakana to full-width (ｶﾞ -> ガ); everything else is kept.
	public static string convertStringHtoF(string input) {
		if(string.IsNullOrEmpty(input)) return input;
		StringBuilder result = new StringBuilder();
		int i = 0;
		while(i < input.Length) {
			int start = i;
			while(i < input.Length && input[i] >= '\uFF61' && input[i] <= '\uFF9F') i++;
			if(i > start) {
				result.Append(input.Substring(start, i - start).Normalize(NormalizationForm.FormKC));
			} else {
				result.Append(input[i]);
				i++;
			}
		}
		return result.ToString();
	}

	// A line break after every lineLength characters.
	public static string textLineChange(string input, int lineLength) {
		StringBuilder result = new StringBuilder();
		for(int i = 0; i < input.Length; i++) {
			if(i > 0 && i % lineLength == 0) result.Append('\n');
			result.Append(input[i]);
		}
		return result.ToString();
	}

	// Masks a password: one mask character per character.
	public static string ReplaceChar(string input, char mask) {
		return new string(mask, input == null ? 0 : input.Length);
	}

	public static T ParseEnum<T>(string value) {
		return (T)Enum.Parse(typeof(T), value, true);
	}
}
