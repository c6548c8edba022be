/*
 * Touch target on the main screen that, after one frame, passes its menuFunc as the touch type to
 * main_core.playCharTouchVoice.
 */
using UnityEngine;
using System.Collections;

public class main_chartouch : CommonButton
{
    public main_core MC;

    protected override void Awake()
    {
        clickEffect = false;
        base.Awake();
    }

    public override IEnumerator buttonFunc()
    {
        yield return null;
        yield return StartCoroutine(MC.playCharTouchVoice(menuFunc));
    }
}
