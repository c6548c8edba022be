using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a card's character on this object through Live2dManager: the Live2D model when the card
/// has one and the Live2D option is on, else the still image (CommonCharacterPNG). Either is drawn
/// into a render texture that this object's renderer shows.
/// </summary>
public class CommonCharacter : LAppCore {
	private CommonCharacterPNG png;
	private bool loaded;
	private int cardID;
	private string currentBody = "1";
	private Vector3 originScale;

	void Awake() {
		originScale = transform.localScale;
		uniqueNum = -1;		// nothing to release until a character is made
	}

	public IEnumerator setCardID(int card_id, bool touchEnabled, bool stopUpdate, float scale, float alpha) {
		yield return StartCoroutine(load(card_id, useLive2D(card_id)));
		if(l2dModel != null) {
			setTouchEnabled(touchEnabled);
			setEnableUpdate(!stopUpdate);
		}
		setScale(scale);
		SetAlpha(alpha);
	}

	// Keeps scale and alpha, so a script can change body and face of a shown character.
	public IEnumerator setCardID(int card_id, int body, int face) {
		yield return StartCoroutine(load(card_id, useLive2D(card_id)));
		showFace(body.ToString(), face.ToString());
	}

	// CARD_MODE.NORMAL: the still image in its first body and face.
	public IEnumerator setCardID(int card_id, int mode) {
		yield return StartCoroutine(setCharImage(card_id, "1", "1", 1f));
	}

	public IEnumerator debugSetCardID(int card_id) {
		yield return StartCoroutine(setCharImage(card_id, "1", "1", 1f));
	}

	// Always the still image.
	public IEnumerator setCharImage(int card_id, string body, string face, float alpha) {
		yield return StartCoroutine(load(card_id, false));
		showFace(body, face);
		SetAlpha(alpha);
	}

	// By the user's card id.
	public IEnumerator setUniqueID(int userCardID) {
		GameManager GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		yield return StartCoroutine(setCardID(GM.GM.CardList.Find(x => x.id == userCardID).card_id, false, false, 1f, 1f));
	}

	public void setScale(float scale) {
		transform.localScale = new Vector3(originScale.x * scale, originScale.y * scale, originScale.z);
	}

	public void SetAlpha(float alpha) {
		renderer.material.color = new Color(1f, 1f, 1f, alpha);
	}

	// The still image changes face by loading that image; it has no motion, talk or touch.
	public new void setFace(int faceNum) {
		if(png != null) {
			png.initPNGChar(cardID, currentBody, faceNum.ToString());
		} else if(l2dModel != null) {
			base.setFace(faceNum);
		}
	}

	public new void setMotion(string motionNum) {
		if(l2dModel != null) base.setMotion(motionNum);
	}

	public new void setTalk(bool v) {
		if(l2dModel != null) base.setTalk(v);
	}

	public new void setTouchEnabled(bool v) {
		if(l2dModel != null) base.setTouchEnabled(v);
	}

	bool useLive2D(int card_id) {
		GameManager GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		return GM.GM.Gamedata.live2dSwitch && GM.GM.cardtreeList != null
			&& GM.GM.cardtreeList.Exists(x => x.card_id == card_id.ToString() && x.l2d);
	}

	void showFace(string body, string face) {
		currentBody = body;
		if(png != null) {
			png.initPNGChar(cardID, body, face);
		} else if(l2dModel != null) {
			base.setFace(int.Parse(face));
		}
	}

	// Creates the character unless this card is already shown the same way; a previous one is
	// released first.
	IEnumerator load(int card_id, bool live2D) {
		if(loaded && cardID == card_id && (l2dModel != null) == live2D) {
			yield break;
		}
		LM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<Live2dManager>();
		if(loaded) {
			LM.destroyLive2dObject(uniqueNum);
		}
		cardID = card_id;
		currentBody = "1";
		png = null;
		l2dModel = null;
		if(live2D) {
			yield return StartCoroutine(InitLive2D(card_id));
			loaded = true;
		} else {
			loaded = LM.createPNGObject(card_id, gameObject, out uniqueNum);
			if(loaded) {
				renderer.material.mainTexture = LM.getRendererTexture(uniqueNum);
				png = LM.getCCPNG(uniqueNum);
			}
		}
	}
}
