/*
 * A tutorial button that, while targetObj is set, holds that target at z -410 and keeps itself
 * over the target's x and y. Clicking it calls setHitBlocker(false, own name) on the
 * tutorialManager of the GAMEMASTER-tagged object. On destroy, the target's z goes back to
 * targetOriginZ and each object in childObj is destroyed.
 */
using UnityEngine;
using System.Collections;

public class tutorial_HtiBlockerBreaker : CommonButton {


    public GameObject targetObj;
    public float targetOriginZ;

    public System.Collections.Generic.List<GameObject> childObj = new System.Collections.Generic.List<GameObject>();

	// Use this for initialization
	protected override void Awake () {
        base.Awake();
        clickEffect = false;
	}
	
	// Update is called once per frame
	protected override void Update () {
        base.Update();

        
        //targetObj に入っていたなら、ターゲットにくっついて移動
        if (targetObj != null)
        {
            // This is rewritten every frame, so the target stays at -410 even if other code moves
            // it in z. OnDestroy puts targetOriginZ back.
            targetObj.transform.position = new Vector3(targetObj.transform.position.x, targetObj.transform.position.y, -410);
            transform.position = new Vector3(targetObj.transform.position.x, targetObj.transform.position.y, transform.position.z);
        }
	
	}

    public override IEnumerator buttonFunc()
    {
        //tutorialManagerへ送信
        GameObject GM = GameObject.FindGameObjectWithTag("GAMEMASTER");
        GM.GetComponent<tutorialManager>().setHitBlocker(false, gameObject.name);
        yield return null;
    }


    void OnDestroy()
    {
        if (targetObj != null)
        {
            targetObj.transform.position = new Vector3(targetObj.transform.position.x, targetObj.transform.position.y, targetOriginZ);
        }

        //子供がいたら削除
        if (childObj.Count > 0)
        {
            foreach (GameObject tmpObj in childObj)
            {
                UnityEngine.GameObject.Destroy(tmpObj);
            }
        }
    }
}
