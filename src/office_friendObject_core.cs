/*
 * One entry in the friend screens. initFriendObject fills the icon, name, catchphrase, last-login
 * text and level from a friendStruct. It also writes this object's name into every child button
 * under "Buttons", so those office_button actions act on this entry. Clicking with friendSelect
 * passes the name to office_friend_core.changeSelect. setSelectedMove slides the entry and scales
 * in the action buttons that match the office's current sceneType, or scales them all out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static Constains;

public class office_friendObject_core : CommonButton 
{
	public SpriteRenderer iconObject;
	public office_object_number levelNumber;
	public office_object_number rankingNumber;
	public TextMesh nameText;
	public TextMesh catchphraseText;
	public TextMesh lastLoginText;
	public TextMesh localText;

	public GameObject sendMessageButton;
	public GameObject friendDeleteButton;
	public GameObject friendAddButton;
	public GameObject friendRejectButton;
	public GameObject requectCancelButton;
	public GameObject requestSendButton;

	office_friend_core office;
	friendStruct friend;
	/// <summary>
	/// Set only in the friend-search view when the friend is already in friendList; it keeps the
	/// send-request button hidden.
	/// </summary>
	bool alreadyFriend = false;

	[HideInInspector]
	public bool selected;

	protected override void Awake()
	{
		base.Awake();
		office = GameObject.Find ("Office").GetComponent<office_friend_core> ();
		clickEffect = false;
	}

	public IEnumerator initFriendObject(friendStruct inputValue)
	{
		yield return null;
		friend = inputValue;

		// 캐릭터 썸네일 변경
		yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
		AssetBundle CharaAsset = GM.getAssetBundle("charicon.unity3d");
		iconObject.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(CharaAsset, friend.representative_card + "_icon");
		nameText.text = friend.name;
		if(friend.description != null && friend.description != string.Empty)
			catchphraseText.text = CommonFunc.wrapLine(catchphraseText.gameObject, friend.description.Trim().Replace("\t", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty), 480, false, 1);
		else
			catchphraseText.text = friend.description;
		lastLoginText.text = setLoginTime();
		localText.text = "comming\nsoon";
		levelNumber.setNumberSprite(friend.level);
		rankingNumber.gameObject.SetActive(false);
		if(office.sceneType == office_friend_core.SceneType.friendSearch && GM.GM.friendList.Exists(x => x.id == friend.id))
		{
			alreadyFriend = true;		
		}

		foreach(Transform button in transform.FindChild("Buttons"))
		{
			// Each action button sends this entry's name as its value.
			button.gameObject.GetComponent<office_button>().menuFuncValue = name;
		}
	}

	public override IEnumerator buttonFunc()
	{
		switch(menuFunc)
		{
			case "friendSelect":
				yield return StartCoroutine (office.changeSelect(name));
				break;
		}
		yield return null;
	}

	public IEnumerator setSelectedMove(bool onoff)
	{
		yield return null;
		if(onoff)
		{
			// With the collider off, a selected entry can't be clicked again until it is
			// deselected.
			GetComponent<BoxCollider>().enabled = false;
			selected = true;
			iTween.MoveBy(gameObject, new Vector3(20, 0), 0.6f);
			StartCoroutine(setButtonOnOff(selected));
			yield return new WaitForSeconds(0.6f);
		}
		else
		{
			selected = false;
			iTween.MoveBy(gameObject, new Vector3(-20, 0), 0.6f);
			StartCoroutine(setButtonOnOff(selected));
			// Waits 0.5 s, a little less than the 0.6 s slide, before the entry can be clicked
			// again.
			yield return new WaitForSeconds(0.5f);
			GetComponent<BoxCollider>().enabled = true;
		}
	}

	public IEnumerator setButtonOnOff(bool onoff)
	{
		yield return null;
		if(onoff)
		{
			switch(office.sceneType)
			{
				case office_friend_core.SceneType.friendList:
					// Buttons appear 0.1 s apart.
					iTween.ScaleTo(sendMessageButton, new Vector3(1, 1), 0.3f);
					yield return new WaitForSeconds(0.1f);
					iTween.ScaleTo(friendDeleteButton, new Vector3(1, 1), 0.3f);
					yield return new WaitForSeconds(0.1f);
					break;
				case office_friend_core.SceneType.friendReceived:
					iTween.ScaleTo(friendAddButton, new Vector3(1, 1), 0.3f);
					yield return new WaitForSeconds(0.1f);
					iTween.ScaleTo(friendRejectButton, new Vector3(1, 1), 0.3f);
					yield return new WaitForSeconds(0.1f);
					break;
				case office_friend_core.SceneType.friendSent:
					iTween.ScaleTo(requectCancelButton, new Vector3(1, 1), 0.3f);
					yield return new WaitForSeconds(0.1f);
					break;
				case office_friend_core.SceneType.friendSearch:
					if(!alreadyFriend)
					{
						iTween.ScaleTo(requestSendButton, new Vector3(1, 1), 0.3f);
						yield return new WaitForSeconds(0.1f);
					}
					break;
			}
		}
		else
		{
			// Deselecting shrinks all six buttons, whatever the scene type.
			iTween.ScaleTo(sendMessageButton, new Vector3(0, 0), 0.3f);
			iTween.ScaleTo(friendDeleteButton, new Vector3(0, 0), 0.3f);
			iTween.ScaleTo(friendRejectButton, new Vector3(0, 0), 0.3f);
			iTween.ScaleTo(friendAddButton, new Vector3(0, 0), 0.3f);
			iTween.ScaleTo(requectCancelButton, new Vector3(0, 0), 0.3f);
			iTween.ScaleTo(requestSendButton, new Vector3(0, 0), 0.3f);
		}
	}

	string setLoginTime()
	{
		string retMsg = string.Empty;
		// Milliseconds since the friend's last login, read as whole days. For example, 3.5 days
		// gives Days = 3, so the text is officeFriend_5 filled with "3"; 7 days or more fall to
		// the default text.
		TimeSpan elapsed = TimeSpan.FromMilliseconds(CommonFunc.GetCurrentUnixTimestampMillis() - friend.last_login_time);
		switch(elapsed.Days)
		{
			case 0:
				retMsg = StringManager.getString("officeFriend_3");
				break;
			case 1:
				retMsg = StringManager.getString("officeFriend_4");
				break;
			case 2: case 3: case 4: case 5: case 6:
				retMsg = StringManager.getString("officeFriend_5", elapsed.Days.ToString());
				break;
			default:
				retMsg = StringManager.getString("officeFriend_6");
				break;
		}
		return retMsg;
	}
}
