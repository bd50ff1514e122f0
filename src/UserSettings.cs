/// <summary>
/// All stuff related to userSettings
/// </summary>
public class UserSettings
{
    private SettingModel _settings;
    
    /// <summary>
    /// Private constructor to deny initialization from outside.
    /// </summary>
    private UserSettings()
    {
    }

    /// <summary>
    /// The _instance.
    /// </summary>
    private static UserSettings _instance = new UserSettings();

    /// <summary>
    /// Gets the instance of the singleton.
    /// </summary>
    /// <value> The singleton instance.</value>
    public static UserSettings Instance
    {
        get
        {
            return UserSettings._instance;
        }
    }

    /// <summary>
    /// Gets the current settings and loads them if set to null
    /// </summary>
    /// <value>The current settings.</value>
    public SettingModel CurrentSettings
    {
        get
        {
            // Settings load lazily on first access. If the file read gives null, defaults are used
            // instead, so this getter never returns null.
            if (_settings == null)
            {
                _settings = FileManager.Instance.GetJSONObject<SettingModel>("settings.json", false, true);
                if (_settings == null)
                {
                    _settings = new SettingModel();
                }
            }

            return _settings;
        }
    }

    /// <summary>
    /// Overrides the settings.
    /// </summary>
    /// <param name="settings">Settings.</param>
    public void OverrideSettings(SettingModel settings)
    {
        _settings = settings;
        SaveSettings();
    }

    /// <summary>
    /// Saves the settings.
    /// </summary>
    public void SaveSettings()
    {
        // Nothing has been loaded or set yet, so there is nothing to write. This also skips saving
        // after OverrideSettings(null).
        if (_settings == null)
        {
            return;
        }

        FileManager.Instance.SaveJSONObject<SettingModel>("settings.json", _settings, false);
    }

    /// <summary>
    /// Resets the settings to their defaults and saves them.
    /// </summary>
    public void ResetSave()
    {
        // Callers that kept an earlier CurrentSettings object still see the old values after a
        // reset.
        _settings = new SettingModel();
        SaveSettings();
    }
}
