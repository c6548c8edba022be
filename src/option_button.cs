/*
 * Handles taps and drags on option-screen buttons, dispatching on the menuFunc string from
 * CommonButton. The "notice" and "live2d" toggles flip a Gamedata flag and tween between two x
 * positions. SetButton places them at the matching position without animation, so both methods
 * must use the same coordinates. Other cases push scenes, open the register or password windows,
 * set volumes, edit the device delay, or reset sorting and log in again before replaying the
 * tutorial. Awake requires a scene object named "Option" that carries option_core.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class option_button : CommonButton {
	private option_core option;

	protected override void Awake ()
	{
		base.Awake ();
		this.option = GameObject.Find ("Option").GetComponent<option_core> ();
		// Toggles slide instead, so the generic click effect is turned off for them.
		if (this.menuFunc == "notice" || this.menuFunc == "live2d") {
			this.clickEffect = false;
		}
		this.buttonSound = true;
	}

	public override IEnumerator buttonFunc ()
	{
		switch (this.menuFunc) {
		case "loadScene":
			// Scene names are built by prefixing the value, so a menuFuncValue of "X" loads
			// "scene_X".
			this.GM.pushLoadScene ("scene_" + this.menuFuncValue);
			break;
		case "back":
			this.GM.setLoadingScreen(true);
			this.GM.popLoadScene ();
			break;
		case "notice":
			if (this.GM.GM.Gamedata.notice) {
				iTween.MoveTo (gameObject, new Vector3 (-207f, -19f, 4f), 0.3f);
				this.GM.GM.Gamedata.notice = false;
			} else {
				iTween.MoveTo (gameObject, new Vector3 (-43f, -19f, 4f), 0.3f);
				this.GM.GM.Gamedata.notice = true;
			}
			this.GM.SetOption (false);
			break;
		case "live2d":
			if (this.GM.GM.Gamedata.live2dSwitch) {
				iTween.MoveTo (gameObject, new Vector3 (180f, -19f, 4f), 0.3f);
				this.GM.GM.Gamedata.live2dSwitch = false;
			} else {
				iTween.MoveTo (gameObject, new Vector3 (350f, -19f, 4f), 0.3f);
				this.GM.GM.Gamedata.live2dSwitch = true;
			}
			this.GM.SetOption (false);
			break;
		// Replaying the tutorial resets sorting to id only, loads the tutorial voice and string
		// data, and only then logs in.
		case "replay_tutorial":
			this.GM.tutorial = true;
			this.GM.TM.nowPhase = tutorialManager.phase.start;
			this.GM.GM.Gamedata.firstSort = Constains.sortType.id;
			this.GM.GM.Gamedata.secondSort = Constains.sortType.none;
			this.GM.GM.Gamedata.thirdSort = Constains.sortType.none;

			this.GM.VM.XMLReadFile("tutorialVoice.xml");
			tutorialManager_Network.readStringXML ();

			// Awaited so the tutorial scene is pushed only after the login coroutine finishes.
			yield return StartCoroutine(this.GM.network (Constains.networkType.postLogin, new string[0] { }));
			this.GM.pushLoadScene ("scene_tutorial");

			break;
		case "register_input":
			StartCoroutine (this.option.setRegisterWindow (true));
			break;
		case "pwdchange_input":
			GameObject pwdPopup = UnityEngine.Object.Instantiate (this.option.passwordInputPopup) as GameObject;
			pwdPopup.GetComponent<option_passwordCheckPopup> ().initCheckPopup ();
			break;
		// Cancel and save act only on the register or change screen; on any other screen they do
		// nothing.
		case "cancel":
			if (this.option.nowScreen == option_core.screenType.register) {
				StartCoroutine (this.option.setRegisterWindow (false));
			} else if (this.option.nowScreen == option_core.screenType.change) {
				StartCoroutine (this.option.setPwdChangeWindow (false));
			}
			break;
		case "save":
			if (this.option.nowScreen == option_core.screenType.register) {
				StartCoroutine (this.option.registerEmail ());
			} else if (this.option.nowScreen == option_core.screenType.change) {
				StartCoroutine (this.option.changePassword ());
			}
			break;
		case "voice_download":
			this.GM.pushLoadScene ("scene_VoiceDownload");
			break;
		case "option_help":
			this.GM.pushLoadScene ("scene_Help");
			break;
		case "bgm":
		case "se":
		case "voice":
			this.option.changeVolume (this.menuFunc, this.menuFuncValue);
			break;
		case "deviceDelay":
			GameObject popup = UnityEngine.Object.Instantiate (this.GM.popupPrefab) as GameObject;
			// The delay is stored in seconds but edited in milliseconds, so 0.05 is shown as "50".
			popup.GetComponent<CommonPopupCore> ().initPopup (CommonPopupCore.popupType.InputText, "delay", StringManager.getString ("option_26"), "inputRhythmDelay", (this.GM.GM.Gamedata.deviceDelay*1000f).ToString());
			break;
		}
		yield return null;
	}

	/// <summary>
	/// A drag on a toggle acts like a tap; every other button ignores drags.
	/// </summary>
	public override IEnumerator buttonDragFunc ()
	{
		switch (this.menuFunc) {
		case "notice":
			if (this.GM.GM.Gamedata.notice) {
				iTween.MoveTo (gameObject, new Vector3 (-207f, -19f, 4f), 0.3f);
				this.GM.GM.Gamedata.notice = false;
			} else {
				iTween.MoveTo (gameObject, new Vector3 (-43f, -19f, 4f), 0.3f);
				this.GM.GM.Gamedata.notice = true;
			}
			this.GM.SetOption (false);
			break;
		case "live2d":
			if (this.GM.GM.Gamedata.live2dSwitch) {
				iTween.MoveTo (gameObject, new Vector3 (180f, -19f, 4f), 0.3f);
				this.GM.GM.Gamedata.live2dSwitch = false;
			} else {
				iTween.MoveTo (gameObject, new Vector3 (350f, -19f, 4f), 0.3f);
				this.GM.GM.Gamedata.live2dSwitch = true;
			}
			this.GM.SetOption (false);
			break;
		}
		yield return null;
	}

	public void SetButton ()
	{
		// Looks up GM itself, so this method does not depend on Awake having assigned it.
		this.GM = GameObject.FindGameObjectWithTag ("GAMEMASTER").GetComponent<GameManager> ();
		if (this.menuFunc == "notice") {
			if (this.GM.GM.Gamedata.notice) {
				base.transform.position = new Vector3 (-43f, -19f, 4f);
			} else {
				base.transform.position = new Vector3 (-207f, -19f, 4f);
			}
		} else if (this.menuFunc == "live2d") {
			if (this.GM.GM.Gamedata.live2dSwitch) {
				base.transform.position = new Vector3 (350f, -19f, 4f);
			} else {
				base.transform.position = new Vector3 (180f, -19f, 4f);
			}
		}
	}
}
