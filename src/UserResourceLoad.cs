using UnityEngine;
using System.Collections.Generic;
using SingletonPattern;
using System.IO;

public class UserResourceLoad : MonoBehaviour {
    static string[] bundleName = new string[]{ "resource_common","resource_lobby", "resource_slotmachine" };

    public static GameObject PrefabLoad(string path, string name)
    {
        GameObject tempPrefab = Resources.Load(path + name) as GameObject;
#if ASSETBUNDLE
        if (tempPrefab == null)
        {
            KeyValuePair<string, int> assetVersion = AccountManager.Instance.assetVer.AssetVersion(path, name);

            if (!assetVersion.Equals(default(KeyValuePair<string, int>)))
            {
                string assetBundleName = assetVersion.Key;
                int assetBundleVersion = assetVersion.Value;
                string tempUrl = AssetBundleLoader.GetBundlePath(ASSETBUNDLE_PATH_TYPE.DEFAULT, assetBundleName, assetBundleVersion);
                AssetBundleRef tempBundle = AssetBundleLoader.getAssetBundle(tempUrl, assetBundleVersion);
                if (tempBundle != null && tempBundle.assetBundle.Contains(name))
                {
                    return tempBundle.assetBundle.LoadAsset(name, typeof(GameObject)) as GameObject;
                }
            }
            else
            {
                foreach (string bundle in bundleName)
                {
                    int version = AccountManager.Instance.assetVer.SceneVersion(bundle);
                    if (version > 0)
                    {
                        string tempUrl = AssetBundleLoader.GetBundlePath(ASSETBUNDLE_PATH_TYPE.DEFAULT, bundle, version);
                        AssetBundleRef tempBundle = AssetBundleLoader.getAssetBundle(tempUrl, version);
                        if (tempBundle != null && tempBundle.assetBundle.Contains(name))
                        {
                            return tempBundle.assetBundle.LoadAsset(name, typeof(GameObject)) as GameObject;
                        }
                    }
                }
            }
        }
#endif
        return tempPrefab;
    }

	public static Sprite AssetSpriteLoad(ASSETBUNDLE_PATH_TYPE _assetType, string _assetName, string _spriteName)
	{
		Sprite sprite = Resources.Load<Sprite>(Path.GetFileNameWithoutExtension(_spriteName));
#if ASSETBUNDLE
		if (sprite == null)
		{
			int version = AccountManager.Instance.assetVer.AssetVersionFrom(_assetName, _spriteName);
			string tempUrl = AssetBundleLoader.GetBundlePath(_assetType, _assetName, version);
			AssetBundleRef tempBundle = AssetBundleLoader.getAssetBundle(tempUrl, version);

			if (tempBundle != null)
			{
				Texture2D tempTex = tempBundle.assetBundle.LoadAsset(_spriteName, typeof(Texture2D)) as Texture2D;
				if( tempTex != null)
				{
					sprite = Sprite.Create(tempTex, new Rect(0.0f, 0.0f, tempTex.width, tempTex.height), new Vector2(0.5f, 0.5f));
				}
			}
		}
#endif
		return sprite;
	}

}
