/*
 * Drives a test panel for asset bundles. Text fields give a base URL, bundle name, asset name and
 * version, and buttons download a bundle, instantiate a prefab from it, open a scene or wipe the
 * cache. Empty input fields fall back to their placeholder text, so the panel works with no
 * typing. Loading from a bundle needs the same URL and version used when downloading, since both
 * lookups are keyed on that pair.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
namespace TELVINIX
{
    public class AssetBundleBt : MonoBehaviour
    {

        [SerializeField]
        private InputField url;
        [SerializeField]
        private Text version;

        [SerializeField]
        private InputField bundleName;

        [SerializeField]
        private InputField assetName;

        [SerializeField]
        private Text progressText;

        private AssetBundleRef loadedAsset;

        public void AssetBundleDownload()
        {
            string url = getUrlString();
            int version = getVersion();

            // Progress arrives through AssetDownLoadProgress while the coroutine runs on this
            // component.
            StartCoroutine(AssetBundleLoader.downLoadAssetBundle(url, version, AssetDownLoadProgress));
        }

        // 확인
        public void AssetBundleGetAsset()
        {
            loadedAsset = AssetBundleLoader.getAssetBundle(getUrlString(), getVersion());

            if (loadedAsset != null)
            {
                GameObject tempAsset = Instantiate(loadedAsset.assetBundle.LoadAsset(getAssetName(), typeof(GameObject))) as GameObject;
            }

        }
        public void AssetBundleGetSceneAsset()
        {
            loadedAsset = AssetBundleLoader.getAssetBundle(getUrlString(), getVersion());

            if (loadedAsset != null)
            {
                // The scene loads by asset name only after a bundle is found for this URL and
                // version.
                SceneManager.LoadScene(getAssetName());
            }
        }
        public void AssetDownLoadProgress(int _prg, bool _complete)
        {
            progressText.text = _prg.ToString();
        }

        // 캐시 모두 비우기
        public void ClearAssets()
        {
            Caching.CleanCache();
        }

        private string getUrlString()
        {
            if (url.text.Length > 0)
            {
                // The bundle name is appended directly, so the base must end with its own
                // separator: "base/" plus "level1" gives "base/level1".
                return url.text + getBundleName();
            }
            else
            {
                return url.placeholder.GetComponent<Text>().text + getBundleName();
            }
        }

        private string getBundleName()
        {
            if (bundleName.text.Length > 0)
            {
                return bundleName.text;
            }
            else
            {

                return bundleName.placeholder.GetComponent<Text>().text;
            }

        }

        private int getVersion()
        {

            if (version.text.Length > 0)
            {
                // Non-numeric text throws; an empty field gives version 1, and this Text has no
                // placeholder fallback.
                return int.Parse(version.text);
            }
            else
            {
                return 1;
            }
        }

        private string getAssetName()
        {
            if (assetName.text.Length > 0)
            {
                return assetName.text;
            }
            else
            {
                return assetName.placeholder.GetComponent<Text>().text;
            }
        }


    }

}
