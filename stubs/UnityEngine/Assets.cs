// Stand-in for UnityEngine's assets: AssetBundle (a zip archive), Resources, TextAsset, Texture, Texture2D, RenderTexture, Sprite, Material.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		ZipArchive zip;
		Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// Null when the bytes are not a zip archive, as the engine gives no bundle for bad data.
		internal static AssetBundle FromBytes(byte[] bytes) {
			try { return new AssetBundle { zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read) }; }
			catch (InvalidDataException) { return null; }
		}

		IEnumerable<ZipArchiveEntry> Files() {
			if (zip == null)
				yield break;
			foreach (ZipArchiveEntry e in zip.Entries)
				if (e.Name != "")
					yield return e;
		}

		static bool Named(ZipArchiveEntry e, string name) {
			return string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(Path.GetFileNameWithoutExtension(e.Name), name, StringComparison.OrdinalIgnoreCase);
		}

		Object Get(ZipArchiveEntry e, Type type) {
			bool tex = type == typeof(Texture2D) || type == typeof(Texture);
			string key = e.FullName + (tex ? "|tex" : "");
			Object o;
			if (!loaded.TryGetValue(key, out o)) {
				var ms = new MemoryStream();
				using (Stream s = e.Open())
					s.CopyTo(ms);
				loaded[key] = o = Asset(e.Name, ms.ToArray(), tex);
			}
			return type == null || type.IsInstanceOfType(o) ? o : null;
		}

		// One asset from a file: text as TextAsset, sound as AudioClip, image as Sprite (Texture2D when asked for).
		internal static Object Asset(string file, byte[] bytes, bool texture) {
			Object o;
			switch (Path.GetExtension(file).ToLowerInvariant()) {
			case ".wav": case ".ogg": case ".mp3":
				o = AudioClip.FromBytes(bytes);
				break;
			case ".png": case ".jpg": case ".jpeg":
				// PNG carries its size in the IHDR chunk; other images are 1x1.
				bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
				int w = png ? bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19] : 1;
				int h = png ? bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23] : 1;
				if (texture)
					o = new Texture2D(w, h);
				else
					o = new Sprite { rect = new Rect(0, 0, w, h) };
				break;
			default:
				o = new TextAsset { bytes = bytes };
				break;
			}
			o.name = Path.GetFileNameWithoutExtension(file);
			return o;
		}

		public Object Load(string name) {
			return Load(name, null);
		}

		public Object Load(string name, Type type) {
			foreach (ZipArchiveEntry e in Files()) {
				Object o = Named(e, name) ? Get(e, type) : null;
				if (o != null)
					return o;
			}
			return null;
		}

		public Object[] LoadAll() {
			var all = new List<Object>();
			foreach (ZipArchiveEntry e in Files())
				all.Add(Get(e, null));
			return all.ToArray();
		}

		public bool Contains(string name) {
			foreach (ZipArchiveEntry e in Files())
				if (Named(e, name))
					return true;
			return false;
		}

		// The first file of the archive.
		public Object mainAsset {
			get {
				foreach (ZipArchiveEntry e in Files())
					return Get(e, null);
				return null;
			}
		}

		/// <summary>
		/// The argument is ignored and objects already loaded stay usable, whereas Unity destroys
		/// every object loaded from the bundle when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) {
			if (zip != null)
				zip.Dispose();
			zip = null;
			loaded.Clear();
		}
	}

	public static class Resources
	{
		// Resources/ at the repository root, or the folder named by GAME_RESOURCES_PATH.
		static string Root() {
			string env = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
			if (!string.IsNullOrEmpty(env))
				return env;
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Resources")))
						return Path.Combine(d.FullName, "Resources");
			return null;
		}

		public static Object Load(string path) {
			string root = Root(), dir = root == null ? null : Path.GetDirectoryName(Path.Combine(root, path));
			if (dir == null || !Directory.Exists(dir))
				return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
					return AssetBundle.Asset(f, File.ReadAllBytes(f), false);
			return null;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public bool enableRandomWrite;

		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	// Sizes are in pixels; one pixel is one world unit, as the game's layout assumes.
	public class Sprite : Object
	{
		public Rect rect;
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0)); } }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = new Color(1, 1, 1, 1);
	}
}
