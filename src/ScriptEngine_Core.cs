/*
 * Plays dialogue scripts read from XML: each line of a scene holds commands such as text,
 * characters, backgrounds, sounds, choices, masks and scene jumps, and all commands of a line run
 * as parallel coroutines. Two queues drive it. Each entry in scriptLineQueue asks
 * readScriptController to read one more line, and scriptFuncQueue holds one marker per command
 * still running, so readScriptLine waits until the current line is done before reading the next.
 * Advance requests come from Hit and the Idle/Hit state loop, from the AutoPlay and skipPlay
 * loops, and from the NextLine and scene-jump commands. SceneCount and LineCount track the
 * position in scriptDB; when the scenes run out, the next queued XML file is loaded or closeEngine
 * unloads bundles and leaves. Start must create the queues and start the controller before an init
 * method fills scriptDB and queues the first line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ScriptEngine_Core : MonoBehaviour
{
    /// <summary>
    /// NM and GM are both read from the GAMEMASTER object in Awake, so every later method that goes
    /// through GM needs Awake to have run first.
    /// </summary>
    protected NetworkManager NM;
    protected GameManager GM;

    // Flow State
    protected enum State
    {
        /// <summary>
        /// Idle means no tap is being handled: IdleState polls each frame until Hit switches the
        /// state. Hit means HitState is handling one tap and will set Idle again.
        /// </summary>
        Idle,
        Hit
    }
    /// <summary>
    /// Set to Idle by the init methods and by HitState, and to Hit only by Hit(); NextState reads
    /// it to choose which state coroutine to start.
    /// </summary>
    protected State currentState;

    // Engine Panel
    public GameObject UICameraObject;
    /// <summary>
    /// EventCameraObject and GraphicCameraObject are shaken by readScriptFuncShakeBG only while
    /// they are active in the hierarchy; UICameraObject is shaken in every case.
    /// </summary>
    public GameObject EventCameraObject;
    public GameObject GraphicCameraObject;
    /// <summary>
    /// Optional: initMental does nothing when this is left unassigned.
    /// </summary>
    public GameObject MentalObject;
    /// <summary>
    /// The text window; showTextWindow slides it to 145 below this object and closeTextWindow
    /// slides it back or snaps it 270 below.
    /// </summary>
    public Transform transformTextW;
    /// <summary>
    /// The two choice buttons; showSelect fills them and moves them in by 370 each, closeSelect
    /// moves them back out.
    /// </summary>
    public Transform transformSelect1;
    public Transform transformSelect2;
    public Transform transformStopButton;
    /// <summary>
    /// Replaced on every non-skip BGIMG command by a fresh instance, so this reference always
    /// points to the newest background; readScriptFuncYugami places its effect relative to it.
    /// </summary>
    public Transform transformBackGround;
    /// <summary>
    /// costTypeSprite and costNumber are shown only for the "normal" choice option, with the number
    /// 15.
    /// </summary>
    public SpriteRenderer costTypeSprite;
    public ScriptEngine_Number costNumber;
    public Transform transformSoundBGM;
    public Transform transformSoundEffect;
    public Transform transformSoundVoice;
    /// <summary>
    /// Renderer for EVENTCG pictures; an EVENTCG command with no file name sets its alpha to 0
    /// instead of changing the sprite.
    /// </summary>
    public Transform transformEventCG;
    /// <summary>
    /// Parent of every added character and the anchor that setCharBasePosition lays them out
    /// around.
    /// </summary>
    public GameObject characterSetObject;
    public GameObject SoundEffectObject;
    /// <summary>
    /// Prefab cloned by readScriptFuncBGIMG for each new background.
    /// </summary>
    public GameObject BackGroundObject;
    /// <summary>
    /// screenMaskBlack is shared by the choice screen (showSelect turns it on, closeSelect turns it
    /// off) and by the SetBlackMask command; screenMaskWhite is used only by SetWhiteMask.
    /// </summary>
    public GameObject screenMaskBlack;
    public GameObject screenMaskWhite;
    /// <summary>
    /// Swapped onto the object named AutoButton by AutoPlay while auto mode runs and when it stops.
    /// </summary>
    public Sprite autoONSprite;
    public Sprite autoOffSprite;

    // Effect Prefabs
    public GameObject convEffectPrefab;

    // Special Effect Prefabs
    public GameObject[] specialEffectPrefabSet;

    // Script Data Set
    protected Constains.scriptData scriptDB;
    /// <summary>
    /// Index into scriptDB.Scene; once it equals the scene count, readScriptLine moves on to the
    /// next queued XML file or closes the engine.
    /// </summary>
    protected int SceneCount;
    /// <summary>
    /// Number of lines already started in the current scene, so the line being read is
    /// line[LineCount - 1]; 0 means the scene has not started yet.
    /// </summary>
    protected int LineCount;

    // Script Play State
    public bool isSkip;
    /// <summary>
    /// isSkip and isAuto are both cleared by a hit, by a Select command and by closeEngine; the
    /// skip and auto loops end at their next check.
    /// </summary>
    public bool isAuto;
    /// <summary>
    /// Set by the Select command; while it is true, HitState only cancels and never queues the next
    /// line.
    /// </summary>
    public bool isSelect;
    public bool nextStep;
    /// <summary>
    /// True while a Text or AddText command is typing; HitState clears it, which makes the typing
    /// loop print the whole text at once and stop.
    /// </summary>
    protected bool isTextShow;
    /// <summary>
    /// Set by showTextWindow and cleared by closeTextWindow; Text and AddText open the window first
    /// when it is false.
    /// </summary>
    protected bool isTextWindowOpen;

    // Script Wait Time
    protected float funcWorkTime; // 関数が終了するのにかかる時間
    /// <summary>
    /// Text and AddText set textWorkTime to the typed length times textShowTime; AutoPlay zeroes
    /// both work times at the start of each pass.
    /// </summary>
    protected float textWorkTime; // show textにかかる時間
    /// <summary>
    /// Init defaults: 1.0 s between auto advances, 0.03 s between skip advances, 0.02 s per typed
    /// character.
    /// </summary>
    public float autoWaitTime; // 自動遷移に必要な時間
    public float skipWaitTime; // skip遷移に必要な時間
    public float textShowTime; // 文字が1文字表示される間隔

    // Script Next Script
    public Queue<string> nextXML;

    // Module State
    public bool isModule;
    /// <summary>
    /// One marker per command of the current line that has not finished; only the count matters,
    /// since each finished command dequeues whichever marker is oldest.
    /// </summary>
    protected Queue<string> scriptFuncQueue;
    /// <summary>
    /// Each entry is one request to read the next line; the strings are just the queue count at
    /// enqueue time and the controller discards them.
    /// </summary>
    protected Queue<string> scriptLineQueue;

    // Current Card Data
    public string nowSelectCharCardID;
    /// <summary>
    /// Both set in initScriptEngine from the card whose id is now_select_card.
    /// </summary>
    public string nowSelectCharID;
    protected int maxTextLength;

    // Script Character
    public Dictionary<string, Constains.scriptCharacterList> scriptCharacterList;
    /// <summary>
    /// Prefab cloned once per script character by addCharacter; its own position is added as an
    /// offset to the parent's.
    /// </summary>
    public GameObject SCRIPT_CHAR;

    // One Time Load AssetBundle Count
    protected List<Constains.assetBundleListStruct> assetBundleList;
    /// <summary>
    /// Recreated empty by each init method.
    /// </summary>
    protected List<AssetBundle> loadedAssetBundleList;
    protected AssetBundle tempAB;

    // Virtual Functions

    protected virtual IEnumerator readScriptFuncScoutSearch(List<Constains.scriptElement> readData)
    {
        // Command hook for subclasses; the base version just waits one frame so readScriptFunction
        // can finish and drop its marker. The hooks below work the same way.
        yield return null;
    }

    protected virtual IEnumerator readScriptFuncSelectScouter(List<Constains.scriptElement> readData)
    {
        yield return null;
    }

    protected virtual IEnumerator readScriptFuncAuditionStart(List<Constains.scriptElement> readData)
    {
        yield return null;
    }

    protected virtual IEnumerator readScriptFuncAuditionNext(List<Constains.scriptElement> readData)
    {
        yield return null;
    }

    protected virtual IEnumerator readScriptFuncAuditionEnd(List<Constains.scriptElement> readData)
    {
        yield return null;
    }

    protected virtual IEnumerator readScriptFuncEventAnimation(List<Constains.scriptElement> readData)
    {
        yield return null;
    }

    protected virtual IEnumerator readScriptFuncAddItem(List<Constains.scriptElement> readData)
    {
        yield return null;
    }

    protected virtual IEnumerator readScriptFuncDelItem(List<Constains.scriptElement> readData)
    {
        yield return null;
    }

    // Start Function
    protected virtual void Awake()
    {
        // GameObject.Find returns null when no object has that name, so the scene must contain
        // GAMEMASTER with both components before this wakes.
        GameObject gameMaster = GameObject.Find("GAMEMASTER");
        GM = gameMaster.GetComponent<GameManager>();
        NM = gameMaster.GetComponent<NetworkManager>();

        // Both masks get white with alpha 0.5, so they tint the screen by half once shown; their
        // renderers stay off until a choice or a mask command turns them on.
        this.screenMaskBlack.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        this.screenMaskWhite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        this.screenMaskBlack.GetComponent<SpriteRenderer>().enabled = false;
        this.screenMaskWhite.GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, which lets the init method be awaited before
    /// the loading screen is hidden.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        // Set Queue
        scriptFuncQueue = new Queue<string>();
        scriptLineQueue = new Queue<string>();

        // Start Queue Controller
        StartCoroutine(readScriptController());

        // isModule is read only here; when it is true no init method runs from Start, no BGM
        // starts and the loading screen is left as it is.
        if (!isModule)
        {
            StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_08", true));

            // The loaded scene's name picks the init path; any other scene name gets only the BGM
            // and the hidden loading screen.
            if (Application.loadedLevelName == "scene_ScriptEngine")
            {
                yield return StartCoroutine(this.initScriptEngine());
            }

            else if (Application.loadedLevelName == "scene_Scout_event")
            {
                yield return StartCoroutine(this.initScout());
            }

            // Runs only after the awaited init has loaded its bundles and XML, so the script is
            // ready when the screen is uncovered.
            GM.setLoadingScreen(false);
        }
    }

    // Queue Controller
    protected IEnumerator readScriptController()
    {
        // scriptFuncQueue 0 = Wait
        // scriptFuncQueue != 0 = Read next line

        while (true)
        {
            // One token is taken per line, and readScriptLine is awaited, so lines are read one at
            // a time; two quick requests give two lines read in turn, never at once.
            if (scriptLineQueue.Count > 0)
            {
                scriptLineQueue.Dequeue();
                yield return StartCoroutine(readScriptLine());
            }

            else
            {
                // With nothing queued, the controller checks again after the frame ends, so a
                // request is picked up within a frame.
                yield return new WaitForEndOfFrame();
            }
        }
    }

    void Update()
    {
    }

    // Init for script engine.
    protected IEnumerator initScriptEngine()
    {
        // The script bundle is loaded before the XML is read.
        yield return StartCoroutine(GM.loadAssetBundle("script.unity3d"));

        // Both ids come from the CardList entry whose id equals now_select_card; that card must be
        // in the list.
        this.nowSelectCharID = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).character_id.ToString();
        this.nowSelectCharCardID = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).card_id.ToString();

        // This path always starts from normalStart.xml; now_script_id, taken from
        // conversation.scene, is the default target of the MoveScene command.
        GM.GM.Gamedata.loadXMLName = "normalStart.xml";
        GM.GM.Gamedata.now_script_id = GM.GM.conversation.scene;

        CommonFunc.DebugLOG(nowSelectCharID + "," + nowSelectCharCardID + "," + GM.GM.Gamedata.now_script_id);

        scriptDB = this.GetComponent<ScriptEngine_XML_Loader>().XMLReadFile(GM.GM.Gamedata.loadXMLName);
        scriptDB.scriptName = GM.GM.Gamedata.loadXMLName;

        // Walks every scene, line and function once and collects the file value of each EVENTCG
        // command, so those bundles are loaded before the first line plays; a name used twice is
        // requested twice.
        List<string> loadAssetList = new List<string>();
        foreach (var sceneNode in scriptDB.Scene)
        {
            foreach (var lineNode in sceneNode.line)
            {
                foreach (var funcNode in lineNode.function)
                {
                    if (funcNode.type == Constains.scriptFunction.scriptType.EVENTCG)
                    {
                        foreach (var elemNode in funcNode.element)
                        {
                            if (elemNode.name == Constains.scriptElement.scriptEleName.file)
                            {
                                loadAssetList.Add(elemNode.value);
                            }
                        }
                    }
                }
            }
        }

        foreach (string node in loadAssetList)
        {
            yield return StartCoroutine(GM.loadAssetBundle(node + ".unity3d"));
        }

        // Resets all play state, so this engine starts with no characters, no bundles and no
        // queued files.
        scriptCharacterList = new Dictionary<string, Constains.scriptCharacterList>();

        assetBundleList = new List<Constains.assetBundleListStruct>();
        loadedAssetBundleList = new List<AssetBundle>();

        SceneCount = 0;
        LineCount = 0;

        this.isSkip = false;
        this.isAuto = false;
        this.isSelect = false;
        this.isTextShow = false;
        this.isTextWindowOpen = false;

        this.nextXML = new Queue<string>();

        // With these defaults, a 35-character line types in 35 × 0.02 = 0.7 s, skip requests a
        // line every 0.03 s and auto waits 1.0 s per pass.
        this.autoWaitTime = 1.0f;
        this.skipWaitTime = 0.03f;
        this.textShowTime = 0.02f;

        maxTextLength = 35;

        initMental();

        // The window slide is started but not awaited, so the first line can start while the
        // window is still moving.
        StartCoroutine(showTextWindow());

        this.scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());

        // With isAuto and isSkip false, this NextState only starts IdleState, which then waits for
        // the first Hit.
        currentState = State.Idle;
        NextState();

        yield return null;
    }

    protected virtual IEnumerator initScout()
    {
        yield return null;
    }

    protected IEnumerator initTutorial()
    {
        // Same reset as initScriptEngine, but from tutorial.xml, with no EVENTCG preloading, no
        // initMental call and no text window opened here.
        scriptDB = this.GetComponent<ScriptEngine_XML_Loader>().XMLReadFile("tutorial.xml");

        scriptCharacterList = new Dictionary<string, Constains.scriptCharacterList>();

        assetBundleList = new List<Constains.assetBundleListStruct>();
        loadedAssetBundleList = new List<AssetBundle>();

        SceneCount = 0;
        LineCount = 0;

        this.isSkip = false;
        this.isAuto = false;
        this.isSelect = false;
        this.isTextShow = false;
        this.isTextWindowOpen = false;

        this.nextXML = new Queue<string>();

        this.autoWaitTime = 1.0f;
        this.skipWaitTime = 0.03f;
        this.textShowTime = 0.02f;

        maxTextLength = 35;

        this.scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());

        currentState = State.Idle;
        NextState();

        yield return null;
    }

    protected IEnumerator initModule()
    {
        yield return null;
    }

    protected virtual void initMental()
    {
        // Called at init, for every line read and by the SetMental command; it passes the mental
        // value of the selected card to ScriptEngine_Mental_Core.setMental without awaiting it.
        if (MentalObject != null)
        {
            StartCoroutine(MentalObject.GetComponent<ScriptEngine_Mental_Core>().setMental(GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).mental));
        }
    }

    protected IEnumerator changeAlpha(Transform targetTransform, float targetAlpha, float actmsec)
    {
        // Sets white with the given alpha at once and returns after one frame.
        targetTransform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, targetAlpha);

        yield return null;
    }

    protected virtual IEnumerator LoadCharAssetBundle(string target, string assetName, string body, string face, int ABver)
    {
        Constains.scriptCharacterList CharacterNode;
        // When no character is stored under target, one is added at position 0 with 0.3 s, and the
        // node is looked up again because TryGetValue left it empty.
        if (!scriptCharacterList.TryGetValue(target, out CharacterNode))
        {
            yield return StartCoroutine(addCharacter(target, assetName, 0, .3f));
            scriptCharacterList.TryGetValue(target, out CharacterNode); // reload
        }

        // assetName, body and face are passed through int.Parse, so all three must be integer text
        // such as "1201", "1" and "1".
        yield return StartCoroutine(CharacterNode.charObject.GetComponent<CommonCharacter>().setCardID(int.Parse(assetName), int.Parse(body), int.Parse(face)));

        CharacterNode.charObject.GetComponent<CommonCharacter>().setTouchEnabled(false);

        yield return null;
    }

    protected IEnumerator LoadCharAssetInTutorial(string target, string assetName, string body, string face, int ABver)
    {
        Constains.scriptCharacterList CharacterNode;
        // The target must already be in scriptCharacterList; setCharImage is started but not
        // awaited, so this returns after one frame while the image may still be loading.
        scriptCharacterList.TryGetValue(target, out CharacterNode);

        StartCoroutine(CharacterNode.charObject.GetComponent<CommonCharacter>().setCharImage(int.Parse(assetName), body, face, 1.0f));

        yield return null;
    }

    protected void NextState()
    {
        // NextState runs at init and after each handled hit; it starts the auto or skip loop when
        // the matching flag is set at that moment, then the coroutine for the current state.
        if (isAuto)
        {
            StartCoroutine(AutoPlay());
        }

        if (isSkip)
        {
            StartCoroutine(skipPlay());
        }

        switch (currentState)
        {
            case State.Idle:
                StartCoroutine(IdleState());
                break;
            case State.Hit:
                StartCoroutine(HitState());
                break;
            default:
                break;
        }
    }

    // Virtual Input
    public void Hit()
    {
        // A second Hit while the first is still being handled is ignored, so each HitState handles
        // exactly one tap.
        if (currentState == State.Hit) { return; }
        currentState = State.Hit;
    }

    // State
    protected IEnumerator IdleState()
    {
        // Polls every frame; once Hit has set State.Hit, NextState starts HitState.
        while (currentState == State.Idle)
        {
            yield return null;
        }

        NextState();
    }

    protected IEnumerator HitState()
    {
        // When anything is in progress, a tap only cancels: pending line requests are dropped, the
        // auto and skip loops end at their next check, and clearing isTextShow makes typing print
        // the full text. For example, a tap during typing shows the whole line, and a second tap
        // reads the next one. isSelect is not changed here.
        if (isAuto || isSkip || isSelect || isTextShow)
        {
            scriptLineQueue.Clear();
            isAuto = false;
            isSkip = false;
            isTextShow = false;
        }

        else
        {
            // The ordinary tap: closeSelect slides the choice buttons out and hides the black
            // mask, then one read request is queued only if none is waiting, so a tap adds at most
            // one.
            if (!isSelect)
            {
                this.closeSelect();
            }

            if (scriptLineQueue.Count == 0)
            {
                scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
            }
        }

        // Waits one frame before going back to Idle, and NextState restarts IdleState so the next
        // tap can be taken.
        yield return null;
        currentState = State.Idle;
        NextState();
    }

    public virtual IEnumerator skipPlay()
    {
        // While skip is on, every skipWaitTime (0.03 s by default) keeps one read request waiting;
        // readScriptLine still waits for each line's commands, which check isSkip and snap to
        // their end state instead of animating.
        while (isSkip)
        {
            if (!isSkip)
            {
                break; // If hit, break the loop
            }

            if (scriptLineQueue.Count < 1)
            {
                scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
            }

            yield return new WaitForSeconds(skipWaitTime);
        }

        yield break; // If hit, break the loop
    }

    public virtual IEnumerator AutoPlay()
    {
        // Needs an object named AutoButton in the scene; its sprite is set to the ON image on
        // every pass.
        while (isAuto)
        {
            GameObject.Find("AutoButton").GetComponent<SpriteRenderer>().sprite = autoONSprite;

            // Both work times are zeroed just before the wait below is built, with no yield
            // between, so each pass waits autoWaitTime (1.0 s by default).
            funcWorkTime = 0.0f;
            textWorkTime = 0.0f;

            if (!isAuto)
            {
                GameObject.Find("AutoButton").GetComponent<SpriteRenderer>().sprite = autoOffSprite;
                break; // If hit, break the loop
            }

            // A request is added only when none is waiting; readScriptLine still holds it until
            // the current line's commands are done.
            if (scriptLineQueue.Count < 1)
            {
                scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
            }

            yield return new WaitForSeconds(funcWorkTime + textWorkTime + autoWaitTime);
        }

        // Restores the OFF image once isAuto is false, whether cleared by a hit, a Select command
        // or closeEngine.
        GameObject.Find("AutoButton").GetComponent<SpriteRenderer>().sprite = autoOffSprite;

        yield break;
    }

    public void nextXMLEnqueue(string queueName)
    {
        // A file already waiting is not queued twice; files play in the order they were queued
        // after the current script's last scene.
        if (!nextXML.Contains(queueName))
        {
            nextXML.Enqueue(queueName);
        }
    }

    // Line Controller
    protected virtual IEnumerator readScriptLine()
    {
        // Waits frame by frame until every command of the previous line has dequeued its marker,
        // so a long fade, a voice or a wait command holds back the next line.
        while (true)
        {
            if (scriptFuncQueue.Count == 0)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        if (scriptFuncQueue.Count == 0)
        {
            // LineCount is raised before the range check. For a scene with 3 lines, calls with
            // LineCount 1, 2, 3 run line[0], line[1], line[2]; the fourth call gets 4, fails the
            // check and moves to the next scene.
            if (scriptDB.Scene.Count > SceneCount)
            {
                LineCount++;

                if (scriptDB.Scene[SceneCount].line.Count >= LineCount)
                {
                    initMental();

                    // Each marker is queued before its command is started, because StartCoroutine
                    // runs the command up to its first yield at once, and commands with no yield,
                    // such as Select, RandomScene or End, dequeue right away.
                    foreach (Constains.scriptFunction SCF in scriptDB.Scene[SceneCount].line[LineCount - 1].function)
                    {
                        scriptFuncQueue.Enqueue(SCF.ToString());
                        StartCoroutine(readScriptFunction(SCF));
                    }

                    // Runs after the new commands have run only up to their first yield, so a Text
                    // command, which calls setTalk(true) after its waitmsec wait, still turns
                    // talking back on afterwards.
                    foreach (KeyValuePair<string, Constains.scriptCharacterList> kvp in scriptCharacterList)
                    {
                        Constains.scriptCharacterList node = kvp.Value;
                        {
                            if (node.charObject)
                            {
                                node.charObject.GetComponent<CommonCharacter>().setTalk(false);
                            }
                        }
                    }
                }

                else
                {
                    LineCount = 0;
                    SceneCount++;
                    scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
                }
            }

            else
            {
                if (nextXML.Count > 0)
                {
                    // Set new script
                    SceneCount = 0;
                    LineCount = 0;

                    string next = nextXML.Dequeue();
                    scriptDB.Scene.Clear();
                    scriptDB = this.GetComponent<ScriptEngine_XML_Loader>().XMLReadFile(next);

                    scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
                }

                else
                {
                    // Nothing left to play: this object's collider is turned off before
                    // closeEngine.
                    GetComponent<BoxCollider>().enabled = false;
                    closeEngine();
                }
            }

            // Returning after one frame lets the controller take its next request.
            yield return null;
        }
    }

    // Function Controller: runs one command of a line, then takes its marker off scriptFuncQueue.
    // Next, ScoutSceneSearch, ScoutNext and NextScoutIndex have no function here and only end.
    protected virtual IEnumerator readScriptFunction(Constains.scriptFunction SCF)
    {
        List<Constains.scriptElement> readData = SCF.element;

        // Most commands are awaited, so the marker stays until they finish; Select, RandomScene,
        // End and SetMental run without awaiting and drop their marker in the same frame.
        switch (SCF.type)
        {
            case Constains.scriptFunction.scriptType.Text:
                yield return StartCoroutine(readScriptFuncText(readData));
                break;
            case Constains.scriptFunction.scriptType.AddText:
                yield return StartCoroutine(readScriptFuncAddText(readData));
                break;
            case Constains.scriptFunction.scriptType.BGIMG:
                yield return StartCoroutine(readScriptFuncBGIMG(readData));
                break;
            case Constains.scriptFunction.scriptType.EVENTCG:
                yield return StartCoroutine(readScriptFuncEventCG(readData));
                break;
            case Constains.scriptFunction.scriptType.BGM:
                yield return StartCoroutine(readScriptFuncBgm(readData));
                break;
            case Constains.scriptFunction.scriptType.Effect:
                yield return StartCoroutine(readScriptFuncEffect(readData));
                break;
            case Constains.scriptFunction.scriptType.Voice:
                yield return StartCoroutine(readScriptFuncVoice(readData));
                break;
            case Constains.scriptFunction.scriptType.AddChar:
                yield return StartCoroutine(readScriptFuncAddChar(readData));
                break;
            case Constains.scriptFunction.scriptType.DelChar:
                yield return StartCoroutine(readScriptFuncDelChar(readData));
                break;
            case Constains.scriptFunction.scriptType.ChangeImage:
                yield return StartCoroutine(readScriptFuncSetCharImg(readData));
                break;
            case Constains.scriptFunction.scriptType.TextWindowOpen:
                yield return StartCoroutine(showTextWindow(readData));
                break;
            case Constains.scriptFunction.scriptType.TextWindowClose:
                yield return StartCoroutine(closeTextWindow(readData));
                break;
            // Select is not a coroutine, so its marker goes at once; the script still stops
            // because Select clears scriptLineQueue and sets isSelect, which makes every tap only
            // cancel.
            case Constains.scriptFunction.scriptType.Select:
                readScriptFuncSelect(readData);
                break;
            case Constains.scriptFunction.scriptType.Scale:
                yield return StartCoroutine(readScriptFuncScale(readData));
                break;
            case Constains.scriptFunction.scriptType.ShakeBG:
                yield return StartCoroutine(readScriptFuncShakeBG(readData));
                break;
            case Constains.scriptFunction.scriptType.Move:
                yield return StartCoroutine(readScriptFuncMove(readData));
                break;
            // NextLine lets a script go on to the next line without a tap.
            case Constains.scriptFunction.scriptType.NextLine:
                yield return StartCoroutine(nextLine(readData));
                break;
            case Constains.scriptFunction.scriptType.RandomScene:
                // The scene index range is given as startX (first) and endX (excluded).
                funcRandomScene(int.Parse(readData.Find(x => x.name == Constains.scriptElement.scriptEleName.startX).value),
                    int.Parse(readData.Find(x => x.name == Constains.scriptElement.scriptEleName.endX).value));
                break;
            case Constains.scriptFunction.scriptType.MoveScene:
                yield return StartCoroutine(readScriptFuncMoveScene(readData));
                break;
            // End closes the engine even when lines or scenes remain.
            case Constains.scriptFunction.scriptType.End:
                closeEngine();
                break;
            case Constains.scriptFunction.scriptType.ScoutSelect:
                yield return StartCoroutine(readScriptFuncSelectScouter(readData));
                break;
            case Constains.scriptFunction.scriptType.ScoutSearch:
                yield return StartCoroutine(readScriptFuncScoutSearch(readData));
                break;
            case Constains.scriptFunction.scriptType.SetBlackMask:
                yield return StartCoroutine(readScriptFuncSetBlackMask(readData));
                break;
            case Constains.scriptFunction.scriptType.SetWhiteMask:
                yield return StartCoroutine(readScriptFuncSetWhiteMask(readData));
                break;
            case Constains.scriptFunction.scriptType.EventAnime:
                yield return StartCoroutine(readScriptFuncEventAnimation(readData));
                break;
            case Constains.scriptFunction.scriptType.AddItem:
                yield return StartCoroutine(readScriptFuncAddItem(readData));
                break;
            case Constains.scriptFunction.scriptType.DelItem:
                yield return StartCoroutine(readScriptFuncDelItem(readData));
                break;
            case Constains.scriptFunction.scriptType.SetMental:
                initMental();
                break;
            case Constains.scriptFunction.scriptType.AuditionStart:
                yield return StartCoroutine(readScriptFuncAuditionStart(readData));
                break;
            case Constains.scriptFunction.scriptType.AuditionNext:
                yield return StartCoroutine(readScriptFuncAuditionNext(readData));
                break;
            case Constains.scriptFunction.scriptType.AuditionEnd:
                yield return StartCoroutine(readScriptFuncAuditionEnd(readData));
                break;
            case Constains.scriptFunction.scriptType.Wait:
                yield return StartCoroutine(readScriptFuncWait(readData));
                break;
            case Constains.scriptFunction.scriptType.SetHitBlocker:
                yield return StartCoroutine(readScriptFuncSetHitBlocker(readData));
                break;
            case Constains.scriptFunction.scriptType.Yugami:
                yield return StartCoroutine(readScriptFuncYugami(readData));
                break;
        }

        // closeEngine of a subclass may already have cleared the queue.
        if (scriptFuncQueue.Count > 0)
        {
            scriptFuncQueue.Dequeue();
        }
    }

    public void funcMoveScene(int moveSceneCount)
    {
        // -1 means the last scene: with 5 scenes, SceneCount becomes 4.
        SceneCount = moveSceneCount;

        if (SceneCount == -1)
        {
            SceneCount = scriptDB.Scene.Count - 1;
        }

        // LineCount 0 makes the next read start at line[0] of the chosen scene.
        LineCount = 0;

        // The jump plays without a tap, but only once the current line's commands finish, since
        // readScriptLine first waits on scriptFuncQueue.
        scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
    }

    public void funcMoveSceneCode(string code)
    {
        // FindIndex gives -1 when no scene has that id, which funcMoveScene turns into the last
        // scene.
        funcMoveScene(scriptDB.Scene.FindIndex(x => x.id == code));
    }

    public void funcRandomScene(int startIndex, int lastIndex)
    {
        // The int overload of Random.Range excludes the maximum, so (2, 5) yields 2, 3 or 4.
        funcMoveScene((int)Random.Range(startIndex, lastIndex));
    }

    protected IEnumerator readScriptFuncAddText(List<Constains.scriptElement> readData)
    {
        string scriptText = null;
        string scriptName = null;
        // The current window text is read first, so the new text is appended after it and the
        // typing loop can replay the old part without delay.
        string originalText = GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().text;
        int originalTextlength = originalText.Length;
        float waitmsec = 0;
        float characterSize = 11.0f;
        float characterSizeZoom = 1.0f;
        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.name:
                    scriptName = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.text:
                    scriptText = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    // Script times are in milliseconds: "500" becomes 0.5 s.
                    waitmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.fontsize:
                    // fontsize is a multiplier on the base size 11, so "1.5" gives 16.5; without
                    // it the size returns to 11.
                    characterSizeZoom = float.Parse(readData[i].value);
                    continue;
            }
        }

        char[] charEnter = { '\r', '\n' };
        // The two-character sequences \r and \n written in the XML become real line breaks, and
        // the split drops empty pieces, so "A\n\nB" becomes "A\nB\n" with no blank line.
        scriptText = scriptText.Replace(@"\r", "\r");
        scriptText = scriptText.Replace(@"\n", "\n");
        string[] splitText = scriptText.Split(charEnter, System.StringSplitOptions.RemoveEmptyEntries);
        string outputText = string.Empty;
        for (int j = 0; j < splitText.Length; j++)
        {
            // Each piece is wrapped by CommonFunc.wrapLine at width 1000 and ends with a newline.
            splitText[j] = CommonFunc.wrapLine(GameObject.Find("TextWindow_Text"), splitText[j], 1000.0f, false, 1.0f);
            outputText += splitText[j] + "\n";
        }
        // outputText holds the old text plus the new text, so the typing loop rebuilds the whole
        // window.
        outputText = originalText + outputText;

        // The window is opened without being awaited when a script adds text while it is closed.
        if (!isTextWindowOpen)
        {
            StartCoroutine(showTextWindow());
        }

        yield return new WaitForSeconds(waitmsec);

        // The speaker name "P" is replaced by the player's name from GM.GM.User.name.
        if (scriptName == "P")
        {
            scriptName = GM.GM.User.name;
        }

        GameObject.Find("TextWindow_Name").GetComponent<TextMesh>().text = scriptName;

        // From here until the end, a tap goes to HitState's cancel branch instead of reading the
        // next line.
        isTextShow = true;

        GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().characterSize = characterSize * characterSizeZoom;

        if (!this.isSkip)
        {
            // textWorkTime counts the old text too: 10 old characters plus "abc\n" gives 14 × 0.02
            // = 0.28 s, though only the 4 new characters wait, 0.08 s in total.
            textWorkTime = outputText.Length * textShowTime;

            string charString = null;
            for (int i = 0; i < outputText.Length; i++)
            {
                // isTextShow is cleared by a tap through HitState; the full text is then shown at
                // once.
                if (!isTextShow)
                {
                    // Hit!
                    GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().text = outputText;
                    break;
                }

                charString += outputText[i];
                GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().text = charString;

                // "i >= originalTextlength" means only the old characters appear without delay.
                // With 10 old characters, waits start from index 10.
                if (i >= originalTextlength)
                {
                    yield return new WaitForSeconds(textShowTime);
                }
            }
        }

        else
        {
            // In skip mode the whole text appears in one step with no typing delay.
            GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().text = outputText;
        }

        isTextShow = false;
    }

    protected IEnumerator readScriptFuncText(List<Constains.scriptElement> readData)
    {
        string scriptText = null;
        string scriptName = null;
        float waitmsec = 0;
        float characterSize = 11.0f;
        float characterSizeZoom = 1.0f;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.name:
                    scriptName = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.text:
                    scriptText = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    waitmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.fontsize:
                    characterSizeZoom = float.Parse(readData[i].value);
                    continue;
            }
        }

        // Literal \r and \n are already converted above, so splitting on them as well only matters
        // if the conversion missed any.
        string[] charEnter = { "\r", "\n", @"\r", @"\n" };
        scriptText = scriptText.Replace(@"\r", "\r");
        scriptText = scriptText.Replace(@"\n", "\n");
        var splitText = scriptText.Split(charEnter, System.StringSplitOptions.RemoveEmptyEntries);
        string outputText = string.Empty;
        for (int j = 0; j < splitText.Length; j++)
        {
            splitText[j] = CommonFunc.wrapLine(GameObject.Find("TextWindow_Text"), splitText[j], 1000.0f, false, 1.0f);
            outputText += splitText[j] + "\n";
        }

        if (!isTextWindowOpen)
        {
            StartCoroutine(showTextWindow());
        }

        yield return new WaitForSeconds(waitmsec);

        // For any speaker other than "P", every character on stage is set to talking, not only the
        // speaker.
        if (scriptName == "P")
        {
            scriptName = GM.GM.User.name;
        }

        else
        {
            foreach (KeyValuePair<string, Constains.scriptCharacterList> kvp in scriptCharacterList)
            {
                Constains.scriptCharacterList node = kvp.Value;
                {
                    if (node.charObject)
                    {
                        node.charObject.GetComponent<CommonCharacter>().setTalk(true);
                    }
                }
            }
        }

        GameObject.Find("TextWindow_Name").GetComponent<TextMesh>().text = scriptName;

        isTextShow = true;

        GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().characterSize = characterSize * characterSizeZoom;

        if (!this.isSkip)
        {
            // For "Hello\n", 6 × 0.02 = 0.12 s; unlike AddText, every character here waits,
            // including the newline.
            textWorkTime = outputText.Length * textShowTime;

            string charString = null;
            for (int i = 0; i < outputText.Length; i++)
            {
                if (!isTextShow)
                {
                    // Hit!
                    GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().text = outputText;
                    break;
                }

                charString += outputText[i];
                GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().text = charString;

                yield return new WaitForSeconds(textShowTime);
            }
        }

        else
        {
            GameObject.Find("TextWindow_Text").GetComponent<TextMesh>().text = outputText;
        }

        isTextShow = false;
    }

    private void readScriptFuncSelect(List<Constains.scriptElement> readData)
    {
        string select1Text = null;
        string select2Text = null;
        string select1Script = null;
        string select2Script = null;
        string select1File = null;
        string select2File = null;
        string select1Scene = null;
        string select2Scene = null;
        string selectOption = null;
        bool random = false;
        bool isFile = true;

        // Stops the script at the choice: skip and auto end, and dropping pending requests keeps
        // any queued line from being read.
        isSelect = true;
        this.isSkip = false;
        this.isAuto = false;
        scriptLineQueue.Clear();

        // Unknown element names are passed over; both script1Text and script2Text must be given,
        // because both are used below.
        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.script1Text:
                    select1Text = readData[i].value;
                    break;
                case Constains.scriptElement.scriptEleName.script2Text:
                    select2Text = readData[i].value;
                    break;
                case Constains.scriptElement.scriptEleName.script1File:
                    select1File = readData[i].value;
                    break;
                case Constains.scriptElement.scriptEleName.script2File:
                    select2File = readData[i].value;
                    break;
                case Constains.scriptElement.scriptEleName.script1Scene:
                    select1Scene = readData[i].value;
                    break;
                case Constains.scriptElement.scriptEleName.script2Scene:
                    select2Scene = readData[i].value;
                    break;
                case Constains.scriptElement.scriptEleName.random:
                    random = bool.Parse(readData[i].value);
                    break;
                case Constains.scriptElement.scriptEleName.option:
                    selectOption = readData[i].value;
                    break;
            }
        }

        string[] charEnter = { "\r", "\n", @"\r", @"\n" };
        select1Text = select1Text.Replace(@"\r", "\r");
        select1Text = select1Text.Replace(@"\n", "\n");

        select2Text = select2Text.Replace(@"\r", "\r");
        select2Text = select2Text.Replace(@"\n", "\n");

        int rand = 0;
        // With random true, Random.Range(0, 2) gives 0 or 1; 1 swaps which option goes to
        // transformSelect1.
        if (random)
        {
            rand = Random.Range(0, 2);
        }

        // Each option uses its file when one is given, otherwise its scene; isFile is set for both
        // buttons and ends with the value chosen for the second option, since that branch runs
        // last.
        if (select1File != null)
        {
            select1Script = select1File;
            isFile = true;
        }

        else
        {
            select1Script = select1Scene;
            isFile = false;
        }

        if (select2File != null)
        {
            select2Script = select2File;
            isFile = true;
        }

        else
        {
            select2Script = select2Scene;
            isFile = false;
        }

        CommonFunc.DebugLOG("random : " + rand);

        switch (rand)
        {
            case 0:
                showSelect(select1Text, select1Script, select2Text, select2Script, isFile, selectOption);
                break;
            case 1:
                showSelect(select2Text, select2Script, select1Text, select1Script, isFile, selectOption);
                break;
            default:
                showSelect(select1Text, select1Script, select2Text, select2Script, isFile, selectOption);
                break;
        }
    }

    protected virtual IEnumerator readScriptFuncSetCharImg(List<Constains.scriptElement> readData)
    {
        string target = null;
        string charcode = null;
        string cardcode = null;
        string usercardid = null;
        string body = null;
        string face = null;
        string emoticon = null;
        string motion = null;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.target:
                    target = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.charcode:
                    charcode = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.cardcode:
                    cardcode = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.usercardid:
                    usercardid = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.body:
                    body = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.face:
                    face = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.emoticon:
                    continue;
                case Constains.scriptElement.scriptEleName.motion:
                    motion = readData[i].value;
                    continue;
            }
        }

        // The asset name is picked in this order: usercardid, then cardcode, then charcode, then
        // the name of the character already stored under target.
        var assetName = default(string);

        // **************************************
        // check assetName
        // **************************************
        
        if (usercardid != null) // if use别userCardID
        {
            // usercardid is matched against the id of a CardList entry, and that card's card_id
            // becomes the asset name.
            Constains.cardStruct card = GM.GM.CardList.Find(x => x.id == int.Parse(usercardid));
            assetName = card.card_id.ToString();
        }

        else if (cardcode != null) // if use別Cardid
        {
            assetName = cardcode;
        }

        else if (charcode != null) // if use別キャラクターid
        {
            // For charcode 12: if the selected card is of character 12, its card is used;
            // otherwise the first card of character 12 in CardList; with no such card, the name
            // becomes "1201".
            if (GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).character_id == int.Parse(charcode))
            {
                Constains.cardStruct card = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card);
                assetName = card.card_id.ToString();
            }

            else if (GM.GM.CardList.FindAll(x => x.character_id == int.Parse(charcode)).Count != 0) // キャラクターカードがあるならそっちを表示
            {
                Constains.cardStruct card = GM.GM.CardList.Find(x => x.character_id == int.Parse(charcode));
                assetName = card.card_id.ToString();
            }

            else
            {
                assetName = charcode + "01";
            }
        }

        else
        {
            // With no id given, the target's object name is used, which addCharacter set to its
            // asset name.
            Constains.scriptCharacterList CharacterNode;
            scriptCharacterList.TryGetValue(target, out CharacterNode);
            assetName = CharacterNode.charObject.name;
        }

        // **************************************
        // check assetName
        // **************************************

        if (body == null)
        {
            body = "1";
        }

        if (face == null)
        {
            face = "1";
        }

        // Loads only when target is given; LoadCharAssetBundle adds the character first if target
        // is not stored yet.
        if (target != null)
        {
            yield return StartCoroutine(this.LoadCharAssetBundle(target, assetName, body, face, 1));
        }

        // The motion is applied after the image load, and target must then name a stored
        // character.
        if (motion != null)
        {
            Constains.scriptCharacterList CharacterNode;
            scriptCharacterList.TryGetValue(target, out CharacterNode);

            CharacterNode.charObject.GetComponent<CommonCharacter>().setMotion(motion);
        }
    }

    protected virtual IEnumerator readScriptFuncAddChar(List<Constains.scriptElement> readData)
    {
        string target = null;
        string charcode = null;
        string cardcode = null;
        string usercardid = null;
        string body = null;
        string face = null;
        string emoticon = null;
        float pos = 0;
        float actmsec = 0.3f;
        float waitmsec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.time:
                    continue;
                case Constains.scriptElement.scriptEleName.scale:
                    continue;
                case Constains.scriptElement.scriptEleName.moveX:
                    continue;
                case Constains.scriptElement.scriptEleName.moveY:
                    continue;
                case Constains.scriptElement.scriptEleName.target:
                    target = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.charcode:
                    charcode = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.cardcode:
                    cardcode = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.usercardid:
                    usercardid = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.body:
                    body = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.face:
                    face = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.emoticon:
                    emoticon = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.pos:
                    pos = float.Parse(readData[i].value);
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    // actmsec defaults to 0.3 s and is given in milliseconds.
                    actmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    waitmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        // Same asset order as readScriptFuncSetCharImg, except that with no id at all the selected
        // card is used.
        string assetName = null;

        // **************************************
        // check assetName
        // **************************************

        if (usercardid != null) // if use别userCardID
        {
            Constains.cardStruct card = GM.GM.CardList.Find(x => x.id == int.Parse(usercardid));
            assetName = card.card_id.ToString();
        }

        else if (cardcode != null) // if use別Cardid
        {
            assetName = cardcode;
        }

        else if (charcode != null) // if use別キャラクターid
        {
            if (GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).character_id == int.Parse(charcode))
            {
                Constains.cardStruct card = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card);
                assetName = card.card_id.ToString();
            }

            else if (GM.GM.CardList.FindAll(x => x.character_id == int.Parse(charcode)).Count != 0) // キャラクターカードがあるならそっちを表示
            {
                Constains.cardStruct card = GM.GM.CardList.Find(x => x.character_id == int.Parse(charcode));
                assetName = card.card_id.ToString();
            }

            else
            {
                assetName = charcode + "01";
            }
        }
        
        else
        {
            Constains.cardStruct card = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card);
            assetName = card.card_id.ToString();
        }

        // **************************************
        // check assetName
        // **************************************

        if (body == null)
        {
            body = "1";
        }

        if (face == null)
        {
            face = "1";
        }

        if (assetName != null)
        {
            // Without a target, the asset name becomes the key, so the same asset added twice
            // without a target gives a duplicate key.
            if (target == null)
            {
                target = assetName;
            }

            yield return new WaitForSeconds(waitmsec);
            // addCharacter is awaited but LoadCharAssetBundle is not, so this command's marker can
            // be gone before body and face are set.
            yield return StartCoroutine(addCharacter(target, assetName, pos, actmsec));
            StartCoroutine(this.LoadCharAssetBundle(target, assetName, body, face, 1));
        }
    }

    protected IEnumerator readScriptFuncDelChar(List<Constains.scriptElement> readData)
    {
        string target = null;
        float waitmsec = 0;
        float actmsec = 0.3f;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.target:
                    target = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    waitmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    actmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        // delCharacter does the waitmsec wait itself; this command ends once the character is
        // destroyed.
        yield return StartCoroutine(delCharacter(target, waitmsec, actmsec));
    }

    protected IEnumerator readScriptFuncScale(List<Constains.scriptElement> readData)
    {
        string target = null;
        float scale = 0;
        float time = 0;
        float msec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.target:
                    target = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    // actmsec goes to iTween's time unchanged, while waitmsec is divided by 1000.
                    time = float.Parse(readData[i].value);
                    continue;
                case Constains.scriptElement.scriptEleName.scale:
                    scale = float.Parse(readData[i].value);
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    msec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        Constains.scriptCharacterList CharacterNode;
        // target must name a stored character; its node is used below for the tween or the direct
        // scale.
        scriptCharacterList.TryGetValue(target, out CharacterNode);

        yield return new WaitForSeconds(msec);

        // In skip mode the scale is set at once; z keeps its current value.
        if (!isSkip)
        {
            // The tween is started and not awaited, so the command ends after waitmsec while
            // scaling goes on.
            iTween.ScaleTo(CharacterNode.charObject.gameObject, iTween.Hash("x", scale, "y", scale, "time", time, "easetype", "easeOutExpo"));
        }

        else
        {
            CharacterNode.charObject.transform.localScale = new Vector3(scale, scale, CharacterNode.charObject.transform.localScale.z);
        }
    }

    protected IEnumerator readScriptFuncMove(List<Constains.scriptElement> readData)
    {
        string target = null;
        float moveX = 0;
        float moveY = 0;
        float time = 1.0f;
        float msec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.target:
                    target = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.moveX:
                    moveX = float.Parse(readData[i].value);
                    continue;
                case Constains.scriptElement.scriptEleName.moveY:
                    moveY = float.Parse(readData[i].value);
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    // Like Scale, actmsec goes to iTween's time unchanged; time defaults to 1.0
                    // when not given.
                    time = float.Parse(readData[i].value);
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    msec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        Constains.scriptCharacterList CharacterNode;
        scriptCharacterList.TryGetValue(target, out CharacterNode);

        yield return new WaitForSeconds(msec);

        if (!isSkip)
        {
            // MoveAdd moves by moveX and moveY from the current position; the tween is not
            // awaited, so the next line can start while it moves.
            iTween.MoveAdd(CharacterNode.charObject.gameObject, iTween.Hash("x", moveX, "y", moveY, "time", time, "easetype", "easeOutExpo"));
        }

        else
        {
            // In skip mode the same offset is added at once, keeping z.
            CharacterNode.charObject.transform.position = new Vector3(
                CharacterNode.charObject.transform.position.x + moveX,
                CharacterNode.charObject.transform.position.y + moveY,
                CharacterNode.charObject.transform.position.z);
        }
    }

    protected virtual IEnumerator addCharacter(string target, string assetName, float pos, float actmsec)
    {
        // At most three characters: with three stored, this waits a frame and adds nothing, so
        // callers that look up target afterwards find no node.
        if (scriptCharacterList.Count >= 3)
        {
            yield return null;
            yield break;
        }

        Constains.scriptCharacterList addCharListNode = new Constains.scriptCharacterList();

        GameObject addChar = Instantiate(SCRIPT_CHAR) as GameObject;

        // The object name is the asset name, which readScriptFuncSetCharImg falls back on when no
        // id is given.
        addChar.name = assetName;
        addChar.transform.parent = characterSetObject.transform;
        Vector3 posVec = new Vector3(pos, 0);
        // The position is the parent's plus the prefab's own plus (pos, 0): with the parent at (0,
        // 0), the prefab at (0, -50) and pos 200, the character lands at (200, -50).
        addChar.transform.position = addChar.transform.parent.position + SCRIPT_CHAR.transform.position + posVec;
        // assetName must be integer text, since it goes through int.Parse.
        yield return StartCoroutine(addChar.GetComponent<CommonCharacter>().setCardID(int.Parse(assetName), false, false, 1.0f, 1.0f));
        addChar.GetComponent<CommonCharacter>().setTouchEnabled(false);
        addChar.GetComponent<CommonCharacter>().setScale(1.2f);

        addCharListNode.charObject = addChar;
        addCharListNode.pos = pos;

        // Dictionary.Add throws ArgumentException on an existing key, so each target must be new.
        scriptCharacterList.Add(target, addCharListNode);
    }

    protected virtual IEnumerator delCharacter(string target, float waitmsec, float actmsec)
    {
        // Does nothing when no characters are stored; otherwise target must be stored, because its
        // node is used below.
        if (scriptCharacterList.Count > 0)
        {
            yield return new WaitForSeconds(waitmsec);

            Constains.scriptCharacterList CharacterNode;
            scriptCharacterList.TryGetValue(target, out CharacterNode);

            // Destroy takes effect at the end of the frame, while the dictionary entry goes at
            // once, so a new character can reuse the key right away.
            Destroy(CharacterNode.charObject.gameObject);
            scriptCharacterList.Remove(target);
        }
    }

    protected void setCharBasePosition()
    {
        // Lays out the stored characters around characterSetObject by their count, in the
        // dictionary's enumeration order; in skip mode they are placed at once, otherwise
        // SmoothMove moves them.
        switch (scriptCharacterList.Count)
        {
            case 0:
                {
                    break;
                }

            case 1:
                {
                    // A single character is centred on characterSetObject.
                    if (!isSkip)
                    {
                        foreach (KeyValuePair<string, Constains.scriptCharacterList> ch1 in scriptCharacterList)
                        {
                            ch1.Value.charObject.GetComponent<SmoothMove>().moveToPosition(
                                characterSetObject.transform.position.x,
                                characterSetObject.transform.position.y);
                        }
                    }

                    else
                    {
                        foreach (KeyValuePair<string, Constains.scriptCharacterList> ch1 in scriptCharacterList)
                        {
                            ch1.Value.charObject.transform.position = new Vector3(
                                characterSetObject.transform.position.x,
                                characterSetObject.transform.position.y,
                                ch1.Value.charObject.transform.position.z);
                        }
                    }

                    break;
                }

            case 2:
                {
                    if (!isSkip)
                    {
                        // Two characters: the first goes to x - 200, the second to x + 200.
                        int i_t = -200;
                        foreach (KeyValuePair<string, Constains.scriptCharacterList> ch2 in scriptCharacterList)
                        {
                            ch2.Value.charObject.GetComponent<SmoothMove>().moveToPosition(
                                characterSetObject.transform.position.x + i_t,
                                characterSetObject.transform.position.y);

                            i_t += 400;
                        }
                    }

                    else
                    {
                        int i_t = -200;
                        foreach (KeyValuePair<string, Constains.scriptCharacterList> ch2 in scriptCharacterList)
                        {
                            ch2.Value.charObject.transform.position = new Vector3(
                                characterSetObject.transform.position.x + i_t,
                                characterSetObject.transform.position.y,
                                ch2.Value.charObject.transform.position.z);

                            i_t += 400;
                        }
                    }

                    break;
                }

            case 3:
                {
                    if (!isSkip)
                    {
                        // Three characters: x - 250, x and x + 250.
                        int i_t = -250;
                        foreach (KeyValuePair<string, Constains.scriptCharacterList> ch3 in scriptCharacterList)
                        {
                            ch3.Value.charObject.GetComponent<SmoothMove>().moveToPosition(
                                characterSetObject.transform.position.x + i_t,
                                characterSetObject.transform.position.y);

                            i_t += 250;
                        }
                    }

                    else
                    {
                        int i_t = -250;
                        foreach (KeyValuePair<string, Constains.scriptCharacterList> ch3 in scriptCharacterList)
                        {
                            ch3.Value.charObject.transform.position = new Vector3(
                                characterSetObject.transform.position.x + i_t,
                                characterSetObject.transform.position.y,
                                ch3.Value.charObject.transform.position.z);

                            i_t += 250;
                        }
                    }

                    break;
                }

            // More than three are not laid out, which addCharacter's cap of three does not allow
            // to happen.
            default:
                {
                    break;
                }
        }
    }

    protected IEnumerator readScriptFuncEventCG(List<Constains.scriptElement> readData)
    {
        string fileName = null;
        float actmsec = 0;
        float waitmsec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.file:
                    fileName = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    actmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    waitmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        yield return new WaitForSeconds(waitmsec);

        // For null or empty names the else branch hides the event picture.
        if (fileName != null && fileName != string.Empty)
        {
            // The bundle is requested again even if initScriptEngine preloaded it, then the sprite
            // is taken from it and shown.
            yield return StartCoroutine(GM.loadAssetBundle(fileName + ".unity3d"));
            AssetBundle ECGAsset = AssetBundleManager.getAssetBundle(fileName + ".unity3d", 1);
            SpriteRenderer eventCGRenderer = transformEventCG.GetComponent<SpriteRenderer>();
            eventCGRenderer.sprite = GM.getAssetBundleSprite(fileName + ".unity3d");
            eventCGRenderer.enabled = true;

            // Narrow pictures are stretched to 1138 by 642: a 569 × 321 sprite gets scale (2, 2);
            // pictures 1136 or wider keep scale 1.
            if (eventCGRenderer.sprite.rect.width < 1136)
            {
                float scalerX = 1138 / eventCGRenderer.sprite.rect.width;
                float scalerY = 642 / eventCGRenderer.sprite.rect.height;
                transformEventCG.localScale = new Vector3(scalerX, scalerY, 1);
            }

            else
            {
                transformEventCG.localScale = new Vector3(1, 1, 1);
            }

            if (!isSkip)
            {
                // With actmsec 0.5 at 60 fps, alpha rises by about 0.033 per frame, about 30
                // frames; with actmsec 0, the division gives infinity, so one frame at alpha 0 is
                // shown and the picture then turns opaque.
                float alpha = 0f;
                // The sprite fades in from alpha 0 over actmsec and ends fully opaque.
                while (alpha < 1.0f)
                {
                    transformEventCG.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
                    alpha += Time.deltaTime / actmsec;
                    yield return null;
                }
                transformEventCG.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }

            else
            {
                // In skip mode the picture is opaque at once.
                transformEventCG.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
        }

        else
        {
            // The sprite and its enabled flag stay as they were; only the alpha drops to 0.
            transformEventCG.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        }

        yield return null;
    }

    protected virtual IEnumerator readScriptFuncBGIMG(List<Constains.scriptElement> readData)
    {
        string fileName = null;
        float msec = 0;
        float actmsec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.file:
                    fileName = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    msec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    actmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        // The file value is required; the bundle is loaded before either path uses its sprite.
        yield return StartCoroutine(GM.loadAssetBundle(fileName + ".unity3d"));
        AssetBundle ECGAsset = AssetBundleManager.getAssetBundle(fileName + ".unity3d", 1);

        // In skip mode the current background only gets the new sprite, with no new object and no
        // wait.
        if (isSkip)
        {
            transformBackGround.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(fileName + ".unity3d");
        }

        else
        {
            // A new background is built hidden under the object named GraphicSet at z 200, so the
            // old one stays visible until the swap.
            GameObject BGObject = Instantiate(BackGroundObject) as GameObject;
            BGObject.transform.parent = GameObject.Find("GraphicSet").transform;
            BGObject.GetComponent<SpriteRenderer>().enabled = false;
            BGObject.transform.position = new Vector3(
                BGObject.transform.parent.position.x,
                BGObject.transform.parent.position.y,
                200);
            BGObject.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(fileName + ".unity3d");

            // Yielding a plain object waits one frame.
            yield return BGObject;

            yield return new WaitForSeconds(msec);

            // The new background is shown after waitmsec and the old one is destroyed right after,
            // so there is no frame without a background.
            BGObject.GetComponent<SpriteRenderer>().enabled = true;

            DestroyObject(transformBackGround.gameObject);
            CommonFunc.DebugLOG(transformBackGround.gameObject);
            transformBackGround = BGObject.transform;

            // The new background is moved 5 along its own z axis, from 200 to 205 when it is not
            // rotated.
            transformBackGround.Translate(0, 0, 5);
        }
    }

    protected IEnumerator readScriptFuncBgm(List<Constains.scriptElement> readData)
    {
        string fileName = null;
        float msec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.file:
                    fileName = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    msec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        // Waits first, then loads the bundle; GM.AM.PlayAudio is started without being awaited, so
        // the command ends once loading is done.
        yield return new WaitForSeconds(msec);

        yield return StartCoroutine(GM.loadAssetBundle(fileName + ".unity3d"));

        StartCoroutine(GM.AM.PlayAudio(fileName, true));
    }

    protected IEnumerator readScriptFuncEffect(List<Constains.scriptElement> readData)
    {
        string fileName = null;
        float msec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.file:
                    fileName = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    msec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        yield return new WaitForSeconds(msec);

        yield return StartCoroutine(GM.loadAssetBundle(fileName + ".unity3d"));

        AssetBundle BGMAsset = AssetBundleManager.getAssetBundle(fileName + ".unity3d", 1);

        // The clip is the bundle's main asset and plays once at transformSoundEffect with the
        // game's effect volume; the command does not wait for the sound to end.
        AudioClip SoundClip = BGMAsset.mainAsset as AudioClip;
        AudioSource.PlayClipAtPoint(SoundClip, transformSoundEffect.position, GM.GM.Gamedata.effectVol);
    }

    protected IEnumerator readScriptFuncVoice(List<Constains.scriptElement> readData)
    {
        string fileName = null;
        float msec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.file:
                    fileName = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    msec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        yield return new WaitForSeconds(msec);

        string fileNameFull = fileName;
        // The bundle name is the file name up to its last underscore: "voice_a_012" loads
        // "voice_a.unity3d" and plays the clip "voice_a_012"; a name with no underscore makes
        // Substring throw.
        string fileNameFront = fileName.Substring(0, fileName.LastIndexOf('_'));

        // Plays only when the bundle file exists in the documents path and skip is off; otherwise
        // the command ends after waitmsec with no sound.
        if (System.IO.File.Exists(CommonFunc.pathForDocumentsFile(fileNameFront + ".unity3d")) && !this.isSkip)
        {
            yield return StartCoroutine(GM.loadAssetBundle(fileNameFront + ".unity3d"));

            AssetBundle VoiceAsset = AssetBundleManager.getAssetBundle(fileNameFront + ".unity3d", 1);

            AudioClip SoundClip = VoiceAsset.Load(fileNameFull) as AudioClip;

            StartCoroutine(GM.VM.playVoiceFile(SoundClip, null));

            // Polling starts 0.1 s after the voice is started.
            yield return new WaitForSeconds(0.1f);

            // The command, and so the line, is held until the voice ends; releasing the left mouse
            // button stops it early.
            while (GM.VM.getPlayingStatus() == true)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    GM.VM.StopVoice();
                }

                yield return null;
            }

            // When the voice ends, every character on stage stops talking.
            foreach (KeyValuePair<string, Constains.scriptCharacterList> kvp in scriptCharacterList)
            {
                Constains.scriptCharacterList node = kvp.Value;
                {
                    if (node.charObject)
                    {
                        node.charObject.GetComponent<CommonCharacter>().setTalk(false);
                    }
                }
            }
        }
    }

    protected IEnumerator readScriptFuncShakeBG(List<Constains.scriptElement> readData)
    {
        float shakeX = 0;
        float shakeY = 0;
        float actmsec = 0;
        float waitmsec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.moveX:
                    shakeX = float.Parse(readData[i].value);
                    continue;
                case Constains.scriptElement.scriptEleName.moveY:
                    shakeY = float.Parse(readData[i].value);
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    actmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    waitmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        yield return new WaitForSeconds(waitmsec);
        // The UI camera always shakes; the other two only while active. The wait after the shakes
        // makes the command last as long as the shake.
        iTween.ShakePosition(UICameraObject, new Vector3(shakeX, shakeY), actmsec);
        if (GraphicCameraObject.activeInHierarchy)
        {
            iTween.ShakePosition(GraphicCameraObject, new Vector3(shakeX, shakeY), actmsec);
        }

        if (EventCameraObject.activeInHierarchy)
        {
            iTween.ShakePosition(EventCameraObject, new Vector3(shakeX, shakeY), actmsec);
        }

        yield return new WaitForSeconds(actmsec);
    }

    protected virtual void showSelect(string select1Text, string select1Script, string select2Text, string select2Script, bool isFile, string selectOption)
    {
        // 750 / 2 is integer division, so each choice text wraps at 375.
        transformSelect1.FindChild("SelectText").GetComponent<TextMesh>().text = CommonFunc.wrapLine(transformSelect1.FindChild("SelectText").gameObject, select1Text, 750 / 2, false, 1.0f);
        transformSelect1.GetComponent<ScriptEngine_SelectButton>().scriptTarget = select1Script;
        transformSelect2.FindChild("SelectText").GetComponent<TextMesh>().text = CommonFunc.wrapLine(transformSelect2.FindChild("SelectText").gameObject, select2Text, 750 / 2, false, 1.0f);
        transformSelect2.GetComponent<ScriptEngine_SelectButton>().scriptTarget = select2Script;

        // The button colliders are turned on here so the choices can be pressed.
        transformSelect1.GetComponent<BoxCollider>().enabled = true;
        transformSelect2.GetComponent<BoxCollider>().enabled = true;

        if (isFile)
        {
            transformSelect1.GetComponent<ScriptEngine_SelectButton>().type = ScriptEngine_SelectButton.nextScriptType.File;
            transformSelect2.GetComponent<ScriptEngine_SelectButton>().type = ScriptEngine_SelectButton.nextScriptType.File;
        }

        else
        {
            transformSelect1.GetComponent<ScriptEngine_SelectButton>().type = ScriptEngine_SelectButton.nextScriptType.Scene;
            transformSelect2.GetComponent<ScriptEngine_SelectButton>().type = ScriptEngine_SelectButton.nextScriptType.Scene;
        }

        switch (selectOption)
        {
            // "normal" shows the cost display with the value 15 and both button icons; other
            // options hide them.
            case "normal":
                costTypeSprite.enabled = true;
                costNumber.setVisible(true);
                costNumber.setNumberSprite(15);
                transformSelect1.FindChild("stopIcon").GetComponent<SpriteRenderer>().enabled = true;
                transformSelect2.FindChild("continueIcon").GetComponent<SpriteRenderer>().enabled = true;
                break;
            case "normal_conversation":
                costTypeSprite.enabled = false;
                costNumber.setVisible(false);
                transformSelect1.FindChild("stopIcon").GetComponent<SpriteRenderer>().enabled = false;
                transformSelect2.FindChild("continueIcon").GetComponent<SpriteRenderer>().enabled = false;
                // For "normal_conversation", each button's selection is the last character of its
                // target minus 1: target "scene_3" gives 2, so every target must end in a digit.
                transformSelect1.GetComponent<ScriptEngine_SelectButton>().selection = int.Parse(select1Script[select1Script.Length - 1].ToString()) - 1;
                transformSelect2.GetComponent<ScriptEngine_SelectButton>().selection = int.Parse(select2Script[select2Script.Length - 1].ToString()) - 1;
                break;
            default:
                costTypeSprite.enabled = false;
                costNumber.setVisible(false);
                transformSelect1.FindChild("stopIcon").GetComponent<SpriteRenderer>().enabled = false;
                transformSelect2.FindChild("continueIcon").GetComponent<SpriteRenderer>().enabled = false;
                break;
        }

        // The black mask is shown behind the choices; closeSelect hides it again.
        screenMaskBlack.GetComponent<SpriteRenderer>().enabled = true;

        // In the tutorial, each choice moves GM.TM.nowPhase one step: produceTalk or produceTalk1
        // to produceTalk2, then produceTalk3, then produceTalkEnd, setting a hit blocker at the
        // first and last steps.
        if (GM.tutorial)
        {
            switch (GM.TM.nowPhase)
            {
                case tutorialManager.phase.produceTalk:
                case tutorialManager.phase.produceTalk1:
                    GM.TM.setHitBlocker(tutorialManager.phase.produceTalk1);
                    GM.TM.nowPhase = tutorialManager.phase.produceTalk2;
                    break;

                case tutorialManager.phase.produceTalk2:
                    GM.TM.nowPhase = tutorialManager.phase.produceTalk3;
                    break;

                case tutorialManager.phase.produceTalk3:
                    GM.TM.setHitBlocker(tutorialManager.phase.produceTalk3);
                    GM.TM.nowPhase = tutorialManager.phase.produceTalkEnd;
                    break;
            }
        }

        if (!this.isSkip)
        {
            // The buttons slide to 370 left and right of this object; in skip mode they are
            // shifted 370 toward the centre at once.
            transformSelect1.GetComponent<SmoothMove>().moveToPosition(this.transform.position.x - 370, this.transform.position.y);
            transformSelect2.GetComponent<SmoothMove>().moveToPosition(this.transform.position.x + 370, this.transform.position.y);
        }

        else
        {
            transformSelect1.position = new Vector3(transformSelect1.position.x + 370, transformSelect1.position.y, transformSelect1.position.z);
            transformSelect2.position = new Vector3(transformSelect2.position.x - 370, transformSelect2.position.y, transformSelect2.position.z);
        }
    }

    public virtual void closeSelect()
    {
        // Called by every ordinary tap and by closeEngine, so it also runs when no choice is
        // shown; in skip mode each button is shifted 770 outward.
        if (!this.isSkip)
        {
            transformSelect1.GetComponent<SmoothMove>().resetPosition();
            transformSelect2.GetComponent<SmoothMove>().resetPosition();
        }

        else
        {
            transformSelect1.position = new Vector3(transformSelect1.position.x - 770, transformSelect1.position.y, transformSelect1.position.z);
            transformSelect2.position = new Vector3(transformSelect2.position.x + 770, transformSelect2.position.y, transformSelect2.position.z);
        }

        // This also hides a black mask turned on by SetBlackMask.
        screenMaskBlack.GetComponent<SpriteRenderer>().enabled = false;
    }
    protected virtual IEnumerator readScriptFuncSetBlackMask(List<Constains.scriptElement> readData)
    {
        string type = string.Empty;
        float actmsec = 0;
        float waitmsec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.name:
                    type = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    actmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    waitmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        // This object's collider is off while the mask command runs and is turned back on at the
        // end.
        GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(waitmsec);

        // With "on", the mask shows for actmsec and Hit() then acts like a tap; on the ordinary
        // path that HitState calls closeSelect, which hides the black mask again and queues the
        // next line. Any other value hides the mask.
        if (type == "on")
        {
            screenMaskBlack.GetComponent<SpriteRenderer>().enabled = true;
            yield return new WaitForSeconds(actmsec);
            Hit();
        }

        else
        {
            screenMaskBlack.GetComponent<SpriteRenderer>().enabled = false;
        }

        GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// closeSelect does not touch the white mask, so after "on" it stays visible until a
    /// SetWhiteMask with another value hides it, even though Hit() still advances the line.
    /// </summary>
    protected virtual IEnumerator readScriptFuncSetWhiteMask(List<Constains.scriptElement> readData)
    {
        string type = string.Empty;
        float actmsec = 0;
        float waitmsec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.name:
                    type = readData[i].value;
                    continue;
                case Constains.scriptElement.scriptEleName.actmsec:
                    actmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
                case Constains.scriptElement.scriptEleName.waitmsec:
                    waitmsec = float.Parse(readData[i].value) / 1000.0f;
                    continue;
            }
        }

        GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(waitmsec);

        if (type == "on")
        {
            screenMaskWhite.GetComponent<SpriteRenderer>().enabled = true;
            yield return new WaitForSeconds(actmsec);
            Hit();
        }

        else
        {
            screenMaskWhite.GetComponent<SpriteRenderer>().enabled = false;
        }

        GetComponent<BoxCollider>().enabled = true;
    }

    protected virtual IEnumerator readScriptFuncWait(List<Constains.scriptElement> readData = null)
    {
        float waitMsec = 0;

        for (int i = 0; i < readData.Count; i++)
        {
            switch (readData[i].name)
            {
                case Constains.scriptElement.scriptEleName.waitmsec:
                    // waitmsec is read in milliseconds and divided below: "1500" waits 1.5 s.
                    waitMsec = float.Parse(readData[i].value);
                    continue;
            }
        }

        yield return new WaitForSeconds(waitMsec / 1000.0f);
    }

    protected IEnumerator showTextWindow(List<Constains.scriptElement> readData = null)
    {
        // With script data, the window waits waitmsec first; calls from code pass no data and skip
        // the wait.
        if (readData != null)
        {
            float waitmsec = 0;

            for (int i = 0; i < readData.Count; i++)
            {
                switch (readData[i].name)
                {
                    case Constains.scriptElement.scriptEleName.waitmsec:
                        waitmsec = float.Parse(readData[i].value) / 1000.0f;
                        continue;
                }
            }

            yield return new WaitForSeconds(waitmsec);
        }

        if (!isSkip)
        {
            // The window goes to 145 below this object: by a SmoothMove slide, or at once in skip
            // mode.
            transformTextW.GetComponent<SmoothMove>().moveToPosition(this.transform.position.x, this.transform.position.y - 145);
        }

        else
        {
            transformTextW.position = new Vector3(this.transform.position.x, this.transform.position.y - 145, transformTextW.position.z);
        }

        // The open flag is set right away even while the slide is still running, and this object's
        // collider is turned on.
        isTextWindowOpen = true;
        GetComponent<BoxCollider>().enabled = true;
    }

    protected virtual IEnumerator closeTextWindow(List<Constains.scriptElement> readData = null)
    {
        if (readData != null)
        {
            float waitmsec = 0;

            for (int i = 0; i < readData.Count; i++)
            {
                switch (readData[i].name)
                {
                    case Constains.scriptElement.scriptEleName.waitmsec:
                        waitmsec = float.Parse(readData[i].value) / 1000.0f;
                        continue;
                }
            }

            yield return new WaitForSeconds(waitmsec);
        }

        if (!isSkip)
        {
            transformTextW.GetComponent<SmoothMove>().resetPosition();
        }

        else
        {
            // In skip mode the window is placed 270 below this object at once; otherwise
            // SmoothMove sends it back.
            transformTextW.position = new Vector3(this.transform.position.x, this.transform.position.y - 270, transformTextW.position.z);
        }

        isTextWindowOpen = false;
    }

    protected virtual IEnumerator nextLine(List<Constains.scriptElement> readData)
    {
        float waitmsec = 0f;

        if (readData != null)
        {
            for (int i = 0; i < readData.Count; i++)
            {
                switch (readData[i].name)
                {
                    case Constains.scriptElement.scriptEleName.waitmsec:
                        waitmsec = float.Parse(readData[i].value) / 1000.0f;
                        continue;
                }
            }
        }

        // After waitmsec, one read request is queued; for waitmsec "2000", the next line starts 2
        // s later, once this line's other commands are done.
        yield return new WaitForSeconds(waitmsec);
        scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
    }

    protected virtual IEnumerator readScriptFuncSetHitBlocker(List<Constains.scriptElement> readData = null)
    {
        // Base version does nothing but wait one frame.
        yield return null;
    }

    protected virtual IEnumerator readScriptFuncYugami(List<Constains.scriptElement> readData = null)
    {
        // Defaults are 2.0 total time and 1 loop; the time element sets the loop count and actmsec
        // sets the total time, passed to the effect unchanged.
        float totalTime = 2.0f;
        int loopTime = 1;

        if (readData != null)
        {
            for (int i = 0; i < readData.Count; i++)
            {
                switch (readData[i].name)
                {
                    case Constains.scriptElement.scriptEleName.time:
                        loopTime = int.Parse(readData[i].value);
                        continue;

                    case Constains.scriptElement.scriptEleName.actmsec:
                        totalTime = float.Parse(readData[i].value);
                        continue;
                }
            }
        }

        // specialEffectPrefabSet needs the effect at index 0; it is placed 110 toward negative z
        // from the current background.
        GameObject yugamiObject = Instantiate(specialEffectPrefabSet[0]) as GameObject;
        yugamiObject.transform.position = transformBackGround.position + new Vector3(0, 0, -110);

        // The effect is started and not awaited, so this command ends after one frame while the
        // effect runs.
        StartCoroutine(yugamiObject.GetComponent<tutorial_yugami>().yugami(totalTime, loopTime));

        yield return null;
    }

    public virtual IEnumerator readScriptFuncMoveScene(List<Constains.scriptElement> readData = null)
    {
        string nextScene = null;
        if (readData != null)
        {
            for (int i = 0; i < readData.Count; i++)
            {
                switch (readData[i].name)
                {
                    case Constains.scriptElement.scriptEleName.target:
                        nextScene = readData[i].value;
                        continue;
                }
            }
        }

        // Without a target, the scene id is now_script_id; an id that no scene has makes
        // funcMoveScene jump to the last scene.
        if (nextScene == null)
        {
            nextScene = GM.GM.Gamedata.now_script_id.ToString();
        }

        funcMoveSceneCode(nextScene);

        yield return null;
    }

    public virtual void closeEngine()
    {
        // Ends auto and skip, hides the choices and the text window, unloads the bundles listed in
        // assetBundleList, then calls GM.popLoadScene.
        isAuto = false;
        isSkip = false;

        this.closeSelect();
        // Called with no data, so the window closes without a delay, and the call is not awaited.
        StartCoroutine(this.closeTextWindow());

        foreach (Constains.assetBundleListStruct node in assetBundleList)
        {
            // Each listed bundle is unloaded with its url and version and the flag true.
            AssetBundleManager.Unload(node.url, node.ver, true);
        }

        GM.popLoadScene();
    }
}
