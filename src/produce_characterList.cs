/*
 * Builds a scrollable vertical list with one object per card in produce.cardList, spaced 100 units
 * apart and named by card id. initCharacterList must run after Awake, once produce.cardList is
 * filled. resetList destroys the objects so the list can be built again, while sortingList keeps
 * them and moves each to the slot of its new index. With more than five cards, scrolling and the
 * side bar are enabled, and a selected card beyond the fifth slot is scrolled into view.
 * selectMode switches objects between the produce_select and produce_check button functions for
 * multi-select.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class produce_characterList : MonoBehaviour {

    public GameObject characterListObjectPrefab;
    public characterList_barControl barControl;
    private GameManager GM;
    private Vector3 originPosition;
    private List<Constains.cardStruct> cardList;
    private List<GameObject> objectList;
    private produce_core produce;
    /// <summary>
    /// Maps card id to its list object. Together with positionList, which holds slot positions by
    /// index, it lets sortingList move existing objects instead of rebuilding them.
    /// </summary>
    private Dictionary<int, GameObject> objectDic;
    private List<Vector3> positionList;
    private bool loadedFirst = true;
    void Awake()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        produce = GameObject.Find("Produce").GetComponent<produce_core>();
        originPosition = this.transform.position;
        objectList = new List<GameObject>();
        objectDic = new Dictionary<int, GameObject>();
        positionList = new List<Vector3>();
    }

    /// <summary>
    /// Each card's object is initialized and awaited in turn, so the list fills one entry at a
    /// time. A repeated card id makes objectDic.Add throw ArgumentException.
    /// </summary>
    public IEnumerator initCharacterList()
    {
        yield return null;
        cardList = produce.cardList;
        for (int i = 0; i < cardList.Count; i++)
        {
            GameObject charObject = Instantiate(characterListObjectPrefab) as GameObject;
            charObject.name = cardList[i].id.ToString();
            charObject.transform.parent = this.transform;
            charObject.transform.position = this.transform.position + new Vector3(0, i * -100, 0);
            objectList.Add(charObject);
            positionList.Add(charObject.transform.position);
            objectDic.Add(cardList[i].id, charObject);
            yield return StartCoroutine(charObject.GetComponent<CharacterListObject_core>().initCharListObject(cardList[i]));
            charObject.GetComponent<CharacterListObject_core>().setButtonFunc("produce_select");
        }

        if (cardList.Count > 5)
        {
            // Sets up scrolling for more than five cards. With 8 objects the collider is 9*103 =
            // 927 tall and centred at y -(8*103)/2 = -412 (integer division). SmoothMove may then
            // move vertically from the start y to start + 700, clamped to 0..30000.
            this.GetComponent<BoxCollider>().size = new Vector3(480, (objectList.Count+1) * 103, 1);
            this.GetComponent<BoxCollider>().center = new Vector3(200, -(objectList.Count*103)/2, 0);
            this.GetComponent<SmoothMove>().limitXStart = this.transform.position.x;
            this.GetComponent<SmoothMove>().limitXEnd = this.transform.position.x;
            this.GetComponent<SmoothMove>().limitYStart = this.transform.position.y;
            this.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(this.GetComponent<SmoothMove>().limitYStart + ((objectList.Count - 1)*100), 0, 30000);
            barControl.initCharacterListBar(this.GetComponent<SmoothMove>().limitYStart, this.GetComponent<SmoothMove>().limitYEnd, "Produce");
        }
        else
        {
            barControl.gameObject.SetActive(false);
        }
        int index = objectList.FindIndex(x => x.name == GM.GM.Gamedata.now_select_card.ToString());

        // Applies to the sixth card onward; FindIndex gives -1 for a missing card, which skips
        // this. A slot at index i sits at origin y - 100i, so subtracting its y puts the list at y
        // 100i and the selected card at world y 0. For example, index 6 moves the list to 600.
        if(index>4)
        {
            this.transform.position -= new Vector3(0, positionList[objectList.FindIndex(x=>x.name == GM.GM.Gamedata.now_select_card.ToString())].y);
        }
	}

    /// <summary>
    /// When there are objects, destroys every one and clears all three collections. The list always
    /// returns to its starting position, so initCharacterList can run again.
    /// </summary>
    public void resetList()
    {
        if (objectList.Count > 0)
        {
            foreach (GameObject obj in objectList)
            {
                Destroy(obj);
            }
            objectList.Clear();
            objectDic.Clear();
            positionList.Clear();
            System.GC.Collect();
        }            
        this.transform.position = originPosition;
    }

    /// <summary>
    /// Reorders without rebuilding: each card, in the new produce.cardList order, is looked up in
    /// objectDic and moved to slot i. Every id in cardList must already be in objectDic, or the
    /// lookup throws KeyNotFoundException. Resetting to the origin first lets the scroll offset
    /// below work from a known position.
    /// </summary>
    public void sortingList()
    {
        if (objectList.Count > 0)
        {
            cardList = produce.cardList;
            this.transform.position = originPosition;
            {
                GameObject obj;
                for (int i = 0; i < cardList.Count; i++)
                {
                    obj = objectDic[cardList[i].id];
                    obj.transform.position = positionList[i];
                }
            }
            StartCoroutine(this.transform.FindChild(GM.GM.Gamedata.now_select_card.ToString()).GetComponent<CharacterListObject_core>().setSelectedMove(true));

            if (cardList.Count > 5)
            {
                
                barControl.gameObject.SetActive(true);
                // The bar is rebuilt from the SmoothMove limits set in initCharacterList, which
                // are not recomputed here.
                barControl.initCharacterListBar(this.GetComponent<SmoothMove>().limitYStart, this.GetComponent<SmoothMove>().limitYEnd, "Produce");
            }
            else
            {
                barControl.gameObject.SetActive(false);
            }
            // Index is taken in sorted order from cardList, matching the positionList slots
            // assigned above.
            int index = cardList.FindIndex(x => x.id.ToString() == GM.GM.Gamedata.now_select_card.ToString());
            if (index > 4)
            {
                this.transform.position -= new Vector3(0, positionList[index].y);
            }
        }
    }

    /// <summary>
    /// Finds the object by its id name, re-initializes it with the new data and sets it back to
    /// produce_select.
    /// </summary>
    public IEnumerator changeCardObjectData(Constains.cardStruct cardData)
    {
        GameObject charObject = objectList.Find(x => x.name == cardData.id.ToString());
        yield return StartCoroutine(charObject.GetComponent<CharacterListObject_core>().initCharListObject(cardData));
        charObject.GetComponent<CharacterListObject_core>().setButtonFunc("produce_select");
    }

    /// <summary>
    /// Previously selected cards animate out of selection and keep their collider off, while all
    /// others are made pressable. The card named id is then animated into the selected state.
    /// </summary>
    public IEnumerator changeSelect(string id)
    {
        yield return null;
        foreach (GameObject card in objectList)
        {
            card.GetComponent<BoxCollider>().enabled = false;
            if (card.GetComponent<CharacterListObject_core>().selected)
            {
                StartCoroutine(card.GetComponent<CharacterListObject_core>().setSelectedMove(false));
            }
            else
            {
                card.GetComponent<BoxCollider>().enabled = true;
            }
        }
        StartCoroutine(this.transform.FindChild(id).GetComponent<CharacterListObject_core>().setSelectedMove(true));
    }

	/// <summary>
	/// selectmode : then showmulti
	/// </summary>
    public void selectMode(bool onoff, bool isCompose = false)
    {
        // In check mode a card is offered only if it is not selected, not in a unit and not the
        // secretary card. With isCompose it must also have a tier no higher than the current
        // card's, or a character_id above 900. Every collider is switched off first, so cards that
        // don't qualify stay unpressable.
        Constains.cardStruct current = produce.currentCardData;
        if (onoff)
        {
            foreach (GameObject card in objectList)
            {
                card.GetComponent<BoxCollider>().enabled = false;
                if (isCompose)
                {
                    Constains.cardStruct chkCard = cardList.Find(x => x.id.ToString() == card.name);
                    if (!card.GetComponent<CharacterListObject_core>().selected && !card.GetComponent<CharacterListObject_core>().checkInUnit()
                        && GM.GM.User.secretary_card.ToString() != card.name && (current.tier>=chkCard.tier || chkCard.character_id>900))
                    {
                        card.GetComponent<CharacterListObject_core>().checkObject.enabled = true;
                        card.GetComponent<CharacterListObject_core>().setCheck();
                        card.GetComponent<BoxCollider>().enabled = true;
                        card.GetComponent<CharacterListObject_core>().setButtonFunc("produce_check");
                    }
                }
                else
                {
                    if (!card.GetComponent<CharacterListObject_core>().selected && !card.GetComponent<CharacterListObject_core>().checkInUnit()
                        && GM.GM.User.secretary_card.ToString() != card.name)
                    {
                        card.GetComponent<CharacterListObject_core>().checkObject.enabled = true;
                        card.GetComponent<CharacterListObject_core>().setCheck();
                        card.GetComponent<BoxCollider>().enabled = true;
                        card.GetComponent<CharacterListObject_core>().setButtonFunc("produce_check");
                    }
                }
            }
            // Starting a check session clears earlier checked ids and resets the shown count to 0.
            produce.characterCheckID.Clear();
            produce.information.setMultiSelectNumber(0);
            StartCoroutine(produce.information.showMultiSelect(true));
        }
        else
        {
            StartCoroutine(produce.information.showMultiSelect(false));
            // Leaving check mode hides all check marks and returns every card to produce_select
            // with its collider on.
            foreach (GameObject card in objectList)
            {
                card.GetComponent<CharacterListObject_core>().checkObject.enabled = false;
                card.GetComponent<BoxCollider>().enabled = true;
                card.GetComponent<CharacterListObject_core>().setButtonFunc("produce_select");
            }
        }
    }
}
