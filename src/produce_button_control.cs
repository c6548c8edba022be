/*
 * Slides the produce screen's buttons between a visible row at y -280 and a hidden row at y -364,
 * using 0.8 s iTween moves. SetOrginalButton moves the default out and back pair. SetOutButton,
 * SetBuildupButton and SetCostumeButton swap that pair for an exec button plus a cancel. They also
 * rewrite the cancel or back button's menuFunc so its next press reaches the matching cancel case
 * in produce_button. Each of these three switches colliders off first and waits past the tweens
 * before turning them back on. SetCostumeCanChange is a quicker toggle for the exec-costume button
 * alone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class produce_button_control : MonoBehaviour {
    public GameObject alignButton;
    public GameObject outButton;
    public GameObject backButton;
    public GameObject costumeButton;
    public GameObject buildupButton;
    public GameObject conversationButton;
    public GameObject cancelButton;
    public GameObject costumeImage;
    public GameObject execCostumeButton;
    public GameObject execOutButton;
    public GameObject execBuildupButton;

    private produce_core produce;
    private GameManager GM;

    void Awake()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        produce = GameObject.Find("Produce").GetComponent<produce_core>();
    }

    /// <summary>
    /// Sets the collider of all ten button fields at once (costumeImage is not included). Every
    /// field must be assigned and carry a BoxCollider, or this throws.
    /// </summary>
    public void setCollider(bool onoff)
    {
        alignButton.GetComponent<BoxCollider>().enabled = onoff;
        outButton.GetComponent<BoxCollider>().enabled = onoff;
        backButton.GetComponent<BoxCollider>().enabled = onoff;
        cancelButton.GetComponent<BoxCollider>().enabled = onoff;
        costumeButton.GetComponent<BoxCollider>().enabled = onoff;
        buildupButton.GetComponent<BoxCollider>().enabled = onoff;
        conversationButton.GetComponent<BoxCollider>().enabled = onoff;
        execBuildupButton.GetComponent<BoxCollider>().enabled = onoff;
        execOutButton.GetComponent<BoxCollider>().enabled = onoff;
        execCostumeButton.GetComponent<BoxCollider>().enabled = onoff;
    }

    /// <summary>
    /// Slides the out and back buttons between the visible and hidden rows. The 0.8 s wait matches
    /// the tween time, so a caller that yields on this resumes after the slide.
    /// </summary>
    public IEnumerator SetOrginalButton(bool onoff)
    {
        yield return null;

        if (onoff)
        {
            iTween.MoveTo(outButton, new Vector3(314, -280, -101), 0.8f);
            iTween.MoveTo(backButton, new Vector3(472, -280, -101), 0.8f);
        }
        else
        {
            iTween.MoveTo(outButton, new Vector3(314, -364, -101), 0.8f);
            iTween.MoveTo(backButton, new Vector3(472,- 364, -101), 0.8f);
        }
        yield return new WaitForSeconds(0.8f);
    }

    public IEnumerator SetOutButton(bool onoff)
    {
        yield return null;
        setCollider(false);

		if(onoff)
        { 
			costumeButton.GetComponent<SpriteRenderer>().enabled = true;
			costumeImage.GetComponent<SpriteRenderer>().enabled = true;
			buildupButton.GetComponent<SpriteRenderer>().enabled = true;
			
			// Cancel and every exec button are first sent to the hidden row, so only exec-out
			// comes up in the next step.
			iTween.MoveTo(cancelButton,new Vector3(472,-364,-101),0.8f);
			iTween.MoveTo(execBuildupButton,new Vector3(314,-364,-101),0.8f);
			iTween.MoveTo(execCostumeButton,new Vector3(314,-364,-101),0.8f);
			iTween.MoveTo(execOutButton,new Vector3(314,-364,-101),0.8f);
			
			
			 yield return StartCoroutine(SetOrginalButton(false));
			// Re-points the shared cancel button so that its next press runs produce_out_cancel.
			cancelButton.GetComponent<produce_button>().menuFunc = "produce_out_cancel";
			iTween.MoveTo(execOutButton, new Vector3(314, -280, -101), 0.8f);
			iTween.MoveTo(cancelButton, new Vector3(472,-280,-101), 0.8f);

			// The 0.9 s wait outlasts the 0.8 s tweens before colliders come back on at the end.
			yield return new WaitForSeconds(0.9f);
		}
        else
        {
            // Returns buildupButton to its visible slot at x 100, then lowers exec-out and cancel
            // before raising out and back again.
            iTween.MoveTo(buildupButton, new Vector3(100, -280, -101), 0.8f);
			iTween.MoveTo(execOutButton,new Vector3(314,-364,-101),0.8f);
			iTween.MoveTo(cancelButton, new Vector3(472, -364,-101), 0.8f);
            yield return new WaitForSeconds(0.9f);
            yield return StartCoroutine(SetOrginalButton(true));
        }
        // Both branches reach this line, so every button's collider is re-enabled.
        setCollider(true);
    }

    public IEnumerator SetBuildupButton(bool onoff)
    {
        yield return null;
        setCollider(false);

        if (onoff)
        {
            costumeButton.GetComponent<SpriteRenderer>().enabled = true;
            costumeImage.GetComponent<SpriteRenderer>().enabled = true;
            // Build-up mode hides buildupButton itself. Its collider is switched off again after
            // setCollider(true) below, so it can't be pressed while the mode is open.
            iTween.MoveTo(buildupButton, new Vector3(100, -364, -101), 0.8f);
			iTween.MoveTo(cancelButton,new Vector3(472,-364,-101),0.8f);
			iTween.MoveTo(execOutButton,new Vector3(314,-364,-101),0.8f);
			iTween.MoveTo(execCostumeButton,new Vector3(314,-364,-101),0.8f);
			
			 yield return StartCoroutine(SetOrginalButton(false));
			cancelButton.GetComponent<produce_button>().menuFunc = "produce_buildup_cancel";
            iTween.MoveTo(execBuildupButton, new Vector3(314, -280,-101), 0.8f);
			iTween.MoveTo(cancelButton, new Vector3(472,-280,-101), 0.8f);
			

			yield return new WaitForSeconds(0.9f);
			setCollider(true);
			
			buildupButton.GetComponent<BoxCollider>().enabled = false;
			// In the two tutorial build-up phases, the hit blocker is placed on the exec build-up
			// button.
			if(GM.TM.nowPhase == tutorialManager.phase.produceLevelBuildUpStartPopup || GM.TM.nowPhase == tutorialManager.phase.produceTierBuildUpStartPopup)
			{
				GM.TM.setHitBlocker("produceButton5_execBuildup");
			}
			
        }
        else
        {
			iTween.MoveTo(buildupButton,new Vector3(100,-280,-101),0.8f);
			iTween.MoveTo(execBuildupButton,new Vector3(314,-364,-101),0.8f);
			iTween.MoveTo(cancelButton, new Vector3(472,-364,-101),0.8f);
            yield return new WaitForSeconds(0.9f);
            yield return StartCoroutine(SetOrginalButton(true));
			setCollider(true);
        }
    }

    public IEnumerator SetCostumeButton(bool onoff)
    {
        yield return null;
        setCollider(false);

        if (onoff)
        {  
            // Costume mode covers the change with the loading screen and hides five sprites. It
            // then waits for produce.setCostumeChange(true) before hiding the out and back
            // buttons.
            GM.setLoadingScreen(true);
            buildupButton.GetComponent<SpriteRenderer>().enabled = false;
            costumeButton.GetComponent<SpriteRenderer>().enabled = false;
            costumeImage.GetComponent<SpriteRenderer>().enabled = false;
            conversationButton.GetComponent<SpriteRenderer>().enabled = false;
            alignButton.GetComponent<SpriteRenderer>().enabled = false;
			iTween.MoveTo(cancelButton, new Vector3(472,-364,-101),0.8f);
			iTween.MoveTo(execOutButton,new Vector3(314,-364,-101),0.8f);
			iTween.MoveTo(execBuildupButton,new Vector3(314,-364,-101),0.8f);
			
            yield return StartCoroutine(produce.setCostumeChange(true));
			yield return StartCoroutine(SetOrginalButton(false));
            // backButton becomes the cancel for costume mode. The other branch restores it to
            // back, so it again returns to the previous scene.
            backButton.GetComponent<produce_button>().menuFunc = "produce_costume_cancel";
            iTween.MoveTo(backButton, new Vector3(472, -280, -101), 0.8f);
			
			yield return new WaitForSeconds(0.9f);
            
            GM.setLoadingScreen(false);
			if(GM.tutorial)
			{
				GM.TM.loadScene();
			}
            // Only exec-costume and back get their colliders again; the rest stay off from
            // setCollider(false). execCostumeButton is not moved here, because SetCostumeCanChange
            // raises or lowers it.
            execCostumeButton.GetComponent<BoxCollider>().enabled = true;
            backButton.GetComponent<BoxCollider>().enabled = true;
            
        }
        else
        {
            GM.setLoadingScreen(true);
            buildupButton.GetComponent<SpriteRenderer>().enabled = true;
            costumeButton.GetComponent<SpriteRenderer>().enabled = true;
            costumeImage.GetComponent<SpriteRenderer>().enabled = true;
            conversationButton.GetComponent<SpriteRenderer>().enabled = true;
            alignButton.GetComponent<SpriteRenderer>().enabled = true;
            yield return StartCoroutine(produce.setCostumeChange(false));
            backButton.GetComponent<produce_button>().menuFunc = "back";
            iTween.MoveTo(buildupButton, new Vector3(100, -280, -101), 0.8f);
			iTween.MoveTo(execCostumeButton,new Vector3(314,-364,-101),0.8f);
			iTween.MoveTo(backButton, new Vector3(472, -364, -101), 0.8f);
            yield return new WaitForSeconds(0.9f);
            GM.setLoadingScreen(false);
            // In the tutorial, GM.TM.loadScene runs after the loading screen is off, in both
            // branches.
            if (GM.tutorial)
            {
                GM.TM.loadScene();
            }
            yield return StartCoroutine(SetOrginalButton(true));
            setCollider(true);
        }
    }

    /// <summary>
    /// Shows or hides only the exec-costume button with a 0.2 s tween. Exec-costume and back are
    /// blocked for 0.3 s while it moves, and other colliders are left as they are.
    /// </summary>
    public IEnumerator SetCostumeCanChange(bool onoff)
    {
        yield return null;
        execCostumeButton.GetComponent<BoxCollider>().enabled = false;
        backButton.GetComponent<BoxCollider>().enabled = false;
        if (onoff)
        {
            iTween.MoveTo(execCostumeButton,new Vector3(314,-280,-101),0.2f);
        }
        else
        {
            iTween.MoveTo(execCostumeButton, new Vector3(314, -364, -101), 0.2f);
        }
        yield return new WaitForSeconds(0.3f);
        execCostumeButton.GetComponent<BoxCollider>().enabled = true;
        backButton.GetComponent<BoxCollider>().enabled = true;
    }
}
