/*
 * Android back button on the rating popup goes to the canvas's rating-close handler.
 */
using UnityEngine;

public class RatingPopup : MonoBehaviourPopup
{		
	public override void HandleAndroidBackButton()
	{
		HyperCubeCanvas.Instance.OnRatingPopupCloseClicked();
	}
}
