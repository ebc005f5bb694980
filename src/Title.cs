/*
 * Runs the startup version check and asset preload before the Login scene. Awake touches the
 * AccountManager and ApplicationFlowManager singletons and posts a version check. On success the
 * callback stores server settings and asset versions, and CheckUpdate then leads to
 * OnVersionCheckSuccess. LoadingAssetData builds a list of bundle downloads and fetches them one
 * at a time; each download reports through UpdateProgressive, which starts the next one on
 * completion and loads Login after the last. DownloadingAction runs alongside and advances a slow
 * fake progress value, so the bar keeps moving between real reports.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Title : MonoBehaviour
{
    // Use this for initialization
	void Awake ()
    {
        AccountManager aInstance = AccountManager.Instance;
        ApplicationFlowManager appFlow = ApplicationFlowManager.Instance;

        CheckVersion();
	}

    [SerializeField]
    private string Url;
    [SerializeField]
    private InputField UrlText;

    [SerializeField]
    private List<string> AssetNames;
    [SerializeField]
    private List<int> AssetVersions;

    /// <summary>
    /// Every (bundle name, version) pair to download, in download order; CurAssetC indexes into it.
    /// </summary>
    private List<KeyValuePair<string, int>> preloadAssetBundles;

    [SerializeField]
    private Text ButtonText;
    [SerializeField]
    private LoadingProgress progressBar;
    [SerializeField]
    private Text TotalAssetCount;
    [SerializeField]
    private Text CurAssetCount;

    #region LOADING_ASSET_VARIABLE
    /// <summary>
    /// CurAssetC counts finished downloads; IsLoadingEnd sends LoadingAssetData straight to the
    /// Login scene.
    /// </summary>
    private int CurAssetC = 0;
    private int TotalAssetC = 0;
    private bool IsLoadingEnd = false;

    /// <summary>
    /// realProgress is the percent from actual downloads and fakeProgress is the timed estimate;
    /// the bar shows whichever is ahead.
    /// </summary>
    private int realProgress = 0;
    private float fakeProgress = 0.0f;

    #endregion
    public void CheckVersion()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("version", "1.6");
        parameters.Add("platform", "android");

        WWWManager.Instance.RequestPost(WWWManager.URL_VERSION, parameters, CheckVersionCallback, 2);
    }

    private void CheckVersionCallback(JsonData data)
    {
        // The code field selects success, a forced update notice, or an error message taken from
        // code_msg.
        int iRes = (int)data["code"];

        if(iRes == WWWResult.SUCCESS)
        {
            JsonData ret = data["data"];
            AccountManager.Instance.ver = (string)ret["version"];
            AccountManager.Instance.resourceUrl = (string)ret["resourceStorage"];
            BonusManager.Instance.facebookConnectReward = ResponseUtil.IntOrLongToLong(ret["facebookConnectReward"]["value"]);

            JsonData versionInfo = ret["assetVersion"];
            // Each key and its value are copied into assetVer, which LoadingAssetData later
            // queries by asset name.
            foreach (string key in versionInfo.Keys)
            {
                AccountManager.Instance.assetVer.Add(key, versionInfo[key]);
            }

            // Redirects happen only when the response carries these keys.
            if (ret.Keys.Contains("gameServerAddress"))
            {
                WWWManager.Instance.RedirectGameServer(((string)ret["gameServerAddress"]));
            }

            if (ret.Keys.Contains("winNoticeServer"))
            {
                WWWManager.Instance.RedirectSocketServer(((string)ret["winNoticeServer"]));
            }

            StartCoroutine(CheckUpdate());
        }
        else if(iRes == WWWResult.NEW_VERSION)
        {
            // This branch shows only the dialog and does not continue to asset loading.
            PopupManager.Instance.PopupMessageDialog("There is a newer version available for update.",
                    "OK",
                    () =>
                    {
                        PopUp_Besocial.Rate();
                    },
                        null,
                        null
                    );
        }
        else
        {
            OnVersionCheckFail((string)data["code_msg"]);
        }
    }
    
    private IEnumerator CheckUpdate()
    {
        WWW www = new WWW("https://play.google.com/store/apps/details?id=com.ralrania.ssl");
        yield return www;

        if (www.error == null)
        {
            string ver = null;
            if (!string.IsNullOrEmpty(ver))
            {
                System.Version local_version = new System.Version("1.6.9999");
                System.Version store_version = new System.Version(ver);

                if (local_version.CompareTo(store_version) < 0)
                {
                    PopupManager.Instance.PopupMessageDialog("There is a newer version available for update.",
                            "UPDATE",
                            () =>
                            {
                                PopUp_Besocial.Rate();
                            },
                                "LATER",
                                ()=>
                                {
                                    OnVersionCheckSuccess();
                                }
                            );

                    yield break;
                }
            }
        }

        OnVersionCheckSuccess();
    }

    protected virtual void OnVersionCheckSuccess()
    {
        // With more than one scene in the build, downloads are skipped and LoadingAssetData loads
        // Login at once.
        if (SceneManager.sceneCountInBuildSettings > 1)
        {
            IsLoadingEnd = true;
        }

        LoadingAssetData();
    }

    protected virtual void OnVersionCheckFail(string error)
    {
        PopupManager.Instance.PopupMessage(error);
    }

    public void LoadingAssetData()
    {
        if (!IsLoadingEnd)
        {
            preloadAssetBundles = new List<KeyValuePair<string, int>>();
            // Every known version of each listed asset is queued; a name with no versions adds
            // nothing.
            for (int i = 0; i < AssetNames.Count; ++i)
            {
                int[] vers = AccountManager.Instance.assetVer.AllVersions(AssetNames[i]);
                
                if (vers != null)
                {
                    for (int j = 0; j < vers.Length; ++j)
                    {
                        preloadAssetBundles.Add(new KeyValuePair<string, int>(AssetNames[i], vers[j]));
                    }
                }
            }


            TotalAssetC = preloadAssetBundles.Count;
            TotalAssetCount.text = TotalAssetC.ToString();

            AssetBundleLoader.assetSaveUrl = AccountManager.Instance.resourceUrl;

            // With no bundles to download, loading ends at once and the Login scene loads.
            if (TotalAssetC == 0)
            {
                IsLoadingEnd = true;
                LoadingAssetData();
                return;
            }

            // The first download starts at CurAssetC, which is 0 on the first call.
            KeyValuePair<string, int> info = preloadAssetBundles[CurAssetC];

            string name = info.Key;
            int version = info.Value;

            StartCoroutine(AssetBundleLoader.downLoadAssetBundle(AssetBundleLoader.assetSaveUrl + AssetBundleLoader.GetBundlePath(ASSETBUNDLE_PATH_TYPE.DEFAULT, name, version), version,UpdateProgressive));

            // The fake progress ticker starts with the first download.
            StartCoroutine(DownloadingAction());
        }
        else
        {
            SingletonPattern.Singleton<SceneLoader>.Instance.LoadSceneDirect("Login");
        }
    }

    public void ClearAssets()
    {
        AssetBundleLoader.ClearAsset();
    }

    public void UpdateProgressive(int _prog, bool _complete)
    {
        if (progressBar != null)
        {
            // Overall percent is the current bundle's fraction plus finished bundles, divided by
            // the total. With 4 bundles, 1 done and the second at 50, (0.5 + 1) × 100 / 4 = 37.5,
            // which is stored as 37.
            realProgress = (int)(((_prog / 100.0f) + CurAssetC) * 100 / TotalAssetC);
            // Real progress is shown only when it is ahead of the fake value.
            if (realProgress > fakeProgress)
            {
                progressBar.UpdateProgress(realProgress);
            }
        }

        if (_complete)
        {

            CurAssetC++;


            if (CurAssetCount != null)
                CurAssetCount.text = CurAssetC.ToString();
            // Downloads run one after another: the next starts only when the previous one reports
            // completion.
            if (CurAssetC < TotalAssetC)
            {
                KeyValuePair<string, int> info = preloadAssetBundles[CurAssetC];

                string name = info.Key;
                int version = info.Value;

                StartCoroutine(AssetBundleLoader.downLoadAssetBundle(AssetBundleLoader.assetSaveUrl + AssetBundleLoader.GetBundlePath(ASSETBUNDLE_PATH_TYPE.DEFAULT, name, version), version, UpdateProgressive));
            }
            else
            {
                IsLoadingEnd = true;
                // IsLoadingEnd is set first, so this call loads the Login scene instead of
                // rebuilding the list.
                LoadingAssetData();
                if (ButtonText != null)
                    ButtonText.text = "TOUCH THE SCREEN";
            }
        }
    }

    private IEnumerator DownloadingAction()
    {
        float UpdateTerm = 1.0f;
        float pps = 0.8f;
        while (true)
        {
            // Each second adds 0.8 points, so without real progress the bar takes 125 seconds to
            // reach 100.
            yield return new WaitForSeconds(UpdateTerm);

            fakeProgress += pps;

            if (fakeProgress >= 100)
            {
                progressBar.UpdateProgress(100);
                yield break;
            }

            // Real progress ahead of the estimate pulls fakeProgress up, and the estimate
            // continues from there.
            if (realProgress > fakeProgress)
            {
                fakeProgress = realProgress;
            }


            progressBar.UpdateProgress(fakeProgress);
        }
    }
    
    private bool quitWaiting = false;

    private void Update()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            // On Android the back key must be pressed twice within 3 seconds to quit; the first
            // press only arms quitWaiting.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                if (quitWaiting)
                {
                    Application.Quit();
                    return;
                }

                quitWaiting = true;
                StartCoroutine(QuitWait());
            }
        }
    }

    private IEnumerator QuitWait()
    {
        // Disarms the quit after 3 seconds.
        yield return new WaitForSeconds(3.0f);

        quitWaiting = false;
    }
}
