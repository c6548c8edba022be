// Stand-in for the iTween tweening library: each tween is an iTween component on its object that moves, scales,
// rotates, fades or shakes it over simulated time (Time.deltaTime) and removes itself at the end.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
	// Every easing runs as linear.
	public enum EaseType { linear, easeInCubic, easeOutCubic, easeInOutQuad, easeInOutSine, easeOutExpo, easeOutBack, easeOutBounce }

	static List<iTween> running = new List<iTween>();

	string type;	// move, scale, rotate, fade, shake
	string tweenName;
	float time, elapsed;
	Vector3 from, to;	// fade: x is the alpha; shake: from is the start, to the amount
	bool stopped;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) {
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		args = Clean(args);
		Vector3 from = target.transform.position;
		Launch(target, args, "move", from, Read(args, "position", from));
	}

	public static void MoveBy(GameObject target, Vector3 amount, float time) {
		MoveBy(target, Hash("amount", amount, "time", time));
	}

	public static void MoveBy(GameObject target, Hashtable args) {
		MoveAdd(target, args);
	}

	public static void MoveAdd(GameObject target, Hashtable args) {
		args = Clean(args);
		Vector3 from = target.transform.position;
		Launch(target, args, "move", from, from + Read(args, "amount", Vector3.zero));
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time) {
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		args = Clean(args);
		Vector3 from = target.transform.localScale;
		Launch(target, args, "scale", from, Read(args, "scale", from));
	}

	public static void ScaleAdd(GameObject target, Hashtable args) {
		args = Clean(args);
		Vector3 from = target.transform.localScale;
		Launch(target, args, "scale", from, from + Read(args, "amount", Vector3.zero));
	}

	// Turns each axis the short way round to the given angles.
	public static void RotateTo(GameObject target, Vector3 rotation, float time) {
		RotateTo(target, Hash("rotation", rotation, "time", time));
	}

	public static void RotateTo(GameObject target, Hashtable args) {
		args = Clean(args);
		Vector3 from = target.transform.eulerAngles;
		Vector3 to = Read(args, "rotation", from);
		to = new Vector3(from.x + Turn(from.x, to.x), from.y + Turn(from.y, to.y), from.z + Turn(from.z, to.z));
		Launch(target, args, "rotate", from, to);
	}

	public static void RotateAdd(GameObject target, Vector3 amount, float time) {
		RotateAdd(target, Hash("amount", amount, "time", time));
	}

	public static void RotateAdd(GameObject target, Hashtable args) {
		args = Clean(args);
		Vector3 from = target.transform.eulerAngles;
		Launch(target, args, "rotate", from, from + Read(args, "amount", Vector3.zero));
	}

	// Fades the SpriteRenderers and TextMeshes of the object and its children.
	public static void FadeTo(GameObject target, float alpha, float time) {
		float from = 1f;
		SpriteRenderer sprite = target.GetComponentInChildren<SpriteRenderer>();
		TextMesh text = target.GetComponentInChildren<TextMesh>();
		if (sprite != null) {
			from = sprite.color.a;
		} else if (text != null) {
			from = text.color.a;
		}
		Launch(target, Hash("time", time), "fade", new Vector3(from, 0, 0), new Vector3(alpha, 0, 0));
	}

	// Moves the object to random offsets within amount, shrinking to nothing, and puts it back at the end.
	public static void ShakePosition(GameObject target, Vector3 amount, float time) {
		Launch(target, Hash("time", time), "shake", target.transform.position, amount);
	}

	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.Kill();
		}
	}

	public static void StopByName(string name) {
		running.RemoveAll(tween => tween == null);
		foreach (iTween tween in running.ToArray()) {
			if (tween.tweenName == name) {
				tween.Kill();
			}
		}
	}

	static Hashtable Clean(Hashtable args) {
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry entry in args) {
			clean[entry.Key.ToString().ToLower()] = entry.Value;
		}
		return clean;
	}

	// The vector under key, else v with the "x", "y", "z" args put in.
	static Vector3 Read(Hashtable args, string key, Vector3 v) {
		if (args.Contains(key)) {
			return (Vector3) args[key];
		}
		if (args.Contains("x")) {
			v.x = System.Convert.ToSingle(args["x"]);
		}
		if (args.Contains("y")) {
			v.y = System.Convert.ToSingle(args["y"]);
		}
		if (args.Contains("z")) {
			v.z = System.Convert.ToSingle(args["z"]);
		}
		return v;
	}

	static float Turn(float from, float to) {
		float d = ((to - from) % 360f + 360f) % 360f;
		return d > 180f ? d - 360f : d;
	}

	// A new tween replaces a running one of the same type on the object. Without "time", "speed" gives
	// the time by distance; the default is 1 second.
	static void Launch(GameObject target, Hashtable args, string type, Vector3 from, Vector3 to) {
		foreach (iTween old in target.GetComponents<iTween>()) {
			if (old.type == type && !old.stopped) {
				old.Kill();
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.from = from;
		tween.to = to;
		tween.tweenName = args["name"] as string;
		tween.time = 1f;
		if (args.Contains("time")) {
			tween.time = System.Convert.ToSingle(args["time"]);
		} else if (args.Contains("speed")) {
			Vector3 d = to - from;
			tween.time = Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z) / System.Convert.ToSingle(args["speed"]);
		}
		running.Add(tween);
	}

	void Update() {
		if (stopped) {
			return;
		}
		elapsed += Time.deltaTime;
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
		Vector3 v = from + (to - from) * t;
		switch (type) {
		case "move":
			transform.position = v;
			break;
		case "scale":
			transform.localScale = v;
			break;
		case "rotate":
			transform.eulerAngles = v;
			break;
		case "fade":
			foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>()) {
				Color c = sprite.color;
				c.a = v.x;
				sprite.color = c;
			}
			foreach (TextMesh text in GetComponentsInChildren<TextMesh>()) {
				Color c = text.color;
				c.a = v.x;
				text.color = c;
			}
			break;
		case "shake":
			float k = 1f - t;
			transform.position = from + new Vector3(to.x * Random.Range(-1f, 1f) * k, to.y * Random.Range(-1f, 1f) * k, to.z * Random.Range(-1f, 1f) * k);
			break;
		}
		if (t >= 1f) {
			Kill();
		}
	}

	void Kill() {
		stopped = true;
		running.Remove(this);
		Destroy(this);
	}

	void OnDestroy() {
		running.Remove(this);
	}
}
