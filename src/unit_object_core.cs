/*
 * Draws one unit panel that holds up to three member slots, either as an empty slot or filled from
 * a unit record. initEmptyUnit hides the stat numbers, asks unit_core for an unused unit ID and
 * marks the panel as new, so a click asks unit_core to create a unit at this position.
 * initUnitObject fills the name and IDs, sums the member cards' stats through setData, then waits
 * for setMember to build every slot before dragging is allowed. Dropping the panel on another unit
 * swaps the two, and dropping it on the delete area deletes it. Every unit and member change is
 * forwarded to the shared unit_core found by name.
 */
using System.Collections;
using UnityEngine;

public class unit_object_core : CommonDraggable
{
    public unit_number costNumber;

    public unit_number mentalNumber;

    public unit_number talentNumber;

    public unit_number passionNumber;

    public unit_number vocalNumber;


    public SpriteRenderer mentalTotal;

    public SpriteRenderer unitStatus;

    public TextMesh unitName;

    public TextMesh[] memberSkillSet;

    public unit_object_member[] memberSet;

    public Sprite[] statusSprites;

    public Sprite[] mentalSprites;

    public Sprite emptyUnitSprite;

    public Sprite inUnitSprite;

    [HideInInspector]
    public string currentUnit;

    [HideInInspector]
    public string currentMember;


    /// <summary>
    /// Resolved in Awake from the object named "Unit_core"; card lookups and every swap, select and
    /// delete go through it.
    /// </summary>
    private unit_core UC;

    public int unitID;

    public int unitPos;

    /// <summary>
    /// Set by initEmptyUnit and cleared by initUnitObject; buttonFunc reads it to decide whether a
    /// click creates a unit.
    /// </summary>
    private bool newUnit;

    protected override void Awake()
    {
        base.Awake();

        this.UC = GameObject.Find("Unit_core").GetComponent<unit_core>();
        // Home position captured once at Awake; dragEndFunc snaps the panel back here.
        this.originPos = base.transform.position;

        // Dragging stays off until one of the init methods runs.
        this.canDraggable = false;
    }

    public override IEnumerator buttonFunc()
    {
        if (this.newUnit)
        {
            // Only an empty slot reacts to a click, asking unit_core to make a unit at this slot's
            // unitPos.
            StartCoroutine(this.UC.makeUnit(this.unitPos));
        }

        yield return null;
    }

    public override IEnumerator dragStartFunc()
    {
        this.deleteAreaSwitch(true);
        yield return null;
    }

    public override IEnumerator dragEndFunc()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // RaycastAll returns every collider under the pointer within 5000 units, including this
        // panel itself, which the transform check below excludes.
        RaycastHit[] hitObjs = Physics.RaycastAll(ray, 5000);

        bool changeflag = false;

        if (hitObjs.Length != 0)
        {
            foreach (RaycastHit hitNode in hitObjs)
            {
                // Skips hits equal to a default RaycastHit.
                if (!hitNode.Equals(new RaycastHit()))
                {
                    // The loop does not stop at the first match, so if several colliders are under
                    // the pointer, both the swap branch and the delete branch can run in one drop.
                    if ((bool)hitNode.transform.GetComponent<unit_object_core>() &&
                        hitNode.transform != transform)
                    {
                        changeflag = true;
                        this.changeUnit(this, hitNode.transform.GetComponent<unit_object_core>());
                        transform.position = this.originPos;
                    }
                    else if ((bool)hitNode.transform.GetComponent<unit_deletearea>())
                    {
                        this.deleteUnit(this.unitID);
                    }
                }
            }
        }
        // With no swap, which includes a delete or a drop on nothing, the panel returns to its
        // home position.
        if (!changeflag)
        {
            transform.position = this.originPos;
        }

        // Hides the delete area that dragStartFunc showed.
        this.deleteAreaSwitch(false);
        yield return null;
    }

    public IEnumerator initUnitObject(Constains.unitStruct unitData)
    {
        this.unitName.text = unitData.name;
        this.unitID = unitData.unit_id;
        this.unitPos = unitData.unit_pos;

        this.newUnit = false;
        this.mentalTotal.enabled = true;

        this.setData(unitData);
        // Waits until all three slots are initialised before enabling dragging, so a drag cannot
        // begin on half-built slots.
        yield return StartCoroutine(this.setMember(unitData));

        this.canDraggable = true;

        yield return null;
    }

    public void initEmptyUnit(int inputUnitPos)
    {
        this.GetComponent<SpriteRenderer>().sprite = this.emptyUnitSprite;

        this.costNumber.setVisible(false);

        this.mentalNumber.setVisible(false);

        this.talentNumber.setVisible( false);

        this.passionNumber.setVisible(false);

        this.vocalNumber.setVisible(false);

        // The unit ID comes from unit_core before the slots below are bound to it.
        this.unitID = this.UC.findUnDefineUnitID();

        this.unitPos = inputUnitPos;

        this.canDraggable = true;

        this.newUnit = true;

        this.mentalTotal.enabled = false; ;

        this.unitStatus.sprite = this.statusSprites[0];

        for (int i = 0; i < 3; i++)
        {
            // Slot numbers are 1-based, and showBox false deactivates each slot's box and turns
            // off its dragging.
            StartCoroutine(this.memberSet[i].initMember(this.unitID, i + 1, false));

            this.memberSkillSet[i].text = string.Empty;
        }

        this.unitName.text = StringManager.getString("unit_1");
    }

    public void setData(Constains.unitStruct unitData)
    {
        GetComponent<SpriteRenderer>().sprite = this.inUnitSprite;

        this.costNumber.setVisible(true);

        this.mentalNumber.setVisible(true);

        this.talentNumber.setVisible(true);

        this.passionNumber.setVisible(true);

        this.vocalNumber.setVisible(true);

        float cost = 0;

        float mental = 0;

        float talent = 0;

        float passion = 0;

        float visual = 0;

        int memberCount = 0;
        // memberList is read by slot numbers 1 to 3, and a value of 0 marks an empty slot.
        for (int i = 1; i <= 3; i++)
        {
            if (unitData.memberList[i] != 0)
            {
                Constains.cardStruct card = this.UC.cardList.Find(
                    delegate(Constains.cardStruct x)
                    {
                        return x.id == unitData.memberList[i];
                    }
                );

                // Example: member cards with cost 5 and 7 and an empty third slot give cost 12 and
                // memberCount 2.
                cost += card.cost;

                mental += card.mental;
                
                talent += card.talent;
                
                passion += card.passion;
                
                visual += card.visual;

                memberCount++;
            }
        }

        // Only the card in slot 1 supplies skill text: its name goes to the first line, and its
        // description, wrapped to width 290, goes to the second.
        if (unitData.memberList.ContainsKey(1))
        {
            if (unitData.memberList[1] != 0)
            {
                Constains.cardStruct card = this.UC.cardList.Find(
                    delegate(Constains.cardStruct x)
                    {
                        return x.id == unitData.memberList[1];
                    }
                );

                this.memberSkillSet[0].text = card.skill_name;

                this.memberSkillSet[1].text = CommonFunc.wrapLine(this.memberSkillSet[1].gameObject,
                                                                            card.skill_description, 290, false, 1);
            }
            else
            {
                this.memberSkillSet[0].text = string.Empty;

                this.memberSkillSet[1].text = string.Empty;
            }
        }

        // cost Number
        this.costNumber.setNumberSprite(cost);

        // mental Number
        this.mentalNumber.setNumberSprite(mental);

        // talent Number
        this.talentNumber.setNumberSprite(talent);

        // passion Number
        this.passionNumber.setNumberSprite(passion);

        // visual Number
        this.vocalNumber.setNumberSprite(visual);

        // The member count picks the sprite: 1 member gives index 0, 2 give 1 and 3 give 2, while
        // 0 members clamps to index 0.
        this.mentalTotal.sprite = this.mentalSprites[Mathf.Clamp(memberCount - 1, 0, 2)];

        // Status sprite is indexed by unit_pos, and initEmptyUnit uses index 0.
        this.unitStatus.sprite = this.statusSprites[unitData.unit_pos];
    }

    public IEnumerator setMember(Constains.unitStruct unitData)
    {
        // Slots are built one after another, waiting on each. Filled slots get the card overload,
        // which loads the icon. Empty ones get the bool overload with showBox true, so the empty
        // box stays visible and draggable.
        for (int memberNum = 1; memberNum <= 3; memberNum++)
        {
            if (unitData.memberList[memberNum] != 0)
            {
                yield return StartCoroutine(this.memberSet[memberNum - 1].initMember(unitData.unit_id,
                                                                                     memberNum,
                                                                                     this.UC.cardList.Find(delegate (Constains.cardStruct x)
                                                                                            {
                                                                                                return x.id == unitData.memberList[memberNum];
                                                                                            })
                                                                                    )
                          );
            }
            else
            {
                yield return StartCoroutine(this.memberSet[memberNum - 1].initMember(unitData.unit_id, memberNum, true));
            }
        }

        yield return null;
    }

    public void selectUnitMember(int unitNum, int memberNum)
    {
        // The fixed string "selectUnitMember" is passed to unit_core along with the slot identity.
        this.UC.selectUnitMember(unitNum, memberNum, "selectUnitMember");
    }

    public void unselectUnitMember()
    {
        StartCoroutine(this.UC.unselectUnitMember());
    }

    /// <summary>
    /// member1 and member2 are slot numbers within this panel's unitID.
    /// </summary>
    public void changeUnitMember(int member1, int member2)
    {
        // member1 <=> member2
        StartCoroutine(this.UC.changeUnitMember(unitID, member1, member2));
    }

    public void changeUnit(unit_object_core unit1, unit_object_core unit2)
    {
        // unit1 <=> unit2
        StartCoroutine(this.UC.changeUnit(unit1, unit2));
    }

    public void deleteAreaSwitch(bool v)
    {
        this.UC.deleteAreaSwitch(v);
    }
    
    public void deleteUnit(int unitNum)
    {
        StartCoroutine(this.UC.deleteUnit(unitNum));
    }

    public void deleteMember(int unitNum, int memberNum)
    {
        StartCoroutine(this.UC.deleteMember(unitNum, memberNum));
    }
    
}
