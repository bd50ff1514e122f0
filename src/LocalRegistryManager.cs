/*
 * Owns the single cached LocalRegistry, loading it from Registry.json on first access. When no
 * saved file exists, it builds a fresh registry with a device UID and the bundled config for the
 * running platform. The other methods change the cached object in place, and nothing reaches disk
 * until SaveLocalRegistry writes it back. EraseRegistry drops both the cache and the stored file.
 */
using Newtonsoft.Json;
using System.IO;
using UnityEngine;

public class LocalRegistryManager
{
    private LocalRegistryManager()
    {
    }
    static private LocalRegistryManager _instance = new LocalRegistryManager();
    public static LocalRegistryManager Instance
    {
        get { return _instance; }
    }

    private static LocalRegistry _registryData = null;

    public static LocalRegistry GetLocalRegistry()
    {
        if (_registryData == null)
        {
            // Runs again after EraseRegistry, since that resets the cache to null.
            _registryData = FileManager.Instance.GetJSONObject<LocalRegistry>("Registry.json", false, true);
        }
        if (_registryData == null)
        {
            //first time we open the app
            _registryData = new LocalRegistry();
            _registryData.Account = new AccountData();
            _registryData.Account.DeviceUid = HypercubeUtils.GetDeviceUID();

            TextAsset text = Resources.Load<TextAsset>("GameResources/GameConfig");
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                JsonSerializer serializer = HypercubeUtils.GetSerializer();
                var reader = new StringReader(text.text);
                LocalConfigHolder localConfigHolder = serializer.Deserialize(reader, typeof(LocalConfigHolder)) as LocalConfigHolder;
                if (localConfigHolder != null)
                {
                    // Any platform other than iPhone gets the Android config.
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        _registryData.Config = localConfigHolder.iOSConfig;
                    }
                    else
                    {
                        _registryData.Config = localConfigHolder.androidConfig;
                    }
                }
                else
                {
                    Debug.LogError("Localconf could not be deserialized");
                    AnalyticsManager.Instance.TrackErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Critical, "conf", "Local config could not be deserialized");
                }
                // Offers sit at the top level of the bundled file and are copied into whichever
                // platform config was chosen; if that config is null they are dropped.
                if (localConfigHolder != null && _registryData.Config != null)
                {
                    _registryData.Config.Offers = localConfigHolder.offers;
                }
            }
            else
            {
                Debug.LogError("Failed to load GameConfig resource");
            }

            // Ensures Config is non-null even when the resource is missing or unparsable; the
            // fresh registry is not saved here.
            if (_registryData.Config == null)
            {
                _registryData.Config = new GameConfig();
            }
        }
        return _registryData;
    }

    public static void SaveLocalRegistry()
    {
        if (_registryData != null)
        {
            FileManager.Instance.SaveJSONObject("Registry.json", _registryData, false);
        }
    }

    /// <summary>
    /// Both update methods dereference the cached registry, so GetLocalRegistry must have run
    /// first.
    /// </summary>
    public static void UpdateConfig(GameConfig config)
    {
        _registryData.Config = config;
    }

    public static void UpdateAccountData(AccountData account)
    {
        // Only the three numeric ids are copied; DeviceUid, SocialId and Email are kept.
        _registryData.Account.DeviceId = account.DeviceId;
        _registryData.Account.PlayerSaveId = account.PlayerSaveId;
        _registryData.Account.UserId = account.UserId;
    }

    public static void EraseRegistry()
    {
        _registryData = null;

        string path = string.Format("{0}/{1}", Application.persistentDataPath, "Registry.json");
        // Registry.wtf is deleted only when Registry.json does not exist.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        else
        {
            path = string.Format("{0}/{1}", Application.persistentDataPath, "Registry.wtf");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
