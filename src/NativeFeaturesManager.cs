using UnityEngine;

/// <summary>
/// Eager singleton that forwards to AndroidNativeProxy.Instance, which must already exist in the
/// scene.
/// </summary>
public class NativeFeaturesManager
{
	/// <summary>
	/// Generated once per process and then reused, so the value is stable within a session but
	/// changes on every launch.
	/// </summary>
	private static string _randomId;

    private NativeFeaturesManager() { }

    private static NativeFeaturesManager _instance = new NativeFeaturesManager();
    public static NativeFeaturesManager Instance { get { return _instance; } }

    /// <summary>
    /// Get the device identifier if desired (and platform allows it)
    /// </summary>
    /// <returns>The device UID.</returns>
    public string GetDeviceUID()
    {
        string deviceUID = AndroidNativeProxy.Instance.GetUID();
		// This literal must match the fallback in AndroidNativeProxy.GetUID. Devices of the named
		// model always get the random id.
		if (deviceUID == "cd9e459ea708a948d5c2f5a6ca8838cf" || SystemInfo.deviceModel == "LOGICOM L-EMENT 741") {
			if(string.IsNullOrEmpty(_randomId)){
				string chars = "0123456789abcdef";
				_randomId = string.Empty;
				for(int i=0; i<32; i++)
				{
					// Random.Range with int arguments excludes the upper bound, so indices are 0
					// to 15. The result is 32 hex characters, the same length as the fallback.
					_randomId += chars[UnityEngine.Random.Range(0, 16)];
				}
			}
			return _randomId;
		}
        return deviceUID;

    }

    /// <summary>
    /// Shares the given text and image with whatever share option the user wants
    /// </summary>
    /// <param name="titleOfShareMenu"></param>
    /// <param name="textToShare"></param>    
    public void SocialShare(string titleOfShareMenu, string textToShare, string gameId = null)
    {
        SocialShare(titleOfShareMenu, textToShare, null, gameId);
    }

    /// <summary>
    ///  Shares the given image with whatever share option the user wants, as well as the given text message.
    /// </summary>
    /// <param name="titleOfShareMenu"></param>
    /// <param name="texture"></param>    
    public void SocialShare(string titleOfShareMenu, Texture2D texture, string gameId = null)
    {
        SocialShare(titleOfShareMenu, null, texture, gameId);
    }

    /// <summary>
    /// Takes the given camera, creates a screenshot of it and shares this image
    /// </summary>
    /// <param name="titleOfShareMenu"></param>
    /// <param name="cameraToScreenShot"></param>    
    public void SocialShare(string titleOfShareMenu, Camera cameraToScreenShot, int width, int height, string gameId = null)
    {
        Texture2D texture = HypercubeUtils.ScreenShotCamera(width, height, cameraToScreenShot);
        SocialShare(titleOfShareMenu, null, texture, gameId);
    }

    /// <summary>
    /// Takes the given camera, creates a screenshot of it and shares this image, as well as the given text message
    /// </summary>
    /// <param name="titleOfShareMenu"></param>
    /// <param name="cameraToScreenShot"></param>    
    public void SocialShare(string titleOfShareMenu, Camera cameraToScreenShot, string textToShare, int width, int height, string gameId = null)
    {						
        Texture2D texture = HypercubeUtils.ScreenShotCamera(width, height, cameraToScreenShot);
        SocialShare(titleOfShareMenu, textToShare, texture, gameId);
    }

    public void SocialShare(string titleOfShareMenu, RenderTexture rt, int width, int height, string gameId = null)
    {
        Texture2D texture = HypercubeUtils.ScreenShotRenderer(width, height, rt);
        SocialShare(titleOfShareMenu, null, texture, gameId);
    }

    public void SocialShare(string titleOfShareMenu, RenderTexture rt, string textToShare, int width, int height, string gameId = null)
    {
        Texture2D texture = HypercubeUtils.ScreenShotRenderer(width, height, rt);
        SocialShare(titleOfShareMenu, textToShare, texture, gameId);
    }

    /// <summary>
    /// The image is PNG-encoded. A null image gives null data, so text-only shares are possible.
    /// </summary>
    public void SocialShare(string titleOfShareMenu, string textToShare = null, Texture2D imageToShare = null, string gameId = null)
    {
        byte[] data = null;
        if (imageToShare != null)
        {
            data = imageToShare.EncodeToPNG();
        }
        SocialShare(data, titleOfShareMenu, textToShare, gameId);        
    }

    /// <summary>
    /// Shares the specifed image file and/or text with whatever share option the user wants
    /// </summary>
    /// <param name="imageToShare"></param>
    public void SocialShare(byte[] imageToShare, string titleOfShareMenu, string textToShare = null, string gameId = null)
    {
        // Only null image data counts as missing. An empty byte array is still forwarded.
        if (string.IsNullOrEmpty(textToShare) && imageToShare == null)
        {
            Debug.LogWarning("Nothing to share");
            return;
        }

        AndroidNativeProxy.Instance.NativeShare(titleOfShareMenu, textToShare, imageToShare, gameId);        
    }

    public void ScheduleLocalNotif(int notifId, LocalNotificationModel notif)
    {
        // The fractional seconds are truncated, so 90.7 becomes 90. Priority, vibration, sound and
        // wake keep their defaults.
        AndroidNativeProxy.Instance.ScheduleLocalNotification(notifId, notif.Title, notif.BodyMessage, (int)notif.GetSecondsBeforeNotif());            	    	
    }

	public void RegisterForNotifications()
	{
		
	}

    public string GetNotificationToken()
    {
        return AndroidNativeProxy.Instance.GetNotificationToken();
    }
	
	
	/// <summary>
	/// Gets the device language code.
	/// </summary>
	/// <returns>The device language code.</returns>
	public string GetDeviceLanguageCode()
	{
		string languageCode = null;
		// GetLanguageCode maps a Java null to "en", so ToLower below never sees null.
		languageCode = AndroidNativeProxy.Instance.GetLanguageCode();
        
		// "in" is the old code for Indonesian, so a code starting with it becomes "id".
		if (languageCode.ToLower().StartsWith("in"))
        {
            languageCode = "id";
        }
        
		// We need to take only the 2 firsts characters. Some langues might appear as : "fr-ca"
		languageCode = languageCode.Substring (0, 2).ToLower ();
		// By this point the code is two lower-case letters, so "pt-BR" gives "pt". A one-character
		// code would have thrown ArgumentOutOfRangeException in Substring.
		return languageCode;
    }	 
}
