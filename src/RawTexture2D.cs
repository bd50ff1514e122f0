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
        // Work is only redone when the data or size changes.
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
            _prevImageData = RawImageData;
            _prevWidth = ImageDataWidth;
            _prevHeight = ImageDataHeight;
        }
    }

    private Texture2D Tex
    {
        get
        {
            DecodeData();
            return _tex;
        }
    }

    /// <summary>
    /// These accessors read the texture, decoded from the raw data on first use and whenever it changes.
    /// </summary>
    public int anisoLevel
    {
        get
        {
            return Tex.anisoLevel;
        }
    }

    public FilterMode filterMode
    {
        get
        {
            return Tex.filterMode;
        }
    }

    public float mipMapBias
    {
        get
        {
            return Tex.mipMapBias;
        }
    }

    public TextureWrapMode wrapMode
    {
        get
        {
            return Tex.wrapMode;
        }
    }

    public override UnityEngine.Rendering.TextureDimension dimension
    {
        get
        {
            return Tex.dimension;
        }

        set
        {
            Tex.dimension = value;
        }
    }

    public override int height
    {
        get
        {
            return Tex.height;
        }

        set
        {
            Tex.height = value;
        }
    }

    public override int width
    {
        get
        {
            return Tex.width;
        }

        set
        {
            Tex.width = value;
        }
    }

    public System.IntPtr GetNativeTexturePtr()
    {
        return Tex.GetNativeTexturePtr();
    }
}
