/*
 * Runs in-app purchases through UnityInAppProxy with a server validation step. Initialize
 * registers the in-app offers with the proxy and reports readiness through a callback once the
 * store answers. PurchaseInApp allows one purchase at a time: it covers the screen, stores the
 * offer and callback, and either requests the product or reuses a purchase the proxy still holds.
 * The completed product goes to the server command "InAppValidation"; on a valid answer, analytics
 * and a save run and the callback gets true, while failures report false once the error popup
 * closes. Non-consumable receipts that arrive with no purchase running are stacked and later
 * validated one by one by RestoreNonConsumable.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.Purchasing;

/// <summary>
/// In app manager
/// </summary>
public class InAppManager : MonoBehaviour {
	/// <summary>
	/// Cleared on every ResetPurchaseProcess.
	/// </summary>
	public bool FailNextPurchase = false;
	private bool _iapReady = false;
	//delegate invoked after purchase
	private HyperCubePlatform.OfferCompleteDelegate _purchaseCallBack;
	/// <summary>
	/// Non-consumable products reported while no purchase runs; the stack is created on first use
	/// and popped, latest first, during a restore.
	/// </summary>
	private Stack<Product> _nonConsumableOffersToValidate = null;
	private Offer _currentOfferToPurchase;
	private Product _pendingProductToValidate;
	/// <summary>
	/// Blocks a second purchase and decides, in OnProductPurchaseComplete, whether a finished
	/// product is validated now or queued.
	/// </summary>
	private bool _isProcessingAPurchase = false;

	private CallbackInvoker.EventCallback _initializationCallback = null;
	private static InAppManager _instance;

	//============================================================================
	public static InAppManager Instance {
		get {
			return _instance;
		}
	}

	void Awake() {
		_instance = this;
	}
	//============================================================================
	#region In App Manager Interface
	//has required initialization 
	public bool IsInAppAvailable {
		get {
			return _iapReady;
		}
	}

	//Reset, cleans the manager if malfunctioning
	public void Reset() {
		ResetPurchaseProcess();
		_iapReady = false;
		_currentOfferToPurchase = null;
		_pendingProductToValidate = null;
		_isProcessingAPurchase = false;
		_initializationCallback = null;
	}

	//Initialize this manager 
	public void Initialize(List<Offer> offers, CallbackInvoker.EventCallback initCallback) {
		UnityEngine.Debug.Log("Initializing Inapp Manager");
		// With no offers the callback receives false.
		if (offers == null || offers.Count == 0) {
			initCallback(false);
			UnityEngine.Debug.LogWarning("No offers to initialize Store");
			Reset();
			return;
		}

		//variables for initialization
		_initializationCallback = initCallback;
		_isProcessingAPurchase = false;
		_pendingProductToValidate = null;
		_currentOfferToPurchase = null;

		// Once the store is ready, a repeat call only stores the callback and clears purchase
		// state; the proxy is not set up again.
		if (_iapReady == false) {
			var builtProducts = false;

			//proxy initialization
			UnityInAppProxy.Instance.PreInitialize();

			//setting offers to proxy.
			foreach (Offer off in offers) {
				if (!off.IsAnInApp) {
					//ignoring non-inapps
					continue;
				}
				builtProducts = true;
				UnityInAppProxy.Instance.RegisterInApp(off);
			}

			if (builtProducts) {
				//fires the event
				UnityInAppProxy.Instance.StoreInitialized -= StoreInitialized;
				UnityInAppProxy.Instance.ProductPurchaseComplete -= OnProductPurchaseComplete;
				UnityInAppProxy.Instance.ProductPurchaseFailed -= OnProductPurchaseFailed;
				UnityInAppProxy.Instance.StoreInitialized += StoreInitialized;
				UnityInAppProxy.Instance.ProductPurchaseComplete += OnProductPurchaseComplete;
				UnityInAppProxy.Instance.ProductPurchaseFailed += OnProductPurchaseFailed;
				UnityInAppProxy.Instance.Initialize();
			}
			else {
				UnityEngine.Debug.LogWarning("No Inapps to config");
				_iapReady = false;
				if (_initializationCallback != null) {
					_initializationCallback(false);
					_initializationCallback = null;
				}
			}
		}
	}

	//CallBack when iapp is connected.
	private void StoreInitialized(object param) {
		// param is a boxed bool. Only success unsubscribes this handler, so after a failure a
		// later store notification still reaches it; the init callback runs once and is then
		// cleared.
		UnityEngine.Debug.Log("store succes init : " + (bool)param);
		//succes initialization
		if ((bool)param) {
			UnityInAppProxy.Instance.StoreInitialized -= StoreInitialized;
			_iapReady = true;
		}
		//error initializing ////
		else {
			UnityEngine.Debug.LogError("Failed to init Store");
			_iapReady = false;
		}

		//fire event listeners
		if (_initializationCallback != null) {
			_initializationCallback(_iapReady);
			_initializationCallback = null;
		}
	}

	//get an inapp price
	public string GetFormattedPriceOfInApp(HCBaseOffer offer) {
		// A product still waiting for validation shows the localized claim text instead of a
		// price, and an empty price from the proxy shows N/A.
		if (IsPurchaseOnHold(offer)) {
			return LocalizationManager.Instance.Localize("inapp_price_claim");
		}

		string price = UnityInAppProxy.Instance.GetInAppLocalizedPrice(offer.Id);
		if (string.IsNullOrEmpty(price)) {
			return "N/A";
		}
		return price;
	}

	//start a purchase process
	public void PurchaseInApp(Offer offer, HyperCubePlatform.OfferCompleteDelegate callback) {
		if (!_iapReady) {
			callback(false, offer);
			ResetPurchaseProcess();
			return;
		}

		// A second request fails at once and leaves the running purchase's state in place.
		if (_isProcessingAPurchase) {
			if (callback != null) {
				callback(false, offer);
			}
			UnityEngine.Debug.LogError("A purchase is already running");
			return;
		}

		if(offer == null) {
			UnityEngine.Debug.LogError("Offer is null");
			if (callback != null) {
				callback(false, null);
			}
			return;
		}

		UnityEngine.Debug.Log("Request purchase of : " + offer.Id);
		// From here until success, or until the error popup closes, the screen stays covered and
		// _isProcessingAPurchase blocks new purchases.
		HyperCubeCanvas.Instance.EnableBlackScreen(null);
		_isProcessingAPurchase = true;
		_currentOfferToPurchase = offer;
		_purchaseCallBack = callback;

		//check if alwait got the purchase, could happen from previous app session
		//check if we have already a purchase info for the offer in question
		Product existingPurchase = UnityInAppProxy.Instance.GetPurchaseByOffer(offer);
		// A held purchase skips the store; _isProcessingAPurchase is already true, so
		// OnProductPurchaseComplete sends it straight to validation.
		if (existingPurchase == null) {
			//request a new purchase
			UnityInAppProxy.Instance.PurchaseProduct(offer.Id);
		}
		else {
			OnProductPurchaseComplete(existingPurchase);
		}
	}

	//method for succesfull process of purchase
	private void OnProductPurchaseComplete(object param) {
		UnityEngine.Debug.Log("OnProductPurchaseComplete"); 
		// With a purchase running, any completed product is validated against the current offer.
		if (_isProcessingAPurchase) {
			UnityEngine.Debug.Log("A purchase is being processed"); 
			Product p = param as Product;
			_pendingProductToValidate = p;

			ValidateInAppPurchase(p);
		}
		else {
			Product p = param as Product;
			// Outside a purchase only non-consumables are kept, for RestoreNonConsumable; other
			// products are only logged.
			if (p.definition.type == ProductType.NonConsumable) {
				UnityEngine.Debug.Log("received a receipt for a non consumable"); 
				if (_nonConsumableOffersToValidate == null) {
					_nonConsumableOffersToValidate = new Stack<Product>();
				}
				if (!_nonConsumableOffersToValidate.Contains(p)) {
					_nonConsumableOffersToValidate.Push(p);
				}
			}
			else {
				UnityEngine.Debug.Log("no purchase is being processed."); 
				UnityEngine.Debug.Log(p.definition.id); 
				UnityEngine.Debug.Log(p.definition.storeSpecificId); 
				UnityEngine.Debug.Log(p.transactionID); 
			}
		}
	}

	//Validates an IAP
	private void ValidateInAppPurchase(Product purchase) {
		// Price and offer id come from the offer being bought; transaction id and receipt come
		// from the store product.
		PurchaseModel pm = new PurchaseModel();
		pm.DollarValue = _currentOfferToPurchase.DollarValue;
		pm.TransactionId = purchase.transactionID;
		pm.OfferId = _currentOfferToPurchase.Id;
		pm.UnityReceipt = purchase.receipt;

		GameCommandManager.RunGameCommand<PurchaseValidationResult>("InAppValidation", pm, PurchaseValidationCallback, true);
	}

	//callback when a purchase fails
	private void OnProductPurchaseFailed(object param) {
		// Store failures skip the error popup: the callback gets false at once and state resets.
		PurchaseFailureReason reason = (PurchaseFailureReason)param;
		UnityEngine.Debug.Log("Failed purchase with error : " + reason);

		HyperCubeCanvas.Instance.DisableBlackScreen();

		if (_purchaseCallBack != null) {
			_purchaseCallBack(false, _currentOfferToPurchase);
		}
		ResetPurchaseProcess();
	}

	//called if we are testing purchases on the editor
	private void ValidateEditorPurchase(object e) {
		bool reasonSomething = UnityEngine.Random.Range(0, 2) == 0 ? true : false;
		if (FailNextPurchase) {
			FailPurchaseProcess(reasonSomething);
		}
		else {
			SuccessPurchaseProcess();
		}
	}

	//Result of the server callback to validate an IAP
	private void PurchaseValidationCallback(object response, RequestResultType status, string error) {
		// A failed request shows the generic error popup, and the callback runs when it closes.
		if (status != RequestResultType.Success) {
			UnityEngine.Debug.LogError("Purchase validation request ended with an error :: " + error);
			FailPurchaseProcess();
		}
		else {
			UnityEngine.Debug.Log("Validation request is successfull");
			PurchaseValidationResult result = response as PurchaseValidationResult;
			CallBackSuccessOfServerValidation(result);

		}
	}

	/// <summary>
	/// Looks the product up by the transaction id the server returns.
	/// </summary>
	private void CallBackSuccessOfServerValidation(object param) {
		PurchaseValidationResult result = param as PurchaseValidationResult;
		if (result == null) {
			UnityEngine.Debug.LogError("Purchase validation failed with no result.");
			FailPurchaseProcess();
		}
		else {
			//read data from backend.
			Product product = UnityInAppProxy.Instance.GetPurchaseByTransactionID(result.TransactionId);
			if (product != null) {
				//consumable? we clean it
				if (product.definition.type == ProductType.Consumable || Application.platform == RuntimePlatform.IPhonePlayer) {
					UnityInAppProxy.Instance.ValidatePurchaseAndClean(result.TransactionId);
				}
				if (!result.purchaseIsValid) {
					UnityEngine.Debug.Log("server unvalidated purchase, fail validation");
					// The argument is true here, selecting the invalid-purchase popup with a
					// contact-support button.
					FailPurchaseProcess(!result.purchaseIsValid);
				}
				else {
					//send tracking dots.
					if (_currentOfferToPurchase != null && !result.logged) {
						AnalyticsManager.Instance.TrackDesign("PurchaseIAP", null, new Dictionary<string, object>() { { "IAPid", product.definition.storeSpecificId } });
						AnalyticsManager.Instance.TrackPurchase(_currentOfferToPurchase.DollarValue,
							product.metadata.isoCurrencyCode,
							product.metadata.localizedPrice,
							_currentOfferToPurchase.Id,
							product.definition.storeSpecificId,
							string.Empty,
							result.receipt, result.signature);
					}

					//log if we had purchases thats already tracked
					if (result.logged) {
						AnalyticsManager.Instance.TrackErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Warning, "inapp", "Not tracking an already tracked inapp");
					}
					else if (_currentOfferToPurchase == null) {
						AnalyticsManager.Instance.TrackErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Warning, "inapp", "No offer reference to track an inapp");
					}

					//save after validating so our info about purchases is updated
					HyperCubePlatform.Instance.SaveGame(true);

					SuccessPurchaseProcess();
				}
			}
			else {
				UnityEngine.Debug.LogError("Purchase validation failed with null product");
				FailPurchaseProcess();
			}
		}
	}

	private void SuccessPurchaseProcess() {
		//active the root modules again
		HyperCubeCanvas.Instance.DisableBlackScreen();

		if (_purchaseCallBack != null) {
			_purchaseCallBack(true, _currentOfferToPurchase);
		}
		ResetPurchaseProcess();
	}
	/// <summary>
	/// Unlike success, this does not reset: state and the callback stay until the popup closes, so
	/// no new purchase can start meanwhile. The close handler and the contact-support handler both
	/// end in OnErrorMessageClosed, which reports false.
	/// </summary>
	private void FailPurchaseProcess(bool purchaseIsUnValid = false) {
		//active the root modules again
		HyperCubeCanvas.Instance.DisableBlackScreen();
		if (purchaseIsUnValid) {
			HyperCubeCanvas.Instance.ShowMessagePopup("inapp_errormessage_purchaseunvalid", OnErrorMessageClosed, "no_button", true, true, ContactSupportClick, "contact_support_button");
		}
		else {
			HyperCubeCanvas.Instance.ShowMessagePopup("inapp_errormessage_purchaseerror", OnErrorMessageClosed, "ok_button", false, true, null, "ok_button");
		}
	}



	//contact support click that opens the support page
	private void ContactSupportClick(object param) {
		HyperCubePlatform.Instance.OpenSupportURL(false);
		OnErrorMessageClosed(null);
	}

	//closes the error popup and resets purchase manager
	private void OnErrorMessageClosed(object param) {
		if (_purchaseCallBack != null) {
			_purchaseCallBack(false, _currentOfferToPurchase);
		}
		ResetPurchaseProcess();
	}

	//resets the process of purchasing
	private void ResetPurchaseProcess() {
		FailNextPurchase = false;
		_currentOfferToPurchase = null;
		_pendingProductToValidate = null;
		_isProcessingAPurchase = false;
		_purchaseCallBack = null;
	}

	//retrieved items that are not yet delivered
	//the callback includes the offer.
	//Sometimes the bundle is in the "pending" status.
	//This method is used to retrieve those "waiting" bundles, before the game
	//contact the server to validate it
	public List<Offer> GetOffersPendingValidation() {
		// Returns null, not an empty list, when nothing waits; each waiting product is mapped to
		// the offer with the same id.
		List<Offer> listOfOffers = null;
		//ask Proxy about waiting purchases.
		List<Product> listOfProducts = UnityInAppProxy.Instance.WaitingValidationPurchases();
		if (listOfProducts != null && listOfProducts.Count > 0) {
			//get the offers details by listed products
			foreach (Product p in listOfProducts) {
				listOfOffers = listOfOffers == null ? new List<Offer>() : listOfOffers;
				listOfOffers.Add(LocalRegistryManager.GetLocalRegistry().GetOfferById(p.definition.id));
			}
		}
		return listOfOffers;
	}

	/// <summary>
	/// Matches each waiting product's definition id against the offer id.
	/// </summary>
	public bool IsPurchaseOnHold(HCBaseOffer offer) {
		if (offer == null) {
			return false;
		}

		//ask Proxy about waiting purchases.
		List<Product> listOfProducts = UnityInAppProxy.Instance.WaitingValidationPurchases();
		if (listOfProducts != null && listOfProducts.Count > 0) {
			foreach (Product p in listOfProducts) {
				if (p.definition.id == offer.Id) {
					return true;
				}
			}
		}
		return false;
	}

	//this should remove the "processing" flag in iOS 
	//and trigger a restore on Android
	public void RestoreNonConsumable(CallbackInvoker.EventCallback callback) {
		// With nothing queued, the callback gets null at once, the same value that ends a restore.
		if (_nonConsumableOffersToValidate == null || _nonConsumableOffersToValidate.Count == 0) {
			UnityEngine.Debug.LogWarning("No products to restore, ending process");
			callback(null);
		}
		else {
			UnityEngine.Debug.LogWarning("got products to restore !");
			_restorePurchasesCB = callback;
			RestoreNonConsumablesProcess();
		}
	}

	CallbackInvoker.EventCallback _restorePurchasesCB;

	/// <summary>
	/// Handles one product per call and is re-entered from the validation callbacks until the stack
	/// is empty; the callback gets each valid offer and finally null.
	/// </summary>
	private void RestoreNonConsumablesProcess() {
		if (_nonConsumableOffersToValidate == null || _nonConsumableOffersToValidate.Count == 0) {
			UnityEngine.Debug.LogWarning("No more products to restore, ending process");
			if (_restorePurchasesCB != null) {
				_restorePurchasesCB(null);
				_restorePurchasesCB = null;
			}

		}
		else {
			//get credentials for validation and server communication
			Offer offerToRestore = null;
			Product productToRestore = null;
			// Products with no matching offer are popped and dropped until one matches.
			while (offerToRestore == null && _nonConsumableOffersToValidate.Count != 0) {
				productToRestore = _nonConsumableOffersToValidate.Pop();
				if (productToRestore != null) {
					offerToRestore = LocalRegistryManager.GetLocalRegistry().GetOfferById(productToRestore.definition.id);
				}
			}

			//if no offers were found
			if (offerToRestore == null) {
				if (_restorePurchasesCB != null) {
					_restorePurchasesCB(null);
					_restorePurchasesCB = null;
				}
			}
			else {
				PurchaseModel pm = new PurchaseModel();
				pm.DollarValue = offerToRestore.DollarValue;
				pm.TransactionId = productToRestore.transactionID;
				pm.OfferId = offerToRestore.Id;
				pm.UnityReceipt = productToRestore.receipt;
				GameCommandManager.RunGameCommand<PurchaseValidationResult>("InAppValidation", pm, RestoreValidationCallback, true);
			}
		}
	}

	//Result of the server callback to validate an IAP
	private void RestoreValidationCallback(object response, RequestResultType status, string error) {
		// A failed request drops that product and moves on to the next.
		if (status != RequestResultType.Success) {
			UnityEngine.Debug.LogError("Purchase restore validation request ended with an error :: " + error);
			RestoreNonConsumablesProcess();
		}
		else {
			UnityEngine.Debug.Log("restore Validation request is successfull");
			PurchaseValidationResult result = response as PurchaseValidationResult;
			SuccesRestoreValidationCB(result);

		}
	}

	private void SuccesRestoreValidationCB(PurchaseValidationResult param) {
		PurchaseValidationResult result = param as PurchaseValidationResult;
		if (result == null) {
			UnityEngine.Debug.LogError("Purchase restore validation failed with no result.");
		}
		else {
			//read data from backend.
			Product product = UnityInAppProxy.Instance.GetPurchaseByTransactionID(result.TransactionId);
			// Only a valid answer whose transaction the proxy still knows passes the offer to the
			// callback; anything else is logged and skipped.
			if (product != null && result.purchaseIsValid) {
				Offer offerToRestore = LocalRegistryManager.GetLocalRegistry().GetOfferById(product.definition.id);
				if (_restorePurchasesCB != null) {
					_restorePurchasesCB(offerToRestore);
				}
				else {
					UnityEngine.Debug.LogError("No callback to call to process restored offer");
				}
			}
			else {
				UnityEngine.Debug.Log("server unvalidated restore purchase and has product ? : " + (product != null));
			}
		}

		//continue the process.
		RestoreNonConsumablesProcess();
	}
	#endregion
}
