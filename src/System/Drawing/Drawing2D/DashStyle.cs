/*
 * Line dash patterns; Pen.PenStyle draws Custom as solid.
 */
namespace System.Drawing.Drawing2D
{
	public enum DashStyle
	{
		Solid,
		Dash,
		Dot,
		DashDot,
		DashDotDot,
		Custom
	}
}
