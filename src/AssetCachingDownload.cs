using UnityEngine;
using System.Collections;
using System;

public class AssetCachingDownload : MonoBehaviour {
	public string BundleURL;
	public int version;

	void Update() {
		
	}

	void Start() {
		StartCoroutine(DownloadAndCache());
	}

	IEnumerator DownloadAndCache() {
		// The cache has to be ready before LoadFromCacheOrDownload can be used.
		while(!Caching.ready) {
			yield return null;
		}

		// WWW 객체를 만들 때 회선의 속도와 파일 크기에 따라 여기서 딜레이가 걸린다.
		using(WWW www = WWW.LoadFromCacheOrDownload(BundleURL, version)){
			yield return www;
			// A failed download throws inside the coroutine, which ends it.
			if(www.error != null) {
				throw new Exception("WWW 다운로드에 에러가 생겼습니다.:" + www.error);
			}
		}
	}
}
