/*
 * Names an image file format. The constructor is private, so the four static properties are the
 * only instances, and Equals is not overridden, so formats compare by reference.
 */
namespace System.Drawing.Imaging
{
	/// <summary>
	/// The file format of an image.
	/// </summary>
	public sealed class ImageFormat
	{
		private readonly string _name;

		private ImageFormat(string name)
		{
			_name = name;
		}

		public static ImageFormat Bmp { get; } = new ImageFormat("Bmp");

		public static ImageFormat Gif { get; } = new ImageFormat("Gif");

		public static ImageFormat Jpeg { get; } = new ImageFormat("Jpeg");

		public static ImageFormat Png { get; } = new ImageFormat("Png");

		public override string ToString()
		{
			return _name;
		}
	}
}
