// Stand-in for UnityEngine.Object: names, Instantiate (hierarchy clone with references remapped), Destroy and "destroyed == null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return o == null ? IsNull(this) : o is Object && this == (Object)o; }

		// A component made with `new` (no GameObject) is null, as in the engine.
		static bool IsNull(Object o) { return (object)o == null || o.destroyed || (o is Component && ((Component)o).go == null); }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Player.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Player.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			// For a child, its root is marked as kept, unlike Unity, which keeps only root objects
			// and warns when given a child.
			if (go) go.transform.root.gameObject.keep = true;
		}

		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in Player.objects.ToArray())
				if (go.live) foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		// The engine's copy: a GameObject hierarchy with all components, fields copied, references into the copy remapped.
		static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null) {
				// An object that is not a GameObject or component gets a shallow member copy here,
				// unlike Unity, which copies it through serialization.
				Object copy = (Object)original.MemberwiseClone();
				copy.id = ++lastId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var copies = new List<Component>();
			GameObject root = CopyTree(src, null, map, copies);
			foreach (Component c in copies) Remap(c, map);
			root.name = src.name + "(Clone)";
			root.transform.localScale = src.transform.localScale;
			root.transform.position = placed ? position : src.transform.position;
			root.transform.rotation = placed ? rotation : src.transform.rotation;
			if (root.activeInHierarchy) Player.Activate(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> copies) {
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfField = src.activeSelf;
			Transform t = go.transform, st = src.transform;
			if (parent != null) {
				t.parentT = parent;
				parent.children.Add(t);
			}
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				// All fields are copied shallowly, private and non-serialized ones included,
				// unlike Unity, which copies only serialized fields and leaves the others at their
				// defaults.
				Component n = (Component)c.MemberwiseClone();
				n.id = ++lastId;
				n.go = go;
				MonoBehaviour mb = n as MonoBehaviour;
				if (mb != null) mb.awoken = mb.started = mb.isOn = false;
				go.components.Add(n);
				map[c] = n;
				copies.Add(n);
			}
			foreach (Transform ch in st.children.ToArray()) CopyTree(ch.gameObject, t, map, copies);
			return go;
		}

		static void Remap(Component c, Dictionary<Object, Object> map) {
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType) {
				// Every instance field is remapped here, private and non-serialized ones included,
				// unlike Unity, which only remaps serialized fields.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(c);
					if (v == null) continue;
					Object o = v as Object;
					if (o != null) {
						Object n;
						if (map.TryGetValue(o, out n)) f.SetValue(c, n);
					} else if (v is Array && ((Array)v).Rank == 1) {
						Array a = (Array)((Array)v).Clone();
						RemapList(a, map);
						f.SetValue(c, a);
					} else if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
						IList l = (IList)Activator.CreateInstance(v.GetType(), v);
						RemapList(l, map);
						f.SetValue(c, l);
					}
				}
			}
		}

		static void RemapList(IList l, Dictionary<Object, Object> map) {
			for (int i = 0; i < l.Count; i++) {
				Object o = l[i] as Object, n;
				if (o != null && map.TryGetValue(o, out n)) l[i] = n;
			}
		}
	}
}
