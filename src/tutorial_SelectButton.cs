/*
 * A tutorial choice button for the tutorialEngineAddon three parents up. A click locks both
 * Select1_button and Select2_button and waits one frame. A file choice then queues scriptTarget as
 * the next script and calls Hit. A scene choice moves to scene code scriptTarget and closes the
 * selection. Paths that advance set currentState back to Idle and clear TE_C.isSelect. Only
 * Select2 in scene_ScriptEngine checks AP and fetches a conversation first.
 */
using UnityEngine;
using System.Collections;

public class tutorial_SelectButton : CommonButton
{
    public enum nextScriptType { Scene, File}

    private tutorialEngineAddon TE_C;
    public string scriptTarget;
    public nextScriptType type = nextScriptType.File;

    private ScriptEngineAddon SE_ADDON;

    public int selection = 99;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        // This depends on the button sitting exactly three levels below the object that holds
        // tutorialEngineAddon.
        TE_C = transform.parent.parent.parent.GetComponent<tutorialEngineAddon>();
        buttonSound = true;
    }

    public override IEnumerator buttonFunc()
    {
        // Both choices are locked before the yield so a second click cannot start another run.
        // Paths that do not advance unlock them again.
        GameObject.Find("Select1_button").GetComponent<BoxCollider>().enabled = false;
        GameObject.Find("Select2_button").GetComponent<BoxCollider>().enabled = false;

        yield return null;

        //ファイルへ行く場合
        if (type == nextScriptType.File)
        {
            // Any other file choice advances at once, with no AP check or network call.
            if (name == "Select2_button" && Application.loadedLevelName == "scene_ScriptEngine")
            {
                int myMental = GM.GM.CardList.Find(x => x.id == GM.GM.Gamedata.now_select_card).mental;
                int cost = 10;

                // With cost 10, ap 9 shows the warning popup, unlocks both choices and clears
                // isSelect. Ap 10 or more goes on to the conversation fetch.
                if (GM.GM.User.ap < cost)
                {
                    currentState = State.Idle;
                    TE_C.isSelect = false;
                    GameObject.Find("Select1_button").GetComponent<BoxCollider>().enabled = true;
                    GameObject.Find("Select2_button").GetComponent<BoxCollider>().enabled = true;

                    GameObject tmpPopup = (GameObject)Instantiate(GM.popupPrefab);
                    tmpPopup.GetComponent<CommonPopupCore>().initPopup(CommonPopupCore.popupType.OK, "warning", "APが足りません。");

                }
                else
                {
                    //選択リストが存在するのかチェック
                    yield return StartCoroutine(GM.network(Constains.networkType.getConversation, new string[0]));
                    if (!GM.getNetworkError())
                    {
                        // The script id is taken only when the conversation fetch succeeds; on
                        // error nothing advances and both choices are re-enabled.
                        GM.GM.Gamedata.now_script_id = GM.GM.conversation.scene;

                        TE_C.nextXMLEnqueue(scriptTarget);
                        TE_C.Hit();

                        currentState = State.Idle;
                        TE_C.isSelect = false;
                    }
                    else
                    {
                        // isSelect stays set here, unlike in the AP-shortage path.
                        currentState = State.Idle;
                        GameObject.Find("Select1_button").GetComponent<BoxCollider>().enabled = true;
                        GameObject.Find("Select2_button").GetComponent<BoxCollider>().enabled = true;
                    }
                }
            }
            else
            {
                TE_C.nextXMLEnqueue(scriptTarget);
                TE_C.Hit();

                currentState = State.Idle;
                TE_C.isSelect = false;
            }

        }
        else //Scene
        {
            // A value of 99 means no selection. A set value is posted with now_script_id before
            // the scene move and is reset to 99 afterwards.
            if (selection != 99)
            {

                yield return StartCoroutine(GM.network(Constains.networkType.postConversation, new string[2] { GM.GM.Gamedata.now_script_id, selection.ToString() }));


                // The scene move and closeSelect run whether or not the post failed.
                TE_C.funcMoveSceneCode(scriptTarget);
                TE_C.closeSelect();

                //会話エフェクト表示
                if (!GM.getNetworkError() && Application.loadedLevelName == "scene_ScriptEngine")
                {
                    GameObject convEffect = (GameObject)Instantiate(TE_C.convEffectPrefab);
                    convEffect.transform.parent = TE_C.transform;
                    yield return StartCoroutine(convEffect.GetComponent<ScriptEngine_Conv_Effect>().showEffect(selection));
                }

                currentState = State.Idle;
                TE_C.isSelect = false;

                selection = 99;

            }
            else {
                CommonFunc.DebugLOG(scriptTarget);
                TE_C.funcMoveSceneCode(scriptTarget);
                TE_C.closeSelect();

                currentState = State.Idle;
                TE_C.isSelect = false;
            }
        }
    }
}
