/// <summary>
/// Android back button on the notification-request popup closes it through the canvas.
/// </summary>
public class RequestNotifsPopup : MonoBehaviourPopup
{		
	public override void HandleAndroidBackButton()
	{
		HyperCubeCanvas.Instance.CloseRequestNotifications();
	}
}
