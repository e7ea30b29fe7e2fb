/*
 * Tests the managed Bitmap built over a native CFbsBitmap. They cover creating a bitmap from a
 * size and pixel format and the display mode each format gets, reading and writing pixels, locking
 * a sub-rectangle, copies and clones, transparent masks built from one colour, use from a second
 * thread, disposal, and wrapping native bitmaps that already exist. Most tests build a small
 * bitmap, change it through the managed API and read pixels back, either through Bitmap.GetPixel
 * or straight from the native bitmap or mask. Both sides must therefore agree on pixel layout and
 * colour conversion.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using Symbian.Windowing;
using Symbian.Windowing.Bmp;
using Xunit;

namespace Symbian.Drawing.Tests
{
	public class BitmapTests
	{
		/// <summary>
		/// An Image that is not a Bitmap and adds nothing. It is used only to reach the copy
		/// constructor's and Clone's rejection of other image kinds.
		/// </summary>
		private class OtherImage : Image
		{
		}

		/// <summary>
		/// A null format picks the two-argument constructor, which gets EColor16MU, the same mode
		/// as Format32bppRgb.
		/// </summary>
		[Theory]
		[InlineData(null, (int)TDisplayMode.EColor16MU)]
		[InlineData(PixelFormat.Format16bppRgb565, (int)TDisplayMode.EColor64K)]
		[InlineData(PixelFormat.Format24bppRgb, (int)TDisplayMode.EColor16M)]
		[InlineData(PixelFormat.Format32bppRgb, (int)TDisplayMode.EColor16MU)]
		public void NewBitmapHasSizeAndMode(PixelFormat? format, int mode)
		{
			using (var bitmap = format == null ? new Bitmap(3, 2) : new Bitmap(3, 2, format.Value))
			{
				Assert.Equal(new Size(3, 2), bitmap.Size);
				Assert.Equal((3, 2), (bitmap.Width, bitmap.Height));
				Assert.Equal((TDisplayMode)mode, bitmap.NativeBitmap.DisplayMode);
			}
		}

		/// <summary>
		/// RGB555, ARGB and indexed formats get no display mode, so the constructor throws instead
		/// of choosing one.
		/// </summary>
		[Theory]
		[InlineData(PixelFormat.Format16bppRgb555)]
		[InlineData(PixelFormat.Format32bppArgb)]
		[InlineData(PixelFormat.Format8bppIndexed)]
		public void OtherFormatsAreNotSupported(PixelFormat format)
		{
			Assert.Throws<NotSupportedException>(() => new Bitmap(3, 2, format));
		}

		[Theory]
		[InlineData(-1, 2)]
		[InlineData(2, -1)]
		public void NegativeSizeIsAnArgumentError(int width, int height)
		{
			Assert.Throws<ArgumentException>(() => new Bitmap(width, height));
		}

		/// <summary>
		/// In RGB565 the channels keep 5, 6 and 5 bits, and reading back fills the low bits from
		/// the high ones. Blue 0x56 keeps 01010 and reads back as 01010010, which is 0x52. Red 0x12
		/// becomes 0x10 and green 0x34 stays 0x34.
		/// </summary>
		[Theory]
		[InlineData(PixelFormat.Format16bppRgb565, 0xFF103452u)]
		[InlineData(PixelFormat.Format24bppRgb, 0xFF123456u)]
		[InlineData(PixelFormat.Format32bppRgb, 0xFF123456u)]
		public void SetPixelThenGetPixel(PixelFormat format, uint expected)
		{
			using (var bitmap = new Bitmap(3, 2, format))
			{
				bitmap.SetPixel(1, 1, Color.FromArgb(0x12, 0x34, 0x56));
				Assert.Equal(expected, (uint)bitmap.GetPixel(1, 1).ToArgb());
				// (2,1) was never set, so it still reads opaque black, which shows that SetPixel
				// wrote only one pixel.
				Assert.Equal(0xFF000000u, (uint)bitmap.GetPixel(2, 1).ToArgb());
			}
		}

		/// <summary>
		/// The bytes are little-endian. For 565, 0x00 then 0xF8 forms 0xF800, which is all five red
		/// bits, so the pixel reads 0xFFFF0000. The 24- and 32-bit rows give blue, green, red, plus
		/// an unused fourth byte for 32-bit.
		/// </summary>
		[Theory]
		[InlineData(PixelFormat.Format16bppRgb565, PixelFormat.Format16bppRgb565, new byte[] { 0x00, 0xF8 }, 0xFFFF0000u)]
		[InlineData(PixelFormat.Format24bppRgb, PixelFormat.Format24bppRgb, new byte[] { 0x56, 0x34, 0x12 }, 0xFF123456u)]
		[InlineData(PixelFormat.Format32bppRgb, PixelFormat.Format32bppRgb, new byte[] { 0x56, 0x34, 0x12, 0 }, 0xFF123456u)]
		[InlineData(PixelFormat.Format24bppRgb, PixelFormat.DontCare, new byte[] { 0x56, 0x34, 0x12 }, 0xFF123456u)]
		public void LockBitsWritesTheBitmapsMemory(PixelFormat format, PixelFormat lockAs, byte[] pixel, uint expected)
		{
			using (var bitmap = new Bitmap(4, 3, format))
			{
				var data = bitmap.LockBits(new Rectangle(1, 1, 2, 2), ImageLockMode.ReadWrite, lockAs);
				// The stride matches the native bitmap's, so rows are reached through the bitmap's
				// own memory, with Scan0 at pixel (1,1).
				Assert.Equal(bitmap.NativeBitmap.Stride, data.Stride);
				Assert.Equal((2, 2), (data.Width, data.Height));
				Marshal.Copy(pixel, 0, data.Scan0, pixel.Length);
				// One stride down and one pixel across from Scan0 is pixel (2,2) of the bitmap.
				Marshal.Copy(pixel, 0, data.Scan0 + data.Stride + pixel.Length, pixel.Length);
				bitmap.UnlockBits(data);
				// UnlockBits comes first so that GetPixel sees the bytes written through the lock.
				Assert.Equal(expected, (uint)bitmap.GetPixel(1, 1).ToArgb());
				Assert.Equal(expected, (uint)bitmap.GetPixel(2, 2).ToArgb());
				Assert.Equal(0xFF000000u, (uint)bitmap.GetPixel(2, 1).ToArgb());
			}
		}

		/// <summary>
		/// The bitmap is 4x3 in EColor16MU. A 24-bit lock doesn't match that mode, 555 is
		/// unsupported, x = -1 is negative, x 3 plus width 2 passes width 4, and y 2 plus height 2
		/// passes height 3.
		/// </summary>
		[Theory]
		[InlineData(0, 0, 1, 1, PixelFormat.Format24bppRgb)]
		[InlineData(0, 0, 1, 1, PixelFormat.Format16bppRgb555)]
		[InlineData(-1, 0, 1, 1, PixelFormat.Format32bppRgb)]
		[InlineData(3, 0, 2, 1, PixelFormat.Format32bppRgb)]
		[InlineData(0, 2, 1, 2, PixelFormat.Format32bppRgb)]
		public void LockBitsRejectsFormatOrRectangle(int x, int y, int width, int height, PixelFormat format)
		{
			using (var bitmap = new Bitmap(4, 3))
				Assert.Throws<ArgumentException>(() => bitmap.LockBits(new Rectangle(x, y, width, height), ImageLockMode.ReadOnly, format));
		}

		[Fact]
		public void CopyAndCloneKeepSizeModePixelsAndMask()
		{
			using (var source = new Bitmap(3, 2, PixelFormat.Format16bppRgb565))
			{
				source.SetPixel(2, 1, Color.Red);
				source.BuildTransparentMask(Color.Black);
				// The field is set directly so that the copies can be checked for carrying
				// InvertMask over.
				source._invertMask = true;
				// Both copies are made before the loop, and each is disposed by the using in its
				// own pass.
				foreach (var copy in new[] { new Bitmap(source), (Bitmap)source.Clone() })
					using (copy)
					{
						Assert.Equal(source.Size, copy.Size);
						Assert.Equal(TDisplayMode.EColor64K, copy.NativeBitmap.DisplayMode);
						Assert.Equal(Color.Red.ToArgb(), copy.GetPixel(2, 1).ToArgb());
						Assert.Equal(Color.Black.ToArgb(), copy.GetPixel(0, 0).ToArgb());
						Assert.True(copy.InvertMask);
						Assert.Equal(TDisplayMode.EGray256, copy.NativeBitmapMask.DisplayMode);
						// (2,1) is red, not the mask colour, so its mask pixel is white. (0,0) is
						// black, the mask colour, so its mask pixel is opaque black.
						Assert.Equal(0xFFFFFFFFu, copy.NativeBitmapMask.GetPixel(new Point(2, 1)).Value);
						Assert.Equal(0xFF000000u, copy.NativeBitmapMask.GetPixel(new Point(0, 0)).Value);
					}
			}
		}

		[Fact]
		public void OnlyABitmapIsCopied()
		{
			Assert.Throws<ArgumentException>(() => new Bitmap(new OtherImage()));
			Assert.Throws<NotSupportedException>(() => new OtherImage().Clone());
		}

		/// <summary>
		/// The mask is EGray256 at the bitmap's size. It is black where a pixel equals the colour
		/// and white everywhere else.
		/// </summary>
		[Theory]
		[InlineData(PixelFormat.Format16bppRgb565)]
		[InlineData(PixelFormat.Format24bppRgb)]
		[InlineData(PixelFormat.Format32bppRgb)]
		public void TransparentMaskIsZeroWhereTheColourIs(PixelFormat format)
		{
			var colour = Color.FromArgb(0x12, 0x34, 0x56);
			using (var bitmap = new Bitmap(3, 2, format))
			{
				bitmap.SetPixel(1, 0, colour);
				// Blue 0x66 and 0x56 differ even in their top five bits (01100 against 01010), so
				// RGB565 still keeps the two colours apart.
				bitmap.SetPixel(2, 1, Color.FromArgb(0x12, 0x34, 0x66));
				bitmap.BuildTransparentMask(colour);
				var mask = bitmap.NativeBitmapMask;
				Assert.Equal((TDisplayMode.EGray256, new Size(3, 2)), (mask.DisplayMode, mask.Size));
				Assert.Equal(0xFF000000u, mask.GetPixel(new Point(1, 0)).Value);
				Assert.Equal(0xFFFFFFFFu, mask.GetPixel(new Point(2, 1)).Value);
				Assert.Equal(0xFFFFFFFFu, mask.GetPixel(new Point(0, 0)).Value);
				// A bitmap that already has a mask refuses a second BuildTransparentMask.
				Assert.Throws<InvalidProgramException>(() => bitmap.BuildTransparentMask(Color.Red));
			}
		}

		[Fact]
		public void AnotherThreadUsesADuplicateSharingThePixels()
		{
			using (var bitmap = new Bitmap(2, 1))
			{
				bitmap.SetPixel(1, 0, Color.Red);
				IntPtr there = IntPtr.Zero;
				int read = 0;
				// The lambda writes to captured locals. Join completes before the asserts read
				// them.
				var thread = new Thread(() =>
				{
					there = bitmap.NativeBitmap.NativePointer;
					read = bitmap.GetPixel(1, 0).ToArgb();
					var data = bitmap.LockBits(new Rectangle(0, 0, 1, 1), ImageLockMode.WriteOnly, PixelFormat.DontCare);
					// The int 0x0000FF is stored as bytes FF 00 00 00, and the first byte is blue.
					// The owning thread therefore sees (0,0) as blue.
					Marshal.WriteInt32(data.Scan0, 0x0000FF);
				});
				thread.Start();
				thread.Join();
				// A different native pointer shows the thread worked on a duplicate. The blue
				// pixel read afterwards shows the duplicate shares the pixels.
				Assert.NotEqual(bitmap.NativeBitmap.NativePointer, there);
				Assert.Equal(Color.Red.ToArgb(), read);
				Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
			}
		}

		[Fact]
		public void DisposeDeletesBitmapMaskAndGraphicsOnce()
		{
			var bitmap = new Bitmap(2, 2);
			bitmap.SetPixel(0, 0, Color.Red);
			bitmap.BuildTransparentMask(Color.Red);
			CFbsBitmap native = bitmap.NativeBitmap, mask = bitmap.NativeBitmapMask;
			// The log is taken first so that the next take holds only the calls that Dispose
			// makes.
			StandIn.TakeLog();
			bitmap.Dispose();
			Assert.True(native.IsDisposed && mask.IsDisposed);
			var log = StandIn.TakeLog();
			Assert.Contains("bitgdi CFbsBitGc::~CFbsBitGc ", log);
			Assert.Contains("bitgdi CFbsBitmapDevice::~CFbsBitmapDevice ", log);
			// A second Dispose logs nothing, so the context and device are deleted once.
			bitmap.Dispose();
			Assert.Equal("", StandIn.TakeLog());
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void FromNativeTakesBitmapAndMask(bool byPointer)
		{
			var native = new CFbsBitmap();
			native.Create(new Size(4, 3), TDisplayMode.EColor64K);
			var mask = new CFbsBitmap();
			mask.Create(new Size(4, 3), TDisplayMode.EGray256);
			// Both ways of construction receive the native bitmap, the mask and true. The bitmap
			// then reports InvertMask, with black as the mask generator.
			var bitmap = byPointer ? Bitmap.FromNativePtr(native.NativePointer, mask.NativePointer, true) : Bitmap.FromNative(native, mask, true);
			Assert.Equal(new Size(4, 3), bitmap.Size);
			Assert.Equal(mask.NativePointer, bitmap.NativeBitmapMask.NativePointer);
			Assert.True(bitmap.InvertMask);
			Assert.Equal(unchecked((int)0xFF000000), bitmap.MaskGenerator.ToArgb());
			// The check uses the native bitmap the Bitmap actually holds, which works for both
			// ways of construction, and shows that disposing the Bitmap disposes the bitmap and
			// the mask.
			var owned = bitmap.NativeBitmap;
			bitmap.Dispose();
			Assert.True(owned.IsDisposed && bitmap.NativeBitmapMask.IsDisposed);
		}
	}
}
