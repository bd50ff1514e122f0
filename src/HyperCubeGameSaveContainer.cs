/*
 * Holds the serialized save record that Newtonsoft.Json maps to the short keys named in each
 * JsonProperty, such as "atd" for AllowedToDebug. The SecureValue fields take plain long literals
 * through an implicit conversion, and HyperCubeSaveManager loads, resets, copies from and writes
 * this container.
 */
using System;
public class HyperCubeGameSaveContainer
{
    [Newtonsoft.Json.JsonProperty("atd")]
    public bool AllowedToDebug;

    [Newtonsoft.Json.JsonProperty("playerValue")]
    public float PlayerValue;

    [Newtonsoft.Json.JsonProperty("gameSave")]
	public GameProgressData GameSave;

	[Newtonsoft.Json.JsonProperty("lastRatedVersion")]
	public string LastRatedVersion;

    [Newtonsoft.Json.JsonProperty("notifId")]
    public string NotifId;

    [Newtonsoft.Json.JsonProperty("languageCode")]
    public string LanguageCode;

    [Newtonsoft.Json.JsonProperty("timeZone")]
    public float TimeZone;

    [Newtonsoft.Json.JsonProperty("stamp")]
    public SecureValue<long> Stamp = 0L;

    /// <summary>
    /// Starts at -1, unlike Stamp, HighScore and CurrencyAmount, which start at 0.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("rdcStamp")]
    public SecureValue<long> RDCStamp = -1L;

    [Newtonsoft.Json.JsonProperty("highScore")]
    public SecureValue<long> HighScore = 0L;

    [Newtonsoft.Json.JsonProperty("currencyAmount")]
    public SecureValue<long> CurrencyAmount = 0L;

    [Newtonsoft.Json.JsonProperty("achievements")]
    public AchievementsProgressionModel AchievementsProgression = new AchievementsProgressionModel();

    /// <summary>
    /// Defaults to true, so a freshly created container has notifications on.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("enabledNotifications")]
    public bool EnabledNotifications = true;
}
