/*
 * Lets an object be dragged with the pointer inside a rectangle of limits, flung on release,
 * optionally snapped between two pages, and moved or rotated by iTween helpers. A small state
 * machine runs on coroutines: ButtonIDLE polls until Hit sets ButtonDown, then NextState starts
 * ButtonDOWN, which tracks the drag until release, sets Idle and restarts the idle poll. Each
 * coroutine starts the next only after its own loop ends, so one runs at a time. Screen pixel
 * deltas are added straight onto world position and clamped to the limit fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmoothMove : MonoBehaviour {
	[HideInInspector]
	public enum State {
		Idle		= 0,
		ButtonDown	= 1,
		ButtonUP	= 2
	}
	
	public enum moveAxis {
		x = 0,
		y = 1
	}
	
	/// <summary>
	/// When true, Hit still sets ButtonDown but NextState starts no drag coroutine, so the state
	/// stays ButtonDown and later Hit calls return early.
	/// </summary>
	public bool isNotDragUse		= false;

	/// <summary>
	/// Selects the camera mapping, where x moves opposite to the pointer and y follows it;
	/// otherwise both axes follow the pointer.
	/// </summary>
	public bool isCameraMove 		= false;
	
	/// <summary>
	/// Clamp range for every drag frame; paging also uses the Start and End pairs as its two target
	/// positions.
	/// </summary>
	public float limitXStart;
	public float limitXEnd;
	public float limitYStart;
	public float limitYEnd;
	
	public int limitAxis			= 0;  				// X축으로 고정한다 : 1, Y축으로 고정한다 : 2
	private int dragAxisX			= 1;
	private int dragAxisY			= 2;

	public bool limitPage			= false;			// limitPageMove = true, 화살표 기능 활성화. dragStartTransformPosition값 기준으로 조정함
	public int limitPageMove;							// limitPageMove = 화살표 기능 발동 길이

	private Vector3 dragOriginTransformPosition;
	
	private Vector3 dragStartTransformPosition;
	private Vector3 dragStartMousePosition;
	
	private Vector3 dragEndMousePosition;
	private Vector3 dragIngMousePosition;
	
	/// <summary>
	/// Ring of pointer samples, shifted once a frame when more than 0.01 s has passed since the
	/// last shift: Before1f is the newest and Before5f the oldest. The fling velocity uses Before1f
	/// minus Before3f.
	/// </summary>
	private Vector3 dragIngMousePositionBefore1f;
	private Vector3 dragIngMousePositionBefore2f;
	private Vector3 dragIngMousePositionBefore3f;
	private Vector3 dragIngMousePositionBefore4f;
	private Vector3 dragIngMousePositionBefore5f;

	private Vector3 dragTranslate;

	private float dragTime;
	private float dragTimeCounter;
	private int dragcounter;

	[HideInInspector]
	public State currentState	= State.Idle;

	void Start () {
		dragOriginTransformPosition = transform.position;
		currentState = State.Idle;
		NextState();
	}


	/// <summary>
	/// ButtonUP needs no case, because ButtonDOWN sets Idle itself before calling back here.
	/// </summary>
	void NextState() {
		switch(currentState) {
		case State.Idle:
			StartCoroutine(ButtonIDLE());
			break;

		case State.ButtonDown:
			if(!isNotDragUse) {
				StartCoroutine(ButtonDOWN());
			}

			break;
		}
	}
	
	
	IEnumerator ButtonIDLE() {

		while(currentState == State.Idle) {
		
		
			yield return null;
		}
		NextState();
	}
	
	IEnumerator ButtonDOWN() {
		// Stops running tweens, such as a previous fling, so they do not fight the drag.
		iTween.Stop(gameObject);
		
	    dragStartMousePosition 			= Input.mousePosition;
		dragStartTransformPosition 		= transform.position;

		// Axis lock: zeroing one component of every sampled position makes all deltas along that
		// axis zero.
		if(limitAxis == dragAxisX) {
			dragStartMousePosition.y = 0f;
		} else if(limitAxis == dragAxisY) {
			dragStartMousePosition.x = 0f;
		}
	    
	    dragIngMousePosition 			= dragStartMousePosition;
		dragEndMousePosition 			= dragStartMousePosition;
		
		dragIngMousePositionBefore1f 	= dragStartMousePosition;
		dragIngMousePositionBefore2f 	= dragStartMousePosition;
		dragIngMousePositionBefore3f 	= dragStartMousePosition;
		dragIngMousePositionBefore4f 	= dragStartMousePosition;
		dragIngMousePositionBefore5f 	= dragStartMousePosition;
		
		dragTime						= Time.time;
		dragTimeCounter					= Time.time;
		
		dragcounter = 0;
		
		// Each frame the object moves by the pointer delta since the previous frame
		// (dragEndMousePosition), not since the press, so pushing against a clamp builds up no
		// offset. Example: the pointer goes from x 100 to 112 in one frame, so the object moves
		// +12 on x, or -12 with isCameraMove.
		while(currentState == State.ButtonDown) {
			
			
			// dragIngMousePositionBefore 0.01초 간격으로 계산쓰는거
			// dragIngMousePositionBefore1f의 의미는 이전 프레임방향이다. 즉 2는두프레임이전
			
			if(Time.time - dragTimeCounter > 0.01f) {
				dragIngMousePositionBefore5f = dragIngMousePositionBefore4f;
				dragIngMousePositionBefore4f = dragIngMousePositionBefore3f;
				dragIngMousePositionBefore3f = dragIngMousePositionBefore2f;
				dragIngMousePositionBefore2f = dragIngMousePositionBefore1f;
				dragIngMousePositionBefore1f = dragIngMousePosition;
				
				dragTimeCounter = Time.time;
				dragcounter++;
			}
			

			dragIngMousePosition = Input.mousePosition;

			if(limitAxis == dragAxisX) {
				dragIngMousePosition.y = 0f;
			} else if(limitAxis == dragAxisY) {
				dragIngMousePosition.x = 0f;
			}
			
			if(isCameraMove) {
				Vector3 dragMovePosition = new Vector3((dragIngMousePosition.x - dragEndMousePosition.x), -(dragIngMousePosition.y - dragEndMousePosition.y), 0f);
				dragTranslate = transform.position - dragMovePosition;
			} else {
				Vector3 dragMovePosition = new Vector3((dragIngMousePosition.x - dragEndMousePosition.x), (dragIngMousePosition.y - dragEndMousePosition.y), 0f);
				dragTranslate = transform.position + dragMovePosition;
			}

			transform.position = new Vector3(Mathf.Clamp(dragTranslate.x, limitXStart, limitXEnd), 
											 Mathf.Clamp(dragTranslate.y, limitYStart, limitYEnd), 
											 dragTranslate.z);
			
			
			dragEndMousePosition = dragIngMousePosition;
			
			yield return null;

			
	        // The release check comes after the yield, so the frame in which the button goes up
	        // ends the loop without one more move.
	        if(Input.GetMouseButtonUp(0)) {
				currentState = State.ButtonUP;
			}
		}
		
		
		yield return null;
		
	    //마우스업이 아닌 스와이프하고 업을 했을 경우

	    float dragMoveLength = Mathf.Pow(dragStartMousePosition.x - dragEndMousePosition.x, 2) + 
							   Mathf.Pow(dragStartMousePosition.y - dragEndMousePosition.y, 2);
		
		dragMoveLength = Mathf.Sqrt(dragMoveLength);
		
		// A press counts as a drag if it lasted over 0.2 s or the pointer ended more than 25
		// pixels in a straight line from where it started; anything else glides back to the drag
		// start position.
		if(Time.time - dragTime > 0.2f || dragMoveLength > 25) {

			// Velocity is the difference between samples two steps apart. Example: Before1f.x 300
			// and Before3f.x 260 give 40, so, before any tripling, the fling target lies 200
			// beyond the current x and the tween speed is 200.
			dragTranslate = new Vector3(dragIngMousePositionBefore1f.x - dragIngMousePositionBefore3f.x, 
								 		dragIngMousePositionBefore1f.y - dragIngMousePositionBefore3f.y, 
								 		0f);
			
			if(isCameraMove) {
				// Match the drag mapping: the camera moves opposite to the finger on x.
				dragTranslate = new Vector3(-dragTranslate.x, dragTranslate.y, 0f);
			}
			
			// dragSpeed is taken before the optional tripling below, so the tween speed is not
			// scaled by it.
			float dragSpeed = Mathf.Pow(dragTranslate.x, 2) + 
							  Mathf.Pow(dragTranslate.y, 2);

			dragSpeed = Mathf.Sqrt(dragSpeed);
			
			
			if(dragTimeCounter < 5) {
				dragTranslate = dragTranslate * 3;
			}
			
			
			
		
			Vector3 dragTranslateTemp = transform.position + dragTranslate * 5;
			
			CommonFunc.DebugLOG(dragTranslateTemp);
			
			if(limitPage) {
				// Displacement of the fling target relative to where the drag began, plus the drag
				// start; its distance from the drag start is compared against limitPageMove to decide
				// whether the page changes.
				Vector3 dragLimitCalc = dragStartTransformPosition - transform.position + dragTranslateTemp;
				
				// Example with limitPageMove 100: a fling offset of -150 on x exceeds it and is
				// negative, so the object goes to (limitXEnd, limitYEnd); an offset of 80 falls
				// short and it returns to the drag start.
				if(Mathf.Abs(dragLimitCalc.x - dragStartTransformPosition.x) > limitPageMove || Mathf.Abs(dragLimitCalc.y - dragStartTransformPosition.y) > limitPageMove) {
					
					if(dragLimitCalc.x < dragStartTransformPosition.x || dragLimitCalc.y < dragStartTransformPosition.y) {
						CommonFunc.DebugLOG("IF OK : " + dragLimitCalc);
						moveToPosition(limitXEnd, limitYEnd);
					} else {
						CommonFunc.DebugLOG("IF NO : " + dragLimitCalc);
						moveToPosition(limitXStart, limitYStart);
					}
					
				} else {
					moveToPosition(dragStartTransformPosition.x, dragStartTransformPosition.y);
				}
				
			} else if(dragTranslateTemp.x > limitXEnd || dragTranslateTemp.x < limitXStart || dragTranslateTemp.y< limitYEnd || dragTranslateTemp.y > limitYStart) {
				
				CommonFunc.DebugLOG("yes");

				iTween.MoveTo(gameObject,
							  iTween.Hash(
										
										  "x", 		  Mathf.Clamp(dragTranslateTemp.x, limitXStart, limitXEnd),
										  "y", 		  Mathf.Clamp(dragTranslateTemp.y, limitYStart, limitYEnd),
										  		  				  				  
										  "EaseType", "easeOutBack",
										  "speed",	  Mathf.Abs(dragSpeed * 5)
										 )
							 );
				

				CommonFunc.DebugLOG(Mathf.Clamp(dragTranslateTemp.x, limitXStart, limitXEnd) + "/" + Mathf.Clamp(dragTranslateTemp.y, limitYStart, limitYEnd));
				
			} else {
				
				CommonFunc.DebugLOG("no");

				iTween.MoveBy(gameObject, 
							  iTween.Hash(
										  "x", 		  dragTranslate.x * 5,
										  "y", 		  dragTranslate.y * 5,
										  
										  "EaseType", "easeOutExpo",
										  "speed",	  Mathf.Abs(dragSpeed * 5)
										  )
							 );

				CommonFunc.DebugLOG((dragTranslate.x * 5) + "/" + (dragTranslate.y * 5));
			}
			
			// Returns to Idle and restarts the polling coroutine so the next Hit can begin another
			// drag.
			currentState = State.Idle;
			NextState();
		} else {
			moveToPosition(dragStartTransformPosition.x, dragStartTransformPosition.y);
			currentState = State.Idle;
			NextState();
		}
	}



	/// <summary>
	/// Offsets the position by (setX, setY) over 0.5 s with easeOutExpo; the overloads below only
	/// add a duration and an ease type.
	/// </summary>
	public void moveAddPosition(float setX, float setY) {
		iTween.MoveAdd(gameObject, iTween.Hash(
											  "x",	  	setX,
											  "y", 		setY,
											  "EaseType", "easeOutExpo",
											  "time",		0.5)
					  );
	}


	public void moveAddPosition(float setX, float setY, float t) {
        iTween.MoveAdd(gameObject,iTween.Hash(
											   "x",	  	setX,
											   "y", 	setY,
											   "EaseType", "easeOutExpo",
											   "time",		t)
					  );
	}

	public void moveAddPosition(float setX, float setY, float t, string easetype) {
        iTween.MoveAdd(gameObject,iTween.Hash(
        									  "x",	  	setX,
        									  "y", 		setY,
											  "EaseType", easetype,
											  "time",		t)
					  );
	}


	public void moveToPosition(float setX, float setY) {
        iTween.MoveTo(gameObject, iTween.Hash(
											"x",	  	setX,
											"y", 			setY,
											"EaseType", "easeOutExpo",
											"time",		0.5)
					  );
	}


     public void moveToPosition(float setX, float setY, float t) {
        iTween.MoveTo(gameObject,iTween.Hash(
											"x",	  	setX,
											"y", 	setY,
											"EaseType", "easeOutExpo",
											"time",		t)
					  );
    }



     public void moveToPosition(float setX, float setY, float t, string easetype) {
        iTween.MoveTo(gameObject,iTween.Hash(
									        "x",	  	setX,
									        "y", 	setY,
									        "EaseType", easetype,
									        "time",		t)
					 );
    }



	/// <summary>
	/// Tweens only the chosen axis and leaves the other one where it is.
	/// </summary>
	public void moveToPosition(moveAxis aXis, float setValue, float t, string easetype) {
		switch(aXis) {
			case moveAxis.x:
				
				iTween.MoveTo(gameObject,
							  iTween.Hash(
									      "x",	  	setValue,
										  
									      "EaseType", easetype,
									      "time",	  t)
							 );

			break;
			
			case moveAxis.y:
				
				iTween.MoveTo(gameObject,
							  iTween.Hash(
									      "y", 	  	setValue,
										  
									      "EaseType", easetype,
									      "time",	  t)
							 );
				
			break;
		}
	}
	
	
	/// <summary>
	/// Rotation helpers use easeOutCubic over 0.5 s unless a time is given; the Add versions rotate
	/// by the angles, the To versions go to them.
	/// </summary>
	public void rotateAddRotation(float x, float y, float z) {
		
        iTween.RotateAdd(gameObject,iTween.Hash(
		        								"x",	  	x,
		        								"y", 		y,
		        								"z", 		z,
		        								
		        								"EaseType", "easeOutCubic",
		        								"time",		0.5)
                        );
	}



	 public void rotateAddRotation(float x, float y, float z, float t) {
        iTween.RotateAdd(gameObject,iTween.Hash(
        										"x",	  	x,
        										"y", 		y,
        										"z", 		z,
        										
        										"EaseType", "easeOutCubic",
        										"time",		t)
         				 );
    }
	
	public void rotateToRotation(float x, float y, float z) {
		
        iTween.RotateTo(gameObject,iTween.Hash(
		        							   "x",	  	x,
		        							   "y",     y,
		        							   "z", 	z,
		        							   
		        							   "EaseType", "easeOutCubic",
		        							   "time",	   0.5)
                       );

	}


    public void rotateToRotation(float x, float y, float z, float t)
    {
        iTween.RotateTo(gameObject,iTween.Hash(
		    								   "x",	  	x,
		    								   "y", 	y,
		    								   "z", 	z,
		    								   
		    								   "EaseType", "easeOutCubic",	
		    								   "time",		t)
                       );
    }
	
	public void resetPosition() {
		iTween.MoveTo(gameObject, iTween.Hash("x", dragOriginTransformPosition.x,
											  "y", dragOriginTransformPosition.y,
											  "EaseType", "easeOutExpo",
											  "time",		0.5));
	}	
	
	public void resetPosition(float t) {
		iTween.MoveTo(gameObject, iTween.Hash("x", dragOriginTransformPosition.x,
											  "y", dragOriginTransformPosition.y,
											  "EaseType", "easeOutExpo",
											  "time",		t));
	}	


	/// <summary>
	/// Goes back to where the latest drag began; before any drag this is x 0, y 0.
	/// </summary>
	public void resetStartPosition() {
		
		CommonFunc.DebugLOG(dragStartTransformPosition);
		
		iTween.MoveTo(gameObject, iTween.Hash("x", dragStartTransformPosition.x,
											  "y", dragStartTransformPosition.y,
											  "EaseType", "easeOutExpo",
											  "time",		0.5));
	}	
	
	public void resetStartPosition(float t) {
		
		CommonFunc.DebugLOG(dragStartTransformPosition);
		
		iTween.MoveTo(gameObject, iTween.Hash("x", dragStartTransformPosition.x,
											  "y", dragStartTransformPosition.y,
											  "EaseType", "easeOutExpo",
											  "time",		t));
	}	
	
	
	/// <summary>
	/// Moves to x 0 and y 0, leaving z as it is.
	/// </summary>
	public void double0Position() {
		iTween.MoveTo(gameObject, iTween.Hash("x", 0,
											  "y", 0,
											  "EaseType", "easeOutExpo",
											  "time",		0.5));
	}

	
	/// <summary>
	/// The name matches the Hit message that TouchSystem sends to tagged objects its ray hits;
	/// calls made during a drag are ignored.
	/// </summary>
	public void Hit() {
		if(currentState == State.ButtonDown) {
			return;
		}
			
		currentState = State.ButtonDown;
	}
	

	void Update() {
		
	}

}
