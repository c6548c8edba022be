/*
 * Animates the rare-quest screen's four buttons between two rows. Each public coroutine disables
 * every button's BoxCollider, starts 0.3-second iTween moves, waits that long and enables all four
 * colliders again, so presses are ignored mid-move. setStartButton swaps the unit-select and start
 * buttons and tracks startable; setUnitButton also retargets the cancel button's quest_button
 * action.
 */
using UnityEngine;
using System.Collections;

public class quest_rare_buttonControl : MonoBehaviour
{
    quest_rare_core quest;

    public GameObject cancelButton;
    public GameObject nextStepButton;
    public GameObject unitSelectButton;
    public GameObject startQuestButton;

    [HideInInspector]
    public bool startable;
    
    void Awake()
    {
        quest = GameObject.Find("Quest").GetComponent<quest_rare_core>();   
    }

    void setActive(bool onoff)
    {
        cancelButton.GetComponent<BoxCollider>().enabled = onoff;
        nextStepButton.GetComponent<BoxCollider>().enabled = onoff;
        unitSelectButton.GetComponent<BoxCollider>().enabled = onoff;
        startQuestButton.GetComponent<BoxCollider>().enabled = onoff;
    }

    public IEnumerator setStartButton(bool onoff)
    {
        // startable becomes true only when it was false and onoff is true; every other call clears
        // it, so two setStartButton(true) calls in a row leave it false.
        if (startable == false && onoff == true) {

            startable = true;
        }
        else {
            startable = false;
        }
		setActive (false);
        if (onoff == true) {
            // The two buttons trade places between the rows at y -280 and y -380.
            iTween.MoveTo(unitSelectButton, new Vector3(-20, -380, -101), 0.3f);
            iTween.MoveTo(startQuestButton, new Vector3(-20, -280, -101), 0.3f);
        }
        else {
			iTween.MoveTo(unitSelectButton, new Vector3(-20, -280, -101), 0.3f);
			iTween.MoveTo(startQuestButton, new Vector3(-20, -380, -101), 0.3f);
        }
		yield return new WaitForSeconds (0.3f);
		// Re-enables all four colliders, including any that were off before the call.
		setActive (true);
    }

    public IEnumerator setUnitButton(bool onoff)
    {
		setActive (false);
        if (onoff == true) {
            cancelButton.GetComponent<quest_button>().menuFunc = "back";            
            iTween.MoveTo(unitSelectButton, new Vector3(-20, -280, -101), 0.3f);
        }
        else {
            cancelButton.GetComponent<quest_button>().menuFunc = "quest_list_back";           
            iTween.MoveTo(unitSelectButton, new Vector3(-20, -380, -101), 0.3f);
        }
		yield return new WaitForSeconds (0.3f);
		setActive (true);
    }

    public IEnumerator setNextButton(bool onoff)
	{
		setActive (false);
        if (onoff == true) {
            iTween.MoveTo(nextStepButton, new Vector3(-180, -280, -101), 0.3f);
        }
        else {
			iTween.MoveTo(nextStepButton, new Vector3(-180, -380, -101), 0.3f);
        }
		yield return new WaitForSeconds (0.3f);
		setActive (true);
    }
}
