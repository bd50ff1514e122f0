/*
 * Builds the settings by deserializing a JSON text asset with Newtonsoft, on the first Instance
 * read, and keeps that one object afterwards. The notification color is stored as a hex string and
 * turned into a Color through HypercubeUtils on every read.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The build's settings, read once from the "HyperCubeSettings" text asset in Resources.
/// </summary>
public class HyperCubeSettings
{
    public string GameVersion;
    public string GameId;
    public string BackendURL;
    public string IronSourceAndroidAppKey;
    public string BannerId;
    public bool DisableGPGSAutoSignIn;
    public LeaderboardDefinition Leaderboard;

    /// <summary>
    /// "RRGGBB" without '#'.
    /// </summary>
    [JsonProperty("AndroidNotificationBackgroundIconColor")]
    private string _notificationIconColor = "FFFFFF";

    /// <summary>
    /// The parsed Color is left out of JSON, so only the hex string is serialized.
    /// </summary>
    [JsonIgnore]
    public Color AndroidNotificationBackgroundIconColor
    {
        get { return HypercubeUtils.ParseColor(_notificationIconColor); }
    }

    private static HyperCubeSettings _instance;
    public static HyperCubeSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                TextAsset text = Resources.Load<TextAsset>("HyperCubeSettings");
                // The JsonProperty attribute lets the private color field be filled; when the key
                // is absent it keeps "FFFFFF".
                _instance = JsonConvert.DeserializeObject<HyperCubeSettings>(text.text);
            }
            return _instance;
        }
    }

    public static string GetBannerId()
    {
        // Goes through Instance, so a first call here triggers the load.
        return Instance.BannerId;
    }
}
