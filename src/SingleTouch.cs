/*
 * Disables multi-touch input when this component starts, so only one touch registers.
 */
using UnityEngine;

public class SingleTouch : MonoBehaviour
{

	void Start ()
	{
		Input.multiTouchEnabled = false;
	}
}
