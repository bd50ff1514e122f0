/*
 * Destroys this coin bonus's whole GameObject when Disable is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinBonusBehaviour : MonoBehaviour
{
    public void Disable()
    {
        Destroy(gameObject);
    }
}
