/*
 * A brush that only stores the given image and returns it from Image.
 */
namespace System.Drawing
{
	public sealed class TextureBrush : Brush
	{
		Image _bitmap;

		public TextureBrush (Image bitmap)
		{
			this._bitmap = bitmap;
		}

		public Image Image 
		{
			get {
				return _bitmap;
			}
		}
	}
}
