namespace System.Drawing.Imaging
{
	/// <summary>
	/// The attributes of a locked part of a bitmap: its size, the stride of its scan lines, its
	/// format and the address of its first pixel.
	/// </summary>
	public sealed class BitmapData
	{
		internal BitmapData(int width, int height, int stride, PixelFormat format, IntPtr scan0)
		{
			Width = width;
			Height = height;
			Stride = stride;
			PixelFormat = format;
			Scan0 = scan0;
		}

		public int Width { get; }

		public int Height { get; }

		public int Stride { get; }

		public PixelFormat PixelFormat { get; }

		public IntPtr Scan0 { get; }
	}
}
