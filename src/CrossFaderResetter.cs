/*
 * Puts the RectTransform back at its Awake anchored position on every disable.
 */
using UnityEngine;

public class CrossFaderResetter : MonoBehaviour {

    private Vector2 _refPos;

    void Awake()
    {
        _refPos = (transform as RectTransform).anchoredPosition;
    }

    void OnDisable()
    {
        (transform as RectTransform).anchoredPosition = _refPos;
    }
}
