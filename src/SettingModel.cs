/*
 * Holds user settings serialized by Newtonsoft under camel-case JSON keys; sound effects and music
 * default to on.
 */
using Newtonsoft.Json;
using System;

/// <summary>
/// Model for settings
/// </summary>
public class SettingModel
{
    [JsonProperty("locale")]
    public string Locale;

    [JsonProperty("requestStatus")]
    public RequestNotificationsStatus RequestStatus;

    [JsonProperty("sfxActive")]
    public Boolean SfxActive = true;

    [JsonProperty("musicActive")]
    public Boolean MusicActive = true;

    /// <summary>
    /// When the JSON omits this key, the field keeps DateTime.MinValue.
    /// </summary>
    [JsonProperty("lastTimeAskedForNotifs")]
    public DateTime LastTimeAskedForNotifs = DateTime.MinValue;
}
