using Symbian.Windowing.Bmp;

namespace System.Drawing
{
	/// <summary>
	/// Draws on a Bitmap through the bitmap's native context.
	/// </summary>
	public sealed class Graphics
	{
		private CFbsBitmapDevice _device;
		private CFbsBitGc _gc;

		private Graphics(CFbsBitmapDevice device)
		{
			_device = device;
			_gc = device.CreateContext();
		}

		/// <summary>
		/// Creates a Graphics over the bitmap's context.
		/// </summary>
		/// <param name="image">The Bitmap to draw on.</param>
		/// <exception cref="T:System.ArgumentException">image is not a Bitmap.</exception>
		public static Graphics FromImage(Image image)
		{
			Bitmap bitmap = image as Bitmap;
			if (bitmap == null)
				throw new ArgumentException();
			return new Graphics(new CFbsBitmapDevice(bitmap.NativeBitmap));
		}

		/// <summary>
		/// Sets one pixel: the pen takes the colour and the point is plotted.
		/// </summary>
		internal void DrawPixel(Color color, Point point)
		{
			_gc.SetPen(color);
			_gc.Plot(point);
		}

		/// <summary>
		/// Releases the context and the device made by FromImage.
		/// </summary>
		internal void ForceDispose()
		{
			_gc.Dispose();
			_device.Dispose();
		}
	}
}
