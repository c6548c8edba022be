/*
 * Displays one quest unit of up to three cards and forwards taps to the quest controller of the
 * loaded scene. Awake picks the normal, rare or event controller by scene name and sets isRare or
 * isEvent. Later calls branch on those flags and fall back to the normal controller.
 * initUnitObject sums member stats, fills the member slots and enables the collider last, while
 * initEmptyUnit hides everything and disables it. checkUnitMental reads the members list built
 * during init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class quest_unit_object : CommonButton
{
	quest_normal_core questNormal;
	quest_rare_core questRare;
	quest_event_core questEvent;

	public TextMesh unitNameText;
	public TextMesh leaderSkillNameText;
	public TextMesh leaderSkillDescText;
	
	public quest_unit_member [] unitMembers;

	public Sprite[] statusSprites;
	public Sprite [] mentalSprites;
	public SpriteRenderer statusSprite;
	public SpriteRenderer mentalMaxSprite;
	public SpriteRenderer selectedSprite;

	public quest_number mentalNumber;
	public quest_number costNumber;
	public quest_number passionNumber;
	public quest_number talentNumber;
	public quest_number visualNumber;

	[HideInInspector]
	public bool selected;
	[HideInInspector]
	public bool isRare;
	[HideInInspector]
	public bool isEvent;
	
	private Constains.unitStruct unit;
	private List<Constains.cardStruct> members;

	// Use this for initialization
	protected override void Awake () {
		base.Awake ();

		if(Application.loadedLevelName == "scene_Quest_normal")
		{
			questNormal = GameObject.Find("Quest").GetComponent<quest_normal_core>();
		}
		else if(Application.loadedLevelName == "scene_Quest_rare")
		{
			questRare = GameObject.Find ("Quest").GetComponent <quest_rare_core>();
			isRare = true;
		}
		else if(Application.loadedLevelName == "scene_Quest_event")
		{
			questEvent = GameObject.Find ("Quest").GetComponent <quest_event_core>();
			isEvent = true;
		}

		members = new List<Constains.cardStruct>();
		selectedSprite.enabled=false;


	}
	public IEnumerator initUnitObject(Constains.unitStruct inputData)
	{
		yield return null;
		// members is cleared on every call, so a reused tile does not keep the previous unit's
		// cards.
		members.Clear();

		unit = inputData;
		
		unitNameText.text = unit.name;

		mentalNumber.setVisible(true);
		costNumber.setVisible(true);
		passionNumber.setVisible(true);
		talentNumber.setVisible(true);
		visualNumber.setVisible(true);

		float floatcostNumber=0;
		float floatmentalNumber=0;
		float floattalentNumber=0;
		float floatpassionNumber=0;
		float floatvocalNumber=0;

		int memberCount=0;
		// memberList is read at indices 1 to 3 while the slots are 0 to 2, and index 1 is the
		// leader whose skill fills the leader texts. A zero id skips that slot's stats and init,
		// though the slot is still made visible.
		for(int i=1;i<=3;i++)
		{

			unitMembers[i-1].setVisible(true);
			if(unit.memberList[i]!=0)
			{
				// The id is looked up in the global card list, and the five stats are summed as
				// floats; floatvocalNumber collects visual.
				Constains.cardStruct cardNode = GM.GM.CardList.Find(x => x.id == unit.memberList[i]);
				
				floatcostNumber+=cardNode.cost;
				floatmentalNumber+=cardNode.mental;
				floattalentNumber+=cardNode.talent;
				floatpassionNumber+=cardNode.passion;
				floatvocalNumber+=cardNode.visual;
				memberCount++;
				yield return StartCoroutine(unitMembers[i-1].initUnitMember(unit.unit_id,i,cardNode));
				if(i==1)
				{
					leaderSkillNameText.text = cardNode.skill_name;
					leaderSkillDescText.text = CommonFunc.wrapLine(leaderSkillDescText.gameObject,cardNode.skill_description,280);
				}
				members.Add(cardNode);
			}
		}
		costNumber.setNumberSprite(floatcostNumber);
		mentalNumber.setNumberSprite(floatmentalNumber);
		talentNumber.setNumberSprite(floattalentNumber);
		passionNumber.setNumberSprite(floatpassionNumber);
		visualNumber.setNumberSprite(floatvocalNumber);

		// The mental sprite is chosen by member count minus one, so two filled slots pick
		// mentalSprites[1]. statusSprites is indexed by unit_pos minus one.
		mentalMaxSprite.sprite = mentalSprites[memberCount-1];
		
		statusSprite.sprite = statusSprites[unit.unit_pos-1];
		
		// The collider is enabled only after all data is set, so the tile cannot be tapped
		// half-initialised.
		GetComponent<BoxCollider>().enabled = true;

	}
	public void initEmptyUnit()
	{
		GetComponent<SpriteRenderer>().enabled=false;
		statusSprite.enabled=false;
		mentalMaxSprite.enabled=false;
		unitNameText.text = string.Empty;
		leaderSkillNameText.text = string.Empty;
		leaderSkillDescText.text = string.Empty;
		selectedSprite.enabled=false;

		mentalNumber.setVisible(false);
		costNumber.setVisible(false);
		passionNumber.setVisible(false);
		talentNumber.setVisible(false);
		visualNumber.setVisible(false);
		
		GetComponent<BoxCollider>().enabled = false;
		for(int i=0;i<3;i++)
		{
			unitMembers[i].setVisible(false);
		}
	}
	public void selectUnitMember(int member)
	{
		if(isRare)
		{
			questRare.selectUnitMember(member);
		}
		else if(isEvent)
		{
			questEvent.selectUnitMember(member);
		}
		else
		{
			questNormal.selectUnitMember(member);
		}
	}
	public void unselectUnitMember()
	{
		// Inactive tiles are skipped.
		if(gameObject.activeSelf)
		{
			for(int i=0;i<3;i++)
			{
				unitMembers[i].setSelect(false);
			}
		}
	}
	public void setSelect(bool onoff)
	{
		if(onoff)
		{
			// Only the rare and event scenes show the highlight sprite, but selected is tracked in
			// every scene.
			if(isRare || isEvent)
			{
				selectedSprite.enabled=true;
			}
			selected=true;
		}
		else
		{
			if(isRare || isEvent)
			{
				selectedSprite.enabled=false;
			}
			selected=false;
		}
	}
	public override IEnumerator buttonFunc()
	{
		// Forwards this unit's id to the controller that matches the scene flags.
		yield return null;
		if(isRare)
		{
			questRare.selectUnit(unit.unit_id);
		}
		else if(isEvent)
		{
			questEvent.selectUnit(unit.unit_id);
		}
		else
		{
			questNormal.selectUnit(unit.unit_id);
		}		
	}
	public bool checkUnitMental()
	{
		// The result is false if any member's mental is below its cost, so a card with mental 3
		// and cost 5 fails the unit. An empty members list returns true.
		bool result = true;
		for(int i=0; i<members.Count; i++)
		{
			if(members[i].mental < members[i].cost)
				result = false;
		}
		return result;
	}
}
