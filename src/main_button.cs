/*
 * Main-menu button that runs its action from menuFunc and menuFuncValue: it starts the scripted
 * talk for the shown character, queues a scene load, or requests placement content and shows it if
 * it arrives. It can also show a small count badge, which setNoticeNumber drives and which starts
 * hidden.
 */
using UnityEngine;
using System.Collections;

public class main_button : CommonButton
{
    public SpriteRenderer noticeNumberObject;
    public Sprite[] noticeNumberSprite;    

    protected override void Awake()
    {
        base.Awake();
        buttonSound = true;
        // The Unity object test is false when no badge renderer is assigned, so buttons without a
        // badge skip the reset to zero.
        if ((UnityEngine.Object)noticeNumberObject)
        {
            setNoticeNumber(0);
        }
    }

    public override IEnumerator buttonFunc()
    {
        switch (menuFunc)
        {
            case "mentalTalk":
                GameObject.Find("Main").GetComponent<main_core>().callScriptEngine();
                break;
            
            case "loadScene":
                GM.pushLoadScene("scene_" + menuFuncValue);
                break;

            case "show_fiveRocks":
                // Requests placement content, then polls every frame for about one second while
                // the network indicator is shown. The indicator is hidden on both exits, whether
                // the content arrived or the second ran out; the content is shown only if it is
                // ready by then.
                FiveRocksUnity.FiveRocks.RequestPlacementContent(menuFuncValue);
                GM.setNetworkWorkingObject(true);
                float startTime = Time.time;
                while (true)
                {
                    if (FiveRocksUnity.FiveRocks.HasPlacementContent(menuFuncValue))
                    {
                        GM.setNetworkWorkingObject(false);
                        break;
                    }
                    if (startTime + 1f < Time.time)
                    {
                        GM.setNetworkWorkingObject(false);

                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }


                if (FiveRocksUnity.FiveRocks.HasPlacementContent(menuFuncValue))
                {
                    FiveRocksUnity.FiveRocks.ShowPlacementContent(menuFuncValue);
                }
                break;
        }

        yield return null;
    }

    /// <summary>
    /// Counts of 0 or less hide the badge. Counts from 1 to 9 use sprite count−1, so 3 shows
    /// noticeNumberSprite[2]. Any larger count shows the last sprite, so 12 shows the last one. The
    /// badge renderer must be assigned.
    /// </summary>
    public void setNoticeNumber(int inputNumber)
    {
        if (inputNumber <= 0)
        {
            noticeNumberObject.enabled = false;
        }
        else if (inputNumber > 9)
        {
            noticeNumberObject.enabled = true;
            noticeNumberObject.sprite = noticeNumberSprite[noticeNumberSprite.Length - 1];
        }
        else
        {
            noticeNumberObject.enabled = true;
            noticeNumberObject.sprite = noticeNumberSprite[inputNumber - 1];
        }
    }
}
