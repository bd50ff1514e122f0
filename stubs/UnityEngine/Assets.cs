// Stand-in for UnityEngine (Unity engine core): asset types (textures with sizes read from PNG/JPEG headers, sprites,
// materials, meshes with real vertex data, fonts, audio clips, text assets), written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        private int _width;
        private int _height;
        private Rendering.TextureDimension _dimension = Rendering.TextureDimension.Tex2D;

        protected Texture()
        {
        }

        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
        public virtual Rendering.TextureDimension dimension { get { return _dimension; } set { _dimension = value; } }
        public int anisoLevel { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public float mipMapBias { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        /// <summary>
        /// Always gives IntPtr.Zero in this stub, unlike Unity, which gives the texture's native
        /// graphics-API pointer.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public class Texture2D : Texture
    {
        private byte[] _png;
        private readonly bool _mipChain;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The texture format is ignored in this stub, unlike Unity, which creates the texture in
        /// that format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _mipChain = mipChain;
        }


        public int mipmapCount
        {
            get { return _mipChain ? (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) + 1 : 1; }
        }

        // Reads the size from the PNG or JPEG header; the pixels themselves are not decoded.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            int w, h;
            if (data == null || !ReadImageSize(data, out w, out h))
            {
                return false;
            }
            width = w;
            height = h;
            _png = data.Length > 8 && data[0] == 0x89 && data[1] == (byte)'P' ? data : null;
            return true;
        }

        /// <summary>
        /// Only forgets a loaded PNG, so EncodeToPNG falls back to a blank image; Unity instead
        /// copies pixels from the active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            _png = null;
        }

        /// <summary>
        /// Empty in this stub; in Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        // A loaded PNG is given back as it came; otherwise a blank (nothing is rendered here) image of the texture's size.
        public byte[] EncodeToPNG()
        {
            if (_png != null)
            {
                return (byte[])_png.Clone();
            }
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < height; y++)
                {
                    z.Write(new byte[1 + width * 4], 0, 1 + width * 4);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static bool ReadImageSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteBigEndian(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBigEndian(chunk, data.Length + 8, (int)~crc);
            stream.Write(chunk, 0, chunk.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Always reports success in this stub, unlike Unity, where creating the hardware texture
        /// can fail and give false.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }

        // The pivot is given normalized and kept in pixels, as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                name = texture != null ? texture.name : string.Empty
            };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Fixed at 2000 for every shader in this stub, unlike Unity, where the queue comes from
        /// the shader itself.
        /// </summary>
        public int renderQueue { get; private set; } = 2000;

        /// <summary>
        /// Gives a new shader for any name, unlike Unity, which gives null when no shader of that
        /// name is found.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private int _renderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            _renderQueue = source._renderQueue;
            _floats = new Dictionary<string, float>(source._floats);
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        // -1 means the shader's queue.
        public int renderQueue
        {
            get { return _renderQueue >= 0 || shader == null ? _renderQueue : shader.renderQueue; }
            set { _renderQueue = value; }
        }

        public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
    }

    public sealed class Font : Object
    {
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private List<int[]> _triangles = new List<int[]> { new int[0] };

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = (Vector3[])value.Clone(); }
        }

        public int[] GetTriangles(int submesh) { return (int[])_triangles[submesh].Clone(); }
        public void SetVertices(List<Vector3> inVertices) { _vertices = inVertices.ToArray(); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            while (_triangles.Count <= submesh)
            {
                _triangles.Add(new int[0]);
            }
            _triangles[submesh] = (int[])triangles.Clone();
        }

        /// <summary>
        /// Empty in this stub; Unity reorders the mesh's data for faster rendering.
        /// </summary>
        public void Optimize() { }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<int[]> subMeshes = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                int offset = verts.Count;
                Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (Vector3 v in ci.mesh._vertices)
                {
                    verts.Add(m.MultiplyPoint3x4(v));
                }
                for (int i = 0; i < ci.mesh._vertices.Length; i++)
                {
                    norms.Add(i < ci.mesh._normals.Length ? m.MultiplyVector(ci.mesh._normals[i]).normalized : Vector3.zero);
                }
                int[] tris = ci.mesh._triangles[ci.subMeshIndex];
                int[] shifted = new int[tris.Length];
                for (int i = 0; i < tris.Length; i++)
                {
                    shifted[i] = tris[i] + offset;
                }
                if (mergeSubMeshes)
                {
                    merged.AddRange(shifted);
                }
                else
                {
                    subMeshes.Add(shifted);
                }
            }
            _vertices = verts.ToArray();
            _normals = norms.ToArray();
            _triangles = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subMeshes;
            if (_triangles.Count == 0)
            {
                _triangles.Add(new int[0]);
            }
        }
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream argument is ignored and the clip holds no sample data, unlike Unity,
            // where Create allocates sample storage that SetData can fill.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes { get { return (byte[])_bytes.Clone(); } }

        public string text
        {
            get
            {
                // A UTF-8 byte order mark is dropped, as Unity does.
                int start = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, start, _bytes.Length - start);
            }
        }

        public override string ToString() { return text; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum TextureDimension
    {
        Unknown = -1,
        None = 0,
        Any = 1,
        Tex2D = 2,
        Tex3D = 3,
        Cube = 4,
        Tex2DArray = 5,
        CubeArray = 6
    }
}
