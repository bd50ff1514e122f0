/*
 * Each time the object is enabled, replays an entrance on the digits shown by DigitDisplayer.
 * Every digit turns transparent and drops to y = -50, then fades in and springs back to y = 0.
 */
using ABC.Common;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class AnimateDigits : MonoBehaviour
{
    public BitmapDigitDisplay DigitDisplayer;
    Sequence _tweenSeq;

    void OnEnable()
    {
        // Kill(false) stops a sequence left over from an earlier enable without jumping it to its
        // end state.
        if (_tweenSeq != null)
        {
            _tweenSeq.Kill(false);
            _tweenSeq = null;
        }

        List<GameObject> DisplayedDigits = DigitDisplayer.GetDisplayedDigits();
        _tweenSeq = DOTween.Sequence();
        for (int i = 0; i < DisplayedDigits.Count; i++)
        {
            // Holders come back right to left, so reversing them animates from the leftmost
            // character. With 4 digits, the starts are at 0, 0.125, 0.25 and 0.375 s.
            GameObject digit = DisplayedDigits[DisplayedDigits.Count - 1 - i];
            float delay = i * 0.125f;
            Image img = digit.GetComponent<Image>();
            RectTransform digitTransform = digit.transform as RectTransform;
            Vector2 digitPosition = digitTransform.anchoredPosition;
            img.color = new Color(1, 1, 1, 0);
            digitTransform.anchoredPosition = new Vector2(digitPosition.x, -50);
            _tweenSeq.Insert(delay, img.DOFade(1, 0.1f));
            _tweenSeq.Insert(delay, digitTransform.DOAnchorPos(new Vector2(digitPosition.x, 0), 0.3f).SetEase(Ease.OutBack));
        }
        _tweenSeq.Play();
    }
}
