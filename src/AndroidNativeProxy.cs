/*
 * MonoBehaviour singleton that reaches Android platform services from C# through Unity's JNI
 * wrappers: device identifiers, language, sharing, permissions, push token and local
 * notifications. Awake publishes the component as Instance, so Instance stays null until such a
 * component has awoken in a scene. Apart from GetUID, each method does the same steps: load the
 * Java Utils class, call its static start(true), read its static instance, invoke one Java method,
 * then dispose both wrappers through using blocks. GetUID tries identifiers in turn (telephony
 * device id, Android ID, MAC address) and ends on a fixed fallback string when all are empty or
 * anything throws.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class AndroidNativeProxy : MonoBehaviour
{
    private string _notificationToken = null;
    
    /// <summary>
    /// Holds the most recently awoken component; a second instance overwrites the first.
    /// </summary>
    private static AndroidNativeProxy _instance;

    public static AndroidNativeProxy Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

	/// <summary>
	/// Get the UID. 
    /// </summary>
    /// <param name="oldBehavior">true= do not change gameId; false = change gameId if generated before 1.4.5</param>
    public string GetUID(bool oldBehavior = false)
    {
        // Starts empty so that each fallback stage below can test for string.Empty.
        string id = string.Empty;
        try
        {
            AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject player_activity = player.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass context = new AndroidJavaClass("android.content.Context");
            string service = context.GetStatic<string>("TELEPHONY_SERVICE");
            // Fetches the TelephonyManager through the activity's getSystemService, using the name
            // read from Context.TELEPHONY_SERVICE.
            AndroidJavaObject telephonyManager = player_activity.Call<AndroidJavaObject>("getSystemService", service);

            bool deviceHasNoIMEI = false;
            try
            {
                // This call can return null on some devices (might disappear after restart)
                id = telephonyManager.Call<string>("getDeviceId");
            }
            catch (Exception)
            {
                // Set only when getDeviceId throws; a null result leaves this false and is
                // normalised to empty just below.
                deviceHasNoIMEI = true;
            }

            if (id == null)
            {
                id = string.Empty;
            }

            // IMPORTANT: Chack here that the behavior we had before (we might have updated games with this mechanism applied. OR that the MAC isn't null on the device) 
            if ((deviceHasNoIMEI == true && oldBehavior == false) || (deviceHasNoIMEI == false && id == string.Empty && oldBehavior == true))
            {
                // With oldBehavior false, the Android ID is read only when getDeviceId threw; with
                // oldBehavior true, only when it returned normally but gave an empty id.
                AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
                string android_ID = secure.GetStatic<string>("ANDROID_ID");
                AndroidJavaObject contentResolver = player_activity.Call<AndroidJavaObject>("getContentResolver");

                // Calls Settings.Secure.getString(contentResolver, ANDROID_ID) as a static Java
                // method.
                id = secure.CallStatic<string>("getString", contentResolver, android_ID);

                if (id == null)
                {
                    id = string.Empty;
                }
            }
            
            // The MAC stage runs whenever the earlier stages left the id empty, in either mode.
            if (id == string.Empty)
            {
                string macAddress = GetMACAdress();
                if (string.IsNullOrEmpty(macAddress))
                {
                    // Fixed fallback id; NativeFeaturesManager.GetDeviceUID compares against the
                    // same literal and swaps in a random per-session id, so the two copies must
                    // stay equal.
                    id = "cd9e459ea708a948d5c2f5a6ca8838cf";
                }
                else
                {
                    // Colons are stripped, so "AA:BB:CC:DD:EE:FF" becomes "AABBCCDDEEFF".
                    id = macAddress.Replace(":", string.Empty);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Exception occured on device id generator : " + ex.Message);
            // Any exception in the chain, including one from GetMACAdress, ends in the same fixed
            // id.
            id = "cd9e459ea708a948d5c2f5a6ca8838cf";
        }
        return id;
    }

    public string GetLanguageCode()
    {
        string languageCode = string.Empty;
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {
                languageCode = javaObject.Call<string>("GetLanguageCode");
            }
        }
        if (languageCode == null)
        {
            // A null from Java becomes "en"; NativeFeaturesManager.GetDeviceLanguageCode then cuts
            // the first two characters and lowercases them.
            return "en";
        }
        return languageCode;
    }

    public string GetLanguageName()
    {
        string languageName = string.Empty;
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {
                languageName = javaObject.Call<string>("GetLanguageName");
            }
        }
        if (languageName == null)
        {
            return "Unknown";
        }
        return languageName;
    }

    public string GetMACAdress()
    {
        string macAdress = string.Empty;
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {
				macAdress = javaObject.Call<string>("GetMacAdress");
            }
        }
        // A string starting with "null" is treated like a missing address, so GetUID moves on to
        // its fixed fallback.
        if (macAdress == null || macAdress.StartsWith("null"))
        {
            return string.Empty;
        }
        return macAdress;
    }

    public void NativeShare(string titleOfShareMenu, string text, byte[] data, String gameId = null)
    {
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {
                // With no gameId given, the one from HyperCubeSettings is used; either way it is
                // lowercased before the Java call.
                if (String.IsNullOrEmpty(gameId))
                {
                    gameId = HyperCubeSettings.Instance.GameId.ToLower();
                }
                // data is the PNG bytes from NativeFeaturesManager and is null for a text-only
                // share.
                javaObject.Call("Share", titleOfShareMenu, text, data, gameId.ToLower());
            }
        }
    }

    public void CheckAndroidPermission(string permission)
    {        
        // Callers pass the short name, so "CAMERA" becomes "android.permission.CAMERA"; the result
        // is only logged, never returned.
        permission = "android.permission." + permission;
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {
                bool hasPermission = javaObject.Call<bool>("CheckPermission", permission);
                Debug.Log("Has permission : " + permission + " ? " + hasPermission);
            }
        }
    }

    public string GetNotificationToken()
    {
        string tokenToReturn = string.Empty;
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {
                tokenToReturn = javaObject.Call<string>("GetNotificationToken");
            }
        }
        // Returned as Java gave it, with no null check, unlike the language and MAC getters.
        return tokenToReturn;
    }

    public void AskForAndroidPermission(string permission)
    {        
        // The permission string is passed as given, without the prefix that CheckAndroidPermission
        // adds.
        string[] permissions = new string[] { permission };
        // Send random value to respond asynchron.
        int requestCode = Mathf.FloorToInt(HypercubeUtils.RandomFloat(1000, 0f));
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {                
                // The last two arguments name the GameObject and method for the Java reply; the
                // method name matches OnRequestPermissionsResult below.
                javaObject.Call("AskForPermission", permissions, requestCode, "HyperCuberGO", "OnRequestPermissionsResult");
            }
        }
    }

    public void OnRequestPermissionsResult(string data)
    {
        // The reply is only logged; nothing is stored or forwarded.
        Debug.Log("Received native answer : " + data);
    }

    public void ScheduleLocalNotification(int notifId, string title, string message, int delay, int priority = 0, bool enableVibration = true, bool enableSound = true, bool wakeDevice = true, bool notifyForeground = false)
    {
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {
                // delay comes from NativeFeaturesManager.ScheduleLocalNotif as whole seconds, with
                // any fraction cut by the int cast; the icon background colour is read from
                // settings and turned into hex on each call.
                javaObject.Call("ScheduleNotification", notifId, title, message, delay, HypercubeUtils.RGBToHex(HyperCubeSettings.Instance.AndroidNotificationBackgroundIconColor), priority, enableVibration, enableSound, wakeDevice, notifyForeground);
            }
        }		       
    }
	
	public void CancelScheduledLocalNotification(int notifId)
	{
        using (AndroidJavaClass operativeClassJNI = new AndroidJavaClass("com.syvilia.hypercube.Utils"))
        {
            operativeClassJNI.CallStatic("start", true);
            using (AndroidJavaObject javaObject = operativeClassJNI.GetStatic<AndroidJavaObject>("instance"))
            {
                // notifId must match the id given to ScheduleLocalNotification for the same
                // notification.
                javaObject.Call("CancelLocalNotification", notifId);
            }
        }
	}
}
