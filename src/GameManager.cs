/*
 * Boots the client, routes every server request, and keeps local settings, scene history,
 * downloaded asset bundles and story-event progress for one object that persists across scenes.
 * Start runs initGameManager, which wires sibling components, loads the option file and checks the
 * server version through network. It then either shows a forced-update popup or loads placements,
 * assets, strings, events and banned words, and pushes the first scene. network is the single
 * entry for requests: it runs them one at a time through networkQueue, dispatches by networkType,
 * and turns errors into popups with a retry loop driven by setRetry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using static Constains;
using System.Security.Cryptography;
using FiveRocksUnity;

/// <summary>
/// Implements FiveRocksActionRequestHandler so placement click and dismiss callbacks can dispatch
/// their action requests to this object; Awake keeps a single instance alive across scene loads.
/// </summary>
public class GameManager : MonoBehaviour, FiveRocksActionRequestHandler
{
    /// <summary>
    /// Chooses the string set passed to StringManager.readStringXML; JP also suppresses the Android
    /// back-button dialog in Update.
    /// </summary>
    public Constains.regionCode region;
    /// <summary>
    /// Passed to NetworkManager.setServerType in initGameManager before any request runs.
    /// </summary>
    public Constains.serverList server;
    /// <summary>
    /// Sent as the store name in the version request, passed to PaymentManager, and checked by
    /// OpenMarketApplicationPage to decide whether the Google Play page opens.
    /// </summary>
    public Constains.storeType storeType;
    /// <summary>
    /// Local version as a dotted numeric string compared by VersionCkeck; System.Version needs two
    /// to four numeric parts.
    /// </summary>
    public string versionCode;
    /// <summary>
    /// Package prefix for the two Java HTTP plugin classes and the package whose market page
    /// OpenMarketApplicationPage opens.
    /// </summary>
    public string bundleIdentifier;
    /// <summary>
    /// When false, initGameManager skips the asset bundle download step entirely.
    /// </summary>
    public bool AssetDownload;
    /// <summary>
    /// Forces the small download cap of 2 in downloadAssetBundleList even on devices with more
    /// memory.
    /// </summary>
    public bool isLowMemory;

    /// <summary>
    /// Sibling components found with GetComponent in initGameManager; they stay null until that
    /// coroutine has run.
    /// </summary>
    [HideInInspector]
    public NetworkManager NM;
    [HideInInspector]
    public AudioManager AM;
    [HideInInspector]
    PaymentManager PM; //결제관련
    [HideInInspector]
    public VoiceManager VM;
    [HideInInspector]
    public tutorialManager TM;

    #region ### 네트워크 ###
    /// <summary>
    /// Set together with isNetworkError by setNetworkError and used as the body text of the error
    /// popup in network.
    /// </summary>
    private string networkErrorMessage = string.Empty;
    private bool isNetworkError;
    /// <summary>
    /// Holds network's timeout path in its wait loop; setNetworkError(true) raises it and setRetry
    /// lowers it.
    /// </summary>
    private bool networkCoroutineSwitch;
    /// <summary>
    /// Condition of network's do-while loop; setRetry(true) makes the same request run again, and
    /// both a success and a non-timeout error clear it.
    /// </summary>
    private bool networkRetrySwitch;
    /// <summary>
    /// Read by network after a failed attempt to choose the timeout path, and reset to false there
    /// once the timeout wait ends.
    /// </summary>
    [HideInInspector]
    public bool networkTimeOUT;
    #endregion

    #region ### 버전 및 업데이트 체커 ###
    /// <summary>
    /// Server version data; VersionCkeck reads its version, and regular_check with
    /// regular_check_msg makes network show a popup after successful requests.
    /// </summary>
    public versionStruct currentVersion;
    #endregion

    #region ### 버전 및 업데이트 체커 ###
    [HideInInspector]
    public bool isNextVer;
    #endregion

    #region ### 서버 변경일때 ###
    [HideInInspector]
    public bool serverChanged;
    #endregion

    #region ### GPS ###
    /// <summary>
    /// Zero means no known position; CheckGpsService treats a 0 or a 1 in either coordinate as
    /// popup cases.
    /// </summary>
    float latitude;
    float longitude;
    #endregion

    #region ### 게임 기본설정 ###
    /// <summary>
    /// Shared game state; initGameManager creates it and its Gamedata just before SetOption(true)
    /// fills the option fields, so nothing may read them earlier.
    /// </summary>
    public Constains.GameManager GM;
    /// <summary>
    /// Scenes to go back to: pushLoadScene pushes the current scene, popLoadScene pops one, and
    /// loading scene_Main resets it.
    /// </summary>
    Stack<String> sceneHistoryStack;
    public bool firstLogin = true;

    /// <summary>
    /// Used only as a count of downloads in flight: downloadAssetBundleListFunc enqueues when it
    /// starts and dequeues when it ends, so which name leaves does not matter.
    /// </summary>
    Queue<string> assetDownloadQueue;

    /// <summary>
    /// Holds the request in flight; network waits until it is empty, enqueues its own type and
    /// dequeues at the end, so requests run one at a time.
    /// </summary>
    public Queue<Constains.networkType> networkQueue;

    /// <summary>
    /// True while downloadAssetBundleList runs, from its start until the record file is saved.
    /// </summary>
    [HideInInspector]
    public bool inDownload;
    [HideInInspector]
    public int loginDay;
    [HideInInspector]
    public bool dayChanged;
    #endregion

    #region ### 개발관련 ###
    public bool tutorialSwitch = true;
    #endregion

    #region ### 결제관련 ###
    [HideInInspector]
    public List<AmusementCoin_Struct> ac_list;
    #endregion

    #region ### 서드파티 & 플러그인 ###
    public AndroidJavaClass androidPluginJavaClass = null;
    public AndroidJavaObject androidActivityObject = null;
    public AndroidJavaClass androidHttpGetPlugin = null;
    public AndroidJavaClass androidHttpPostPlugin = null;
    #endregion

    #region ### 게임오브젝트 링크 ###
    public GameObject touchParticle;
    public NoticeBar_core NoticeBar;
    public GameObject networkWorkingObjectSet;
    public GameObject popupPrefab;
    public GameObject loadingScreen;
    public bool tutorial = false; //튜토리얼 중의 네트워크 통제를 위해 사용
    #endregion

    #region ### 시스템 팝업 ###
    /// <summary>
    /// Slots 0 to 19 are filled by loadSecretarySDSprite from sprites named
    /// &lt;card&gt;_sd_&lt;i&gt;; the array needs at least 20 slots when every index matches.
    /// </summary>
    public Sprite[] SDPopupSprites;
    /// <summary>
    /// ID whose popup sprites are loaded; 0 means none, and setSDSprites skips a repeat request for
    /// the same ID.
    /// </summary>
    int currentSDCardID = 0;
    #endregion

    #region ### 이벤트 매니저 ###
    /// <summary>
    /// Created in initGameManager; its lists are filled only after script.unity3d has been loaded.
    /// </summary>
    public eventManager EM;
    #endregion

    #region ### 금칙어 ###
    /// <summary>
    /// Filled once from bannedword.txt during initialization and searched by
    /// CheckBannedWordContain.
    /// </summary>
    List<string> bannedwordList;
    #endregion

    #region Awake
    /// <summary>
    /// Keeps one GameManager across scene loads: when a loaded scene brings a second object tagged
    /// GAMEMASTER, the count exceeds one and the new copy destroys itself, while the first one
    /// survives through DontDestroyOnLoad.
    /// </summary>
    private void Awake()
    {
        GameObject[] Objs = GameObject.FindGameObjectsWithTag("GAMEMASTER");
        if (Objs.Length > 1)
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
    }

    #endregion

    #region Start 초기화
    /// <summary>
    /// Initialization runs as a coroutine because it waits on network requests, popups and
    /// downloads.
    /// </summary>
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        StartCoroutine(initGameManager());
    }

    #endregion

    #region 인게임 OnPause
    [HideInInspector]
    public bool paused = false;
    /// <summary>
    /// Saves options when the app goes to the background and reloads them on return, but only once
    /// initGameManager has finished, since saving reads GM.CardList and GM.User.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        paused = pauseStatus;
        if (pauseStatus)
        {
            if (initialized)
            {
                //인게임 도중 앱이 Pause 될때..
                SetOption(false);
            }
        }
        else
        {
            //Pause 돼있는 상태에서 다시 돌아올때..
            if (initialized)
            {
                SetOption(true);
            }
        }
    }
    #endregion

    #region Quit
    /// <summary>
    /// Ends the analytics session that initGameManager opened with sendStartSession, saves
    /// option.data and unbinds the billing service; unlike pause handling, the save here does not
    /// check initialized.
    /// </summary>
    public void OnApplicationQuit()
    {
        FoxPlugin.sendEndSession();
        SetOption(false);
        GoogleIAB.unbindService();
    }
    #endregion

    #region 강제버전업데이트
    /// <summary>
    /// Acts only on Android: for a Google Play store it opens the market page for bundleIdentifier
    /// through the activity, and for every Android store type it then quits the app.
    /// </summary>
    public void OpenMarketApplicationPage()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (storeType == storeType.GOOGLEPLAY)
            {
                androidActivityObject.CallStatic("OpenMarketApplicationPage", bundleIdentifier);
            }
            Application.Quit();
        }
    }
    #endregion

    #region Update

    #region 게임중 백버튼 입력
    /// <summary>
    /// On Escape, which Unity raises for the Android back key, asks the activity to open its close
    /// dialog unless the region is JP; androidActivityObject is assigned only on Android in
    /// initGameManager.
    /// </summary>
    void Update()
    {
        //게임중 백버튼 누르면 팝업 출력
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (region != Constains.regionCode.JP)
            {
                androidActivityObject.Call("OpenCloseDialog");
            }
        }
    }
    #endregion

    #endregion

    #region 초기화동작
    /// <summary>
    /// Set at the end of the normal initGameManager path; it stays false after the forced-update
    /// popup, which keeps pause handling away from option.data.
    /// </summary>
    [HideInInspector]
    public bool initialized;
    /// <summary>
    /// Boot sequence whose order matters: components and the server type come first, options load
    /// after GM.Gamedata exists, networkQueue exists before the first network call, and
    /// script.unity3d is loaded before strings, events and banned words read it. When the server
    /// version is newer, the coroutine stops at the forced-update popup without loading a scene;
    /// otherwise it ends by pushing scene_Logo.
    /// </summary>
    public IEnumerator initGameManager()
    {
        //컴포넌트 연결
        NM = GetComponent<NetworkManager>();
        AM = GetComponent<AudioManager>();
        PM = GetComponent<PaymentManager>();
        VM = GetComponent<VoiceManager>();
        TM = GetComponent<tutorialManager>();
        EM = new eventManager();

        //디바이스 Resolution 얻어오기
        CommonFunc.UpdateResolution(Camera.main);

        //서버설정
        NM.setServerType(server);

        //플러그인 및 서드파티 초기화 =====================================================
        if (Application.platform == RuntimePlatform.Android)
        {
            // Attaches the thread to the JVM, gets the current activity from UnityPlayer, then
            // binds the HTTP plugin classes under the bundleIdentifier package.
            AndroidJNI.AttachCurrentThread();
            androidPluginJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            androidActivityObject = (AndroidJavaObject)androidPluginJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
            androidHttpGetPlugin = new AndroidJavaClass(bundleIdentifier + ".HttpGetPlugin");
            androidHttpPostPlugin = new AndroidJavaClass(bundleIdentifier + ".HttpPostPlugin");
        }
        // Receives storeType so billing uses the store chosen in the inspector.
        PM.initPaymentManager(this.storeType); //Payment 초기화

        //5Rocks 핸들러 등록

        FiveRocks.OnPlacementContentNone += OnPlacementContentNone;        // Nothing to Show
        FiveRocks.OnPlacementContentReady += OnPlacementContentReady;      // Ready to Show
        FiveRocks.OnPlacementContentShow += OnPlacementContentShow;        // Content is Shown     
        FiveRocks.OnPlacementContentClose += OnPlacementContentClose;      // Content has been Closed.
        FiveRocks.OnPlacementContentClick += OnPlacementContentClick;      // Content is Click      // Execute it in OnPlacementContentClick event if it exists.
        FiveRocks.OnPlacementContentDismiss += OnPlacementContentDismiss;  // Content has been Dismissed    // Execute it in OnPlacementContentDismiss event if it exists.


        // Opens the session that OnApplicationQuit closes with sendEndSession.
        FoxPlugin.sendStartSession();
        //=================================================================================

        //함수 리스트 초기화
        networkQueue = new Queue<Constains.networkType>();
        sceneHistoryStack = new Stack<String>();
        // Seeds the history with the boot scene, so later pops have a base entry.
        sceneHistoryStack.Push(Application.loadedLevelName);

        //게임정보 초기화
        GM = new Constains.GameManager();
        GM.Gamedata = new Constains.gamedata();
        bannedwordList = new List<string>();
        // Loads option.data into GM.Gamedata, or writes the defaults on first run; this supplies
        // the beforeSecretaryCardID used further down.
        SetOption(true);

        //버전 체크
        yield return StartCoroutine(network(Constains.networkType.getVersion, new string[] { storeType.ToString() }));
        if (VersionCkeck())
        {
            //버전이 다를경우(업데이트 필요시), '강제 업'이라는 팝업 생성
            GameObject popupObject = Instantiate(popupPrefab) as GameObject;
            popupObject.transform.position += new Vector3(0, 0, -320f);
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", "新しいバージョンがあります。\nアップデートして下さい。", "forceupdate");
            // Hides and disables the cancel button, so the only choice is OK, which carries the
            // forceupdate action.
            popupObject.GetComponent<CommonPopupCore>().buttonCancel.GetComponent<SpriteRenderer>().enabled = false;
            popupObject.GetComponent<CommonPopupCore>().buttonCancel.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            //버전이 같을경우, 게임을 진행
            //FiveRocks 배치 불러오기
            FiveRocks.RequestPlacementContent("AfterSplash");
            // Each name here is a placement that showFiveRocksPlacement may show later; a name
            // that is not requested here is not requested at boot.
            FiveRocks.RequestPlacementContent("OnMain");
            FiveRocks.RequestPlacementContent("OnMessage");
            FiveRocks.RequestPlacementContent("OnGiftbox");
            FiveRocks.RequestPlacementContent("OnProduce");
            FiveRocks.RequestPlacementContent("OnOption");
            FiveRocks.RequestPlacementContent("OnScout");
            FiveRocks.RequestPlacementContent("OnStage");
            FiveRocks.RequestPlacementContent("OnStageEvent");
            FiveRocks.RequestPlacementContent("OnStageResult");
            FiveRocks.RequestPlacementContent("OnVote");
            FiveRocks.RequestPlacementContent("OnAuction");
            FiveRocks.RequestPlacementContent("OnShop");
            FiveRocks.RequestPlacementContent("OnShopEvent");
            FiveRocks.RequestPlacementContent("OnShopMusic");
            FiveRocks.RequestPlacementContent("OnShopPrism");
            FiveRocks.RequestPlacementContent("OnOffice");
            FiveRocks.RequestPlacementContent("OnOfficeAlbum");
            FiveRocks.RequestPlacementContent("OnOfficeAchivement");
            FiveRocks.RequestPlacementContent("OnOfficeFriend");
            FiveRocks.RequestPlacementContent("OnNews");
            FiveRocks.RequestPlacementContent("OnUnit");
            FiveRocks.TrackEvent("StartUp", "Start");
            // Starts the loading screen with the secretary card saved in option.data, then loads
            // that card's popup sprites before any popup is shown.
            loadingScreen.GetComponent<loading_core>().initLoading(GM.Gamedata.beforeSecretaryCardID, false);
            yield return StartCoroutine(setSDSprites(GM.Gamedata.beforeSecretaryCardID));

            //3G/4G 사용경고
            GameObject popupObject = Instantiate(popupPrefab) as GameObject;
            popupObject.transform.position += new Vector3(0, 0, -302f);
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", "3G/4Gを使用する際にデータ料金が発生することがありますWi-Fiの使用をお勧めします。");
            popupObject.GetComponent<CommonPopupCore>().buttonCancel.GetComponent<SpriteRenderer>().enabled = false;
            popupObject.GetComponent<CommonPopupCore>().buttonCancel.GetComponent<BoxCollider>().enabled = false;

            // Blocks until no object tagged Popup remains, so the data-usage warning must be
            // closed before loading continues.
            while (GameObject.FindGameObjectWithTag("Popup"))   //팝업창이 닫힐 때 까지 대기
            {
                yield return new WaitForEndOfFrame();
            }

            //로딩정보 통신
            yield return StartCoroutine(network(Constains.networkType.getLoading));

            //에셋 불러오기
            if (AssetDownload && Application.loadedLevelName == "scene_Intro")
            {
                //파일 다운로드 해서 있는지 체크용
                yield return StartCoroutine(downloadAssetBundleList(GM.assetDownloadList));
            }

            // script.unity3d must be loaded here because StringManager, EM.readEventList and
            // SetBannedWordList all read from it; the download before it only runs in scene_Intro
            // with AssetDownload set.
            yield return StartCoroutine(loadAssetBundle("script.unity3d"));


            /// 스크립트 파일 읽어서 스트링매니저 사용할 수 있게 하기
            StringManager.readStringXML(region);

            //오디오 로딩
            StartCoroutine(AM.InitAudios());
            // The audio coroutine above is not awaited, while both event lists are read at once
            // from the bundle and the seen-event file.
            EM.readEventList();
            EM.readSeenEventList();
            SetBannedWordList();

            // From here on, pause and resume save and reload options.
            initialized = true;
            //시작씬으로 넘어가기
            pushLoadScene("scene_Logo");
        }
    }
    #endregion

    #region 터치파티클
    /// <summary>
    /// Spawns a touch effect as a child of this persistent object at the touch x and y; its z is
    /// -460 while any Popup-tagged object exists and -445 otherwise.
    /// </summary>
    public void showTouchParticle(Vector3 position)
    {
        GameObject clone = Instantiate(touchParticle) as GameObject;
        clone.transform.parent = this.transform;
        if (GameObject.FindGameObjectWithTag("Popup"))
            clone.transform.position = new Vector3(position.x, position.y, -460f);
        else
            clone.transform.position = new Vector3(position.x, position.y, -445f);
    }
    #endregion

    #region 시스템 팝업용 이미지셋 파일 내려받기
    /// <summary>
    /// Loads the secretary's popup sprites from &lt;id&gt;_sd.unity3d in the documents folder. It
    /// skips when inputID is 0 or already current. When the file is absent, the sprites stay as
    /// they are, but currentSDCardID still records the ID, so the same ID is not tried again.
    /// Example: inputID 105 loads 105_sd.unity3d and looks for sprites 105_sd_0 through 105_sd_19.
    /// </summary>
    public IEnumerator setSDSprites(int inputID = 0)
    {
        if (currentSDCardID != inputID && inputID != 0)
        {
            if (File.Exists(CommonFunc.pathForDocumentsFile(inputID.ToString() + "_sd.unity3d")))
            {
                yield return StartCoroutine(AssetBundleManager.loadAssetBundle(inputID.ToString() + "_sd.unity3d"));
                AssetBundle AB = AssetBundleManager.getAssetBundle(inputID.ToString() + "_sd.unity3d");
                loadSecretarySDSprite(AB, inputID.ToString() + "_sd");
            }
            currentSDCardID = inputID;
        }
    }

    /// <summary>
    /// For each index 0 to 19 it takes the first asset named ABName_i, for example 105_sd_3 for
    /// index 3; an index with no match keeps its previous sprite. LoadAll loads every asset in the
    /// bundle once per call.
    /// </summary>
    void loadSecretarySDSprite(AssetBundle assetBundle, string ABName)
    {
        UnityEngine.Object[] assets = assetBundle.LoadAll();

        for (int i = 0; i < 20; i++)
        {
            foreach (UnityEngine.Object o in assets)
            {
                if (o.name == ABName + "_" + i.ToString())
                {
                    SDPopupSprites[i] = o as Sprite;
                    break;
                }
            }
        }
    }
    #endregion


    #region 버전체크
    /// <summary>
    /// Returns true when the local versionCode is older than the server version, which means an
    /// update is needed. The parts compare as numbers. For example, "1.2.0" against "1.3.0" gives
    /// true, and "1.10.0" against "1.9.0" gives false.
    /// </summary>
    public bool VersionCkeck()
    {
        bool isDifferent = false;
        // new Version throws when either string has fewer than two parts or a part that is not a
        // number, so both values must be dotted numbers.
        if (new Version(versionCode) < new Version(currentVersion.version))
            isDifferent = true;
        return isDifferent;
    }
    #endregion

    #region 옵션저장 및 불러오기
    /// <summary>
    /// true loads option.data into GM.Gamedata, false writes GM.Gamedata back. The file holds
    /// eleven entries in fixed order: three volumes in percent, the delay in milliseconds, notice,
    /// the live2d switch, three sort keys, the previous secretary card ID and eventEndChecked.
    /// </summary>
    public void SetOption(bool loadOrSave)
    {
        if (loadOrSave)
        {
            //파일이 없을경우 생성
            if (!File.Exists(CommonFunc.pathForDocumentsFile("option.data")))
            {
                // The first-run text matches the values assigned below after scaling: "15" stands
                // for 0.15 and "-20" for -0.02.
                string[] strs = new string[11];
                strs[0] = "15";
                strs[1] = "20";
                strs[2] = "30";
                strs[3] = "-20";
                strs[4] = "true";
                strs[5] = "true";
                strs[6] = "id";
                strs[7] = "none";
                strs[8] = "none";
                strs[9] = "0";  // 이전에 설정해놓은 비서 카드코드
                strs[10] = "false";
                File.WriteAllLines(CommonFunc.pathForDocumentsFile("option.data"), strs);

                GM.Gamedata.bgmVol = 0.15f;
                GM.Gamedata.effectVol = 0.2f;
                GM.Gamedata.voiceVol = 0.3f;
                GM.Gamedata.deviceDelay = -0.02f;
                GM.Gamedata.notice = true;
                GM.Gamedata.live2dSwitch = true;
                GM.Gamedata.firstSort = sortType.id;
                GM.Gamedata.secondSort = sortType.none;
                GM.Gamedata.thirdSort = sortType.none;
                GM.Gamedata.beforeSecretaryCardID = 0;
                GM.Gamedata.eventEndChecked = false;

            }
            else
            {
                string[] strs = File.ReadAllLines(CommonFunc.pathForDocumentsFile("option.data"));
                // Loading scales back: "15" times 0.01 gives 0.15, and "-20" times 0.001 gives
                // -0.02. float.Parse, bool.Parse and int.Parse throw on text they cannot read, and
                // fewer than nine entries throws on indexing.
                GM.Gamedata.bgmVol = (float.Parse(strs[0])) * 0.01f;
                GM.Gamedata.effectVol = (float.Parse(strs[1])) * 0.01f;
                GM.Gamedata.voiceVol = (float.Parse(strs[2])) * 0.01f;
                GM.Gamedata.deviceDelay = float.Parse(strs[3]) * 0.001f;
                GM.Gamedata.notice = bool.Parse(strs[4]);
                GM.Gamedata.live2dSwitch = bool.Parse(strs[5]);
                GM.Gamedata.firstSort = (sortType)CommonFunc.ParseEnum<sortType>(strs[6]);
                GM.Gamedata.secondSort = (sortType)CommonFunc.ParseEnum<sortType>(strs[7]);
                GM.Gamedata.thirdSort = (sortType)CommonFunc.ParseEnum<sortType>(strs[8]);
                // The tenth and eleventh entries are optional, so a nine-entry file still loads;
                // the missing fields then keep whatever GM.Gamedata already holds.
                if(strs.Length >9)
                    GM.Gamedata.beforeSecretaryCardID = int.Parse(strs[9]);
                if(strs.Length > 10)
                    GM.Gamedata.eventEndChecked = bool.Parse(strs[10]);

            }
        }
        else
        {
            string[] strs = new string[11];
            // Volumes are saved as percents rounded to the nearest. For example, 0.15 becomes "15". The delay
            // is saved in milliseconds, so -0.02 becomes "-20".
            strs[0] = Mathf.RoundToInt((GM.Gamedata.bgmVol * 100)).ToString();
            strs[1] = Mathf.RoundToInt((GM.Gamedata.effectVol * 100)).ToString();
            strs[2] = Mathf.RoundToInt((GM.Gamedata.voiceVol * 100)).ToString();
            // Unlike the volumes, the delay is not rounded before it is written.
            strs[3] = (GM.Gamedata.deviceDelay * 1000).ToString();
            strs[4] = GM.Gamedata.notice.ToString();
            strs[5] = GM.Gamedata.live2dSwitch.ToString();
            strs[6] = GM.Gamedata.firstSort.ToString();
            strs[7] = GM.Gamedata.secondSort.ToString();
            strs[8] = GM.Gamedata.thirdSort.ToString();
            // Saves the card_id of the card in GM.CardList whose id equals GM.User.secretary_card,
            // so that card must be in the list; this value is read back as beforeSecretaryCardID.
            strs[9] = GM.CardList.Find(x => x.id == GM.User.secretary_card).card_id.ToString();
            strs[10] = GM.Gamedata.eventEndChecked.ToString();
            File.WriteAllLines(CommonFunc.pathForDocumentsFile("option.data"), strs);
        }
    }

    /// <summary>
    /// Same load-or-save pattern as SetOption for the two-entry tutorial.data: whether a tutorial
    /// is active and which step, defaulting to False and 7 on first run. bool.ToString writes
    /// "True" or "False", which bool.Parse reads back.
    /// </summary>
    public void SaveTutorial(bool loadOrSave)
    {
        if (loadOrSave)
        {
            if (!File.Exists(CommonFunc.pathForDocumentsFile("tutorial.data")))
            {
                string[] strs = new string[2];
                strs[0] = "False";
                strs[1] = "7";
                File.WriteAllLines(CommonFunc.pathForDocumentsFile("tutorial.data"), strs);

                GM.Gamedata.isTutorial = false;
                GM.Gamedata.whichTutorial = 7;
            }
            else
            {
                string[] strs = File.ReadAllLines(CommonFunc.pathForDocumentsFile("tutorial.data"));
                GM.Gamedata.isTutorial = bool.Parse(strs[0]);
                GM.Gamedata.whichTutorial = int.Parse(strs[1]);
            }
        }
        else
        {
            string[] strs = new string[2];
            strs[0] = GM.Gamedata.isTutorial.ToString();
            strs[1] = GM.Gamedata.whichTutorial.ToString();
            File.WriteAllLines(CommonFunc.pathForDocumentsFile("tutorial.data"), strs);
        }
    }

    #endregion

    #region 상단바 유저값 반영
    public void setNoticeBar(Constains.user userData)
    {
        NoticeBar.setNoticeBar(userData);

    }
    #endregion

    #region 씬로딩

    /// <summary>
    /// Records the current scene before loading, so popLoadScene comes back here. Example: from
    /// scene_A, pushLoadScene("scene_B") pushes scene_A; a later popLoadScene in scene_B pops and
    /// loads scene_A.
    /// </summary>
    public void pushLoadScene(string sceneName)
    {
        sceneHistoryStack.Push(Application.loadedLevelName);
        loadScene(sceneName);
    }

    /// <summary>
    /// Goes back to the last pushed scene; with one entry or fewer nothing is popped and scene_main
    /// is loaded instead, so this method never empties the stack.
    /// </summary>
    public void popLoadScene()
    {
        if (sceneHistoryStack.Count > 1)
            loadScene(sceneHistoryStack.Pop());
        else
            loadScene("scene_main");
    }

    //로딩화면이 꺼질 때 까지 기다린 후 튜토리얼 매니저의 씬 로드 처리
    IEnumerator tutorialLoad()
    {
        while (loadingScreen.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }
        TM.loadScene();
    }

    /// <summary>
    /// Changes history only for scene_Main, which clears the stack and leaves scene_Main as its
    /// only entry so going back stops there. The loading screen is shown before the load. In a
    /// tutorial, tutorialManager takes over once the screen is hidden; otherwise the scene's start
    /// voice plays.
    /// </summary>
    public void loadScene(string sceneName)
    {
        if (sceneName == "scene_Main")
        {
            sceneHistoryStack.Clear();
            sceneHistoryStack.Push("scene_Main");
        }

        setLoadingScreen(true);
        NoticeBar.changeLevelObjectPosition(sceneName);

        Application.LoadLevel(sceneName);
        if (tutorial)
            StartCoroutine(tutorialLoad());
        else
            StartCoroutine(VM.playSceneStartVoice(sceneName));
    }

    public void setLoadingScreen(bool v)
    {
        loadingScreen.SetActive(v);
    }
    #endregion

    #region GPS관련

    /// <summary>
    /// Runs only on iPhone and never ends: every five minutes it samples the location once, waiting
    /// up to 20 seconds for the service to initialize. Coordinates drop to 0 while the user has
    /// location disabled, and keep their last values on a timeout or failure. The service is
    /// stopped after each sample.
    /// </summary>
    public IEnumerator initIOSGPS()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            latitude = 0;
            longitude = 0;
            while (true)
            {
                if (!Input.location.isEnabledByUser)
                {
                    latitude = 0;
                    longitude = 0;
                }
                else
                {
                    Input.location.Start();

                    int maxWait = 20;
                    while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
                    {
                        yield return new WaitForSeconds(1);
                        maxWait--;
                    }

                    // maxWait reaches 0 only when all 20 one-second waits ran out while the
                    // service was still initializing.
                    if (maxWait < 1)
                    {
                        print("Timed out");
                    }
                    else if (Input.location.status == LocationServiceStatus.Failed)
                    {
                        print("Unable to determine device location");
                    }
                    else
                    {
                        latitude = Input.location.lastData.latitude;
                        longitude = Input.location.lastData.longitude;
                    }

                    Input.location.Stop();
                }
                yield return new WaitForSeconds(5 * 60);
            }
        }
    }

    /// <summary>
    /// Waits one frame, then on Android asks the activity to run checkMockLocation, logging any
    /// exception instead of stopping. With openpopup set, a 0 in either coordinate shows message
    /// etc_19; otherwise a 1 in either shows etc_20. Because 0 is tested first, a pair such as (0,
    /// 1) shows etc_19.
    /// </summary>
    public IEnumerator CheckGpsService(bool openpopup)
    {
        yield return null;

        GameObject popupObject = null;

        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                androidActivityObject.CallStatic("checkMockLocation");
            }
            catch (System.Exception e)
            {
                CommonFunc.DebugLOG("GPS : (UNITY) " + e + "/" + e.GetType() + "/" + e.Message);
            }

            if (openpopup)
            {
                //gpsOff
                if (latitude == 0 || longitude == 0)
                {
                    popupObject = Instantiate(popupPrefab) as GameObject;
                    popupObject.transform.position += new Vector3(0, 0, -300f);
                    popupObject.transform.FindChild("HitBlocker").position = new Vector3(0, 0, -50f);
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("etc_19"));
                }
                else if (latitude == 1 || longitude == 1)
                {
                    popupObject = Instantiate(popupPrefab) as GameObject;
                    popupObject.transform.position += new Vector3(0, 0, -300f);
                    popupObject.transform.FindChild("HitBlocker").position = new Vector3(0, 0, -50f);
                    popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("etc_20"));
                }
            }
        }
        CommonFunc.DebugLOG("GPS Lat : " + latitude);
        CommonFunc.DebugLOG("GPS Lng : " + longitude);
    }

    /// <summary>
    /// Returns longitude first, then latitude.
    /// </summary>
    public float[] getGPSData()
    {
        float[] gps = { longitude, latitude };
        return gps;
    }
    #endregion

    #region 에러 및 네트워크 검증

    public bool getNetworkError()
    {
        return isNetworkError;
    }

    public string getNetworkErrorMessage()
    {
        return networkErrorMessage;
    }

    /// <summary>
    /// Raising the error also raises networkCoroutineSwitch, which network's timeout path waits on;
    /// network calls setNetworkError(false) before each attempt to clear both.
    /// </summary>
    public void setNetworkError(bool v, string errorMessage = "")
    {
        isNetworkError = v;
        networkCoroutineSwitch = v;
        networkErrorMessage = errorMessage;
    }

    /// <summary>
    /// Ends network's timeout wait; passing true repeats the failed request, and false lets network
    /// finish.
    /// </summary>
    public void setRetry(bool v)
    {
        networkCoroutineSwitch = false;
        networkRetrySwitch = v;
    }
    public void setNetworkWorkingObject(bool v)
    {
        networkWorkingObjectSet.SetActive(v);
    }

    /// <summary>
    /// True for the twelve listed request types, whose failure popup offers only OK with the
    /// popLoadScene action; every other type gets a retry popup after a timeout or a plain OK popup
    /// otherwise.
    /// </summary>
    protected bool onLoadType(Constains.networkType inputType)
    {
        Constains.networkType[] TrueList ={networkType.getGifts, networkType.getFriend, networkType.getFriendReceive, networkType.getFriendSend,
                                     networkType.getCollectionList, networkType.postMessageList, networkType.getScoutList, networkType.getVoteList,
                                     networkType.getQuests, networkType.getQuestRareResultAll, networkType.archievementGet, networkType.getAuction};

        foreach (networkType nt in TrueList)
        {
            if (nt == inputType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Single entry point for server requests, which callers yield on. value carries the request
    /// arguments by position, and each case reads as many as it needs, so a shorter array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public IEnumerator network(Constains.networkType netType, params string[] value)
    {
        // Waits one fixed update at a time until the queue is empty, then enqueues netType so
        // later callers wait on this request.
        if (networkQueue.Count > 0)
        {
            while (networkQueue.Count > 0)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        networkQueue.Enqueue(netType);

        // The loop repeats while networkRetrySwitch is set. A success or a non-timeout error clears
        // it, so a retry runs the same netType with the same values again.
        do
        {
            // Each attempt shows the working indicator and clears the error state, so a retry
            // starts clean.
            setNetworkWorkingObject(true);
            setNetworkError(false);

            if (tutorial)
            {
                // In a tutorial the request goes to tutorialManager.network, which is called
                // directly and not awaited; the error check below runs right after it.
                TM.network(netType, value);
            }
            else
            {
                switch (netType)
                {
                    #region 최초 실행
                    case Constains.networkType.getVersion:
                        Dictionary<string, string> versionData = new Dictionary<string, string>();
                        versionData.Add("store", value[0]);
                        // The store name passed at boot becomes the store parameter of the version
                        // request.
                        yield return StartCoroutine(NM.networkGetVersion(versionData));
                        break;
                    case Constains.networkType.getLoading:
                        yield return StartCoroutine(NM.networkGetLoading());
                        break;
                    case Constains.networkType.getMainFrame:
                        yield return StartCoroutine(NM.networkPostMainFrame(GM.User.user_id));
                        break;

                    //상점에 등록된 아이템 로딩
                    case Constains.networkType.getShopItem:
                        yield return StartCoroutine(NM.networkGetShopItem());
                        break;
                    //이벤트 한정 상품 로딩
                    case Constains.networkType.getEventShop:
                        yield return StartCoroutine(NM.networkGetEventShop());
                        break;

                    case Constains.networkType.getUserItem:
                        yield return StartCoroutine(NM.networkGetItems());
                        break;

                    case Constains.networkType.getCards:
                        yield return StartCoroutine(NM.networkGetCards());
                        break;

                    #endregion
                    #region 메인
                    case Constains.networkType.getGifts:
                        yield return StartCoroutine(NM.networkGetGiftList());
                        break;
                    #endregion

                    #region 명함
                    case Constains.networkType.getOffice:
                        yield return StartCoroutine(NM.networkGetOffice());
                        break;
                    #endregion

                    #region 친구
                    case Constains.networkType.getFriend:
                        yield return StartCoroutine(NM.networkGetFriendList());
                        break;

                    case Constains.networkType.getFriendReceive:
                        yield return StartCoroutine(NM.networkGetFriendReceiveList());
                        break;
                    case Constains.networkType.getFriendSend:
                        yield return StartCoroutine(NM.networkGetFriendSendList());
                        break;
                    case Constains.networkType.getRecommandFriend:
                        yield return StartCoroutine(NM.networkGetRecommandFriendList());
                        break;
                    #endregion

                    #region 앨범
                    case Constains.networkType.getCollectionList:
                        yield return StartCoroutine(NM.networkGetCollectionList());
                        break;

                    case Constains.networkType.getCostumeList:
                        yield return StartCoroutine(NM.networkGetCostumeList(value[0]));
                        break;
                    #endregion

                    #region 로그인관련
                    case Constains.networkType.postJoin:
                        yield return StartCoroutine(NM.networkPostJoin(value[0]));
                        break;
                    case Constains.networkType.postLogin:
                        yield return StartCoroutine(NM.networkPostLogin(value[0]));
                        break;
                    case Constains.networkType.postRegister:
                        yield return StartCoroutine(NM.networkPostRegister(value[0]));
                        break;
                    case Constains.networkType.postPassword:
                        yield return StartCoroutine(NM.networkPostPassword(value[0]));
                        break;
                    #endregion

                    #region 합성 | 의상교체
                    case Constains.networkType.postCostumeChange:
                        yield return StartCoroutine(NM.networkPostCostumeChange(value[0], value[1]));
                        break;
                    case Constains.networkType.postComposeCards:
                        yield return StartCoroutine(NM.networkPostCompose(value[0], value[1]));
                        break;
                    case Constains.networkType.postComposeRecover:
                        yield return StartCoroutine(NM.networkPostComposeFailrecover());
                        break;
                    #endregion

                    #region 판매
                    case Constains.networkType.postEjectCards:
                        yield return StartCoroutine(NM.networkPostEject(value[0]));
                        break;
                    #endregion

                    #region 상점
                    case Constains.networkType.postPurchaseItem:
                        yield return StartCoroutine(NM.networkPostItemPurchase(value[0], value[1], value[2]));
                        break;
                    case Constains.networkType.postPurchaseEventItem:
                        yield return StartCoroutine(NM.networkPostEventItemPurchase(value[0]));
                        break;
                    #endregion

                    #region 기프트 | 아이템
                    case Constains.networkType.postUseItem:
                        yield return StartCoroutine(NM.networkPostItemUse(value[0], value[1]));
                        break;
                    case Constains.networkType.postMessageList:
                        yield return StartCoroutine(NM.networkPostMessages());
                        break;
                    case Constains.networkType.postSendMessage:
                        yield return StartCoroutine(NM.networkPostSendMessage(value[0], value[1]));
                        break;
                    case Constains.networkType.postSendMessageAll:
                        yield return StartCoroutine(NM.networkPostSendMessageAll(value[0]));
                        break;
                    case Constains.networkType.postDeleteMessage:
                        yield return StartCoroutine(NM.networkPostDeleteMessage(value[0]));
                        break;
                    case Constains.networkType.postGiftGet:
                        yield return StartCoroutine(NM.networkPostGiftGet(value[0]));
                        break;
                    #endregion

                    #region 친구신청
                    case Constains.networkType.postSearchFriend:
                        yield return StartCoroutine(NM.networkPostSearchFriend(value[0]));
                        break;
                    case Constains.networkType.postFriendReceive:
                        yield return StartCoroutine(NM.networkPostFriendFollow(value[0]));
                        break;
                    case Constains.networkType.postFriendDelete:
                        yield return StartCoroutine(NM.networkPostFriendDelete(value[0]));
                        break;
                    case Constains.networkType.postFriendRequestRemove:
                        yield return StartCoroutine(NM.networkPostFriendRequestRemove(value[0]));
                        break;
                    #endregion

                    #region 캐치프레이즈
                    case Constains.networkType.postChangeCatchPhrase:
                        yield return StartCoroutine(NM.networkPostChangeCatchPhrase(value[0]));
                        break;
                    #endregion

                    #region 스카우트
                    case Constains.networkType.getScoutList:
                        yield return StartCoroutine(NM.networkGetScoutList());
                        break;

                    case Constains.networkType.postScoutGetCard:
                        yield return StartCoroutine(NM.networkPostScoutGetCards(value[0], value[1], value[2], value[3]));
                        break;

                    #endregion

                    #region 업적
                    case Constains.networkType.archievementGet:
                        yield return StartCoroutine(NM.networkGetAchievement());
                        break;
                    case Constains.networkType.archievementPost:
                        yield return StartCoroutine(NM.networkPostAchievementReward(value[0]));
                        break;
                    #endregion

                    #region 비서카드 변경
                    case Constains.networkType.postChangeSecretary:
                        yield return StartCoroutine(NM.networkPostChangeSecretary(value[0]));
                        break;
                    #endregion

                    #region 유닛편성및 변경
                    case Constains.networkType.postMakeUnits:
                        yield return StartCoroutine(NM.networkPostMakeUnit(GM.UnitList));
                        break;
                    #endregion

                    #region 순위투표
                    case Constains.networkType.getVoteList:
                        yield return StartCoroutine(NM.networkGetVoteList());
                        break;
                    case Constains.networkType.postVote:
                        yield return StartCoroutine(NM.networkPostVote(value[0], value[1], value[2]));
                        break;

                    #endregion

                    #region 퀘스트
                    case Constains.networkType.getQuests:
                        yield return StartCoroutine(NM.networkGetQuests());
                        break;
                    case Constains.networkType.getQuestRareResultAll:
                        yield return StartCoroutine(NM.networkGetRareQuestResult());
                        break;
                    case Constains.networkType.postQuestPlayNormal:
                        yield return StartCoroutine(NM.networkPostPlayNormalQuest(value[0], value[1]));
                        break;
                    case Constains.networkType.postQuestResultNormal:
                        yield return StartCoroutine(NM.networkPostQuestResultNormal(value[0], value[1], value[2], value[3], value[4], value[5]));
                        break;

                    case Constains.networkType.postQuestPlayRare:
                        yield return StartCoroutine(NM.networkPostPlayRareQuest(value[0]));
                        break;
                    case Constains.networkType.postQuestResultRare:
                        yield return StartCoroutine(NM.networkPostQuestResultRare(value[0], value[1], value[2], value[3], value[4], value[5]));
                        break;
                    case Constains.networkType.postQuestReceiveRare:
                        yield return StartCoroutine(NM.networkPostRareQuestReceive(value[0]));
                        break;
                    case Constains.networkType.postQuestContinue:
                        yield return StartCoroutine(NM.networkPostQuestContinue());
                        break;

                    case Constains.networkType.postQuestEventResultAll:
                        yield return StartCoroutine(NM.networkPostEventResultAll(value[0]));
                        break;
                    case Constains.networkType.postQuestPlayEvent:
                        yield return StartCoroutine(NM.networkPostPlayEventQuest(value[0]));
                        break;
                    case Constains.networkType.postQuestResultEvent:
                        yield return StartCoroutine(NM.networkPostQuestResultEvent(value[0], value[1], value[2], value[3], value[4], value[5]));
                        break;
                    #endregion

                    #region 목소리 다운로드
                    case Constains.networkType.getVoiceDownload:
                        yield return StartCoroutine(NM.networkGetVoice(value[0]));
                        break;
                    #endregion
                    #region 사교계 통신
                    case Constains.networkType.getConversation:
                        yield return StartCoroutine(NM.networkGetConversation(GM.Gamedata.now_select_card));
                        break;
                    case Constains.networkType.postConversation:
                        yield return StartCoroutine(NM.networkPostConversation(value[0], value[1]));
                        break;
                    #endregion
                    #region 공지사항 통신
                    case Constains.networkType.getNews:
                        yield return StartCoroutine(NM.networkGetNews());
                        break;
                    #endregion

                    #region 쿠폰통신
                    case Constains.networkType.getCoupons:
                        yield return StartCoroutine(NM.networkGetCoupon());
                        break;
                    #endregion

                    #region 옥션 통신
                    case Constains.networkType.getAuction:
                        yield return StartCoroutine(NM.networkGetAuction());
                        break;
                    case Constains.networkType.postAuctionBidding:
                        yield return StartCoroutine(NM.networkPostAuctionBidding(value[0]));
                        break;
                    #endregion


                    #region 아이템픽업
                    case Constains.networkType.postBuyNUseItem:
                        yield return StartCoroutine(NM.networkPostItemBuyNUse(value[0]));
                        break;
                    #endregion

                    #region 구매
                    case Constains.networkType.purchasetoserver:
                        // The coupon id arrives as the fifth value; KT and U+ send three values, T-store four.
                        string acScene = value.Length > 4 ? value[4] : null;
                        // A fourth value, when present, becomes the fourth argument; the argument
                        // after it is always null.
                        yield return StartCoroutine(NM.networkPostBuyCashItem(value[0], value[1], value[2], value.Length > 3 ? value[3] : null, null, acScene));
                        break;
                        #endregion

                }
            }

            // Checked after the request ends; the error popup is placed at a fixed depth, and its
            // buttons depend on networkTimeOUT and onLoadType.
            if (getNetworkError())
            {
                GameObject errorPopup = Instantiate(popupPrefab) as GameObject;
                errorPopup.transform.position = new Vector3(0, 0, -455);
                if (networkTimeOUT)
                {
                    // After a timeout, list loads offer only OK, which goes back through
                    // popLoadScene, while other types get an Error popup with the network_Retry
                    // action; either way the loop below parks until networkCoroutineSwitch drops.
                    if (onLoadType(netType))
                    {
                        errorPopup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", getNetworkErrorMessage(), "popLoadScene");
                        errorPopup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
                    }
                    else
                    {
                        errorPopup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.Error, "warning", getNetworkErrorMessage(), "network_Retry");
                    }
                    // Polls twice a second; setRetry clears the switch, and its argument decides
                    // whether the do-while runs the request again.
                    while (networkCoroutineSwitch)
                    {
                        yield return new WaitForSeconds(0.5f);
                    }
                    networkTimeOUT = false;
                }
                else
                {
                    // A non-timeout error is shown once with OK only and is not retried, even after a retry.
                    networkRetrySwitch = false;
                    if (onLoadType(netType))
                    {
                        errorPopup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", getNetworkErrorMessage(), "popLoadScene");
                        errorPopup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
                    }
                    else
                    {
                        errorPopup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", getNetworkErrorMessage());
                        errorPopup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
                    }
                }
            }
            else
            {
                networkRetrySwitch = false;
                // After a success, requests other than these six boot, login and voice calls
                // refresh the user's points (outside a tutorial) and the notice bar. When
                // regular_check is set, they also show its message with an action that moves to
                // Login.
                if (netType != Constains.networkType.postLogin &&
                    netType != Constains.networkType.getMainFrame &&
                    netType != Constains.networkType.postJoin &&
                    netType != Constains.networkType.getVersion &&
                    netType != Constains.networkType.getLoading &&
                    netType != Constains.networkType.getVoiceDownload)
                {
                    if (!this.tutorial)
                    {
                        yield return StartCoroutine(NM.networkGetUserPoint());
                    }
                    NoticeBar.setNoticeBar(GM.User);

                    if (currentVersion.regular_check)
                    {
                        GameObject popupObject = Instantiate(popupPrefab) as GameObject;
                        popupObject.transform.position += new Vector3(0, 0, -300f);
                        popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", currentVersion.regular_check_msg, "common_SceneMove", "Login");
                        popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
                    }
                }
            }

            // Clears NetworkManager's parse list after every attempt, whether it succeeded or
            // failed.
            NM.networkClearParseTextList();
        } while (networkRetrySwitch);

        // Runs once after the last attempt; the dequeue lets the next waiting request start.
        setNetworkWorkingObject(false);
        networkQueue.Dequeue();
        yield return null;
    }

    #endregion

    /// <summary>
    /// Android only: calls the activity's static GetRegId; androidActivityObject stays null on
    /// other platforms.
    /// </summary>
    public string GetRegistrationId()
    {
        string regId = string.Empty;
        regId = androidActivityObject.CallStatic<string>("GetRegId");
        return regId;
    }

    /// <summary>
    /// Android only: calls the activity's static GetSerial through the same activity object as
    /// GetRegistrationId.
    /// </summary>
    public string GetUniqueId()
    {
        string uniueId = string.Empty;
        uniueId = androidActivityObject.CallStatic<string>("GetSerial");
        return uniueId;
    }

    private IEnumerator getNotiToken()
    {
        yield return null;
    }

    //5Rocks 미디어 보내기
    public void showFiveRocksPlacement(string placement)
    {
        // Shows a placement only outside a tutorial and only when content for it is available;
        // otherwise the call does nothing.
        if (!tutorial)
        {
            if (FiveRocks.HasPlacementContent(placement))
            {
                FiveRocks.ShowPlacementContent(placement);
            }
        }
    }

    //미디어 보내기
    public void sendFiveRocksValueEvent(string ptype, string eventtype, int point, bool useorget, string acScene = null)
    {
        // Maps currency codes to event labels: AC reports as PRISM and GD as GOLD under Economy
        // with acScene, AS becomes IP, and any other code is sent unchanged under Game and Point.
        // useorget true reports a consume and false a gain, with point as the amount. Example:
        // ("GD", "quest", 50, false) tracks Economy, GOLD, acScene, Gain, quest, 50.
        if (!tutorial)
        {
            switch (ptype)
            {
                case "AC":
                    ptype = "PRISM";
                    if (useorget)
                    {
                        FiveRocks.TrackEvent("Economy", ptype, acScene, "Consume", eventtype, point);
                    }
                    else
                    {
                        FiveRocks.TrackEvent("Economy", ptype, acScene, "Gain", eventtype, point);
                    }
                    break;
                case "GD":
                    ptype = "GOLD";
                    if (useorget)
                    {
                        FiveRocks.TrackEvent("Economy", ptype, acScene, "Consume", eventtype, point);
                    }
                    else
                    {
                        FiveRocks.TrackEvent("Economy", ptype, acScene, "Gain", eventtype, point);
                    }
                    break;
                case "AS":
                    ptype = "IP";
                    if (useorget)
                    {
                        FiveRocks.TrackEvent("Game", "Point", ptype, "Comsume", eventtype, point);
                    }
                    else
                    {
                        FiveRocks.TrackEvent("Game", "Point", ptype, "Gain", eventtype, point);
                    }
                    break;
                default:
                    if (useorget)
                    {
                        FiveRocks.TrackEvent("Game", "Point", ptype, "Comsume", eventtype, point);
                    }
                    else
                    {
                        FiveRocks.TrackEvent("Game", "Point", ptype, "Gain", eventtype, point);
                    }
                    break;
            }
        }
    }
    //미디어 보내기
    public void sendFiveRocksItemEvent(int itemid, bool useorget)
    {
        // Looks up the shop item by shop_item_id; a use always reports a quantity of 1, while a
        // gain reports the item's own quantity.
        if (!tutorial)
        {
            Constains.itemStruct item = GM.itemShopList.Find(x => x.shop_item_id == itemid);
            if (useorget)
            {
                FiveRocks.TrackEvent("Game", "Item", item.itemName, "Use", 1);
            }
            else
            {
                FiveRocks.TrackEvent("Game", "Item", item.itemName, "Gain", item.quantity);
            }
        }
    }


    /// <summary>
    /// 결제 동작 지시
    /// </summary>
    /// <param name="itemid">상품 고유 ID</param>
    /// <param name="coupon">쿠폰사용 유무 </param>
    public void selectPayItem(string itemid, bool coupon = false)
    {
        PM.useCoupon = coupon;              // 쿠폰 사용 여부 설정
        // The coupon flag is stored on PaymentManager before payCashItem starts.
        StartCoroutine(this.PM.payCashItem(itemid));
    }

    #region 금칙어
    /// <summary>
    /// Reads bannedword.txt from the already loaded script.unity3d and adds each line as one banned
    /// word, in file order.
    /// </summary>
    private void SetBannedWordList()
    {
        AssetBundle ab = AssetBundleManager.getAssetBundle("script.unity3d");
        TextAsset bannedWordText = ab.Load("bannedword.txt") as TextAsset;
        StringReader reader = new StringReader(bannedWordText.text);
        string line = reader.ReadLine();
        do
        {
            bannedwordList.Add(line);
            line = reader.ReadLine();
        } while (line != null);
    }

    /// <summary>
    /// Plain substring match with case counted: with "ab" listed, "xaby" is caught and "XABY" is
    /// not. An empty list gives false.
    /// </summary>
    public bool CheckBannedWordContain(string suspect)
    {
        bool contains = false;
        foreach (string word in bannedwordList)
        {
            if (suspect.Contains(word))
            {
                contains = true;
                break;
            }
        }
        return contains;
    }
    #endregion

    #region EventManager
    /// <summary>
    /// Tracks which story scenes exist for each character (eventList, from eventlist.data in
    /// script.unity3d) and which ones the player has seen (seenEventList, kept in sel.dat). Both
    /// use the same tab-separated line format, so readEventFile parses both and saveSeenEventList
    /// writes the seen list back.
    /// </summary>
    public class eventManager
    {
        public List<eventStruct> eventList = new List<eventStruct>();
        public List<eventStruct> seenEventList = new List<eventStruct>();

        /// <summary>
        /// A struct holding a List: copies returned by Find share the same list, so adding to a
        /// copy's list updates the stored entry.
        /// </summary>
        public struct eventStruct
        {
            public int characterID;
            public List<eventXMLStruct> eventList;
        }

        public struct eventXMLStruct
        {
            public string fileName;
            public List<string> sceneList;
        }

        /// <summary>
        /// Name of the seen-event file in the documents folder.
        /// </summary>
        public string eventSeenFileName = "sel.dat";

        /// <summary>
        /// Logs each seen character, then one line per file with its scene names joined by commas.
        /// </summary>
        public void debugFunc()
        {
            foreach (eventStruct ES in this.seenEventList)
            {
                CommonFunc.DebugLOG("character : " + ES.characterID.ToString());
                foreach (eventXMLStruct events in ES.eventList)
                {
                    string line = events.fileName + " : ";
                    foreach (string scene in events.sceneList)
                    {
                        line += scene + ", ";
                    }
                    CommonFunc.DebugLOG(line);
                }
            }
        }

        /// <summary>
        /// Groups tab-separated lines by character: column 0 is the character ID, column 1 the file
        /// name, and the rest are scene names with empty cells dropped. Lines whose first column is
        /// not an integer are skipped. Example: "12\tst01\tA\t\tB" adds st01 with scenes A and B
        /// under character 12. A numeric line needs a second column.
        /// </summary>
        protected List<eventStruct> readEventFile(string[] readFile)
        {
            List<eventStruct> eventStructList = new List<eventStruct>();

            foreach (string s in readFile)
            {
                string[] seperatedString = s.Split('\t');
                int cardIDTemp = 0;
                if (!int.TryParse(seperatedString[0], out cardIDTemp))
                    continue;

                if (eventStructList.Exists(x => x.characterID == int.Parse(seperatedString[0])))
                {
                    eventStruct characterEvent = eventStructList.Find(x => x.characterID == int.Parse(seperatedString[0]));
                    //element 0 == characterID, 1 == story, 2~ == scene
                    eventXMLStruct eventTemp = new eventXMLStruct();
                    eventTemp.fileName = seperatedString[1];
                    eventTemp.sceneList = new List<string>();
                    for (int i = 2; i < seperatedString.Length; i++)
                    {
                        if (seperatedString[i] != string.Empty)
                            eventTemp.sceneList.Add(seperatedString[i]);
                    }

                    // characterEvent is a copy, but its eventList is the same List as in the
                    // stored entry, so this Add reaches eventStructList.
                    characterEvent.eventList.Add(eventTemp);
                }
                else
                {
                    eventStruct characterEvent = new eventStruct();
                    characterEvent.characterID = int.Parse(seperatedString[0]);
                    characterEvent.eventList = new List<eventXMLStruct>();

                    eventXMLStruct eventTemp = new eventXMLStruct();
                    eventTemp.fileName = seperatedString[1];
                    eventTemp.sceneList = new List<string>();
                    for (int i = 2; i < seperatedString.Length; i++)
                    {
                        if (seperatedString[i] != string.Empty)
                            eventTemp.sceneList.Add(seperatedString[i]);
                    }

                    characterEvent.eventList.Add(eventTemp);
                    eventStructList.Add(characterEvent);
                }
            }
            return eventStructList;
        }

        /// <returns>return false == fail, true == success</returns>
        public bool readEventList()
        {
            // Finds the GameManager through the object named GAMEMASTER, so that object's name
            // must match, not only its tag.
            GameManager gameManager = GameObject.Find("GAMEMASTER").GetComponent<GameManager>();
            AssetBundle ab = gameManager.getAssetBundle("script.unity3d");
            // Returns false and leaves eventList unchanged when the bundle has no eventlist.data.
            if (ab.Contains("eventlist.data"))
            {
                TextAsset ta = null;
                ta = ab.Load("eventlist.data") as TextAsset;

                string[] lines = ta.text.Split('\n');
                eventList = this.readEventFile(lines);

                return true;
            }
            return false;
        }

        public bool readSeenEventList()
        {
            // On first run, writes the current seen list (empty on a fresh manager) so the file
            // exists before it is read.
            if (!File.Exists(CommonFunc.pathForDocumentsFile(this.eventSeenFileName)))
            {
                this.saveSeenEventList();
            }

            this.seenEventList = this.readEventFile(File.ReadAllLines(CommonFunc.pathForDocumentsFile(this.eventSeenFileName)));

            return true;
        }

        /// <summary>
        /// Writes one line per character and file in the format readEventFile parses, replacing
        /// sel.dat.
        /// </summary>
        public void saveSeenEventList()
        {
            List<string> eventSeenString = new List<string>();

            //character id    file name    scenes
            foreach (eventStruct ET in seenEventList)
            {
                foreach (eventXMLStruct EXS in ET.eventList)
                {
                    string temp = ET.characterID.ToString() + "\t" + EXS.fileName;
                    foreach (string s in EXS.sceneList)
                    {
                        temp += "\t" + s;
                    }
                    eventSeenString.Add(temp);
                }
            }

            File.WriteAllLines(CommonFunc.pathForDocumentsFile(this.eventSeenFileName), eventSeenString.ToArray());
        }

        /// <summary>
        /// True only when the character, the file under it, and the scene name under that file all
        /// appear in eventList; it stops at the first level that is absent.
        /// </summary>
        public bool findEvent(int characterID, string eventFileName, string eventSceneName)
        {
            if (!this.eventList.Exists(x => x.characterID == characterID))
                return false;

            if (!this.eventList.Find(x => x.characterID == characterID).eventList.Exists(x => x.fileName == eventFileName))
                return false;

            if (!this.eventList.Find(x => x.characterID == characterID).eventList.Find(x => x.fileName == eventFileName).sceneList.Exists(x => x == eventSceneName))
                return false;

            return true;
        }

        /// <summary>
        /// A scene counts as seen only if it still exists in eventList and is also recorded in
        /// seenEventList, so a seen record for a scene no longer listed reports false.
        /// </summary>
        public bool findSeenEvent(int characterID, string eventFileName, string eventSceneName)
        {
            if (!findEvent(characterID, eventFileName, eventSceneName))
                return false;

            if (!this.seenEventList.Exists(x => x.characterID == characterID))
                return false;

            if (!this.seenEventList.Find(x => x.characterID == characterID).eventList.Exists(x => x.fileName == eventFileName))
                return false;

            if (!this.seenEventList.Find(x => x.characterID == characterID).eventList.Find(x => x.fileName == eventFileName).sceneList.Exists(x => x == eventSceneName))
                return false;

            return true;
        }

        /// <summary>
        /// Adds the scene at the right level, creating the character or file entry when absent and
        /// ignoring a scene already recorded, then saves sel.dat on every call.
        /// </summary>
        public void addSeenEvent(int characterId, string eventFileName, string seenEventName)
        {
            if (this.seenEventList.Exists(x => x.characterID == characterId))
            {
                eventStruct eventStruct = this.seenEventList.Find(x => x.characterID == characterId);

                if (eventStruct.eventList.Exists(x => x.fileName == eventFileName))
                {
                    // temp is a struct copy, but its sceneList is the shared list, so the Add
                    // updates seenEventList.
                    eventXMLStruct temp = eventStruct.eventList.Find(x => x.fileName == eventFileName);
                    if (!temp.sceneList.Exists(x => x == seenEventName))
                    { temp.sceneList.Add(seenEventName); }
                }
                else
                {
                    eventXMLStruct temp = new eventXMLStruct();
                    temp.fileName = eventFileName;
                    temp.sceneList = new List<string>();
                    temp.sceneList.Add(seenEventName);

                    eventStruct.eventList.Add(temp);
                }
            }
            else
            {
                eventStruct eventStruct = new eventStruct();

                eventStruct.characterID = characterId;
                eventStruct.eventList = new List<eventXMLStruct>();

                eventXMLStruct temp = new eventXMLStruct();
                temp.fileName = eventFileName;
                temp.sceneList = new List<string>();
                temp.sceneList.Add(seenEventName);

                eventStruct.eventList.Add(temp);

                this.seenEventList.Add(eventStruct);
            }
            this.saveSeenEventList();
        }
    }
    #endregion


    #region 에셋번들 로딩
    #region 에셋번들 로딩 함수들
    /// <summary>
    /// Checks only that the file is in the documents folder, not whether the bundle is loaded.
    /// </summary>
    public bool existsAssetBundle(string fileName)
    {
        if (File.Exists(CommonFunc.pathForDocumentsFile(fileName)))
            return true;
        return false;
    }

    public IEnumerator loadAssetBundle(string fileName)
    {
        yield return StartCoroutine(AssetBundleManager.loadAssetBundle(fileName));
    }


    public AssetBundle getAssetBundle(string fileName)
    {
        return AssetBundleManager.getAssetBundle(fileName);
    }


    /// <summary>
    /// Scans every asset and returns the last one whose name matches and whose type is exactly
    /// Sprite; returns null when none match.
    /// </summary>
    public Sprite getAssetBundleSprite(AssetBundle ast, string spriteName)
    {
        Sprite temp = null;

        foreach (UnityEngine.Object o in ast.LoadAll())
        {
            if (o.name == spriteName)
            {
                if (o.GetType() == typeof(Sprite))
                {
                    temp = o as Sprite;
                }
            }
        }
        return temp;
    }

    public Sprite getAssetBundleSprite(string fileName, string spriteName)
    {
        AssetBundle ast = AssetBundleManager.getAssetBundle(fileName);
        Sprite temp = null;
        temp = this.getAssetBundleSprite(ast, spriteName);
        return temp;
    }

    /// <summary>
    /// Returns the last asset of type Sprite in the bundle, or null if it has none.
    /// </summary>
    public Sprite getAssetBundleSprite(string fileName)
    {
        AssetBundle ast = AssetBundleManager.getAssetBundle(fileName);
        Sprite temp = null;

        foreach (UnityEngine.Object o in ast.LoadAll())
        {
            if (o.GetType() == typeof(Sprite))
            {
                temp = o as Sprite;
            }
        }

        return temp;
    }

    #endregion

    /// <summary>
    /// Records which bundle files were downloaded and with what MD5 hash, in AssetBundle.data as
    /// one name-tab-hash entry per line. The list is static, so every instance shares it, and
    /// readList replaces it; readList must run before the other methods.
    /// </summary>
    public class downloadedAssetBundleManager
    {
        public class downloadedAssetBundle
        {
            public string fileName;
            public string MD5Hash;

            /// <summary>
            /// Takes the name and hash from the first two entries of a split line; any further
            /// entries are ignored.
            /// </summary>
            public downloadedAssetBundle(string[] inputStrings)
            {
                fileName = inputStrings[0];
                MD5Hash = inputStrings[1];
            }
        }

        public string DLListFileName = "AssetBundle.data";
        public Queue<string> assetDownloadQueue;
        private static List<downloadedAssetBundle> DLAssetBundleList;

        #region struct functions
        public void readList()
        {
            GameManager.downloadedAssetBundleManager.DLAssetBundleList = new List<downloadedAssetBundle>();
            this.assetDownloadQueue = new Queue<string>();

            if (File.Exists(CommonFunc.pathForDocumentsFile(DLListFileName)))
            {
                string[] tempstrings = File.ReadAllLines(CommonFunc.pathForDocumentsFile(DLListFileName));
                foreach (string s in tempstrings)
                {
                    string[] subStrings = s.Split('\t');
                    // Lines without a tab are skipped.
                    if (subStrings.Length > 1)
                    {
                        GameManager.downloadedAssetBundleManager.DLAssetBundleList.Add(new downloadedAssetBundle(subStrings));
                    }
                }
            }
            else
            {
                // Creates an empty list file and closes the handle, so later writes can open it.
                File.Create(CommonFunc.pathForDocumentsFile(DLListFileName)).Close();
            }
        }

        /// <summary>
        /// True only when the file is listed, its recorded hash equals inputMD5Hash, and the file
        /// is still on disk; any other case means download again.
        /// </summary>
        public bool fileDownloadedCheck(string inputFileName, string inputMD5Hash)
        {
            if (GameManager.downloadedAssetBundleManager.DLAssetBundleList.Exists(x => x.fileName == inputFileName))
            {
                if (GameManager.downloadedAssetBundleManager.DLAssetBundleList.Find(x => x.fileName == inputFileName).MD5Hash == inputMD5Hash)
                {
                    if (File.Exists(CommonFunc.pathForDocumentsFile(inputFileName)))
                    { return true; }
                    else
                    { return false; }
                }
                else
                { return false; }
            }
            else
            { return false; }
        }

        public void addList(string inputFileName, string inputMD5Hash)
        {
            if (GameManager.downloadedAssetBundleManager.DLAssetBundleList.Exists(x => x.fileName == inputFileName))
            {
                // downloadedAssetBundle is a class, so Find returns the stored object and this
                // assignment updates it in place.
                GameManager.downloadedAssetBundleManager.DLAssetBundleList.Find(x => x.fileName == inputFileName).MD5Hash = inputMD5Hash;
            }
            else
            {
                GameManager.downloadedAssetBundleManager.DLAssetBundleList.Add(new downloadedAssetBundle(new string[] { inputFileName, inputMD5Hash }));
            }
        }

        /// <summary>
        /// Rewrites the whole list file from memory.
        /// </summary>
        public void saveList()
        {
            List<string> stringList = new List<string>();
            foreach (downloadedAssetBundle eachStruct in GameManager.downloadedAssetBundleManager.DLAssetBundleList)
            {
                stringList.Add(eachStruct.fileName + "\t" + eachStruct.MD5Hash);
            }
            string[] saveString = stringList.ToArray();
            File.WriteAllLines(CommonFunc.pathForDocumentsFile(DLListFileName), saveString);
        }
        #endregion

    }


    /// <summary>
    /// Downloads one bundle. As long as its MD5 does not match loadAssetMD5, it deletes the file
    /// and downloads again, then unloads it and records the hash. The enqueue and dequeue only
    /// count running downloads for the cap in downloadAssetBundleList.
    /// </summary>
    public IEnumerator downloadAssetBundleListFunc(string loadAssetName, string loadAssetURL, string loadAssetMD5, downloadedAssetBundleManager DLManager)
    {
        // Runs inside StartCoroutine before the first yield, so the caller sees the count rise at
        // once.
        assetDownloadQueue.Enqueue(loadAssetName);
        CommonFunc.DebugLOG(loadAssetName + "," + loadAssetURL);
        yield return StartCoroutine(AssetBundleManager.downloadAssetBundle(loadAssetName, loadAssetURL));
        while (!(CommonFunc.compareMD5(loadAssetName, loadAssetMD5) == true))
        {
            File.Delete(CommonFunc.pathForDocumentsFile(loadAssetName));
            yield return StartCoroutine(AssetBundleManager.downloadAssetBundle(loadAssetName, loadAssetURL));
        }
        AssetBundleManager.Unload(loadAssetName, 1, false);

        DLManager.addList(loadAssetName, loadAssetMD5);

        assetDownloadQueue.Dequeue();
    }

    /// <summary>
    /// Downloads every listed bundle whose record or file is absent or out of date, several at a
    /// time, and updates the loading gauge. It then saves the record, clears GM.assetDownloadList
    /// and forces a garbage collection.
    /// </summary>
    public IEnumerator downloadAssetBundleList(List<Constains.assetFileStruct> downloadList)
    {
        GameManager.downloadedAssetBundleManager DLManager = new GameManager.downloadedAssetBundleManager();
        DLManager.readList();

        inDownload = true;
        this.assetDownloadQueue = new Queue<string>();


        loadingScreen.GetComponent<loading_core>().setActiveGauge(true);

        // Cap on running downloads: 10 when systemMemorySize, in megabytes, is above 800 and
        // isLowMemory is off, otherwise 2.
        int downloadCount = 10;
        if (UnityEngine.SystemInfo.systemMemorySize > 800 && !isLowMemory)
        {
            downloadCount = 10;
        }
        else
        {
            downloadCount = 2;
        }

        for (int i = 0; i < downloadList.Count; i++)
        {
            if (!DLManager.fileDownloadedCheck(downloadList[i].name, downloadList[i].checksum))
            {
                // An out-of-date file is deleted before its download starts.
                if (File.Exists(CommonFunc.pathForDocumentsFile(downloadList[i].name)))
                {
                    File.Delete(CommonFunc.pathForDocumentsFile(downloadList[i].name));
                }
                StartCoroutine(downloadAssetBundleListFunc(downloadList[i].name, downloadList[i].url, downloadList[i].checksum, DLManager));
                yield return null;
            }

            // The test uses >, so one more than the cap can run: with a cap of 2, starting a third
            // brings the count to 3, and the loop waits until one finishes.
            while (assetDownloadQueue.Count > downloadCount)
            {
                yield return new WaitForSeconds(0.1f);
            }

            loadingScreen.GetComponent<loading_core>().setGauge(downloadList.Count + assetDownloadQueue.Count, i + 1);
        }

        // Waits for the last downloads, so saveList includes every hash.
        while (assetDownloadQueue.Count > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return null;
        DLManager.saveList();
        GM.assetDownloadList.Clear();
        GC.Collect();
        loadingScreen.GetComponent<loading_core>().setActiveGauge(false);
        inDownload = false;
        yield return null;
    }
    #endregion

    #region EventHandler
    /// <summary>
    /// Empty handlers for the placement lifecycle, registered in initGameManager.
    /// </summary>
    private void OnPlacementContentNone(string placement) { }

    private void OnPlacementContentReady(string placement) { }

    private void OnPlacementContentShow(string placement) { }

    private void OnPlacementContentClose(string placement) { }

    /// <summary>
    /// A click or dismiss may carry an action request; it is handed to this object as its
    /// FiveRocksActionRequestHandler.
    /// </summary>
    private void OnPlacementContentClick(string placement, FiveRocksActionRequest actionRequest)
    {
        if (actionRequest != null)
        {
            actionRequest.DispatchTo(this);
        }
    }

    private void OnPlacementContentDismiss(string placement, FiveRocksActionRequest actionRequest)
    {
        if (actionRequest != null)
        {
            actionRequest.DispatchTo(this);
        }
    }

    public void OnPurchaseRequest(string campaignId, string productId)
    {

    }
    /// <summary>
    /// Logs the reward and whether a token arrived, without the token itself. It then sends the
    /// reward to the server through network as fiverocksReward with id, name, quantity and token.
    /// </summary>
    public void OnRewardRequest(string id, string name, int quantity, string token)
    {
        CommonFunc.DebugLOG("reward id : " + id);
        CommonFunc.DebugLOG("reward name : " + name);
        CommonFunc.DebugLOG("reward quantity : " + quantity);
        CommonFunc.DebugLOG("reward token : " + (string.IsNullOrEmpty(token) ? "none" : "received"));
        this.StartCoroutine(GetRewardFromFiveRocks(id, name, quantity.ToString(), token));
    }

    IEnumerator GetRewardFromFiveRocks(string id, string name, string quantity, string token)
    {
        yield return StartCoroutine(this.network(networkType.fiverocksReward, id, name, quantity, token));
    }
    #endregion

}
