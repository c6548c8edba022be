/*
 * Masked password prompt shown before a password change. initCheckPopup sets the message, shows
 * the stored ID with its start masked, points the accept button at option_checkpassword and then
 * enables OnGUI.
 */
using UnityEngine;

using System;
using System.IO;
using System.Security.Cryptography;

public class option_passwordCheckPopup : CommonPopupCore
{
    public TextMesh popupIDText;

    private bool loaded = false;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Each frame removes tabs and line breaks, trims outer spaces and caps the input at 15
    /// characters.
    /// </summary>
    override protected void OnGUI()
    {
        if (loaded)
        {
            if (popupInputText == null)
                popupInputText = string.Empty;
            popupStyle.fontSize = CommonFunc.calcFontSize(25f);
            popupInputText = GUI.PasswordField(popupInputTextRect, popupInputText.Replace("\t", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty).Trim(), "*"[0],15, popupStyle);
        }
    }

    public void initCheckPopup()
    {
        objectInputField.enabled = true;
        objectTextContents.GetComponent<TextMesh>().text = StringManager.getString("option_11");
        popupIDText.text = "ID : " + getIDEncrpyt();

        popupInputTextRect = CommonFunc.calcScreenRect(453, 295, 440, 64);
        buttonAccept.GetComponent<CommonPopupButton>().menuFunc = "option_checkpassword";
        // OnGUI draws nothing until this is set, because the input rect is assigned just above.
        loaded = true;
    }

    string getIDEncrpyt()
    {
        string savePath = CommonFunc.pathForDocumentsFile("login.data");
        string[] loginData = File.ReadAllLines(savePath);
        string loginID = CommonCrypt.DecryptString_Aes(loginData[0], "LOGIN_DATA_KEY");
        char[] loginIDArray = loginID.ToCharArray();
        for (int i = 0; i < 3; i++)
        {
            loginIDArray[i] = '*';
        }
        return new string(loginIDArray);
    }
}
