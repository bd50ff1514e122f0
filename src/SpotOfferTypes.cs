/// <summary>
/// The offers shown at a spot between runs; written by name in the save.
/// </summary>
public enum SpotOfferTypes
{
    Share,
    Gatcha,
    PeriodicGift,
    VideoGift,
    Challenge,
    RemoveAds,
    BuyIndy,
    Rate
}
