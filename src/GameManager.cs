using System;
using System.Collections.Generic;
using UnityEngine;

// Scene wiring (public fields):
//   GameView        - the game view (GameViewScript; its _scoreCardScript is the score card).
//   MenuController  - the home menu (HomeMenuController).
//   Gacha           - the gacha screen (GachaMenuController).
//   CharacterSelect - the character select screen (IndySelectMenuController).
//   CoinShop        - the coin shop screen (CoinShopScript).
//   Credits         - the credits screen (CreditsScreenScript).
//   LanguageList    - the language list screen; LanguageButtons are its entries, one per
//                     LocalizationManager.LanguagesNamesList() entry, in that order.
//   LoadingScreen   - shown while the game boots, hidden when the home menu shows.
//   CurrencyDisplay - the coin counter (BitmapDigitDisplay).
// Buttons: open coin shop -> OpenCoinShop.
/// <summary>
/// The scene's controller: boots the game in Start (session counts, localization, achievements,
/// backend, ads and social), then moves between the home menu, the run and the other screens, and
/// keeps the coins, the score and the save.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    /// <summary>
    /// Reset when the player asks to replay the tutorial.
    /// </summary>
    public static int AutoReplayTutoPopupCounter;

    public event Action OnCoinShopOpened;
    public event Action OnCoinShopClosed;

    public GameViewScript GameView;
    public HomeMenuController MenuController;
    public GachaMenuController Gacha;
    public IndySelectMenuController CharacterSelect;
    public CoinShopScript CoinShop;
    public CreditsScreenScript Credits;
    public GameObject LanguageList;
    public LanguageSelector[] LanguageButtons;
    public GameObject LoadingScreen;
    public BitmapDigitDisplay CurrencyDisplay;

    public bool TutorialModeIsOn { get; set; }

    private bool _continuedThisRun;

    /// <summary>
    /// One continue per run.
    /// </summary>
    public bool IsContinueAvailable
    {
        get { return !_continuedThisRun; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
        if (registry.LastGameStart.Date != DateTime.Now.Date)
        {
            registry.PlayDayCount++;
            registry.SessionCountThisDay = 0;
        }
        registry.SessionCountTotal++;
        registry.SessionCountThisDay++;
        registry.LastPlayIdxInSession = 0;
        registry.LastGameStart = DateTime.Now;
        if (registry.LastPlayedVersion != HyperCubeSettings.Instance.GameVersion)
        {
            registry.LastPlayedVersion = HyperCubeSettings.Instance.GameVersion;
            registry.VersionInstallDate = DateTime.Now;
        }
        LocalRegistryManager.SaveLocalRegistry();

        TutorialModeIsOn = !GetCurrentSave().GameSave.WasTutorialPlayed;
        // The loading screen shows a title that the home menu keeps on its first display.
        HomeMenuController.SetFakeTitle(MenuController.FakeTitleTextLoadingScreen);
        LocalizationManager.Instance.LoadLocalization(OnLocalizationLoaded);
    }

    private void OnLocalizationLoaded(object param)
    {
        AchievementsManager.Instance.LoadAchievementsDefinition(OnAchievementsLoaded);
    }

    private void OnAchievementsLoaded(object param)
    {
        // The backend answers or times out; either way the callback comes and the boot goes on.
        HyperCubeServerManager.Instance.InitializeBackend(OnBackendInitialized);
    }

    private void OnBackendInitialized(object param)
    {
        AdsMediationManager.Instance.Initialize();
        SocialPlatformsManager.Instance.Init(OnSocialSignIn);
        InitLanguageList();
        LoadingScreen.SetActive(false);
        MenuController.gameObject.SetActive(true);
    }

    /// <summary>
    /// Achievements completed earlier are reported again to the platform signed in to.
    /// </summary>
    private void OnSocialSignIn(object signedIn)
    {
        if ((bool)signedIn)
        {
            GetCurrentSave().AchievementsProgression.RefreshAchievementsComplitionOnSocialPlatforms();
        }
    }

    public HyperCubeGameSaveContainer GetCurrentSave()
    {
        return HyperCubeSaveManager.Instance.GameSaveContainer;
    }

    public bool AreAdsDisabled()
    {
        return GetCurrentSave().GameSave.DisabledAds;
    }

    public void StartaNewGame()
    {
        _continuedThisRun = false;
        LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
        registry.LastPlayIdx++;
        registry.LastPlayIdxInSession++;
        LocalRegistryManager.SaveLocalRegistry();
        GameProgressData game = GetCurrentSave().GameSave;
        game.PlayIndex++;
        game.StartedGames++;
        HyperCubePlatform.Instance.SaveGame(false);

        HideScreens();
        // Off then on, so a replay from the score card starts the game view again.
        GameView.gameObject.SetActive(false);
        GameView.gameObject.SetActive(true);
    }

    /// <summary>
    /// False, with the coin shop opened, when the save holds fewer coins than the amount.
    /// </summary>
    public bool SpendCurrency(long amount, string itemType, string itemId)
    {
        HyperCubeGameSaveContainer save = GetCurrentSave();
        if (save.CurrencyAmount.Value < amount)
        {
            OpenCoinShop();
            return false;
        }
        save.CurrencyAmount = save.CurrencyAmount.Value - amount;
        HyperCubePlatform.Instance.SaveGame(false);
        UpdateCurrencyDisplay();
        AnalyticsManager.Instance.TrackResource(TransactionType.Spend, "Coins", amount, itemType, itemId);
        return true;
    }

    public void HandleContinueGame()
    {
        _continuedThisRun = true;
        GameView.AnimTransitionToResume();
    }

    public void InitiateGameEnd()
    {
        GameView.EndGame();
    }

    public void ShowScoreCard()
    {
        long score = GameView.GamePlay.Score;
        HyperCubeGameSaveContainer save = GetCurrentSave();
        if (score > save.HighScore.Value)
        {
            save.HighScore = score;
        }
        save.GameSave.CompletedGames++;
        save.AchievementsProgression.UpdateAchievement("runs_completed");
        save.AchievementsProgression.UpdateAchievement("best_score", (int)save.HighScore.Value, true);
        LeaderboardDefinition board = HyperCubeSettings.Instance.Leaderboard;
        SocialPlatformsManager.Instance.SubmitScore(score, Application.platform == RuntimePlatform.IPhonePlayer ? board.AppleId : board.AndroidId);
        HyperCubePlatform.Instance.SaveGame(true);
        GameView._scoreCardScript.Show(score, save.HighScore.Value);
    }

    public void EndTutorial()
    {
        TutorialModeIsOn = false;
        GetCurrentSave().GameSave.WasTutorialPlayed = true;
        HyperCubePlatform.Instance.SaveGame(false);
    }

    public void ReturnToHomeMenu(bool saveGame)
    {
        if (saveGame)
        {
            HyperCubePlatform.Instance.SaveGame(false);
        }
        bool afterRun = GameView.gameObject.activeSelf;
        HideScreens();
        GameView.gameObject.SetActive(false);
        MenuController.gameObject.SetActive(true);
        if (afterRun)
        {
            ShowDuePopup();
        }
    }

    /// <summary>
    /// One popup at a time: the rating popup while this version is not rated and RatingDelayHours
    /// have passed since it was installed, else the notifications request while the player has not
    /// answered yes and RequestNotifsDelayHours have passed since the last ask (or the install).
    /// </summary>
    private void ShowDuePopup()
    {
        LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
        if (registry.LastRatedVersion != registry.LastPlayedVersion
            && (DateTime.Now - registry.VersionInstallDate).TotalHours >= registry.Config.RatingDelayHours
            && HyperCubeCanvas.Instance.DisplayRatingPopup((shown, rewarded) => { }))
        {
            return;
        }
        SettingModel settings = UserSettings.Instance.CurrentSettings;
        DateTime asked = settings.LastTimeAskedForNotifs == DateTime.MinValue ? registry.InstallDate : settings.LastTimeAskedForNotifs;
        if (settings.RequestStatus != RequestNotificationsStatus.AnsweredYes
            && (DateTime.Now - asked).TotalHours >= registry.Config.RequestNotifsDelayHours)
        {
            HyperCubeCanvas.Instance.DisplayRequestNotifications(null);
        }
    }

    public void ChangeLanguageTo(string languageCode)
    {
        LocalizationManager.Instance.LoadLocalization(languageCode);
        foreach (Component screen in new Component[] { MenuController, GameView, Gacha, CharacterSelect, CoinShop, Credits, LanguageList.transform, HyperCubeCanvas.Instance })
        {
            foreach (LocalizedTextField field in screen.GetComponentsInChildren<LocalizedTextField>(true))
            {
                if (!string.IsNullOrEmpty(field.LocalizedText))
                {
                    field.LocalizedText = field.LocalizedText;
                }
            }
            foreach (TextLocalizer localizer in screen.GetComponentsInChildren<TextLocalizer>(true))
            {
                localizer.LocalizeText();
            }
        }
        InitLanguageList();
    }

    public void OpenCoinShop()
    {
        CoinShop.gameObject.SetActive(true);
        if (OnCoinShopOpened != null)
        {
            OnCoinShopOpened();
        }
    }

    public void CloseCoinShop()
    {
        CoinShop.gameObject.SetActive(false);
        UpdateCurrencyDisplay();
        if (OnCoinShopClosed != null)
        {
            OnCoinShopClosed();
        }
    }

    public void UpdateCurrencyDisplay()
    {
        CurrencyDisplay.Value = GetCurrentSave().CurrencyAmount.Value;
    }

    /// <summary>
    /// Each entry gets its language; the current one shows selected.
    /// </summary>
    private void InitLanguageList()
    {
        string current = LocalizationManager.Instance.LanguageCodeSuffix;
        List<string> names = LocalizationManager.Instance.LanguagesNamesList();
        for (int i = 0; i < LanguageButtons.Length && i < names.Count; i++)
        {
            string code = LocalizationManager.Instance.GetLanguageCodeFromName(names[i]);
            LanguageButtons[i].Init(code, names[i], code == current);
        }
    }

    private void HideScreens()
    {
        MenuController.gameObject.SetActive(false);
        Gacha.gameObject.SetActive(false);
        CharacterSelect.gameObject.SetActive(false);
        CoinShop.gameObject.SetActive(false);
        Credits.gameObject.SetActive(false);
        LanguageList.SetActive(false);
        GameView._scoreCardScript.gameObject.SetActive(false);
    }
}
