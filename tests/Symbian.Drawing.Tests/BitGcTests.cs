/*
 * Tests CFbsBitGc and CFbsBitmapDevice by drawing on small Bitmaps. Results are read back either
 * as a letter grid from Grid or as the call log from TakeLog, built by Log. Each test gets its
 * context from NewGc and ends with Release, which disposes the context and then its device before
 * the using blocks dispose the Bitmaps. Log-comparing tests call TakeLog first, so the compared
 * text holds only the calls made after it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using Symbian.Windowing.Bmp;
using Symbian.Windowing.Fonts;
using Xunit;

namespace Symbian.Drawing.Tests
{
	public class BitGcTests
	{
		/// <summary>
		/// A Brush that is neither solid nor texture, so SetBrush throws ArgumentException for it.
		/// </summary>
		private class OtherBrush : Brush
		{
		}

		/// <summary>
		/// ARGB values in the order of Grid's letters "WKRGBY".
		/// </summary>
		private static readonly int[] Palette = new[] { Color.White, Color.Black, Color.Red, Color.Lime, Color.Blue, Color.Yellow }.Select(c => c.ToArgb()).ToArray();

		private static CFbsBitGc NewGc(Bitmap bitmap)
		{
			return new CFbsBitmapDevice(bitmap.NativeBitmap).CreateContext();
		}

		private static void Release(CFbsBitGc gc)
		{
			gc.Dispose();
			gc.Device.Dispose();
		}

		/// <summary>
		/// The pixels as letters (White, blacK, Red, Green, Blue, Yellow), rows split by '/'.
		/// </summary>
		private static string Grid(Bitmap bitmap)
		{
			// A pixel matching no Palette entry shows as '?'. Each row adds a '/' after it, so in
			// a grid of width w cell x,y is at y*(w+1)+x.
			return string.Join("/", Enumerable.Range(0, bitmap.Height).Select(y => new string(Enumerable.Range(0, bitmap.Width)
				.Select(x => Array.IndexOf(Palette, bitmap.GetPixel(x, y).ToArgb())).Select(i => i < 0 ? '?' : "WKRGBY"[i]).ToArray())));
		}

		private static string Log(CFbsBitGc gc, params string[] lines)
		{
			// Replaces each @ with the context pointer in lowercase hex and prefixes "bitgdi
			// CFbsBitGc::", one newline-ended line per call.
			return string.Concat(lines.Select(l => $"bitgdi CFbsBitGc::{l.Replace("@", $"0x{gc.Pointer.ToInt64():x}")}\n"));
		}

		/// <summary>
		/// The 2x2 image holds red, green and blue, and its unset pixel 1,1 reads black, which
		/// BuildTransparentMask(Color.Black) masks. With the mask that pixel leaves the white
		/// target showing; without it, black is copied; with invert only that pixel is drawn. Form
		/// 1 draws only column 1 (green, black), form 2 stretches to 4x4, and form 3 uses BitBlt,
		/// which copies black.
		/// </summary>
		[Theory]
		[InlineData(0, false, true, "WWWW/WRGW/WBWW/WWWW")]
		[InlineData(0, false, false, "WWWW/WRGW/WBKW/WWWW")]
		[InlineData(0, true, true, "WWWW/WWWW/WWKW/WWWW")]
		[InlineData(1, false, true, "WWWW/WGWW/WWWW/WWWW")]
		[InlineData(1, false, false, "WWWW/WGWW/WKWW/WWWW")]
		[InlineData(2, false, true, "RRGG/RRGG/BBWW/BBWW")]
		[InlineData(2, false, false, "RRGG/RRGG/BBKK/BBKK")]
		[InlineData(2, true, true, "WWWW/WWWW/WWKK/WWKK")]
		[InlineData(3, false, true, "WWWW/WRGW/WBKW/WWWW")]
		public void DrawImageCopiesThroughTheMask(int form, bool invert, bool useMask, string expected)
		{
			using (var image = new Bitmap(2, 2))
			using (var target = new Bitmap(4, 4))
			{
				image.SetPixel(0, 0, Color.Red);
				image.SetPixel(1, 0, Color.Lime);
				image.SetPixel(0, 1, Color.Blue);
				image.BuildTransparentMask(Color.Black);
				var gc = NewGc(target);
				gc.Clear();
				if (form == 0)
					gc.DrawImage(image, new Point(1, 1), invert, useMask);
				else if (form == 1)
					gc.DrawImage(image, new Point(1, 1), new Rectangle(1, 0, 1, 2), invert, useMask);
				else if (form == 2)
					gc.DrawImage(image, new Rectangle(0, 0, 4, 4), new Rectangle(0, 0, 2, 2), invert, useMask);
				else
					gc.BitBlt(image.NativeBitmap, new Point(1, 1));
				Release(gc);
				Assert.Equal(expected, Grid(target));
			}
		}

		/// <summary>
		/// The single mask byte is overwritten with 0x80 after BuildTransparentMask. Red over white
		/// then ends with green and blue at 0x7F, or at 0x80 when inverted.
		/// </summary>
		[Theory]
		[InlineData(false, 0xFFFF7F7Fu)]
		[InlineData(true, 0xFFFF8080u)]
		public void GreyMaskBlendsByItsValue(bool invert, uint expected)
		{
			using (var image = new Bitmap(1, 1))
			using (var target = new Bitmap(1, 1))
			{
				image.SetPixel(0, 0, Color.Red);
				image.BuildTransparentMask(Color.Black);
				Marshal.WriteByte(image.NativeBitmapMask.Scan0, 0x80);
				var gc = NewGc(target);
				gc.Clear();
				gc.DrawImage(image, new Rectangle(0, 0, 1, 1), new Rectangle(0, 0, 1, 1), invert, true);
				Release(gc);
				Assert.Equal(expected, (uint)target.GetPixel(0, 0).ToArgb());
			}
		}

		/// <summary>
		/// setPen changes the outline: false gives the blue pen, while true gives the brush's red,
		/// white with no brush, or black for the texture. The inside is red, yellow or white by
		/// brush.
		/// </summary>
		[Theory]
		[InlineData("null", false, 'B', 'W')]
		[InlineData("null", true, 'W', 'W')]
		[InlineData("solid", false, 'B', 'R')]
		[InlineData("solid", true, 'R', 'R')]
		[InlineData("texture", false, 'B', 'Y')]
		[InlineData("texture", true, 'K', 'Y')]
		public void DrawRectangleFillsWithTheBrushAndOutlinesWithThePen(string kind, bool setPen, char edge, char inside)
		{
			using (var pattern = new Bitmap(2, 2))
			using (var target = new Bitmap(5, 5))
			{
				pattern.SetPixel(0, 0, Color.Yellow);
				var brush = kind == "solid" ? new SolidBrush(Color.Red) : kind == "texture" ? new TextureBrush(pattern) : (Brush)null;
				var gc = NewGc(target);
				gc.Clear();
				gc.SetPen(Color.Blue);
				gc.SetBrush(brush, setPen);
				gc.DrawRectangle(new Rectangle(1, 1, 3, 3));
				Release(gc);
				var grid = Grid(target);
				// Rows are five letters plus '/', so 6+1 is cell 1,1, 18+3 is 3,3, 12+2 is 2,2 and
				// 24+4 is corner 4,4.
				Assert.Equal((edge, edge, inside), (grid[6 + 1], grid[18 + 3], grid[12 + 2]));
				Assert.Equal(('W', 'W'), (grid[0], grid[24 + 4]));
			}
		}

		/// <summary>
		/// The pattern still fills after its Bitmap is disposed: the one interior cell shows the
		/// pattern's unset black pixel. After DiscardBrushPattern the same rectangle leaves it
		/// white.
		/// </summary>
		[Fact]
		public void UseAndDiscardBrushPattern()
		{
			using (var pattern = new Bitmap(2, 2))
			using (var target = new Bitmap(3, 3))
			{
				pattern.SetPixel(0, 0, Color.Yellow);
				var gc = NewGc(target);
				gc.Clear();
				gc.SetPen(Color.Blue);
				gc.UseBrushPattern(pattern.NativeBitmap);
				pattern.Dispose();
				gc.DrawRectangle(new Rectangle(0, 0, 3, 3));
				Assert.Equal("BBB/BKB/BBB", Grid(target));
				StandIn.TakeLog();
				gc.DiscardBrushPattern();
				Assert.Equal(Log(gc, "DiscardBrushPattern @"), StandIn.TakeLog());
				gc.Clear();
				gc.DrawRectangle(new Rectangle(0, 0, 3, 3));
				Release(gc);
				Assert.Equal("BBB/BWB/BBB", Grid(target));
			}
		}

		/// <summary>
		/// A width of 2.9 is logged as pen size (2,2), and the dash as style 3. SetPen with only a
		/// colour resets size to (1,1) and style to 1. Plot then turns 0,0 blue.
		/// </summary>
		[Fact]
		public void PenAndBrushSettings()
		{
			using (var target = new Bitmap(6, 5))
			{
				var gc = NewGc(target);
				StandIn.TakeLog();
				gc.SetPen(new Pen(Color.Red, 2.9f) { DashStyle = DashStyle.Dash });
				gc.SetBrush(new SolidBrush(Color.Lime), false);
				gc.Clear();
				gc.DrawRectangle(new Rectangle(0, 0, 5, 5));
				gc.SetPen(Color.Blue);
				gc.Plot(new Point(0, 0));
				Assert.Equal(Log(gc, "SetPenColor @ #FFFF0000", "SetPenSize @ (2,2)", "SetPenStyle @ 3", "SetBrushColor @ #FF00FF00",
					"SetBrushStyle @ 1", "SetPenColor @ #FF0000FF", "SetPenSize @ (1,1)", "SetPenStyle @ 1"), StandIn.TakeLog());
				Release(gc);
				Assert.Equal("BRRRRG/RRRRRG/RRGRRG/RRRRRG/RRRRRG", Grid(target));
			}
		}

		/// <summary>
		/// These calls are checked only through the log, and the grid stays all black.
		/// </summary>
		[Fact]
		public void ShapesTextAndClippingAreRecorded()
		{
			using (var target = new Bitmap(4, 4))
			{
				var gc = NewGc(target);
				StandIn.TakeLog();
				gc.DrawLine(new Point(1, 2), new Point(3, 4));
				gc.DrawEllipse(new Rectangle(0, 1, 5, 6));
				gc.DrawPolygon(new[] { new Point(0, 0), new Point(4, 0), new Point(2, 3) });
				gc.DrawPolyline(new[] { new Point(0, 0), new Point(4, 0) });
				gc.SetFont(new CFbsFont((IntPtr)0x1234, gc.Device), true, false);
				gc.DrawText("hé", new Point(1, 9));
				gc.CancelClippingRegion();
				gc.CancelClippingRect();
				Assert.Equal(Log(gc, "DrawLine @ (1,2) (3,4)", "DrawEllipse @ (0,1,5,6)", "DrawPolygon @ (0,0) (4,0) (2,3) 0",
					"DrawPolyline @ (0,0) (4,0)", "UseFont @ 0x1234", "SetUnderlineStyle @ 1", "SetStrikethroughStyle @ 0",
					"DrawText @ \"hé\" (1,9)", "CancelClippingRegion @", "CancelClippingRect @"), StandIn.TakeLog());
				Release(gc);
				Assert.Equal("KKKK/KKKK/KKKK/KKKK", Grid(target));
			}
		}

		/// <summary>
		/// Conversions round to nearest at 15 twips a pixel: 22 twips (1.47) give 1, 23 (1.53) give
		/// 2, and -23 give -2.
		/// </summary>
		[Theory]
		[InlineData(15, 1)]
		[InlineData(22, 1)]
		[InlineData(23, 2)]
		[InlineData(-23, -2)]
		[InlineData(1440, 96)]
		public void DeviceConvertsTwipsAt96Dpi(int twips, int pixels)
		{
			using (var target = new Bitmap(1, 1))
			{
				var gc = NewGc(target);
				var device = Assert.IsType<CFbsBitmapDevice>(gc.Device);
				Assert.Equal(new SizeF(96, 96), gc.Dpi);
				Assert.Equal((pixels, pixels), (device.HorizontalTwipsToPixels(twips), device.VerticalTwipsToPixels(twips)));
				Assert.Equal((pixels * 15, pixels * 15), (device.HorizontalPixelsToTwips(pixels), device.VerticalPixelsToTwips(pixels)));
				// A CFbsBitGc built from just the raw pointer finds the same native device.
				Assert.Equal(device.NativePtr, new CFbsBitGc(gc.Pointer).Device.NativePtr);
				Release(gc);
			}
		}

		/// <summary>
		/// Assert.Throws&lt;Exception&gt; matches the exact type, so Activate and Deactivate must
		/// throw a plain Exception.
		/// </summary>
		[Fact]
		public void UnsupportedCallsThrow()
		{
			using (var target = new Bitmap(1, 1))
			{
				var gc = NewGc(target);
				Assert.Throws<ArgumentException>(() => gc.SetBrush(new OtherBrush(), true));
				Assert.Throws<Exception>(() => gc.Activate(IntPtr.Zero));
				Assert.Throws<Exception>(() => gc.Deactivate());
				Release(gc);
			}
		}
	}
}
