/*
 * Handles one member icon inside a unit panel's slot box. Awake caches the parent box and its
 * "lowMental" overlay, hides the icon and disables dragging until initMember runs. One initMember
 * overload shows or hides an empty slot, and the other loads the card's icon from an asset bundle.
 * A click toggles selection through the owning unit_object_core. Dropping the icon on another
 * member of the same unit swaps the two slots, and dropping it on the delete area removes the
 * member. All changes go through the panel to unit_core.
 */
using System.Collections;
using UnityEngine;

public class unit_object_member : CommonDraggable
{
    private bool isSelected;

    public int unitID;

    public int unitPos;

    public int member;

    public Sprite selectBox;

    public Sprite unselectBox;

    public unit_object_core unitObject;

    public SpriteRenderer boxObject;

    private SpriteRenderer lowMental;

    private Transform fatherObject;

    private Constains.cardStruct memberData;
    
    protected override void Awake()
    {
        base.Awake();

        this.canDraggable = false;

        // The icon stays hidden until a card is assigned.
        this.GetComponent<SpriteRenderer>().enabled = false;
        this.originPos = this.transform.position;

        this.fatherObject = transform.parent;

        // 필요한 오브젝트를 캐싱
        this.boxObject = this.fatherObject.GetComponent<SpriteRenderer>();

        // lowMental is found as a child of the parent box and starts hidden.
        this.lowMental = this.fatherObject.FindChild("lowMental").GetComponent<SpriteRenderer>();
        this.lowMental.enabled = false;
        
        // menuFuncValue is taken from the parent object's name.
        this.menuFuncValue = this.transform.parent.name;
    }

    public IEnumerator initMember(int inputUnit, int inputMember,
                                  bool showBox = true)
    {
        // With showBox false, the whole slot, box included, is deactivated. With true, an empty
        // box stays visible and can be dragged even with no card. memberData is left as it was.
        this.fatherObject.gameObject.SetActive(showBox);

        this.GetComponent<SpriteRenderer>().enabled = false;
        this.lowMental.enabled = false;

        this.unitID = inputUnit;
        this.member = inputMember;
        this.canDraggable = showBox;
        
        yield return null;
    }

    public IEnumerator initMember(int inputUnit, int inputMember,
                                  Constains.cardStruct card)
    {
        this.fatherObject.gameObject.SetActive(true);
        this.GetComponent<SpriteRenderer>().enabled = false;

        this.unitID = inputUnit;
        this.member = inputMember;
        this.memberData = card;

        // The sprite name is card_id plus a suffix, with "s" added for special cards and "_m" for
        // mental 30 or lower. Example: special card 12 with low mental loads "12s_m_icon", and a
        // normal one with higher mental loads "12_icon".
        AssetBundle CharaAsset = GM.getAssetBundle("charicon.unity3d");
        
        if (card.mental <= 30) // 정신력 30 이하시 약함 버전 이미지
        {
            if (card.is_special)
            {
                this.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(CharaAsset, this.memberData.card_id + "s_m_icon");
            }
            else
            {
                this.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(CharaAsset, this.memberData.card_id + "_m_icon");
            }

            this.lowMental.enabled = true;
        }
        else
        {
            if (card.is_special)
            {
                this.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(CharaAsset, this.memberData.card_id + "s_icon");
            }
            else
            {
                this.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(CharaAsset, this.memberData.card_id + "_icon");
            }
            
            this.lowMental.enabled = false;
        }

        this.GetComponent<SpriteRenderer>().enabled = true;
        this.canDraggable = true;

        yield return null;
    }

    public override IEnumerator buttonFunc()
    {
        // isSelected changes only through objectSelect.
        if (!this.isSelected)
        {
            this.unitObject.selectUnitMember(this.unitID, this.member);
        }
        else
        {
            this.unitObject.unselectUnitMember();
        }

        yield return null;
    }

    public override IEnumerator dragStartFunc()
    {
        this.unitObject.deleteAreaSwitch(true);

        yield return null;
    }

    public override IEnumerator dragEndFunc()
    {
        // Waits one frame before casting the ray.
        yield return null;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hitObjs = Physics.RaycastAll(ray, 5000);

        bool changeflag = false;

        if (hitObjs.Length != 0)
        {
            foreach (RaycastHit hitNode in hitObjs)
            {
                if (!hitNode.Equals(new RaycastHit()))
                {
                    // A swap is only allowed between slots of the same unit, compared by unitID.
                    if ((bool)hitNode.transform.GetComponent<unit_object_member>() && // 멤버 클래스를 들고잇을뿐만아니라
                        hitNode.transform != transform && // 제 자신이 아니며
                        hitNode.transform.GetComponent<unit_object_member>().unitID == unitID) // 유닛 ID도 일치
                    {
                        changeflag = true;
                        this.unitObject.changeUnitMember(this.member, hitNode.transform.GetComponent<unit_object_member>().member);
                        transform.position = this.originPos;
                    }
                    else if ((bool)hitNode.transform.GetComponent<unit_deletearea>())
                    {
                        this.unitObject.deleteMember(this.unitID, this.member);
                    }
                }
            }
        }
        // Any release that is not a swap, including a delete or a miss, also selects this member
        // and snaps it back home.
        if (changeflag == false)
        {
            this.unitObject.selectUnitMember(this.unitID, this.member);
            transform.position = this.originPos;
        }

        this.unitObject.deleteAreaSwitch(false);
    }

    /// <summary>
    /// Records the selection state, then shows unselectBox when false and selectBox when true.
    /// </summary>
    public void objectSelect(bool v)
    {
        bool b = true;
        this.isSelected = v;

        bool a = v;
        if (!a)
        {
            this.boxObject.sprite = this.unselectBox;
        }
        else
        {
            if (a != b)
            {
                return;
            }

            this.boxObject.sprite = this.selectBox;
        }
    }
}
