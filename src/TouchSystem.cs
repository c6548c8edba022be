/*
 * Turns mouse presses, or touch begins in multi-touch mode, into raycasts from MainCamera and
 * sends a Hit message to tagged objects along the ray. Unless a quest game scene is loaded, it
 * also asks GM to show a touch particle. In the editor, Start switches multi-touch off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class TouchSystem : MonoBehaviour {
	private GameManager GM;
	
	
	public Camera MainCamera;
	
	public bool isNotPass				= false;
	public bool isMultyTouch			= false;
	

	void Awake() {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
	}


	void Start() {
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
			isMultyTouch = false;
		}
	}

	
	void Update () {
		
		if(!isMultyTouch) {
			
			if(Input.GetMouseButtonDown(0)) {
				
				Ray rayCast = MainCamera.ScreenPointToRay(Input.mousePosition);

				// Among cameras carrying a TouchSystem, only the one with the highest depth is
				// checked, and the particle appears only when it shares MainCamera's depth, so
				// TouchSystems on lower cameras show none.
				Camera[] camArray = Camera.allCameras.OrderByDescending(x => x.depth).ToArray();

				if(Application.loadedLevelName != "scene_Quest_Game") {
					foreach(Camera camNode in camArray) {
						if(camNode.GetComponent("TouchSystem") != null) {
							if(MainCamera.depth == camNode.depth) {
								GM.showTouchParticle(MainCamera.ScreenToWorldPoint(Input.mousePosition));
							}
							break;
						}
					}
				}

				StartCoroutine(rayCasting(rayCast));
			}
			
		} else {
			foreach(Touch tNode in Input.touches) {
				if(tNode.phase == TouchPhase.Began) {

					Ray rayCast = MainCamera.ScreenPointToRay(tNode.position);
					
					Camera[] camArray = Camera.allCameras.OrderByDescending(x => x.depth).ToArray();
					
					if(Application.loadedLevelName != "scene_Quest_Game" && Application.loadedLevelName != "scene_Quest_Game_Tutorial" && Application.loadedLevelName != "scene_Quest_Game_Timing") {
						foreach(Camera camNode in camArray) {
							if(camNode.GetComponent("TouchSystem") != null) {
								
								if(MainCamera.depth == camNode.depth) {
									GM.showTouchParticle(MainCamera.ScreenToWorldPoint(tNode.position));
								}
								break;
							}
						}
					}

					StartCoroutine(rayCasting(rayCast, tNode));
					
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Lets other code fire the same ray at the current mouse position; it does nothing in
	/// multi-touch mode.
	/// </summary>
	public void shotRayCast() {
		if(!isMultyTouch) {
			
			Ray rayCast = MainCamera.ScreenPointToRay(Input.mousePosition);
			
			StartCoroutine(rayCasting(rayCast));
			
		}
	}
	
	
	
	/// <summary>
	/// Mouse path: passes a default Touch, and ReAction targets also get a default Touch in this
	/// mode.
	/// </summary>
	IEnumerator rayCasting(Ray ray) {
		yield return StartCoroutine(rayCasting(ray, new Touch()));
	}
	
	IEnumerator rayCasting(Ray ray, Touch to) {
		RaycastHit[] hitObjs = Physics.RaycastAll(ray, 5000);
		
		// Ordered by each hit object's z position, not by hit distance.
		var orderedObjs = from h in hitObjs
						  orderby h.transform.position.z
						  select h;
		
		
		// HitBlocker ends the scan, so later objects get nothing. HitBlockerBreaker receives Hit
		// and the scan goes on. ReAction receives Hit and ends the scan only when isNotPass is
		// set.
		foreach(RaycastHit node in orderedObjs)
		{
			if(node.transform.tag.Equals("HitBlocker")) {
				
				CommonFunc.DebugLOG("BLOCK : " + node.transform.name);
				break;
			}
			
			if(node.transform.tag.Equals("HitBlockerBreaker")) {
				CommonFunc.DebugLOG("BREAK : " + node.transform.name);
				node.transform.SendMessage("Hit");
			}
			
			if(node.transform.tag.Equals("ReAction")) {
				CommonFunc.DebugLOG("REACTION : " + node.transform.name + " // " + isMultyTouch);
				
				if(isMultyTouch) {
					node.transform.SendMessage("Hit", to);
				} else {
					node.transform.SendMessage("Hit", new Touch());
				}
				
				if(isNotPass) {
					break;
				}
			}
		}
		yield return null;
	}
}
