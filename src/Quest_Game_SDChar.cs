/*
 * Loads and shows the sprites for one card's SD character, reloading the asset bundle only when
 * the card id changes.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class Quest_Game_SDChar : commonSDChar {

	void OnEnable(){
	}
	
	
	public override IEnumerator initSDChar(int inputCardID = 0,string inputAnimName = "walking")
	{
		if(cardID != inputCardID)
		{
			cardID = inputCardID;
			
			ABName = cardID.ToString()+"_sd";
			CommonFunc.DebugLOG(ABName);
			
			// Loads only if the bundle file is in the documents folder; otherwise nothing is
			// loaded, but the renderers are still made opaque.
			if(File.Exists (CommonFunc.pathForDocumentsFile(cardID.ToString()+"_sd.unity3d")))
			{
				yield return StartCoroutine(AssetBundleManager.loadAssetBundle(cardID.ToString()+"_sd.unity3d",1));
				
				AB = AssetBundleManager.getAssetBundle(cardID.ToString()+"_sd.unity3d",1);
				
				loadSprite(AB);
			}
			effectFrontObj.color = new Color(1,1,1,1);
			effectFront2Obj.color = new Color(1,1,1,1);
			effectBackObj.color = new Color(1,1,1,1);
			bodyObj.color = new Color(1,1,1,1);
		}
		// Card 0 hides all four layers; any other card starts on body 1 and is marked initialized,
		// even when its id was already set.
		if(inputCardID == 0)
		{
			effectFrontObj.color = new Color(1,1,1,0);
			effectFront2Obj.color = new Color(1,1,1,0);
			effectBackObj.color = new Color(1,1,1,0);
			bodyObj.color = new Color(1,1,1,0);
		}
		else
		{
			setBody(1);
			setFrontEffect(99);
			initialized = true;
		}
		
		yield return null;
	}
	
	public IEnumerator stageAction(int actionNumber,float musicMPB)
	{
		yield return null;
	}
	
}
