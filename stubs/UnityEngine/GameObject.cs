// Stand-in for UnityEngine.GameObject: components, tags, active state, messages and the scene-wide Find functions.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool activeSelfField = true, keep, asset;
		Transform trans;
		/// <summary>
		/// Any string can be stored here; Unity rejects a tag that is not defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name, params Type[] types) {
			this.name = name;
			trans = new Transform();
			trans.go = this;
			components.Add(trans);
			Player.objects.Add(this);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy { get { return activeSelfField && (trans.parentT == null || trans.parentT.gameObject.activeInHierarchy); } }
		internal bool inScene { get { return !destroyed && !trans.root.gameObject.asset; } }
		internal bool live { get { return activeInHierarchy && inScene; } }

		public void SetActive(bool value) {
			if (value == activeSelfField) return;
			bool was = live;
			activeSelfField = value;
			if (was != live) { if (value) Player.Activate(this); else Player.Deactivate(this); }
		}
		public bool CompareTag(string t) { return tag == t; }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// An unknown class name reaches AddComponent(Type) as null and throws there, where Unity
		/// logs an error and returns null.
		/// </summary>
		public Component AddComponent(string className) { return AddComponent(FindType(className)); }
		public Component AddComponent(Type type) {
			if (type == typeof(Transform)) return trans;		// an object has one Transform
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (live) Player.Wake(c);
			return c;
		}

		static Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name) {
			Type t;
			if (typeCache.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) break;
			}
			return typeCache[name] = t;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type) { Type t = FindType(type); return t == null ? null : GetComponent(t); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

		public Component GetComponentInChildren(Type type) {
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			foreach (Transform t in trans) if (c == null) c = t.gameObject.GetComponentInChildren(type);
			return c;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
			var l = new List<Component>();
			Collect(type, includeInactive, l);
			return l.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
		void Collect(Type type, bool includeInactive, List<Component> l) {
			if (!includeInactive && !activeInHierarchy) return;
			l.AddRange(GetComponents(type));
			foreach (Transform t in trans) t.gameObject.Collect(type, includeInactive, l);
		}

		static readonly object NoArg = new object();
		public void SendMessage(string methodName) { SendMessage(methodName, NoArg, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, NoArg, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Player.FindMethod(c.GetType(), methodName, value != NoArg);
				if (m == null) continue;
				received = true;
				Player.Call((MonoBehaviour)c, m, m.GetParameters().Length == 0 ? null : new object[] { value == NoArg ? null : value });
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		// Scene-wide lookups see active objects only, oldest first.
		public static GameObject Find(string name) {
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in Player.objects.ToArray()) {
				if (!go.live || go.name != path[path.Length - 1]) continue;
				Transform t = go.trans;
				int i = path.Length - 2;
				for (; i >= 0 && t.parentT != null && t.parentT.name == path[i]; i--) t = t.parentT;
				if (i < 0 && (!name.StartsWith("/") || t.parentT == null)) return go;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives null here and an empty array from
		/// FindGameObjectsWithTag, where Unity throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject go in Player.objects.ToArray()) if (go.live && go.tag == tag) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Player.objects.FindAll(go => go.live && go.tag == tag).ToArray(); }
	}
}
