/*
 * Dispatches on this button's menuFunc: back pops the scene through GM.popLoadScene. Download and
 * delete only open an OK popup carrying voiceDownload or voiceDelete plus menuFuncValue, and the
 * popup's handler does the work.
 */
using UnityEngine;
using System.Collections;

public class voiceAssetDownloader_button : CommonButton
{
    public override IEnumerator buttonFunc()
    {
        switch ( menuFunc )
        {
            case "back":
                GM.popLoadScene();
                break;
            case "download":
                // The value "0" means every character, as in voiceAssetDownloader_core, so it gets
                // the option_23 text instead of option_21.
                if ( menuFuncValue == "0" )
                {
                    GameObject popupDownloadObj = Instantiate( GM.popupPrefab ) as GameObject;
                    popupDownloadObj.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "voicedownload", StringManager.getString( "option_23" ), "voiceDownload", menuFuncValue );
                }
                else
                {
                    GameObject popupDownloadObj = Instantiate( GM.popupPrefab ) as GameObject;
                    popupDownloadObj.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "voicedownload", StringManager.getString( "option_21" ), "voiceDownload", menuFuncValue );
                }
                break;
            case "delete":
                GameObject popupDeleteObj = Instantiate( GM.popupPrefab ) as GameObject;
                popupDeleteObj.GetComponent<CommonPopupCore>().initPopup( CommonPopupCore.popupType.OK, "warning", StringManager.getString( "option_22" ), "voiceDelete", menuFuncValue );
                break;
        }

        yield return null;
    }
}
