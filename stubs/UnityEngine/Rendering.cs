// Stand-in for UnityEngine's renderers: Renderer, SpriteRenderer, TextMesh and the Bounds they report.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;

		public Material material {
			get { return mat ?? (mat = new Material()); }
			set { mat = value; }
		}

		// A sprite's size scaled by the object's scale, centred on the object.
		public Bounds bounds {
			get {
				var sr = this as SpriteRenderer;
				Vector3 s = sr != null && sr.sprite != null ? sr.sprite.bounds.size : Vector3.zero, k = transform.localScale;
				return new Bounds(transform.position, new Vector3(s.x * k.x, s.y * k.y, s.z * k.z));
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1;
		public Color color = new Color(1, 1, 1, 1);
	}
}
