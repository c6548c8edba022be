/*
 * Drives the event quest screen. Start loads asset bundles, builds a local unit dictionary, fills
 * up to three unit slots, then fetches the event results and lays out one ranking row per user.
 * Selecting a unit goes straight through checkStartable into startQuest, which either plays the
 * event stage or shows popups about using an item. quest_event_top reads isEnd to decide whether
 * to run its timers, sets isEnd when its countdown ends and calls resetEventQuest to rebuild the
 * ranking. quest_button calls changeWindows, unselectUnitMember and startQuest here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class quest_event_core : MonoBehaviour
{
    GameManager GM;
    [SerializeField]
    public quest_event_top questTop;

    [SerializeField]
    public Transform partySpot;
    [SerializeField]
    public Transform unitSpot;

    /* Prefab */
    [SerializeField]
    public GameObject partyObjectPrefab;
    [SerializeField]
    public quest_unit_object[] unitObjects;

    /* Button */
    [SerializeField]
    public GameObject backScreenMask;
    [SerializeField]
    public GameObject startGameButton;
    [SerializeField]
    public GameObject eventRewardButton;
    [SerializeField]
    public GameObject rankingButton;
    [SerializeField]
    public GameObject cancelButton;

    /* Variable */
    Vector3 listOriginPosition;
    
    int nowSelectUnit;
    int nowSelectMember;

    /// <summary>
    /// This dictionary is keyed like the game data's UnitList, and each value's unit_pos gives its
    /// 1-based slot in unitObjects.
    /// </summary>
    Dictionary<int, Constains.unitStruct> unitList;
    /// <summary>
    /// These are the ranking rows created by initEventQuest. resetEventQuest destroys and clears
    /// them before new rows are built.
    /// </summary>
    List<GameObject> userRankList;
    
    /// <summary>
    /// This is copied from the fetched event data in initEventQuest and is also set to true by
    /// quest_event_top when its countdown reaches zero. Once it is set, checkStartable shows the
    /// end popup instead of starting.
    /// </summary>
    [HideInInspector]
    public bool isEnd = false;

    void Awake()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        // The mask is tinted to half opacity once here. setScreenMask only toggles its renderer
        // and collider.
        backScreenMask.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        // This is captured before any window change moves partySpot. setItemObjectPosition lays
        // rows out from this point.
        listOriginPosition = partySpot.position;
        isEnd = false;
    }

    IEnumerator Start()
    {
        StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_01", true));
        // Bundles load in sequence before anything needs them. Rank rows read charicon, and the
        // top panel reads questbanner and musicalbum.
        yield return StartCoroutine(GM.loadAssetBundle("musicalbum.unity3d"));
        yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));
        yield return StartCoroutine(GM.loadAssetBundle("questbanner.unity3d"));

        unitList = new Dictionary<int, Constains.unitStruct>();
        userRankList = new List<GameObject>();

        nowSelectUnit = 0;

        foreach (int unitKey in GM.GM.UnitList.Keys)
        {
            Constains.unitStruct nodeSt = new Constains.unitStruct(GM.GM.UnitList[unitKey]);
            // A unit_pos of 0 is replaced by the key. For example, key 2 with no position lands in
            // slot 2, which is unitObjects[1].
            if (nodeSt.unit_pos == 0)
                nodeSt.unit_pos = unitKey;
            unitList.Add(unitKey, nodeSt);
        }

        yield return StartCoroutine(initUnit());
        yield return StartCoroutine(initEventQuest());

        GM.showFiveRocksPlacement("OnStageEvent");

        GM.setLoadingScreen(false);
    }

    IEnumerator initUnit()
    {
        // This marks which of the three slots received a unit. Only keys 1 to 3 are read, and
        // unit_pos must be 1 to 3 to index the arrays.
        int[] initUnitList = new int[3];

        for (int i = 0; i < 3; i++)
        {
            if (unitList.ContainsKey(i + 1))
            {
                yield return StartCoroutine(unitObjects[unitList[i + 1].unit_pos - 1].initUnitObject(unitList[i + 1]));
                initUnitList[unitList[i + 1].unit_pos - 1] = 1;
            }
        }

        for (int i = 0; i < 3; i++)
        {
            if (initUnitList[i] == 0)
                unitObjects[i].gameObject.SetActive(false);
        }
    }

    IEnumerator initEventQuest()
    {
        // This fetches the results for eventQuestID. isEnd and everything below read nowEventQuest
        // after this call.
        yield return StartCoroutine( GM.network(Constains.networkType.postQuestEventResultAll, new string[] { GM.GM.Gamedata.eventQuestID.ToString()}));

        // isEnd must be set before initEventTop, which only starts its countdown timers when the
        // quest has not ended.
        this.isEnd = GM.GM.Gamedata.nowEventQuest.isEnd;

        yield return StartCoroutine(questTop.initEventTop());

        List<Constains.questUserStruct> userList = GM.GM.Gamedata.nowEventQuest.userList;
        for (int i = 0; i < userList.Count; i++)
        {
            GameObject member = Instantiate(partyObjectPrefab) as GameObject;
            member.transform.parent = this.partySpot;
            // This adds partySpot's current displacement from its starting position, so rows line
            // up even if the list was moved before a refresh.
            member.transform.position = setItemObjectPosition(i) + (Vector2)(this.partySpot.position - listOriginPosition);
            this.userRankList.Add(member);
            yield return StartCoroutine(member.GetComponent<quest_event_rankObject>().initPartyObject(userList[i], i));
        }

        // Up to 12 rows need no change. Beyond that, the collider and scroll limits grow with the
        // row count. With 20 users, Count / 4 gives 5 rows: the collider height is 625, the center
        // y is -312 and limitYEnd is limitYStart + 500, clamped to 0..30000. Both X limits are
        // -540, so the list moves only vertically.
        if (userList.Count > 12)
        {
            this.partySpot.transform.GetComponent<BoxCollider>().size = new Vector3(1100, Mathf.FloorToInt(userList.Count / 4) * 125, 1);
            this.partySpot.transform.GetComponent<BoxCollider>().center = new Vector3(530, -(Mathf.FloorToInt(userList.Count / 4) * 125) / 2,0);
            this.partySpot.transform.GetComponent<SmoothMove>().limitXStart =-540;
            this.partySpot.transform.GetComponent<SmoothMove>().limitXEnd = -540;
            this.partySpot.transform.GetComponent<SmoothMove>().limitYStart = this.partySpot.transform.position.y;
            this.partySpot.transform.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(partySpot.transform.GetComponent<SmoothMove>().limitYStart + ((Mathf.FloorToInt(userList.Count / 4) - 1) * 125), 0, 30000f);
        }

        // An ended event sets eventEndChecked, calls SetOption(false) and shows a score-and-rank
        // popup with the common_SceneBack callback key. Its cancel button is hidden.
        if (isEnd)
        {
            GM.GM.Gamedata.eventEndChecked = true;
            GM.SetOption(false);
            GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
            popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_8", new string[] { GM.GM.Gamedata.nowEventQuest.score.ToString(), GM.GM.Gamedata.nowEventQuest.myRank.ranking.ToString() }), "common_SceneBack");
            popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
        }
    }

    public void resetEventQuest(bool real_time)
    {
        // Only a true argument does anything: the timers stop, old rows are destroyed, and
        // initEventQuest fetches and rebuilds. quest_event_top passes false when the refresh time
        // has already passed, and that leaves the screen unchanged.
        if (real_time)
        {
            questTop.resetTime();
            foreach (GameObject rankingObject in this.userRankList)
            {
                GameObject.Destroy(rankingObject);
            }
            this.userRankList.Clear();

            StartCoroutine(this.initEventQuest());
        }
    }

    /// <summary>
    /// Rows are laid out in four columns 270 apart, with rows 115 apart going down. For i = 5, that
    /// is column 1 and row 1, giving origin.x + 270 and origin.y - 115, with the origin floored to
    /// whole units.
    /// </summary>
    Vector2 setItemObjectPosition(int i)
    {
        int y = 0;
        int x = 0;

        x = Mathf.FloorToInt(listOriginPosition.x) + ((i % 4) * 270);
        y = Mathf.FloorToInt(listOriginPosition.y) - (Mathf.FloorToInt(i / 4) * 115);

        return new Vector2(x, y);
    }

    /// <summary>
    /// unitNumber is compared with unit_id: the slot holding that unit is highlighted, and every
    /// other slot is cleared. startQuest later indexes unitList with this value, so it must also be
    /// a key of unitList.
    /// </summary>
    public void selectUnit(int unitNumber)
    {
        nowSelectUnit = unitNumber;

        for (int i = 0; i < 3; i++)
        {
            if (unitList.ContainsKey(i+1))
            {
                if (unitNumber == unitList[i + 1].unit_id)
                {
                    unitObjects[unitList[i + 1].unit_pos - 1].setSelect(true);
                }
                else
                {
                    unitObjects[unitList[i + 1].unit_pos - 1].setSelect(false);
                }
            }
            else
            {
                unitObjects[i].setSelect(false);
            }
        }

        StartCoroutine(checkStartable());
    }

    public IEnumerator checkStartable()
    {
        // Both buttons ignore clicks until the 0.2 second wait at the end, which matches the tween
        // time below.
        startGameButton.GetComponent<BoxCollider>().enabled = false;
        rankingButton.GetComponent<BoxCollider>().enabled = false;

        // Nothing starts when no unit is selected (0) or when the event has ended.
        if (nowSelectUnit != 0 && !this.isEnd)
        {
            yield return StartCoroutine(startQuest());
        }

        if (this.isEnd)
        {
            GM.GM.Gamedata.eventEndChecked = true;
            GM.SetOption(false);
            GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
            popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questRare_8", new string[] { GM.GM.Gamedata.nowEventQuest.score.ToString(), GM.GM.Gamedata.nowEventQuest.myRank.ranking.ToString()}), "common_SceneBack");
            popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);

            iTween.MoveTo(this.startGameButton, new Vector3(-20, -380, -101), 0.2f);
            iTween.MoveTo(this.rankingButton, new Vector3(-20, -380, -101), 0.2f);
        }

        yield return new WaitForSeconds(0.2f);
        startGameButton.GetComponent<BoxCollider>().enabled = true;
        rankingButton.GetComponent<BoxCollider>().enabled = true;
    }

    public void selectUnitMember(int memberNumber)
    {
        nowSelectMember = memberNumber;
        // The member is kept locally and in the game data as now_select_card. unselectUnitMember
        // resets both to 0.
        GM.GM.Gamedata.now_select_card = memberNumber;
        setScreenMask(true);
    }

    public void unselectUnitMember()
    {
        // All three slots are cleared, including hidden ones, before the mask goes off.
        for(int i=0; i<3; i++)
        {
            unitObjects[i].unselectUnitMember();
        }
        setScreenMask(false);
        nowSelectMember = 0;
        GM.GM.Gamedata.now_select_card = 0;
    }

    public void setScreenMask(bool onoff)
    {
        if (onoff)
        {
            backScreenMask.GetComponent<SpriteRenderer>().enabled = true;
            backScreenMask.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            backScreenMask.GetComponent<SpriteRenderer>().enabled = false;
            backScreenMask.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public IEnumerator changeWindows(bool onoff)
    {
        // The coroutine waits one frame before moving anything.
        yield return 0;
        GM.setLoadingScreen(true);
        // true shows the unit view: units move to x 0, the ranking list moves to x 1000, cancel
        // becomes back and the ranking button goes to y -280. false slides the list in at x -540
        // and units out to 1500, and cancel becomes quest_list_back, so quest_button calls back
        // here with true.
        if (onoff)
        {
            this.unitSpot.position = new Vector3(0, unitSpot.position.y);
            this.partySpot.position = new Vector3(1000, partySpot.position.y);
            this.cancelButton.GetComponent<quest_button>().menuFunc = "back";
            this.rankingButton.transform.position = new Vector3(rankingButton.transform.position.x, -280, -101);
        }
        else
        {
            this.unitSpot.position = new Vector3(1500, unitSpot.position.y);
            this.partySpot.position = new Vector3(-540, partySpot.position.y);
            this.cancelButton.GetComponent<quest_button>().menuFunc = "quest_list_back";
            this.rankingButton.transform.position = new Vector3(rankingButton.transform.position.x, -380, -101);
        }
        GM.setLoadingScreen(false);
    }

    public IEnumerator startQuest()
    {
        // The selected unit's slot is found through unit_pos, as in initUnit, and its
        // checkUnitMental result decides between playing and the item popups.
        if (unitObjects[unitList[nowSelectUnit].unit_pos - 1].checkUnitMental())
        {
            yield return StartCoroutine( GM.network(Constains.networkType.postQuestPlayEvent, new string[] { nowSelectUnit.ToString() }));  
            // The game scene loads only if the play request reported no network error. Otherwise
            // the screen stays as it is.
            if (!GM.getNetworkError())
            {
                GM.GM.Gamedata.isAuto = false;
                GM.GM.Gamedata.now_select_unit = nowSelectUnit;
                GM.loadScene("scene_Quest_Game");
            }
        }
        else
        {
            // With a quantity below 1, only a warning is shown. Otherwise, the popup carries the
            // chargeunitmental_event callback key.
            Constains.itemStruct itemSt = GM.GM.itemList.Find(x => x.type == "MT");

            if (itemSt.quantity < 1)
            {
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questNormal_6"));
            }
            else
            {
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questNormal_4"), "chargeunitmental_event");
            }
        }
    }

    public void chargeUnitMental()
    {
        StartCoroutine(dochargeUnitMental());
    }

    IEnumerator dochargeUnitMental()
    {
        yield return null;
        Constains.itemStruct itemSt = GM.GM.itemList.Find(x => x.type == "MT");

        // This uses the first item of type MT on the selected unit. On success, initUnit redraws
        // the slots and then a confirmation popup is shown.
        yield return StartCoroutine( GM.network(Constains.networkType.postUseItem, new string[] { itemSt.item_id.ToString(), nowSelectUnit.ToString() }));
        if (!GM.getNetworkError())
        {
            GM.sendFiveRocksItemEvent(itemSt.shop_item_id, true);
            yield return StartCoroutine(initUnit());
            GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
            popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("questNormal_5"));
        }
    }
}
