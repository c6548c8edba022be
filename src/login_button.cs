/*
 * Handles taps on the login scene's buttons by switching on menuFunc. Each case changes the
 * login_core screen, starts its Login or Join coroutine, toggles a terms flag and its checkbox
 * sprite, opens a URL or requests a scene. The login_core comes from the object named Login, found
 * in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FiveRocksUnity;

public class login_button : CommonButton {

	/// <summary>
	/// Index 0 shows a checked box (flag true) and index 1 an unchecked one; resetCheckButton sets
	/// index 1.
	/// </summary>
	public Sprite[] checkerSprites = null;

	private login_core login = null;

	protected override void Awake()
	{
		base.Awake ();

		login = GameObject.Find("Login").GetComponent<login_core>();
		buttonSound = true;

		// These three functions play no sound and no click effect.
		if(menuFunc == "terms_check_1" || menuFunc == "terms_check_2" || menuFunc == "login_start")
		{
			clickEffect = false;
			buttonSound = false;
		}
	}

	public override IEnumerator buttonFunc()
	{
		switch (menuFunc)
		{
		case "loadScene":
			GM.pushLoadScene("scene_" + menuFuncValue);
			break;
		case "back":
			GM.setLoadingScreen(true);
			GM.popLoadScene();
			break;
		case "login_start":
			// loginable is true only when login_core.Start found saved login data, so a returning
			// player logs in at once and a new one goes to the terms screen.
			if(login.loginable)
				StartCoroutine (login.Login());
			else
			{
				FiveRocks.TrackEvent("StartUp", "Join", "Start");
				login.setMenuScreen(login_core.screenNum.terms);
			}
			break;
		case "login_cancel":
			FiveRocks.TrackEvent("StartUp", "Join", "Cancel");
			login.setMenuScreen(login_core.screenNum.start);
			break;
		case "login_continue":
			FiveRocks.TrackEvent("StartUp", "Join", "Continue");
			login.setMenuScreen(login_core.screenNum.login);
			break;
		case "login_login":
			GM.GM.Gamedata.registered_email = true;
			StartCoroutine (login.Login());
			break;
		case "login_join":
			GM.GM.Gamedata.registered_email = false;
			StartCoroutine (login.Join ());
			break;
		case "terms_check_1":
			// Each tap flips the flag: going from false to true shows checkerSprites[0], and a
			// second tap back to false shows checkerSprites[1].
			login.terms1 = !login.terms1;
			if(login.terms1)
				GetComponent<SpriteRenderer>().sprite = checkerSprites[0];
			else
				GetComponent<SpriteRenderer>().sprite = checkerSprites[1];
			break;
		case "terms_check_2":
			login.terms2 = !login.terms2;
			if(login.terms2)
				GetComponent<SpriteRenderer>().sprite = checkerSprites[0];
			else
				GetComponent<SpriteRenderer>().sprite = checkerSprites[1];
			break;
		case "terms_accept":
			// KR needs both boxes checked, JP only the first, and other regions do nothing; a
			// missing check shows an OK-only warning popup.
			if(GM.region == Constains.regionCode.KR)
			{
				if(login.terms1 && login.terms2)
				{
					FiveRocks.TrackEvent("StartUp", "Join", "Agreement");
					login.setMenuScreen(login_core.screenNum.join);
				}
				else
				{
					GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("join_14"));
					popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
				}
			}
			else if(GM.region == Constains.regionCode.JP)
			{
				if(login.terms1)
				{
					FiveRocks.TrackEvent("StartUp", "Join", "Agreement");
					login.setMenuScreen(login_core.screenNum.join);
				}
				else
				{
					GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
					popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("join_14"));
					popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
				}
			}
			break;
		case "terms_web":
			Application.OpenURL(menuFuncValue);
			break;
		}

		yield return null;
	}

	public void resetCheckButton()
	{
		GetComponent<SpriteRenderer>().sprite = checkerSprites[1];
	}
}
