// Part of the Unity engine stand-in: the CRC-32 checksum (as in zip and PNG), for stable hashes and PNG chunks.
namespace UnityEngine
{
    internal static class Crc32
    {
        static readonly uint[] s_Table = MakeTable();

        internal static uint Compute(byte[] data) { return Compute(data, 0, data.Length); }

        internal static uint Compute(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) crc = s_Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        static uint[] MakeTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }
    }
}
