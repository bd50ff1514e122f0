// Stand-in for UnityEngine (Unity engine core): Resources (registered prefabs, text assets and images from files under the
// resources root), AssetBundle and WWW (file:// and http(s)), written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Resources.Load reads files from the resources root on disk instead of a built asset
        /// database, so text and images are the only file types it can return.
        /// </summary>
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        internal static string _root = Path.GetFullPath("Resources");
        internal static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object registered;
            if (_registered.TryGetValue(path, out registered))
            {
                if (systemTypeInstance.IsInstanceOfType(registered))
                {
                    return registered;
                }
                if (registered is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return ((GameObject)registered).GetComponent(systemTypeInstance);
                }
            }
            bool wantsText = systemTypeInstance.IsAssignableFrom(typeof(TextAsset));
            bool wantsTexture = systemTypeInstance.IsAssignableFrom(typeof(Texture2D));
            bool wantsSprite = systemTypeInstance == typeof(Sprite);
            // Unity's Resources.Load can return any asset type, such as an audio clip or a
            // material; this stub gives null for every type other than a text asset, a texture or
            // a sprite, unless the path was registered.
            if (!wantsText && !wantsTexture && !wantsSprite)
            {
                return null;
            }
            string key = path + "|" + systemTypeInstance.Name;
            Object asset;
            if (_loaded.TryGetValue(key, out asset))
            {
                return asset;
            }
            string file = wantsText ? FindFile(path, TextExtensions) : null;
            if (file != null)
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if ((file = FindFile(path, ImageExtensions)) != null && (wantsTexture || wantsSprite))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file));
                texture.name = Path.GetFileNameWithoutExtension(file);
                asset = wantsSprite ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
            }
            else
            {
                return null;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            _loaded[key] = asset;
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        /// <summary>
        /// The request is complete before it is returned, whereas a Unity ResourceRequest finishes
        /// loading over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request._asset = Load(path, type);
            request.Complete();
            return request;
        }

        /// <summary>
        /// Only drops the asset from this stub's cache so that the next Load makes a new object;
        /// Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(_loaded))
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    _loaded.Remove(pair.Key);
                }
            }
        }

        internal static void Clear()
        {
            _registered.Clear();
            _loaded.Clear();
        }

        private static string FindFile(string path, string[] extensions)
        {
            foreach (string extension in extensions)
            {
                string file = Path.Combine(_root, path + extension);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }
    }

    // Bundles are not decoded: an existing file opens, and a loaded asset is an empty one of the asked type and name.
    public sealed class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            return path != null && File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Does nothing in this stub; Unity frees the bundle and, when the flag is true, also
        /// destroys the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    // Reads file:// (and Android jar:file://...!/assets/, mapped to streamingAssetsPath) at once, and http(s) in the background.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _http = new HttpClient();
        private readonly Task<byte[]> _download;
        private byte[] _bytes;
        private string _error;
        private bool _fromFile;

        public WWW(string url)
        {
            this.url = url;
            string path = FilePath(url);
            if (path != null)
            {
                _fromFile = true;
                if (File.Exists(path))
                {
                    _bytes = File.ReadAllBytes(path);
                }
                else
                {
                    _error = "Couldn't open file " + path;
                }
            }
            else
            {
                try
                {
                    _download = _http.GetByteArrayAsync(url);
                }
                catch (Exception e)
                {
                    _fromFile = true;
                    _error = e.Message;
                }
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return _download == null || _download.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                Finish();
                return _error;
            }
        }

        public byte[] bytes
        {
            get
            {
                Finish();
                return _bytes ?? new byte[0];
            }
        }

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                if (!tex.LoadImage(bytes))
                {
                    // Unity gives a small "missing" texture when the data is no image.
                    tex = new Texture2D(8, 8);
                }
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                Finish();
                return _bytes != null && _error == null ? new AssetBundle { name = Path.GetFileName(url) } : null;
            }
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose aborts a running request and frees its data.
        /// </summary>
        public void Dispose() { }

        private void Finish()
        {
            if (_fromFile || _download == null || _bytes != null || _error != null)
            {
                return;
            }
            try
            {
                _bytes = _download.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }

        private static string FilePath(string url)
        {
            if (url.StartsWith("jar:file://", StringComparison.Ordinal) && url.Contains("!/assets/"))
            {
                return Path.Combine(Application.streamingAssetsPath, url.Substring(url.IndexOf("!/assets/", StringComparison.Ordinal) + 9));
            }
            if (url.StartsWith("file://", StringComparison.Ordinal))
            {
                return Uri.UnescapeDataString(url.Substring(7));
            }
            return null;
        }
    }
}
