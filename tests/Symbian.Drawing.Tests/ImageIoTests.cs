/*
 * Tests loading BMP images from files and streams into Bitmap, and saving them back. It also tests
 * CImageDecoder and CImageEncoder directly. Bmp writes uncompressed BMP bytes whose pixels come
 * from Argb, so AssertPixels can check every loaded colour. For 32-bit images it also checks the
 * mask built from each pixel's alpha byte. Each test instance gets its own temporary folder, which
 * Dispose deletes with everything written into it.
 */
using System;
using System.Buffers.Binary;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Symbian.OS;
using Symbian.Windowing;
using Symbian.Windowing.Bmp;
using Xunit;

namespace Symbian.Drawing.Tests
{
	public class ImageIoTests : IDisposable
	{
		/// <summary>
		/// 13 × 3 = 39 bytes, so 24-bit rows need a byte of padding.
		/// </summary>
		private const int W = 13, H = 11;

		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets a separate folder.
		/// </summary>
		private readonly string _dir = Directory.CreateTempSubdirectory("imageio").FullName;

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		private string PathOf(string name)
		{
			return Path.Combine(_dir, name);
		}

		/// <summary>
		/// A varied 0xAARRGGBB for each pixel.
		/// </summary>
		private static uint Argb(int x, int y)
		{
			// The product is computed in uint and wraps, so every byte, alpha included, varies
			// from pixel to pixel.
			return (uint)(x * 73 + y * 151 + 17) * 2654435761u;
		}

		/// <summary>
		/// An uncompressed BMP of W x H pixels, rows bottom-up or top-down.
		/// </summary>
		private static byte[] Bmp(int bits, bool topDown, int compression = 0)
		{
			// Rows round up to four bytes: for 24 bits, (39 + 3) & ~3 = 40; for 32 bits, 52 is
			// already a multiple of four.
			int stride = (W * bits / 8 + 3) & ~3;
			// 54 is the 14-byte file header plus the 40-byte info header, which is where the pixel
			// data starts.
			byte[] b = new byte[54 + stride * H];
			b[0] = (byte)'B';
			b[1] = (byte)'M';
			BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(2), b.Length);
			BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(10), 54);
			BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(14), 40);
			BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(18), W);
			// In the BMP format, a negative height means rows are stored top-down; a positive
			// height means bottom-up.
			BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(22), topDown ? -H : H);
			// One plane, the bit count at offset 28 and the compression at offset 30, where 0 is
			// uncompressed.
			b[26] = 1;
			b[28] = (byte)bits;
			b[30] = (byte)compression;
			for (int y = 0; y < H; y++)
				for (int x = 0; x < W; x++)
				{
					// A bottom-up file puts image row y at stored row H - 1 - y.
					int p = 54 + (topDown ? y : H - 1 - y) * stride + x * bits / 8;
					// Bytes go lowest first (blue, green, red, then alpha for 32 bits), and 24-bit
					// files drop the alpha.
					for (int k = 0; k < bits / 8; k++)
						b[p + k] = (byte)(Argb(x, y) >> 8 * k);
				}
			return b;
		}

		private string BmpFile(int bits, bool topDown)
		{
			// The bit count and row order go into the name, so each variant has its own file.
			string path = PathOf("in" + bits + topDown + ".bmp");
			File.WriteAllBytes(path, Bmp(bits, topDown));
			return path;
		}

		/// <summary>
		/// The colours are Argb's, opaque; the mask, when there is one, holds Argb's alpha.
		/// </summary>
		private static void AssertPixels(Bitmap bitmap, bool withMask)
		{
			Assert.Equal(new Size(W, H), bitmap.Size);
			Assert.Equal(withMask, bitmap.HasMask);
			for (int y = 0; y < H; y++)
				for (int x = 0; x < W; x++)
				{
					Assert.Equal(0xFF000000u | Argb(x, y), (uint)bitmap.GetPixel(x, y).ToArgb());
					if (withMask)
						Assert.Equal(0xFF000000u | (Argb(x, y) >> 24) * 0x010101u, bitmap.NativeBitmapMask.GetPixel(new Point(x, y)).Value);
				}
		}

		[Theory]
		[InlineData(24, false)]
		[InlineData(24, true)]
		[InlineData(32, false)]
		[InlineData(32, true)]
		public void LoadsBmpFile(int bits, bool topDown)
		{
			using (var bitmap = new Bitmap(BmpFile(bits, topDown)))
			{
				// Only 32-bit files carry alpha, so only they give a mask; they also give
				// EColor16MU where 24-bit files give EColor16M.
				AssertPixels(bitmap, bits == 32);
				Assert.Equal(bits == 32 ? TDisplayMode.EColor16MU : TDisplayMode.EColor16M, bitmap.NativeBitmap.DisplayMode);
			}
		}

		[Theory]
		[InlineData(null)]
		[InlineData(new byte[] { 1, 2, 3 })]
		[InlineData(new byte[] { (byte)'B', (byte)'M' })]
		public void MissingOrNoImageFileFails(byte[] content)
		{
			string path = PathOf("bad.bmp");
			// With null, nothing is written and the file is missing. The other cases are too short
			// to be an image, "BM" included.
			if (content != null)
				File.WriteAllBytes(path, content);
			Assert.Throws<ArgumentException>(() => new Bitmap(path));
		}

		[Theory]
		[InlineData(8, 0)]
		[InlineData(24, 1)]
		[InlineData(32, 3)]
		public void OtherKindsOfBmpFail(int bits, int compression)
		{
			string path = PathOf("other.bmp");
			File.WriteAllBytes(path, Bmp(bits, false, compression));
			Assert.Throws<ArgumentException>(() => new Bitmap(path));
		}

		// The headers are whole, the last row is cut short: the decode fails with KErrUnderflow.
		[Fact]
		public void ImageCutShortFailsWithTheDecodersError()
		{
			byte[] cut = Bmp(32, false)[..^10];
			string path = PathOf("cut.bmp");
			File.WriteAllBytes(path, cut);
			Assert.Equal(-10, Assert.Throws<SymbianException>(() => new Bitmap(path)).ErrorCode);
			// Loading from a file and loading from a stream both report the decoder's -10.
			Assert.Equal(-10, Assert.Throws<SymbianException>(() => new Bitmap(new MemoryStream(cut))).ErrorCode);
		}

		[Fact]
		public void LoadsMemoryStreamWhole()
		{
			var stream = new MemoryStream(Bmp(32, false));
			// The stream's position is ignored: the whole buffer is decoded from its start.
			stream.Position = 100;
			using (var bitmap = new Bitmap(stream))
				AssertPixels(bitmap, true);
		}

		[Fact]
		public void LoadsOtherStreamFromStartInChunks()
		{
			using (var stream = File.OpenRead(BmpFile(32, true)))
			{
				// The file is 54 + 52 × 11 = 626 bytes. It is read from its start even though the
				// stream was left at its end.
				Assert.True(stream.Length > 512);
				stream.Seek(0, SeekOrigin.End);
				using (var bitmap = new Bitmap(stream))
					AssertPixels(bitmap, true);
			}
		}

		[Theory]
		[InlineData(null)]
		[InlineData(new byte[0])]
		[InlineData(new byte[] { 1, 2, 3, 4, 5 })]
		public void StreamThatIsNoImageThrowsArgumentException(byte[] content)
		{
			// A null stream, an empty stream and five random bytes all give ArgumentException.
			Assert.Throws<ArgumentException>(() => new Bitmap(content == null ? null : new MemoryStream(content)));
		}

		[Theory]
		[InlineData((int)TDisplayMode.EGray256, 24)]
		[InlineData((int)TDisplayMode.EColor64K, 24)]
		[InlineData((int)TDisplayMode.EColor16M, 24)]
		[InlineData((int)TDisplayMode.EColor16MU, 24)]
		[InlineData((int)TDisplayMode.EColor16MA, 32)]
		public void SavedBmpLoadsBackTheSamePixels(int mode, int bits)
		{
			string path = PathOf("saved.bmp");
			using (var bitmap = new Bitmap(W, H, (TDisplayMode)mode))
			{
				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.WriteOnly, PixelFormat.DontCare);
				// Every byte of every row is filled, padding included, so all pixels get varied
				// values.
				for (int i = 0; i < data.Stride * H; i++)
					Marshal.WriteByte(data.Scan0, i, (byte)(i * 37 + 11));
				bitmap.UnlockBits(data);
				bitmap.Save(path, ImageFormat.Bmp);
				// Byte 28 is the bit count: only EColor16MA saves 32 bits with alpha, and every
				// other mode saves 24.
				Assert.Equal(bits, File.ReadAllBytes(path)[28]);
				using (var loaded = new Bitmap(path))
					for (int y = 0; y < H; y++)
						for (int x = 0; x < W; x++)
						{
							uint c = (uint)bitmap.GetPixel(x, y).ToArgb();
							Assert.Equal(0xFF000000u | c, (uint)loaded.GetPixel(x, y).ToArgb());
							if (bits == 32)
								Assert.Equal(0xFF000000u | (c >> 24) * 0x010101u, loaded.NativeBitmapMask.GetPixel(new Point(x, y)).Value);
						}
			}
		}

		[Fact]
		public void SaveWritesTheColoursNotTheMask()
		{
			string path = PathOf("saved.bmp");
			// The input has a mask, yet the saved file loads back with no mask and the same opaque
			// colours.
			using (var bitmap = new Bitmap(BmpFile(32, false)))
				bitmap.Save(path, ImageFormat.Bmp);
			using (var loaded = new Bitmap(path))
				AssertPixels(loaded, false);
		}

		[Fact]
		public void SaveFailsAsTheMappedError()
		{
			using (var bitmap = new Bitmap(2, 2))
			{
				Assert.Throws<ArgumentNullException>(() => bitmap.Save(null, ImageFormat.Bmp));
				Assert.Throws<ArgumentNullException>(() => bitmap.Save(PathOf("a.bmp"), null));
				// A missing folder and an unsupported format are each reported as their own
				// exception type.
				Assert.Throws<DirectoryNotFoundException>(() => bitmap.Save(PathOf("no/a.bmp"), ImageFormat.Bmp));
				Assert.Throws<NotSupportedException>(() => bitmap.Save(PathOf("a.png"), ImageFormat.Png));
			}
		}

		[Theory]
		[InlineData(24, (int)TDisplayMode.EColor16M, (int)TFrameInfoFlags.EColor)]
		[InlineData(32, (int)TDisplayMode.EColor16MU, (int)(TFrameInfoFlags.EColor | TFrameInfoFlags.ETransparencyPossible | TFrameInfoFlags.EAlphaChannel))]
		public void DecoderReportsTheFrame(int bits, int mode, int flags)
		{
			CImageDecoder decoder = CImageDecoder.CreateFromFile(BmpFile(bits, false));
			// A 24-bit BMP reports colour only. A 32-bit BMP adds possible transparency and an
			// alpha channel, and is decoded as EColor16MU.
			Assert.Equal(1, decoder.FrameCount);
			TFrameInfo info = decoder.FrameInfo(0);
			Assert.Equal(new Size(W, H), info.OverallSizeInPixels);
			Assert.Equal((TDisplayMode)mode, info.DisplayMode);
			Assert.Equal((TFrameInfoFlags)flags, info.Flags);
			decoder.Dispose();
			// Once disposed, the decoder refuses both queries.
			Assert.Throws<ObjectDisposedException>(() => decoder.FrameCount);
			Assert.Throws<ObjectDisposedException>(() => decoder.FrameInfo(0));
		}

		[Fact]
		public void EncoderWritesBmpThatLoadsBack()
		{
			string path = PathOf("encoded.bmp");
			// The top-down 24-bit input is written through the encoder as "image/bmp" and loads
			// back with the same pixels and no mask.
			using (var bitmap = new Bitmap(BmpFile(24, true)))
			using (var encoder = CImageEncoder.CreateForFile(path, "image/bmp"))
				encoder.Convert(bitmap.NativeBitmap);
			using (var loaded = new Bitmap(path))
				AssertPixels(loaded, false);
		}

		[Fact]
		public void EncoderFailsForTypeItCannotWrite()
		{
			using (var bitmap = new Bitmap(2, 2))
			using (var encoder = CImageEncoder.CreateForFile(PathOf("a.png"), "image/png"))
				Assert.Throws<NotSupportedException>(() => encoder.Convert(bitmap.NativeBitmap));
		}
	}
}
