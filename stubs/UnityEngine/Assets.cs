// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: the asset types. Nothing is drawn
// or played, so art is a blank placeholder that keeps its name and what it is given.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// A text or binary file of the Resources folder.
    /// </summary>
    public class TextAsset : Object
    {
        private byte[] mBytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            mBytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes, string name)
        {
            mBytes = bytes;
            mName = name;
        }

        /// <summary>
        /// The file as UTF-8 text, without a byte-order mark.
        /// </summary>
        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(mBytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public enum TextureFormat
    {
        RGB24,
        ARGB32
    }

    /// <summary>
    /// An image: its size is kept, its pixels are not.
    /// </summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>
    /// An image in memory. Loaded bytes are kept and its size read from a PNG header; encoding gives the
    /// bytes it was loaded from, or a blank PNG (transparent) or JPEG (black) of its size.
    /// </summary>
    public class Texture2D : Texture
    {
        private byte[] mData;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        internal Texture2D() : this(1, 1)
        {
        }

        /// <summary>
        /// Takes PNG or JPEG bytes; false for anything else.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 4)
            {
                return false;
            }
            bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
            bool jpg = data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpg)
            {
                return false;
            }
            mData = data;
            if (png)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            return mData ?? BlankPng(width, height);
        }

        public byte[] EncodeToJPG(int quality)
        {
            return mData ?? BlankJpg(width, height);
        }

        /// <summary>
        /// A valid, fully transparent PNG of the given size.
        /// </summary>
        internal static byte[] BlankPng(int width, int height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            List<byte> png = new List<byte> { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            byte[] ihdr = new byte[13];
            WriteInt(ihdr, 0, width);
            WriteInt(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            AddChunk(png, "IHDR", ihdr);
            byte[] raw = new byte[(width * 4 + 1) * height];
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(ms, System.IO.Compression.CompressionLevel.Optimal, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                AddChunk(png, "IDAT", ms.ToArray());
            }
            AddChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// A valid baseline JPEG, one grey channel, all black, of the given size. Every 8x8 block has
        /// no detail: the first block's DC coefficient is -1024 (black), each later block repeats it
        /// (DC difference 0) and ends at once (EOB). Huffman codes: DC size 0 is '0', size 11 is '10';
        /// the AC end of block is '0'.
        /// </summary>
        internal static byte[] BlankJpg(int width, int height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            List<byte> jpg = new List<byte> { 0xFF, 0xD8 };
            AddSegment(jpg, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            byte[] quantization = new byte[65];
            for (int i = 1; i < quantization.Length; i++)
            {
                quantization[i] = 1;
            }
            AddSegment(jpg, 0xDB, quantization);
            AddSegment(jpg, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0 });
            byte[] tables = new byte[1 + 16 + 2 + 1 + 16 + 1];
            tables[0] = 0x00;
            tables[1] = 1;
            tables[2] = 1;
            tables[17] = 0;
            tables[18] = 11;
            tables[19] = 0x10;
            tables[20] = 1;
            tables[36] = 0x00;
            AddSegment(jpg, 0xC4, tables);
            AddSegment(jpg, 0xDA, new byte[] { 1, 1, 0x00, 0, 63, 0 });

            // First block: DC size 11 ('10'), -1024 as its 11 bits (1023), EOB; then '0' '0' a block.
            int blocks = ((width + 7) / 8) * ((height + 7) / 8);
            int bits = 0;
            int bitCount = 0;
            Action<int, int> put = (value, count) =>
            {
                for (int k = count - 1; k >= 0; k--)
                {
                    bits = (bits << 1) | ((value >> k) & 1);
                    if (++bitCount == 8)
                    {
                        jpg.Add((byte)bits);
                        if (bits == 0xFF)
                        {
                            jpg.Add(0);
                        }
                        bits = 0;
                        bitCount = 0;
                    }
                }
            };
            put(2, 2);
            put(1023, 11);
            put(0, 1);
            for (int i = 1; i < blocks; i++)
            {
                put(0, 2);
            }
            if (bitCount > 0)
            {
                put(0xFF, 8 - bitCount);
            }
            jpg.Add(0xFF);
            jpg.Add(0xD9);
            return jpg.ToArray();
        }

        private static void AddSegment(List<byte> jpg, byte marker, byte[] data)
        {
            jpg.Add(0xFF);
            jpg.Add(marker);
            jpg.Add((byte)((data.Length + 2) >> 8));
            jpg.Add((byte)(data.Length + 2));
            jpg.AddRange(data);
        }

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void AddChunk(List<byte> png, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteInt(len, 0, data.Length);
            png.AddRange(len);
            byte[] typed = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            data.CopyTo(typed, 4);
            png.AddRange(typed);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            byte[] c = new byte[4];
            WriteInt(c, 0, (int)(crc ^ 0xFFFFFFFF));
            png.AddRange(c);
        }
    }

    /// <summary>
    /// A render target: nothing is drawn into it.
    /// </summary>
    public class RenderTexture : Texture
    {
    }

    /// <summary>
    /// A rectangle of a texture, drawn by a SpriteRenderer (nothing is drawn here).
    /// </summary>
    public class Sprite : Object
    {
        internal Sprite()
        {
            rect = new Rect(0f, 0f, 1f, 1f);
            pixelsPerUnit = 100f;
        }

        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// Size in world units.
        /// </summary>
        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.rect = rect;
            s.pixelsPerUnit = pixelsPerUnit;
            s.mName = texture != null ? texture.name : string.Empty;
            return s;
        }
    }

    /// <summary>
    /// A sound: nothing is played, but its length comes from its file, a PCM WAV whose header gives the
    /// rate, the channels and the bits of a sample, and whose data chunk holds the samples. Without a
    /// readable WAV it has no samples, so its length is 0.
    /// </summary>
    public class AudioClip : Object
    {
        private float mLength;

        public float length { get { return mLength; } }

        /// <summary>
        /// Walks the RIFF chunks after "WAVE" (each an id, a little-endian size and its bytes, padded to
        /// an even size; a size past the end of the file stops at the end): "fmt " gives channels (at 2),
        /// rate (at 4) and bits a sample (at 14); "data" its size in bytes. The length is the sample frames
        /// (size / (channels x bytes a sample)) over the rate.
        /// </summary>
        internal void ReadWav(byte[] wav)
        {
            int channels = 0, rate = 0, bits = 0;
            for (int at = 12; at + 8 <= wav.Length; )
            {
                string id = Encoding.ASCII.GetString(wav, at, 4);
                int body = at + 8;
                int size = BitConverter.ToInt32(wav, at + 4);
                if (size < 0 || size > wav.Length - body)
                {
                    size = wav.Length - body;
                }
                if (id == "fmt " && size >= 16 && body + 16 <= wav.Length)
                {
                    channels = BitConverter.ToInt16(wav, body + 2);
                    rate = BitConverter.ToInt32(wav, body + 4);
                    bits = BitConverter.ToInt16(wav, body + 14);
                }
                else if (id == "data" && channels > 0 && rate > 0 && bits > 0)
                {
                    int frames = size / (channels * ((bits + 7) / 8));
                    mLength = (float)frames / rate;
                    return;
                }
                at = body + size + (size & 1);
            }
        }
    }

    public class AnimationClip : Object
    {
    }

    /// <summary>
    /// A shader, known by name only.
    /// </summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        /// <summary>
        /// The shader of that name; the same object each time.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!sShaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.mName = name;
                sShaders[name] = s;
            }
            return s;
        }
    }

    /// <summary>
    /// A material: a shader, a colour and the values set on it.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
            mName = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mName = source.mName;
            mValues = new Dictionary<string, object>(source.mValues);
        }

        internal Material() : this((Shader)null)
        {
        }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }

        public void SetInt(string name, int value) { mValues[name] = value; }
        public void SetColor(string name, Color value) { mValues[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { mValues[name + "_ST_Offset"] = value; }
    }

    /// <summary>
    /// A font asset (text is measured by the game's own fonts; this one only has a name).
    /// </summary>
    public class Font : Object
    {
    }

    public enum MeshTopology
    {
        Lines
    }

    /// <summary>
    /// Geometry: vertices, colours and indices are kept.
    /// </summary>
    public class Mesh : Object
    {
        private int[][] mIndices = new int[1][];

        public Vector3[] vertices { get; set; }
        public Color[] colors { get; set; }

        /// <summary>
        /// The smallest box around the vertices, from their least and greatest coordinates.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                if (vertices == null || vertices.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector3 lo = vertices[0], hi = vertices[0];
                foreach (Vector3 v in vertices)
                {
                    lo = Vector3.Min(lo, v);
                    hi = Vector3.Max(hi, v);
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            colors = new Color[0];
            mIndices = new int[1][];
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh >= mIndices.Length)
            {
                Array.Resize(ref mIndices, submesh + 1);
            }
            mIndices[submesh] = indices;
        }
    }
}
