/*
 * Drives the main menu scene. It has four animated panels, a shop that spends brains on barrels,
 * meat and TNT, reward ads and purchases that grant brains, and a rating prompt. Every inventory
 * change is written to DataManager and saved, then shown through UpdateShopPanelData, which only
 * refreshes while the shop panel is active. Panel changes run through a two-second coroutine that
 * sets _changingPanel, and the back key is ignored while that flag is set. Each ad method records
 * its placement id so the finish callback can report it to analytics.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Monetization;
using UnityEngine.Analytics;

[System.Serializable]
class PanelButtons
{
    /// <summary>
    /// Buttons of one menu panel. The _panelButtons entries share indices with _menuPanels.
    /// </summary>
    public Button[] thePanelButtons;
}


public class MenuManager : MonoBehaviour
{
    [Header("Paneles")]
    [SerializeField] private Animator[] _menuPanels;
    bool _changingPanel;

    [Header("Botones de los paneles")]
    [SerializeField] private PanelButtons[] _panelButtons;

    [Header("Variables de items")]
    [SerializeField] private Text[] _itemsTexts;

    [Header("Variables de Rewarded Ads")]
    [SerializeField] private bool testMode;
    [SerializeField] private GameObject _brainsGranted;
    [SerializeField] string _mainMenuAd;
    [SerializeField] string _mainShopAd;
    [SerializeField] string _brainShopAd;
    private string gameId = "YOUR_GAME_ID";
    /// <summary>
    /// Placement id of the ad being shown. AdFinished reads it for analytics and clears it.
    /// </summary>
    string _shownAdId;

    const string AndroidRatingURI = "market://details?id={0}";
    string url;

    [Header("Scene Change")]
    [SerializeField] private FadeScreenControl _fadeScreenControl;
    [SerializeField] private AudioManager _audioManager;

    private void Awake()
    {
        // The visit counter is incremented before the check, so the fade-in only runs when the
        // count is above 1 after incrementing.
        DataManager.Instance.mainMenuVisit = DataManager.Instance.mainMenuVisit + 1;

        if(DataManager.Instance.mainMenuVisit > 1)
        {
            _fadeScreenControl.ScreenFade(true);
            _audioManager.FadeTheMusic(false);
        }

        _brainsGranted.SetActive(false);
    }

    void Start()
    {
        // Time.timeScale persists across scene loads, so it is restored to 1 on entering the menu.
        // VSync is switched off so the 30 fps target takes effect.
        Time.timeScale = 1;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        ActiveMenuPanel(0);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Builds the store rating link by putting the application identifier in place of {0}.
        url = AndroidRatingURI.Replace("{0}", Application.identifier);

        // Monetization is only initialized where the platform supports it; otherwise the player is
        // warned that rewarded ads may not appear.
        if (Monetization.isSupported)
        {
            Monetization.Initialize(gameId, testMode);
        }
        else
        {
            MessagePopup.Instance.ShowMessage("it seems that Unity Monetization is not supported in your actual device. Maybe you can not see rewarded ads", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
        }
    }

    private void Update()
    {
        OnBackButtonPressed();
    }

    void OnBackButtonPressed()
    {
        // Escape is ignored during a panel change, so a second transition cannot start halfway
        // through the first.
        if (!_changingPanel)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Back-key routes: panel 0 asks before quitting, panel 2 returns to panel 1, and
                // panels 1 and 3 return to panel 0.
                if (_menuPanels[0].gameObject.activeSelf)
                {
                    MessagePopup.Instance.ShowMessage("Are you sure you want to quit the game?", 2, new MessagePopup.ButtonType[2] { MessagePopup.ButtonType.Yes, MessagePopup.ButtonType.No }, () =>
                    {
                        Application.Quit();
                    });
                }
                else if (_menuPanels[1].gameObject.activeSelf)
                {
                    ChangePanel(0);
                }
                else if (_menuPanels[2].gameObject.activeSelf)
                {
                    ChangePanel(1);
                }
                else if (_menuPanels[3].gameObject.activeSelf)
                {
                    ChangePanel(0);
                }
            }
        }
    }

    void ActiveMenuPanel(int panelIndex)
    {
        for (int a = 0; a < _menuPanels.Length; a++)
        {
            _menuPanels[a].gameObject.SetActive(false);
        }

        _menuPanels[panelIndex].gameObject.SetActive(true);
        // Called after switching, so the shop texts are refreshed whenever panel 1 becomes the
        // active one.
        UpdateShopPanelData(false, 0);
    }

    public void ChangePanel(int index)
    {
        StartCoroutine(ChangePanelRoutine(index));

        // Each index sends its own analytics event: 0 the main screen, 1 the soft-currency store,
        // 2 the premium store and 3 the help screen.
        if (index == 0)
        {
            AnalyticsEvent.ScreenVisit(ScreenName.Main);
        }
        else if (index == 1)
        {
            AnalyticsEvent.StoreOpened(StoreType.Soft);
        }
        else if (index == 2)
        {
            AnalyticsEvent.StoreOpened(StoreType.Premium);
        }
        else if (index == 3)
        {
            AnalyticsEvent.ScreenVisit("Help");
        }
    }

    IEnumerator ChangePanelRoutine(int panelIndex)
    {
        _changingPanel = true;
        int currentPanel = 0;

        // Finds the first active panel. If none is active, currentPanel stays 0.
        for (int a = 0; a < _menuPanels.Length; a++)
        {
            if (_menuPanels[a].gameObject.activeSelf)
            {
                currentPanel = a;
                break;
            }
        }

        for (int a = 0; a < _panelButtons[currentPanel].thePanelButtons.Length; a++)
        {
            _panelButtons[currentPanel].thePanelButtons[a].interactable = false;
        }

        // The old panel plays its "out" trigger for one second before the switch. The new panel's
        // buttons stay locked for another second, so a full change takes two seconds.
        _menuPanels[currentPanel].SetTrigger("out");
        yield return new WaitForSeconds(1);

        ActiveMenuPanel(panelIndex);

        for (int a = 0; a < _panelButtons[panelIndex].thePanelButtons.Length; a++)
        {
            _panelButtons[panelIndex].thePanelButtons[a].interactable = false;
        }

        yield return new WaitForSeconds(1);
        _changingPanel = false;

        for (int a = 0; a < _panelButtons[panelIndex].thePanelButtons.Length; a++)
        {
            _panelButtons[panelIndex].thePanelButtons[a].interactable = true;
        }
    }

    void UpdateShopPanelData(bool animate, int animateIndex)
    {
        if (_menuPanels[1].gameObject.activeSelf)
        {
            // Text slots: 0 brains, 1 meat, 2 barrels, 3 TNT. The animateIndex passed by the
            // callers matches these slots.
            _itemsTexts[0].text = DataManager.Instance.brains.ToString();
            _itemsTexts[1].text = DataManager.Instance.meat.ToString();
            _itemsTexts[2].text = DataManager.Instance.barrels.ToString();
            _itemsTexts[3].text = DataManager.Instance.tnt.ToString();

            if (animate)
            {
                // Restarts the current animation of the changed counter from its beginning, as
                // visual feedback.
                _itemsTexts[animateIndex].GetComponent<Animator>().Play(0, 0, 0);
            }
        }
    }

    public void StartNewGame()
    {
        StartCoroutine(StartGameRoutine());
    }

    IEnumerator StartGameRoutine()
    {
        // Same fade-and-load order as the in-game restart. The main panel's buttons are locked and
        // its "out" trigger plays during the 1.7 s wait.
        _fadeScreenControl.ScreenFade(false);
        _audioManager.FadeTheMusic(true);

        for (int a = 0; a < _panelButtons[0].thePanelButtons.Length; a++)
        {
            _panelButtons[0].thePanelButtons[a].interactable = false;
        }

        _menuPanels[0].SetTrigger("out");
        yield return new WaitForSeconds(1.7f);
        SceneManager.LoadSceneAsync(1);
    }

    //unity Ads
    public void ShowMainMenuAd()
    {
        MainMenuAd();
    }

    public void ShowMainShopAd()
    {
        MainShopAd();
    }

    public void ShowBrainShopAd()
    {
        BrainShopAd();
    }

    void MainMenuAd()
    {
        // If the placement is not ready, the player gets a popup and no ad is requested.
        if (!Monetization.IsReady(_mainMenuAd))
        {
            MessagePopup.Instance.ShowMessage("The reward ad is not ready yet. Please try later or use a Wifi connection.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
            return;
        }
        ShowAdCallbacks options = new ShowAdCallbacks();
        options.finishCallback = AdFinished;
        // The placement content is cast to ShowAdPlacementContent before being shown. AdFinished
        // receives the result through finishCallback.
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(_mainMenuAd) as ShowAdPlacementContent;
        ad.Show(options);
        _shownAdId = _mainMenuAd;
    }

    void MainShopAd()
    {
        if (!Monetization.IsReady(_mainShopAd))
        {
            MessagePopup.Instance.ShowMessage("The reward ad is not ready yet. Please try later or use a Wifi connection.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
            return;
        }
        ShowAdCallbacks options = new ShowAdCallbacks();
        options.finishCallback = AdFinished;
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(_mainShopAd) as ShowAdPlacementContent;
        ad.Show(options);
        _shownAdId = _mainShopAd;
    }

    void BrainShopAd()
    {
        if (!Monetization.IsReady(_brainShopAd))
        {
            MessagePopup.Instance.ShowMessage("The reward ad is not ready yet. Please try later or use a Wifi connection.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
            return;
        }
        ShowAdCallbacks options = new ShowAdCallbacks();
        options.finishCallback = AdFinished;
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(_brainShopAd) as ShowAdPlacementContent;
        ad.Show(options);
        _shownAdId = _brainShopAd;
    }

    void AdFinished(ShowResult result)
    {
        // Only a finished ad pays out: 25 brains, saved, with the shop counter animated and a
        // "+25" badge shown for 1.07 s. A skip or a failure only shows a message.
        if (result == ShowResult.Finished)
        {
            DataManager.Instance.brains = DataManager.Instance.brains + 25;
            DataManager.Instance.SaveData();
            UpdateShopPanelData(true, 0);
            _brainsGranted.SetActive(true);
            _brainsGranted.transform.Find("Text").GetComponent<Text>().text = "+25";
            StartCoroutine(InactiveBrainsGranted());

            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Reward", 25, "Brains", "Consumable");
            AnalyticsEvent.AdComplete(true, AdvertisingNetwork.Unity, _shownAdId);
        }
        else if (result == ShowResult.Skipped)
        {
            MessagePopup.Instance.ShowMessage("You skipped the reward video.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
            AnalyticsEvent.AdSkip(true, AdvertisingNetwork.Unity, _shownAdId);
        }
        else if (result == ShowResult.Failed)
        {
            MessagePopup.Instance.ShowMessage("The reward video could not be loaded.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
        }
        _shownAdId = null;
    }

    IEnumerator InactiveBrainsGranted()
    {
        yield return new WaitForSeconds(1.07f);
        _brainsGranted.SetActive(false);
    }

    //Iap colect
    public void GetBrains(int quantity)
    {
        // Adds any quantity, but only 100 and 500 are also reported as purchase transactions with
        // a price. For quantity 100, the badge reads "+100".
        DataManager.Instance.brains = DataManager.Instance.brains + quantity;
        DataManager.Instance.SaveData();
        UpdateShopPanelData(true, 0);
        _brainsGranted.SetActive(true);
        _brainsGranted.transform.Find("Text").GetComponent<Text>().text = "+" + quantity.ToString();
        StartCoroutine(InactiveBrainsGranted());

        AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Brain shop", quantity, "Brains", "Consumable");

        if (quantity == 100)
        {
            AnalyticsEvent.IAPTransaction("Brain shop", 0.99f, "get100brains", "Consumable");
        }
        else if(quantity == 500)
        {
            AnalyticsEvent.IAPTransaction("Brain shop", 1.99f, "get500brains", "Consumable");
        }
    }
    public void GetBrainsFailed()
    {
        MessagePopup.Instance.ShowMessage("The purchase of brains has failed.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
    }

    //Item shop
    public void BuyBarrels()
    {
        // The check uses >=, so exactly 10 brains buys one barrel and leaves 0. Meat costs 15 and
        // TNT 20 in the same way.
        if (DataManager.Instance.brains >= 10)
        {
            DataManager.Instance.barrels = DataManager.Instance.barrels + 1;
            DataManager.Instance.brains = DataManager.Instance.brains - 10;
            DataManager.Instance.SaveData();
            UpdateShopPanelData(true, 2);

            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Main shop", 1, "Barrel", "Consumable");
            AnalyticsEvent.ItemSpent(AcquisitionType.Soft, "Main shop", 10, "Brains", "Consumable");
        }
        else
        {
            MessagePopup.Instance.ShowMessage("You need at least 10 Brains to buy this item.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
        }
    }

    public void BuyMeat()
    {
        if (DataManager.Instance.brains >= 15)
        {
            DataManager.Instance.meat = DataManager.Instance.meat + 1;
            DataManager.Instance.brains = DataManager.Instance.brains - 15;
            DataManager.Instance.SaveData();
            UpdateShopPanelData(true, 1);

            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Main shop", 1, "Meat", "Consumable");
            AnalyticsEvent.ItemSpent(AcquisitionType.Soft, "Main shop", 15, "Brains", "Consumable");
        }
        else
        {
            MessagePopup.Instance.ShowMessage("You need at least 15 Brains to buy this item.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
        }
    }

    public void BuyTnt()
    {
        if (DataManager.Instance.brains >= 20)
        {
            DataManager.Instance.tnt = DataManager.Instance.tnt + 1;
            DataManager.Instance.brains = DataManager.Instance.brains - 20;
            DataManager.Instance.SaveData();
            UpdateShopPanelData(true, 3);

            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Main shop", 1, "Tnt", "Consumable");
            AnalyticsEvent.ItemSpent(AcquisitionType.Soft, "Main shop", 20, "Brains", "Consumable");
        }
        else
        {
            MessagePopup.Instance.ShowMessage("You need at least 20 Brains to buy this item.", 1,
                new MessagePopup.ButtonType[1] { MessagePopup.ButtonType.Ok });
        }
    }

    // Help
    public void RateHorrorCity()
    {
        MessagePopup.Instance.ShowMessage("Do you want to rate your experience with Horror City Zombie Smasher?", 2,
            new MessagePopup.ButtonType[2] { MessagePopup.ButtonType.Yes, MessagePopup.ButtonType.No }, () =>
            {
                // The url is only built in Start. If it is null or empty, nothing is opened and a
                // warning is logged instead.
                if (!string.IsNullOrEmpty(url))
                {
                    Application.OpenURL(url);
                }
                else
                {
                    Debug.LogWarning("Unable to open URL, invalid OS");
                }
            });
    }

}
