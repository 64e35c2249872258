// Stand-in for UnityEngine.Texture2D: a texture that knows its size. LoadImage reads the
// size from PNG or JPEG data; no pixels are decoded or drawn.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		// a blank placeholder for an image that is not here (Resources.Load)
		Texture2D() { }

		public Texture2D(int width, int height)
		{
			textureWidth = width;
			textureHeight = height;
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// takes the image's size like the engine does; false (size kept) when the data is no PNG or JPEG
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ReadPngSize(data, out w, out h) && !ReadJpegSize(data, out w, out h)) return false;
			textureWidth = w;
			textureHeight = h;
			return true;
		}

		static bool ReadPngSize(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}

		// walks the JPEG segments to the first start-of-frame marker, which holds height and width
		static bool ReadJpegSize(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < data.Length)
			{
				if (data[i] != 0xFF) return false;
				byte marker = data[i + 1];
				if (marker == 0xFF) { i++; continue; }
				int length = data[i + 2] << 8 | data[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = data[i + 5] << 8 | data[i + 6];
					w = data[i + 7] << 8 | data[i + 8];
					return true;
				}
				i += 2 + length;
			}
			return false;
		}
	}
}
