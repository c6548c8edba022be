/*
 * Base for card list screens, holding small and big card prefabs and two sets of card objects for
 * subclasses. initCardList is empty so subclasses can override it. initCardSmall and initCardBig
 * instantiate a prefab, run its initCard and return the object through the out parameter, so each
 * prefab must carry the matching card component.
 */
using UnityEngine;
using System.Collections.Generic;
using static CommonFunc;

public class CommonCardlist : MonoBehaviour {

    public GameObject cardSmallPrefab;
    public GameObject cardBigPrefab;

	protected Transform nowCardObjectSet;
	protected Transform nextCardObjectSet;
	
	protected List<GameObject> nowCardObjectList;
	protected List<GameObject> nextCardObjectList;

	// Use this for initialization
	void Start () {
 	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public virtual void initCardList(List<Constains.cardStruct> cardList){
	}

	public void initCardSmall(Constains.cardStruct cardData, out GameObject obj){
        obj = Instantiate(cardSmallPrefab) as GameObject;
		obj.GetComponent<CommonCardSmall>().initCard(cardData);
	}

	public void initCardBig(Constains.cardStruct cardData, out GameObject obj){
        obj = Instantiate(cardBigPrefab) as GameObject;
		obj.GetComponent<CommonCardBig>().initCard(cardData);
	}
}
