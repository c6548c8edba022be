/*
 * Runs the scout (card draw) scene on top of the script engine. Start loads the scout background
 * and the shared item bundle, hides the search and item visuals, then hands off to the base Start;
 * initScout loads scoutStart.xml and starts the state machine. When the script asks for a choice,
 * showSelect fills in cost figures through setCostNumber and slides the buttons in. The
 * scout-search command checks the chosen currency, posts the draw request, plays the MoveForward
 * shake and crossfade, and queues the XML scripts that match the next entry in
 * GM.GM.Gamedata.newCards. The character and item commands then show that card, while the
 * component's own BoxCollider gates taps during fades and network waits.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class Scout_event_Core : ScriptEngine_Core {
    /// <summary>
    /// Third choice button. It only slides on screen when scoutChance is above 1, and its label
    /// carries the scoutChance count.
    /// </summary>
    public Transform transformSelect3;
    /// <summary>
    /// Parent of the searching visual; setSearchingAnimation shows or hides its renderer and every
    /// direct child's renderer together.
    /// </summary>
    public Transform searchingImage;
    public Animation searchingAnimation;
    /// <summary>
    /// One sprite per cost type code; setCostNumber puts the matching one on every renderer in
    /// costTypes.
    /// </summary>
    public Sprite costACSprite;
    public Sprite costSCSprite;
    public Sprite costGOLDSprite;
    public Sprite costAPSprite;
    public Sprite costASSprite;
    public SpriteRenderer[] costTypes;
    /// <summary>
    /// Number display for the single-draw price; tentimesNumber shows the total for the multi draw.
    /// </summary>
    public Scout_numberControl onceNumber;
    public Scout_numberControl tentimesNumber;
    /// <summary>
    /// Star effect started by addCharacter when the revealed card is flagged is_special.
    /// </summary>
    public SpecialStarCore specialStar;
    /// <summary>
    /// Item card image, paired with itemWhite, the white overlay that readScriptFuncDelItem flashes
    /// over it.
    /// </summary>
    public SpriteRenderer itemObject;
    public SpriteRenderer itemWhite;
    /// <summary>
    /// Second background that MoveForward crossfades in; its position and scale are then copied
    /// back onto transformBackGround.
    /// </summary>
    public Transform transformBackGround2;
    /// <summary>
    /// Prefab for the charge popup, shown instead of a plain warning when an SC or AP balance is
    /// too low.
    /// </summary>
    public GameObject pointChargePopup;
    public GameObject autoButton;
    /// <summary>
    /// Hidden while the choice is up, and shown again at the end of MoveForward.
    /// </summary>
    public GameObject skipButton;

    /// <summary>
    /// Price of one draw, read from scoutNow in initScout and used both for the displayed totals
    /// and for the balance checks.
    /// </summary>
    private int scoutCost;
    /// <summary>
    /// Number of draws the multi option buys, from 0 to 10, recomputed by setCostNumber each time
    /// the choice is shown.
    /// </summary>
    private int scoutChance;
    /// <summary>
    /// Currency code ("AC", "GD", "SC", "AP" or "AS") that selects which user balance is read and
    /// which cost sprite is shown.
    /// </summary>
    private string scoutCostType;
    /// <summary>
    /// When true, the search requests scoutChance draws and queues the _multi result scripts. It
    /// stays public for other code while being kept out of the inspector.
    /// </summary>
    [HideInInspector]
    public bool selectMulti = false;

    // ----------------------------------------------------------------------
    
    protected override IEnumerator Start() {
        // The scout's own background is only used if its bundle file exists in the documents
        // folder; otherwise the sprite already on transformBackGround stays. Both backgrounds get
        // the same sprite, so the crossfade in MoveForward ends on an identical image.
        if(System.IO.File.Exists(CommonFunc.pathForDocumentsFile(GM.GM.Gamedata.scoutNow.background + ".unity3d"))) {
            yield return StartCoroutine(GM.loadAssetBundle(GM.GM.Gamedata.scoutNow.background + ".unity3d"));
            AssetBundle bgAsset = AssetBundleManager.getAssetBundle(GM.GM.Gamedata.scoutNow.background + ".unity3d", 1);
            transformBackGround.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(GM.GM.Gamedata.scoutNow.background + ".unity3d");
            transformBackGround2.GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(GM.GM.Gamedata.scoutNow.background + ".unity3d");
        }

        // readScriptFuncAddItem later reads this bundle from AssetBundleManager without loading
        // it, so it must be loaded here first.
        yield return StartCoroutine(GM.loadAssetBundle("shopitem.unity3d")); // Common Item

        // Item renderers are left enabled but fully transparent, so readScriptFuncAddItem only has
        // to raise their alpha.
        setSearchingAnimation(false);
        itemObject.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        itemWhite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        itemObject.enabled = true;
        itemWhite.enabled = true;
        skipButton.GetComponent<BoxCollider>().enabled = false;
        skipButton.GetComponent<SpriteRenderer>().enabled = false;
        transformBackGround2.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // The base Start runs only after all of these visuals have been reset.
        yield return StartCoroutine(base.Start());
    }
    
    // ----------------------------------------------------------------------
    
    protected override IEnumerator initScout() {
        // Cost and cost type are read once here. setCostNumber and readScriptFuncScoutSearch both
        // depend on them being set before the choice appears.
        scoutCost = GM.GM.Gamedata.scoutNow.scout_cost;
        scoutCostType = GM.GM.Gamedata.scoutNow.scout_cost_type;

        yield return null;
        
        nowSelectCharID = GM.GM.Gamedata.now_select_card.ToString();
        // Looks up the selected user card by its id in GM.GM.CardList and keeps that card's
        // card_id as a string.
        nowSelectCharCardID = GM.GM.CardList.Find(x=>x.id == GM.GM.Gamedata.now_select_card).card_id.ToString();
        
        // Same script that reScoutSearch queues again to return the player to the start of the
        // scout.
        scriptDB = GetComponent<ScriptEngine_XML_Loader>().XMLReadFile("scoutStart.xml");
        scriptCharacterList = new Dictionary<string, Constains.scriptCharacterList> ();
        assetBundleList = new List<Constains.assetBundleListStruct>();    // 어셋번들명
        loadedAssetBundleList = new List<AssetBundle>();
       
        // Resets every playback flag and counter, so the script starts from its first scene with
        // no skip, auto or selection pending.
        SceneCount = 0;
        LineCount = 0;
        isSkip = false;
        isAuto = false;
        isSelect = false;
        isTextShow = false;
        isTextWindowOpen = false;
        nextXML = new Queue<string>();
        // Timing values are in seconds; textShowTime is the delay per character, and maxTextLength
        // caps the text line length.
        autoWaitTime = 1.0f;            // 여유
        skipWaitTime = 0.03f;            // skip 대기시간 원 값
        textShowTime = 0.02f;
        maxTextLength = 35;
        // Seeds scriptLineQueue with its current count as a string, the same kind of marker
        // MoveForward pushes after its animation.
        scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());  // ini
        // Starts from Idle and then advances once, so the engine begins stepping through
        // scoutStart.xml.
        currentState = State.Idle;
        NextState ();
    }
    

    /// <summary>
    /// Picks the cost sprite and computes scoutChance as the user's balance divided by scoutCost,
    /// capped at 10. For example, a balance of 2000 at cost 300 gives 6, and 5000 gives 16, which
    /// is capped to 10. An unrecognised cost type leaves the sprites and scoutChance as they were.
    /// </summary>
    private void setCostNumber(){
        if (scoutCostType == "AC")
        {
            for (int i = 0; i < costTypes.Length; i++)
            {
                costTypes[i].sprite = costACSprite;
            }
            // A quotient of exactly 10 falls through to the else branch and still gives 10, so the
            // cap behaves as a plain minimum.
            if (GM.GM.User.amusement_coin / scoutCost > 10)
            {
                scoutChance = 10;
            }
            else
            {
                scoutChance = Mathf.FloorToInt(GM.GM.User.amusement_coin / scoutCost);
            }
        }
        else if (scoutCostType == "GD")
        {
            for (int i = 0; i < costTypes.Length; i++)
            {
                costTypes[i].sprite = costGOLDSprite;
            }
            if (GM.GM.User.gold / scoutCost > 10)
            {
                scoutChance = 10;
            }
            else
            {
                scoutChance = Mathf.FloorToInt(GM.GM.User.gold / scoutCost);
            }
        }
        else if (scoutCostType == "SC")
        {
            for (int i = 0; i < costTypes.Length; i++)
            {
                costTypes[i].sprite = costSCSprite;
            }
            if (GM.GM.User.sc / scoutCost > 10)
            {
                scoutChance = 10;
            }
            else
            {
                scoutChance = Mathf.FloorToInt(GM.GM.User.sc / scoutCost);
            }
        }
        else if (scoutCostType == "AP")
        {
            for (int i = 0; i < costTypes.Length; i++)
            {
                costTypes[i].sprite = costAPSprite;
            }
            if (GM.GM.User.ap / scoutCost > 10)
            {
                scoutChance = 10;
            }
            else
            {
                scoutChance = Mathf.FloorToInt(GM.GM.User.ap / scoutCost);
            }
        }
        else if (scoutCostType == "AS")
        {
            for (int i = 0; i < costTypes.Length; i++)
            {
                costTypes[i].sprite = costASSprite;
            }
            if (GM.GM.User.activity_point / scoutCost > 10)
            {
                scoutChance = 10;
            }
            else
            {
                scoutChance = Mathf.FloorToInt(GM.GM.User.activity_point / scoutCost);
            }
        }
        // While free draws remain, the single price shows as 0 and the multi total excludes the
        // free ones. For example, cost 300, chance 10 and free 1 show 2700.
        if (GM.GM.Gamedata.scoutNow.free > 0)
        {
            onceNumber.setNumberSprite(0);
            tentimesNumber.setNumberSprite(scoutCost*(scoutChance-GM.GM.Gamedata.scoutNow.free));
        }
        else
        {
            onceNumber.setNumberSprite(scoutCost);
            tentimesNumber.setNumberSprite(scoutCost*scoutChance);
        }
    }

    /// <summary>
    /// When turned on, it shows the parent and each direct child renderer, then plays the
    /// animation. When turned off, it stops the animation only if it is playing, then hides them.
    /// Each direct child is expected to carry a SpriteRenderer.
    /// </summary>
    private void setSearchingAnimation(bool onoff){
        if (onoff)
        {
            searchingImage.GetComponent<SpriteRenderer>().enabled = true;
            foreach(Transform child in searchingImage){
                child.GetComponent<SpriteRenderer>().enabled = true;
            }
            searchingAnimation.Play();

        }
        else
        {
            if (searchingAnimation.isPlaying)
            {
                searchingAnimation.Stop();
            }
            searchingImage.GetComponent<SpriteRenderer>().enabled = false;
            foreach(Transform child in searchingImage){
                child.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }

    // Native Select
    protected override void showSelect(string select1Text, string select1Script, string select2Text, string select2Script, bool isFile, string selectOption) {
        // The black mask sits behind the choice; closeSelect disables it again.
        screenMaskBlack.GetComponent<SpriteRenderer>().enabled = true;
        
        // The skip button is hidden so it cannot be pressed while a choice is pending.
        skipButton.GetComponent<BoxCollider>().enabled = false;
        skipButton.GetComponent<SpriteRenderer>().enabled = false;

        // Must run before the labels below, because the third label and the third button both
        // depend on the fresh scoutChance.
        setCostNumber();

        transformSelect1.FindChild("SelectText").GetComponent<TextMesh>().text = StringManager.getString("scout_4");
        transformSelect2.FindChild("SelectText").GetComponent<TextMesh>().text = StringManager.getString("scout_5");
        if (scoutChance > 1)
        {
            transformSelect3.FindChild("SelectText").GetComponent<TextMesh>().text = StringManager.getString("scout_7", new string[] { scoutChance.ToString() });
        }
        // During the tutorial, the tutorial manager's hit blocker is set for its current phase
        // while the choice is shown.
        if (GM.tutorial)
        {
            GM.TM.setHitBlocker(GM.TM.nowPhase);
        }
        // Normally SmoothMove slides button 1 to 370 left of centre and button 2 to 370 right,
        // with button 3 placed 100 below button 2. In skip mode, the buttons are shifted 400
        // instantly; closeSelect undoes the same 400 shifts, so the two offsets must stay equal.
        if (!isSkip)
        {
            transformSelect1.GetComponent<SmoothMove>().moveToPosition(transform.position.x - 370f, transform.position.y);
            transformSelect2.GetComponent<SmoothMove>().moveToPosition(transform.position.x + 370f, transform.position.y);
            if (scoutChance > 1)
            {
                transformSelect3.GetComponent<SmoothMove>().moveToPosition(transform.position.x + 370f, transform.position.y - 100f);
            }
        }
        else
        {
            transformSelect1.position = new Vector3 (transformSelect1.position.x + 400, transformSelect1.position.y, transformSelect1.position.z);
            transformSelect2.position = new Vector3 (transformSelect2.position.x - 400, transformSelect2.position.y, transformSelect2.position.z);
            if (scoutChance > 1)
            {
                transformSelect3.position = new Vector3(transformSelect3.position.x - 400, transformSelect3.position.y, transformSelect3.position.z);
            }
        }
        transformSelect1.GetComponent<BoxCollider>().enabled = true;
        transformSelect2.GetComponent<BoxCollider>().enabled = true;
        transformSelect3.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Disables all three buttons first, so no second tap can land while they move away.
    /// </summary>
    public override void closeSelect() {
        transformSelect1.GetComponent<BoxCollider>().enabled = false;
        transformSelect2.GetComponent<BoxCollider>().enabled = false;
        transformSelect3.GetComponent<BoxCollider>().enabled = false;
        // During the tutorial, all three buttons are put at z = -3 as they close.
        if (GM.tutorial)
        {
            transformSelect1.transform.position = new Vector3(transformSelect1.transform.position.x, transformSelect1.transform.position.y, -3.0f);
            transformSelect2.transform.position = new Vector3(transformSelect2.transform.position.x, transformSelect2.transform.position.y, -3.0f);
            transformSelect3.transform.position = new Vector3(transformSelect3.transform.position.x, transformSelect3.transform.position.y, -3.0f);

        }
        // Mirrors showSelect: SmoothMove resets in normal play, or the 400 shifts are reversed in
        // skip mode.
        if (!isSkip)
        {
            transformSelect1.GetComponent<SmoothMove>().resetPosition();
            transformSelect2.GetComponent<SmoothMove>().resetPosition();
            transformSelect3.GetComponent<SmoothMove>().resetPosition();
        }
        else
        {
            transformSelect1.position = new Vector3 (transformSelect1.position.x - 400, transformSelect1.position.y, transformSelect1.position.z);
            transformSelect2.position = new Vector3 (transformSelect2.position.x + 400, transformSelect2.position.y, transformSelect2.position.z);
            transformSelect3.position = new Vector3 (transformSelect3.position.x + 400, transformSelect3.position.y, transformSelect3.position.z);
        }
        screenMaskBlack.GetComponent<SpriteRenderer>().enabled = false;
    }

    // Character Change
    protected IEnumerator LoadCharAssetBundle(string target, string assetName, string body, string face, int ABver){
        Constains.scriptCharacterList CharacterNode;
        if(!scriptCharacterList.TryGetValue(target, out CharacterNode)){
            yield return StartCoroutine(addCharacter(target, assetName, 0.0f, 0.3f));    // 없으면 생성
            scriptCharacterList.TryGetValue(target, out CharacterNode);
        }
        StartCoroutine(CharacterNode.charObject.GetComponent<CommonCharacter>().setCardID(int.Parse(assetName), int.Parse(body), int.Parse(face)));
        yield return null;
    }

    /// <summary>
    /// Reads the element list into locals. actmsec and waitmsec are given in milliseconds and
    /// converted to seconds, so 300 becomes 0.3. Elements that are not given keep their defaults: a
    /// 0.3 s fade, no wait and x position 0.
    /// </summary>
    protected override IEnumerator readScriptFuncAddChar(List<Constains.scriptElement> readData) {
        string target = null;
        string charcode = null;
        string cardcode = null;
        string body = null;
        string face = null;
        string emoticon = null;
        float pos = 0.0f;
        float actmsec = 0.3f;
        float waitmsec = 0.0f;

        for (int i = 0; i < readData.Count; i++) {
            switch (readData[i].name) {
                case Constains.scriptElement.scriptEleName.target : target = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.charcode : charcode = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.cardcode : cardcode = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.body : body = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.face : face = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.emoticon : emoticon = readData[i].value;break;
                case Constains.scriptElement.scriptEleName.pos : pos = float.Parse(readData[i].value); break;
                case Constains.scriptElement.scriptEleName.actmsec : actmsec = float.Parse(readData[i].value) / 1000.0f; break;
                case Constains.scriptElement.scriptEleName.waitmsec : waitmsec = float.Parse(readData[i].value) / 1000.0f; break;
            }
        }
        // The script's waitmsec delay runs before anything is created.
        yield return new WaitForSeconds(waitmsec);
        
        string assetName = string.Empty;
        
        // From Code
        if (cardcode != null) {
            assetName = cardcode;
        } else {
            if(GM.GM.Gamedata.newCards[(GM.GM.Gamedata.newCardsIndex-1)].character_id.ToString() == charcode)
            {
                if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].character_id < 900)
                {
                    assetName = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].character_id.ToString() + "01";
                    
                }
                else
                { 
                    assetName = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].character_id.ToString() + "01";
                }
            }
            else
            {
                if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].character_id < 900)
                {
                    assetName = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].character_id.ToString() + "01";
                    
                }
                else
                {
                    assetName = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].character_id.ToString() + "01";
                }

            }
            
        }

        // face 또는 body값이 없을 경우, 기본값으로 할당
        if (body == null)
            body = "1";
        if (face == null)
            face = "1";

        
        // Plays the sound effect once, before the character fades in.
        GM.AM.PlayAudioOnce("SE_SYSTEM_06", false);
        yield return StartCoroutine(addCharacter(target, assetName, pos, actmsec));
        // Marks the revealed card as the selected card once it is on screen; delCharacter resets
        // this to 0.
        GM.GM.Gamedata.now_select_card = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].card_id;
    }

    /// <summary>
    /// Applies a card image or motion to an existing character. The asset name is taken in priority
    /// order: a user card id looked up in GM.GM.CardList, then cardcode, then charcode plus "01",
    /// and finally the on-screen object's name, which addCharacter set to its asset name.
    /// </summary>
    protected override IEnumerator readScriptFuncSetCharImg(List<Constains.scriptElement> readData) {
        string target = null;
        string charcode = null;
        string cardcode = null;
        string usercardid = null;
        string body = null;
        string face = null;
        string emoticon = null;
        string motion = null;

        for (int i = 0; i < readData.Count; i++) {
            switch (readData[i].name) {
                case Constains.scriptElement.scriptEleName.target : target = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.charcode : charcode = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.cardcode : cardcode = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.usercardid : usercardid = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.body : body = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.face : face = readData[i].value; break;
                // The emoticon value is parsed past here without being stored.
                case Constains.scriptElement.scriptEleName.emoticon : break;
                case Constains.scriptElement.scriptEleName.motion : motion = readData[i].value; break;
            }
        }

        string assetName = null;

        // From User CardID (User Card List)
        if (usercardid != null) {
            assetName = GM.GM.CardList.Find(x=>x.id == int.Parse(usercardid)).card_id.ToString();
        }
        // From Code : CardsDB
        else if (cardcode != null) {
            assetName = cardcode;
        } 
        // From Code : CharactersDB
        else if (charcode != null) {
            if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].character_id.ToString() == charcode)
            {
                assetName = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].character_id.ToString() + "01";
            }
            else
            {
                assetName = charcode + "01";
            }
        } 
        // From GameData Set
        else {
            Constains.scriptCharacterList CharacterNode;
            scriptCharacterList.TryGetValue(target, out CharacterNode);
            assetName = CharacterNode.charObject.name;
        }

        // face 또는 body값이 없을 경우, 기본값으로 할당
        if (body == null)
            body = "1";
        if (face == null)
            face = "1";

        // The image is only changed when a target is named. LoadCharAssetBundle creates the
        // character if it does not exist yet.
        if (target != null) {
            yield return StartCoroutine(LoadCharAssetBundle(target, assetName, body, face, 1));
        }

        // A motion is sent to the target's CommonCharacter after any image change has finished.
        if (motion != null) {
            Constains.scriptCharacterList CharacterNode;
            scriptCharacterList.TryGetValue(target, out CharacterNode);
            CharacterNode.charObject.GetComponent<CommonCharacter>().setMotion(motion);
        }
    }
    
    //캐릭터 추가
    protected override IEnumerator addCharacter(string target, string assetName, float pos, float actmsec){
        if (scriptCharacterList.Count >= 3) {
            yield return null;
        } else {         
            Constains.scriptCharacterList addCharListNode = new Constains.scriptCharacterList();

            GameObject addChar = Instantiate (SCRIPT_CHAR) as GameObject;
            addChar.GetComponent<CommonCharacter>().SetAlpha(0.0f);
            addChar.name = assetName;
            addChar.transform.parent = characterSetObject.transform;
            Vector3 posVec = new Vector3 (pos, 0.0f);
            addChar.transform.position = addChar.transform.parent.position + SCRIPT_CHAR.transform.position + posVec;
            // setCardID is awaited so the card image is ready before the fade. Alpha is then
            // forced back to 0 and the scale set to 1.2, so the fade starts from invisible.
            yield return StartCoroutine(addChar.GetComponent<CommonCharacter>().setCardID(int.Parse(assetName), false, false, 1.0f, 0.0f));
            addChar.GetComponent<CommonCharacter>().SetAlpha(0.0f);
            addChar.GetComponent<CommonCharacter>().setScale(1.2f);

            addCharListNode.charObject = addChar;
            addCharListNode.pos = pos;

            // Dictionary.Add throws if target is already a key, so callers must not add the same
            // target twice.
            scriptCharacterList.Add(target, addCharListNode);
            // Alpha rises by deltaTime/actmsec on each fixed-update wait. With actmsec 0.3 and a
            // 0.02 s step, that is about 15 steps; the last value can slightly exceed 1. In skip
            // mode, or with no fade time, the character appears at once.
            if(actmsec > 0.0f && !isSkip) {
                float alpha = 0.0f;
                while (alpha < 1.0f) {
                    alpha += (Time.deltaTime / actmsec);
                    addChar.GetComponent<CommonCharacter>().SetAlpha(alpha);
                    yield return new WaitForFixedUpdate ();
                }
            }
            else {
                addChar.GetComponent<CommonCharacter>().SetAlpha(1.0f);
            }

            // Checks the card before the current index, the one this character comes from. The
            // star effect is started at the character's position without being awaited.
            if (GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex - 1].is_special)
            {
                StartCoroutine(specialStar.starObjectInit(addChar.transform.position));
            }

            // Taps are re-enabled only after the character is fully visible.
            GetComponent<BoxCollider>().enabled = true;
        }
    }
    
    //캐릭터 소거
    protected override IEnumerator delCharacter(string target, float waitmsec, float actmsec){
        if(scriptCharacterList.Count > 0) {
            // 페이드 동안 클릭 불가 (도중에 텍스트가 갱신 되면 어쩔 수 없지만...)
            GetComponent<BoxCollider>().enabled = false;
            
            yield return new WaitForSeconds(waitmsec);
            Constains.scriptCharacterList CharacterNode;
            scriptCharacterList.TryGetValue(target, out CharacterNode);
            
            // 페이드 아웃
            if(!isSkip && actmsec > 0.0f) {
                float alpha = 1.0f;
                while (alpha > 0.0f) {
                    alpha -= (Time.deltaTime / actmsec);
                    CharacterNode.charObject.GetComponent<CommonCharacter>().SetAlpha(alpha);
                    yield return new WaitForFixedUpdate ();
                }
            }
            
            Destroy(CharacterNode.charObject.gameObject);
            scriptCharacterList.Remove(target);
            GM.GM.Gamedata.now_select_card = 0;
            GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Taps are turned off for the whole search. Each failing balance check shows a popup and then
    /// calls reScoutSearch, which re-enables taps and queues scoutStart.xml again. The balance
    /// checks only apply when no free draws remain (free &lt; 1).
    /// </summary>
    protected override IEnumerator readScriptFuncScoutSearch(List<Constains.scriptElement> readData){
        GetComponent<BoxCollider>().enabled = false;
        if(selectMulti)
        {
            // The multi draw needs scoutCost*scoutChance of the chosen currency; for example, cost
            // 300 and chance 10 need 3000. For SC, the charge popup is only offered if the player
            // owns at least one item of type "SC"; otherwise a plain warning is shown.
            if(scoutCostType == "SC" && GM.GM.User.sc < scoutCost*scoutChance && GM.GM.Gamedata.scoutNow.free < 1){
                if (GM.GM.itemList.FindAll(x=>x.type == "SC").Count > 0)
                {
                    GameObject popup = Instantiate(pointChargePopup)as GameObject;
                    StartCoroutine(popup.GetComponent<CommonPointChargePopup>().initPointChargePopup(4, "SC"));
                }
                else
                {
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_4"));
                }
                reScoutSearch();
            }
            else if(scoutCostType == "AC" && GM.GM.User.amusement_coin < scoutCost*scoutChance && GM.GM.Gamedata.scoutNow.free < 1){
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_0"), "common_ac_charge_popup");
                reScoutSearch();
            }
            else if(scoutCostType == "AP" && GM.GM.User.ap < scoutCost*scoutChance && GM.GM.Gamedata.scoutNow.free < 1){
                GameObject popup = Instantiate(pointChargePopup)as GameObject;
                StartCoroutine(popup.GetComponent<CommonPointChargePopup>().initPointChargePopup(1, "AP"));
                reScoutSearch();
            }
            else if(scoutCostType == "GD" && GM.GM.User.gold < scoutCost*scoutChance && GM.GM.Gamedata.scoutNow.free < 1){
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_1"));
                reScoutSearch();
            }
            else if(scoutCostType == "AS" && GM.GM.User.activity_point < scoutCost*scoutChance && GM.GM.Gamedata.scoutNow.free < 1){
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_2"));
                reScoutSearch();
            }
            else{
                // Sends the scout id and the draw count to the server and waits for the response.
                // The value event then reports only the paid draws; for example, cost 300, chance
                // 10 and free 2 report 2400.
                yield return StartCoroutine(GM.network(Constains.networkType.postScoutGetCard, new string[] { GM.GM.Gamedata.scoutNow.scout_id, scoutChance.ToString(), null, null }));
                if (!GM.getNetworkError())
                {
                    int chance = scoutChance;
                    if (GM.GM.Gamedata.scoutNow.free > 0)
                    {
                        chance = chance - GM.GM.Gamedata.scoutNow.free;
                    }
                    GM.sendFiveRocksValueEvent(scoutCostType, "Scout", scoutCost*chance, true, "Scout");
                    yield return StartCoroutine(doScoutSearch());
                }
                else
                {
                    // On a network error, the player goes back to the start instead of seeing a
                    // result.
                    reScoutSearch();
                }
            }
        }
        else
        {            
            // The single draw compares each balance against one scoutCost. Unlike the multi path,
            // a short AP balance here shows a plain warning rather than the charge popup.
            if(scoutCostType == "SC" && GM.GM.User.sc < scoutCost && GM.GM.Gamedata.scoutNow.free < 1){
                if (GM.GM.itemList.FindAll(x=>x.type == "SC").Count > 0)
                {
                    GameObject popup = Instantiate(pointChargePopup)as GameObject;
                    StartCoroutine(popup.GetComponent<CommonPointChargePopup>().initPointChargePopup(4, "SC"));
                }
                else
                {
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_4"));
                }
                reScoutSearch();
            }
            else if(scoutCostType == "AC" && GM.GM.User.amusement_coin < scoutCost && GM.GM.Gamedata.scoutNow.free < 1){
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_0"), "common_ac_charge_popup");
                reScoutSearch();
            }
            else if(scoutCostType == "AP" && GM.GM.User.ap < scoutCost && GM.GM.Gamedata.scoutNow.free < 1){
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_3"));
                reScoutSearch();
            }
            else if(scoutCostType == "GD" && GM.GM.User.gold < scoutCost && GM.GM.Gamedata.scoutNow.free < 1){
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_1"));
                reScoutSearch();
            }
            else if(scoutCostType == "AS" && GM.GM.User.activity_point < scoutCost && GM.GM.Gamedata.scoutNow.free < 1){
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("common_2"));
                reScoutSearch();
            }
            else{
                // Requests exactly one draw and reports one scoutCost when it succeeds.
                yield return StartCoroutine(GM.network(Constains.networkType.postScoutGetCard, new string[] { GM.GM.Gamedata.scoutNow.scout_id, "1", null, null }));
                if (!GM.getNetworkError())
                {
                    GM.sendFiveRocksValueEvent(scoutCostType, "Scout", scoutCost, true, "Scout");
                    yield return StartCoroutine(doScoutSearch());
                }
                else
                {
                    reScoutSearch();
                }
            }
        }
    }

    /// <summary>
    /// Waits for the shake animation, then chooses result scripts from newCards[newCardsIndex].
    /// card_id 0 queues the nothing script and 1 queues the item script; neither advances the
    /// index, which is why readScriptFuncAddItem reads the current entry. Any other card queues a
    /// start, character and end script, then advances the index. The single and multi paths differ
    /// only in the nothing and item file names.
    /// </summary>
    private IEnumerator doScoutSearch(){
        // The text window is closed without waiting, so it closes while the background shake runs.
        StartCoroutine(closeTextWindow(null));
        yield return StartCoroutine(MoveForward());
        if(selectMulti)
        {
            if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].card_id == 0)
            {
                nextXMLEnqueue("scoutNothing_multi.xml");
            }
            else if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].card_id == 1)
            {
                nextXMLEnqueue("scoutItem_multi.xml");
            }
            else
            {
                // now_script_id is the character id plus "_1" on a first scout and "_3" otherwise.
                // For example, character 105 seen for the first time gives "105_1" and queues
                // scouter_success_start.xml, g_105.xml and scouter_success_end.xml.
                if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].firstScout)
                {
                    GM.GM.Gamedata.now_script_id = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id.ToString() + "_1";
                }
                else
                {
                    GM.GM.Gamedata.now_script_id = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id.ToString() + "_3";
                }
                // Character ids of 900 and above use the charitem start and end scripts around the
                // same g_ file.
                if (GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id >= 900)
                {
                    nextXMLEnqueue("scouter_charitem_success_start.xml");
                    nextXMLEnqueue("g_" + GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id.ToString() + ".xml");
                    nextXMLEnqueue("scouter_charitem_success_end.xml");
                    GM.GM.Gamedata.newCardsIndex++; 
                }
                else
                {
                    nextXMLEnqueue("scouter_success_start.xml");
                    nextXMLEnqueue("g_" + GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id.ToString() + ".xml");
                    nextXMLEnqueue("scouter_success_end.xml");
                    GM.GM.Gamedata.newCardsIndex++;
                }
            }
        }
        else
        {
            if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].card_id == 0)
            {
                nextXMLEnqueue("scoutNothing.xml");
            }
            else if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].card_id == 1)
            {
                nextXMLEnqueue("scoutItem.xml");
            }
            else
            {
                if(GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].firstScout)
                {
                    GM.GM.Gamedata.now_script_id = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id.ToString() + "_1";
                }
                else
                {
                    GM.GM.Gamedata.now_script_id = GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id.ToString() + "_3";
                }
                if (GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id >= 900)
                {
                    nextXMLEnqueue("scouter_charitem_success_start.xml");
                    nextXMLEnqueue("g_" + GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id.ToString() + ".xml");
                    nextXMLEnqueue("scouter_charitem_success_end.xml");
                    GM.GM.Gamedata.newCardsIndex++; 
                }
                else
                {
                    nextXMLEnqueue("scouter_success_start.xml");
                    nextXMLEnqueue("g_" + GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].character_id.ToString() + ".xml");
                    nextXMLEnqueue("scouter_success_end.xml");
                    GM.GM.Gamedata.newCardsIndex++;
                }
            }
        }

        // Taps come back only after the result scripts have been queued.
        GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Returns the player to the scout start: the text window closes, scoutStart.xml is queued and
    /// taps are re-enabled.
    /// </summary>
    private void reScoutSearch(){
        StartCoroutine(closeTextWindow(null));
        nextXMLEnqueue("scoutStart.xml");
        GetComponent<BoxCollider>().enabled = true;
    }
    
    /// <summary>
    /// In skip mode, it goes straight to showing the skip button. Otherwise the background shakes
    /// six times, its sign flipping on each step: +15, -15, and so on, for a net vertical move of
    /// 0. Each step also grows the scale by 0.015 over 0.25 s, inside a 0.35 s wait.
    /// </summary>
    public IEnumerator MoveForward(){    
        if(!isSkip){
            float amount = -15.0f;
            
            GM.AM.PlayAudioOnce("SE_SYSTEM_14", false);
            setSearchingAnimation(true);
            
            for (int i = 0; i < 6; i++){
                amount = amount * -1;
                iTween.MoveBy(transformBackGround.gameObject, iTween.Hash("y", amount, "time", 0.3f, "easetype", "easeInOutQuad"));
                iTween.ScaleAdd(transformBackGround.gameObject, iTween.Hash("x", 0.015f, "y", 0.015f, "time", 0.25f, "easetype", "easeInOutSine", "name","scaleA"));
                yield return new WaitForSeconds(0.35f);
                try
                {
	                // Stops the named scale tween before the next step starts. Any exception
	                // thrown here is swallowed, so a step whose tween has already finished does
	                // not break the loop.
	                iTween.StopByName("scaleA");
                }
                catch { };
            }
            
            float Alpha = 1.0f;
            // Crossfades at 3.33 alpha per second, about 0.3 s, from the shaken background to the
            // second one, which carries the same sprite.
            while (Alpha > 0.0f) {
                Alpha -= (Time.deltaTime * 3.33f);
                transformBackGround.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, Alpha);
                transformBackGround2.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, (1.0f-Alpha));
                yield return new WaitForFixedUpdate ();
            }
            // Copying the second background's position and scale undoes the shake drift and the
            // extra scale, so the swap back to full opacity is invisible.
            transformBackGround.position = transformBackGround2.position;
            transformBackGround.localScale = transformBackGround2.localScale;
            transformBackGround2.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);   
            transformBackGround.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            // Pushes the same kind of count marker into scriptLineQueue that initScout uses.
            scriptLineQueue.Enqueue(scriptLineQueue.Count.ToString());
            setSearchingAnimation(false);
        }
        skipButton.GetComponent<BoxCollider>().enabled = true;
        skipButton.GetComponent<SpriteRenderer>().enabled = true;        
    }

    // 검은 마스크 설정
    protected override IEnumerator readScriptFuncSetBlackMask(List<Constains.scriptElement> readData) {
        string type = string.Empty;
        float actmsec = 0.0f;
        float waitmsec = 0.0f;

        for (int i = 0; i < readData.Count; i++) {
            switch (readData[i].name) {
                case Constains.scriptElement.scriptEleName.name : type = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.actmsec : actmsec = float.Parse(readData[i].value) / 1000.0f; break;
                case Constains.scriptElement.scriptEleName.waitmsec : waitmsec = float.Parse(readData[i].value) / 1000.0f; break;
            }
        }

        GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(waitmsec);

        // On Mask
        if (type == "on") {
            if (actmsec > 0.0f) {
                screenMaskBlack.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                screenMaskBlack.GetComponent<SpriteRenderer>().enabled = true;
                
                float alpha = 0.0f;
                while (alpha < 1.0f) {
                    alpha += (Time.deltaTime / actmsec);
                    screenMaskBlack.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
                    yield return new WaitForFixedUpdate ();            
                }
                // Alpha is set exactly to 1, because the loop can stop slightly above it.
                screenMaskBlack.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else {
                screenMaskBlack.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                screenMaskBlack.GetComponent<SpriteRenderer>().enabled = true;
            }
            
            Hit ();
        }      
        else {
            if(actmsec > 0.0f) {
                float alpha = 1.0f;
                while (alpha > 0.0f) {
                    alpha -= (Time.deltaTime / actmsec);
                    screenMaskBlack.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
                    yield return new WaitForFixedUpdate ();
                }
                screenMaskBlack.GetComponent<SpriteRenderer>().enabled = false;
            }
            else {
                screenMaskBlack.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                screenMaskBlack.GetComponent<SpriteRenderer>().enabled = false;
            }
        }   

        GetComponent<BoxCollider>().enabled = true;
    }

    // 하얀 마스크 설정
    protected override IEnumerator readScriptFuncSetWhiteMask(List<Constains.scriptElement> readData) {
        string type = string.Empty;
        float actmsec = 0.0f;
        float waitmsec = 0.0f;

        for (int i = 0; i < readData.Count; i++) {
            switch (readData[i].name) {
                case Constains.scriptElement.scriptEleName.name : type = readData[i].value; break;
                case Constains.scriptElement.scriptEleName.actmsec : actmsec = float.Parse(readData[i].value) / 1000.0f; break;
                case Constains.scriptElement.scriptEleName.waitmsec : waitmsec = float.Parse(readData[i].value) / 1000.0f; break;
            }
        }

        GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(waitmsec);

        // On Mask
        if (type == "on") {
            if (actmsec > 0.0f) {
                screenMaskWhite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                screenMaskWhite.GetComponent<SpriteRenderer>().enabled = true;
                float alpha = 0.0f;
                while (alpha < 1.0f) {
                    alpha += (Time.deltaTime / actmsec);
                    screenMaskWhite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
                    yield return new WaitForFixedUpdate ();            
                }
                screenMaskWhite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else {
                screenMaskWhite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                screenMaskWhite.GetComponent<SpriteRenderer>().enabled = true;
            }
            
            Hit ();
        }      
        else {
            if(actmsec > 0.0f) {
                float alpha = 1.0f;
                while (alpha > 0.0f) {
                    alpha -= (Time.deltaTime / actmsec);
                    screenMaskWhite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
                    yield return new WaitForFixedUpdate ();
                }
                screenMaskWhite.GetComponent<SpriteRenderer>().enabled = false;
            }
            else {
                screenMaskWhite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                screenMaskWhite.GetComponent<SpriteRenderer>().enabled = false;
            }
        }   

        GetComponent<BoxCollider>().enabled = true;
    }
    /// <summary>
    /// Shows the item result at the current newCardsIndex, which doScoutSearch did not advance for
    /// items. The sprite is "ui_shop_card_item_" plus the card's id, taken from the shopitem bundle
    /// loaded in Start.
    /// </summary>
    protected override IEnumerator readScriptFuncAddItem(List<Constains.scriptElement> readData){
        yield return null;

        AssetBundle ImageAsset = AssetBundleManager.getAssetBundle("shopitem.unity3d", 1);   // Common Image
        itemObject.sprite = GM.getAssetBundleSprite(ImageAsset, "ui_shop_card_item_" + GM.GM.Gamedata.newCards[GM.GM.Gamedata.newCardsIndex].id);   // Common Image
        
        itemObject.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        itemWhite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        itemObject.enabled = true;
        itemWhite.enabled = true;
        
        // The item shrinks from scale 2 to 1.5 over 0.5 s while its alpha rises at 2 per second,
        // so both finish together after about half a second.
        itemObject.transform.localScale = new Vector3(2f,2f,1);
        iTween.ScaleTo (itemObject.gameObject, new Vector3(1.5f, 1.5f, 1.0f), 0.5f);
        
        // The white overlay is set to the item's final 1.5 scale, ready for readScriptFuncDelItem.
        itemWhite.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        
        float Alpha = 0.0f;
        while (Alpha < 1.0f){
            Alpha += Time.deltaTime*2f;
            itemObject.color = new Color(1.0f, 1.0f, 1.0f, Alpha);
            yield return new WaitForFixedUpdate ();
        }
        itemObject.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }
    
    /// <summary>
    /// The white overlay flashes in at 5 per second (about 0.2 s). The item is then hidden, both
    /// images scale toward 2 over 0.5 s, and the overlay fades out at 3 per second (about 0.33 s).
    /// </summary>
    protected override IEnumerator readScriptFuncDelItem(List<Constains.scriptElement> readData){
        yield return null;
        float Alpha = 0.0f;
        while (Alpha < 1.0f){
            Alpha += Time.deltaTime*5;
            itemWhite.color = new Color(1.0f, 1.0f, 1.0f, Alpha);
            yield return new WaitForFixedUpdate ();
        }
        itemObject.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        
        iTween.ScaleTo (itemObject.gameObject, new Vector3(2f, 2f, 1.0f), 0.5f);
        iTween.ScaleTo (itemWhite.gameObject, new Vector3(2f, 2f, 1.0f), 0.5f);
        
        Alpha = 1.0f;
        while (Alpha > 0.0f){
            Alpha -= Time.deltaTime*3f;
            itemWhite.color = new Color(1.0f, 1.0f, 1.0f, Alpha);
            yield return new WaitForFixedUpdate ();
        }
        // Restores the overlay to transparent at scale 1.5 and disables the item renderer. Start
        // and readScriptFuncAddItem both turn it on again before use.
        itemWhite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        itemWhite.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        itemObject.enabled = false;
    }
}
