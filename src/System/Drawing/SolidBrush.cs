namespace System.Drawing
{
	/// <summary>
	/// A brush of a single colour.
	/// </summary>
	public sealed class SolidBrush : Brush
	{
		public SolidBrush(Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }
	}
}
