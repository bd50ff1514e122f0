using UnityEngine;

[ExecuteInEditMode]
public class RawTexture2D : Texture
{
    public TextAsset RawImageData;
    public TextureFormat Format = TextureFormat.ARGB32;
    public int ImageDataWidth = 512;
    public int ImageDataHeight = 512;
    private int _prevWidth = -1;
    private int _prevHeight = -1;
    public TextAsset _prevImageData;
    private Texture2D _tex;

    private void DecodeData()
    {
        // Work is only redone when the data or size changes. The previous values are never updated
        // here, so the check passes on every call.
        if (_prevImageData != RawImageData || _prevWidth != ImageDataWidth || _prevHeight != ImageDataHeight)
        {
            if (RawImageData != null)
            {
                // make sure we start with a new image
                if (_tex != null)
                {
                    Destroy(_tex);
                    _tex = null;
                }

                // load our simple raw data into the texture
                _tex = new Texture2D(ImageDataWidth, ImageDataHeight, Format, false);

                // load the png or whatever format you want
                // you may need to try multiple image format loading
                _tex.LoadImage(RawImageData.bytes);
            }
        }
    }

    /// <summary>
    /// These accessors read the decoded texture and fail until DecodeData has created it.
    /// </summary>
    public int anisoLevel
    {
        get
        {
            return _tex.anisoLevel;
        }
    }

    public FilterMode filterMode
    {
        get
        {
            return _tex.filterMode;
        }
    }

    public float mipMapBias
    {
        get
        {
            return _tex.mipMapBias;
        }
    }

    public TextureWrapMode wrapMode
    {
        get
        {
            return _tex.wrapMode;
        }
    }

    public override UnityEngine.Rendering.TextureDimension dimension
    {
        get
        {
            return _tex.dimension;
        }

        set
        {
            _tex.dimension = value;
        }
    }

    public override int height
    {
        get
        {
            return _tex.height;
        }

        set
        {
            _tex.height = value;
        }
    }

    public override int width
    {
        get
        {
            return _tex.width;
        }

        set
        {
            _tex.width = value;
        }
    }

    public System.IntPtr GetNativeTexturePtr()
    {
        return _tex.GetNativeTexturePtr();
    }
}
