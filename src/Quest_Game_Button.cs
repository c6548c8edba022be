/*
 * Tracks one lane button of the rhythm game as a two-state machine. Hit moves it from Idle to Hit
 * and starts HitState. HitState lights buttonOn, sends a down event for "buttonL" or "buttonR" to
 * QGC, and waits until Update clears isButtonDown. Update does that on the end of the saved touch
 * or on a mouse release, after which HitState sends the up event and goes back to Idle. Update
 * also fades the two hit effects each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Quest_Game_Button : MonoBehaviour {
	enum State {
		Idle, 
		Hit
	}
	private State currentState = State.Idle;
	public string menuFunc = "None";
	public string menuFuncValue = "0";
	public bool isButtonDown = false;
	
	public SpriteRenderer buttonOn;
	public SpriteRenderer hitEffect;
	public SpriteRenderer hitStarEffect;
	public GameObject hitLongEffect;
	public SpriteRenderer clickEffect;

	public float hitEffectAlpha;
	public float hitStarEffectAlpha;

	public Quest_Game_core	QGC;

	public AudioSource			buttonClickSound;
	public AudioSource			buttonLongSound;

	//터치시스템에 등록되는 터치아이디
	public int inputTouchID = -1;

	void Start() {
		currentState = State.Idle;
		NextState();
	}
	
	void Update () {
		//히트이펙 연출용(히트된경우에만 마름모꼴 모양 나타냈다가 소멸)
		if(hitEffectAlpha > 0) {
			// At 2 per second, an effect at full alpha fades out in half a second.
			hitEffectAlpha -= 2.0f * Time.deltaTime;
			hitEffect.color = new Color(1, 1, 1, hitEffectAlpha);
		}

		//히트이펙 연출용2(히트된경우에만 사방에 +이펙 나타냈다가 소멸)
		if(hitStarEffectAlpha > 0) {
			hitStarEffectAlpha -= 2.0f * Time.deltaTime;
			hitStarEffect.color = new Color(1, 1, 1, hitStarEffectAlpha);
		}

		// With multi-touch on and a finger saved, only that finger's end releases the button;
		// otherwise any left mouse release does.
		if(Camera.main.GetComponent<TouchSystem>().isMultyTouch && inputTouchID != -1) {
			foreach(Touch touch in Input.touches) {	//멀티터치 일경우 입력된 필드터치중 해당 터치 아이디가 없을경우 
				if(touch.fingerId == inputTouchID && touch.phase == TouchPhase.Ended) {
					CommonFunc.DebugLOG("TouchEnd : " + touch.fingerId);
					isButtonDown = false;						
				}					
			}
		}
		else {
			if(Input.GetMouseButtonUp(0)) {	//단일터치,마우스 업일 경우
				isButtonDown = false;
			}
		}
	}

	//노트에 의해서 히트판정 발생시 호출
	public void Hit(Touch inputTouch = new Touch()) {
		// A second hit while the button is still held is ignored, so one press gives a single pair
		// of down and up events.
		if (currentState == State.Hit) return;

		StartCoroutine( HitState(inputTouch));

		// Set after StartCoroutine, which has already run HitState up to its first yield, so the
		// down event goes out before the state reads Hit.
		currentState = State.Hit;
	}

	private IEnumerator IdleState() {
		// Only polls; once Hit changes the state this ends, and NextState starts nothing for Hit
		// because HitState is already running.
		while (currentState == State.Idle) {
			yield return null;
		}

		NextState();
	}

	/// <summary>
	/// 히트판정된 버튼상태
	/// </summary>
	/// <param name="inputTouch"></param>
	/// <returns></returns>
	private IEnumerator HitState(Touch inputTouch) {
		CommonFunc.DebugLOG("HitState... touchID = " + inputTouchID);
		inputTouchID = inputTouch.fingerId;

		isButtonDown = true;
		float pressTime = Time.time;
		Vector2 pressPosition;
		// The press position comes from the touch unless its fingerId is -1, in which case the
		// mouse position is used.
		if(inputTouchID != -1) {	//멀티터치 fingerId 무시
			pressPosition = inputTouch.position;
		}
		else {								//마우스터치 단순터치
			pressPosition = Input.mousePosition;
		}

		buttonOn.color = new Color(1, 1, 1, 1);
		
		StartCoroutine( buttonDownFunc( this.menuFunc ) );
		
		while (isButtonDown) {			
			yield return null;
		}

		StartCoroutine( buttonUpFunc( this.menuFunc ) );

		buttonOn.color = new Color(1, 1, 1, 0);
		currentState = State.Idle;
		NextState();
	}

	private void NextState() {
		switch(currentState) {
			case State.Idle:
				StartCoroutine(IdleState());
				break;
			case State.Hit:
				break;
		}
	}

	public virtual IEnumerator buttonDownFunc( string menuFunction ) {
		switch( menuFunction ) {
		case "buttonL" :
			this.QGC.buttonDownInput( Constains.stage_noteLR.L );
			break;
		
		case "buttonR" :
			this.QGC.buttonDownInput( Constains.stage_noteLR.R );
			break;
		}
		
		yield return null;
	}
	
	public virtual IEnumerator buttonUpFunc( string menuFunction ) {
		switch( menuFunction ) {
		case "buttonL" :
			this.QGC.buttonUpFunc( Constains.stage_noteLR.L );
			break;
		
		case "buttonR" :
			this.QGC.buttonUpFunc( Constains.stage_noteLR.R );
			break;
		}	
		yield return null;
	}
}
