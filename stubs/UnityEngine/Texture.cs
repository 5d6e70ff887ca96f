// Stand-in for UnityEngine.Texture and Texture2D (the Unity engine is not part of this project).
// No pixels: a texture holds its size; a blank one is 2×2. It encodes as a transparent PNG of its size.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        internal const int BlankSize = 2;

        // A blank texture, as a placeholder asset.
        internal Texture2D() : this(BlankSize, BlankSize) { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        // No pixels are kept.
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new MemoryStream();
            WriteInt(header, m_Width);
            WriteInt(header, m_Height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5); // 8 bits per channel, RGBA
            WriteChunk(png, "IHDR", header.ToArray());
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + m_Width * 4]; // filter byte, then transparent pixels
                for (int y = 0; y < m_Height; y++) zlib.Write(row, 0, row.Length);
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(Stream stream, int value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            WriteInt(stream, data.Length);
            var typed = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            data.CopyTo(typed, 4);
            stream.Write(typed, 0, typed.Length);
            WriteInt(stream, (int)Crc32.Compute(typed));
        }
    }
}
