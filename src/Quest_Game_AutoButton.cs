/*
 * Drives one of two buttons on the rhythm game screen, picked by menuFunc. "Auto" flips QGC.isAuto
 * and swaps the sprite to match. "StartGame" pulses in and out from Start on, and when pressed it
 * sets QGC.RhythmStart and turns off its BoxCollider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Quest_Game_AutoButton : CommonButton {
	public Sprite[]	autoButtonSprite;
	public Quest_Game_core	QGC;
	protected override void Start () {
		base.Start ();

		this.buttonSound	= true;

		if( this.menuFunc == "StartGame" ) StartCoroutine ( startButtonEffect() );
		}

	/// <summary>
	/// Loops without end: alpha climbs by the frame time until it reaches 1, then falls until 0, so
	/// one full pulse takes about two seconds.
	/// </summary>
	protected IEnumerator startButtonEffect() {
		bool		direction	= true;
		float		alpha		= 0.0f;
		SpriteRenderer	buttonImage	= this.GetComponent<SpriteRenderer> ();

		for(;;) {
			buttonImage.color	= new Color ( 1.0f , 1.0f , 1.0f , alpha );

			if ( direction == true ) {
				alpha	+= Time.deltaTime;
				if ( alpha >= 1.0f ) direction = false;
				}
			else {
				alpha	-= Time.deltaTime;
				if ( alpha <= 0.0f ) direction = true;
				}

			yield return null;
			}
		}

	public override IEnumerator buttonFunc() {
		switch( menuFunc ) {
			case "Auto" :
				// In the tutorial the press leaves auto play as it is; sprite 0 marks auto off and
				// sprite 1 marks it on.
				if ( this.GM.tutorial == false ) {
					if ( QGC.isAuto == true ) {
						this.GetComponent<SpriteRenderer>().sprite	= this.autoButtonSprite[0];
						QGC.isAuto	= false;
						}
					else {
						this.GetComponent<SpriteRenderer>().sprite =  this.autoButtonSprite[1];
						QGC.isAuto	= true;
						}
					}
				break;

			case "StartGame" :
				QGC.RhythmStart	= true;
				this.GetComponent<BoxCollider>().enabled	= false;
				break;
			}

		yield return null;
		}
	}
