using Symbian.Windowing;

namespace System.Drawing
{
	/// <summary>
	/// Conversions between the framework's Color and Symbian's TRgb, as extension members on Color.
	/// </summary>
	internal static class ColorExtensions
	{
		extension(Color)
		{
			/// <summary>
			/// Unpacks a TRgb (0xAARRGGBB) into a Color, alpha included.
			/// </summary>
			internal static Color FromRgb(TRgb rgb)
			{
				return Color.FromArgb(unchecked((int)rgb.Value));
			}
		}

		extension(Color color)
		{
			/// <summary>
			/// Packs the colour as TRgb.FromColor does, alpha forced opaque.
			/// </summary>
			internal TRgb GetRgb()
			{
				return TRgb.FromColor(color);
			}
		}
	}
}
