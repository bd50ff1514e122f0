/// <summary>
/// Popup whose Android back button acts as the cross-promo close button.
/// </summary>
public class CrossPromoPopup : MonoBehaviourPopup
{
    public override void HandleAndroidBackButton()
    {
        HyperCubeCanvas.Instance.OnCrossPromoClosedClicked();
    }
}
