/*
 * Loads a texture through ImageManager for this object's Image. It can set the texture as a new
 * sprite, reveal and fade in the Image, and resize the rect to the texture's pixel size. Each load
 * registers with LoadingManager and reports back when done. The held texture is released to
 * ImageManager on the next load or on destroy.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ContentImage : MonoBehaviour {

    public bool ForceTrashOldIfFailLoad = true;
    public bool ActivateOnLoaded;
    public bool ProcessAFadeOnLoad;
    public bool AutoSizeOnLoad;

    public string ImagePath;
    public bool ImageLoadedAndFaded = false;
    ImageManager.ImageLoadFinishedHandler _callback;

    public delegate void ImageLoadEvents();
    public event ImageLoadEvents OnImageFinishedFading;

    public void Start()
    {
        ImageLoadedAndFaded = false;
        // The _isLoading check stops Start from starting a second load when LoadImage ran first.
        if (!string.IsNullOrEmpty(ImagePath) && !_isLoading)
        {
            LoadImage(ImagePath);
        }
    }

    public Image image
    {
        get
        {
            if (_image == null)
                _image = GetComponent<Image>();
            return _image;
        }
    }

    Image _image;
    bool _isLoading = false;
    bool _changeSprite = false;

    public void LoadImage(string pathInContent, ImageManager.ImageLoadFinishedHandler optionalCallback = null, bool ChangeSprite = true)
    {
        LoadingManager.Instance.RegisterObjectToLoad(this);
        ImagePath = pathInContent;
        _callback = optionalCallback;
        // The sprite is replaced only if both ChangeSprite and ForceTrashOldIfFailLoad are true.
        // Otherwise the current sprite stays and only the texture and callback are handled.
        _changeSprite = ChangeSprite && ForceTrashOldIfFailLoad;

        _isLoading = true;
        ImageManager.Instance.GetTexture(pathInContent, OnSpriteLoaded);
    }

    Texture2D _texture;

    void OnSpriteLoaded(string texName, Texture2D tex)
    {
        // This is true once the component is destroyed. The texture goes straight back to
        // ImageManager, and nothing else runs, including the report to LoadingManager.
        if (this == null)
        {
            ImageManager.Instance.ReleaseTexture(tex);
            return;
        }

        // The previous texture is released before the new one is kept, so each component holds at
        // most one.
        ReleaseTexture();

        _texture = tex;

        if (_changeSprite)
        {
            // The sprite covers the whole texture with its pivot at the centre.
            Sprite mySprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            GetComponent<Image>().sprite = mySprite;
        }

        if (_callback != null)
        {
            _callback(texName, tex);
        }

        _isLoading = false;

        if (ActivateOnLoaded)
        {
            Image comp = GetComponent<Image>();
            if (ProcessAFadeOnLoad)
            {
                // Alpha is zeroed before enabling, so the Image does not show at full opacity
                // before the 1.5 s linear fade. ImageLoadedAndFaded and OnImageFinishedFading
                // follow only when the fade ends.
                Color color = comp.color;
                color.a = 0;
                comp.color = color;

                comp.enabled = true;
                comp.DOColor(new Color(color.r, color.g, color.b, 1), 1.5f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        if (OnImageFinishedFading != null)
                            OnImageFinishedFading();

                        ImageLoadedAndFaded = true;
                    });
            }
            else
            {
                ImageLoadedAndFaded = true;
                GetComponent<Image>().enabled = true;
            }
        }

        if (AutoSizeOnLoad)
        {
            RectTransform rt = transform as RectTransform;
            // Sizes are in texture pixels, so a 256x128 texture gives a 256x128 rect.
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tex.width);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tex.height);
        }
        // The report comes last, after the callback, reveal and resize have all run.
        LoadingManager.Instance.ReportObjectLoaded(this);
    }

    void ReleaseTexture()
    {
        // Release old Texture
        ImageManager.Instance.ReleaseTexture(_texture);
        _texture = null;
    }

    void OnDestroy()
    {
        ReleaseTexture();
    }
}
