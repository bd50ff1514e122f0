/*
 * Wraps Unity Purchasing behind one shared instance. Products are registered on a
 * ConfigurationBuilder, Initialize hands the builder and this listener to UnityPurchasing, and the
 * store's callbacks are passed on through three event delegates. Purchases are left pending and
 * kept in a list until ValidatePurchaseAndClean confirms and removes them. The expected order is
 * PreInitialize, which creates that list and clears registered products, then RegisterInApp for
 * each offer, then Initialize; iOS restore goes through the Apple extension and InAppManager.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Linq;

// Implementing IStoreListener enables this class to receive messages from Unity Purchasing.
public class UnityInAppProxy : IStoreListener
{
	#region Events
	/// <summary>
	/// These delegates are invoked without a null check, so each must be assigned before Initialize
	/// or any purchase.
	/// </summary>
	public CallbackInvoker.EventCallback StoreInitialized;
	public CallbackInvoker.EventCallback ProductPurchaseComplete;
	public CallbackInvoker.EventCallback ProductPurchaseFailed;
	#endregion

	static UnityInAppProxy _instance = new UnityInAppProxy();
	public static UnityInAppProxy Instance
	{
		get
		{
			return _instance;
		}
	}

	private bool _iapReady = false;
	private ConfigurationBuilder _builder = null;
	private IStoreController _controller = null;
	private IExtensionProvider _extensions = null;


	#region Lifecycle
	private UnityInAppProxy()
	{
		_iapReady = false;
		// The builder is created here, and again in Initialize if missing; PreInitialize reuses it
		// and only empties its product set.
		_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
	}

	public void PreInitialize()
	{
		_iapReady = false;

		if (_builder != null && _builder.products != null)
		{
			_builder.products.Clear();
		}

		// Must run before any purchase reaches ProcessPurchase, which calls Find on this list.
		_purchasedProductsToValidate = new List<Product>();
	}

	public void RegisterInApp(Offer offer)
	{
		// The offer's id becomes the product id, with its Android and iOS SKUs mapped to the
		// Google Play and Apple stores.
		_builder.AddProduct(offer.Id, offer.IsConsumable ? ProductType.Consumable : ProductType.NonConsumable, new IDs
		{ 
			{ offer.AndroidSKU, GooglePlay.Name },
			{ offer.IOSSKU, AppleAppStore.Name },
		});
	}

	public void Initialize()
	{
		if (_builder == null)
		{
			_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		}

		UnityPurchasing.Initialize(this, _builder);
	}
	
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{	
		_iapReady = true;
		_controller = controller;
		_extensions = extensions;

		foreach(Product p in controller.products.all)
		{
			Debug.Log("HC :: Got info for inapp :: " + p.definition.storeSpecificId);
		}

		StoreInitialized(true);
		Debug.Log("InApp Initlization Complete");
	}
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.LogError("Error loading inapp store : " + error.ToString());
		_iapReady = false;
		_controller = null;
		_extensions = null;
		StoreInitialized(false);
	}

	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		ProductPurchaseFailed(p);
	}
	#endregion

	/// <summary>
	/// Stores each purchase once per transaction id, so a transaction delivered again isn't listed
	/// twice, yet ProductPurchaseComplete is raised every time. Returning Pending keeps the
	/// transaction open until ConfirmPendingPurchase.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{	
		if (e != null && e.purchasedProduct != null)
		{
			if(_purchasedProductsToValidate.Find(O => O.transactionID == e.purchasedProduct.transactionID) == null)
			{
				_purchasedProductsToValidate.Add(e.purchasedProduct);
			}

			ProductPurchaseComplete(e.purchasedProduct);
		}
		else
		{
			Debug.LogError("Purchase data unconsistant");
		}

		return PurchaseProcessingResult.Pending;
	}

	/// <summary>
	/// Returns null and logs when the store isn't initialized or the id is unknown.
	/// </summary>
	public string GetInAppLocalizedPrice(string offerId)
	{
		if(_controller != null)
		{
			Product product = _controller.products.WithID(offerId);
			if(product != null && product.metadata != null)
			{
				return product.metadata.localizedPriceString;
			}
		}
		Debug.LogError("Failed getiing price of offer :: " + offerId);

		return null;
	}

	#region validation purchases
	public void PurchaseProduct(string productId)
	{
		// Requires an initialized store, because the controller is only set by OnInitialized.
		_controller.InitiatePurchase(productId);
	}

	List<Product> _purchasedProductsToValidate;

	/// <summary>
	/// Returns the first waiting purchase whose product id matches the offer's id, or null.
	/// </summary>
	public Product GetPurchaseByOffer(Offer offer)
	{
		if(_purchasedProductsToValidate != null)
		{
			foreach (Product p in _purchasedProductsToValidate)
			{
				if (p.definition.id == offer.Id)
				{
					return p;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps the last match, although ProcessPurchase stores at most one product per transaction
	/// id.
	/// </summary>
	public Product GetPurchaseByTransactionID(string transactionID)
	{
		Product ret = null;
		
		if(_purchasedProductsToValidate != null)
		{
			foreach (Product p in _purchasedProductsToValidate)
			{
				if (p.transactionID == transactionID)
				{
					ret = p;
				}
			}
		}
		return ret;
	}

	public string GetPurchaseSKUFromTransactionID(string tID)
	{
		if(_purchasedProductsToValidate != null)
		{
			foreach (Product p in _purchasedProductsToValidate)
			{
				if (p.transactionID == tID)
				{
					return p.definition.storeSpecificId;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Confirms the pending transaction with the store and drops it from the list; an unknown id
	/// only logs an error.
	/// </summary>
	public void ValidatePurchaseAndClean(string transactionID)
	{
		Product ret = null;
		
		if(_purchasedProductsToValidate != null)
		{
			foreach (Product p in _purchasedProductsToValidate)
			{
				if (p.transactionID == transactionID)
				{
					ret = p;
				}
			}
		}
		if( ret != null)
		{
			_controller.ConfirmPendingPurchase(ret);
			_purchasedProductsToValidate.Remove(ret);
		}
		else
		{
			Debug.LogError ("Product to validate not found :: " + transactionID);
		}
	}

	public List<Product> WaitingValidationPurchases()
	{
		// Returns the live list itself, so any change by the caller changes what waits for
		// validation.
		return _purchasedProductsToValidate;
	}
	#endregion


	#region restore
	/// <summary>
	/// Answers null at once when the store hasn't initialized; otherwise it keeps the callback for
	/// the Apple restore result, and each request replaces the kept callback.
	/// </summary>
	public void TryRestorePurchasesForIOS(CallbackInvoker.EventCallback callback)
	{
		if(_extensions == null)
		{
			Debug.LogWarning("Extension obj is null, failing to restore");
			callback(null);
			return;
		}

		Debug.Log("Requesting restore");

		_restoreCB = callback;
		_extensions.GetExtension<IAppleExtensions>().RestoreTransactions(OnAskForRestoreResult);
	}

	/// <summary>
	/// On success InAppManager restores non-consumables and reports through RestoreCallack; on
	/// failure the kept callback receives "LoginFailed".
	/// </summary>
	private void OnAskForRestoreResult(bool result)
	{	
		Debug.Log("Restore request received answer :: " + result);
		if(result)
		{
			InAppManager.Instance.RestoreNonConsumable(RestoreCallack);
		}
		else
		{
			RestoreCallack("LoginFailed");
		}
	}
	CallbackInvoker.EventCallback _restoreCB;
	void RestoreCallack(object param)
	{
		if(_restoreCB != null)
		{
			_restoreCB(param);
		}
	}
	#endregion
}
