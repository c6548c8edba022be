/*
 * Shows one achievement tile. initAchievementObject sets its icon, plate and progress number, and
 * a click shows its details in the office panel. canReceive is set only when a reached achievement
 * is not yet cleared. While it is set, a click posts a claim, and a successful claim clears
 * canReceive and switches to the claimed plate, so later clicks only show details.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class office_achievement_object : CommonButton
{
	office_achievement_core office;
	Constains.achievementStruct achievement;
	public office_object_number pointNumber;
	public SpriteRenderer icon;
	public SpriteRenderer checker;
	
	/// <summary>
	/// Indexed by State: element 0 is the complete plate and element 1 is the already-got plate.
	/// </summary>
	public Sprite[] statePlate;
	bool canReceive;
	
	public enum State
	{
		complete,
		alreadyGot
	}

	protected override void Awake()
	{
		base.Awake();
		// An object named "Office" carrying office_achievement_core must exist when the tile
		// wakes.
		office = GameObject.Find("Office").GetComponent<office_achievement_core>();
		checker.enabled = false;
	}
	
	public IEnumerator initAchievementObject(Constains.achievementStruct archiv)
	{
		yield return null;
		achievement = archiv;
		AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("achievement.unity3d", 1);
		icon.sprite = GM.getAssetBundleSprite(ImageAsset, achievement.achieve_id.ToString());
		if(achievement.userPoint >= achievement.targetPoint)
		{
			// Reached achievements with reward type N count as cleared at once, so they never
			// become claimable.
			if(achievement.reward_type.ToUpper() == "N")
			{
				achievement.isClear = true;
			}
			// The progress number is hidden once the target is reached; the plate shows the state
			// instead.
			pointNumber.gameObject.SetActive(false);
			if(achievement.isClear)
			{
				GetComponent<SpriteRenderer>().sprite = statePlate[(int)State.alreadyGot];
			}
			else
			{
				GetComponent<SpriteRenderer>().sprite = statePlate[(int)State.complete];
				canReceive = true;
			}
		}
		else
		{
			// Below the target, the tile shows the floored userPoint / targetPoint ratio times
			// 100.
			pointNumber.setNumberSprite(Mathf.FloorToInt(achievement.userPoint / achievement.targetPoint * 100));
		}
	}
	
	public override IEnumerator buttonFunc()
	{
		yield return null;
		// The panel is filled before any claim, so it updates even if the claim fails.
		office.SetAchievementInformation(achievement);
		if(canReceive)
		{
			yield return StartCoroutine(GM.network(Constains.networkType.archievementPost,new string[]{achievement.achieve_id.ToString()}));
			// On a network error nothing changes, so the tile stays claimable and can be clicked
			// again.
			if(!GM.getNetworkError())
			{
				GM.AM.PlayAudioOnce("SE_SYSTEM_02", false);
				// Events are sent only for IT, GD and AC rewards; other types are claimed without
				// one.
				switch(achievement.reward_type)
				{
				case "IT":
					GM.sendFiveRocksItemEvent(achievement.reward, false);
					break;
				case "GD":
				case "AC":
					GM.sendFiveRocksValueEvent(achievement.reward_type, achievement.name, achievement.reward, false, "Achievement");
					break;
				default:
					break;
				}
				canReceive = false;
				GetComponent<SpriteRenderer>().sprite = statePlate[(int)State.alreadyGot];
			}
		}
	}
	
	
}
