// Stand-in for UnityEngine.MonoBehaviour, its coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	// Anything a coroutine may wait on until keepWaiting turns false (WWW, AsyncOperation).
	public interface IEngineWait {
		bool keepWaiting { get; }
	}

	public class YieldInstruction {}
	public sealed class WaitForEndOfFrame : YieldInstruction {}
	public sealed class WaitForFixedUpdate : YieldInstruction {}
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string name;
		internal object wait;
		internal int waitFrame, waitPhase;
		internal double waitUntil;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, isOn;

		public static void print(object message) { Debug.Log(message); }

		internal override void EnabledChanged() {
			if (awoken && go.live) Player.Enable(this, enabled);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = Player.FindMethod(GetType(), methodName, value != null);
			if (m == null) {
				// The message goes to the process's standard error instead of Unity's console log.
				Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object r = Player.Call(this, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			return r is IEnumerator ? Player.StartCoroutine(this, (IEnumerator)r, methodName) : null;
		}
		// As in Unity 4, only coroutines started by name can be stopped by name.
		public void StopCoroutine(string methodName) { Player.StopCoroutines(this, c => c.name == methodName); }
		public void StopAllCoroutines() { Player.StopCoroutines(this, c => true); }
	}
}
