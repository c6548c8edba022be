/*
 * Builds and manages the costume slot list for one character. initCostumeList gathers that
 * character's card tree entries in card_id order and, for each entry, reuses a child of
 * costumeListSpot named after the entry's last two characters or creates a new slot in a
 * three-column grid. It hands each slot its card tree and costume data, initializes the slots one
 * after another, and marks the current card's slot as selected. Created slots are tracked in
 * specialCostumeList and specialCostumeCount, which also size the scroll area once there are more
 * than three. resetCostume must run before building for another character, or the count and lists
 * keep growing, and selectCostume, reached from a slot's click, updates produce_core and reloads
 * the character.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class produce_costume_core : MonoBehaviour
{
    public GameObject costumeObjectPrefab;
    public GameObject[] costumeTexts;

    public Transform costumeListSpot;
    public characterList_barControl costumeListBar;

    /// <summary>
    /// Every slot that received data in the current build, reused and created alike, in card_id
    /// order; selectCostume and resetCostume walk this list.
    /// </summary>
    private List<GameObject> costumeObjList;
    /// <summary>
    /// Names of the slots this class instantiated; resetCostume destroys exactly these by looking
    /// each name up under costumeListSpot.
    /// </summary>
    private List<string> specialCostumeList;
    /// <summary>
    /// Number of slots created since the last reset; slot n goes to column n % 3 and row n / 3, and
    /// a value above 3 turns scrolling on.
    /// </summary>
    [HideInInspector] public int specialCostumeCount;
    private List<Constains.cardtreeStruct> cardTree;
    private List<Constains.costumeStruct> costumes;
    private GameManager GM;
    private produce_core produce;
    /// <summary>
    /// Origin of the created-slot grid, 378 units below costumeListSpot, captured once in Awake so
    /// later movement of the list spot does not shift it.
    /// </summary>
    private Vector3 costumeSpotPos;
    /// <summary>
    /// Raised for the whole of selectCostume; a call arriving while it is set ends at once without
    /// doing anything.
    /// </summary>
    private bool functionWorking;   //가능한 작업인가 체크


    private void Awake()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        produce = GameObject.Find("Produce").GetComponent<produce_core>();

        costumeObjList = new List<GameObject>();
        specialCostumeList = new List<string>();

        // The sprite in costumeTexts[3] stays hidden until at least one slot has been created.
        costumeTexts[3].GetComponent<SpriteRenderer>().enabled = false;
        costumeSpotPos = new Vector3(costumeListSpot.position.x, costumeListSpot.position.y - 378);
        specialCostumeCount = 0;

    }

    public IEnumerator initCostumeList(string characterID)
    {
        costumes = GM.GM.costumeList;
        cardTree = GM.GM.cardtreeList.FindAll(delegate (Constains.cardtreeStruct x) { return x.character_id == characterID; });  //코스튬 리스트 찾기 
        // Sorting by card_id makes the creation order, and so each created slot's grid cell,
        // follow that order.
        cardTree.Sort(delegate(Constains.cardtreeStruct card1, Constains.cardtreeStruct card2) { return card1.card_id.CompareTo(card2.card_id); });

        // Slot name of the card currently shown, the last two characters of its id, e.g. 1203
        // gives "03"; the id needs at least two digits or Substring throws.
        string cardID = produce.currentCardID.ToString().Substring(produce.currentCardID.ToString().Length - 2);

        for (int i = 0; i < cardTree.Count; i++)    //코스튬 즉, 카드 트리 만큼 돌림.
        {
            string costumeID = cardTree[i].card_id.Substring(cardTree[i].card_id.Length - 2);
            GameObject costumeObj;
            // An existing child with that two-character name is reused; GameObject.Find then
            // searches the whole scene for an active object with that name, not only the children.
            if (costumeListSpot.FindChild(costumeID))
            {
                costumeObj = GameObject.Find(costumeID);
            }
            else
            {
                costumeObj = Instantiate(costumeObjectPrefab) as GameObject;
                costumeObj.name = costumeID;
                costumeObj.transform.parent = costumeListSpot;
                // Three columns 125 apart and rows 126 apart going down, e.g. with a count of 4
                // the slot lands in column 1, row 1, at +125 x and -126 y from the origin, at z
                // -1.
                costumeObj.transform.position = new Vector3(costumeSpotPos.x + Mathf.FloorToInt(specialCostumeCount % 3) * 125,
                                                            costumeSpotPos.y + Mathf.FloorToInt(specialCostumeCount / 3) * -126,
                                                            -1);

                specialCostumeCount++;
                specialCostumeList.Add(costumeID);

                if (costumeTexts[3].GetComponent<SpriteRenderer>().enabled == false)
                {
                    costumeTexts[3].GetComponent<SpriteRenderer>().enabled = true;
                }
            }

            costumeObj.GetComponent<produce_costume_object>().setCardTreeData(cardTree[i]);

            // When a costume entry shares this card_id it is passed to the slot; otherwise the
            // slot keeps a costume card_id of "0", which initCostumeObject draws half transparent
            // with canChange false.
            if (costumes.Contains(costumes.Find(delegate(Constains.costumeStruct x) { return x.card_id == cardTree[i].card_id; })))   //코스튬 전체 리스트 내에 해당 카드 트리가 있는가
            {
                costumeObj.GetComponent<produce_costume_object>().setCostumeData(costumes.Find(delegate(Constains.costumeStruct x) { return x.card_id == cardTree[i].card_id; }));    //있다면 해당 데이터를 넘겨줌. 
            }

            costumeObjList.Add(costumeObj);
        }

        // Card ids are the character id plus two digits; text 1 shows the level_lower_bound of
        // card "02" and text 2 that of card "03", each hidden when that card is absent from the
        // tree.
        if(cardTree.Exists(delegate (Constains.cardtreeStruct x) { return x.card_id == characterID + "02"; }))
        {
            costumeTexts[1].SetActive(true);
            costumeTexts[1].GetComponent<produce_numberControl>().setNumberSprite(cardTree.Find(delegate (Constains.cardtreeStruct x) { return x.card_id == characterID + "02"; }).level_lower_bound);
        }
        else
        {
            costumeTexts[1].SetActive(false);
        }
        if (cardTree.Exists(delegate (Constains.cardtreeStruct x) { return x.card_id == characterID + "03"; }))
        {
            costumeTexts[2].SetActive(true);
            costumeTexts[2].GetComponent<produce_numberControl>().setNumberSprite(cardTree.Find(delegate (Constains.cardtreeStruct x) { return x.card_id == characterID + "03"; }).level_lower_bound);
        }
        else
        {
            costumeTexts[2].SetActive(false);
        }

        // Scrolling is only set up when more than three slots were created; otherwise the scroll
        // bar is hidden.
        if (specialCostumeCount > 3)	//3개 이상 초과하는 코스튬 즉 스페셜 코스튬이 있다면
        {
            setCostumeScroll();
        }
        else
        {
            costumeListBar.gameObject.SetActive(false);
        }

        // Slots initialize one at a time, each waiting for the previous slot's icon load and setup
        // to finish.
        foreach (GameObject costume in costumeObjList)
        {
            yield return StartCoroutine(costume.GetComponent<produce_costume_object>().initCostumeObject());
        }
        
        // Requires a child named after the current card; FindChild returns null otherwise and this
        // line throws. Selecting disables that slot's collider so it cannot be clicked again.
        costumeListSpot.FindChild(cardID).GetComponent<produce_costume_object>().setSelected(true);
    }

    /// <summary>
    /// Returns every slot to a blank, unclickable box, destroys the created ones and zeroes the
    /// count, so the next build places its first created slot at the grid origin.
    /// </summary>
    public void resetCostume()
    {
        specialCostumeCount = 0;

        if (costumeObjList.Count > 0)
        {
            foreach (GameObject currentCostume in costumeObjList)
            {
                currentCostume.GetComponent<produce_costume_object>().resetBoxSprite();
            }
        }

        if (specialCostumeList.Count > 0)
        {
            for (int i = 0; i < specialCostumeList.Count; i++)
            {
                // Each name is looked up under costumeListSpot; a name no longer found there gives
                // null and the call throws.
                Destroy(costumeListSpot.FindChild(specialCostumeList[i]).gameObject);
            }
        }

        costumeObjList.Clear();
        specialCostumeList.Clear();

        costumeTexts[3].GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Sets produce.costumeCardID from cardId with int.Parse, checks only the slot whose name
    /// equals objectID, lets produce_core compare stats, then waits for the character to be
    /// reloaded before advancing the tutorial and lowering the flag.
    /// </summary>
    public IEnumerator selectCostume(string cardId, string objectID, Constains.costumeStruct costumeData, bool canChange)
    {
        if (!functionWorking)
        {
            functionWorking = true;
            produce.costumeCardID = int.Parse(cardId);

            foreach (GameObject currentCostume in costumeObjList)
            {
                if (currentCostume.name == objectID)
                {
                    currentCostume.GetComponent<produce_costume_object>().setSelected(true);
                }
                else
                {
                    currentCostume.GetComponent<produce_costume_object>().setSelected(false);
                }
            }

            produce.compareStatPoint(costumeData, canChange);
            
            yield return StartCoroutine(produce.setCharacter(produce.costumeCardID, true));

            if (GM.tutorial)
            {
                GM.TM.loadScene();
            }

            functionWorking = false;
        }
    }

    /// <summary>
    /// Sizes the list's collider and SmoothMove limits to the row count. For 7 created slots, 16
    /// gives 6 rows: an 810-unit-high collider centred at -405, and a bottom limit 660 above the
    /// start.
    /// </summary>
    private void setCostumeScroll()
    {
        // Nine is added so the count covers three base rows; for example 4 created slots give 13,
        // 5 rows, 675 units high.
        int costumeLine = (9 + specialCostumeCount);

        costumeListSpot.GetComponent<BoxCollider>().size = new Vector3(550, Mathf.CeilToInt(costumeLine / 3f) * 135, 1);

        // Centring at minus half the height makes the collider extend downward from the spot; the
        // halving is integer division, so an odd height truncates toward zero.
        costumeListSpot.GetComponent<BoxCollider>().center = new Vector3(130, -(Mathf.CeilToInt(costumeLine / 3f) * 135) / 2, 0);

        // Start and end x are equal, so the list can only move vertically.
        costumeListSpot.GetComponent<SmoothMove>().limitXStart = costumeListSpot.transform.position.x;
        costumeListSpot.GetComponent<SmoothMove>().limitXEnd = costumeListSpot.transform.position.x;
        costumeListSpot.GetComponent<SmoothMove>().limitYStart = costumeListSpot.transform.position.y;
        // Rows are spaced 132 here, and the end is clamped to 0..30000.
        costumeListSpot.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(costumeListSpot.GetComponent<SmoothMove>().limitYStart + ((Mathf.CeilToInt(costumeLine / 3f) - 1) * 132), 0, 30000);

        if(specialCostumeCount > 3)
        {
            costumeListBar.initCharacterListBar(costumeListSpot.GetComponent<SmoothMove>().limitYStart, costumeListSpot.GetComponent<SmoothMove>().limitYEnd, "Produce_costume");
        }

    }
}
