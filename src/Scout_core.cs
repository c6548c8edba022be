using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ##### 설명 #####
// 뽑기 화면에 관련된 전반적인 데이터 흐름이다

public class Scout_core : MonoBehaviour {

	protected GameManager GM;
	// 목록 프리팹
	public GameObject scoutListObjectPrefab;
	// 목록 부모 노드
	public Transform scoutListSet;
	// 스크롤바
	public characterList_barControl barControl;

	// 일반 뽑기 목록
	List<Constains.scoutListStruct> normalScouts;
	// 오디션 목록
	List<Constains.scoutListStruct> auditions;

	// 포인트 충전 팝업 객체
	public GameObject pointChargePopup;

	// Use this for initialization
	IEnumerator Start () {
		
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();

		StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_03", true));

		// 로딩스크린은 GameManager쪽에서 돌리고 있다
		yield return StartCoroutine (GM.network (Constains.networkType.getScoutList, new string[] {}));
		// The list must be fetched first, since initScout reads the downloaded scout list.
		yield return StartCoroutine (initScout ());

		GM.showFiveRocksPlacement("OnScout");

		GM.setLoadingScreen (false);
	}

	// 목록을 만든다
	IEnumerator initScout()
	{
		float height = 180f;

		// 일반 뽑기 목록
		normalScouts = GM.GM.scoutList.FindAll (x=>x.scout_type != "ordered_gacha" && x.scout_type != "box_gacha");
		// 오디션 목록
		auditions = GM.GM.scoutList.FindAll (x=>x.scout_type == "ordered_gacha" || x.scout_type == "box_gacha");

		// The list is built from the full scout list, so normal scouts and auditions share one
		// column in server order.
		for (int i = 0; i < GM.GM.scoutList.Count; i++) {
			GameObject objNode = Instantiate (scoutListObjectPrefab) as GameObject;
			objNode.transform.parent = scoutListSet;
			// Each row sits 180 units below the previous one, so with five entries the last row is
			// 720 units down.
			objNode.transform.position = scoutListSet.position + new Vector3 (0, -i * height, 0);
			yield return StartCoroutine(objNode.GetComponent<Scout_Object_core> ().initScoutObject(GM.GM.scoutList[i]));
		}

		// 왼쪽 목록은 총 개수에 따라 콜라이더 크기를 조절해준다
		scoutListSet.GetComponent<BoxCollider> ().size = new Vector3 (1050f, GM.GM.scoutList.Count * height, 1f);
		// The collider is centred half its height below the parent, so it covers rows from the top
		// down.
		scoutListSet.GetComponent<BoxCollider> ().center = new Vector3 (450f, -(GM.GM.scoutList.Count * height) / 2);
		// 스무스 무브 컨트롤러 조정
		SmoothMove scoutListSM = scoutListSet.GetComponent<SmoothMove> ();
		scoutListSM.limitXStart = scoutListSet.position.x;
		scoutListSM.limitXEnd = scoutListSet.position.x;
		scoutListSM.limitYStart = scoutListSet.position.y;
		// Scrolling up by (count - 1) rows brings the last row to the first row's position; with
		// one entry the range is zero.
		scoutListSM.limitYEnd = scoutListSet.position.y + (GM.GM.scoutList.Count-1) * height;

		// The scroll bar appears only with more than three entries, presumably as many as fit on
		// screen.
		if (GM.GM.scoutList.Count > 3) {
			barControl.initCharacterListBar (scoutListSM.limitYStart, scoutListSM.limitYEnd, "Scout_List");
		} else {
			barControl.gameObject.SetActive (false);
		}
		// Cleared after the list is built so the result scene starts with an empty card buffer.
		GM.GM.Gamedata.newCards= new List<Constains.cardStruct>();
		GM.GM.Gamedata.newCardsIndex = 0;
	}

	// 오디션 시작
	public void selectAudition(bool check)
	{
		Constains.scoutListStruct selected = GM.GM.Gamedata.scoutNow;

		// 뽑기 티켓을 갖고있는지 체크한다. 데이터를 기준으로 판별
		Constains.itemStruct ticket = GM.GM.itemList.Find (x=>x.effect == selected.scout_id);

		// 오디션 횟수
		int checkNumber = selected.number;
		// Any count other than one is forced to 1, so the shortfall checks below always compare
		// against a single-draw cost, even for multi-draws.
		if (checkNumber != 1)
			checkNumber = 1;
		int checkCost = selected.scout_cost * checkNumber;

		// 체크 A - 포인트가 부족한지 확인 - 포인트 부족부터 확인해야한다, 포인트가 뭔지에 따라서 포인트 충전 창을 띄어줘야 하기 때문이다
		if (selected.scout_cost_type == "SC" && GM.GM.User.sc < checkCost && ticket.quantity == 0) {
			// SC shortfall opens the recharge popup only when the item list holds at least one
			// SC-type item; otherwise a plain warning is shown.
			if (GM.GM.itemList.FindAll (x=>x.type=="SC").Count > 0) {
				GameObject obj = Instantiate (pointChargePopup) as GameObject;
				StartCoroutine (obj.GetComponent<CommonPointChargePopup> ().initPointChargePopup (4, "SC"));
			} else {
				GameObject obj2 = Instantiate (GM.popupPrefab) as GameObject;
				obj2.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_4"));
			}
		} else if (selected.scout_cost_type == "AC" && GM.GM.User.amusement_coin < checkCost && ticket.quantity == 0) {
			GameObject obj3 = Instantiate (GM.popupPrefab) as GameObject;
			obj3.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_0"), "common_ac_charge_popup");
		} else if (selected.scout_cost_type == "GD" && GM.GM.User.gold < checkCost && ticket.quantity == 0) {
			GameObject obj4 = Instantiate (GM.popupPrefab) as GameObject;
			obj4.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_1"));
		} else if (selected.scout_cost_type == "AP" && GM.GM.User.ap < checkCost && ticket.quantity == 0) {
			GameObject obj5 = Instantiate (pointChargePopup) as GameObject;
			StartCoroutine (obj5.GetComponent<CommonPointChargePopup> ().initPointChargePopup (1, "AP"));

		} else if (selected.scout_cost_type == "AS" && GM.GM.User.activity_point < checkCost && ticket.quantity == 0) {
			GameObject obj6 = Instantiate (GM.popupPrefab) as GameObject;
			obj6.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_2"));
		} else if (selected.scout_cost_type == "AC" && ticket.quantity == 0 && GM.GM.User.amusement_coin > checkCost && check) {
			GameObject obj3 = Instantiate (GM.popupPrefab) as GameObject;
			obj3.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("audition_4", new string[] {checkCost.ToString(),selected.scout_title}), "scout_audition_checked");
		} else {
			StartCoroutine (StartAudition ());
		}
	}

	// 오디션을 정식으로 시작하는 부분. - 뽑기 버튼을 누르거나, 코인부족 팝업에서 아니요를 눌렀을때 작동
	public IEnumerator StartAudition()
	{
		// The loading screen stays up on success and is left for the loaded scene to clear.
		GM.setLoadingScreen (true);

		Constains.scoutListStruct selected = GM.GM.Gamedata.scoutNow;
		// 뽑기 티켓을 갖고있는지 체크한다. 데이터를 기준으로 판별
		Constains.itemStruct ticket = GM.GM.itemList.Find (x=>x.effect == selected.scout_id);

		// 오디션 시작 시도
		// 단일 뽑기일 경우, 뽑기 티켓 소비를 시도한다
		bool useTicket = false;
		// A ticket is spent only on single draws; multi-draws always go through the currency path,
		// even when tickets are held.
		if (selected.number == 1 && ticket.quantity > 0) {
			yield return StartCoroutine (GM.network (Constains.networkType.postScoutGetCard, new string[] {selected.scout_id, selected.number.ToString (), ticket.item_id.ToString (), selected.number.ToString ()}));
			useTicket = true;
		}
		// 다중 뽑기거나, 뽑기 티켓이 없으면 오디션 시작 전송
		else {
			yield return StartCoroutine (GM.network (Constains.networkType.postScoutGetCard, new string[] {selected.scout_id, selected.number.ToString (), null, null}));
		}
		// 통신이 성공
		if (!GM.getNetworkError ()) {

			// 비용 소비 로그
			// 에러가 없으니까, 비용 사용이 성공했다고 판단하고 소비 로그 쏴버린다
			if (useTicket) {
				GM.sendFiveRocksItemEvent (ticket.shop_item_id, true);
			}else {
				// The logged amount is cost times the real draw count, unlike the check in
				// selectAudition, which used a count of 1.
				GM.sendFiveRocksValueEvent(selected.scout_cost_type, "Scout", selected.scout_cost * selected.number, true, "Audition");
			}

			// 이동
			GM.pushLoadScene("scene_audition");

		} else {
			
			// On a network error the loading screen is hidden here, since no scene change follows
			// to replace it.
			GM.setLoadingScreen (false);
		}
	}
}
