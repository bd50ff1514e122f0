/*
 * Server reply to "InAppValidation", read by Json.NET; InAppManager looks the product up by
 * TransactionId, sent under the "purchaseID" key.
 */
using Newtonsoft.Json;

public class PurchaseValidationResult {
	[JsonProperty("purchaseIsValid")]
	public bool purchaseIsValid = false;
	[JsonProperty("receipt")]
	public string receipt;
	[JsonProperty("signature")]
	public string signature;
	[JsonProperty("logged")]
	public bool logged = false;

	[JsonProperty("purchaseID")]
	public string TransactionId = string.Empty;

	[JsonProperty("error")]
	public string error = string.Empty;

}
