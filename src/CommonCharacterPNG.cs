using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// The still-image character: a card's images are in its bundle "&lt;card_id&gt;.unity3d", one
/// sprite per body and face named "&lt;card_id&gt;_&lt;body&gt;_&lt;face&gt;".
/// </summary>
public class CommonCharacterPNG : MonoBehaviour {

	public void initPNGChar(int card_id, string body, string face) {
		StartCoroutine(loadImage(card_id, body, face));
	}

	IEnumerator loadImage(int card_id, string body, string face) {
		GameManager GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();
		string bundleName = card_id + ".unity3d";
		// A bundle not downloaded leaves the image empty.
		if(!File.Exists(CommonFunc.pathForDocumentsFile(bundleName))) {
			yield break;
		}
		yield return StartCoroutine(GM.loadAssetBundle(bundleName));
		GetComponent<SpriteRenderer>().sprite = GM.getAssetBundleSprite(GM.getAssetBundle(bundleName), card_id + "_" + body + "_" + face);
	}
}
