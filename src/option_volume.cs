/*
 * Links a draggable slider knob to one of three volume settings in the game data, chosen by type.
 * SetVolume places the knob from the stored volume and starts UpdateVolume. On every fixed update,
 * UpdateVolume turns the knob's local x into a 0–1 value, writes it back and calls
 * GM.SetOption(false) whenever the knob's SmoothMove state is ButtonUP. Start must have found GM
 * before SetVolume runs.
 */
using UnityEngine;
using System.Collections;

public class option_volume : MonoBehaviour {

    private GameManager GM;
    private option_core OC;
    public volumeType type;

    public enum volumeType
    {
        BGM,
        EFFECT,
        VOICE
    }

	void Start () {
        GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
        OC = GameObject.Find("Option").GetComponent<option_core>();
	}

    IEnumerator UpdateVolume(float volumeValue)
    {
        while (true)
        {
            // Maps local x from -30..300 onto 0..1 and clamps anything outside that range: x = 135
            // gives (135+30)/330 = 0.5, and x = -60 gives 0.
            volumeValue = Mathf.Clamp01((transform.localPosition.x+30)/330);
            if (type == volumeType.BGM)
            {
                GM.GM.Gamedata.bgmVol = volumeValue;
                if (this.GetComponent<SmoothMove>().currentState == SmoothMove.State.ButtonUP)
                {
                    GM.SetOption(false);
                }
            }
            else if (type == volumeType.EFFECT)
            {
                GM.GM.Gamedata.effectVol = volumeValue;
                if (this.GetComponent<SmoothMove>().currentState == SmoothMove.State.ButtonUP)
                {
                    GM.SetOption(false);
                }
            }
            else if (type == volumeType.VOICE)
            {
                GM.GM.Gamedata.voiceVol = volumeValue;
                if (this.GetComponent<SmoothMove>().currentState == SmoothMove.State.ButtonUP)
                {
                    GM.SetOption(false);
                }
            }
            // The loop has no exit, so it runs until the object is disabled or destroyed, and each
            // SetVolume call starts another one.
            yield return new WaitForFixedUpdate();
        }
    }

    public void SetVolume()
    {
        if (type == volumeType.BGM)
        {
            // This is the inverse of the mapping in UpdateVolume: a stored 0.5 puts the knob at x
            // = 0.5*330-30 = 135. The y value is fixed per channel at 162, 112 or 63.
            transform.position = new Vector3(GM.GM.Gamedata.bgmVol*330-30, 162, 4);
            StartCoroutine(UpdateVolume(GM.GM.Gamedata.bgmVol));
        }
        else if (type == volumeType.EFFECT)
        {
            transform.position = new Vector3(GM.GM.Gamedata.effectVol * 330 - 30, 112, 4);
            StartCoroutine(UpdateVolume(GM.GM.Gamedata.effectVol));
        }
        else if (type == volumeType.VOICE)
        {
            transform.position = new Vector3(GM.GM.Gamedata.voiceVol * 330 - 30, 63, 4);
            StartCoroutine(UpdateVolume(GM.GM.Gamedata.voiceVol));
        }
    }
}
