/*
 * Runs a three-tab help popup for a slot machine: pay table, paylines, and how to play. Initialize
 * and Refresh pass the machine to each tab's panel, but only when a GameScene is found on the
 * "Controller" object. The Show methods keep exactly one of the three panel objects active, and
 * the tab handlers call them. Disabling the popup, including through CloseButtonClicked, returns
 * it to the pay table tab and scrolls every content group back to the top.
 */
using UnityEngine;

public class PayTablePopup : MonoBehaviour
{
    #region 멤버변수
    [SerializeField]
    private GameObject payTablePanelObject;
    [SerializeField]
    private GameObject paylinesPanelObject;
    [SerializeField]
    private GameObject howtoPlayPanelObject;
    [SerializeField]
    private Transform[] contentGroup;
    /// <summary>
    /// Becomes true after the first Initialize and is not reset by any method in this class.
    /// IsInitialized reports it.
    /// </summary>
    private bool initialized;
    #endregion
    #region 프로퍼티
    #endregion
    #region 델리게이트
    #endregion
    #region 메서드
    public bool IsInitialized()
    {
        return initialized;
    }

    public void Initialize(SlotMachine _slotMachine)
    {
        Refresh(_slotMachine);

        initialized = true;
    }

    private void OnDisable()
    {
        // This switches to the pay table panel and marks its tab button in the same step, so the
        // next showing opens on the first tab with matching tab state. The TabButtonGroup
        // component and the PayTableTabButton child must exist.
        payTableTabButtonClicked();

        TabButtonGroup group = GetComponent<TabButtonGroup>();

        ToggleButton tab_Paytable_btn = transform.FindChild("PayTableTabButton").GetComponent<ToggleButton>();

        group.ToggleButton(tab_Paytable_btn);

        if (contentGroup != null) {
            
			foreach (Transform content in contentGroup)
			{
				if (content != null) {
					// Only y is reset to 0, which returns each scroll content to its top. x is
					// kept, and null entries in the array are skipped.
					content.localPosition = new Vector2(content.localPosition.x, 0);
				}
			}
        }
    }

    public void Refresh(SlotMachine _slotMachine)
    {
        GameScene gameScene = GetGameScene();
        // Without a Controller object carrying GameScene, nothing is refreshed. Each panel object
        // that is unset or lacks its panel component is skipped on its own.
        if (gameScene)
        {
            if (payTablePanelObject)
            {
                PayTablePanel payTablePanel = payTablePanelObject.GetComponent<PayTablePanel>();
                if (payTablePanel)
                {
                    payTablePanel.Refresh(_slotMachine);
                }
            }

            if (paylinesPanelObject)
            {
                PaylinesPanel paylinesPanel = paylinesPanelObject.GetComponent<PaylinesPanel>();
                if (paylinesPanel)
                {
                    paylinesPanel.Refresh(_slotMachine);
                }
            }

            if (howtoPlayPanelObject)
            {
                HowtoPlayPanel howtoPlayPanel = howtoPlayPanelObject.GetComponent<HowtoPlayPanel>();
                if (howtoPlayPanel)
                {
                    howtoPlayPanel.Refresh(_slotMachine);
                }
            }
        }
    }

    private void ShowPayTablePanel()
    {
        if (payTablePanelObject)
        {
            payTablePanelObject.SetActive(true);
        }

        if (paylinesPanelObject)
        {
            paylinesPanelObject.SetActive(false);
        }

        if (howtoPlayPanelObject)
        {
            howtoPlayPanelObject.SetActive(false);
        }
    }

    private void ShowPaylinesPanel()
    {
        if (payTablePanelObject)
        {
            payTablePanelObject.SetActive(false);
        }

        if (paylinesPanelObject)
        {
            paylinesPanelObject.SetActive(true);
        }

        if (howtoPlayPanelObject)
        {
            howtoPlayPanelObject.SetActive(false);
        }
    }

    private void ShowHowtoPlayPanel()
    {
        if (payTablePanelObject)
        {
            payTablePanelObject.SetActive(false);
        }

        if (paylinesPanelObject)
        {
            paylinesPanelObject.SetActive(false);
        }

        if (howtoPlayPanelObject)
        {
            howtoPlayPanelObject.SetActive(true);
        }
    }

    private GameScene GetGameScene()
    {
        // Find returns null when no "Controller" object exists, and null is returned then.
        GameObject controller = GameObject.Find("Controller");
        return controller ? controller.GetComponent<GameScene>() : null;
    }
    #endregion
    #region 유니티
    void Awake()
    {

    }

    void Start()
    {

        // Start runs once, so only the first showing is set up here. Later showings rely on
        // OnDisable having reset the tab.
        ShowPayTablePanel();
    }
    #endregion
    #region 이벤트핸들러
    public void CloseButtonClicked()
    {
        gameObject.SetActive(false);
    }
    public void payTableTabButtonClicked()
    {
        ShowPayTablePanel();
    }
    public void howToPlayTabButtonClicked()
    {
        ShowHowtoPlayPanel();
    }
    public void paylinesTabButtonClicked()
    {
        ShowPaylinesPanel();
    }
    #endregion

}
