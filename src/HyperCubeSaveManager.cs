/*
 * Keeps one process-wide save container: it is loaded lazily from the main JSON file, falls back
 * to the backup file, and otherwise is rebuilt by ResetSave. ResetSave and UpdateGameSave change
 * the cached container and then always call SaveToDisk. SaveToDisk copies the current GameSave.wtf
 * over GameSave_old.wtf before writing the JSON. UpdateGameSave and SaveToDisk read the private
 * field directly, so the GameSaveContainer property must be read once first to load it.
 */
using UnityEngine;
using System;

public class HyperCubeSaveManager
{
    private HyperCubeSaveManager()
    {
    }

    /// <summary>
    /// Created by the static initializer; the private constructor leaves Instance as the only way
    /// to get a manager.
    /// </summary>
    private static HyperCubeSaveManager _instance = new HyperCubeSaveManager();
    private HyperCubeGameSaveContainer _gameSaveContainer;
    private const string SAVE_NAME = "GameSave.json";
    private const string OLD_SAVE_NAME = "GameSave_old.json";

    public static HyperCubeSaveManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public HyperCubeGameSaveContainer GameSaveContainer
    {
        get
        {
            // Loads only while the cache is null, so later reads return the same object without
            // touching disk.
            if (this._gameSaveContainer == null)
            {
                this._gameSaveContainer = FileManager.Instance.GetJSONObject<HyperCubeGameSaveContainer>(SAVE_NAME, false, true);

                if (this._gameSaveContainer == null)
                {
                    // Revenir à la sauvegarde de secours
                    this._gameSaveContainer = FileManager.Instance.GetJSONObject<HyperCubeGameSaveContainer>(OLD_SAVE_NAME, false, true);
                    // The backup loaded, so the .wtf file is restored from GameSave_old.wtf and
                    // analytics records whether GameSave.wtf was absent or present.
                    if (this._gameSaveContainer != null)
                    {
                        // Utilisée en cas de bug
                        string saveStatus = System.IO.File.Exists(Application.persistentDataPath + "/" + "GameSave.wtf") == false ? "Save File missing" : "Save File corrupt";
                        AnalyticsManager.Instance.TrackErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Warning, "SaveRestoredFromBackup", saveStatus);
                        System.IO.File.Copy(Application.persistentDataPath + "/" + "GameSave_old.wtf", Application.persistentDataPath + "/" + "GameSave.wtf", true);
                    }
                    else
                    {
                        // With neither file usable, a fresh container is built and written.
                        this.ResetSave();
                    }
                }

            }

            return this._gameSaveContainer;
        }
    }

    public void ResetSave()
    {
        long stamp = -1;
        // -1 marks that there is no previous container to take a stamp from.
        if (_gameSaveContainer != null)
            stamp = _gameSaveContainer.Stamp;

        this._gameSaveContainer = new HyperCubeGameSaveContainer();
        // Example: an old Stamp of 42 is carried into the new container, while with no old
        // container Stamp keeps its initializer value of 0.
        if (stamp != -1)
            this._gameSaveContainer.Stamp = stamp;

        this._gameSaveContainer.GameSave = new GameProgressData();
        this._gameSaveContainer.HighScore = 0L;
        this._gameSaveContainer.LanguageCode = LocalizationManager.Instance.LanguageCodeSuffix;
        // Stored as hours from UTC, so an offset of +5:30 is saved as 5.5.
        this._gameSaveContainer.TimeZone = (float)System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;

        this.SaveToDisk();
    }

    public void UpdateGameSave(HyperCubeGameSaveContainer gameSave)
    {
        // Copies only selected fields; NotifId, LanguageCode, TimeZone and RDCStamp keep their
        // current values, and a null cached container throws here.
        this._gameSaveContainer.CurrencyAmount = gameSave.CurrencyAmount;


        this._gameSaveContainer.HighScore = gameSave.HighScore;
        this._gameSaveContainer.GameSave = gameSave.GameSave;
        this._gameSaveContainer.AchievementsProgression = gameSave.AchievementsProgression;
        this._gameSaveContainer.LastRatedVersion = gameSave.LastRatedVersion;
        this._gameSaveContainer.EnabledNotifications = gameSave.EnabledNotifications;
        this._gameSaveContainer.AllowedToDebug = gameSave.AllowedToDebug;
        this._gameSaveContainer.Stamp = gameSave.Stamp;

        this._gameSaveContainer.PlayerValue = gameSave.PlayerValue;

        this.SaveToDisk();
    }

    public void SaveToDisk()
    {
        if (this._gameSaveContainer == null)
            return;

        // The existing file is copied to the backup before the new write, so GameSave_old.wtf
        // holds the state from before this save.
        if (System.IO.File.Exists(Application.persistentDataPath + "/" + "GameSave.wtf"))
        {
            try
            {
                System.IO.File.Copy(Application.persistentDataPath + "/" + "GameSave.wtf", Application.persistentDataPath + "/" + "GameSave_old.wtf", true);
            }
            catch (Exception)
            {
                // A failed backup copy is only logged, and the save below still goes ahead.
                Debug.LogWarning("Exception raised on GameSave Copy");
            }
        }
            
        FileManager.Instance.SaveJSONObject(SAVE_NAME, _gameSaveContainer, false);
    }
}
