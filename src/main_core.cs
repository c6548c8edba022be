/*
 * Runs the main menu scene. Start loads the banner bundle and runs initMain, which fetches the
 * main frame, sets the badges and picks the character to show. It then builds up to two banners
 * and, outside the tutorial, starts music, the news ticker and analytics user properties. Next it
 * hides the loading screen and runs startMainSeq, which plays a greeting voice and leaves an
 * idle-voice loop running. Last, it queues any pending achievements. mainCharID, set in initMain,
 * is the shared state that the voice methods, startMainSeq and callScriptEngine read, so it must
 * be set before they run. Voice names join a prefix, the card's character_id and a two-digit
 * variant.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using static Constains;

public class main_core : MonoBehaviour
{
    public Transform[] mainButtonObjectSet;

    public main_button newsButton;
    public main_button giftButton;
    public main_button officeButton;
    public main_button messageButton;
    public main_button questButton;

    public GameObject mentalButton;

    public SpriteRenderer newsIcon;
    public TextMesh newsText;

    // personal information.    
    public CommonCharacter secCharObject;

    public Transform bannerPosition;
    public GameObject bannerObjectPrefab;

    private GameManager GM;
    private ArchievementManager ACM;

    private int index;
    /// <summary>
    /// Time.time of the last idle voice, read by mainLoopVoice.
    /// </summary>
    private float updateTime;
    /// <summary>
    /// Card id of the character on screen; 0 means none, which skips display and voices.
    /// </summary>
    private int mainCharID = 0;
    private string mainCharXML;
    /// <summary>
    /// True when initMain picked a low-mental card instead of the secretary.
    /// </summary>
    private bool mainCharMental = false;

    void Awake()
    {
        // Needs an object tagged GAMEMASTER in the scene, because Start uses GM at once.
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
    }

    IEnumerator Start()
    {
        yield return StartCoroutine(GM.loadAssetBundle("banner.unity3d"));
        yield return StartCoroutine(initMain());
        yield return StartCoroutine(initBanner());

        // Tutorial runs skip music, news and analytics properties, but still get the placement,
        // loading-screen and option steps below.
        if(!GM.tutorial)
        {
            StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_01", true));

            initNews();

            // Sends user id, level and friend count, then cohort slots 1 to 5: ranking, card
            // count, distinct characters, max-level cards and store type.
            FiveRocksUnity.FiveRocks.SetUserId(GM.GM.User.user_id.ToString());
            FiveRocksUnity.FiveRocks.SetUserLevel(GM.GM.User.level);
            FiveRocksUnity.FiveRocks.SetUserFriendCount(GM.GM.User.friend_number);
            FiveRocksUnity.FiveRocks.SetUserCohortVariable(1, GM.GM.User.user_ranking.ToString());
            FiveRocksUnity.FiveRocks.SetUserCohortVariable(2, GM.GM.CardList.Count.ToString());
            FiveRocksUnity.FiveRocks.SetUserCohortVariable(3, CountCharacterNumber().ToString());
            FiveRocksUnity.FiveRocks.SetUserCohortVariable(4, CountMaxLevelCard().ToString());
            FiveRocksUnity.FiveRocks.SetUserCohortVariable(5, GM.storeType.ToString());
        }

        GM.showFiveRocksPlacement("OnMain");

        GM.setLoadingScreen(false);

        GM.SetOption(false);
        // This waits only for the greeting voice; the idle loop started inside keeps running
        // alone.
        yield return StartCoroutine(startMainSeq());

        if (GM.GM.Gamedata.archieves.Count > 0)
        {
            yield return StartCoroutine(GM.loadAssetBundle("achievement.unity3d"));
            // The pending id list is cleared only when at least one id matched an achievement;
            // otherwise the ids stay for a later visit.
            if (initAchievement())
            {
                GM.GM.Gamedata.archieves = new List<string>();
            }
        }
    }

    /// <summary>
    /// Returns true when more than four whole days have passed since the stored time. The stored
    /// time is replaced with now before comparing, so each call resets it. For example, 5 days 3
    /// hours ago gives Days=5 and true, while 4 days 23 hours gives false.
    /// </summary>
    protected bool lastLoginCheck()
    {
        DateTime loginTime = System.DateTime.Now;

        // On the first run there is no stored time, so the file is created and the result is
        // false.
        if (!File.Exists(CommonFunc.pathForDocumentsFile("date.data")))
        {
            string[] writedata = new string[]{loginTime.ToBinary().ToString()};
	        File.WriteAllLines(CommonFunc.pathForDocumentsFile("date.data"), writedata);
            return false;
        }
        
        string[] filedata = File.ReadAllLines(CommonFunc.pathForDocumentsFile("date.data"));
        string[] writedata2 = new string[]{loginTime.ToBinary().ToString()};
	    File.WriteAllLines(CommonFunc.pathForDocumentsFile("date.data"), writedata2);

        // The file holds a DateTime.ToBinary value as text on its first line.
        DateTime lastTime = DateTime.FromBinary((long)Int64.Parse(filedata[0]));

        TimeSpan span = loginTime - lastTime;
        if (span.Days > 4)
        return true;
        else
        return false;        
    }

    public IEnumerator mainStartVoice()
    {
        int secCharID = GM.GM.CardList.Find(x => x.id == mainCharID).character_id;
        DateTime nowTime = System.DateTime.Now;
        string playFileName = null;

        // On first login the flag is cleared, so this greeting plays once. A calendar voice comes
        // first, then a long-absence voice, then a random login voice.
        if (GM.firstLogin)
        {
            GM.firstLogin = false;
            playFileName = DateVoice();
            if (playFileName == null)
            {
                // Variants run from 01 to 03, because Random.Range with ints excludes its upper
                // bound.
                if (lastLoginCheck())
                    playFileName = "V_Ltime_" + secCharID.ToString() + "_" + UnityEngine.Random.Range(1,4).ToString("D2");
                else
                    playFileName = randomLoginVoice();
            }
        }
        else
        {
            // Later visits use the low-mental line when a low-mental card is shown, and an idle
            // voice otherwise.
            if (mainCharMental)
            {
                playFileName = "V_Mentallow_" + secCharID + "_01";
            }

            if (playFileName == null)
            {
                playFileName = randomIdleVoice();
            }
        }
        
        yield return StartCoroutine(GM.VM.playVoice(playFileName, secCharObject.gameObject, "v_" + secCharID + ".xml")); 
    }    

    /// <summary>
    /// Loops for as long as this component lives. The check runs at start and then after each
    /// 20-second wait, and a voice plays only once more than 60 seconds have passed. Starting at
    /// t=0, checks at 20, 40 and 60 fail, and the check at 80 plays. The timer resets before the
    /// voice starts.
    /// </summary>
    public IEnumerator mainLoopVoice()
    {
        updateTime = Time.time;

        int secCharID = GM.GM.CardList.Find(x => x.id == mainCharID).character_id;
        DateTime nowTime = System.DateTime.Now;

        while (true)
        {
            if (Time.time > updateTime + 60f)
            {
                updateTime = Time.time;
                string playFileName = randomIdleVoice();
                yield return StartCoroutine(GM.VM.playVoice(playFileName, secCharObject.gameObject, "v_" + secCharID + ".xml")); 
            }
            else
            {
                yield return new WaitForSeconds(20f);
            }
        }
    }

    /// <summary>
    /// Picks the appeal line on about 3 draws in 10 (Range(0,10) below 3). Otherwise it picks by
    /// local hour: 0–5 uses 24, 6–11 uses 06, 12–16 uses 12, 17–20 uses 17, and 21–23 uses 21, each
    /// with variant 01–03. At 14:30 this gives Timenotice12.
    /// </summary>
    private string randomIdleVoice()
    {
        string playFileName = null;
        int secCharID = GM.GM.CardList.Find(x => x.id == mainCharID).character_id;
        DateTime nowTime = System.DateTime.Now;

        if (UnityEngine.Random.Range(0, 10) < 3)
        {
            playFileName = "V_Appeal_" + secCharID.ToString() + "_01";
        }
        else if (nowTime.Hour < 6)
        {
            playFileName = "V_Timenotice24_" + secCharID.ToString() + "_" + UnityEngine.Random.Range(1,4).ToString("D2");
        }
        else if (nowTime.Hour < 12)
        {
            playFileName = "V_Timenotice06_" + secCharID.ToString() + "_" + UnityEngine.Random.Range(1,4).ToString("D2");
        }
        else if (nowTime.Hour < 17)
        {
            playFileName = "V_Timenotice12_" + secCharID.ToString() + "_" + UnityEngine.Random.Range(1,4).ToString("D2");
        }
        else if (nowTime.Hour < 21)
        {
            playFileName = "V_Timenotice17_" + secCharID.ToString() + "_" + UnityEngine.Random.Range(1,4).ToString("D2");
        }
        else
        {
            playFileName = "V_Timenotice21_" + secCharID.ToString() + "_" + UnityEngine.Random.Range(1,4).ToString("D2");
        }

        return playFileName;
    }

    /// <summary>
    /// Returns null on ordinary days so that the caller falls back. The player's birthday wins over
    /// the character's birthday, and both win over the fixed calendar days below.
    /// </summary>
    private string DateVoice()
    {
        Constains.cardStruct secChar = GM.GM.CardList.Find(x => x.id == mainCharID);
        int secCharID = secChar.character_id;
        DateTime nowTime = System.DateTime.Now; 

        string playFileName = null;
        if (nowTime.Month == GM.GM.User.birth_month
         && nowTime.Day == GM.GM.User.birth_day)
        {
            playFileName = "V_Pbirth_" + secCharID + "_01";
        }
        else if (nowTime.Month == secChar.birth_month
         && nowTime.Day == secChar.birth_day)
        {
            playFileName = "V_Cbirth_" + secCharID + "_01";
        }
        else
        {
            switch (nowTime.Month)
            {
                case 1:
                    if (nowTime.Day == 1) playFileName = "V_Newyear_" + secCharID + "_01";
                    break;

                case 2:
                    if (nowTime.Day == 14) playFileName = "V_Valentine_" + secCharID + "_01";
                    break;

                case 3:
                    if (nowTime.Day == 14) playFileName = "V_Whiteday_" + secCharID + "_01";
                    break;

                case 4:
                    if (nowTime.Day == 1) playFileName = "V_Afool_" + secCharID + "_01";
                    break;

                case 7:
                    if (nowTime.Day == 7) playFileName = "V_Tanabata_" + secCharID + "_01";
                    break;

                case 10:
                    if (nowTime.Day == 31) playFileName = "V_Halloween_" + secCharID + "_01";
                    break;

                case 12:
                    switch (nowTime.Day)
                    {
                        case 25:
                            playFileName = "V_Xmas_" + secCharID + "_01";
                            break;
                        
                        case 31:
                            playFileName = "V_Lastday_" + secCharID + "_01";
                            break;
                    }
                    break;
            }
        }

        return playFileName;
    }

    private string randomLoginVoice()
    {
        int secCharID = GM.GM.CardList.Find(x => x.id == mainCharID).character_id;
        DateTime nowTime = System.DateTime.Now;
        string playFileName = null;

        // Variant 01–03 for the shown card's character.
        playFileName = "V_Login_" + secCharID + "_" + UnityEngine.Random.Range(1,4).ToString("D2");
        return playFileName;
    }

    /// <summary>
    /// "char" plays touch variants 01–04 and "background" plays 05–07; any other touch type plays
    /// nothing. The voice is for the card in mainCharID, not always the secretary.
    /// </summary>
    public IEnumerator playCharTouchVoice(string touchType)
    {
        Constains.cardStruct secChar = GM.GM.CardList.Find(x => x.id == mainCharID);
        string secCharID = secChar.character_id.ToString();

        switch (touchType)
        {
            case "char":
                yield return StartCoroutine(GM.VM.playVoice("V_Ctouch_" + secCharID + "_" +  UnityEngine.Random.Range(1,5).ToString("D2"), secCharObject.gameObject, "v_" + secCharID + ".xml"));
                break;

            case "background":
                yield return StartCoroutine(GM.VM.playVoice("V_Ctouch_" + secCharID + "_" +  UnityEngine.Random.Range(5,8).ToString("D2"), secCharObject.gameObject, "v_" + secCharID + ".xml"));
                break;
        }

        yield return null;
    }

    private IEnumerator initMain()
    {
        GM.NoticeBar.transform.localPosition = new Vector3(-568, 320, -20);
        
        // Fetches the main frame data that the notice bar, card list, alarms and version checks
        // below read.
        yield return StartCoroutine(GM.network(networkType.getMainFrame));

        //Regular check START!
        if (GM.currentVersion.regular_check)
        {
            // The maintenance notice hides its cancel button, so the only choice is the popup's OK
            // action. This coroutine still goes on after showing it.
            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.transform.position += new Vector3(0, 0, -300f);
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", GM.currentVersion.regular_check_msg, "common_SceneMove", "Login");
            popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
        }
        //Regular check END!

        GM.NoticeBar.setNoticeBar(GM.GM.User);

        // SD sprites and the loading-screen walker always use the secretary card, even when
        // another card is shown.
        yield return StartCoroutine(GM.setSDSprites(GM.GM.CardList.Find(x => x.id == GM.GM.User.secretary_card).card_id));
        yield return StartCoroutine(GM.loadingScreen.GetComponent<loading_core>().SDChar.initSDChar(GM.GM.CardList.Find(x => x.id == GM.GM.User.secretary_card).card_id, "walking"));

        // Re-login runs before badges are set.
        if (GM.dayChanged)
            yield return StartCoroutine(reLogin());

        setButtonAlarm();

        // This reads firstLogin before startMainSeq clears it, so a first login always shows the
        // secretary even if some card is low on mental.
        if (!GM.firstLogin)
        {
            // When any card has mental of 30 or less, the first such card in CardList is shown,
            // and the mental button appears.
            if(GM.GM.CardList.Contains(GM.GM.CardList.Find(x => x.mental <= 30)))
            {
                CommonFunc.DebugLOG("Mental Low");
                mainCharID = GM.GM.CardList.Find(x => x.mental <= 30).id;
                mainCharMental = true;
                mentalButton.SetActive(true);
            }
            else
            {
                CommonFunc.DebugLOG("Secretary");
                mainCharID = GM.GM.User.secretary_card;
            }
        }
        else
        {
            CommonFunc.DebugLOG("Secretary");
            mainCharID = GM.GM.User.secretary_card;
        }

        // During the tutorial no character is drawn here, although mainCharID is still set.
        if(mainCharID != 0 && !GM.tutorial)
        {
            if(mainCharMental)
            {
                yield return StartCoroutine(secCharObject.setCharImage(GM.GM.CardList.Find(x =>  x.id == mainCharID).card_id, "1", "4", 1f));
            }
            else
            {
                yield return StartCoroutine(secCharObject.setCardID(GM.GM.CardList.Find(x => x.id == mainCharID).card_id, false, false, 1f, 1f));
            }
            secCharObject.setScale(1.2f);
        }
        
    }

    private IEnumerator startMainSeq()
    {
        // Slides the character to x=-250 over one second, whether or not a character was set.
        iTween.MoveTo(secCharObject.gameObject, iTween.Hash("x", -250, "time", 1));

        if (mainCharID != 0)
        {
            // Loads the secretary's voice XML; voice calls pass the shown card's XML name.
            GM.VM.XMLReadFile("v_" + GM.GM.CardList.Find(x => x.id == GM.GM.User.secretary_card).character_id.ToString() + ".xml");
            mainCharXML = "v_" + GM.GM.CardList.Find(x => x.id == mainCharID).character_id.ToString() + ".xml";
            
            // Every path through this method leaves firstLogin false. The non-tutorial path clears
            // it inside mainStartVoice when it was true.
            if(!GM.tutorial)
            {
                yield return StartCoroutine(mainStartVoice());
                StartCoroutine(mainLoopVoice());
            }
            else if(GM.firstLogin)
            {                
                GM.firstLogin = false;
            }
        }
        else
        {
            if(GM.firstLogin)
            {
                GM.firstLogin = false;
            }
        }
        yield return null;
    }

    private IEnumerator initBanner()
    {
        yield return null;

        //배너 생성 START!
        if (GM.GM.bannerList.Count > 0)
        {
            // Auction and vote banners take the top slot first; other banners fill a slot only
            // when those are missing.
            List<bannerStruct> aucNvot = GM.GM.bannerList.FindAll(x => x.type == "auction" || x.type == "vote");
            List<bannerStruct> etc = GM.GM.bannerList.FindAll(x => x.type != "auction" && x.type != "vote");
            
            int bannerFirst = 0;
            int bannerSecond = 0;

            // The second banner sits 150 units below the first under bannerPosition.
            if (aucNvot.Count > 0)
            {
                bannerFirst = UnityEngine.Random.Range(0, aucNvot.Count);
                GameObject banner1 = Instantiate(bannerObjectPrefab) as GameObject;
                banner1.transform.parent = bannerPosition;
                banner1.transform.localPosition = new Vector3(0, 0, 0);
                banner1.GetComponent<main_banner_object>().initBanner(aucNvot[bannerFirst]);
                // With two or more auction/vote banners, the second is a different one of them.
                if (aucNvot.Count > 1)
                {
                    bannerSecond = getRandomIndex(bannerFirst, aucNvot.Count);
                    GameObject banner2 = Instantiate(bannerObjectPrefab) as GameObject;
                    banner2.transform.parent = bannerPosition;
                    banner2.transform.localPosition = new Vector3(0, -150, 0);
                    banner2.GetComponent<main_banner_object>().initBanner(aucNvot[bannerSecond]);
                }
                else if (etc.Count > 0)
                {
                    // With exactly one auction/vote banner, the lower slot gets an index from the
                    // other banners chosen by getRandomIndex. The excluded index there is the
                    // first banner's index in the auction/vote list.
                    bannerSecond = getRandomIndex(bannerFirst, etc.Count);
                    GameObject banner2 = Instantiate(bannerObjectPrefab) as GameObject;
                    banner2.transform.parent = bannerPosition;
                    banner2.transform.localPosition = new Vector3(0, -150, 0);
                    banner2.GetComponent<main_banner_object>().initBanner(etc[bannerSecond]);
                }
            }
            else if (etc.Count>0)//경매, 투표가 없지만 기타배너는 있을 때
            {
                bannerFirst = UnityEngine.Random.Range(0, etc.Count);
                GameObject banner1 = Instantiate(bannerObjectPrefab) as GameObject;
                banner1.transform.parent = bannerPosition;
                banner1.transform.localPosition = new Vector3(0, 0, 0);
                banner1.GetComponent<main_banner_object>().initBanner(etc[bannerFirst]);
                if (etc.Count > 1)
                {
                    bannerSecond = getRandomIndex(bannerFirst, etc.Count);
                    GameObject banner2 = Instantiate(bannerObjectPrefab) as GameObject;
                    banner2.transform.parent = bannerPosition;
                    banner2.transform.localPosition = new Vector3(0, -150, 0);
                    banner2.GetComponent<main_banner_object>().initBanner(etc[bannerSecond]);
                }
            }            
        } //배너 생성 END!
    }

    /// <summary>
    /// Matches each pending id against archievementList and queues the matches for the achievement
    /// manager's animation, in stored order. It returns whether anything was queued.
    /// </summary>
    private bool initAchievement()
    {
        ACM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<ArchievementManager>();
        bool achieveExist = false;

        foreach (string acvStr in GM.GM.Gamedata.archieves)
        {
            string replaceCode = acvStr;
            // Quotation marks are stripped so that ids stored as quoted text still compare equal
            // to achieve_id.ToString().
            if (replaceCode.Contains("\""))
                replaceCode = replaceCode.Replace("\"", string.Empty);

            Constains.achievementStruct item = GM.GM.archievementList.Find(x => x.achieve_id.ToString() == replaceCode);

            // An achieve_id of 0 marks that no achievement matched.
            if (item.achieve_id != 0)
            {
                ACM.achievementAnimQueue.Enqueue(item);
                achieveExist = true;
            }
        }

        return achieveExist;
    }

    /// <summary>
    /// The first title always shows first; rotation starts only when there is more than one title.
    /// </summary>
    private void initNews()
    {
        if (GM.GM.newsList.Count > 0)
        {
            newsIcon.enabled = true;
            newsText.text = GM.GM.newsList[0].news_title;

            if(GM.GM.newsList.Count > 1)
            {
                StartCoroutine(displayNewsText());
            }
        }
        else
        {
            newsIcon.enabled = false;
            newsText.text = string.Empty;
        }
    }

    private IEnumerator displayNewsText()
    {
        // This local starts at 0, the title shown first, so the first swap always moves to another
        // title.
        int index = 0;

        while (true)
        {
            yield return new WaitForSeconds(3f);

            // Every 3 seconds a random title differing from the current one is chosen; the list
            // count is read fresh each time.
            index = getRandomIndex(index, GM.GM.newsList.Count);
            
            newsText.text = GM.GM.newsList[index].news_title;
        }
    }

    /// <summary>
    /// Draws up to listCount×100 times for an index in 0..listCount−1 that differs from index. With
    /// index 2 and count 3, the result is 0 or 1. With a count of 1, every draw is 0, so the loop
    /// ends and returns 0. With a count of 0, the loop never runs and index comes back unchanged.
    /// </summary>
    private int getRandomIndex(int index, int listCount)
    {
        int returnValue = index;

        for (int i = 0; i < listCount * 100; i++)
        {
            returnValue = UnityEngine.Random.Range(0, listCount);
            if (returnValue != index)
                break;
        }

        return returnValue;
    }

    private void setButtonAlarm()
    {
        newsButton.setNoticeNumber(GM.GM.Gamedata.mainAlaram.newsAlarm);
        giftButton.setNoticeNumber(GM.GM.Gamedata.mainAlaram.giftAlarm);
        // The office badge shows followingAlarm.
        officeButton.setNoticeNumber(GM.GM.Gamedata.mainAlaram.followingAlarm);
        messageButton.setNoticeNumber(GM.GM.Gamedata.mainAlaram.messageAlarm);
        questButton.setNoticeNumber(GM.GM.Gamedata.mainAlaram.questAlarm);
    }

    public void callScriptEngine()
    {
        // The shown card id is stored as the selected card before the script scene is queued.
        GM.GM.Gamedata.now_select_card = mainCharID;
        GM.pushLoadScene("scene_ScriptEngine");
    }

    public int CountCharacterNumber()
    {
        int count = 0;
        
        // Counts distinct character_id values; cards with characters 3, 3 and 5 give 2.
        IEnumerable<IGrouping<int, Constains.cardStruct>> query =                                 
            from card  in GM.GM.CardList                                                  
            group card by card.character_id into g                                
            select g;                                                             

        count = query.Count();
        return count;
    }

    public int CountMaxLevelCard()
    {
        int count = 0;
        
        // A card counts when its level reaches ten times tier_upper_bound; with a bound of 5,
        // level 50 or more counts.
        count = GM.GM.CardList.FindAll(x => x.level >= x.tier_upper_bound*10).Count;
        return count;
    }

    /// <summary>
    /// Expects login.data to hold three lines: the AES-encrypted id, the AES-encrypted password and
    /// the registered_email flag. The flag is cleared first, so this runs at most once per day
    /// change.
    /// </summary>
    IEnumerator reLogin()
    {
        GM.dayChanged = false;

        string savePath = CommonFunc.pathForDocumentsFile("login.data");
        string[] loginFile = File.ReadAllLines(savePath);
        
        string loginID = CommonCrypt.DecryptString_Aes(loginFile[0], "LOGIN_DATA_KEY");
	    string loginPW = CommonCrypt.DecryptString_Aes(loginFile[1], "LOGIN_DATA_KEY");
        GM.GM.Gamedata.registered_email = bool.Parse(loginFile[2]);

        string loginPWMD5 = CommonFunc.GetMd5Hash(loginPW);
	    string loginData = string.Empty;

        // Email-registered accounts send the MD5 of the password; others send it as stored. Fields
        // are joined with "|".
        if(GM.GM.Gamedata.registered_email)
    	{
    		loginData += loginID + "|" + loginPWMD5;
    	}
        else
    	{
    		loginData += loginID + "|" + loginPW;		
    	}
            
        // Mobile builds append the device unique id and the registration id.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            loginData += "|" + GM.GetUniqueId() +"|" + GM.GetRegistrationId();
        }

        yield return StartCoroutine(GM.network(networkType.postLogin, loginData));
        if (!GM.getNetworkError())
        {            
            // After a successful login the file is rewritten with the same id and password,
            // encrypted again, and the current registered_email flag.
            string[] writeData = new string[]{CommonCrypt.EncryptString_Aes(loginID, "LOGIN_DATA_KEY"), CommonCrypt.EncryptString_Aes(loginPW, "LOGIN_DATA_KEY"), GM.GM.Gamedata.registered_email.ToString()};
            File.WriteAllLines(CommonFunc.pathForDocumentsFile("login.data"), writeData);

            // The attendance scene is queued only when a stamp is due and fewer than 28 have been
            // counted.
            if (GM.GM.AttendanceInfo.stamp && GM.GM.AttendanceInfo.count < 28)
            {
                GM.pushLoadScene("scene_Rollbook");
            }
        }
    }
}
