using Symbian.Windowing;

namespace System.Drawing
{
	/// <summary>
	/// A clipping region over a native RRegion.
	/// </summary>
	public sealed class Region
	{
		public Region(Rectangle rect)
		{
			NativeObject = new RRegion(rect);
		}

		internal RRegion NativeObject { get; }
	}
}
