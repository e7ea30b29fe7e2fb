/*
 * Checks that drawing calls on a window graphics context reach the native side in order. Each
 * check empties the call log, makes the calls, then compares the log with an expected list in
 * which every entry carries the context's method name and window pointer. It also checks the
 * screen device's fixed size, typeface count and dpi, and its twip and pixel conversions against
 * those of a bitmap device. Resource counts are compared with a value read at the start of the
 * test, since the session is shared across tests.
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
	/// Drawing in a window through CWindowGc, and the screen device.
	/// </summary>
	public class WindowDrawingTests
	{
		/// <summary>
		/// A brush that is neither solid nor textured, so SetBrush has no way to apply it.
		/// </summary>
		private class OtherBrush : Brush { }

		[Fact]
		public void WindowGcRecordsDrawingWithItsWindow()
		{
			CWsScreenDevice device = CWsScreenDevice.Current;
			RWsSession session = WindowServerTests.Env.WsSession;
			// The count is read before the context exists: creating the context adds one, and
			// disposing it must bring the count back.
			int before = session.ResourceCount;
			CWindowGc gc = CWindowGc.CreateContext(device);
			Assert.Equal(before + 1, session.ResourceCount);
			Assert.Equal(device.NativePtr, gc.Device.NativePtr);
			var window = new RWindow();
			window.Construct(WindowServerTests.Root, 1);
			var plain = new Bitmap(4, 2);
			var color = new CFbsBitmap();
			color.Create(new Size(4, 2), TDisplayMode.EColor16MU);
			var mask = new CFbsBitmap();
			mask.Create(new Size(4, 2), TDisplayMode.EGray256);
			Bitmap masked = Bitmap.FromNative(color, mask, false);
			// The font wraps an arbitrary native pointer, which the log only echoes back as
			// UseFont.
			var font = new CFbsFont((IntPtr)0x1234, device);
			Rectangle source = new Rectangle(0, 0, 2, 2), dest = new Rectangle(1, 1, 8, 4), clip = new Rectangle(2, 3, 4, 5);
			// Empties the log so the setup calls above don't show up in the comparison.
			StandIn.TakeLog();

			gc.Activate(window.NativePointer);
			gc.SetPen(Color.Red);
			// In the expected log, a solid brush sets the brush colour and style and also sets the
			// pen to that colour. A texture brush passes its bitmap as the pattern, and null with
			// false turns both pen and brush style off.
			gc.SetBrush(new SolidBrush(Color.Blue), true);
			gc.SetBrush(new TextureBrush(plain), true);
			gc.SetBrush(null, false);
			gc.Clear();
			gc.Plot(new Point(1, 2));
			gc.DrawLine(new Point(0, 0), new Point(5, 6));
			gc.DrawRectangle(dest);
			gc.DrawEllipse(dest);
			gc.DrawPolygon(new[] { new Point(0, 0), new Point(4, 0), new Point(2, 3) });
			gc.DrawPolyline(new[] { new Point(1, 1), new Point(-2, 7) });
			// In the expected log, the third argument becomes the trailing 0 or 1 of the masked
			// calls, and the fourth decides whether the mask is passed. Without a source
			// rectangle, the whole 4x2 bitmap is the source.
			gc.DrawImage(plain, new Point(1, 2), false, true);
			gc.DrawImage(masked, new Point(1, 2), true, true);
			gc.DrawImage(masked, new Point(1, 2), true, false);
			gc.DrawImage(plain, new Point(1, 2), source, false, true);
			gc.DrawImage(masked, new Point(1, 2), source, false, true);
			gc.DrawImage(plain, dest, source, false, true);
			gc.DrawImage(masked, dest, source, true, true);
			// The two flags show up as the underline and strikethrough styles, 1 and 0.
			gc.SetFont(font, true, false);
			gc.DrawText("Hi", new Point(5, 6));
			gc.DiscardFont();
			gc.SetClippingRect(ref clip);
			gc.CancelClippingRect();
			gc.SetClippingRegion(new Region(clip));
			gc.CancelClippingRegion();
			gc.Reset();
			gc.Deactivate();

			string w = WindowServerTests.Ptr(window.NativePointer);
			string p = WindowServerTests.Ptr(plain.NativeBitmap.NativePointer);
			string c = WindowServerTests.Ptr(color.NativePointer), m = WindowServerTests.Ptr(mask.NativePointer);
			string[] calls =
			{
				"Activate", "SetPenColor #FFFF0000", "SetPenSize (1,1)", "SetPenStyle 1",
				"SetBrushColor #FF0000FF", "SetBrushStyle 1", "SetPenStyle 1", "SetPenColor #FF0000FF",
				"UseBrushPattern " + p, "SetBrushStyle 2", "SetPenStyle 0", "SetBrushStyle 0",
				"Clear", "Plot (1,2)", "DrawLine (0,0) (5,6)", "DrawRect (1,1,8,4)", "DrawEllipse (1,1,8,4)",
				"DrawPolygon (0,0) (4,0) (2,3) 0", "DrawPolyline (1,1) (-2,7)",
				$"BitBlt (1,2) {p}", $"BitBltMasked (1,2) {c} (0,0,4,2) {m} 1", $"BitBlt (1,2) {c}",
				$"BitBlt (1,2) {p} (0,0,2,2)", $"BitBltMasked (1,2) {c} (0,0,2,2) {m} 0",
				$"DrawBitmap (1,1,8,4) {p} (0,0,2,2)", $"DrawBitmapMasked (1,1,8,4) {c} (0,0,2,2) {m} 1",
				"UseFont 0x1234", "SetUnderlineStyle 1", "SetStrikethroughStyle 0", "DrawText \"Hi\" (5,6)", "DiscardFont",
				"SetClippingRect (2,3,4,5)", "CancelClippingRect", "SetClippingRegion (2,3,4,5)", "CancelClippingRegion", "Reset", "Deactivate"
			};
			// Each entry is split at its first space: the method name follows "ws32 CWindowGc::",
			// then comes the window pointer, then the rest of the entry. So "Plot (1,2)" becomes
			// "ws32 CWindowGc::Plot 0x… (1,2)\n", while "Clear" has no space, so nothing follows
			// the pointer.
			Assert.Equal(string.Concat(Array.ConvertAll(calls, call =>
				$"ws32 CWindowGc::{call.Split(' ')[0]} {w}{call.Substring(call.Split(' ')[0].Length)}\n")), StandIn.TakeLog());

			// This runs after the log comparison, so a failing SetBrush call can't change what was
			// compared.
			Assert.Throws<ArgumentException>(() => gc.SetBrush(new OtherBrush(), true));
			gc.Dispose();
			window.Dispose();
			Assert.Equal(before, session.ResourceCount);
		}

		[Fact]
		public void ScreenDeviceGivesTheFixedScreen()
		{
			CWsScreenDevice device = CWsScreenDevice.Current;
			Assert.Equal(new Size(240, 320), device.ScreenSize);
			Assert.Equal(1, device.TypefacesCount);
			Assert.Equal(new SizeF(96, 96), device.Dpi);
			StandIn.TakeLog();
			device.Construct();
			Assert.Equal($"ws32 CWsScreenDevice::Construct {WindowServerTests.Ptr(device.NativePtr)}\n", StandIn.TakeLog());
		}

		/// <summary>
		/// Screen twips round to the nearest pixel at 10 a pixel, with halves going away from zero:
		/// 14 gives 1, 15 gives 2, -15 gives -2. Going back multiplies by 10.
		/// </summary>
		[Theory]
		[InlineData(0, 0)]
		[InlineData(14, 1)]
		[InlineData(15, 2)]
		[InlineData(-15, -2)]
		public void ScreenTwipsRoundToTheNearestPixel(int twips, int pixels)
		{
			CWsScreenDevice device = CWsScreenDevice.Current;
			Assert.Equal((pixels, pixels), (device.HorizontalTwipsToPixels(twips), device.VerticalTwipsToPixels(twips)));
			Assert.Equal((pixels * 10, pixels * 10), (device.HorizontalPixelsToTwips(pixels), device.VerticalPixelsToTwips(pixels)));
		}

		// The screen converts at 10 twips a pixel, a bitmap device at 15.
		[Theory]
		[InlineData(true, 10)]
		[InlineData(false, 15)]
		public void DeviceMapConvertsAtTheDevicesOwnFactor(bool screen, int f)
		{
			// Both devices are used only through MGraphicsDeviceMap, so one set of checks covers
			// both factors.
			MGraphicsDeviceMap map = screen ? CWsScreenDevice.Current : new CFbsBitmapDevice(new Bitmap(1, 1).NativeBitmap);
			Assert.Equal(new Point(2 * f, -3 * f), map.PixelsToTwips(new Point(2, -3)));
			Assert.Equal(new Rectangle(f, 2 * f, 3 * f, 4 * f), map.PixelsToTwips(new Rectangle(1, 2, 3, 4)));
			// Both coordinates sit just short of a half pixel. For f = 10, 14 rounds to 1 and -16
			// to -2; for f = 15, 21 rounds to 1 and -24 to -2.
			Assert.Equal(new Point(1, -2), map.TwipsToPixels(new Point(f + f / 2 - 1, -2 * f + f / 2 - 1)));
			// For f = 10, x 6 rounds to 1, y 1 rounds to 0, width 20 gives 2 and height 30 gives
			// 3.
			Assert.Equal(new Rectangle(1, 0, 2, 3), map.TwipsToPixels(new Rectangle(f / 2 + 1, 1, 2 * f, 3 * f)));
		}
	}
}
