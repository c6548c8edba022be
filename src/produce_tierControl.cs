/*
 * Draws a row of tier pips: setTierObject destroys the previous row, then creates maxTierNum pips
 * 23.5 units apart from the tierPoint position captured in Awake. The first tierNum pips get
 * tierSprite and the rest tierBackSprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class produce_tierControl : MonoBehaviour
{
    public Sprite tierSprite;
    public Sprite tierBackSprite;

    public GameObject tierPrefab;
    public Transform tierPoint;

    private Vector3 originPosition;
    private List<GameObject> tierList;

    private void Awake()
    {
        originPosition = tierPoint.position;

        tierList = new List<GameObject>();
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void setTierObject(int tierNum, int maxTierNum)
    {
        GameObject tempObj;

        if (tierList.Count > 0)
        {
            foreach (GameObject tier in tierList)
            {
                Destroy(tier);
            }
        }

        for (int i=0; i<maxTierNum; i++)
        {
            tempObj = Instantiate(tierPrefab) as GameObject;
            tempObj.transform.parent = tierPoint;
            // For tier 2 of 5, pips sit at 0, 23.5, 47, 70.5 and 94, and the first two are filled.
            tempObj.transform.position = originPosition + new Vector3(i * 23.5f, 0);
            tierList.Add(tempObj);

            if (i < tierNum)
            {
                tempObj.GetComponent<SpriteRenderer>().sprite = tierSprite;
            }
            else
            {
                tempObj.GetComponent<SpriteRenderer>().sprite = tierBackSprite;
            }
        }

    }
}
