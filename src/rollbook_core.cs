/*
 * Builds a 28-slot attendance stamp board. Awake records the positions of 28 scene objects named 1
 * to 28. Start waits for two asset bundles, places stamps for days with reward entries and for
 * plain past days, hides the loading screen, then animates today's stamp before enabling the
 * collider. Each stamp is a StampPrefab instance under rollbookList, set up by rollbook_object at
 * the listPosition entry for its day minus one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rollbook_core : MonoBehaviour
{
    private GameManager GM;

    public Transform rollbookList; 

    public TextMesh titleText;
    public TextMesh monthText;
    public TextMesh basicDesc;
    public TextMesh detailDesc;

    public GameObject StampPrefab;

    private List<Vector3> listPosition;

    void Awake()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        // The collider stays off until today's stamp has finished animating in Start.
        GetComponent<BoxCollider>().enabled = false;

        listPosition = new List<Vector3>();
        for(int i=0;i<28;i++)
        {
            // Slot i holds the position of the object named i+1, so day n uses listPosition[n-1].
            listPosition.Add(GameObject.Find((i+1).ToString()).transform.position);
        }
    }
    
	IEnumerator Start ()
    {
        // rollbook_object reads sprites from both bundles, so they must load before any stamp is
        // made.
        yield return StartCoroutine(GM.loadAssetBundle("shopitem.unity3d"));
        yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));


        yield return StartCoroutine(InitRollBook());
        
			GM.setLoadingScreen(false);

        yield return StartCoroutine(InitTodayAttend());
        
        GetComponent<BoxCollider>().enabled = true;
    }

    IEnumerator InitRollBook()
    {
        yield return null;

        monthText.text = StringManager.getString("rollbook_0", GM.GM.AttendanceInfo.month.ToString());
        basicDesc.text = StringManager.getString("rollbook_1");
        detailDesc.text = StringManager.getString("rollbook_2");

        // Each AttendList entry is placed at its own count, not at i. The i < 28 check limits how
        // many entries are drawn, not which day they land on.
        for (int i = 0; i < GM.GM.AttendList.Count; i++)
        {
            if (i < 28)
            {
                GameObject item = Instantiate(StampPrefab) as GameObject;
                item.name = "item" + GM.GM.AttendList[i].count;
                item.transform.parent = rollbookList;

                yield return StartCoroutine(item.GetComponent<rollbook_object>().InitItem(listPosition[GM.GM.AttendList[i].count-1], GM.GM.AttendList[i], false));
            }
        }

        // Days 1 to count-1 that have no reward entry get a plain stamp, so a count of 5 checks
        // days 1 to 4. The Contains test on the Find result decides whether a day has an entry.
        for (int i = 0; i < GM.GM.AttendanceInfo.count-1; i++)
        {
            if (i < 28)
            {
                if (GM.GM.AttendList.Contains(GM.GM.AttendList.Find(x => x.count == i+1)) == false)
                {
                    GameObject attend = Instantiate(StampPrefab) as GameObject;
                    attend.transform.parent = rollbookList;
                    attend.name = "attend" + (i + 1);

                    yield return StartCoroutine(attend.GetComponent<rollbook_object>().InitAttend(listPosition[i], i + 1, false));
                }
            }
        }
    }

    IEnumerator InitTodayAttend()
    {
        // Today's stamp is drawn only while count is at most 28, the last slot.
        if (GM.GM.AttendanceInfo.count <= 28)
        {
            // A day with a reward entry uses InitItem with the attendance info itself, and any
            // other day gets a plain stamp. Both pass today as true for the entrance animation.
            if (GM.GM.AttendList.Contains(GM.GM.AttendList.Find(x => x.count == GM.GM.AttendanceInfo.count)))
            {
                GameObject today = Instantiate(StampPrefab) as GameObject;
                today.transform.parent = rollbookList;
                today.name = "today";
					yield return StartCoroutine(today.GetComponent<rollbook_object>().InitItem(listPosition[GM.GM.AttendanceInfo.count-1], GM.GM.AttendanceInfo, true));
            }
            else
            {
                GameObject today = Instantiate(StampPrefab) as GameObject;
                today.transform.parent = rollbookList;
                today.name = "today";
					yield return StartCoroutine(today.GetComponent<rollbook_object>().InitAttend(listPosition[GM.GM.AttendanceInfo.count-1], GM.GM.AttendanceInfo.count, true));

            }


        }
    }
}
