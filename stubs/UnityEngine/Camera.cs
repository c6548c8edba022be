// Stand-in for UnityEngine.Camera: orthographic, centred on its transform, pixels mapped through orthographicSize and Screen.
namespace UnityEngine {
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour {
		/// <summary>
		/// Nothing reads this flag, so the mappings below are orthographic even when it is false;
		/// Unity's cameras start in perspective and map through the frustum then.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float depth;
		public Color backgroundColor;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;

		// In pixels of the screen, or of the target texture when there is one.
		float targetW { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float targetH { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public Rect pixelRect {
			get { return new Rect(rect.x * targetW, rect.y * targetH, rect.width * targetW, rect.height * targetH); }
			set { rect = new Rect(value.x / targetW, value.y / targetH, value.width / targetW, value.height / targetH); }
		}
		public float aspect { get { return pixelRect.width / pixelRect.height; } }
		float unitsPerPixel { get { return 2f * orthographicSize / pixelRect.height; } }

		// The enabled camera tagged MainCamera, or else the first enabled one.
		public static Camera main {
			// Unity gives null when no enabled camera is tagged MainCamera; this stub falls back
			// to the first enabled camera instead.
			get {
				Camera[] all = allCameras;
				foreach (Camera c in all) if (c.CompareTag("MainCamera")) return c;
				return all.Length > 0 ? all[0] : null;
			}
		}
		public static Camera[] allCameras {
			get {
				var l = new System.Collections.Generic.List<Camera>();
				foreach (GameObject go in Player.objects.ToArray())
					if (go.live) foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) l.Add(c);
				return l.ToArray();
			}
		}

		/// <summary>
		/// The camera's rotation is ignored here, unlike Unity, which maps through the full camera
		/// transform.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Rect r = pixelRect;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - r.center.x) * unitsPerPixel, c.y + (p.y - r.center.y) * unitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w) {
			Rect r = pixelRect;
			Vector3 c = transform.position;
			return new Vector3(r.center.x + (w.x - c.x) / unitsPerPixel, r.center.y + (w.y - c.y) / unitsPerPixel, w.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 p) {
			Vector3 o = ScreenToWorldPoint(p);
			o.z = transform.position.z;
			return new Ray(o, Vector3.forward);
		}
	}
}
