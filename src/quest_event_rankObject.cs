/*
 * Fills one ranking row on the event screen with a user's icon, name, score and list position.
 * quest_event_core instantiates the row and awaits initPartyObject on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class quest_event_rankObject : MonoBehaviour
{
    GameManager GM;
    [SerializeField]
    public TextMesh partyNameText;
    [SerializeField]
    public SpriteRenderer userIcon;
    [SerializeField]
    public SpriteRenderer partyDescSprite;
    [SerializeField]
    public quest_number partyPointNumber;
    [SerializeField]
    public quest_number partyOrderNumber;

    void Awake()
    {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
    }

    public IEnumerator initPartyObject(Constains.questUserStruct user, int orderNumber)
    {
        yield return 0;

        //Set Image
        AssetBundle CharaAsset = GM.getAssetBundle("charicon.unity3d");

        userIcon.sprite = GM.getAssetBundleSprite(CharaAsset, user.representative_card + "_icon");
        partyNameText.text = user.name;
        partyPointNumber.setNumberSprite(user.score);
        partyOrderNumber.setNumberSprite(orderNumber);

        // orderNumber is the 0-based row index. For single-digit values (0 to 9), the description
        // sprite moves to x 225.
        if (orderNumber.ToString().Length < 2)
            this.partyDescSprite.transform.localPosition = new Vector3(225, -11.5f, -1.0f);
    }
}
