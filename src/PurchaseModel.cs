/*
 * Request body for the "InAppValidation" command, serialized by Json.NET under the short key names
 * shown.
 */
using Newtonsoft.Json;

public class PurchaseModel {
	[JsonProperty("dollarValue")]
	public float DollarValue = 0;
	[JsonProperty("transactionId")]
	public string TransactionId = string.Empty;
	[JsonProperty("offerId")]
	public string OfferId = string.Empty;
	[JsonProperty("uReceipt")]
	public string UnityReceipt = string.Empty;
}
