using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public static class AssetBundleLoader 
{
	public static string assetSaveUrl;
	static Dictionary<string, AssetBundleRef> dicAssetBundleRefs;
	private static AssetBundleLoaderObj Loadobject;

	public static int s_EmblemAssetVersion;

	static AssetBundleLoader ()
	{
		assetSaveUrl = string.Empty;
		assetSaveUrl = SingletonPattern.Singleton<AccountManager>.Instance.resourceUrl;
		dicAssetBundleRefs = new Dictionary<string, AssetBundleRef>();

	}

	public static AssetBundleRef getAssetBundle(string bundleName, int version)
	{
		// The key is the base URL, the bundle name and the version text, e.g. base "x/", name "a",
		// version 3 gives "x/a3"; with version -1 no number is appended.
		string url = assetSaveUrl + bundleName;
		if (version != -1)
		{
			url = assetSaveUrl + bundleName + version.ToString();         
		}
		
		AssetBundleRef assetbundleRef = null;
		if (dicAssetBundleRefs.TryGetValue(url, out assetbundleRef))
		{
			return assetbundleRef;
		}
		else
		{       
			return null;
		}
	}

	public static AssetBundleLoaderObj LoadObj
	{
		get{ return Loadobject; }
	}

	public static IEnumerator downLoadAssetBundle(string url, int version, System.Action<int, bool> progress = null)
	{
		string keyName = url;
		if (version != -1) {
			keyName = url + version.ToString ();
		}
		// A bundle already held under this key is not downloaded again; progress is reported as
		// 100 and complete.
		if (dicAssetBundleRefs.ContainsKey (keyName)) {
			if (progress != null)
				progress.Invoke (100, true);
			yield return null;
		} else {
			if( Caching.IsVersionCached (url, version) ) {  // 캐싱이된 상태이면 사용타임을 갱신해준다.
				Caching.MarkAsUsed(url, version);			// 이것을 써둬야 캐쉬 delete 명령시 날아가지 않는다.
			}

			using ( WWW www = WWW.LoadFromCacheOrDownload(url, version)) {
				yield return www;
                                              
				float _progress = 0f;
				if (www.isDone) {
					if (www.assetBundle != null) {
						// If the same key was stored while this request was pending, keep the stored one.
						if (dicAssetBundleRefs.ContainsKey (keyName)) {
							// Unload(false) drops the duplicate bundle just loaded but leaves any
							// objects already taken from it.
							www.assetBundle.Unload(false);
						} else {
							AssetBundleRef abRef = new AssetBundleRef(url,version);
							abRef.assetBundle = www.assetBundle;
							dicAssetBundleRefs.Add(keyName,abRef);
						}
						_progress = 100f;
					}
				}
				else {
					// This branch reports partial progress, e.g. 0.42 becomes 42, scaled to 0–100.
					_progress = (float)www.progress * 100f;
				}
				if (progress != null) 
					progress.Invoke((int)_progress, www.isDone);
			}

		}
	}

	public static void unLoad(string url, int version, bool allObjects)
	{
		// The key always ends in the version text, including -1, so it matches only keys stored
		// with that exact suffix.
		string uri = url + version.ToString();
		AssetBundleRef assetbundleRef = null;
		if (dicAssetBundleRefs.TryGetValue(uri, out assetbundleRef))
		{
			assetbundleRef.assetBundle.Unload(allObjects);
			assetbundleRef.assetBundle = null;
			dicAssetBundleRefs.Remove(uri);
		}
	}

	/// <summary>
	/// Example: ASSET_COMMON, version 5, name "Hero" gives "AssetBundle/Common/Ver5/Android/hero".
	/// The emblem branch for the prefixed resource URL returns a fixed path without the bundle
	/// name.
	/// </summary>
	public static string GetBundlePath (ASSETBUNDLE_PATH_TYPE _aType, string _bundleName, int _ver)
	{
		string resultPath = string.Empty;
		switch (_aType) {
			case ASSETBUNDLE_PATH_TYPE.ASSET_EMBLEMS:
				if (SingletonPattern.Singleton<AccountManager>.Instance.resourceUrl.StartsWith ("http://192.168.0.")) {
					resultPath = "AssetBundle/Emblem";
					resultPath += "/Android/emblems";
					return resultPath;
				}
				resultPath = "AssetBundle/Emblem/Ver" + _ver;
				break;
			case ASSETBUNDLE_PATH_TYPE.DEFAULT:
			case ASSETBUNDLE_PATH_TYPE.ASSET_COMMON:
				if (SingletonPattern.Singleton<AccountManager>.Instance.resourceUrl.StartsWith ("http://192.168.0."))
					resultPath = "AssetBundle/Common";
				else
					resultPath = "AssetBundle/Common/Ver" + _ver;
				break;
		}
		resultPath += "/Android/" + _bundleName.ToLower ();

		return resultPath;
	}

	public static bool IsNewSlot(string url, int version)
	{
		// Returns true when this URL and version are already in Unity's cache.
		return Caching.IsVersionCached (url, version);
	}

	public static void ClearAsset()
	{
		Caching.CleanCache ();
	}

}
							
public class AssetBundleLoaderObj : MonoBehaviour
{
	List<string> DownLoadingSlotNames = new List<string>();
	List<AssetCallBackClass> DownLoadingCallBacks = new List<AssetCallBackClass>();
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void DownLoadSlot(string url, int version, string slotName, System.Action<int> buttonprog)
	{
		AssetCallBackClass a = new AssetCallBackClass();
		a.SlotName = slotName;
		a.ButtonProg = buttonprog;
		
		// The slot name is appended to the URL, so the stored key is url + slotName + version.
		StartCoroutine(AssetBundleLoader.downLoadAssetBundle(url+slotName, version, a.Callback));
		DownLoadingCallBacks.Add (a);
	}

	public AssetCallBackClass GetDownLoadingCallBack(string _slotName)
	{
		// Returns the first entry with a matching slot name, or null when there is none.
		for( int i = 0; i < DownLoadingCallBacks.Count; i ++) {
			if(_slotName == DownLoadingCallBacks[i].SlotName) {
				return DownLoadingCallBacks[i];
			}
		}
		return null;
	}

}

public class AssetCallBackClass
{
    public string SlotName { get; set; }
    int progress;
    public Action<int> ButtonProg;
    
    public int GetProgrees
    {
        get { return progress; }
    }

    /// <summary>
    /// Receives progress from downLoadAssetBundle; the completion flag is not used here.
    /// </summary>
    public void Callback(int _prog, bool _complete)
    {
        progress = _prog;
        if (ButtonProg != null)
            ButtonProg.Invoke (_prog);
    }
}
