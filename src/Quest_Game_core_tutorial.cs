using UnityEngine;
using System.Collections;

/// <summary>
/// The rhythm game of scene_Quest_Game_Tutorial: at each step time (seconds of music) the game
/// pauses under that step's explanation popup, whose button (Quest_Game_Tutorial_Popup) closes it
/// and resumes play. After the song the tutorial engine plays the rhythmgame2 talk before the
/// result is posted.
/// </summary>
public class Quest_Game_core_tutorial : Quest_Game_core {
	public GameObject[] tutorialPopupPrefabSet;
	public float[] tutorialPopupTime;
	GameObject tutorialPopupObject;
	int tutorialStep;

	protected override void gameUpdate(){
		if(tutorialStep < tutorialPopupPrefabSet.Length && AS.time >= tutorialPopupTime[tutorialStep]){
			gamePause(true);
			tutorialPopupObject = Instantiate(tutorialPopupPrefabSet[tutorialStep]) as GameObject;
			tutorialPopupObject.transform.position = new Vector3(0, 0, -400.0f);
			tutorialPopupObject.GetComponentInChildren<Quest_Game_Tutorial_Popup>().tutorialCore = this;
			tutorialStep++;
			return;
		}
		base.gameUpdate();
	}

	public void tutorialPopupDestroy(){
		Destroy(tutorialPopupObject);
		gamePause(false);
	}

	public override IEnumerator endGame(bool stageclear){
		yield return StartCoroutine(GM.TM.StartTutorialEngine(tutorialManager.phase.rhythmgame2));
		yield return StartCoroutine(base.endGame(stageclear));
	}
}
