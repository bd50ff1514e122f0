using UnityEngine;
using UnityEngine.UI;

// Scene wiring (public fields):
//   OfferButtons - one per in-app coin offer of the config, each named by its offer's id and buying it
//                  with BuyOffer(id), with a Text child for its label.
public class CoinShopScript : MonoBehaviour
{
    public Button[] OfferButtons;

    bool _displayed = false;

    public void OnEnable()
    {
        _displayed = true;
        // Each offer shows its amount and its price, which the store may only know once initialized.
        foreach (Button button in OfferButtons)
        {
            Offer offer = LocalRegistryManager.GetLocalRegistry().GetOfferById(button.name);
            if (offer != null)
            {
                button.GetComponentInChildren<Text>().text = offer.Amount.Value + " - " + offer.FormattedPrice;
            }
        }
    }

    public void OnDisable()
    {
        _displayed = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The flag limits the back key to while the shop is showing, and is cleared before closing
        // so a repeat press in the same frame does nothing.
        if (_displayed && Input.GetKeyUp(KeyCode.Escape))
        {
            _displayed = false;
            GameManager.Instance.CloseCoinShop();       
        }
    }

    public void Close()
    {
        GameManager.Instance.CloseCoinShop();
    }

    /// <summary>
    /// Buys a coin offer in-app; its coins are added once the purchase is validated.
    /// </summary>
    public void BuyOffer(string offerId)
    {
        InAppManager.Instance.PurchaseInApp(LocalRegistryManager.GetLocalRegistry().GetOfferById(offerId), OnOfferPurchased);
    }

    private void OnOfferPurchased(bool success, Offer offer)
    {
        if (success)
        {
            HyperCubeGameSaveContainer save = GameManager.Instance.GetCurrentSave();
            save.CurrencyAmount = save.CurrencyAmount.Value + offer.Amount.Value;
            HyperCubePlatform.Instance.SaveGame(true);
            GameManager.Instance.UpdateCurrencyDisplay();
        }
    }
}
