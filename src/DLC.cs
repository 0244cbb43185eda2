/*
 * Downloads an asset bundle once on Awake, or reuses Unity's cached copy for the same URL and
 * version. It then hands out assets from that bundle asynchronously through callbacks. GetAsset
 * only works after the download has finished and the bundle has been stored.
 */
using UnityEngine;
using System.Collections;
using System;

public class DLC : MonoBehaviour {
    public delegate void OnDownloadComplete();

	public string BundleURL;
	public int version;

	private AssetBundle bundle;

    private WWW www;

    public OnDownloadComplete onDownloaded;
    
	// Use this for initialization
	void Awake () {
		// Keeps the loader and its bundle alive across scene loads.
		DontDestroyOnLoad (this);
		StartCoroutine ("GetDLC");
	}
	
	IEnumerator GetDLC () {
		while (!Caching.ready) {
			yield return null;
		}

        www = WWW.LoadFromCacheOrDownload (BundleURL, version);
        yield return www;
        if (www.error != null) {
            www.Dispose ();
            throw new Exception ("WWW download had an error:" + www.error);
        }

        bundle = www.assetBundle;
        www.Dispose ();
	}

    /// <summary>
    /// The name and callback arrive packed in one array because StartCoroutine by name passes a
    /// single argument. The callback runs only when the bundle holds the asset; otherwise an error
    /// is logged and the callback is never called.
    /// </summary>
    IEnumerator GetAssetRoutine ( object[] param ) {
        string assetName = ( string )param[0];
        Action<object> callback = ( Action<object> )param[1];

        if ( bundle != null && bundle.Contains ( assetName ) ) {
            AssetBundleRequest request = bundle.LoadAssetAsync ( assetName );
            yield return request;
            callback ( request.asset );
        } else {
            Debug.LogError ( assetName + " not found in the DLC" );
        }
    }    
    
    public void GetAsset ( string assetName, Action<object> callback ) {
        if (bundle == null) {
            Debug.LogError("DLC Not Available"); 
            return;
        }
        object[] param = new object[ 2 ];
        param[0] = assetName;
        param[1] = callback;
        StartCoroutine ( "GetAssetRoutine", param );
    }
}
