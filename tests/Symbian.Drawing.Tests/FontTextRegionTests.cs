/*
 * Tests font handling on bitmap and screen devices. This covers picking the nearest font for a
 * System.Drawing.Font, font specs in pixels and twips, releasing fonts and the metrics fonts
 * report. It also tests text wrapping and drawing through TBidiText, and region arithmetic with
 * RRegion, including clipping bitmap drawing. Native calls are checked through StandIn.TakeLog,
 * comparing its text with pointers formatted by P. Each test takes the log just before the call it
 * checks.
 */
using System;
using System.Drawing;
using Symbian.Windowing;
using Symbian.Windowing.Bmp;
using Symbian.Windowing.Fonts;
using Xunit;

namespace Symbian.Drawing.Tests
{
	/// <summary>
	/// Fonts from a device, their metrics, text laid out and drawn with them, and regions.
	/// </summary>
	public class FontTextRegionTests
	{
		/// <summary>
		/// Formats a pointer as lowercase hex with 0x, the form the logged lines use.
		/// </summary>
		private static string P(IntPtr p)
		{
			return "0x" + p.ToString("x");
		}

		/// <summary>
		/// An 8x8 EColor16MU bitmap device, enough to give fonts and a drawing context.
		/// </summary>
		private static CFbsBitmapDevice NewDevice()
		{
			var bitmap = new CFbsBitmap();
			bitmap.Create(new Size(8, 8), TDisplayMode.EColor16MU);
			return new CFbsBitmapDevice(bitmap);
		}

		// 14pt at the bitmap device's 96 dpi: (int)(14 * 96 / 67F) = 20 pixels.
		private static CFbsFont Font20(CFbsBitmapDevice device)
		{
			return device.GetNearestFont(new Font("Nokia Sans", 14, FontStyle.Regular));
		}

		[Fact]
		public void BitmapDeviceGivesFontOfTheHeightAskedAndTakesItBack()
		{
			var device = NewDevice();
			var managed = new Font("Nokia Sans", 14, FontStyle.Bold);
			// The spec and the font agree on 20 pixels, and bold is requested but the face name
			// stays as given.
			TFontSpec spec = TFontSpec.CreateFontSpecInPixels(managed, device);
			CFbsFont font = device.GetNearestFont(managed);
			Assert.Equal("Nokia Sans", spec.TypefaceName);
			Assert.True(spec.Proportional);
			Assert.Equal(20, spec.Height);
			Assert.Equal(20, font.Height);
			StandIn.TakeLog();
			device.ReleaseFont(font);
			// Releasing a font logs the device and font pointers once.
			Assert.Equal($"bitgdi CFbsDevice::ReleaseFont {P(device.NativePtr)} {P(font.NativePointer)}\n", StandIn.TakeLog());
		}

		// Italic is bit 0 and bold bit 1 from TFontStyle's native constructor; the anti-aliased
		// glyph type (2) sits from bit 16; underline and strikeout are dropped.
		[Theory]
		[InlineData(FontStyle.Regular, 0x20000u)]
		[InlineData(FontStyle.Italic, 0x20001u)]
		[InlineData(FontStyle.Bold | FontStyle.Underline, 0x20002u)]
		[InlineData(FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout, 0x20003u)]
		public void FontSpecStyleComesFromTheFontStyle(FontStyle style, uint flags)
		{
			// The fonts here are 8pt; only the style bits are checked.
			TFontSpec spec = TFontSpec.CreateFontSpecInPixels(new Font("Nokia", 8, style), NewDevice());
			Assert.Equal(flags, spec.FontStyleFlags);
		}

		// Needs the screen device's twips conversions (ws32 #409, #411): 96 dpi.
		[Fact]
		public void ScreenDeviceGivesFontAtItsDpi()
		{
			// At 96 dpi, (int)(7 * 96 / 67F) is (int)10.03, which is 10 pixels.
			CFbsFont font = CEikonEnv.Static.ScreenDevice.GetNearestFont(new Font("Nokia", 7, FontStyle.Regular));
			Assert.Equal(10, font.Height);
			CEikonEnv.Static.ScreenDevice.ReleaseFont(font);
		}

		// 8pt at 96 dpi is 768 pixels, 7680 twips at 10 a pixel, 7680 / 67 = 114.
		[Fact]
		public void FontSpecInTwipsScalesThroughTheDevice()
		{
			TFontSpec spec = TFontSpec.CreateFontSpecInTwips(new Font("Nokia", 8, FontStyle.Regular), CEikonEnv.Static.ScreenDevice);
			Assert.Equal(114, spec.Height);
		}

		[Fact]
		public void ScreenDeviceReleasesFontsUntilDisposed()
		{
			// The wrapper is over the existing screen device pointer, so disposing it leaves
			// CEikonEnv's own device in place for the other tests.
			var screen = CWsScreenDevice.FromExisting(CEikonEnv.Static.ScreenDevice.NativePtr);
			CFbsFont first = screen.GetNearestFont(new Font("Nokia", 7, FontStyle.Regular));
			CFbsFont second = screen.GetNearestFont(new Font("Nokia", 7, FontStyle.Regular));
			StandIn.TakeLog();
			screen.ReleaseFont(first);
			Assert.Equal($"ws32 CWsScreenDevice::ReleaseFont {P(screen.NativePtr)} {P(first.NativePointer)}\n", StandIn.TakeLog());
			screen.Dispose();
			// After Dispose, ReleaseFont on the wrapper reaches no native code and logs nothing.
			screen.ReleaseFont(second);
			Assert.Equal("", StandIn.TakeLog());
		}

		[Fact]
		public void NegativeFontSizeIsRejected()
		{
			Assert.Throws<ArgumentException>(() => NewDevice().GetNearestFont(new Font("Nokia", -4, FontStyle.Regular)));
		}

		[Fact]
		public void FontMetricsFollowTheHeight()
		{
			CFbsFont font = Font20(NewDevice());
			TOpenFontMetrics metrics = font.GetFontMetrics();
			// Ascent 16 plus descent 4 makes the 20-pixel height, and the line gap is 24. Each
			// character is 10 pixels wide, matching MaxWidth, so "abc" is 30.
			Assert.Equal(new[] { 20, 16, 4, 0, 24 }, new[] { font.Height, font.Ascent, font.Descent, font.BaselineOffset, font.FontLineGapInPixels });
			Assert.Equal(new[] { 20, 16, 4, 10 }, new int[] { metrics.Size, metrics.Ascent, metrics.Descent, metrics.MaxWidth });
			Assert.Equal(30, font.TextWidthInPixels("abc"));
		}

		[Theory]
		[InlineData(null)]
		[InlineData("")]
		public void NoTextHasNoWidth(string text)
		{
			// A null string and an empty one both measure 0.
			Assert.Equal(0, Font20(NewDevice()).TextWidthInPixels(text));
		}

		// 25000pt is 35820 pixels, more than the metrics' 16-bit fields hold.
		[Fact]
		public void FontMetricsThatDoNotFitThrow()
		{
			CFbsFont font = NewDevice().GetNearestFont(new Font("Nokia", 25000, FontStyle.Regular));
			// xUnit's Assert.Throws requires the exact type, so this holds only when the base
			// Exception itself is thrown.
			Assert.Throws<Exception>(() => font.GetFontMetrics());
		}

		// Characters are 10 pixels wide, lines 20 high with 2 between them.
		[Theory]
		[InlineData(80, -1, 70, 42)]
		[InlineData(80, 1, 70, 20)]
		[InlineData(30, -1, 30, 86)]
		[InlineData(200, -1, 130, 20)]
		public void MinimumSizeWrapsAtTheWidth(int width, int maxLines, int w, int h)
		{
			CFbsFont font = Font20(NewDevice());
			using (var text = new TBidiText("one two three", 5))
			{
				// A negative maxLines picks the overload that takes no line limit.
				Size size = maxLines < 0 ? text.MinimumSize(width, font, 2) : text.MinimumSize(width, font, 2, maxLines);
				Assert.Equal(new Size(w, h), size);
			}
		}

		[Fact]
		public void DrawReachesTheContextWrappedAtTheWidth()
		{
			var device = NewDevice();
			CFbsBitGc gc = device.CreateContext();
			using (var text = new TBidiText("one two three", 5))
			{
				StandIn.TakeLog();
				text.Draw(gc, Font20(device), new Point(3, 4), 80);
				// The plain Draw passes 20 where the aligned Draw passes 24, the font's line gap,
				// then the two lines wrapped at width 80.
				Assert.EndsWith($" {P(gc.Pointer)} (3,4) 20 \"one two\" \"three\"\n", StandIn.TakeLog());
			}
		}

		// Spaced by the font's line gap; the reserved line count caps the lines.
		[Theory]
		[InlineData(ContentAlignment.TopLeft, "0")]
		[InlineData(ContentAlignment.TopCenter, "1")]
		[InlineData(ContentAlignment.TopRight, "2")]
		[InlineData(ContentAlignment.MiddleRight, "0")]
		public void DrawAlignedPassesTheAlignment(ContentAlignment alignment, string align)
		{
			var device = NewDevice();
			CFbsBitGc gc = device.CreateContext();
			using (var text = new TBidiText("one two three", 1))
			{
				StandIn.TakeLog();
				text.Draw(gc, Font20(device), new Point(3, 4), 80, alignment);
				string log = StandIn.TakeLog();
				Assert.StartsWith("gdi TBidiText::DrawText ", log);
				Assert.EndsWith($" {P(gc.Pointer)} (3,4) 24 {align} \"one two\"\n", log);
			}
		}

		/// <summary>
		/// The 10x10 square at the origin that the region tests start from.
		/// </summary>
		private static readonly Rectangle A = new Rectangle(0, 0, 10, 10);

		// The region's rectangles never overlap, so their areas add up to the region's.
		private static int Area(RRegion region)
		{
			int area = 0;
			for (int i = 0; i < region.RectangleCount; i++)
				area += region[i].Width * region[i].Height;
			return area;
		}

		[Fact]
		public void SubRectCutsAHole()
		{
			var region = new RRegion(A);
			var taken = new RRegion();
			// Cutting the 4x4 hole from the 10x10 square leaves 100 - 16 = 84 in four rectangles
			// around it. The bounding rectangle is unchanged, and the removed part goes into
			// taken.
			region.SubRect(new Rectangle(3, 3, 4, 4), taken.NativePointer);
			Assert.Equal(4, region.RectangleCount);
			Assert.Equal(84, Area(region));
			Assert.Equal(A, region.BoundingRect());
			Assert.False(region.Contains(new Point(5, 5)));
			Assert.True(region.Contains(new Point(2, 5)));
			Assert.Equal(new Rectangle(3, 3, 4, 4), taken[0]);
			region.Dispose();
			taken.Dispose();
		}

		[Fact]
		public void AddRectAddsWhatIsNotCovered()
		{
			var region = new RRegion();
			Assert.True(region.IsEmpty);
			region.AddRect(A);
			// The second square overlaps the first in a 5x5 corner, so 100 + 100 - 25 = 175. The
			// third rectangle lies inside A and adds nothing.
			region.AddRect(new Rectangle(5, 5, 10, 10));
			region.AddRect(new Rectangle(2, 2, 3, 3));
			Assert.Equal(175, Area(region));
			Assert.Equal(new Rectangle(0, 0, 15, 15), region.BoundingRect());
			Assert.True(region.Contains(new Point(12, 12)));
			// (12,2) is right of A and above the second square, so it is in neither.
			Assert.False(region.Contains(new Point(12, 2)));
			region.Dispose();
		}

		// A = (0,0,10,10), B = (5,0,10,10).
		[Theory]
		[InlineData("Union", 0, 0, 15, 10, 150)]
		[InlineData("Intersect", 5, 0, 5, 10, 50)]
		[InlineData("SubRegion", 0, 0, 5, 10, 50)]
		[InlineData("Copy", 5, 0, 10, 10, 100)]
		[InlineData("ClipRect", 2, 2, 4, 4, 16)]
		[InlineData("Offset", 3, 4, 10, 10, 100)]
		[InlineData("Clear", 0, 0, 0, 0, 0)]
		public void RegionOperations(string operation, int x, int y, int w, int h, int area)
		{
			// Union is 100 + 100 - 50. Intersect and SubRegion each keep one 5x10 half. Copy gives
			// B. ClipRect leaves the 4x4 rectangle inside A. Offset only moves A. Clear leaves an
			// empty region, whose bounding rectangle reads as all zeros.
			var region = new RRegion(A);
			var b = new RRegion(new Rectangle(5, 0, 10, 10));
			switch (operation)
			{
				case "Union": region.Union(b); break;
				case "Intersect": region.Intersect(b); break;
				case "SubRegion": region.SubRegion(b); break;
				case "Copy": region.Copy(b); break;
				case "ClipRect": region.ClipRect(new Rectangle(2, 2, 4, 4)); break;
				case "Offset": region.Offset(3, 4); break;
				case "Clear": region.Clear(); break;
			}
			Assert.Equal(new Rectangle(x, y, w, h), region.BoundingRect());
			Assert.Equal(area, Area(region));
			Assert.Equal(area == 0, region.IsEmpty);
			region.Dispose();
			b.Dispose();
		}

		[Theory]
		[InlineData(0, 0)]
		[InlineData(1, 1)]
		[InlineData(1, 5)]
		public void IndexPastTheCountThrows(int rectangles, int index)
		{
			var region = rectangles == 0 ? new RRegion() : new RRegion(A);
			// Any index at or past RectangleCount throws, including index 0 on an empty region.
			Assert.Throws<ArgumentException>(() => region[index]);
			region.Dispose();
		}

		// Needs the bitmap context (bitgdi), which honours the region.
		[Fact]
		public void RegionClipsBitmapDrawing()
		{
			var bitmap = new CFbsBitmap();
			bitmap.Create(new Size(8, 8), TDisplayMode.EColor16MU);
			var device = new CFbsBitmapDevice(bitmap);
			CFbsBitGc gc = device.CreateContext();
			// The region covers x and y from 2 to 4, so the 8x8 fill turns only those nine pixels
			// red.
			gc.SetClippingRegion(new Region(new Rectangle(2, 2, 3, 3)));
			gc.SetBrush(new SolidBrush(Color.FromArgb(255, 255, 0, 0)), true);
			gc.DrawRectangle(new Rectangle(0, 0, 8, 8));
			Assert.Equal(0xFFFF0000u, bitmap.GetPixel(new Point(3, 4)).Value);
			// (1,3) lies left of the region and (5,5) lies past its corner, so both keep the new
			// bitmap's opaque black.
			Assert.Equal(0xFF000000u, bitmap.GetPixel(new Point(1, 3)).Value);
			Assert.Equal(0xFF000000u, bitmap.GetPixel(new Point(5, 5)).Value);
		}
	}
}
