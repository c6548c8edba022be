/*
 * Fetches Unity asset bundles from the network or from copies cached under CommonFunc's documents
 * path, and keeps each loaded bundle in a static dictionary keyed by file name plus version, so
 * "SE.unity3d" with version 1 becomes "SE.unity3d1". The download coroutines fill that dictionary
 * from the network or the cached file, and loadAssetBundle fills it from the cached file only.
 * getAssetBundle returns a stored bundle once one of those coroutines has finished, and Unload and
 * UnloadAll drop entries so that a later call loads the bundle again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class AssetBundleManager
{
	private class AssetBundleRef
	{
		public AssetBundle assetBundle;
		public int version;
		/// <summary>
		/// Set from the file name that the download and load methods pass in, so UnloadAll can hand
		/// it back to Unload.
		/// </summary>
		public string url;
		public AssetBundleRef(string strUrlIn, int intVersionIn)
		{
			url = strUrlIn;
			version = intVersionIn;
		}
	}
	/// <summary>
	/// An entry can hold a null bundle while a load from the cached file is still running.
	/// </summary>
	private static Dictionary<string, AssetBundleRef> dictAssetBundleRefs;
	private static string baseURL;
	/// <summary>
	/// Holds the file names that loadAssetBundle is reading, and acts as a busy marker for them.
	/// </summary>
	static Queue<string> loadAssetQueue;
	
	static AssetBundleManager()
	{
		baseURL = "https://assets.example/resources/assets/0000131106/";
		dictAssetBundleRefs = new Dictionary<String, AssetBundleRef>();
		loadAssetQueue = new Queue<string>();
	}
	
	/// <summary>
	/// Only the downloadAssetBundle overload without a URL reads baseURL, so a new value applies to
	/// downloads started after this call.
	/// </summary>
	public static void setBaseURL(string newBaseURL)
	{
		baseURL = newBaseURL;
	}
	
	// Bundleをファイル保存
	private static void SaveAssetBundle(byte[] byteData, string fileName)
	{
		string localFilePath = CommonFunc.pathForDocumentsFile(fileName);
		// Creates the parent folder, which is the part of the path before its last '/', when it is
		// missing. FileMode.Create then overwrites any earlier file of that name.
		if (!Directory.Exists (localFilePath.Substring (0, localFilePath.LastIndexOf ('/')))) {
			Directory.CreateDirectory(localFilePath.Substring (0, localFilePath.LastIndexOf ('/')));
		}
		FileStream fileStream = new FileStream (localFilePath, FileMode.Create);
		fileStream.Seek (0, SeekOrigin.Begin);
		fileStream.Write (byteData, 0, byteData.Length);
		fileStream.Close();		
	}
	
	public static AssetBundle getAssetBundle(string fileName, int version)
	{
		// Returns null when nothing was loaded under this name and version, and also while a
		// cached-file load has stored its entry but not yet its bundle.
		string keyName = fileName+version.ToString();
		AssetBundleRef abRef;
		if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
		{
			return abRef.assetBundle;
		}
		return null;

	}
	// AssetBundleのダウンロード
	public static IEnumerator downloadAssetBundle(string fileName,string fileURL,int version)
	{
		String keyName = fileName+version.ToString();
		if (dictAssetBundleRefs.ContainsKey(keyName))//読み込み済み
		{
			yield return null;
		}
		else
		{
			// A missing cached file means a network fetch. The do-while sends the request again
			// each time it reports an error, so this coroutine does not finish until a download
			// succeeds.
			if(!File.Exists(CommonFunc.pathForDocumentsFile(fileName)))
			{
				WWW www;
				do
				{
					www = new WWW(fileURL);
					yield return www;
				}while(www.error!=null);
				if (www.error != null)
				{
					throw new Exception("WWW download:"+ www.error);      
				}
				// The bytes are written to the cache before the bundle is stored, so a later call
				// finds the file and takes the branch below.
				SaveAssetBundle(www.bytes,fileName);
				AssetBundleRef abRef = new AssetBundleRef(fileName,version);
				abRef.assetBundle = www.assetBundle;
				try{
					dictAssetBundleRefs.Add(keyName,abRef);
				}
				catch
				{
				}
			}
			else if(File.Exists(CommonFunc.pathForDocumentsFile(fileName)) && !dictAssetBundleRefs.ContainsKey(fileName))
			{
					// Registering an entry without a bundle before the first yield makes any
					// concurrent call for the same key treat it as loaded and return at once.
					dictAssetBundleRefs.Add(keyName,new AssetBundleRef(fileName,version));
				WWW www;
				if(Application.platform == RuntimePlatform.Android)
				{
					www = new WWW("file://" + CommonFunc.pathForDocumentsFile(fileName));
				}
				else
				{
					www = new WWW("file://" + CommonFunc.pathForDocumentsFile(fileName));
				}
				yield return www;
				// If the cached file cannot be read, it is fetched once from fileURL with no
				// retry, and the cache is rewritten with the new bytes.
				if(www.error!=null)
				{
					WWW wwwError = new WWW(fileURL);
					yield return wwwError;
					
					if (wwwError.error != null)
					{
						throw new Exception("WWW download:"+ www.error);      
					}
					SaveAssetBundle(wwwError.bytes,fileName);
					www = wwwError;
				}
				try{
					AssetBundleRef asRef = new AssetBundleRef(fileName,version);
					asRef.assetBundle = www.assetBundle;
					// Assigning through the indexer replaces the placeholder added above instead
					// of failing on the existing key.
					dictAssetBundleRefs[keyName] = asRef;
				}catch
				{
				}
			}
		}
	}
	public static IEnumerator downloadAssetBundle(string fileName,int version)
	{
		String keyName = fileName+version.ToString();
		if (dictAssetBundleRefs.ContainsKey(keyName))//読み込み済み
		{
			yield return null;
		}
		else
		{
			if(!File.Exists(CommonFunc.pathForDocumentsFile(fileName)))
			{
				CommonFunc.DebugLOG<String>("downloadAsset : " + CommonFunc.pathForDocumentsFile(fileName));
				CommonFunc.DebugLOG<String>(fileName);
				WWW www;
				do
				{
					www = new WWW(baseURL+fileName);
					yield return www;
				}while(www.error!=null);

				if (www.error != null)
				{
					throw new Exception("WWW download:"+ www.error);      
				}
				SaveAssetBundle(www.bytes,fileName);
				AssetBundleRef abRef = new AssetBundleRef(fileName,version);
				abRef.assetBundle = www.assetBundle;
				try{
					dictAssetBundleRefs.Add(keyName,abRef);
				}
				catch
				{
				}
			}
			else if(File.Exists(CommonFunc.pathForDocumentsFile(fileName)) && !dictAssetBundleRefs.ContainsKey(fileName))
			{
				
					dictAssetBundleRefs.Add(keyName,new AssetBundleRef(fileName,version));
				WWW www;
				if(Application.platform == RuntimePlatform.Android)
				{
					www = new WWW("file://" + CommonFunc.pathForDocumentsFile(fileName));
				}
				else
				{
					www = new WWW("file://" + CommonFunc.pathForDocumentsFile(fileName));
				}
				yield return www;
				if(www.error!=null)
				{
					WWW wwwError = new WWW(baseURL+fileName);
					yield return wwwError;
					
					if (wwwError.error != null)
					{
						throw new Exception("WWW download:"+ www.error);      
					}
					SaveAssetBundle(wwwError.bytes,fileName);
					www = wwwError;
				}
				try{
					AssetBundleRef asRef = new AssetBundleRef(fileName,version);
					asRef.assetBundle = www.assetBundle;
					dictAssetBundleRefs[keyName] = asRef;
				}catch
				{
				}
			}
		}
	}

	public static IEnumerator loadAssetBundle(string fileName,int version)
	{
		// Polls every fixed update until no other call is reading this file name, then claims it
		// by enqueuing it. Dequeue at the end removes the oldest queued name.
		while(loadAssetQueue.Contains(fileName)){
			yield return new WaitForFixedUpdate();
		}
		
		loadAssetQueue.Enqueue(fileName);

		String keyName = fileName+version.ToString();
		if (dictAssetBundleRefs.ContainsKey(keyName))//読み込み済み
		{
			yield return null;
		}
		else
		{
			// Reads only the cached file, which a download coroutine is expected to have written
			// first.
			WWW www;
			if(Application.platform == RuntimePlatform.Android)
			{
				www = new WWW("file://" + CommonFunc.pathForDocumentsFile(fileName));
			}
			else
			{
				www = new WWW("file://" + CommonFunc.pathForDocumentsFile(fileName));
			}
			yield return www;
			AssetBundleRef asRef = new AssetBundleRef(fileName,version);
			asRef.assetBundle = www.assetBundle;
			dictAssetBundleRefs.Add(keyName,asRef);
		}
		loadAssetQueue.Dequeue();
	}

	public static void Unload(String fileName,int version,bool allObjects)
	{
		// Entries for "script.unity3d" are never unloaded here.
		if(fileName != "script.unity3d"){
			string keyName = fileName+version.ToString();
			AssetBundleRef abRef;
			if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
			{
				abRef.assetBundle.Unload(allObjects);
				abRef.assetBundle = null;
				dictAssetBundleRefs.Remove(keyName);
			}
		}
	}

	public static void UnloadAll(bool breaker)
	{
		// The keys are copied first because Unload removes entries, and a dictionary cannot be
		// changed while it is being enumerated.
		List<string> keysToUnload = new List<string>();
		foreach(KeyValuePair<string, AssetBundleRef> pair in dictAssetBundleRefs)
		{
			keysToUnload.Add(pair.Key);
		}
		
		foreach(string fileName in keysToUnload)
		{
			// Each stored entry supplies its own file name and version, so Unload rebuilds the
			// same key that was stored.
			AssetBundleRef abRef = dictAssetBundleRefs[fileName];
			Unload(abRef.url,abRef.version,breaker);
		}
	}	

	// Overloads without a version: they use version 1, as the other callers do.
	public static AssetBundle getAssetBundle(string fileName)
	{
		return getAssetBundle(fileName, 1);
	}

	public static IEnumerator loadAssetBundle(string fileName)
	{
		return loadAssetBundle(fileName, 1);
	}

	public static IEnumerator downloadAssetBundle(string fileName, string fileURL)
	{
		return downloadAssetBundle(fileName, fileURL, 1);
	}

	public static void Unload(string fileName)
	{
		Unload(fileName, 1, false);
	}
}
