/*
 * Routes a popup button press to the action it names. buttonFunc reads the string menuFunc and
 * calls the matching method on GM or on a scene object found by name. It then destroys the object
 * tagged "Popup". Typed input comes from the CommonPopupCore cached in Awake, so every case that
 * reads popupInputText runs before that destroy. During the tutorial, presses in the build-up
 * popup phases first pass the current phase to the tutorial manager's hit blocker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FiveRocksUnity;

public class CommonPopupButton : CommonButton {
	CommonPopupCore popup;
	/// <summary>
	/// Caches the popup core once; the lookup expects an object tagged "Popup" to exist when this
	/// button wakes.
	/// </summary>
	protected override void Awake(){
		base.Awake ();
		popup = GameObject.FindGameObjectWithTag ("Popup").GetComponent<CommonPopupCore> ();
		buttonSound = true;
	}

	/// <summary>
	/// Runs as a coroutine so some cases can wait on a delay or on another coroutine before the
	/// popup is removed; it yields once more at the end.
	/// </summary>
	public override IEnumerator buttonFunc(){
		if (GM.tutorial) {
			// Only the six level and tier build-up popup phases call setHitBlocker, and they do so
			// before the action runs; other tutorial phases skip it.
			if(GM.TM.nowPhase == tutorialManager.phase.produceLevelBuildUpPopup ||
				GM.TM.nowPhase == tutorialManager.phase.produceLevelBuildUpOKPopup ||
				GM.TM.nowPhase == tutorialManager.phase.produceLevelBuildUpStartPopup ||
				GM.TM.nowPhase == tutorialManager.phase.produceTierBuildUpPopup ||
				GM.TM.nowPhase == tutorialManager.phase.produceTierBuildUpOKPopup ||
				GM.TM.nowPhase == tutorialManager.phase.produceTierBuildUpStartPopup){
				GM.TM.setHitBlocker(GM.TM.nowPhase);

			}
		}

		// A null, "None" or "0" function only closes the popup, without calling anything else.
		if(menuFunc == "None" || menuFunc == "0" || menuFunc == null){
			DestroyObject (GameObject.FindGameObjectWithTag("Popup"));
		}else{
			// Strings that match no case fall through the switch and still reach the destroy
			// below, so an unknown function just closes the popup.
			switch(menuFunc){
				case "forceupdate":
					GM.OpenMarketApplicationPage();
					break;
				case "popLoadScene":
					GM.setRetry(false);
					// Retry is cleared first and the popup stays alive through this half-second
					// wait; the scene is popped after it, and the popup is destroyed after that.
					yield return new WaitForSeconds(0.5f);
					GM.popLoadScene();
					break;
				case "network_Retry":
					GM.setRetry(true);
					break;
				// Closing also switches off GM's network working object, unlike network_Retry,
				// which only sets the retry flag.
				case "network_Close":
					GM.setRetry(false);
					GM.setNetworkWorkingObject(false);
					break;
				case "common_SceneBack":
					GM.popLoadScene();
					break;
				case "common_SceneMove":
					// menuFuncValue holds the scene suffix; for example, "Shop" would push
					// "scene_Shop".
					GM.pushLoadScene("scene_"+menuFuncValue);
					break;
				case "produce_sort":
					GameObject.Find ("Produce").GetComponent<produce_core> ().sortCharacterList ();
					break;
				// The compose cases pass menuFuncValue and the eject cases pass "0"; in both, the
				// plain case passes true as the second argument and the _checked case passes
				// false.
				case "produce_compose":
					GameObject.Find ("Produce").GetComponent<produce_core> ().doComposeOrEject (true, true,menuFuncValue);
					break;
				case "produce_compose_checked":
					GameObject.Find ("Produce").GetComponent<produce_core> ().doComposeOrEject (true, false,menuFuncValue);
					break;
				case "produce_eject":
					GameObject.Find ("Produce").GetComponent<produce_core> ().doComposeOrEject (false, true,"0");
					break;
				case "produce_eject_checked":
					GameObject.Find ("Produce").GetComponent<produce_core> ().doComposeOrEject (false, false,"0");
					break;
				case"office_secretary_sort":
					GameObject.Find ("Office").GetComponent<office_secretary_core> ().sortCharacterList ();
					break;
				case"office_search_recommand":
					GameObject.Find ("Office").GetComponent<office_friend_core> ().doSearchRecommand ();
					break;
				case "office_item_use":
					GameObject.Find ("Shop").GetComponent<shop_core> ().itemUse (menuFuncValue);
					break;
				case "shop_item_purchase":
					// The plain purchase passes true as the second argument; the _checked and gold
					// cases below both pass false.
					GameObject.Find ("Shop").GetComponent<shop_core> ().itemPurchase (menuFuncValue, true);
					break;
				case "shop_item_purchase_checked":
					GameObject.Find ("Shop").GetComponent<shop_core> ().itemPurchase (menuFuncValue, false);
					break;
				case "shop_gold_purchase":
					GameObject.Find ("Shop").GetComponent<shop_core> ().itemPurchase (menuFuncValue, false);
					break;
				case "shop_ac_purchase_coupon":
					// The coupon variant passes true to selectPayItem, the plain one false.
					GM.selectPayItem(menuFuncValue, true);
					break;
				case "shop_ac_purchase":
					GM.selectPayItem(menuFuncValue, false);
					break;
				case "shop_namechange":
					GameObject.Find ("Shop").GetComponent<shop_core> ().nameChange (menuFuncValue, popup.popupInputText);
					break;
				case "shop_event_item_purchase_checked":
					GameObject.Find ("Shop").GetComponent<shop_core> ().eventItemPurchase (menuFuncValue, false);
					break;					

				case "common_point_charge":
					GameObject.Find("NoticeBar").GetComponent<NoticeBar_core>().doPointCharge(menuFuncValue);
					break;
				case "common_point_buy_n_use":
					GameObject.Find("NoticeBar").GetComponent<NoticeBar_core>().doPointBuynUse(menuFuncValue, true);
					break;
				case "common_point_buy_n_use_checked":
					GameObject.Find("NoticeBar").GetComponent<NoticeBar_core>().doPointBuynUse(menuFuncValue, false);
					break;
				case "common_ac_charge_popup":
					// The charge popup coroutine runs to completion before this popup is
					// destroyed.
					yield return StartCoroutine(GameObject.Find("NoticeBar").GetComponent<NoticeBar_core>().showACChargePopup());
					break;
				case "common_ac_charge_popup_ok":
					GameObject.Find("NoticeBar").GetComponent<NoticeBar_core>().acCharge(menuFuncValue, false);
					break;
				case "common_ac_charge_popup_coupon_ok":
					GameObject.Find("NoticeBar").GetComponent<NoticeBar_core>().acCharge(menuFuncValue, true);
					break;
				case "common_ac_charge_popup_coupon":
					GameObject.Find("NoticeBar").GetComponent<NoticeBar_core>().checkCouponUsePopup(menuFuncValue);
					break;
				case "common_move_ac_scene":
					GM.pushLoadScene("scene_Shop_cash");
					break;
				case "common_move_gold_scene":
					GM.pushLoadScene("scene_Shop_gold");
					break;
				case "inputmessage":
					// In the friend office scene the text goes to office_friend_core.SendMessage
					// along with menuFuncValue; in any other scene an object named "Message" with
					// message_core must exist.
					if(Application.loadedLevelName == "scene_Office_friend_main"){
						GameObject.Find ("Office").GetComponent<office_friend_core> ().SendMessage (menuFuncValue, popup.popupInputText);
					}else{
						GameObject.Find("Message").GetComponent<message_core>().checkMessage (popup.popupInputText);
					}
					break;
				case "message_write":
					// The typed text is copied into Gamedata.sendingMessage before the scene push,
					// because the popup that holds it is destroyed right after the switch.
					GM.GM.Gamedata.sendingMessage = popup.popupInputText;
					GM.pushLoadScene("scene_MessageWrite");
					break;
				case "message_delete":
					GameObject.Find("Message").GetComponent<message_core>().deleteMessage (menuFuncValue);
					break;
				case "catchphrasechange":
					GameObject.Find("Office").GetComponent<office_main_core>().changeCatchPhrase (popup.popupInputText);
					break;
				case "searchuser":
					GameObject.Find("Office").GetComponent<office_friend_core>().doSearchFriend (popup.popupInputText);
					break;
				case "unit_sort":
					GameObject.Find("Unit_core").GetComponent<unit_core>().sortCardList();
					break;
				case "inputunitname":
					GameObject.Find("Unit_core").GetComponent<unit_core>().unitNameCheck (menuFuncValue, popup.popupInputText);
					break;
				case "randomunitname":
					// The random-name component sits on the same tagged popup; it is awaited here
					// and then destroyed with the popup.
					yield return StartCoroutine(GameObject.FindGameObjectWithTag("Popup").GetComponent<unit_nameselectPopup>().MakeRandomNameUnit(menuFuncValue));
					break;
				case "vote_do_vote":
					// menuFuncValue must be an integer string here, because int.Parse throws on
					// anything else.
					GameObject.Find("Vote").GetComponent<vote_core>().DoVote (int.Parse(menuFuncValue));
					break;
				case "option_checkpassword":
					// Tabs, carriage returns and newlines are removed and the text is trimmed
					// before the password check.
					GameObject.Find("Option").GetComponent<option_core>().checkPassword (popup.popupInputText.Replace("\t",string.Empty).Replace("\r",string.Empty).Replace("\n",string.Empty).Trim());
					break;


				case "quest_next_stage":
					GameObject.Find("Quest").GetComponent<quest_rare_core>().clearQuest (true);
					break;
				case "quest_play_stage":
					yield return StartCoroutine(GameObject.Find("Quest").GetComponent<quest_rare_core>().startQuest());
					break;
				case "audition_continue":
					GameObject.Find("Select1_button").GetComponent<audition_button>().buttonSelected (true);
					break;

				case "auction_checking":
					auction_bidding_popup apopup;
					// The bid amount is read from the auction bidding component on the tagged
					// popup while it still exists.
					apopup = GameObject.FindGameObjectWithTag("Popup").GetComponent<auction_bidding_popup>();
					GameObject.Find("Auction").GetComponent<auction_core>().checkBidding(apopup.goldAmount);
					break;
				case "auction_bidding":
					GameObject.Find("Auction").GetComponent<auction_core>().doBidding(); 
					break;

				case "quest_game_resume":
					GameObject.Find("game_core").GetComponent<Quest_Game_core>().gameOverResume();
					break;
				case "quest_rare_checked":
					GameObject.Find("Quest").GetComponent<quest_rare_core>().checkStartable(false);
					break;
				case "voiceDownload":
					GameObject.Find("VoiceDownloader_core").GetComponent<voiceAssetDownloader_core>().downloadVoiceAssetBundle(menuFuncValue);
					break;
				case "voiceDelete":
					GameObject.Find("VoiceDownloader_core").GetComponent<voiceAssetDownloader_core>().deleteVoiceAssetBundle(menuFuncValue);
					break;
				case "tutorialSkip":
					// A skip logs both Skip and End events, then sets the phase to end and closes
					// the tutorial script engine.
					FiveRocks.TrackEvent("StartUp", "Tutorial", "Skip", null, 0);
					FiveRocks.TrackEvent ("StartUp", "Tutorial", "End", null, 0);
					GM.TM.nowPhase = tutorialManager.phase.end;
					GM.TM.tutorialScriptEngineObject.GetComponent<tutorialEngineAddon>().closeEngine();
					break;
				case "scout_audition_checked":
					GameObject.Find("Scout").GetComponent<Scout_core>().selectAudition(false);
					break;
				case"inputRhythmDelay":
					GameObject.Find("Option").GetComponent<option_core>().setRhythmDelayText (popup.popupInputText);
					break;

				case "chargeunitmental_normal":
					// Each charge variant calls chargeUnitMental on a different quest core
					// component of the object named "Quest".
					GameObject.Find("Quest").GetComponent<quest_normal_core>().chargeUnitMental();
					break;
				case "chargeunitmental_rare":
					GameObject.Find("Quest").GetComponent<quest_rare_core>().chargeUnitMental();
					break;
				case "chargeunitmental_event":
					GameObject.Find("Quest").GetComponent<quest_event_core>().chargeUnitMental();
					break;

				case "scout_result_eject_checked":
					GameObject.Find ("Scout").GetComponent<Scout_result_core> ().checkEjectCard (false);
					break;
				case "produce_compose_tier_money":
					GameObject.Find("Produce").GetComponent<produce_core>().doComposeTierPrism();
					break;
				case "produce_compose_tier_money_OK":
					GameObject.Find("Produce").GetComponent<produce_core>().doComposeTierPrismDo();
					break;
				case "produce_buildup_checked":
					GameObject.Find("Produce").GetComponent<produce_core>().CheckCardLVTire(false);
					break;
			}
			// Runs after every named case, once any awaited coroutine has finished, so the popup
			// is destroyed whichever action ran.
			DestroyObject (GameObject.FindGameObjectWithTag("Popup"));
		}
		yield return null;
	}
	
}
