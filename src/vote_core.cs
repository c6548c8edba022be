/*
 * Drives the vote screen. Start finds the GameManager, records the list's home position and waits
 * for InitVote before hiding the loading screen. InitVote fetches the vote list, fills the texts,
 * starts both countdowns if voting is still open and lays out one vote_object per item, seven to a
 * row. A clicked tile calls showVotePopup, which remembers the item, and the popup's amount leads
 * to DoVote, which checks points and posts the vote. When either countdown reaches zero, ResetVote
 * stops the timers and clears the list, and InitVote runs again.
 */
using System;
using System.Collections;
using UnityEngine;

public class vote_core : MonoBehaviour
{
    //매니저
    private GameManager GM;
    // 다른 오브젝트
    public Transform listSpot;
    public GameObject votePrefab;
    // 배경, 텍스트
    public TextMesh voteTitle;
    public TextMesh voteDesc;
    public TextMesh usablePointDesc;
    public TextMesh usablePoint;
    public TextMesh usedPointDesc;
    public TextMesh usedPointValue;
    public TextMesh remainTimeDesc;
    public TextMesh remainTime;
    public TextMesh refreshTimeDesc;
    public TextMesh refreshTime;
    // 팝업 관련
    public GameObject votePopupPrefab;
    // val
    Vector3 originPos;
    /// <summary>
    /// Total points spent: computed from the vote data at load, raised after each successful vote
    /// and zeroed by ResetVote.
    /// </summary>
    private int usedPoint;
    /// <summary>
    /// The item last opened by showVotePopup; DoVote and DoVoteEnum read it, so the popup must have
    /// been shown first.
    /// </summary>
    private Constains.voteItem voteCard;

    IEnumerator Start()
    {
        this.GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        // ResetVote restores this position, since scrolling moves listSpot.
        this.originPos = listSpot.position;

        yield return StartCoroutine(InitVote());
      
        this.GM.showFiveRocksPlacement("OnVote");
 

        this.GM.setLoadingScreen(false);
    }
    private IEnumerator InitVote()
    {
        // Everything below reads GM.GM.voteinfo, and all setup is skipped if the request reports
        // an error.
        yield return StartCoroutine(this.GM.network(Constains.networkType.getVoteList, null));
        if (!this.GM.getNetworkError())
        {
            this.usedPoint = MyTotalUsedPoint();

            // An ended vote shows a fixed message and a warning popup and starts no timers.
            if (this.GM.GM.voteinfo.is_end)
            {
                voteDesc.text = CommonFunc.wrapLine(this.voteDesc.gameObject, StringManager.getString("vote_0"), 450, false, 1f);
                GameObject popupObject = Instantiate(this.GM.popupPrefab) as GameObject;
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("vote_1"));
            }
            else
            {
                voteDesc.text = CommonFunc.wrapLine(this.voteDesc.gameObject, this.GM.GM.voteinfo.vote_description, 450, false, 1f);
                // Started by name so ResetVote can stop them by name.
                StartCoroutine("CalculateTime");
                StartCoroutine("TickingRefreshTime");
            }

            // The format groups thousands: 1234567 shows as "1,234,567" and 0 as "0".
            usablePoint.text = string.Format("{0:###,###,###,##0}", GM.GM.User.activity_point);

            for (int i = 0; i < this.GM.GM.voteinfo.voteitems.Count; i++)
            {
                GameObject copyObj = Instantiate(this.votePrefab) as GameObject;
                // Tiles are named from 1.
                copyObj.transform.name = (i + 1).ToString();
                copyObj.transform.parent = this.listSpot;
                copyObj.transform.position = this.setVoteObjectPosition(i);

                copyObj.GetComponent<vote_object>().initVoteObject(this.GM.GM.voteinfo.voteitems[i]);
            }

            if (this.GM.GM.voteinfo.voteitems.Count > 7)
            {
                // Count/7 is integer division before FloorToInt. Example: 15 items give 2, so 3
                // rows, a collider height of 840 centred at -420, and a scroll limit 580 below the
                // start.
                listSpot.GetComponent<BoxCollider>().size = new Vector3(1080, (Mathf.FloorToInt(this.GM.GM.voteinfo.voteitems.Count / 7) + 1) * 280);
                listSpot.GetComponent<BoxCollider>().center = new Vector3(520, -(Mathf.FloorToInt(this.GM.GM.voteinfo.voteitems.Count / 7) + 1) * 280 / 2, 0);
                listSpot.GetComponent<SmoothMove>().limitXStart = listSpot.transform.position.x;
                listSpot.GetComponent<SmoothMove>().limitXEnd = listSpot.transform.position.x;
                listSpot.GetComponent<SmoothMove>().limitYStart = listSpot.transform.position.y;
                listSpot.GetComponent<SmoothMove>().limitYEnd = listSpot.transform.position.y + Mathf.Clamp(Mathf.FloorToInt(this.GM.GM.voteinfo.voteitems.Count / 7) * 290, 0, 10000);
            }
        }
    }
    private void ResetVote()
    {
        this.usedPoint = 0;
        try  // 타이머 초기화
        {
            StopCoroutine("TickingRefreshTime"); 
            StopCoroutine("CalculateTime"); 
        } catch{}
        // Destroys every tile under listSpot before a reload.
        foreach (Transform child in listSpot.transform) // 기존 오브젝트 삭제
            try { Destroy(child.gameObject); } catch{}
        listSpot.transform.position = originPos; // 혹시 몰라 원래 위치로 초기화
    }

    public void showVotePopup(Constains.voteItem item)
    {
        this.voteCard = item;
        GameObject popup = Instantiate(this.votePopupPrefab) as GameObject; // 투표 선택 팝업뜨움
        popup.GetComponent<vote_select_popup>().initVoteSelectPopup(item);
    }

    public void DoVote(int amount)
    {
        // The cost is price times amount; for example, price 10 with amount 100 needs 1000
        // activity points.
        if (GM.GM.User.activity_point < this.voteCard.vote_price * amount)
        {
            GameObject popupObject = Instantiate(this.GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("vote_3"));
        }
        else StartCoroutine(DoVoteEnum(amount));
    }

    public IEnumerator DoVoteEnum(int amount)
    {
        // Sends the vote ID, card ID and amount as strings.
        yield return StartCoroutine(this.GM.network(Constains.networkType.postVote, new string[]{ GM.GM.voteinfo.vote_id.ToString(), this.voteCard.card_id.ToString(), amount.ToString(), }));
        if (!GM.getNetworkError())
        {
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("vote_4"));
            // Reports the total points spent as an analytics value event.
            GM.sendFiveRocksValueEvent("IP", "Poll", this.voteCard.vote_price * amount, true, null);

            // Adds GM.GM.voteinfo.vote_price once per successful request.
            this.usedPoint += GM.GM.voteinfo.vote_price;
            usablePoint.text = string.Format("{0:###,###,###,##0}", GM.GM.User.activity_point);
        }
    }

    public int MyTotalUsedPoint() // 총 투표 금액 계산
    {
        int sum = 0;
        for (int i = 0; i < GM.GM.voteinfo.voteitems.Count; i++)
		{
		    // Example: user_vote counts of 3 and 2 at price 10 sum to 50.
		    sum += GM.GM.voteinfo.voteitems[i].user_vote * GM.GM.voteinfo.vote_price;
		}
        return sum;
    }

    private Vector3 setVoteObjectPosition(int i)
    {
        // Seven columns 150 apart, rows 270 down, at z -1. Example: i 9 is column 2, row 1, giving
        // x plus 300 and y minus 270.
        int x = (int)this.listSpot.transform.position.x + (i % 7 * 150);
        int y = (int)this.listSpot.transform.position.y - Mathf.FloorToInt(i / 7) * 270;

        return new Vector3(x, y, -1);
    }

    private IEnumerator CalculateTime()
    {
        long millisecond = GM.GM.voteinfo.end_time - CommonFunc.GetCurrentUnixTimestampMillis();

        System.TimeSpan time = TimeSpan.FromMilliseconds(millisecond);

        // With a day or more left, only the day count is shown once and no reload follows.
        if ((time.Days > 0))
        {
            remainTime.text = StringManager.getString("vote_5", new string[]{time.Days.ToString()});
        }
        else
        {
            if (millisecond < 0)
            {
                millisecond = 0;
            }
            // Recomputes the time from the clock each second, minus 1000 ms, and shows hours,
            // minutes and seconds. It exits after displaying 00:00:00.
            while (millisecond >= 0)
            {
                millisecond = GM.GM.voteinfo.end_time - CommonFunc.GetCurrentUnixTimestampMillis();
                millisecond -= 1000;
                
                if (millisecond < 0) 
                {
                    millisecond = 0;
                }

                time = TimeSpan.FromMilliseconds(millisecond);
                remainTime.text = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
                yield return new WaitForSeconds(1f);
                if (millisecond == 0)
                {
                    break;
                }
            }

            // When the vote ends, the list is cleared and reloaded.
            ResetVote();
            StartCoroutine(InitVote()); // 혼자서 끝나면 갱신하기
        }
    }

    private IEnumerator TickingRefreshTime()
    {
        long millisecond = GM.GM.voteinfo.next_refresh_time - CommonFunc.GetCurrentUnixTimestampMillis();

        // If the refresh time has already passed, nothing is shown or reloaded.
        if (millisecond > 0)
        {
            while (true)
            {
                millisecond = GM.GM.voteinfo.next_refresh_time - CommonFunc.GetCurrentUnixTimestampMillis();
                millisecond -= 1000;

                if (millisecond <= 0)
                {
                    millisecond = 0;
                }

                TimeSpan time = TimeSpan.FromMilliseconds(millisecond);
                // Formatted like the end countdown, one second lower than the raw difference.
                refreshTime.text = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);

                if (millisecond == 0)
                {
                    break;
                }
                
                yield return new WaitForSeconds(1f);
            }

            // Waits 2 seconds after reaching zero before reloading.
            yield return new WaitForSeconds(2f); // 서버 딜레이 때문에 2초 대기
            ResetVote();
            StartCoroutine(InitVote()); // 갱신 요청
        }
    }
}
