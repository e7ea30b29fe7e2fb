using System.Drawing.Drawing2D;
using Symbian.Windowing;

namespace System.Drawing
{
	/// <summary>
	/// A pen of a colour, a width and a dash style.
	/// </summary>
	public sealed class Pen
	{
		public Pen(Color color) : this(color, 1f)
		{
		}

		public Pen(Color color, float width)
		{
			Color = color;
			Width = width;
			DashStyle = DashStyle.Solid;
		}

		public Color Color { get; set; }

		public float Width { get; set; }

		public DashStyle DashStyle { get; set; }

		/// <summary>
		/// The Symbian pen style for the dash style; a custom dash draws solid.
		/// </summary>
		internal TPenStyle PenStyle
		{
			get
			{
				switch (DashStyle)
				{
					case DashStyle.Dash:
						return TPenStyle.EDashedPen;
					case DashStyle.Dot:
						return TPenStyle.EDottedPen;
					case DashStyle.DashDot:
						return TPenStyle.EDotDashPen;
					case DashStyle.DashDotDot:
						return TPenStyle.EDotDotDashPen;
					default:
						return TPenStyle.ESolidPen;
				}
			}
		}
	}
}
