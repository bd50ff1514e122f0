/*
 * Exposes static methods as debug console commands. Start passes this type to the command handler
 * system, so its methods marked CommandHandler become callable by name. The commands reach into
 * game singletons to toggle UI, print account and screen details, start in-app purchase setup,
 * drive social platform features, send a server command, save progress and inspect language
 * settings. All output goes through the Debug wrapper, so nothing is printed while its flag is
 * off.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;
using Opencoding.Console; 
using Opencoding.CommandHandlerSystem;
using UnityEngine;

/// <summary>
/// 
/// DEBUG COMMANDS
/// 
/// Theses commad can be called from the debug console using the / character.
/// 
/// For more information, see : https://github.com/opencoding/debug-console
/// 
/// </summary>
public class DebugCommands : MonoBehaviour
{
    static GameObject _debugConsoleInstance;

    public static void InitializeDebugConsole()
    {
    }

    private void Start()
    {
        // Registration waits until this component's Start runs, so the commands exist only once
        // the component is active in a loaded scene.
        CommandHandlers.RegisterCommandHandlers(typeof(DebugCommands));
    }
    
    public static void ShowConsoleOnException(bool show = true)
    {
    }

    /// <summary>
    /// 
    /// # DisplayFPS
    /// 
    /// Shows or hides the FPS counter
    /// 
    /// [Parameters]
    /// 
    /// - display (bool) : Whether or not to show the FPS Counter.
    /// 
    /// </summary>
    /// 
    [CommandHandler]
    static void DisplayFPS(bool display = true)
    {
        // The choice is stored in the current save as well as applied to the display object, so
        // the setting is kept with the save and not only shown.
        GameManager.Instance.GetCurrentSave().GameSave.DisplayFPS = display;
        GameManager.Instance.GameView.FPSDisplay.SetActive(display);

    }

    [CommandHandler]
    static void DisableGameViewUI(bool disable = true)
    {

        GameManager.Instance.GameView.DisableUI = disable;
        // The currency display is shown when the UI is enabled, hence the negation; the GameView
        // flag and Gacha receive the disable value unchanged.
        GameManager.Instance.CurrencyDisplay.gameObject.SetActive(!disable);
        GameManager.Instance.Gacha.HideUI (disable);
    }

    [CommandHandler]
	static void GetPlayerIDs()
    {
        LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
        Debug.Log("device id : "+registry.Account.DeviceId);
        Debug.Log("save id : "+registry.Account.PlayerSaveId);
        Debug.Log("Socia id : "+registry.Account.SocialId);
        Debug.Log("UserEntity id : "+registry.Account.UserId);
    }

    [CommandHandler]
    static void GetScreenRez()
    {
        Debug.Log( string.Format("Screen Height: {0}\nScreen Width: {1}", Screen.height, Screen.width));
    }

    [CommandHandler]
    static void InitIAP()
    {
        LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
        if (registry.Config != null)
        {
            Debug.Log("DBC # before init inapp");
            // Completion is reported separately by InAppInitializationComplete logging Done. The
            // following line only marks that Initialize has returned.
            InAppManager.Instance.Initialize(registry.Config.Offers, InAppInitializationComplete);
            Debug.Log("DBC # after init inapp");
        }
        else
        {
            Debug.Log("DBC # no conf");
        }
    }

    private static void InAppInitializationComplete(object param)
    {
        Debug.Log("Done");
    }



    [CommandHandler]
    static void ConnectSocial()
    {
        SocialPlatformsManager.Instance.ConnectSocialPlatform(false);
    }

    [CommandHandler]
    static void DisconnectSocial()
    {
        SocialPlatformsManager.Instance.DisconnectGPGS();
    }

    [CommandHandler]
    static void ShowAchievements()
    {
        SocialPlatformsManager.Instance.ShowAchievements();
    }

    [CommandHandler]
    static void ShowLeaderBoard(string leaderBoardId = null)
    {
        SocialPlatformsManager.Instance.ShowLeaderBoard(leaderBoardId);
    }

    [CommandHandler]
    static void SubmitScore(int score, string leaderBoardId = null)
    {
        SocialPlatformsManager.Instance.SubmitScore(score, leaderBoardId, null);
    }


    [CommandHandler]
    static void RunServerCommand(string commandName)
    {
        // The response type passed here must match the cast in ServerCallback, which reads the
        // result as a string payload.
        ServerCommandManager.Instance.RunCommand(commandName, "obj", typeof(GameCommandResult<string>), ServerCallback);
    }

    static void ServerCallback(object response, RequestResultType status, string error)
    {
        Debug.Log("Server answer : " + status.ToString());
        // The status is always logged. The result and error are printed only when present, so one
        // call can show both.
        if (response != null)
        {
            Debug.Log("Server result : " + ((GameCommandResult<string>)response).response);
        }
        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log("Server error : " + error);
        }
    }


    [CommandHandler]
    static void SaveProgress(bool saveInBackend = false)
    {
        HyperCubePlatform.Instance.SaveGame(saveInBackend);
    }

    [CommandHandler]
	static void PrintLanguage(string code)
	{		
		// ci stays null if the constructor throws for an unrecognised or malformed code, which
		// leads to the "unknown" branch. For example, "fr" gives the native name "français",
		// title-cased to "Français".
		CultureInfo ci=null;
		try{
		ci = new System.Globalization.CultureInfo(code);
		}
		catch
		{
			
		}
		if (ci != null) {
			Debug.Log (ci.TextInfo.ToTitleCase (ci.NativeName));
		} else {
			Debug.Log ("unknown");
		}
	}

    [CommandHandler]
    static void PrintLanguageCode()
    {
        // This takes the first two letters of the SystemLanguage enum name in lower case. For
        // example, English gives "en" and Chinese gives "ch".
        Debug.Log("Unity : "+Application.systemLanguage.ToString().Substring(0, 2).ToLower());
        Debug.Log("android code : "+AndroidNativeProxy.Instance.GetLanguageCode());
        Debug.Log("android language : " + AndroidNativeProxy.Instance.GetLanguageName());
    }

  

    [CommandHandler]
    static void PrintLanguages()
    {
        List<string> names=LocalizationManager.Instance.LanguagesNamesList();
        foreach(string s in names)
            Debug.Log(s);
    }
}
