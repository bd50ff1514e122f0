/*
 * Drives the in-game UI around a GamePlayScript run. Enabling the component starts play and
 * requests an ad banner through a callback, and the pause, continue and end-of-game flows toggle
 * popups through Animator triggers while showing or hiding the pause button. _backButtonCanPause
 * follows the pause button's visibility, so Escape can pause only while that button is shown.
 * After a continue is offered, _waitingAContinueResume makes the next ResumeGame call
 * GamePlay.Resume instead of ResumeGameplay. Refusing a continue, or having none available, passes
 * the ending to GameManager.InitiateGameEnd, and the tutorial methods forward to TutorialHandler.
 */
using UnityEngine;
using System;


public class GameViewScript : MonoBehaviour 
{
	public GameObject ScoreDisplayer;
	/// <summary>
	/// Set by Pause and cleared by ResumeGame, Unpause and EndGame.
	/// </summary>
	bool _onPause;
	[SerializeField]
	public ScoreCardScript _scoreCardScript;
	[SerializeField]
	public AudioSource _endGameSound;
	[SerializeField]
	public GameObject _pauseButton;
	[SerializeField]
	public GameObject _pausePopup;
    public TransitionToResumeController transitionToResumeControl;
    public ContinuePopup Continuepopup;
    public ContinueCancelledPopup CancelContinuePopup;
    
	int currentGameCoins;
	public AudioSource ResumeSound;
	bool _handlingGameEnd;
    GameConfig _conf;
    bool _gameStarted = false;
    /// <summary>
    /// True from the moment PromptContinue offers a continue until ResumeGame, EndGame or
    /// PromptCancelContinue clears it; ResumeGame reads it to pick which GamePlay resume method to
    /// call.
    /// </summary>
    bool _waitingAContinueResume;

    public GamePlayScript GamePlay;
    public TutorialHandler TutorialHandler;
    public GameObject FPSDisplay;
    public bool DisableUI;

    /// <summary>
    /// Kept in step with the pause button by ShowPauseButton and HidePauseButton, so the back key
    /// can pause only when the on-screen button could.
    /// </summary>
    bool _backButtonCanPause = false;

    /// <summary>
    /// Reset to true after every finished transition and set false in tutorial mode, so a tutorial
    /// run never offers a continue.
    /// </summary>
    bool _continueIsAvailable = true;

    private void OnDisable()
    {
        // Hiding the banner here keeps the in-game banner from staying up once this view is
        // disabled.
        HyperCubePlatform.Instance.HideAdBanner();
    }

    // Use this for initialization
    public void StartAGame()
	{      
        GamePlay.StartPlay();
        ScoreDisplayer.SetActive(!DisableUI);
        // Banner setup is handed to CallbackInvoker instead of running inline;
        // RequestBannerDisplay only fits SetUpBanner to the callback's object-parameter signature.
        CallbackInvoker.Instance.InvokeCallback(RequestBannerDisplay);
	}

    void RequestBannerDisplay(object param)
    {
        SetUpBanner();
    }

	public void ResumeGame()
    {
        _onPause = false;
        ShowPauseButton();
        // The flag is cleared before resuming, so a later resume from the pause popup takes the
        // ResumeGameplay branch.
        if (_waitingAContinueResume)
        {
            _waitingAContinueResume = false;
            GamePlay.Resume();
        }
        else
        {
            GamePlay.ResumeGameplay();
        }
	}



    public void ShowPauseButton()
    {
        _pauseButton.SetActive(true);
        _backButtonCanPause = true;
    }
    public void HidePauseButton()
    {
        _pauseButton.SetActive(false);
        _backButtonCanPause = false;
    }


    void Update()
    {
        // All three conditions must hold, and the flag is cleared before Pause so one key press
        // leads to one Pause call.
        if (_backButtonCanPause && GamePlay.CanAutoPauseGame() && Input.GetKeyDown(KeyCode.Escape))
        {
            _backButtonCanPause = false;
            Pause();
        }
    }

    public void PromptContinue()
    {
        HidePauseButton();
        // Both the local flag, which is false during tutorials, and GameManager must allow a
        // continue; otherwise the game ends at once with no popup.
        if (_continueIsAvailable && GameManager.Instance.IsContinueAvailable)
        {
            _waitingAContinueResume = true;
            // The first argument is true only when the configured ContinueCost is above zero. The
            // second reports whether the "ContinueReward" rewarded video is ready.
            Continuepopup.Init(LocalRegistryManager.GetLocalRegistry().Config.ContinueCost > 0,HyperCubePlatform.Instance.IsRewardedVideoAvailible("ContinueReward"));
            GetComponent<Animator>().SetTrigger("AnimContinuePopup");
            Continuepopup.gameObject.SetActive(true);
            
        }
        else
        {
            GameManager.Instance.InitiateGameEnd();
        }
    }

	/// <summary>
	/// Input is blocked and the pause button hidden before either branch, so the player cannot
	/// pause during the end sequence.
	/// </summary>
	public void PrepareEndGame(bool promptContinue = false)
	{
        DisableInteractions();
        HidePauseButton();
        _handlingGameEnd = true;

        if (promptContinue)
        {
            PromptContinue();
        }
        else
        {
            // Without a continue offer, EndGame is scheduled through CallbackInvoker with a 1f
            // argument instead of being called directly.
            CallbackInvoker.Instance.InvokeCallback(EndGame, null, 1f);
        }
	}

	/// <summary>
	/// The unused param lets EndGame serve as a CallbackInvoker callback.
	/// </summary>
	public void EndGame(object param = null)
	{
        _waitingAContinueResume = false;
        CloseBanner();
        DisableInteractions();
        HidePauseButton();

        AnalyticsManager.Instance.TrackDesign("FinishGame", null);

        GameManager.Instance.ShowScoreCard();

		_onPause = false;
	}

	/// <summary>
	/// The pause button is hidden while the popup is open; ResumeGame or Unpause shows it again.
	/// </summary>
	public void Pause()
	{
        _onPause = true;
		GetComponent<Animator>().SetTrigger("AnimPausePopup");
		_pausePopup.SetActive(true);
		HidePauseButton();
        DisableInteractions();
        GamePlay.PauseGameplay();
    }
    void Unpause()
    {
        EnableInteractions();
        _onPause = false;
        ShowPauseButton();
    }
    public void SetAnimationTrigger(string tiggerID)
    {
        GetComponent<Animator>().SetTrigger(tiggerID);
    }

    /// <summary>
    /// When continueFromPause is false, the call comes after a continue, so the player is put back
    /// on the track before the resume countdown starts.
    /// </summary>
    public void AnimTransitionToResume( bool continueFromPause = false)
    {
		_pausePopup.SetActive(false);
		ResumeSound.Play();
        if (!continueFromPause)
        {
            GamePlay.RestorePlayerOnTrack();
        }
        transitionToResumeControl.StartCountDown();
    }

    void DisableInteractions()
    {
    }
    void EnableInteractions()
    {
    }

    void OnEnable()
    {
        GamePlay.gameObject.SetActive(true);
        StartAGame();

    }

    void SetUpBanner()
    {
        if (!GameManager.Instance.AreAdsDisabled())
        {
            HyperCubePlatform.Instance.DisplayAdBanner("InGameBanner", BannerDisplayed, true);

        }
    }

    void BannerDisplayed(bool adDisplayed)
    {
        Debug.Log("Gameview get banner cb : " + adDisplayed);
        if (adDisplayed)
        {
        }
    }

    void CloseBanner()
    {
        HyperCubePlatform.Instance.HideAdBanner();
    }

    /// <summary>
    /// Clearing the flag keeps a later ResumeGame from taking the continue path; the end of the
    /// game waits until the cancel popup closes.
    /// </summary>
    public void PromptCancelContinue()
    {
        _waitingAContinueResume = false;
        CancelContinuePopup.Show(OnPromptCancelContinueClosed);
    }
    public void OnPromptCancelContinueClosed(object context,EventArgs e)
    {
        GameManager.Instance.InitiateGameEnd();
    }

    public void LocaliseTexts()
    {
        LocalizationManager.Instance.Localize(string.Empty);
    }
    public void OnGameViewFinishedTransition()
    {
        
        _gameStarted = true;
        // Reset at every transition so a previous tutorial run does not block continues in the
        // next normal run.
        _continueIsAvailable = true; 
        if (!GameManager.Instance.TutorialModeIsOn)
        {
            ShowPauseButton();
            TutorialHandler.gameObject.SetActive(false);
        }
        else
        {
            HidePauseButton();

            TutorialHandler.gameObject.SetActive(true);
            _continueIsAvailable = false;
        }
        // DisableUI overrides both branches and keeps the pause button hidden.
        if (DisableUI)
        {
            HidePauseButton();

        }
        // The FPS counter shows only when the UI is enabled and the current save's DisplayFPS
        // setting is on.
        FPSDisplay.SetActive(!DisableUI && GameManager.Instance.GetCurrentSave().GameSave.DisplayFPS);
    }

    public void OnGameExit()
    {
        _gameStarted = false;
        GetComponent<Animator>().SetTrigger("EndGame");
    }

    public void HideUIForRewardPopup()
    {
        Continuepopup.gameObject.SetActive(false);
    }
    public void ShowUIAfterRewardPopup()
    {
        Continuepopup.gameObject.SetActive(true);   
    }
    void OnApplicationPause(bool isPaused)//Mevoment to APause mode when applicable and app loose focus
    {
        // Pauses only when the app goes to the background and GamePlay allows an automatic pause;
        // returning to the foreground does nothing here.
        if (GamePlay.CanAutoPauseGame() && isPaused)
        {
            Pause();
        }
        
    }

    // Tutorial related functions
    public void ResumeTutorial()
    {
        TutorialHandler.ResumeTutorial();
    }
    public void ShowTutoStep(int step)
    {
        TutorialHandler.DisplayTutorialStep(step);
    }
    public void TutoMatrixHandDisplay(bool shouldDisplay)
    {
        TutorialHandler.TutoMatrixHandDisplay(shouldDisplay);
    }
    public void HideTutoHand()
    {
        TutorialHandler.HideTutorialHandOfStopSteps();
    }
    public void CompleteTutorial()
    {
        // GameManager ends tutorial mode first, then the pause button comes back before the
        // handler closes its own display.
        GameManager.Instance.EndTutorial();
        this.ShowPauseButton();
        TutorialHandler.EndTutorial();
    }

    public void AllowPausePopupClose()
    {
        // Only sets the PausePopup's IsClosable flag; other code decides when the popup actually
        // closes.
        _pausePopup.GetComponent<PausePopup>().IsClosable = true;
    }
}
