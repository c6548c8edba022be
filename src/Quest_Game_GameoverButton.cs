/*
 * Handles the game-over and pause screen buttons by their menuFunc value, forwarding each to the
 * Quest_Game_core component on the scene object named game_core.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Quest_Game_GameoverButton : CommonButton {

	// Use this for initialization
	protected override void Awake () {
		base.Awake();
		buttonSound = true;
	}
	
	private static Dictionary<string,int> aio;
	
	public override IEnumerator buttonFunc()
	{
		CommonFunc.DebugLOG("gameover resume");
		// Any other value does nothing.
		switch(menuFunc){
		case "Resume":
			// In the tutorial, resume happens at once; otherwise an OK popup quoting the continue
			// cost is shown, tagged quest_game_resume.
			if(GM.tutorial)
			{
				GameObject.Find("game_core").GetComponent<Quest_Game_core>().gameOverResume();
			}
			else
			{
				GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
				popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK,
				"warning",
				StringManager.getString("questNormal_3",GM.GM.Gamedata.continueCost.ToString()),
				"quest_game_resume");
				popup.transform.localPosition += new Vector3(0,0,-300);
				
			}
		break;
		case "Cancel":
			// Waits for endGame(false) to finish before this coroutine ends.
			yield return StartCoroutine(GameObject.Find("game_core").GetComponent<Quest_Game_core>().endGame(false));
		break;
		case "Pause":
			GameObject.Find("game_core").GetComponent<Quest_Game_core>().gamePause(true);
		break;
		case "PauseResume":
			GameObject.Find("game_core").GetComponent<Quest_Game_core>().gamePause(false);
		break;
		}
		yield return null;
	}
}
