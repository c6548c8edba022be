/*
 * Sets up one row of a voice download list for a character. initVoiceObject looks up the
 * GameManager on the GAMEMASTER-tagged object, loads the character's small card bundle and shows
 * its sprite, names the object after the id, then calls resetObjectStatus. That method checks
 * whether the character's voice bundle exists in the documents path. It then sets the button to a
 * download action (sprite 0, voice marker hidden) or a delete action (sprite 1, marker shown),
 * with the id as menuFuncValue.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class voiceAssetDownloader_object : MonoBehaviour
{

    /// <summary>
    /// Assigned only in initVoiceObject, so it is null until that coroutine runs.
    /// </summary>
    protected GameManager GM;

    public SpriteRenderer cardImage;

    public GameObject buttonObject;

    public GameObject voiceOnObject;

    /// <summary>
    /// Index 0 is the download sprite and index 1 the delete sprite, so at least two entries are
    /// needed.
    /// </summary>
    public Sprite[] buttonSprite;

    void Start()
    {

    }

    void Update()
    {

    }

    public IEnumerator initVoiceObject(string characterID)
    {

        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        // The bundle load is awaited so the sprite can be read from it on the next line.
        yield return StartCoroutine(GM.loadAssetBundle(characterID + "01_card_small.unity3d")); 
        cardImage.sprite = GM.getAssetBundleSprite(characterID + "01_card_small.unity3d");

        transform.name = characterID;
        resetObjectStatus(characterID);
        yield return null;
    }

    public void resetObjectStatus(string characterID)
    { 
        // For id "c05" the checked file is "L_c05_01.unity3d".
        if (!File.Exists(CommonFunc.pathForDocumentsFile("L_" + characterID + "_01.unity3d")))
        {
            buttonObject.GetComponent<voiceAssetDownloader_button>().menuFunc = "download";
            buttonObject.GetComponent<voiceAssetDownloader_button>().menuFuncValue = characterID;
            buttonObject.GetComponent<SpriteRenderer>().sprite = buttonSprite[0];
            voiceOnObject.SetActive(false);
        }
        else
        {
            buttonObject.GetComponent<voiceAssetDownloader_button>().menuFunc = "delete";
            buttonObject.GetComponent<voiceAssetDownloader_button>().menuFuncValue = characterID;
            buttonObject.GetComponent<SpriteRenderer>().sprite = buttonSprite[1];
            voiceOnObject.SetActive(true);
        }
    }
}
