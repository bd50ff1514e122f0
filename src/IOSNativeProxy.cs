/*
 * Empty iOS counterpart component with no members.
 */
using UnityEngine;


public class IOSNativeProxy : MonoBehaviour {
 
}
