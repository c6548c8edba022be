/*
 * Message-screen button that acts on menuFunc, with menuFuncValue as the scene name or message id.
 * It loads or leaves scenes, adds a reply target and opens the input popup, asks to confirm a
 * delete, sends the text held in message_core to the current target, and opens the send-all or
 * write popups. The giftbox actions do nothing here.
 */
using UnityEngine;
using System.Collections;

public class message_button : CommonButton
{
    private message_core message;
    protected override void Awake()
    {
        base.Awake();
        // Needs an object named Message carrying message_core, because the reply, send and back
        // actions use it.
        message = GameObject.Find("Message").GetComponent<message_core>();
        buttonSound = true;
    }

    protected override void Start()
    {
        base.Start();
    }


    public override IEnumerator buttonFunc()
    {
        switch (menuFunc)
        {
            case "loadScene":
                GM.pushLoadScene("scene_" + menuFuncValue);
                break;

            case "back":
                // Input on the message screen is disabled and the loading screen shown before the
                // scene is popped.
                message.canInput = false;
                GM.setLoadingScreen(true);
                GM.popLoadScene();
                break;

            case "message_reply":
                // The id is added to sendingIdList before the popup opens, so the send can use it.
                message.sendingIdList.Add(menuFuncValue);
                message.openInputPopup(menuFunc, menuFuncValue);
                break;

            case "message_delete":
                GameObject deletePopup = Instantiate(GM.popupPrefab) as GameObject;
                // Deletion waits for the popup's OK action, which carries the message id.
                deletePopup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("message_4"), "message_delete", menuFuncValue);
                break;

            case "message_send_target":
                message.doSendMessage("target", message.msgStr);
                break;

            case "message_send_all":                
                message.openInputPopup(menuFunc, null);
                break;

            case "message_write":
                GameObject inputPopup = Instantiate(GM.popupPrefab) as GameObject;
                inputPopup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.InputText, "inputmessage", string.Empty, "inputmessage", "target");
                break;
            
            case "giftbox_get":
                break;

            case "giftbox_get_all":
                break;
        }

        yield return null;
    }
    
}
