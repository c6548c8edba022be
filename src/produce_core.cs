/*
 * Runs the produce screen. On start it loads two asset bundles, takes a working copy of the card
 * list, sorts it, builds the character list, then shows and selects the chosen card. The chosen
 * card is stored as an id in GM.GM.Gamedata.now_select_card, and currentCardData and currentCardID
 * cache that card and its card_id. Costume change, compose and eject each call GM.network and act
 * on the reply only when GM.getNetworkError() is false; compose and eject then rebuild the screen
 * through resetProduce. Cards ticked in multi-select go into characterCheckID and are sent as a
 * comma-separated id list, while frocksValue1 and frocksValue2 carry amounts from a popup step to
 * the event sent after a successful request.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Constains;
using Live2D;

/// <summary>
/// Keeps the selection state and coordinates the sub-components wired in the inspector (list,
/// information panel, buttons, costume list, star display), which do the drawing.
/// </summary>
public class produce_core : MonoBehaviour {//プロデュースコア

    /// <summary>
    /// Working copy of GM.GM.CardList in display order. Because it is a separate List, sorting it
    /// or replacing one of its slots leaves the order and slots of GM.GM.CardList unchanged.
    /// </summary>
    [HideInInspector] public List<cardStruct> cardList;
    /// <summary>
    /// Cards ticked in multi-select, kept in tick order. List.Remove drops only the first equal
    /// entry, and each entry's id is sent once per occurrence by composeCards and ejectCards.
    /// </summary>
    [HideInInspector] public List<cardStruct> characterCheckID;

    /// <summary>
    /// card_id of the card on show. It differs from the card's own id, which is kept in
    /// now_select_card; costume logic compares against this value.
    /// </summary>
    [HideInInspector] public int currentCardID;
    /// <summary>
    /// Set to currentCardID when costume mode opens. changeCostume posts only while it differs from
    /// currentCardID, so it must hold the chosen costume's card_id before that call.
    /// </summary>
    [HideInInspector] public int costumeCardID;
    [HideInInspector] public cardStruct currentCardData;

    public Transform charListTransform;//キャラクターリストトランスフォーム
    public Transform costListTransform;//コスチュームリストトランスフォーム
    public Transform cardCountTransform;
    public Transform sortListTransform;//ソートリストトランスフォーム
    /// <summary>
    /// Hidden on init and whenever a compared costume can be applied, and shown when it cannot.
    /// </summary>
    public SpriteRenderer SmokeGlass;
    public Transform[] mainButtonObjectSet;
    /// <summary>
    /// Amount kept for a later event. doComposeTierPrismCoroutine stores the retry price here;
    /// doComposeTierPrismDoCoroutine and ejectCards send it and then reset it to 0.
    /// </summary>
    [HideInInspector]
    public int frocksValue1;
    /// <summary>
    /// Second eject amount. ejectCards sends it only when it is above 0, then clears it.
    /// </summary>
    [HideInInspector]
    public int frocksValue2;

    public CommonCharacter secCharObject;//キャラクター表示Object
    public produce_informaton information;//右上pieceinformation
    public produce_characterList characterList;//キャラクターリストコア
    public produce_button_control buttonControl;//ボタン操作コア
    public produce_costume_core costumeList;//コスチュームリストコア
    public SpecialStarCore specialStar;//スペシャルカード星表示コア
    public GameObject sortPopupPrefab;
    public GameObject multiSelectPopupPrefab;//マルチセレクターポップアッププレハブ
    public GameObject composeSDCharPrefab;
    /// <summary>
    /// Found by the GAMEMASTER tag in Awake. Nearly every method goes through it, so the scene
    /// needs an object with that tag and a GameManager component.
    /// </summary>
    GameManager GM;


    /// <summary>
    /// Runs before Start, so GM and characterCheckID exist before any coroutine uses them. cardList
    /// is left for initProduce, which fills it only if it is null.
    /// </summary>
    void Awake() {//アウェイク――――――――――――――――――――――――――――――

        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        characterCheckID = new List<cardStruct>();
    }

    /// <summary>
    /// BGM starts without waiting. The whole init is awaited before the placement is shown and the
    /// loading screen is hidden, so the loading screen stays over the list while it is built.
    /// </summary>
    IEnumerator Start() {//スタート===============================

        StartCoroutine(GM.AM.PlayAudio("BGM_SYSTEM_02", true));

        yield return StartCoroutine(initProduce());

        GM.showFiveRocksPlacement("OnProduce");
        GM.setLoadingScreen(false);
    }


    /// <summary>
    /// The order matters here. Bundles load first, and the card list must exist before the
    /// selection falls back to its first entry. With now_select_card at 0, that entry comes from
    /// the unsorted copy. The list is sorted before the character list is built from it.
    /// </summary>
    IEnumerator initProduce() {

        yield return StartCoroutine(GM.loadAssetBundle("promote.unity3d"));
        yield return StartCoroutine(GM.loadAssetBundle("charicon.unity3d"));

        if (cardList == null) {
            setCardList();
        }

        if (GM.GM.Gamedata.now_select_card == 0) {
            GM.GM.Gamedata.now_select_card = cardList[0].id;
        }

        SmokeGlass.enabled = false;// ここでCardIDが作られる
        // Looked up in the master list by id rather than by position, so the sort below cannot
        // change which card is selected.
        currentCardData = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card);
        currentCardID = currentCardData.card_id;

        // Sort keys come from saved settings and are applied in priority order: first, second,
        // then third.
        cardList = CommonCardlistSort.sort(cardList, GM.GM.UnitList,
            new sortType[] { GM.GM.Gamedata.firstSort, GM.GM.Gamedata.secondSort, GM.GM.Gamedata.thirdSort });

        information.setCardCountInformation();//カード総数情報の初期化
        yield return StartCoroutine(characterList.initCharacterList());//キャラクターリストの初期化
        yield return StartCoroutine(setCharacter(currentCardID));//Live2dオブジェクトの初期化
        yield return StartCoroutine(selectCard(currentCardData));//リスト先頭カード選択
    }


    public void setCardList() {
        cardList = new List<cardStruct>(GM.GM.CardList);
    }


    /// <summary>
    /// With l2d true, setCardID runs with the fixed arguments used in costume mode. The default,
    /// false, uses debugSetCardID.
    /// </summary>
    public IEnumerator setCharacter(int cardID, bool l2d = false) {//キャラクター3D表示初期化

        if (l2d) {
            yield return StartCoroutine(secCharObject.setCardID(cardID, false, false, 1f, 1f));
        } else {
            yield return StartCoroutine(secCharObject.debugSetCardID(cardID));
        }
    }


    public void setInformation(cardStruct card) {//インフォメーション初期化

        information.initInformation(card);
    }


    /// <summary>
    /// Updates the cache and the panel at once. The character load and the special-star init start
    /// without being awaited; only the list highlight, keyed by the card id as a string, is
    /// awaited. The tutorial hit blocker is refreshed last so it matches the finished state.
    /// </summary>
    public IEnumerator selectCard(cardStruct cardData) {

        currentCardData = cardData;
        currentCardID = cardData.card_id;

        setInformation(cardData);
        StartCoroutine(setCharacter(cardData.card_id, false));

        if (cardData.is_special) {
            StartCoroutine(specialStar.starObjectInit(secCharObject.transform.position));
        }

        yield return StartCoroutine(characterList.changeSelect(cardData.id.ToString()));

        if (GM.tutorial) {
            GM.TM.setHitBlocker(GM.TM.nowPhase);
        }
    }

    /// <summary>
    /// Fetches the cards again and rebuilds the screen. setNetworkWorkingObject wraps the rebuild.
    /// If the fetch reports a network error, nothing is rebuilt and the current list stays on
    /// screen.
    /// </summary>
    IEnumerator resetProduce() {

        yield return StartCoroutine(GM.network(networkType.getCards));

        if (!GM.getNetworkError()) {
            GM.setNetworkWorkingObject(true);
            // Looked up again after the fetch so the cache holds the fetched data for the selected
            // id.
            currentCardData = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card);
            currentCardID = currentCardData.card_id;

            setCardList();
            characterList.resetList();
            yield return StartCoroutine(characterList.initCharacterList());
            information.setCardCountInformation();

            // Leaves multi-select display without waiting.
            StartCoroutine(information.showMultiSelect(false));

            yield return StartCoroutine(selectCard(currentCardData));
            GM.setNetworkWorkingObject(false);
        }
    }

    public void showSortPopup() {

        GameObject popup = Instantiate(sortPopupPrefab) as GameObject;
        popup.gameObject.name = "CommonSortPopup";
    }

    /// <summary>
    /// Sorts the working list again with the saved keys and redraws it. The panel and the character
    /// are refreshed from now_select_card, not from currentCardData.
    /// </summary>
    public void sortCharacterList() {

        GM.AM.PlayAudioOnce("SE_SYSTEM_05");
        GM.SetOption(false);

        cardList = CommonCardlistSort.sort(cardList, GM.GM.UnitList,
            new sortType[]{
            GM.GM.Gamedata.firstSort,
            GM.GM.Gamedata.secondSort,
            GM.GM.Gamedata.thirdSort});

        characterList.sortingList();
        setInformation(GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card));
        StartCoroutine(setCharacter(GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).card_id));
    }

    /// <summary>
    /// saveDel true adds the card and false removes it. The counter shows the list count after the
    /// change; for example, ticking three cards and unticking one shows 2.
    /// </summary>
    public void controlMultiChecking(cardStruct card, bool saveDel) {

        if (saveDel) {
            characterCheckID.Add(card);
        } else {
            characterCheckID.Remove(card);
        }

        information.setMultiSelectNumber(characterCheckID.Count);

        if (GM.tutorial) {
            GM.TM.setHitBlocker(GM.TM.nowPhase);
        }
    }

    /// <summary>
    /// onoff true enters costume mode. It captures costumeCardID, turns list select mode off,
    /// reloads the character with l2d true, fetches the costume list for now_select_card and builds
    /// it from that card's character_id. false undoes these steps. The two lists slide 600 units in
    /// opposite directions over 0.4 s with iTween.MoveBy, which is relative, so on and off calls
    /// must alternate or the panels drift.
    /// </summary>
    public IEnumerator setCostumeChange(bool onoff) {

        information.setCostumeInformation(onoff, currentCardData);

        if (onoff) {
            information.setAbilityNumber(currentCardData.talent,
            currentCardData.passion, currentCardData.visual, true);
            costumeCardID = currentCardID;
            characterList.selectMode(false, false);
            yield return StartCoroutine(setCharacter(currentCardID, true));
            yield return StartCoroutine(GM.network(networkType.getCostumeList,
                GM.GM.Gamedata.now_select_card.ToString())
                );
            // Not awaited, so the panels start sliding while the costume list is still being
            // built.
            StartCoroutine(costumeList.initCostumeList(GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).character_id.ToString()));

            sortListTransform.gameObject.SetActive(false);
            cardCountTransform.gameObject.SetActive(false);
            iTween.MoveBy(charListTransform.gameObject, new Vector3(600.0f, .0f), 0.4f);
            iTween.MoveBy(costListTransform.gameObject, new Vector3(-600.0f, .0f), 0.4f);
        } else {
            information.stopNumberAnimation();
            costumeList.resetCostume();
            yield return StartCoroutine(setCharacter(currentCardID));
            setInformation(currentCardData);
            iTween.MoveBy(charListTransform.gameObject, new Vector3(-600.0f, .0f), 0.4f);
            iTween.MoveBy(costListTransform.gameObject, new Vector3(600.0f, .0f), 0.4f);
            sortListTransform.gameObject.SetActive(true);
            cardCountTransform.gameObject.SetActive(true);
            SmokeGlass.enabled = false;

            // Card counts are shown again because the count display was hidden while costume mode
            // was on.
            information.setCardCountInformation();
        }
    }

    /// <summary>
    /// Shows a costume's stats against the current card. costume.card_id is a string and is
    /// compared with currentCardID as text. When the costume can be applied, each stat that differs
    /// gets an up or down animation and equal stats get none. Example: current talent 50 with a
    /// costume at 62 animates talent with true; a costume at 40 animates it with false.
    /// </summary>
    public void compareStatPoint(costumeStruct costume, bool canChange) {//比較対象との差表示

        // Stops the previous animations so a stat that is equal this time does not keep an old up
        // or down mark.
        information.stopNumberAnimation();

        // The change button is off for the costume already worn, even when canChange is true.
        if (costume.card_id == currentCardID.ToString()) {
            StartCoroutine(buttonControl.SetCostumeCanChange(false));
        } else {
            StartCoroutine(buttonControl.SetCostumeCanChange(canChange));
        }

        information.setAbilityNumber(costume.talent, costume.passion, costume.visual, canChange);
        information.setSkillInformation(costume.skill_name, costume.skill_desc, canChange);
        if (canChange) {
            SmokeGlass.enabled = false;

            if (currentCardData.talent != costume.talent) {
                if (costume.talent > currentCardData.talent) {
                    information.setNumberAnimation("talent", true);
                } else {
                    information.setNumberAnimation("talent", false);
                }
            }
            if (currentCardData.passion != costume.passion) {
                if (costume.passion > currentCardData.passion) {
                    information.setNumberAnimation("passion", true);
                } else {

                    information.setNumberAnimation("passion", false);
                }
            }
            if (currentCardData.visual != costume.visual) {
                if (costume.visual > currentCardData.visual) {
                    information.setNumberAnimation("visual", true);
                } else {
                    information.setNumberAnimation("visual", false);
                }
            }
        } else {
            SmokeGlass.enabled = true;
        }
    }

    /// <summary>
    /// Posts only when the chosen costume differs from the current one. On success, the server's
    /// composedCard replaces the cache and the cardList slot with the same id. The list object and
    /// the panel are updated, and the costume button is switched off.
    /// </summary>
    public IEnumerator changeCostume() {
        if (costumeCardID != currentCardID) {
            yield return StartCoroutine(GM.network(networkType.postCostumeChange, GM.GM.Gamedata.now_select_card.ToString(), costumeCardID.ToString()));
            if (!GM.getNetworkError()) {
                currentCardID = GM.GM.Gamedata.composedCard.card_id;
                currentCardData = GM.GM.Gamedata.composedCard;
                int index = cardList.FindIndex(x => x.id == GM.GM.Gamedata.composedCard.id);
                cardList[index] = GM.GM.Gamedata.composedCard;
                yield return StartCoroutine(characterList.changeCardObjectData(GM.GM.Gamedata.composedCard));

                setInformation(currentCardData);

                StartCoroutine(buttonControl.SetCostumeButton(false));
            }
        }
    }

    /// <summary>
    /// Checks the selected card before build-up; a card with character_id 900 or more gets no
    /// popup. With check true, the level cap is 10 per tier, plus 10 for special cards. Example: a
    /// non-special card with tier 2 and tier_upper_bound 4 shows produce_24 at level 40, shows
    /// produce_23 with the produce_buildup_checked key at level 20, and enters build-up at level
    /// 15.
    /// </summary>
    public void CheckCardLVTire(bool check) {//限界確認

        cardStruct cardData = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card);
        if (cardData.character_id < 900) {
            if (check) {
                // The upper-bound checks come first, so a card at both caps (tier equal to
                // tier_upper_bound) gets produce_24.
                if (cardData.is_special && cardData.level == 10 * cardData.tier_upper_bound + 10) {
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("produce_24"));
                    popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
                } else if (!cardData.is_special && cardData.level == 10 * cardData.tier_upper_bound) {
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", StringManager.getString("produce_24"));
                    popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
                } else if (cardData.is_special && cardData.level == 10 * cardData.tier + 10) {//作為上限
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                        StringManager.getString("produce_23"),
                        "produce_buildup_checked");
                } else if (!cardData.is_special && cardData.level == 10 * cardData.tier) {//作為上限
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                        StringManager.getString("produce_23"),
                        "produce_buildup_checked");
                } else {
                    // Enters build-up: shows produce_3, switches the build-up button on and puts
                    // the list into select mode.
                    GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                    popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                    StringManager.getString("produce_3"));
                    popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);

                    if (GM.tutorial) {
                        GM.TM.setHitBlocker(GM.TM.nowPhase);
                    }
                    StartCoroutine(buttonControl.SetBuildupButton(true));
                    characterList.selectMode(true, true);
                }
            } else {
                // check false skips every cap test and goes straight into build-up.
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                StringManager.getString("produce_3"));
                popup.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);

                if (GM.tutorial) {
                    GM.TM.setHitBlocker(GM.TM.nowPhase);
                }
                StartCoroutine(buttonControl.SetBuildupButton(true));
                characterList.selectMode(true, true);
            }
        }
    }

    /// <summary>
    /// At least one ticked card is needed. Otherwise produce_8 is shown and no multi-select popup
    /// is created. type picks the init method: "buildup" or "eject".
    /// </summary>
    public void showMultiSelectPopup(string type) {//マルチセレクトポップアップ呼び出し

        if (characterCheckID.Count > 0) {
            GameObject popup = Instantiate(multiSelectPopupPrefab) as GameObject;
            popup.gameObject.name = "ProduceMultiSelectPopup";

            switch (type) {
                case "buildup":
                    StartCoroutine(popup.GetComponent<produce_multiSelectPopup_Core>().initBuildupPopup());
                    break;
                case "eject":
                    StartCoroutine(popup.GetComponent<produce_multiSelectPopup_Core>().initEjectPopup());
                    break;
            }
        } else {
            GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
            popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                    StringManager.getString("produce_8"));
        }
    }

    /// <summary>
    /// check true only opens a confirm popup, passing its key and, for compose, the price. check
    /// false acts at once, and compose then parses price as an int, so it must be numeric text.
    /// </summary>
    public void doComposeOrEject(bool CorE, bool check, string price = "0") {//合成するか強化合宿するか(CorE ? TRUE:COMPOSE/FALSE:EJECT)

        if (CorE) {
            if (check) {
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                    StringManager.getString("produce_12"),//合成用引数
                    "produce_compose_checked",
                    price);
            } else {
                StartCoroutine(composeCards(int.Parse(price)));
            }
        } else {
            if (check) {
                GameObject popup = Instantiate(GM.popupPrefab) as GameObject;
                popup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                    StringManager.getString("produce_11"),//強化合宿用引数
                    "produce_eject_checked");
            } else {
                StartCoroutine(ejectCards());
            }
        }
    }

    /// <summary>
    /// Waits one frame first. If the price is above the user's gold, it shows common_1 and sends
    /// nothing. Ticked ids are joined with commas; for example, ids 12, 34 and 56 give "12,34,56"
    /// with no trailing comma.
    /// </summary>
    public IEnumerator composeCards(int price) {//カード合成

        yield return null;

        if (price > GM.GM.User.gold) {

            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
             StringManager.getString("common_1"));
        } else {
            string card_B = string.Empty;
            for (int i = 0; i < characterCheckID.Count; i++) {
                card_B += characterCheckID[i].id.ToString();
                if (i < characterCheckID.Count - 1) {
                    card_B += ",";
                }
            }

            yield return StartCoroutine(GM.network(networkType.postComposeCards,
                GM.GM.Gamedata.now_select_card.ToString(), card_B));

            if (!GM.getNetworkError()) {

                GM.sendFiveRocksValueEvent("GD", "Buildup", price, true, "Produce");

                // Buttons stay disabled from here until doComposeTierPrismCoroutine or the retry
                // path turns them back on.
                buttonControl.setCollider(false);

                GameObject animObj = Instantiate(composeSDCharPrefab) as GameObject;
                animObj.transform.position = new Vector3(0.0f, 0.0f, -200.0f);
                StartCoroutine(animObj.GetComponent<produce_compose_animation>().startCompose(
                    GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).card_id));

                // Waits, one fixed step at a time, until the animation object is gone, so the
                // result popup opens only after the animation has finished.
                while (animObj != null) {
                    yield return new WaitForFixedUpdate();
                }

                GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                string composeString = null;//セリフ用String

                // Results are read in step order: before values come from the first entry and
                // after values from the last.
                int beforeLevel = GM.GM.composeResultList[0].before_level;
                int afterlevel = GM.GM.composeResultList[GM.GM.composeResultList.Count - 1].after_level;

                int beforeTier = GM.GM.composeResultList[0].before_tier;
                int afterTier = GM.GM.composeResultList[GM.GM.composeResultList.Count - 1].after_tier;

                // tierupCount counts the steps flagged breakLimit, breakLimits is the net tier
                // gain, and fuseBreakLimits is the remainder. Example: 3 flagged steps with the
                // tier going from 2 to 4 give breakLimits 2 and fuseBreakLimits 1.
                int tierupCount = GM.GM.composeResultList.FindAll(x => x.breakLimit == true).Count;

                int breakLimits = afterTier - beforeTier;
                int fuseBreakLimits = tierupCount - breakLimits;

                composeString += StringManager.getString("produce_14");//合成
                if (tierupCount > 0) {//作成成功がある時
                    composeString += StringManager.getString("produce_15");
                    if (breakLimits != 0) {
                        composeString += StringManager.getString("produce_16",
                            breakLimits.ToString());
                    }
                    if (breakLimits != 0 && fuseBreakLimits != 0) {
                        composeString += StringManager.getString("produce_17");
                    }
                    if (fuseBreakLimits != 0) {
                        composeString += StringManager.getString("produce_18",
                            fuseBreakLimits.ToString());
                    }
                    if (breakLimits != 0) {
                        composeString += StringManager.getString("produce_19",
                            afterTier.ToString());
                    } else {
                        composeString += StringManager.getString("produce_20");
                    }
                }
                // The level part is always added: produce_21 when the level did not change, or
                // produce_22 with the new level.
                if (afterlevel == beforeLevel) {
                    composeString += StringManager.getString("produce_21");
                } else {
                    composeString += StringManager.getString("produce_22",
                        afterlevel.ToString());
                }
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", composeString);
                popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);

                if (GM.tutorial) {
                    switch (GM.TM.nowPhase) {
                        case tutorialManager.phase.produceLevelBuildUpCompose:
                            GM.TM.setHitBlocker(GM.TM.nowPhase);
                            break;
                        case tutorialManager.phase.produceTierBuildUpCompose:
                            GM.TM.setHitBlocker(GM.TM.nowPhase);
                            break;
                    }
                }

                // The tier check waits until this popup is closed.
                while (popupObject != null) {
                    yield return new WaitForFixedUpdate();
                }

                doComposeTierPrism();
            }
        }
    }

    //トライアルチェック
    public void doComposeTierPrism() {///ティアアップ確認
        StartCoroutine(doComposeTierPrismCoroutine());

    }
    /// <summary>
    /// In the two tutorial end phases it first asks for the next scene. It then rebuilds the
    /// screen, and buttons turn back on only after the rebuild.
    /// </summary>
    protected IEnumerator doComposeTierPrismCoroutine() {

        if (GM.tutorial) {
            if (GM.TM.nowPhase == tutorialManager.phase.produceLevelBuildUpComposeEnd) {
                GM.TM.loadScene();

            } else if (GM.TM.nowPhase == tutorialManager.phase.produceTierBuildUpComposeEnd) {
                GM.TM.loadScene();
            }
        }

        StartCoroutine(buttonControl.SetBuildupButton(false));
        yield return StartCoroutine(resetProduce());

        // A retry is offered only when some step has breakLimit_fail and the last breakLimit step
        // did not succeed. failTier is that step's after_tier + 1; for example, after_tier 3 asks
        // about tier 4 at its force_breakLimit_ac_price.
        if (GM.GM.composeResultList.Exists(x => x.breakLimit_fail == true)) {
            //限界突破のみ情報抽出
            List<composeResultStruct> breakLimitList = GM.GM.composeResultList.FindAll(x => x.breakLimit == true);
            if (!breakLimitList[breakLimitList.Count - 1].breakLimit_success) {
                int failTier = breakLimitList[breakLimitList.Count - 1].after_tier + 1;
                int prism = breakLimitList[breakLimitList.Count - 1].force_breakLimit_ac_price;
                // Kept so that doComposeTierPrismDoCoroutine can send the same price after a
                // successful retry.
                frocksValue1 = prism;
                GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
                popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                    StringManager.getString("produce_13", failTier.ToString(), prism.ToString()),
                    "produce_compose_tier_money_OK");

                yield return null;

                while (popupObject != null) {
                    yield return new WaitForFixedUpdate();
                }
                // The collider is re-enabled only after the retry popup closes. If the last
                // tier-up succeeded, it is re-enabled at once with no popup.
                buttonControl.setCollider(true);
            } else {
                buttonControl.setCollider(true);
            }
        } else {
            buttonControl.setCollider(true);
            if (GM.tutorial) {
                GM.TM.setHitBlocker(GM.TM.nowPhase);
            }
        }
    }
    public void doComposeTierPrismDo() {///金積限界用通信コール

        StartCoroutine(doComposeTierPrismDoCoroutine());
    }
    /// <summary>
    /// Posts the recover request. On success it sends frocksValue1 and clears it, plays the
    /// animation and shows produce_10. Whether or not the request fails, the screen is rebuilt, the
    /// buttons are turned on again and the tutorial blocker is refreshed.
    /// </summary>
    public IEnumerator doComposeTierPrismDoCoroutine() {

        yield return StartCoroutine(GM.network(networkType.postComposeRecover));

        if (!GM.getNetworkError()) {

            GM.sendFiveRocksValueEvent("AC", "Buildup", frocksValue1, true, "Produce");
            frocksValue1 = 0;

            GameObject animObj = Instantiate(composeSDCharPrefab) as GameObject;
            animObj.transform.position = new Vector3(0.0f, 0.0f, -200.0f);
            // Called before startCompose begins, so the animation runs with this mode already set.
            animObj.GetComponent<produce_compose_animation>().compose_TierUpper();
            StartCoroutine(animObj.GetComponent<produce_compose_animation>().startCompose(
                GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).card_id));

            while (animObj != null) {
                yield return new WaitForFixedUpdate();
            }

            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                StringManager.getString("produce_10"));
            popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);
        }

        StartCoroutine(buttonControl.SetBuildupButton(false));
        yield return StartCoroutine(resetProduce());
        buttonControl.setCollider(true);
        if (GM.tutorial) {
            GM.TM.setHitBlocker(GM.TM.nowPhase);
        }
    }

    /// <summary>
    /// Builds the same comma-joined id list as composeCards but does no gold check. On failure the
    /// screen is not rebuilt.
    /// </summary>
    public IEnumerator ejectCards() {///強化合宿コール
        yield return null;

        string cards = string.Empty;

        for (int i = 0; i < characterCheckID.Count; i++) {
            cards += characterCheckID[i].id.ToString();

            if (i < characterCheckID.Count - 1) {
                cards += ",";
            }
        }

        yield return StartCoroutine(GM.network(networkType.postEjectCards, cards));

        if (!GM.getNetworkError()) {
            // The first amount is always sent after success; the second only when positive. Both
            // are reset so a later eject cannot send them again.
            GM.sendFiveRocksValueEvent("GD", "Eject", frocksValue1, false, "Produce");
            if (frocksValue2 > 0) {
                GM.sendFiveRocksValueEvent("AC", "Eject", frocksValue2, false, "Produce");
            }
            frocksValue1 = frocksValue2 = 0;

            GameObject popupObject = Instantiate(GM.popupPrefab) as GameObject;
            popupObject.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning",
                StringManager.getString("produce_9", characterCheckID.Count.ToString()));
            popupObject.GetComponent<CommonPopupCore>().buttonCancel.SetActive(false);

            StartCoroutine(buttonControl.SetOutButton(false));
            yield return StartCoroutine(resetProduce());
        }
    }
}
