/*
 * Wraps Google Play Games sign-in, achievements and leaderboards behind one eagerly created shared
 * instance. Init must run first: it stores a completion callback, activates the platform as
 * Social.Active and starts sign-in. The PlayerPrefs key GPGS_SO remembers a failed or lost
 * sign-in. While it is 1 and the settings disable automatic sign-in, ordinary connects report
 * false without prompting. The achievement and leaderboard UI requests made while signed out force
 * a connect that clears the flag.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlatformsManager 
{
    private static SocialPlatformsManager _instance = new SocialPlatformsManager();

    /// <summary>
    /// Built once with the default builder settings and reused by every Init call.
    /// </summary>
    private static readonly PlayGamesClientConfiguration _clientConfiguration = new PlayGamesClientConfiguration.Builder().Build();

    /// <summary>
    /// Kept after Init, so every later connect, including those forced by the UI methods, reports
    /// to this same callback.
    /// </summary>
    private CallbackInvoker.EventCallback _initializationComplete;

    /// <summary>
    /// When set, the next focus regain or unpause schedules one authentication check, which then
    /// clears this flag again.
    /// </summary>
    public bool VerifyUserConnectivity;

    public static SocialPlatformsManager Instance
    {
        get { return _instance; }
    }

    private SocialPlatformsManager()
    {
        
    }

    public void Init(CallbackInvoker.EventCallback callback = null)
    {
        _initializationComplete = callback;
 
        // Select the Google Play Games platform as our social platform implementation
        PlayGamesPlatform.InitializeInstance(_clientConfiguration);
        PlayGamesPlatform.Activate();
        ConnectSocialPlatform();
    }

    public void DisconnectGPGS()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
    }

    public bool IsUserLoggedIn()
    {
        return (((PlayGamesPlatform) Social.Active).IsAuthenticated());
    }
    
    /// <summary>
    /// Setting byPass first resets GPGS_SO to 0, so the skip check below cannot fire and the user
    /// is always prompted.
    /// </summary>
    public void ConnectSocialPlatform(bool byPass = false)
    {
        if (byPass)
        {
            PlayerPrefs.SetInt("GPGS_SO",0);
        }

        if (!byPass && HyperCubeSettings.Instance.DisableGPGSAutoSignIn  && PlayerPrefs.GetInt("GPGS_SO", 0) == 1)
        {
            if (_initializationComplete != null)
                _initializationComplete(false);
            return;
        }

        Social.localUser.Authenticate(SocialPlatformAuthComplete);
    }
 
    private void SocialPlatformAuthComplete(bool successAuth)
    {
        if (successAuth)
        {
            Debug.Log("SocialPlatform Authentication successful");
            var userInfo = "Username: " + Social.localUser.userName +
                           "\nUser ID: " + Social.localUser.id +
                           "\nIsUnderage: " + Social.localUser.underage;
           
            //Saving SocialId to the cloud.
            LocalRegistryManager.GetLocalRegistry().Account.SocialId = Social.localUser.id;
            LocalRegistryManager.SaveLocalRegistry();
            
            Debug.Log(userInfo);
        }
        else
        {
            // Marks sign-in as failed so that, with automatic sign-in disabled, later non-forced
            // connects skip the prompt.
            PlayerPrefs.SetInt("GPGS_SO",1);
            Debug.Log("SocialPlatform Authentication failed");
        }

        if (_initializationComplete != null)
            _initializationComplete(successAuth);
    }
 
    public void ReportAchievementProgress(string achievementId, float val = 100, Action<bool> callback = null)
    {
        if (Social.Active.localUser.authenticated)
            Social.Active.ReportProgress(achievementId, val, callback);
    }
 
    public void ShowAchievements()
    {
        if (Social.Active.localUser.authenticated)
            Social.Active.ShowAchievementsUI();
        else
            ConnectSocialPlatform(true);
    }
 
    public void ShowLeaderBoard(string leaderBoardId = null)
    {
        if (Social.Active.localUser.authenticated)
            ((PlayGamesPlatform) Social.Active).ShowLeaderboardUI(leaderBoardId);
        else
            ConnectSocialPlatform(true);
    }
 
    public void SubmitScore(long score, string leaderBoardId, Action<bool> callback = null)
    {
        // Scores are sent only when the local registry version equals this exact value and the
        // platform user is authenticated; otherwise nothing is reported and the callback is never
        // invoked.
        bool isLoggedIn = LocalRegistryManager.GetLocalRegistry().version == -2.5f;
    
        if (isLoggedIn && Social.Active.localUser.authenticated)
            Social.Active.ReportScore(score, leaderBoardId, callback);
    }

    public void OnApplicationFocus(bool hasFocus)
    {
        if(hasFocus && VerifyUserConnectivity)
            CallbackInvoker.Instance.InvokeCallback(CheckNetwork, null);
    }

    public void OnApplicationPause(bool isPaused)
    {
        if(!isPaused && VerifyUserConnectivity)
            CallbackInvoker.Instance.InvokeCallback(CheckNetwork, null);
    }

    private void CheckNetwork(object param)
    {
        bool state = ((PlayGamesPlatform)Social.Active).IsAuthenticated();
        Debug.Log("Checking network :: "+ state);

        // Losing authentication sets the same flag that a failed sign-in does.
        if (!state)
        {
            PlayerPrefs.SetInt("GPGS_SO",1);
        }

        VerifyUserConnectivity = false;
    }
}
