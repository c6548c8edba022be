/*
 * Builds a grid of per-character voice download buttons and downloads, verifies and deletes voice
 * asset bundles. Start awaits the grid build, which sets GM.inDownload, the same flag
 * loading_core's tip loop watches, and then hides the loading screen. A download asks GM.network
 * for one character id, or "0" for all, then runs concurrent verified downloads and refreshes the
 * affected buttons.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Constains;
using System.IO;

public class voiceAssetDownloader_core : MonoBehaviour
{
    private GameManager GM;
    /// <summary>
    /// Only its Count matters: each download enqueues a name when it starts and dequeues one once
    /// verified, so Dequeue may remove another download's name; it is recreated for each batch.
    /// </summary>
    private Queue<string> assetDownloadQueue;

    private bool isLowMemory = false;

    public GameObject loadingObject;

    protected List<cardtreeStruct> voiceCharacterList = new List<cardtreeStruct>();
    protected List<GameObject> voiceCharacterObjectList = new List<GameObject>();

    public Transform downloadButtonListTransform;
    public GameObject downloadButtonPrefab;

    // Use this for initialization
    IEnumerator Start()
    {
        GM = GameObject.FindGameObjectWithTag( "GAMEMASTER" ).GetComponent<GameManager>();
        yield return StartCoroutine( initVoiceDownloaderList() );
        GM.setLoadingScreen( false );
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
	    
    }

    public IEnumerator initVoiceDownloaderList()
    {
        GM.inDownload = true;
        List<cardtreeStruct> v = GM.GM.cardtreeList.FindAll(x => x.voice == true);
        voiceCharacterList = new List<cardtreeStruct>();
        foreach ( var infoNode in v )
        {
            // Keeps the first voice-enabled cardtree entry for each character_id, so a character
            // with several entries gets a single button.
            if ( !voiceCharacterList.Exists( x => x.character_id == infoNode.character_id ) )
            {
                voiceCharacterList.Add( infoNode );
            }
        }

        // character_id is a string, so this comparison is textual, not numeric: "10" sorts before
        // "9".
        voiceCharacterList.Sort((x, y) => x.character_id.CompareTo(y.character_id));
        for (int i = 0; i < voiceCharacterList.Count; i++ )
        {
            GameObject downloadObject = Instantiate( downloadButtonPrefab ) as GameObject;
            yield return StartCoroutine( downloadObject.GetComponent<voiceAssetDownloader_object>().initVoiceObject( voiceCharacterList[i].character_id ) );
            // Seven columns 155 apart start at x = -465, and rows 275 apart start at y = 90. For i
            // = 9 (column 2, row 1): x = 2*155 - 465 = -155 and y = 90 - 275 = -185.
            downloadObject.transform.position = new Vector3( ( ( i % 7 ) * 155 ) - 465, 90 - ( Mathf.Floor( i / 7 ) * 275 ), 0 );
            downloadObject.transform.parent = downloadButtonListTransform;
            voiceCharacterObjectList.Add( downloadObject );
        }

        // For example, 10 characters give -175 + 1*275 = 100, while 6 give -175, which is clamped
        // up to 0.
        downloadButtonListTransform.GetComponent<SmoothMove>().limitYEnd = Mathf.Clamp(-175 + (Mathf.Floor((voiceCharacterList.Count / 7)) * 275), 0, 10000);
        // The collider spans one row more than the full rows of seven; for 10 characters its
        // height is 2*275 = 550 and its centre y is 90 - 137.5 - 20 = -67.5.
        downloadButtonListTransform.GetComponent<BoxCollider>().center = new Vector3( 0, ( 90 - ( Mathf.Floor( voiceCharacterList.Count / 7 ) * ( 275f / 2 ) ) ) - 20, 0 );
        downloadButtonListTransform.GetComponent<BoxCollider>().size = new Vector3( 1136, (Mathf.Floor( voiceCharacterList.Count / 7 ) + 1 ) * 275, 0 );
        GM.inDownload = false;
        yield return null;
    }

    public void downloadVoiceAssetBundle(string charID)
    {
        StartCoroutine( downloadVoiceAssetBundleCoroutine( charID ) );
    }

    IEnumerator downloadVoiceAssetBundleCoroutine( string charID)
    {
        loadingObject.SetActive( true );
        yield return StartCoroutine( GM.network( networkType.getVoiceDownload, charID ) );
        yield return StartCoroutine( downloadAssetBundleList( GM.GM.assetDownloadList ) );
        if ( charID != "0" )
        {
            // GameObject.Find locates the button by name, so the button's object must be named
            // after the character id; the "0" branch refreshes every listed button through
            // voiceCharacterObjectList.
            GameObject.Find( charID ).GetComponent<voiceAssetDownloader_object>().resetObjectStatus( charID );
        }
        else
        {
            foreach ( var infoNode in voiceCharacterList )
            {
                voiceCharacterObjectList.Find( x => x.name == infoNode.character_id ).GetComponent<voiceAssetDownloader_object>().resetObjectStatus( infoNode.character_id );
            }
        }
        loadingObject.SetActive(false);
    }

    protected IEnumerator downloadAssetBundleListFunc( string loadAssetName, string loadAssetURL, string loadAssetMD5 )
    {
        assetDownloadQueue.Enqueue( loadAssetName );
        CommonFunc.DebugLOG( loadAssetName + "," + loadAssetURL );
        yield return StartCoroutine( AssetBundleManager.downloadAssetBundle( loadAssetName, loadAssetURL ) );

        // Deletes and refetches until the MD5 matches the server checksum. The queue entry stays
        // in place meanwhile, so a retrying download still counts against the concurrency limit.
        while ( !CommonFunc.compareMD5( loadAssetName, loadAssetMD5 ) )
        {
            File.Delete( CommonFunc.pathForDocumentsFile( loadAssetName ) );
            yield return StartCoroutine( AssetBundleManager.downloadAssetBundle( loadAssetName, loadAssetURL ) );
        }

        AssetBundleManager.Unload( loadAssetName );
        assetDownloadQueue.Dequeue();
    }

    protected IEnumerator downloadAssetBundleList( List<assetFileStruct> downloadList )
    {
        assetDownloadQueue = new Queue<string>();
        loadingObject.GetComponent<loading_core>().setActiveGauge( true );
        int downloadCount = 10;
        // systemMemorySize is in megabytes; 800 MB or less, or isLowMemory, cuts concurrency from
        // 10 to 2.
        if ( !( SystemInfo.systemMemorySize > 800 && !isLowMemory ) ) downloadCount = 2;
        for ( int i = 0; i < downloadList.Count; i++ )
        {
            // Any copy at the old documents path is removed first, whether or not the current path
            // already holds the file.
            if ( File.Exists( CommonFunc.OldPathForDocumentsFile( downloadList[i].name ) ) )
            {
                File.Delete( CommonFunc.OldPathForDocumentsFile( downloadList[i].name ) );
            }
            if ( File.Exists( CommonFunc.pathForDocumentsFile( downloadList[i].name ) ) )
            {
                FileInfo fileNode = new FileInfo( CommonFunc.pathForDocumentsFile( downloadList[i].name ) );
                CommonFunc.DebugLOG( "Found\n" +
                    "Name : " + fileNode.Name + "\n" +
                    "Size : " + fileNode.Length + "\n" +
                    "Path : " + CommonFunc.pathForDocumentsFile( downloadList[i].name ) + "\n" +
                    "Server checkSum : " + downloadList[i].checksum );
                if ( !CommonFunc.compareMD5( downloadList[i].name, downloadList[i].checksum ) )
                {
                    File.Delete( CommonFunc.pathForDocumentsFile( downloadList[i].name ) );
                    // Started without yield so downloads overlap; the wait loop below throttles
                    // them.
                    StartCoroutine( downloadAssetBundleListFunc( downloadList[i].name, downloadList[i].url, downloadList[i].checksum ) );
                }
                yield return null;
            }
            else
            {
                StartCoroutine( downloadAssetBundleListFunc( downloadList[i].name, downloadList[i].url, downloadList[i].checksum ) );
            }

            // The enqueue happens as soon as each download starts, and this check runs after
            // starting one, so at most downloadCount + 1 downloads run at once.
            while ( assetDownloadQueue.Count > downloadCount )
            {
                yield return new WaitForSeconds( 0.1f );
            }
            // The total grows by the in-flight count: with 20 files, at i = 4 with 3 still in
            // flight, the gauge shows 5 of 23, about 21.7%.
            loadingObject.GetComponent<loading_core>().setGauge( downloadList.Count + assetDownloadQueue.Count, i + 1 );
        }
        // Waits until every download has been verified.
        while ( assetDownloadQueue.Count > 0 )
        {
            yield return new WaitForEndOfFrame();
        }

        yield return null;

        GC.Collect();
        yield return null;
    }

    public void deleteVoiceAssetBundle( string characterID )
    {
        List<DirectoryInfo> directoryList = new List<DirectoryInfo>();
        directoryList.Add( new DirectoryInfo( CommonFunc.pathForDocumentsDirectory( "asset/voice/M_" + characterID ) ) );
        directoryList.Add( new DirectoryInfo( CommonFunc.pathForDocumentsDirectory( "asset/voice/T_" + characterID ) ) );
        directoryList.Add( new DirectoryInfo( CommonFunc.pathForDocumentsDirectory( "asset/voice/L_" + characterID ) ) );
        directoryList.Add( new DirectoryInfo( CommonFunc.pathForDocumentsDirectory( "asset/voice/V_" + characterID ) ) );
        foreach (var dirInfo in directoryList )
        {
            // Each directory is deleted recursively, and only if it exists.
            if ( dirInfo.Exists ) dirInfo.Delete( true );   
        }
        // The pack's bundles themselves (L_<id>_NN.unity3d, where the download saved them).
        foreach ( string file in Directory.GetFiles( CommonFunc.pathForDocumentsDirectory( string.Empty ), "L_" + characterID + "_*.unity3d" ) ) File.Delete( file );

        // Looks up the button by its GameObject name, the character id, after its files are gone.
        GameObject.Find( characterID ).GetComponent<voiceAssetDownloader_object>().resetObjectStatus( characterID );
    }
}
