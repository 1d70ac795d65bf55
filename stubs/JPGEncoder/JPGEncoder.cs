// Stand-in for the JPGEncoder script: encodes a texture to JPEG on a worker thread, handing the
// encoding on to BitMiracle.LibJpeg.NET. The engine stand-in's textures hold no pixels, so the
// picture is a blank one of the texture's size.
using System.IO;
using System.Threading.Tasks;
using BitMiracle.LibJpeg;
using UnityEngine;

public class JPGEncoder
{
	readonly Task<byte[]> encoding;

	public JPGEncoder(Texture2D texture, float quality)
	{
		int width = texture.width, height = texture.height;
		encoding = Task.Run(() => Encode(width, height, (int)quality));
	}

	public bool isDone { get { return encoding.IsCompleted; } }

	public byte[] GetBytes() { return encoding.Result; }

	static byte[] Encode(int width, int height, int quality)
	{
		SampleRow[] rows = new SampleRow[height];
		for (int y = 0; y < height; y++) rows[y] = new SampleRow(new byte[width * 3], width, 8, 3);
		using (JpegImage image = new JpegImage(rows, Colorspace.RGB))
		using (MemoryStream output = new MemoryStream())
		{
			image.WriteJpeg(output, new CompressionParameters { Quality = quality });
			return output.ToArray();
		}
	}
}
