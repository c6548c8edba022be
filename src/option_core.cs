/*
 * Runs the options screen, which has three panels: options, email registration and password
 * change. Start reads the saved login ID from login.data and fills labels, volume controls and
 * toggle buttons from the shared game data. Two coroutines slide the panels in and out with
 * tweens, and each sets nowScreen only when its slide has finished. OnGUI draws the input fields
 * of the panel in front, and Update shows placeholder text in any field that is empty.
 * Registration and password change check their inputs and show popups on failure, then post a
 * pipe-joined string through the game manager's network coroutine. On success they rewrite
 * login.data and refresh the options panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

public class option_core : MonoBehaviour {
    /// <summary>
    /// Selects which panel receives input; OnGUI draws fields only for register and change, and
    /// option draws nothing.
    /// </summary>
    public enum screenType
    {
        option,
        register,
        change
    };
    /// <summary>
    /// Assigned only after a slide coroutine's 0.5 s wait, so fields never appear over a panel that
    /// is still moving.
    /// </summary>
    public screenType nowScreen;

    private GameManager GM;

    //global objects
    public option_volume bgmVolume;
    public option_volume effectVolume;
    public option_volume voiceVolume;
    public option_button noticeButton;
    public option_button skipButton;

    public GameObject optionWindow;
    public GameObject registerWindow;
    public GameObject pwdChangeWindow;

    public GameObject backButton;
    public GameObject cancelButton;
    public GameObject saveButton;

    public GameObject passwordInputPopup;

    public GameObject userinfoButton;

    public Sprite pwdChangeSprite;

    public TextMesh emailText;
    public TextMesh birthMonthText;
    public TextMesh birthDayText;
    public TextMesh friendCodeText;
    public TextMesh rhythmDelayText;

    /// <summary>
    /// Label slots behind the immediate-mode fields: 0–5 belong to the registration panel and 6–7
    /// to the password change panel.
    /// </summary>
    public TextMesh[] registerTextMeshs;
    /// <summary>
    /// Placeholder strings; slot 4 serves both the birth month and birth day labels, and slots 1
    /// and 2 also serve the change panel.
    /// </summary>
    public string[] textMeshsBaseString;

    public GUIStyle registerGUIStyle;

    public List<GameObject> buttons;
    /// <summary>
    /// Offsets of each input field relative to its panel, keyed by name; OnGUI adds the panel's
    /// transform position to get the final rect.
    /// </summary>
    private Dictionary<string, Rect> registerRects;

    /// <summary>
    /// First valid submit only sets this and asks for confirmation; the second submit actually
    /// posts the registration.
    /// </summary>
    private bool inRegister = false;
    [HideInInspector]
    public bool couponReg = false;

    //register
    private string emailStr = string.Empty;
    private string passwordStr_reg = string.Empty;
    private string passwordChkStr_reg = string.Empty;
    private string codeStr = string.Empty;
    
    private string birthMonthStr = string.Empty;
    private string birthDayStr = string.Empty;

    //change
    private string passwordStr_chg = string.Empty;
    private string passwordChkStr_chg = string.Empty;

    //ID
    private string loginID = string.Empty;

    /// <summary>
    /// Converts fixed design-space rectangles to screen rectangles through calcScreenRect; must run
    /// before OnGUI looks up any key or the lookup throws.
    /// </summary>
    void initRects()
    {
        registerRects = new Dictionary<string, Rect>();
        registerRects.Add("registerEmail", CommonFunc.calcScreenRect(370, 150, 460, 55));
        registerRects.Add("registerCode", CommonFunc.calcScreenRect(370, 231, 460, 55));
        registerRects.Add("registerPW", CommonFunc.calcScreenRect(370, 314, 460, 55));
        registerRects.Add("registerPWCH", CommonFunc.calcScreenRect(370, 396, 460, 55));

        registerRects.Add("birthMon", CommonFunc.calcScreenRect(455, 479, 100, 55));
        registerRects.Add("birthDay", CommonFunc.calcScreenRect(705, 479, 100, 55));

        registerRects.Add("changePW", CommonFunc.calcScreenRect(370, 345, 460, 55));
        registerRects.Add("changePWCH", CommonFunc.calcScreenRect(370, 448, 460, 55));
    }

    void Awake()
    {
        // Every other method reaches shared data, audio, popups and networking through GM, so it
        // is resolved here before Start runs.
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_01", true));
    }

    void Update()
    {
        // While the network indicator is hidden, a null or empty value shows its placeholder, and
        // a non-empty value clears the label because the GUI field draws the text itself.
        if (!GM.networkWorkingObjectSet.activeSelf)
        {
            if (emailStr == string.Empty || emailStr == null)
                registerTextMeshs[0].text = textMeshsBaseString[0];
            else
                registerTextMeshs[0].text = string.Empty;

            if (passwordStr_reg == string.Empty || passwordStr_reg == null)
                registerTextMeshs[1].text = textMeshsBaseString[1];
            else
                registerTextMeshs[1].text = string.Empty;

            if (passwordChkStr_reg == string.Empty || passwordChkStr_reg == null)
                registerTextMeshs[2].text = textMeshsBaseString[2];
            else
                registerTextMeshs[2].text = string.Empty;

            if (codeStr == string.Empty || codeStr == null)
                registerTextMeshs[3].text = textMeshsBaseString[3];
            else
                registerTextMeshs[3].text = string.Empty;

            if (birthMonthStr == string.Empty || birthMonthStr == null)
                registerTextMeshs[4].text = textMeshsBaseString[4];
            else
                registerTextMeshs[4].text = string.Empty;

            if (birthDayStr == string.Empty || birthDayStr == null)
                registerTextMeshs[5].text = textMeshsBaseString[4];
            else
                registerTextMeshs[5].text = string.Empty;

            if (passwordStr_chg == string.Empty || passwordStr_chg == null)
                registerTextMeshs[6].text = textMeshsBaseString[1];
            else
                registerTextMeshs[6].text = string.Empty;

            if (passwordChkStr_chg == string.Empty || passwordChkStr_chg == null)
                registerTextMeshs[7].text = textMeshsBaseString[2];
            else
                registerTextMeshs[7].text = string.Empty;
        }
    }

    void OnGUI()
    {
        // Draws nothing while any Popup-tagged object exists, so the fields neither cover a popup
        // nor take its keyboard input.
        if (!GameObject.FindGameObjectWithTag("Popup"))
        {
            if(nowScreen == screenType.register)
            {
                // During a network call the editable fields are not drawn; the labels show the
                // values instead, with passwords masked by ReplaceChar, so the panel stays
                // readable but cannot be edited.
                if(GM.networkWorkingObjectSet.activeSelf)
                {
                    registerTextMeshs[0].text = emailStr;
                    registerTextMeshs[1].text = codeStr;
                    registerTextMeshs[2].text = CommonFunc.ReplaceChar(passwordStr_reg, '*');
                    registerTextMeshs[3].text = CommonFunc.ReplaceChar(passwordChkStr_reg, '*');
                    registerTextMeshs[4].text = birthMonthStr;
                    registerTextMeshs[5].text = birthDayStr;
                }
                else
                {
                    // Length caps: 47 characters for the email, 25 for the code and both
                    // passwords, and 2 for each birth field.
                    emailStr = GUI.TextField(new Rect(registerWindow.transform.position.x + registerRects["registerEmail"].xMin, registerWindow.transform.position.y + registerRects["registerEmail"].yMin, registerRects["registerEmail"].width, registerRects["registerEmail"].height), emailStr, 47, registerGUIStyle);
                    codeStr = GUI.TextField(new Rect(registerWindow.transform.position.x + registerRects["registerCode"].xMin, registerWindow.transform.position.y + registerRects["registerCode"].yMin, registerRects["registerCode"].width, registerRects["registerCode"].height), codeStr, 25, registerGUIStyle);
                    passwordStr_reg = GUI.PasswordField(new Rect(registerWindow.transform.position.x + registerRects["registerPW"].xMin, registerWindow.transform.position.y + registerRects["registerPW"].yMin, registerRects["registerPW"].width, registerRects["registerPW"].height), passwordStr_reg, "*"[0], 25, registerGUIStyle);
                    passwordChkStr_reg = GUI.PasswordField(new Rect(registerWindow.transform.position.x + registerRects["registerPWCH"].xMin, registerWindow.transform.position.y + registerRects["registerPWCH"].yMin, registerRects["registerPWCH"].width, registerRects["registerPWCH"].height), passwordChkStr_reg, "*"[0], 25, registerGUIStyle);
                    birthMonthStr = GUI.TextField(new Rect(registerWindow.transform.position.x + registerRects["birthMon"].xMin, registerWindow.transform.position.y + registerRects["birthMon"].yMin, registerRects["birthMon"].width, registerRects["birthMon"].height), birthMonthStr, 2, registerGUIStyle);
                    // Non-digits are stripped after the 2-character cap, so typing "1a" leaves "1"
                    // and the field can never hold letters.
                    birthMonthStr = Regex.Replace(birthMonthStr, @"[^0-9]", string.Empty);
                    birthDayStr = GUI.TextField(new Rect(registerWindow.transform.position.x + registerRects["birthDay"].xMin, registerWindow.transform.position.y + registerRects["birthDay"].yMin, registerRects["birthDay"].width, registerRects["birthDay"].height), birthDayStr, 2, registerGUIStyle);
                    birthDayStr = Regex.Replace(birthDayStr, @"[^0-9]", string.Empty);
                }
            }
            else if(nowScreen == screenType.change)
            {
                if (GM.networkWorkingObjectSet.activeSelf)
                {
                    registerTextMeshs[6].text = CommonFunc.ReplaceChar(passwordStr_chg, '*');
                    registerTextMeshs[7].text = CommonFunc.ReplaceChar(passwordChkStr_chg, '*');
                }
                else
                {
                    passwordStr_chg = GUI.PasswordField(new Rect(pwdChangeWindow.transform.position.x + registerRects["changePW"].xMin, pwdChangeWindow.transform.position.y + registerRects["changePW"].yMin, registerRects["changePW"].width, registerRects["changePW"].height), passwordStr_chg, "*"[0], 25, registerGUIStyle);
                    passwordChkStr_chg = GUI.PasswordField(new Rect(pwdChangeWindow.transform.position.x + registerRects["changePWCH"].xMin, pwdChangeWindow.transform.position.y + registerRects["changePWCH"].yMin, registerRects["changePWCH"].width, registerRects["changePWCH"].height), passwordChkStr_chg, "*"[0], 25, registerGUIStyle);
                }
            }
        }
    }
	// Use this for initialization
	void Start () {
        if(File.Exists(CommonFunc.pathForDocumentsFile("login.data")))
        {
            string savePath = CommonFunc.pathForDocumentsFile("login.data");
            string[] loginData = File.ReadAllLines(savePath);
            loginID = CommonCrypt.DecryptString_Aes(loginData[0], "LOGIN_DATA_KEY");
        }
        registerGUIStyle.fontSize = CommonFunc.calcFontSize(25f);
       
        // Rects must exist before the first OnGUI call, and initOption needs loginID, which is set
        // above.
        initRects();
        initOption();
        GM.showFiveRocksPlacement("OnOption");
        GM.setLoadingScreen(false);
	}
	
    /// <summary>
    /// Refreshes every label and widget from GameManager data; it is called again after
    /// registration or password change so the panel shows the new state.
    /// </summary>
    void initOption()
    {
        if (GM.GM.Gamedata.registered_email)
        {
            // For a registered account, the user-info button turns into the password-change entry
            // point by swapping its sprite and its menuFunc.
            userinfoButton.GetComponent<SpriteRenderer>().sprite = pwdChangeSprite;
            userinfoButton.GetComponent<option_button>().menuFunc = "pwdchange_input";

            emailText.text = loginID;
            // Shrinks the email text as it grows: 32 characters gives 7.5, 26 gives 9.5, and 25 or
            // fewer gives 11.
            if (loginID.Length > 35)
                emailText.characterSize = 6;
            else if (loginID.Length > 30)
                emailText.characterSize = 7.5f;
            else if (loginID.Length > 25)
                emailText.characterSize = 9.5f;
            else
                emailText.characterSize = 11f;

            birthMonthText.text = GM.GM.User.birth_month.ToString();
            birthDayText.text = GM.GM.User.birth_day.ToString();
            friendCodeText.text = GM.GM.User.recommender_code;
        }
        else
        {
            // Without a registered email, the birth labels keep their current text and only the
            // friend code label is replaced.
            friendCodeText.text = StringManager.getString("option_17");
        }
        // deviceDelay is stored in seconds and shown in milliseconds, so 0.015 is displayed as
        // "15".
        rhythmDelayText.text = (GM.GM.Gamedata.deviceDelay * 1000.0f).ToString();
        
        bgmVolume.SetVolume();
        effectVolume.SetVolume();
        voiceVolume.SetVolume();

        noticeButton.SetButton();
        skipButton.SetButton();
    }

    /// <summary>
    /// Clears all registration inputs and disables button colliders so no tap can start another
    /// transition during the 0.5 s slide. The save, cancel and back buttons move by relative
    /// offsets, so every open must be paired with a close to bring them back.
    /// </summary>
    public IEnumerator setRegisterWindow(bool onoff)
    {
        GM.setLoadingScreen(true);

        emailStr = string.Empty;
        passwordStr_reg = string.Empty;
        passwordChkStr_reg = string.Empty;
        birthDayStr = string.Empty;
        birthMonthStr = string.Empty;
        codeStr = string.Empty;
        foreach (GameObject button in buttons)
        {
            button.GetComponent<BoxCollider>().enabled = false;
        }
        if (onoff)
        {
            iTween.MoveTo(optionWindow, new Vector3(-1500, -5, 5), 0.5f);
            iTween.MoveTo(pwdChangeWindow, new Vector3(-1500, 10, 5), 0.5f);
            iTween.MoveTo(registerWindow, new Vector3(0, 10, 0), 0.5f);
            iTween.MoveBy(saveButton, new Vector3(0, 100), 0.5f);
            iTween.MoveBy(cancelButton, new Vector3(0, 100), 0.5f);
            iTween.MoveBy(backButton, new Vector3(0, -100), 0.5f);
            yield return new WaitForSeconds(0.5f);

			nowScreen = screenType.register;
        }
        else
        {
            iTween.MoveTo(optionWindow, new Vector3(0, -5, 5), 0.5f);
            iTween.MoveTo(pwdChangeWindow, new Vector3(-1500, 10, 5), 0.5f);
            iTween.MoveTo(registerWindow, new Vector3(-1500, 10, 0), 0.5f);
            iTween.MoveBy(saveButton, new Vector3(0, -100), 0.5f);
            iTween.MoveBy(cancelButton, new Vector3(0, -100), 0.5f);
            iTween.MoveBy(backButton, new Vector3(0, 100), 0.5f);
            yield return new WaitForSeconds(0.5f);

            nowScreen = screenType.option;
        }
        foreach (GameObject button in buttons)
        {
            button.GetComponent<BoxCollider>().enabled = true;
        }

        GM.setLoadingScreen(false);
    }

    /// <summary>
    /// val is a percent step: "10" adds 0.1 and "-10" subtracts it. The result is clamped, so 0.95
    /// + 0.1 becomes 1.0 and any sum at or below 0 becomes 0. float.Parse throws on non-numeric
    /// text.
    /// </summary>
    public void changeVolume(string type, string val)
    {
        float volume = float.Parse(val) / 100;
        switch (type)
        {
            case "bgm":
                if (GM.GM.Gamedata.bgmVol + volume > 1)
                    GM.GM.Gamedata.bgmVol = 1.0f;
                else if (GM.GM.Gamedata.bgmVol + volume <= 0)
                    GM.GM.Gamedata.bgmVol = 0.0f;
                else
                    GM.GM.Gamedata.bgmVol += volume;
                // The matching widget is refreshed so it shows the clamped value.
                bgmVolume.SetVolume();
                break;
            case "se":
                if (GM.GM.Gamedata.effectVol + volume > 1)
                    GM.GM.Gamedata.effectVol = 1.0f;
                else if (GM.GM.Gamedata.effectVol + volume <= 0)
                    GM.GM.Gamedata.effectVol = 0.0f;
                else
                    GM.GM.Gamedata.effectVol += volume;
                effectVolume.SetVolume();
                break;
            case "voice":
                if (GM.GM.Gamedata.voiceVol + volume > 1)
                    GM.GM.Gamedata.voiceVol = 1.0f;
                else if (GM.GM.Gamedata.voiceVol + volume <= 0)
                    GM.GM.Gamedata.voiceVol = 0.0f;
                else
                    GM.GM.Gamedata.voiceVol += volume;
                voiceVolume.SetVolume();
                break;
        }
        // Runs for every call, including a type that matches no case, in which case no volume
        // changes.
        GM.SetOption(false);
    }

    /// <summary>
    /// Checks fields in a fixed order and stops at the first failure, showing exactly one warning
    /// popup: email, then password, then confirmation, then birth date.
    /// </summary>
    public bool checkRegister()
    {
        bool isOK = true;
        GameObject popupObject;

        string e = emailStr;
        if (e.Length == 0 || e.Equals(string.Empty) || e.Equals(" "))
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_0"));
            isOK = false;
            return isOK;
        }
        if (e.Contains(" "))
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_1"));
            isOK = false;
            return isOK;
        }
        if (e.Contains("@"))
        {
            if (!e.Split('@')[1].Contains(".") || e.Split('@')[1].Contains(" "))
            {
                popupObject = Instantiate(GM.popupPrefab) as GameObject;
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_2"));
                isOK = false;
                return isOK;
            }
        }
        else if (!e.Contains("@"))
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_2"));
            isOK = false;
            return isOK;
        }
        //check Password
        if (passwordStr_reg.Length == 0 || passwordStr_reg.Equals(" ") || passwordStr_reg.Equals(string.Empty))
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_3"));
            isOK = false;
            return isOK;
        }
        if (passwordStr_reg.Contains(" "))
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_4"));
            isOK = false;
            return isOK;
        }
        // Passwords need at least 6 characters; the input field already caps them at 25.
        if (passwordStr_reg.Length < 6)
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_5"));
            isOK = false;
            return isOK;
        }
        //check password confirmation
        if (passwordChkStr_reg.Length == 0)
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_6"));
            isOK = false;
            return isOK;
        }
        // Ordinal string comparison, so the password and its confirmation must match exactly,
        // including case.
        if (passwordStr_reg != passwordChkStr_reg)
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_7"));
            isOK = false;
            return isOK;
        }

        //check Birth
        int input_month;
        int input_day;
        // A failed parse leaves 0, which falls below 1, so an empty month or day is rejected by
        // the range checks that follow.
        int.TryParse(birthMonthStr, out input_month);
        int.TryParse(birthDayStr, out input_day);

        if (input_month > 12 || input_month < 1)
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_8"));
            isOK = false;
            return isOK;
        }
        // The day is checked only against 1–31, not against the month's length, so 2 and 31 pass.
        if (input_day > 31 || input_day < 1)
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_8"));
            isOK = false;
            return isOK;
        }

        return isOK;
    }

    /// <summary>
    /// Waits one frame before validating. The first valid pass only sets inRegister and shows the
    /// option_9 confirmation; the next call sends the request.
    /// </summary>
    public IEnumerator registerEmail()
    {
        yield return null;
        if (checkRegister())
        {
            if (inRegister)
            {
                string prev_email = string.Empty;
                string prev_password = string.Empty;

                // The previously saved email and password are included in the request; both stay
                // empty when login.data does not exist.
                if (File.Exists(CommonFunc.pathForDocumentsFile("login.data")))
                {
                    string savePath = CommonFunc.pathForDocumentsFile("login.data");
                    string[] loginData = File.ReadAllLines(savePath);
                    prev_email = CommonCrypt.DecryptString_Aes(loginData[0], "LOGIN_DATA_KEY");
                    prev_password = CommonCrypt.DecryptString_Aes(loginData[1], "LOGIN_DATA_KEY");
                }

                // Payload field order: email | MD5 of new password | previous email | previous
                // password | month | day, with the code appended as a seventh field only when it
                // is non-empty.
                string totalStr = emailStr + "|" + CommonFunc.GetMd5Hash(passwordStr_reg) + "|" + prev_email + "|" + prev_password + "|" + birthMonthStr + "|" + birthDayStr;
                if (codeStr != string.Empty && codeStr != null)
                    totalStr += "|" + codeStr; 
                yield return StartCoroutine(GM.network(Constains.networkType.postRegister, new string[] { totalStr }));
                // After a network error nothing is saved and inRegister stays true, so the next
                // submit posts again without asking for confirmation.
                if (!GM.getNetworkError())
                {
                    GM.GM.Gamedata.registered_email = true;

                    string[] writeData = new string[3];
                    writeData[0] = CommonCrypt.EncryptString_Aes(emailStr, "LOGIN_DATA_KEY");
                    writeData[1] = CommonCrypt.EncryptString_Aes(passwordStr_reg, "LOGIN_DATA_KEY");
                    writeData[2] = GM.GM.Gamedata.registered_email.ToString();
                    File.WriteAllLines(CommonFunc.pathForDocumentsFile("login.data"), writeData);

                    inRegister = false;
					loginID = emailStr;
					if (couponReg)
					{
						GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
					    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_29"));
	                }
					else
					{
						GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
	                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_28"));
					}
                    // The panel slides back first, then initOption picks up the new loginID and
                    // the registered state.
                    yield return StartCoroutine(setRegisterWindow(false));
                    initOption();
                }
            }
            else
            {
                inRegister = true;
                GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_9"));
            }
        }
    }

    public void checkPassword(string password)
    {
        string savedPW = string.Empty;
        string inputPW = CommonCrypt.EncryptString_Aes(password, "LOGIN_DATA_KEY");

        if (File.Exists(CommonFunc.pathForDocumentsFile("login.data")))
        {
            string savePath = CommonFunc.pathForDocumentsFile("login.data");
            string[] loginData = File.ReadAllLines(savePath);
            savedPW = loginData[1];
        }

        if (inputPW == savedPW)
        {
            StartCoroutine(setPwdChangeWindow(true));
        }
        else
        {
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, string.Empty, StringManager.getString("option_10"));

            // A wrong password shows a single-button popup with the cancel button hidden.
            popupObject.GetComponent<CommonPopupCore>().buttonCancel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same slide sequence as setRegisterWindow but brings the password change panel forward; only
    /// the two change fields are cleared.
    /// </summary>
    public IEnumerator setPwdChangeWindow(bool onoff)
    {
        GM.setLoadingScreen(true);
        passwordStr_chg = string.Empty;
        passwordChkStr_chg = string.Empty;
        foreach (GameObject button in buttons)
        {
            button.GetComponent<BoxCollider>().enabled = false;
        }

        if (onoff)
        {
            iTween.MoveTo(optionWindow, new Vector3(-1500, -5, 5), 0.5f);
            iTween.MoveTo(pwdChangeWindow, new Vector3(0, 10, 5), 0.5f);
            iTween.MoveTo(registerWindow, new Vector3(-1500, 10, 0), 0.5f);
            iTween.MoveBy(saveButton, new Vector3(0, 100), 0.5f);
            iTween.MoveBy(cancelButton, new Vector3(0, 100), 0.5f);
            iTween.MoveBy(backButton, new Vector3(0, -100), 0.5f);
            yield return new WaitForSeconds(0.5f);
            nowScreen = screenType.change;
        }
        else
        {
            iTween.MoveTo(optionWindow, new Vector3(0, -5, 5), 0.5f);
            iTween.MoveTo(pwdChangeWindow, new Vector3(-1500, 10, 5), 0.5f);
            iTween.MoveTo(registerWindow, new Vector3(-1500, 10, 0), 0.5f);
            iTween.MoveBy(saveButton, new Vector3(0, -100), 0.5f);
            iTween.MoveBy(cancelButton, new Vector3(0, -100), 0.5f);
            iTween.MoveBy(backButton, new Vector3(0, 100), 0.5f);
            yield return new WaitForSeconds(0.5f);
            nowScreen = screenType.option;
        }
        foreach (GameObject button in buttons)
        {
            button.GetComponent<BoxCollider>().enabled = true;
        }

        GM.setLoadingScreen(false);
    }
    
    /// <summary>
    /// Applies the same password rules and messages as the registration check: non-empty, no
    /// spaces, at least 6 characters, confirmed exactly.
    /// </summary>
    bool checkChange()
    {
        bool isOK = true;
        GameObject popupObject;

        if (passwordStr_chg.Length == 0 || passwordStr_chg.Equals(" ") || passwordStr_chg.Equals(string.Empty))
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_3"));
            isOK = false;
            return isOK;
        }
        if (passwordStr_chg.Contains(" "))
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_4"));
            isOK = false;
            return isOK;
        }
        if (passwordStr_chg.Length < 6)
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_5"));
            isOK = false;
            return isOK;
        }
        //check password confirmation
        if (passwordChkStr_chg.Length == 0)
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_6"));
            isOK = false;
            return isOK;
        }
        if (passwordStr_chg != passwordChkStr_chg)
        {
            popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("option_7"));
            isOK = false;
            return isOK;
        }

        return isOK;
    }

    public IEnumerator changePassword()
    {
        yield return null;
        if (checkChange())
        {
            string useremail = string.Empty;
            string prev_password = string.Empty;

            if (File.Exists(CommonFunc.pathForDocumentsFile("login.data")))
            {
                string savePath = CommonFunc.pathForDocumentsFile("login.data");
                string[] loginData = File.ReadAllLines(savePath);
                useremail = CommonCrypt.DecryptString_Aes(loginData[0], "LOGIN_DATA_KEY");
                prev_password = CommonCrypt.DecryptString_Aes(loginData[1], "LOGIN_DATA_KEY");
            }

            // Payload: email | MD5 of new password | email | MD5 of old password, with the email
            // and old password taken from login.data.
            string totalStr = useremail + "|" + CommonFunc.GetMd5Hash(passwordStr_chg) + "|" + useremail + "|" + CommonFunc.GetMd5Hash(prev_password);
            yield return StartCoroutine(GM.network(Constains.networkType.postPassword, new string[] { totalStr }));
            if (!GM.getNetworkError())
            {
                GM.GM.Gamedata.registered_email = true;

                string[] writeData = new string[3];
                writeData[0] = CommonCrypt.EncryptString_Aes(useremail, "LOGIN_DATA_KEY");
                writeData[1] = CommonCrypt.EncryptString_Aes(passwordStr_chg, "LOGIN_DATA_KEY");
                writeData[2] = GM.GM.Gamedata.registered_email.ToString();
                File.WriteAllLines(CommonFunc.pathForDocumentsFile("login.data"), writeData);

                yield return StartCoroutine(setPwdChangeWindow(false));
                initOption();
            }
        }
    }

    /// <summary>
    /// Input is milliseconds: "20" stores 0.02 s. Text that does not parse leaves the setting, the
    /// label and the saved options unchanged.
    /// </summary>
    public void setRhythmDelayText(string inputText)
    {
        float delayTime = 0.0f;
        if (float.TryParse(inputText, out delayTime))
        {
            GM.GM.Gamedata.deviceDelay = delayTime * 0.001f;
            rhythmDelayText.text = inputText;
            GM.SetOption(false);
        }
    }
}
