namespace System.Drawing
{
	/// <summary>
	/// A typeface name, a size in points and a style; devices turn it into a native font.
	/// </summary>
	public sealed class Font
	{
		public Font(string familyName, float emSize, FontStyle style)
		{
			Name = familyName;
			Size = emSize;
			Style = style;
		}

		public string Name { get; }

		public float Size { get; }

		public FontStyle Style { get; }
	}

	[Flags]
	public enum FontStyle
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8
	}

	public sealed class FontFamily
	{
		public FontFamily(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
