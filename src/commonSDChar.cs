/*
 * Drives a sprite character made of a body renderer, three overlay renderers and an Animator.
 * initSDChar loads a per-card asset bundle from the documents folder when the card id changes and
 * fills sd_char from it. It then hides the overlays, shows body slot 1, clears the front overlay
 * and starts an animation. setAnimation maps short names to Animator states, and OnEnable replays
 * a random one once initialization has run. The remaining methods move, rotate, scale and mirror
 * transforms, or swap sprites by index into sd_char and sd_effects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.IO;

/// <summary>
/// SD캐릭터 처리 함수가 있는 클래스
/// </summary>
public class commonSDChar : MonoBehaviour {
	public SpriteRenderer bodyObj;
	public SpriteRenderer effectFrontObj;
	public SpriteRenderer effectFront2Obj;
	public SpriteRenderer effectBackObj;
	protected string ABEffectName = "commonSDCharEff";
	public Sprite[] sd_effects;
	public Sprite[] sd_char;
	protected int cardID = 0;
	public string ABName;
	protected bool initialized = false;
	protected string lastAnimString;
	protected enum objType {body, effFront, effBack};
	public enum flip {left, right};
	// Body slots of sd_char (slot 1 is the body init shows) and overlays of sd_effects (99 clears).
	public enum mode {default_returns = 1, cmuse_echange_angry, cmuse_echange_blank_sd, cmuse_echange_cheers, cmuse_echange_headturn3,
		cmuse_echange_joy, cmuse_echange_jump, cmuse_echange_rebellion, cmuse_echange_rebellion2};
	public enum effect {dust, firecracker, landstreaker, scarlet_light, sparkle, sparkle2, streamer};
	string[] animName = new string[]{"notice", "walking", "singing_success", "singing_fail", "waiting", "lucky", "unlucky"};
	protected AssetBundle AB;
	protected AssetBundle ABEff;
	public Animator animator;
	private static Dictionary<string, int> zx;
	private void Start () {
	}
	private void Update () {
	}

	/// <summary>
	/// Does nothing until initSDChar has set initialized; Random.Range with int bounds excludes the
	/// maximum, so each of the seven names in animName can be picked.
	/// </summary>
	private void OnEnable() {
		if (initialized) {
			StartCoroutine(setAnimation(animName[UnityEngine.Random.Range(0, animName.Length)]));
		}
		
	}

	/// <summary>
	/// cardID starts at 0, so a call with 0 skips loading and keeps whatever sprites sd_char
	/// already holds. A nonzero id such as 1203 looks for "1203_sd.unity3d" and sets ABName to
	/// "1203_sd". Both branches below then show body slot 1 and clear the front overlay.
	/// </summary>
	public virtual IEnumerator initSDChar(int inputCardID = 0, string inputAnimName = "walking") {
		if (cardID != inputCardID) {
			cardID = inputCardID;
			ABName = cardID.ToString() + "_sd";
			CommonFunc.DebugLOG(ABName);

			// When the bundle file is absent, AB is not assigned and sd_char keeps its previous
			// sprites, but cardID is still updated, so a repeat call with the same id will not
			// retry.
			if (File.Exists (CommonFunc.pathForDocumentsFile (cardID.ToString() + "_sd.unity3d"))) {
				yield return StartCoroutine (AssetBundleManager.loadAssetBundle (cardID.ToString() + "_sd.unity3d", 1));

				AB = AssetBundleManager.getAssetBundle (cardID.ToString() + "_sd.unity3d", 1);
				loadSprite (AB);
			}

			effectFrontObj.color = new Color(1f, 1f, 1f, 0f);
			effectFront2Obj.color = new Color(1f, 1f, 1f, 0f);
			effectBackObj.color = new Color(1f, 1f, 1f, 0f);
			bodyObj.color = new Color(1f, 1f, 1f, 1f);
		}

		if (inputCardID == 0) {
			effectFrontObj.color = new Color(1f, 1f, 1f, 0f);
			effectFront2Obj.color = new Color(1f, 1f, 1f, 0f);
			effectBackObj.color = new Color(1f, 1f, 1f, 0f);
			bodyObj.color = new Color(1f, 1f, 1f, 1f);
            setBody(1);
			setFrontEffect(99);
			initialized = true;
			StartCoroutine(setAnimation(inputAnimName));
		}
		else {
			setBody (1);
            setFrontEffect(99);
			initialized = true;
			StartCoroutine(setAnimation(inputAnimName));
		}
		yield return null;
	}

	/// <summary>
	/// Plain names switch state at once. The two compose_tierup names chain three states over 3 and
	/// then 2 seconds, so those waits happen only when this is run with StartCoroutine. Unknown
	/// names play "idle". "stop" disables the Animator, and no case here enables it again.
	/// </summary>
	public IEnumerator setAnimation(string animName) {
		// Stored before the switch, so unknown names are recorded too.
		lastAnimString = animName;
		switch (animName) {
		case "notice": 
			animator.Play ("sd_notice");
			break;
		case "walking": 
			animator.Play ("sd_walking");
			break;
		case "singing_success":
			animator.Play ("sd_singing_success");
			break;
		case "singing_fail":
			animator.Play ("sd_singing_fail");
			break;
		case "waiting":
			animator.Play ("sd_waiting");
			break;
		case "lucky":
			animator.Play ("sd_lucky");
			break;
		case "unlucky":
			animator.Play ("sd_unlucky");
			break;
		case "compose_tierup_success":
			animator.Play ("sd_singing_success");
			yield return new WaitForSeconds(3.0f);
			animator.Play ("sd_waiting");
			yield return new WaitForSeconds(2.0f);
			animator.Play ("sd_compose_tierup_success");

			break;
		case "compose_tierup_fail":
			animator.Play ("sd_singing_success");
			yield return new WaitForSeconds(3.0f);
			animator.Play ("sd_waiting");
			yield return new WaitForSeconds(2.0f);
			animator.Play ("sd_compose_tierup_fail");
			break;
		case "compose_levelup":
			break;
		case "stop": 
			animator.enabled = false;
			break;
		default:
			animator.Play ("idle");
			break;
		}
		yield return null;
	}
	public void setRotate(Vector3 setVec, params Transform[] targetObj) {
		foreach(Transform go in targetObj) {
			go.eulerAngles = setVec;
		}
	}
	/// <summary>
	/// With no targets, every direct child gets the same world position, so children placed apart
	/// all end up on one point.
	/// </summary>
	public void setPosition(Vector3 setVec, params Transform[] targetObj) {
		if (targetObj.Length != 0) {
			foreach (Transform go in targetObj) {
				go.position = setVec;
			}
		}
		else {
			for(int i=0;i<transform.childCount;i++) {
				transform.GetChild(i).position = setVec;
			}
		}
	}
	/// <summary>
	/// Unlike setPosition, this adds one offset to each target, so children keep their spacing
	/// relative to each other.
	/// </summary>
	public void addPosition(Vector3 addVec, params Transform[] targetObj) {
		if (targetObj.Length != 0) {
			foreach (Transform go in targetObj) {
				go.position += addVec;
			}
		}
		else {
			for(int i=0;i<transform.childCount;i++) {
				transform.GetChild(i).position += addVec;
			}
		}
	}
	/// <summary>
	/// 0 makes the x scale positive and 1 makes it negative; any other value changes nothing. Only
	/// the sign flips, so x = -2 with direction 0 becomes 2, and repeating the call leaves it
	/// there. effectFront2Obj is not in this list.
	/// </summary>
	public void setFlip(int direction) {
		Transform[] targetObj = {bodyObj.transform, effectFrontObj.transform, effectBackObj.transform};
		foreach(Transform go in targetObj) {
			switch (direction) {
			case 0:
				if (go.localScale.x < 0) {
					go.localScale = new Vector3(go.localScale.x * -1f, go.localScale.y, go.localScale.z);
				}
				break;
			case 1:
				if (go.localScale.x > 0) {
					go.localScale = new Vector3(go.localScale.x * -1f, go.localScale.y, go.localScale.z);
				}
				break;
			}
		}
	}
	/// <summary>
	/// Same sign rule as setFlip, applied to one transform with the flip enum.
	/// </summary>
	public void setFlips(flip direction, Transform targetObj) {
		switch (direction) {
		case flip.left:
			if (targetObj.localScale.x < 0) {
				targetObj.localScale = new Vector3(targetObj.localScale.x * -1f, targetObj.localScale.y, targetObj.localScale.z);
			}
			break;
		case flip.right:
			CommonFunc.DebugLOG(targetObj.localScale.x);
			if (targetObj.localScale.x > 0) {
				targetObj.localScale = new Vector3(targetObj.localScale.x * -1f, targetObj.localScale.y, targetObj.localScale.z);
			}
			break;
		}
	}
	/// <summary>
	/// Overwrites x with a positive value, so any mirroring from setFlip or setFlips on these
	/// targets is lost.
	/// </summary>
	public void setScale(float scaler, params Transform[] targetObj) {
		foreach(Transform go in targetObj) {
			go.localScale = new Vector3 (scaler, scaler, 1f);
		}
	}
	/// <summary>
	/// 99 clears the overlay. Any other value indexes sd_effects directly and must be within the
	/// array.
	/// </summary>
	public void setFrontEffect(int effNum) {
        if (effNum == 99)
            effectFrontObj.sprite = null;
        else
    		effectFrontObj.sprite = sd_effects [effNum];
	}

	public void setFront2Effect(int effNum) {
	    if (effNum == 99)
	        effectFront2Obj.sprite = null;
		else
    		effectFront2Obj.sprite = sd_effects [effNum];
	}

    public void setBackEffect(int effNum) {
        if (effNum == 99)
            effectBackObj.sprite = null;
        else
            effectBackObj.sprite = sd_effects[effNum];
    }

    /// <summary>
    /// The index is not checked, and a slot that loadSprite never filled leaves the body blank.
    /// </summary>
    public void setBody(int bodyNum) {
	    bodyObj.sprite = sd_char [bodyNum];
	}

	protected void loadSprite (AssetBundle assetBundle) {
		Object[] tempObj = assetBundle.LoadAll ();
		// Checks slots 0 to 19 for an asset named ABName plus "_" plus the index, e.g. "1203_sd_5"
		// goes to sd_char[5]. The first match wins, and slots with no match keep their earlier
		// sprite.
		for (int i = 0; i < 20; i++) {
			foreach (Object a in tempObj) {
				if (a.name == ABName + "_" + i) {
					sd_char [i] = a as Sprite;
					break;
				}
			}
		}
	}
    /// <summary>
    /// Passes the state name straight to the Animator and leaves lastAnimString unchanged.
    /// </summary>
    public void playAnimation(string animName)
    {
        animator.Play(animName);
    }
}
