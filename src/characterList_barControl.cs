/*
 * Moves a scrollbar thumb so it follows a scrolling list. initCharacterListBar sizes the thumb
 * from how many rows the named screen holds, sets the bar's lowest position from that size, and
 * restarts the barControl coroutine. That coroutine maps the list's y each frame onto the bar's
 * range between maxYpos, the bar's position at Awake, and minYpos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static CommonFunc;

public class characterList_barControl : MonoBehaviour {

	GameManager GM;
	Vector3 originPos;
	public GameObject barObject;
	public Transform listObject;
	public SpriteRenderer barTop;
	public SpriteRenderer barMiddle;
	public SpriteRenderer barBottom;
	
	float ratio = 1.0f;
	float maxYpos;
	float minYpos;
	
	float listEndY;
	float listStartY;

	void Awake () {
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		originPos = barObject.transform.position;
		maxYpos = originPos.y;
	}

	/// <summary>
	/// Returns the rows needed, rounded up and never fewer than one. 0 cards give 1 row, and 11
	/// cards at 5 per row give 3.
	/// </summary>
	float barRows(int count, int perRow){
		return Mathf.Max(1.0f, Mathf.Ceil((float)count / perRow));
	}
	
	public void initCharacterListBar(float startY, float endY, string barType){

        // Stops the earlier tracking coroutine by name, so re-init leaves just one running.
        try{
			StopCoroutine("barControl");
		}
        catch{

        }
        listStartY = startY;
		listEndY = endY;
		
        switch (barType)
        {
            case "Office_secretary":
                // Each case is 30 divided by rows of content, counting a partial last row: 20 cards at
                // 5 per row give 4 rows and ratio 7.5. At least one row is always counted, so the
                // divisor is never zero.
                ratio = 30.0f / barRows(GameObject.Find("Office").GetComponent<office_secretary_core>().cardList.Count, 5);
                break;

            case "Office_friend":
                ratio = 30.0f / barRows(GameObject.Find("Office").GetComponent<office_friend_core>().friendList.Count, 5);
                break;

            case "Office_album":
                ratio = 30.0f / barRows(GameObject.Find("Office").GetComponent<office_album_main>().charCountTotal, 14);
                break;

            case "Office_album_costume":
                // Counts nine slots on top of the special costumes.
                ratio = 30.0f / barRows(GameObject.Find("Office").GetComponent<office_album_character>().specialCostumeCount + 9, 12);
                break;

            case "Office_album_scenario":
                // Counts the scenarios whose character_id matches the selected album character.
                ratio = 30.0f / barRows(GM.GM.scenarioList.FindAll(x => x.character_id == GM.GM.Gamedata.now_select_album_character.ToString()).Count, 6);
                break;

            case "Produce":
                ratio = 30.0f / barRows(GM.GM.CardList.Count, 5);
                break;

            case "Unit_core":
                ratio = 30.0f / barRows(GameObject.Find("Unit_core").GetComponent<unit_core>().cardList.Count, 5);
                break;

            case "Scout_List":
                ratio = 30.0f / barRows(GM.GM.scoutList.Count, 3);
                break;

            case "Quest_Rare_List":
                ratio = 30.0f / barRows(GM.GM.rareQuestList.Count, 2);
                break;

            case "News_List":
                ratio = 30.0f / barRows(GM.GM.newsList.Count, 3);
                break;
        }


		// A larger thumb stops higher. Ratio 7.5 gives a bottom limit of about -135, and ratio 30
		// gives about 120.
		minYpos = -220.0f+(ratio*11.33f);
		
		// The bar is put back at the top before tracking starts.
		barObject.transform.position = new Vector3(barObject.transform.position.x, maxYpos, barObject.transform.position.z);
		barMiddle.transform.localScale = new Vector3(1, ratio, 1);
        // The bottom cap goes one unit below the scaled middle piece's bounds so the three pieces
        // meet.
        barBottom.transform.position = new Vector3(barBottom.transform.position.x, barMiddle.transform.position.y - barMiddle.bounds.size.y - 1, barBottom.transform.position.z);
		StartCoroutine("barControl");
	}

	/// <summary>
	/// Runs until it is stopped. The list's travel from listStartY to listEndY maps onto the bar's
	/// travel from maxYpos down to minYpos. A 235-unit bar range against a 470-unit list range
	/// moves the bar 0.5 unit for each list unit.
	/// </summary>
	IEnumerator barControl(){

		float yPos = maxYpos;
        // Taken once, from where the list sits when tracking starts, as half of that mapped
        // offset. It is then added on every later frame.
        float fixValue = (listObject.transform.position.y * ((maxYpos - minYpos) / (listEndY - listStartY))) /2 ;
		while(true){
            
			// Clamping waits for the end of the frame, then the loop checks the position again.
			if(barObject.transform.position.y > maxYpos){
				barObject.transform.position = new Vector3(barObject.transform.position.x, maxYpos, barObject.transform.position.z);
				yield return new WaitForEndOfFrame();
				continue;
			}
			else if(barObject.transform.position.y < minYpos){
				barObject.transform.position = new Vector3(barObject.transform.position.x, minYpos, barObject.transform.position.z);
				yield return new WaitForEndOfFrame();
				continue;
			}

			// Higher list y moves the bar down from maxYpos by the scaled distance.
			yPos = maxYpos - (listObject.transform.position.y * ((maxYpos - minYpos) / (listEndY - listStartY)));
			barObject.transform.position = new Vector3(barObject.transform.position.x, yPos + fixValue, barObject.transform.position.z);
			yield return new WaitForEndOfFrame();
		}
	}
}
