using Newtonsoft.Json;
using System;
using UnityEngine;

public class HCBaseOffer
{
    [JsonProperty("dollarValue")]
    public float DollarValue;

    // identifier
    [JsonProperty("id")]
    public SecureValue<string> Id = string.Empty;

    // name of the offer
    [JsonProperty("content")]
    public SecureValue<string> Content = string.Empty;

    // amount of HCC to be given to the player - 0 if none
    [JsonProperty("amount")]
    public SecureValue<Int64> Amount = (Int64)0;

    [JsonProperty("isConsumable")]
    public bool IsConsumable = true;

    // SKU for the Google play service - empty string if not applicable
    [JsonProperty("androidSKU")]
    public string AndroidSKU = string.Empty;

    // identifier for the IOS service - empty string if not applicable
    [JsonProperty("iOSSKU")]
    public string IOSSKU = string.Empty;

    // cost in hard curency to buy this pack in our game - 0 if not applicable
    [JsonProperty("currencyCost")]
    public SecureValue<Int64> CurrencyCost = (Int64)0;   
    
    [JsonIgnore]
    public bool IsAnInApp
    {
        get
        {
            // Counts as an in-app purchase only when both store SKUs are set; an offer with just
            // one of them is treated as not an in-app.
            return !string.IsNullOrEmpty(IOSSKU) && !string.IsNullOrEmpty(AndroidSKU);
        }
    }

    [JsonIgnore]
    public string FormattedPrice
    {
        get
        {
            // Goes through the in-app manager each time, so the price text follows whatever that
            // manager returns for this offer.
            return InAppManager.Instance.GetFormattedPriceOfInApp(this);
        }
    }
}
