using UnityEngine;
using System.Collections;

/// <summary>
/// Base of every tappable object. TouchSystem sends Hit to it; the press then becomes a tap
/// (released early, not moved), a long press (held longLimit seconds) or a drag (moved more than
/// dragLimit pixels), which run buttonFunc, buttonLongFunc or buttonDragFunc.
/// </summary>
public class CommonButton : MonoBehaviour {
	public enum State {
		Idle		= 0,
		ButtonDown	= 1,
		ButtonUP	= 2
	}

	protected GameManager GM;

	public string menuFunc;
	public string menuFuncValue;

	protected bool buttonSound	= false;	// SE on tap and long press
	protected bool clickEffect	= true;		// sprite darkened while pressed

	[HideInInspector]
	public State currentState	= State.Idle;

	protected float longLimit	= 0.5f;
	protected float dragLimit	= 20f;
	protected Vector3 pressMousePosition;
	private float pressTime;
	private Color pressColor;

	protected virtual void Awake() {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
	}

	protected virtual void Start() {
	}

	/// <summary>
	/// Decides what the armed press is. A Hit without the button held (sent by code) is a tap.
	/// </summary>
	protected virtual void Update() {
		if(currentState != State.ButtonDown) {
			return;
		}
		if(!Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
			StartCoroutine(runFunc(buttonFunc(), buttonSound));
		} else if(Vector3.Distance(Input.mousePosition, pressMousePosition) > dragLimit) {
			StartCoroutine(runFunc(buttonDragFunc(), false));
		} else if(Time.time - pressTime >= longLimit) {
			StartCoroutine(runFunc(buttonLongFunc(), buttonSound));
		}
	}

	/// <summary>
	/// The state stays ButtonUP until the function ends and the button is released, so taps
	/// meanwhile are ignored; a function may set Idle itself to take taps again sooner.
	/// </summary>
	IEnumerator runFunc(IEnumerator func, bool sound) {
		currentState = State.ButtonUP;
		setClickEffect(false);
		if(sound && GM.AM != null) {
			GM.AM.PlayAudioOnce("SE_SYSTEM_01");
		}
		yield return StartCoroutine(func);
		while(Input.GetMouseButton(0)) {
			yield return null;
		}
		if(currentState == State.ButtonUP) {
			currentState = State.Idle;
		}
	}

	void setClickEffect(bool pressed) {
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if(!clickEffect || sprite == null) {
			return;
		}
		if(pressed) {
			pressColor = sprite.color;
			sprite.color = new Color(pressColor.r * 0.7f, pressColor.g * 0.7f, pressColor.b * 0.7f, pressColor.a);
		} else {
			sprite.color = pressColor;
		}
	}

	public virtual IEnumerator buttonFunc() {
		yield return null;
	}

	// A long press on a plain button does nothing; a button that has one says so (as a drag).
	public virtual IEnumerator buttonLongFunc() {
		yield return null;
	}

	// A drag over a plain button (e.g. scrolling a list) does nothing.
	public virtual IEnumerator buttonDragFunc() {
		yield return null;
	}

	public void Hit(Touch touch) {
		Hit();
	}

	public void Hit() {
		if(currentState != State.Idle) {
			return;
		}
		currentState = State.ButtonDown;
		pressTime = Time.time;
		pressMousePosition = Input.mousePosition;
		setClickEffect(true);
	}
}
