/*
 * Two-state press handler. Hit moves the button from Idle to Hit, and IdleState notices the change
 * and starts HitState. HitState watches the pointer for 0.2 s and runs the configured action on a
 * release within that window. It always ends by returning to Idle and restarting IdleState, so the
 * two coroutines take turns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptEngine_Button_Core : MonoBehaviour {
	public exAtlas imageAtlas;
	public string menuFuncValue = "0";	//呼び出すメニューの内容
	public ScriptEngine_Core SEC;
	private GameManager GM;

	private State currentState;

	public GameObject loadScreen;	//ロードスクリーン

	public Constains.menuFunction menuFunc;

	public GameObject popupPrefeb;

	// Use this for initialization
	void Start () {
		currentState = State.Idle;

		NextState();
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Hit() {
		// A second Hit while the press is being handled is ignored rather than restarting the
		// press.
		if (currentState == State.Hit) {
			return;
		}
		currentState = State.Hit;
	}

	private IEnumerator IdleState() {
		transform.rotation = Quaternion.identity;
		while (currentState == State.Idle) {
			yield return null;
		}
		NextState();
	}

	private IEnumerator HitState() {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		
		float pressTime  = Time.time;
		Vector2 pressPosition = Input.mousePosition;
		while (Time.time - pressTime < 0.2f) {
			Vector2 endPressPosition = Input.mousePosition;
			endPressPosition -= pressPosition;
			// Moving more than 50 pixels on either axis counts as a drag and ends the press
			// without an action.
			if( Mathf.Abs(endPressPosition.x) > 50 || Mathf.Abs(endPressPosition.y) > 50 ) {
				break;
			}
			
			// Only a release inside the 0.2 s window triggers the action; releasing later does
			// nothing.
			if( Input.GetMouseButtonUp(0) ) {
				switch(menuFunc) {
				case Constains.menuFunction.runFunction:
					//skip
					if( menuFuncValue=="skip" ) {
						if( !SEC.isSkip ) {
							SEC.isSkip = true;
							GetComponent<exSpriteAnimation>().Play("buttonSkipOn");
							StartCoroutine(SEC.skipPlay());
						}
					//skip tutorial
					} else if( menuFuncValue=="skiptutorial" ) {
						GameObject popupObject = (GameObject)Instantiate(popupPrefeb);
						// The popup moves 10 units down in z, and its HitBlocker child is
						// recentred at its local origin.
						popupObject.transform.position += new Vector3(0,0,-10f);
						popupObject.transform.FindChild("HitBlocker").localPosition = new Vector3(0,0,0);
						popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,
						                                                      "warning",
						                                                      "チュートリアルをスキップしますか？\nオープションメニューでリプレイ出来ます。",
						                                                      "skiptutorial");
					//auto
					} else if( menuFuncValue=="auto" && !SEC.isAuto ) {
						SEC.isAuto = true;
						GetComponent<exSprite>().SetSprite(imageAtlas,imageAtlas.GetIndexByName("ui_dialogue_icon_auto_on"),false);
						StartCoroutine(SEC.AutoPlay());
					}
					break;
				}
			}
			yield return null;
		}
		currentState = State.Idle;

		NextState();
	}

	private void NextState() {
		switch (currentState) {
		case State.Idle: StartCoroutine(IdleState()); break;
		case State.Hit:   StartCoroutine(HitState());   break;
		}
	}

	private enum State {
		Idle,
		Hit,
	}
}
