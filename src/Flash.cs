/*
 * Flashes the attached Image: FlashNow, shaped as an EventHandler, sets translucent yellow and
 * fades it to transparent white in 0.07 seconds.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class Flash : MonoBehaviour {

    private Image _flashImage;
    public Image FlashImage
    {
        get
        {
            return _flashImage;
        }
        set
        {
            _flashImage = value;
        }
    }

    // Use this for initialization
    void Start () {
        // FlashNow called before Start finds no image yet.
        _flashImage = GetComponent<Image>();
    }
	
    public void FlashNow(object sender, EventArgs e)
    {
        _flashImage.color = new Color(1, 1, 0, 0.15f);
        HypercubeUtils.KillAllTweens(FlashImage, false);
        FlashImage.DOColor(new Color(1, 1, 1, 0), 0.07f).SetEase(Ease.OutQuad);
    }
}
