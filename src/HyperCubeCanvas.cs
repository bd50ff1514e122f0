/*
 * A Unity UI controller that shows and hides the game's modal popups (message, update, exit,
 * feedback, notification request, rating, cross-promotion) over a shared dimming layer, and also
 * drives the loading and flash effects. Most Display or Show methods store the caller's callback
 * in a field, turn on the dimming layer and activate their popup. The matching close handler,
 * wired to a button, hides both, invokes the stored callback and clears it. The static Instance is
 * assigned in Awake, so it is null until this component has awoken, and the component that awoke
 * last replaces any earlier one. The cross-promo image has to be requested through InitCrossPromo
 * and downloaded before DisplayCrossPromo can show anything.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using DG.Tweening;
using Opencoding.Console;

public class HyperCubeCanvas : MonoBehaviour
{
#region Singleton
	static HyperCubeCanvas _instance = null;
	/// <summary>
	/// Captured from CanvasBG in Start so that DisableLoading can restore the background after
	/// EnableLoading has tinted it with LoadingColor.
	/// </summary>
	Color _originalColor;

	public static HyperCubeCanvas Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
	}

#endregion

	public GameObject LoadingAnim;
	public Color LoadingColor;
	public GameObject LoadingBlocAnimation;
	public MessagePopup MessagePopup;
	public Sprite RedButtonSprite;
	public Sprite GreenButtonSprite;

	public Text MessagePopUpText;
	public Button MessagePopUpActionButton;
	public Text MessagePopUpActionButtonText;

	public Button ConsoleBtn;
	public GameObject BlackScreen;

	public Material AdditiveMaterial;


	public GameObject CrossPromoPopup;
	public GameObject RatingPopup;

	public GameObject CanvasBG;
	public Image CrossPromoImage;
	public GameObject UpdatePopup;

	public GameObject FeedbackPopup;
	public GameObject ExitgamePopup;

	public GameObject ReqNotificationsPopup;


	public Button RatingPopupCloseButton;
	public Button[] RatingStars;

	/// <summary>
	/// Doubles as the availability flag: it is non-null only once the download callback has
	/// delivered an image for the current URLs.
	/// </summary>
	private Texture2D _crossPromoTexture;
	private Sprite _crossPromoSprite;
	private string _crossPromoUrl;
	private string _crossPromoImageUrl;
	/// <summary>
	/// Receives true when the promo popup is closed, whether or not the link was opened; it is set
	/// only by DisplayCrossPromo and cleared when the URLs change or the promo is reset.
	/// </summary>
	private HyperCubePlatform.AdDisplayCallback _crossPromoCallback;

	/// <summary>
	/// Called with (true, giveReward) when a shown rating flow ends; if the popup cannot be shown,
	/// DisplayRatingPopup calls the passed delegate directly with (false, false).
	/// </summary>
	private HyperCubePlatform.RewardedVideoCallback _ratingCallback;

	CallbackInvoker.EventCallback _requestNotifCallback;
	CallbackInvoker.EventCallback _exitpopupclosed;
	CallbackInvoker.EventCallback _displayFeedbackClosed;
	CallbackInvoker.EventCallback _blackScreenCB;

	// Use this for initialization
	void Start ()
	{
		_originalColor = CanvasBG.GetComponent<Image>().color;
		this.CrossPromoPopup.SetActive(false);
		this.RatingPopup.SetActive(false);
	}

	public void OpenConsole()
	{
		// The console opens only when the save container allows debugging; otherwise the button
		// does nothing.
		if(HyperCubeSaveManager.Instance.GameSaveContainer.AllowedToDebug)
		{
			DebugConsole.Instance.ShowConsoleInstantly();
		}
	}

	public void OnUpdatePopClosed()
	{
		DisableBlackScreen();
		this.UpdatePopup.SetActive(false);
	}


	public void OnCrossPromoBrowseClicked()
	{
		// Closing always goes through OnCrossPromoClosedClicked, so the stored callback fires
		// whether or not a link was opened.
		if(!string.IsNullOrEmpty(_crossPromoUrl))
			Application.OpenURL(_crossPromoUrl);

		OnCrossPromoClosedClicked();
	}


	public void OnCrossPromoClosedClicked()
	{
		this.CrossPromoPopup.SetActive(false);

		if(_crossPromoCallback != null)
		{
			_crossPromoCallback(true);
		}
	}

	public void InitCrossPromo(string imageUrl, string linkUrl)
	{
		Debug.Log("<color=blue>Init Cross Promo</color>");
		// A blank or whitespace-only image URL resets the promo, so IsCrossPromoAvailible becomes
		// false and DisplayCrossPromo refuses to show.
		if(string.IsNullOrEmpty(imageUrl) || string.IsNullOrEmpty(imageUrl.Trim()))
		{
			_crossPromoUrl = null;
			_crossPromoTexture = null;
			_crossPromoCallback = null;
			return;
		}

		// The texture is kept while both the image URL and the link URL are unchanged;
		// otherwise the texture is cleared and the image is requested again.
		if(imageUrl != _crossPromoImageUrl || _crossPromoUrl != linkUrl)
		{
			_crossPromoUrl = linkUrl;
			_crossPromoImageUrl = imageUrl;
			_crossPromoTexture = null;
			_crossPromoCallback = null;

			// The "(LANG)" placeholder is replaced by the language suffix, so "promo_(LANG).png"
			// with suffix "fr" requests "promo_fr.png".
			ImageManager.Instance.GetTexture(imageUrl.Replace ("(LANG)", LocalizationManager.Instance.LanguageCodeSuffix), ContentRecievedDelegate, false);
		}
	}

	private void ContentRecievedDelegate(string fileName, Texture2D image)
	{
		// The file name is not compared with the requested URL, so whichever download arrives is
		// stored.
		_crossPromoTexture = image;
	}

	public bool IsCrossPromoAvailible
	{
		get
		{
			return _crossPromoTexture != null;
		}
	}

	public void DisplayRequestNotifications(CallbackInvoker.EventCallback requestCallback)
	{
		_requestNotifCallback = requestCallback;
		ActiveBlackScreenBG ();
		ReqNotificationsPopup.SetActive(true);
	}

	public void CloseRequestNotifications()
	{
		DisableBlackScreen ();
		ReqNotificationsPopup.SetActive(false);
		
		if (_requestNotifCallback != null)
		{
			// Declining passes false to the caller once, then records AnsweredNo with the
			// platform.
			_requestNotifCallback (false);
			_requestNotifCallback = null;
		}
		
		HyperCubePlatform.Instance.SetRequestForNotificationsStatus (RequestNotificationsStatus.AnsweredNo);
	}
	
	public void ValidateNotificationsRequest()
	{
		DisableBlackScreen ();
		ReqNotificationsPopup.SetActive(false);
		
		if (_requestNotifCallback != null)
		{
			_requestNotifCallback (true);
			_requestNotifCallback = null;
		}
		
		// Accepting records AnsweredYes, then enables local notifications and registers with the
		// native notification system.
		HyperCubePlatform.Instance.SetRequestForNotificationsStatus (RequestNotificationsStatus.AnsweredYes);
		
		HyperCubePlatform.Instance.EnableLocalNotifications ();
		NativeFeaturesManager.Instance.RegisterForNotifications ();
	}

	public void DisplayGameNeedUpdate(bool forceupdate = false)
	{
		string url = LocalRegistryManager.GetLocalRegistry().Config.UpdateUrl;
		// With no update URL configured, the popup is not shown and the dimming layer stays as it
		// was.
		if(string.IsNullOrEmpty(url))
		{
			Debug.LogError("Update URL is broken");
			return;
		}
		ActiveBlackScreenBG();
		this.UpdatePopup.SetActive(true);
		this.UpdatePopup.GetComponent<UpdatePopup>().Init(url, forceupdate);
	}

	public void DisplayExitgame(CallbackInvoker.EventCallback callback = null)
	{
		_exitpopupclosed = callback;
		ActiveBlackScreenBG();
		this.ExitgamePopup.SetActive(true);
	}

	public void OnExitgamePopUpClosed()
	{
		DisableBlackScreen();
		this.ExitgamePopup.SetActive(false);
		// The exit callback is not called here: CallbackInvoker calls ExitGameDelayReset after a
		// one-second delay.
		CallbackInvoker.Instance.InvokeCallback(new CallbackInvoker.EventCallback(ExitGameDelayReset), null, 1f, null);
	}

	void ExitGameDelayReset(object param)
	{
		if(_exitpopupclosed != null)
		{
			_exitpopupclosed(null);
			_exitpopupclosed = null;
		}
	}

	public void OnExitgameClicked()
	{
		Application.Quit();
	}

	public void DisplayFeedbackPopup(CallbackInvoker.EventCallback closeCallback = null)
	{
		_displayFeedbackClosed = closeCallback;
		ActiveBlackScreenBG();
		this.FeedbackPopup.SetActive(true);
	}

	public void OnFeedbackPopUpClosed()
	{
		DisableBlackScreen();
		this.FeedbackPopup.SetActive(false);

		if(_displayFeedbackClosed != null)
		{
			_displayFeedbackClosed(null);
			_displayFeedbackClosed = null;
		}
	}

	public void OnSendFeedbackClicked()
	{
		// Opens the support page, then closes through the normal path so the feedback close
		// callback still fires.
		HyperCubePlatform.Instance.OpenSupportURL(true);
		OnFeedbackPopUpClosed();
	}

	public bool DisplayCrossPromo(HyperCubePlatform.AdDisplayCallback adClosedCallback)
	{
		// Without a downloaded texture, the callback gets false at once and no popup appears.
		if(_crossPromoTexture == null)
		{
			adClosedCallback(false);
			return false;
		}

		_crossPromoCallback = adClosedCallback;

		Texture2D img = _crossPromoTexture;
		// A new Sprite is built from the cached texture each time the promo is shown, and the
		// previous one is destroyed.
		if(_crossPromoSprite != null)
		{
			// The previous sprite is destroyed so that repeated displays do not keep old sprites
			// alive.
			Destroy(_crossPromoSprite);
		}
		_crossPromoSprite = Sprite.Create (img, new Rect (0.0f, 0.0f, img.width, img.height), new Vector2 (0.0f, 0.0f));
		CrossPromoImage.sprite = _crossPromoSprite;

		// The width is fixed at 690 units and the height keeps the image's aspect ratio: a
		// 1380x920 image gives a height of 460, and the offsets become ±(345, 230) around the
		// anchors.
		float finalHeight = 690.0f * ((float)img.height / img.width);
		RectTransform parentRT = this.CrossPromoPopup.transform.parent as RectTransform;
		Vector2 finalVector2 = new Vector2(690.0f * 0.5f, finalHeight * 0.5f);

		(this.CrossPromoPopup.transform as RectTransform).offsetMin = -finalVector2;
		(this.CrossPromoPopup.transform as RectTransform).offsetMax = finalVector2;

		this.CrossPromoPopup.SetActive(true);
		return true;
	}

	public bool DisplayRatingPopup(HyperCubePlatform.RewardedVideoCallback adClosedCallback)
	{
		LocalRegistry localRegistry = LocalRegistryManager.GetLocalRegistry();
		if(!string.IsNullOrEmpty(localRegistry.Config.RatingUrl))
		{
			// RatingStars needs at least five entries; each star is reset to translucent black and
			// re-enabled for a fresh vote.
			for(int i = 0; i < 5; i++)
			{
				RatingStars[i].GetComponent<Image>().color = new Color (0, 0, 0, 0.23f);
				RatingStars[i].interactable = true;
			}
			RatingPopupCloseButton.interactable = true;

			_ratingCallback = adClosedCallback;
			ActiveBlackScreenBG ();
			this.RatingPopup.SetActive(true);
			return true;
		}

		// With no rating URL, the callback gets (false, false) and no popup or dimming layer is
		// shown.
		adClosedCallback(false, false);

		return false;
	}

	public void OnRatingPopupRateClicked(int rating)
	{
		LocalRegistry localRegistry = LocalRegistryManager.GetLocalRegistry();
		// The local registry records the current played version as rated and is saved before any
		// stars change.
		localRegistry.LastRatedVersion = localRegistry.LastPlayedVersion;
		LocalRegistryManager.SaveLocalRegistry();

		// All buttons are locked so that no second vote or close can happen during the one-second
		// delay before the result.
		for(int i = 0; i < 5; i++)
		{
			RatingStars[i].interactable = false;
		}
		RatingPopupCloseButton.interactable = false;

		// The first rating stars turn white; a rating above five would index past the five stars.
		for(int i = 0; i < rating; i++)
		{
			RatingStars[i].GetComponent<Image>().color = Color.white;
		}

		// With MinRatingForReview at 4, votes of 4 or 5 open the store link after one second,
		// while 1 to 3 lead to the feedback popup. Invoke uses method names as strings, so
		// renaming those methods breaks this.
		if(rating >= localRegistry.Config.MinRatingForReview)
		{
			Invoke("OnRatingPopupRateFollowLink", 1.0f);
		}
		else
		{
			Invoke("OnRatingPopupRateNoFollow", 1.0f);
		}
	}



	public void OnRatingPopupCloseClicked()
	{
		CloseRatingPopup(false, false);
	}

	public void OnRatingPopupRateNoFollow()
	{
		CloseRatingPopup(false, true);
	}

	public void OnRatingPopupRateFollowLink()
	{
		CloseRatingPopup(true, true);
	}

	/// <summary>
	/// Close gives (false, false): no reward and callback (true, false). Follow gives (true, true):
	/// the URL opens and the callback gets (true, true). No-follow gives (false, true): the reward
	/// is saved and the feedback popup opens, which keeps the dimming layer, and the callback waits
	/// for OnFeedbackOfRatingClosed.
	/// </summary>
	void CloseRatingPopup(bool followLink, bool giveReward)
	{
		if(giveReward)
		{
			// The reward is recorded as the current game version in the save container and saved
			// through the platform.
			HyperCubeSaveManager.Instance.GameSaveContainer.LastRatedVersion = HyperCubeSettings.Instance.GameVersion;
			HyperCubePlatform.Instance.SaveGame(false);
		}

		LocalRegistry localRegistry = LocalRegistryManager.GetLocalRegistry();

		if(followLink && !string.IsNullOrEmpty(localRegistry.Config.RatingUrl))
		{
			Application.OpenURL(localRegistry.Config.RatingUrl);
		}
		this.RatingPopup.SetActive(false);

		if(!followLink && giveReward)
		{
			DisplayFeedbackPopup(new CallbackInvoker.EventCallback(OnFeedbackOfRatingClosed));
		}
		else
		{
			if(_ratingCallback != null)
			{
				_ratingCallback(true, giveReward);
				_ratingCallback = null;
			}
			DisableBlackScreen();
		}	
	}

	void OnFeedbackOfRatingClosed(object param)
	{
		if(_ratingCallback != null)
		{
			_ratingCallback(true, true);
			_ratingCallback = null;
		}
	}

	public void EnableLoading()
	{
		// Tints the background with LoadingColor and shows both loading animations; DisableLoading
		// reverses this in the opposite order.
		CanvasBG.GetComponent<Image>().color = LoadingColor;
		LoadingAnim.SetActive(true);
		LoadingBlocAnimation.SetActive(true);

	}

	public void DisableLoading()
	{
		LoadingBlocAnimation.SetActive(false);
		LoadingAnim.SetActive(false);
		CanvasBG.GetComponent<Image>().color = _originalColor;
	}

	public void EnableBlackScreen(CallbackInvoker.EventCallback callback = null)
	{
		_blackScreenCB = callback;
		Image img = BlackScreen.GetComponent<Image>();
		Color col = img.color;
		// The alpha is forced to 0 first so the tween always fades from transparent to 0.75 over
		// 0.2 s, and the stored callback runs once the fade completes.
		col.a = 0;
		img.color = col;
		col.a = 0.75f;

		img.DOColor (col, 0.2f).SetEase (Ease.OutQuad).OnComplete(FinishedBlackScreen);

		BlackScreen.SetActive(true);
		LoadingAnim.SetActive (true);
	}

	private void FinishedBlackScreen()
	{
		if(_blackScreenCB != null)
		{
			_blackScreenCB(null);
			_blackScreenCB = null;
		}
	}
	
	public void DisableBlackScreen()
	{
		LoadingAnim.SetActive (false);

		Image img = BlackScreen.GetComponent<Image>();
		Color col = img.color;
		// Resetting the alpha to 0 leaves the layer transparent for the next EnableBlackScreen
		// fade.
		col.a = 0;
		img.color = col;

		BlackScreen.SetActive(false);
	}

	public void ShowMessagePopup(string messageLocKey, CallbackInvoker.EventCallback closeCallback = null,
	                             string mainBtnLK = "ok_button", bool useActionButton = false, bool closeOnAction = true, CallbackInvoker.EventCallback actionCallback = null, string actionButtonTextLocKey = "ok_button")
	{
		// MessagePopup.Init takes the same values in a different order from this method's
		// parameters.
		this.MessagePopup.Init (messageLocKey, mainBtnLK, closeCallback, useActionButton, actionCallback, closeOnAction, actionButtonTextLocKey);
		ActiveBlackScreenBG ();
		this.MessagePopup.gameObject.SetActive (true);
	}

	public void CloseMessagePopup()
	{
		DisableBlackScreen ();
		BlackScreen.SetActive (false);
		this.MessagePopup.gameObject.SetActive (false);
	}

	/// <summary>
	/// Sets the 0.75 alpha at once, with no tween or callback; the popups use this instead of
	/// EnableBlackScreen.
	/// </summary>
	private void ActiveBlackScreenBG()
	{
		Image img = BlackScreen.GetComponent<Image>();
		Color col = img.color;
		col.a = 0.75f;
		img.color = col;
		
		BlackScreen.SetActive(true);
	}

	public void MakeCameraCaptureEffect()
	{
		Image bsImg = BlackScreen.GetComponent<Image>();
		Color prevCol = bsImg.color;
		// The flash starts fully opaque white with the additive material, then fades over one
		// second to transparent pale yellow. On completion the material is set to null and the
		// colour captured beforehand is restored.
		bsImg.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		bsImg.material = AdditiveMaterial;
		BlackScreen.SetActive(true);



		bsImg.DOColor(new Color(1.0f, 1.0f, 0.6f, 0.0f), 1.0f).SetEase(Ease.Linear).OnComplete(delegate{
			bsImg.material = null;
			bsImg.color = prevCol;
			BlackScreen.SetActive(false);
		});

	}
}
