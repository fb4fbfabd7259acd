// Stand-in for the Unity engine's Texture and Texture2D (UnityEngine): a size, no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Reads the size from a PNG or JPEG header; false when the bytes are no image.
		public bool LoadImage(byte[] data)
		{
			int w;
			int h;
			if (data == null || !ImageHeader.TryReadSize(data, out w, out h))
			{
				// The engine shows a small placeholder when the data is not an image.
				width = 8;
				height = 8;
				return false;
			}
			width = w;
			height = h;
			return true;
		}
	}

	// Reads width and height from PNG and JPEG headers.
	internal static class ImageHeader
	{
		public static bool TryReadSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
						return false;
					byte marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
					if (startOfFrame)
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
	}
}
