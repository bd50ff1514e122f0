/*
 * A popup whose Android back button hands closing over to the canvas's exit handler.
 */
using UnityEngine; 

public class ExitgamePopup : MonoBehaviourPopup
{
	public override void HandleAndroidBackButton ()
	{
		HyperCubeCanvas.Instance.OnExitgamePopUpClosed();
	}

}
