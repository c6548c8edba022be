using UnityEngine;

public class tutorial_core : MonoBehaviour {
    private GameManager GM;
    private tutorialManager TM;
    // Use this for initialization
    void Start () {
        // Throws if no object tagged GAMEMASTER exists in the scene.
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        GM.AM.StopAudio();

        TM = GM.TM;
        // Loads the tutorial voices before the loading screen is hidden.
        GM.VM.XMLReadFile("tutorialVoice.xml");
        GM.setLoadingScreen(false);
    }

    // Update is called once per frame
    void Update () {

    }
}
