// Stand-in for the engine's player loop: the host's entry point that runs frames (life cycle, coroutines, destroys, level loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Player {
		public static float frameTime = 1f / 60f;
		// Raised after a level load, so a host can create that scene's objects.
		public static event Action<string> LevelLoaded;
		// Raised by Reset, for the other engine parts' host state.
		internal static event Action ResetHooks;
		public static bool quitRequested;
		public static string openedURL;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static string pendingLevel;
		const int Fixed = 0, Update = 1, End = 2;
		static int phase = Update;
		static bool resetting;

		// A prefab: an object outside the scene (never found, updated or woken) that Instantiate copies into the scene.
		// Add its children by setting their parent before adding components to them.
		public static GameObject NewPrefab(string name) {
			GameObject go = new GameObject();
			go.asset = true;
			go.name = name;
			return go;
		}

		// The build's scene list, in its spelling.
		public static void BuildLevels(params string[] names) {
			foreach (string n in names) if (!Application.levels.Contains(n)) Application.levels.Insert(0, n);
		}

		public static void Step() {
			Time.frameCount++;
			// Time advances by exactly frameTime each frame, so deltaTime never varies, unlike
			// Unity, which measures real frame time.
			Time.now += frameTime;
			phase = Fixed;
			// No FixedUpdate message is sent, and there is exactly one fixed phase per frame,
			// which only resumes coroutines. Unity calls FixedUpdate on enabled scripts zero or
			// more times per frame.
			Resume(Fixed);
			phase = Update;
			for (bool any = true; any; ) {
				any = false;
				foreach (MonoBehaviour mb in Behaviours()) {
					if (mb.started || mb.destroyed || !mb.enabled || !mb.go.live) continue;
					mb.started = any = true;
					IEnumerator r = Call(mb, "Start") as IEnumerator;
					if (r != null) StartCoroutine(mb, r, null);
				}
			}
			Run("Update");
			Resume(Update);
			foreach (GameObject go in objects.ToArray())
				if (go.live) foreach (Component c in go.components.ToArray())
					if (!c.destroyed) try { c.EngineFrame(); } catch (Exception e) { Console.Error.WriteLine(e); }
			Run("LateUpdate");
			// OnGUI runs once per frame here, unlike Unity, which calls it once per GUI event,
			// usually several times a frame.
			Run("OnGUI");
			phase = End;
			Resume(End);
			float now = Time.time + 1e-4f;
			List<KeyValuePair<Object, float>> due = destroys.FindAll(d => d.Value <= now);
			destroys.RemoveAll(d => d.Value <= now);
			foreach (var d in due) DestroyNow(d.Key);
			if (pendingLevel != null) LoadLevelNow();
			phase = Update;
			Input.EndFrame();
		}

		public static bool RunUntil(Func<bool> cond, int maxFrames) {
			for (int i = 0; i < maxFrames; i++) {
				if (cond()) return true;
				Step();
			}
			return cond();
		}

		// Press at a screen point for one frame, release in the next.
		public static void Tap(Vector3 screenPos) {
			Input.SetMouse(screenPos, true);
			Step();
			Input.SetMouse(screenPos, false);
			Step();
		}

		public static void ApplicationPause(bool paused) { foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationPause", paused); }
		public static void ApplicationQuit() { foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationQuit"); }

		// Destroys every object (OnDisable/OnDestroy run, as when play stops; no coroutine starts meanwhile) and forgets all
		// pending work; time, level, input and screen back to the start.
		public static void Reset() {
			resetting = true;
			foreach (GameObject go in objects.ToArray()) if (go.transform.parentT == null) DestroyNow(go);
			resetting = false;
			objects.Clear();
			coroutines.Clear();
			destroys.Clear();
			pendingLevel = null;
			LevelLoaded = null;
			quitRequested = false;
			openedURL = null;
			frameTime = 1f / 60f;
			Time.now = Time.levelStart = 0;
			Time.frameCount = 0;
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
			Application.levels.Clear();
			Screen.width = 640;
			Screen.height = 1136;
			Random.seed = 0;
			Input.Reset();
			if (ResetHooks != null) ResetHooks();
		}

		static void LoadLevelNow() {
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parentT == null && !go.keep && !go.asset && !go.destroyed) DestroyNow(go);
			// As in the engine, a level is named case-insensitively and reports the build's spelling.
			string built = Application.levels.Find(l => string.Equals(l, level, StringComparison.OrdinalIgnoreCase));
			// An unknown level is added to the list and loaded, unlike Unity, which logs an error
			// and refuses a scene that is not in the build settings.
			if (built != null) level = built; else Application.levels.Add(level);
			Application.loadedLevelName = level;
			Application.loadedLevel = Application.levels.IndexOf(level);
			Time.levelStart = Time.now;
			if (LevelLoaded != null) LevelLoaded(level);
			foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnLevelWasLoaded", Application.loadedLevel);
		}

		static List<MonoBehaviour> Behaviours() {
			var l = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				if (go.live) foreach (Component c in go.components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed) l.Add(mb);
				}
			return l;
		}

		static void Run(string method) {
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && !mb.destroyed && mb.go.live) Call(mb, method);
		}

		// ---- life cycle ----
		internal static void Activate(GameObject go) {
			foreach (Component c in go.components.ToArray()) if (!c.destroyed && go.live) Wake(c);
			foreach (Transform t in go.transform.children.ToArray()) if (t.gameObject.activeSelf && go.live) Activate(t.gameObject);
		}
		internal static void Wake(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			if (!mb.awoken) {
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.go.live) Enable(mb, true);
		}
		internal static void Deactivate(GameObject go) {
			foreach (Transform t in go.transform.children.ToArray()) if (t.gameObject.activeSelf) Deactivate(t.gameObject);
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				Enable(mb, false);
				StopCoroutines(mb, x => true);
			}
		}
		internal static void Enable(MonoBehaviour mb, bool on) {
			if (mb.isOn == on) return;
			mb.isOn = on;
			Call(mb, on ? "OnEnable" : "OnDisable");
		}

		internal static void DestroyNow(Object obj) {
			if (!obj) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null) {
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				Kill(go);
			} else if (c is Transform) {
				Console.Error.WriteLine("Destroying the transform component is not allowed.");
			} else if (c != null) {
				Kill(c);
				c.go.components.Remove(c);
			} else obj.destroyed = true;
		}
		static void Kill(GameObject go) {
			foreach (Transform t in go.transform.children.ToArray()) Kill(t.gameObject);
			foreach (Component c in go.components.ToArray()) Kill(c);
			go.destroyed = true;
			objects.Remove(go);
		}
		static void Kill(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				Enable(mb, false);
				StopCoroutines(mb, x => true);
				if (mb.awoken) Call(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name) {
			Coroutine c = new Coroutine { routine = routine, owner = mb, name = name };
			if (resetting) {
				c.done = true;
				return c;
			}
			if (mb.destroyed || !mb.go.live) {
				Console.Error.WriteLine("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Resume(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which) {
			foreach (Coroutine c in coroutines.ToArray()) if ((object)c.owner == mb && which(c)) Finish(c, false);
		}

		static void Resume(int p) {
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c, p)) Resume(c);
		}
		static bool Ready(Coroutine c, int p) {
			object w = c.wait;
			if (w is WaitForEndOfFrame) return p == End && (c.waitFrame < Time.frameCount || c.waitPhase < End);
			if (w is WaitForFixedUpdate) return p == Fixed && c.waitFrame < Time.frameCount;
			if (p != Update || c.waitFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.now >= c.waitUntil - 1e-4;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is IEngineWait) return !((IEngineWait)w).keepWaiting;
			return true;
		}
		static void Resume(Coroutine c) {
			if (c.owner.destroyed || !c.owner.go.live) {
				Finish(c, false);
				return;
			}
			object y = null;
			bool more, failed = false;
			try {
				more = c.routine.MoveNext();
				if (more) y = c.routine.Current;
			} catch (Exception e) {
				Console.Error.WriteLine(e);
				more = false;
				failed = true;
			}
			if (!more) {
				Finish(c, !failed);
				return;
			}
			c.waitFrame = Time.frameCount;
			c.waitPhase = phase;
			if (y is IEnumerator && !(y is IEngineWait)) y = StartCoroutine(c.owner, (IEnumerator)y, null);
			if (y is WaitForSeconds) c.waitUntil = Time.now + ((WaitForSeconds)y).seconds;
			c.wait = y;
		}
		// A coroutine that ends resumes at once the ones waiting on it; a stopped one lets them go on next frame.
		static void Finish(Coroutine c, bool wake) {
			c.done = true;
			coroutines.Remove(c);
			if (wake) foreach (Coroutine w in coroutines.ToArray()) if (w.wait == c && !w.done) Resume(w);
		}

		// ---- reflection ----
		static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		// A method of 0 or 1 parameters declared in the type or a base below MonoBehaviour, any access; the wanted arity first.
		internal static MethodInfo FindMethod(Type type, string name, bool withArg) {
			var key = (type, name, withArg);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			MethodInfo other = null;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == (withArg ? 1 : 0)) { found = m; break; }
					if (n <= 1 && other == null) other = m;
				}
			return methods[key] = found ?? other;
		}
		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args) {
			try {
				return m.Invoke(mb, args);
			} catch (TargetInvocationException e) {
				// Exceptions thrown by messages are printed to standard error and swallowed,
				// unlike Unity, which logs them to its console.
				Console.Error.WriteLine(e.InnerException);
			} catch (ArgumentException e) {
				Console.Error.WriteLine(m.DeclaringType + "." + m.Name + ": " + e.Message);
			}
			return null;
		}
		static object Call(MonoBehaviour mb, string name) {
			MethodInfo m = FindMethod(mb.GetType(), name, false);
			return m == null ? null : Call(mb, m, m.GetParameters().Length == 0 ? null : new object[1]);
		}
		static void Call(MonoBehaviour mb, string name, object arg) {
			MethodInfo m = FindMethod(mb.GetType(), name, true);
			if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
		}
	}
}
