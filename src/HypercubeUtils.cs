using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers: JSON with the save files' converters, the backend signature, colours, fonts,
/// prefabs, screenshots and file URLs.
/// </summary>
public static class HypercubeUtils
{
    public delegate void CallbackHandler(object sender);

    private static Font _internationalFont;
    private static Dictionary<Text, Font> _localFonts = new Dictionary<Text, Font>();

    /// <summary>
    /// The same converters as FileManager, so enums go by name and SecureValues as plain values.
    /// </summary>
    public static JsonSerializer GetSerializer()
    {
        JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings());
        serializer.Converters.Add(new StringEnumConverter());
        serializer.Converters.Add(new SecureValueConverter<int>());
        serializer.Converters.Add(new SecureValueConverter<float>());
        serializer.Converters.Add(new SecureValueConverter<string>());
        serializer.Converters.Add(new SecureValueConverter<long>());
        return serializer;
    }

    public static string ToJson(object o)
    {
        StringWriter writer = new StringWriter();
        GetSerializer().Serialize(writer, o);
        return writer.ToString();
    }

    /// <summary>
    /// Lower-case hex SHA-256 of the UTF-8 of the parts joined; the backend checks the same.
    /// </summary>
    public static string HashSpecific(params string[] parts)
    {
        using (SHA256 sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(parts)));
            StringBuilder hex = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }

    public static string GetDeviceUID()
    {
        return NativeFeaturesManager.Instance.GetDeviceUID();
    }

    /// <summary>
    /// "RRGGBB", without '#'.
    /// </summary>
    public static Color ParseColor(string rrggbb)
    {
        int rgb = int.Parse(rrggbb, System.Globalization.NumberStyles.HexNumber);
        return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
    }

    public static string RGBToHex(Color color)
    {
        return string.Format("{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(color.r * 255), Mathf.RoundToInt(color.g * 255), Mathf.RoundToInt(color.b * 255));
    }

    /// <summary>
    /// Languages that need it get the international font ("Fonts/International" in Resources); the
    /// text's own font comes back when the language no longer needs it.
    /// </summary>
    public static void SwitchToLocalFont(Text text)
    {
        if (LocalizationManager.Instance.NeedsInternationnalFont)
        {
            if (_internationalFont == null)
            {
                _internationalFont = Resources.Load<Font>("Fonts/International");
            }
            if (_internationalFont != null && text.font != _internationalFont)
            {
                _localFonts[text] = text.font;
                text.font = _internationalFont;
            }
        }
        else if (_localFonts.ContainsKey(text))
        {
            text.font = _localFonts[text];
            _localFonts.Remove(text);
        }
    }

    public static void KillAllTweens(object target, bool complete)
    {
        DOTween.Kill(target, complete);
    }

    public static GameObject InstantiatePrefab(string resourcePath, Transform parent = null, Vector3 position = default(Vector3))
    {
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(resourcePath), parent);
        go.transform.localPosition = position;
        return go;
    }

    public static float RandomFloat(float a, float b)
    {
        return Random.Range(a, b);
    }

    /// <summary>
    /// The first component of type T on the root or below it whose object has that name.
    /// </summary>
    public static T FindComponent<T>(GameObject root, string childName) where T : Component
    {
        foreach (T component in root.GetComponentsInChildren<T>(true))
        {
            if (component.gameObject.name == childName)
            {
                return component;
            }
        }
        return null;
    }

    public static void SetLayerOfGo(string layerName, Transform root, bool recursive)
    {
        int layer = LayerMask.NameToLayer(layerName);
        if (layer < 0)
        {
            Debug.LogWarning("Unknown layer : " + layerName);
            return;
        }
        root.gameObject.layer = layer;
        if (recursive)
        {
            for (int i = 0; i < root.childCount; i++)
            {
                SetLayerOfGo(layerName, root.GetChild(i), true);
            }
        }
    }

    public static Texture2D ScreenShotCamera(int width, int height, Camera cam)
    {
        RenderTexture rt = new RenderTexture(width, height, 24);
        RenderTexture previous = cam.targetTexture;
        cam.targetTexture = rt;
        cam.Render();
        cam.targetTexture = previous;
        Texture2D shot = ScreenShotRenderer(width, height, rt);
        Object.Destroy(rt);
        return shot;
    }

    public static Texture2D ScreenShotRenderer(int width, int height, RenderTexture rt)
    {
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = rt;
        Texture2D shot = new Texture2D(width, height, TextureFormat.RGBA32, false);
        shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        shot.Apply();
        RenderTexture.active = previous;
        return shot;
    }

    /// <summary>
    /// Asset bundles are built per platform: "Content/Music/a.unity3d" is found under
    /// "Content/Music/Android/a.unity3d" (or iOS).
    /// </summary>
    public static string AssetBundlePath(string path)
    {
        string platform = Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";
        return string.Format("{0}/{1}/{2}", Path.GetDirectoryName(path).Replace('\\', '/'), platform, Path.GetFileName(path));
    }

    public static string PersistentDataUrl
    {
        get { return "file://" + Application.persistentDataPath; }
    }

    /// <summary>
    /// On Android the path is already a "jar:file://" URL.
    /// </summary>
    public static string StreamingAssetsUrl
    {
        get
        {
            string path = Application.streamingAssetsPath;
            return path.Contains("://") ? path : "file://" + path;
        }
    }
}
