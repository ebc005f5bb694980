using UnityEngine;

/// <summary>
/// A downloaded asset bundle kept by AssetBundleLoader under its url and version.
/// </summary>
public class AssetBundleRef
{
    public AssetBundle assetBundle = null;
    public string url;
    public int version;

    public AssetBundleRef(string url, int version)
    {
        this.url = url;
        this.version = version;
    }
}
