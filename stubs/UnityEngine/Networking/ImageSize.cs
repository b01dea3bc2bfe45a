// Stand-in helper for downloaded images: reads a PNG's or JPEG's pixel size from its header
// (the pixels themselves are never decoded).
namespace UnityEngine
{
    internal static class ImageSize
    {
        public static (int width, int height)? Read(byte[] data)
        {
            if (data == null) return null;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
                return (BigEndian(data, 16, 4), BigEndian(data, 20, 4));
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return null;
            var i = 2;
            while (i + 9 < data.Length)
            {
                if (data[i] != 0xFF) { i++; continue; }
                var marker = data[i + 1];
                var length = BigEndian(data, i + 2, 2);
                var isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (isFrame) return (BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                i += 2 + length;
            }
            return null;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }
    }
}
