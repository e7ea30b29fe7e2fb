using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Symbian.Windowing;
using Symbian.Windowing.Bmp;

namespace System.Drawing
{
	/// <summary>
	/// A Bitmap
	/// </summary>
	///<status>Unreviewed</status>
	public sealed class Bitmap : Image
    {
		/// <summary>
		/// The mask generator color.
		/// </summary>
		private Color _maskGenerator;
		
		/// <summary>
		/// Any graphics object linked to this bitmap.
		/// </summary>
		internal Graphics _graphics = null;

		/// <summary>
		/// Gets or sets the mask generator color.
		/// </summary>
		/// <value>
		/// The mask generator color.
		/// </value>
		internal Color MaskGenerator 
		{
			get 
			{
				return _maskGenerator;
			} 
			set 
			{
				_maskGenerator = value;
			}
		}
		
		/// <summary>
		/// Builds the transparent mask.
		/// </summary>
		/// <param name='transparent'>
		/// Transparent color.
		/// </param>
		internal void BuildTransparentMask(Color transparent)
		{
			// Record the mask generator.
			_maskGenerator = transparent;
		
			// Create memory for the mask.
			var nativeOriginal = this.NativeBitmap;
			// A new 8-bit grey mask the size of the original; NativeBitmapMask throws if a mask
			// already exists.
			var nativeBitmap = new CFbsBitmap();
			nativeBitmap.Create (nativeOriginal.Size, TDisplayMode.EGray256);
			this.NativeBitmapMask = nativeBitmap;

			var color = TRgb.FromColor(this._maskGenerator);
			
			// The native helper fills the mask using the transparent colour and the original's
			// display mode, passed as an int.
			MakeDirectL(nativeOriginal.NativePointer, ref color, nativeBitmap.NativePointer, (int)nativeOriginal.DisplayMode);
		}

		[DllImport ("nativehelper.dll", EntryPoint = "#78", CallingConvention = CallingConvention.Cdecl)]
		private static extern void MakeDirectL(IntPtr aOriginal, ref TRgb aColor, IntPtr aCopy, int aDisplayMode);

		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:System.Drawing.Bitmap"/> class from an existing image.
		/// </summary>
		/// <param name="image">An <see cref="T:System.Drawing.Image"/> to copy.</param>
		/// <exception cref="T:System.ArgumentException">image is not a valid <see cref="T:System.Drawing.Bitmap"/>.</exception>
		/// <since>?</since>
		public Bitmap(Image image)
		{
			// Only Bitmap sources are accepted; other Image types raise ArgumentException.
			var sourceBitmap = image as Bitmap;
			if(sourceBitmap == null)
				throw new ArgumentException();

			// construct the bitmap
			CFbsBitmap nativeBitmap = new CFbsBitmap();
			// The copy keeps the source's size and display mode, so the blit copies pixels one for
			// one.
			nativeBitmap.Create(sourceBitmap.Size, sourceBitmap.NativeBitmap.DisplayMode);
			this.NativeBitmap = nativeBitmap;
			_size = nativeBitmap.Size;

			CFbsBitmapDevice nativeBitmapDevice = new CFbsBitmapDevice(nativeBitmap);
			CFbsBitGc nativeBitGc = nativeBitmapDevice.CreateContext();

			// draw image on it
			nativeBitGc.BitBlt(sourceBitmap.NativeBitmap, new Point(0, 0));
			// The graphics context and the bitmap device are released; the bitmap stays.
			nativeBitGc.Dispose();
			nativeBitmapDevice.Dispose();
			
			// clone mask if any

			if (sourceBitmap.HasMask)
			{
				CFbsBitmap nativeBitmapMask = new CFbsBitmap();
				nativeBitmapMask.Create(sourceBitmap.NativeBitmapMask.Size, sourceBitmap.NativeBitmapMask.DisplayMode);
				this.NativeBitmapMask = nativeBitmapMask;
				// The inversion flag is copied along with the mask so that masking behaves the
				// same on the copy.
				this._invertMask = sourceBitmap._invertMask;
				
				nativeBitmapDevice = new CFbsBitmapDevice(nativeBitmapMask);
				nativeBitGc = nativeBitmapDevice.CreateContext();
				
				nativeBitGc.BitBlt(sourceBitmap.NativeBitmapMask, new Point(0, 0));
				nativeBitGc.Dispose();
				nativeBitmapDevice.Dispose();
			}
		}
		
		/// <summary>
		/// Takes ownership of the given native bitmaps; the mask may be null. The mask generator
		/// defaults to opaque black.
		/// </summary>
		private Bitmap(CFbsBitmap nativeBitmap, CFbsBitmap nativeBitmapMask, bool invertMask)
		{
			this.NativeBitmap = nativeBitmap;
			this.NativeBitmapMask = nativeBitmapMask;
			this._invertMask = invertMask;
			MaskGenerator = Color.FromArgb(unchecked((int)0xFF000000));
			_size = nativeBitmap.Size;
		}

		internal static Bitmap FromNative(CFbsBitmap nativeBitmap)
		{
			return FromNative(nativeBitmap, null, false);
		}

		internal static Bitmap FromNative(CFbsBitmap nativeBitmap, CFbsBitmap nativeBitmapMask, bool invertMask)
		{
			return new Bitmap(nativeBitmap, nativeBitmapMask, invertMask);
		}

		internal static Bitmap FromNativePtr(IntPtr p)
		{
			return new Bitmap(new CFbsBitmap(p), null, false);
		}

		internal static Bitmap FromNativePtr(IntPtr p, IntPtr p_mask, bool invertMask)
		{
			// Both pointers are wrapped, so p_mask must be a valid bitmap handle.
			return new Bitmap(new CFbsBitmap(p), new CFbsBitmap(p_mask), invertMask);
		}
		
		/// <summary>
		/// Initializes a new instance of the Bitmap class from the specified data stream.
		/// </summary>
		/// <param name="stream">The data stream used to load the image.</param>
		/// <exception cref="T:System.ArgumentException">stream is null. - or - The stream does not contain image data or it is an unsupported format. - or - The stream is closed. </exception>
		/// <since>?</since>
		public Bitmap (System.IO.Stream stream)
		{
			if (stream == null)
				throw new ArgumentException ();
			// Streams that can seek are rewound so decoding starts at byte 0; other streams are
			// read from where they stand.
			if (stream.CanSeek)
				stream.Seek (0, SeekOrigin.Begin);
			byte[] data = null;
			int chunkSize = 512;
			// A MemoryStream is copied whole through ToArray, which ignores its position.
			if (stream is MemoryStream)
				data = ((MemoryStream)stream).ToArray ();
			else {
				var ms = new MemoryStream (chunkSize);
				byte[] chunk = new byte[chunkSize];
				int n;
				// Other streams are read in 512-byte chunks until Read returns 0; an empty stream
				// gives an empty array, which the decoder task rejects.
				while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
					ms.Write (chunk, 0, n);
				data = ms.ToArray ();
			}

			var task = new ImageStreamDecoderTask (data);
			// Invoke runs the decode before the result is read back through the properties below.
			task.Invoke ();
  			this.NativeBitmap = task.DecodedBitmap.GetBitmapOnThread (Thread.CurrentThread);
			this.NativeBitmapMask = task.Mask;
			_size = this.NativeBitmap.Size;
		}

		/// <summary>
		/// Initializes a new instance of the Bitmap class from the specified file.
		/// </summary>
		/// <param name="filename">A string that contains the name of the file from which to create the Bitmap.</param>
		/// <since>?</since>
		public Bitmap(String filename) 
		{
			var task = new ImageFileDecoderTask(filename); 
			task.Invoke();
			this.NativeBitmap = task.DecodedBitmap.GetBitmapOnThread(Thread.CurrentThread);
			this.NativeBitmapMask = task.Mask;
			_size = this.NativeBitmap.Size;
		}

		/// <summary>
		/// Initializes a new instance of the Bitmap class with the specified width and height.
		/// </summary>
		/// <param name="width">The width of the new bitmap.</param>
		/// <param name="height">The height of the new bitmap.</param>
		/// <since>?</since>
		public Bitmap (int width, int height)
		 : this (width, height, TDisplayMode.EColor16MU) {}
		/// <summary>
		/// Initializes a new instance of the Bitmap class with the specified width, height, and pixel format.
		/// </summary>
		/// <param name="width">The width, in pixels, of the new bitmap.</param>
		/// <param name="height">The height, in pixels, of the new bitmap.</param>
		/// <param name="format">The pixel format that the new bitmap should use.</param>
		/// <since>?</since>
		public Bitmap (int width, int height, PixelFormat format)
		 : this (width, height, ToDisplayMode (format)) {}

		/// Creates an empty bitmap of given width, height and display mode.
		internal Bitmap(int width, int height, TDisplayMode dm)
		{
			CFbsBitmap nativeBitmap = new CFbsBitmap();
			nativeBitmap.Create(new Size(width, height), dm);
			this.NativeBitmap = nativeBitmap;
			_size = nativeBitmap.Size;
		}
		
		/// <summary>
		/// Releases the native bitmaps and any linked graphics object.
		/// </summary>
		/// <remarks>
		/// see <see cref="M:System.Drawing.Image.Dispose()"/>
		/// </remarks>
		/// <since>?</since>
		protected override void Dispose(bool disposing)
		{
			// The native bitmaps are released first, then any linked Graphics is forced to
			// dispose.
			base.Dispose(disposing);
			
			if(_graphics != null)
			{
				_graphics.ForceDispose();
			}
		}
		
		/// <summary>
		/// Actual access to native data
		/// </summary>
		/// <returns>
		/// Returns a void pointer to the bitmap data
		/// </returns>
		/// <since>?</since>
		internal IntPtr DirectAccess 
		{
			get
			{
				// Address of row 0 of the calling thread's bitmap.
				return NativeBitmap.Scan0;
			}
		}
		
		/// <summary>
		/// Gets the color of the specified pixel in this bitmap.
		/// </summary>
		/// <param name="x">The x-coordinate of the pixel to retrieve.</param>
		/// <param name="y">The y-coordinate of the pixel to retrieve.</param>
		/// <since>?</since>
		public Color GetPixel (int x, int y)
		{
			return Color.FromRgb(this.NativeBitmap.GetPixel(new Point(x, y)));
		}
		
		/// <summary>
		/// Locks a <see cref="T:System.Drawing.Bitmap"/> into system memory.
		/// </summary>
		/// <param name="rect">The portion of the <see cref="T:System.Drawing.Bitmap"/> to lock.</param>
		/// <param name="flags">A value from the <see cref="T:System.Drawing.Imaging.ImageLockMode"/> enumeration that specifies the access level (read/write) for the <see cref="T:System.Drawing.Bitmap"/>.</param>
		/// <param name="format">A value from the <see cref="T:System.Drawing.Imaging.PixelFormat"/> enumeration that must be compatible with the bitmap's display mode.</param>
		/// <exception cref="T:System.ArgumentException">The format is not compatible with the bitmap, or rect lies outside the bitmap.</exception>
		/// <returns>The method returns a <see cref="T:System.Drawing.Imaging.BitmapData"/> that contains information about the lock operation.</returns>
		/// <since>?</since>
		public System.Drawing.Imaging.BitmapData LockBits (Rectangle rect, ImageLockMode flags, PixelFormat format)
		{
			CFbsBitmap bitmap = this.NativeBitmap;
			// The format must match the bitmap's display mode exactly; DontCare accepts any mode.
			if (!IsCompatiblePixelFormat (format, bitmap.DisplayMode))
				throw new ArgumentException("format");

			// Bounds are checked against this image's size, so an empty rectangle at the edge
			// passes.
			if (rect.X < 0 || rect.Y < 0 || rect.Width < 0 || rect.Height < 0 || rect.Right > this.Width || rect.Bottom > this.Height)
				throw new ArgumentException("rect");
				
			
			int bpp = GetBitsPerPixel (bitmap.DisplayMode);
			int stride = bitmap.Stride;
			IntPtr ptr = bitmap.Scan0;
				
			if (rect.X != 0 || rect.Y != 0)
				ptr = new IntPtr (ptr.ToInt64() + rect.Y * stride + rect.X * bpp / 8);
			// The returned data reports the size of rect, together with the offset pointer.
			return new BitmapData (rect.Width, rect.Height, stride, format, ptr);
			
		}
		
		/// <summary>
		/// Unlocks this <see cref="T:System.Drawing.Bitmap"/> from system memory.
		/// </summary>
		/// <param name="bitmapdata">A <see cref="T:System.Drawing.Imaging.BitmapData"/> that contains information about the lock operation. This object must have been obtained originally by a call to the <see cref="M:System.Drawing.Bitmap.LockBits(System.Drawing.Rectangle,System.Drawing.Imaging.ImageLockMode,System.Drawing.Imaging.PixelFormat)"/> method.</param>
		/// <since>?</since>
		public void UnlockBits (System.Drawing.Imaging.BitmapData bitmapdata)
		{
		}
		
		/// <summary>
		/// Sets the color of the specified pixel in this bitmap.
		/// </summary>
		/// <param name="x">The x-coordinate of the pixel to set.</param>
		/// <param name="y">The y-coordinate of the pixel to set.</param>
		/// <param name="color">A <see cref="T:System.Drawing.Color"/> that represents the color to assign to the pixel specified by the x and y parameters.</param>
		/// <since>?</since>
		public void SetPixel (int x, int y, Color color)
		{
			// A Graphics is created lazily on first SetPixel and reused, which ties it to this
			// bitmap until Dispose.
			if (_graphics == null)
				_graphics = Graphics.FromImage(this);
			_graphics.DrawPixel(color, new Point(x, y));
		}

		private static TDisplayMode ToDisplayMode (PixelFormat format)
		{
			// Only three formats map to a display mode; 555 and every other format throw
			// NotSupportedException.
			switch (format) {
			case PixelFormat.Format16bppRgb565:
				return TDisplayMode.EColor64K;
			case PixelFormat.Format24bppRgb:
				return TDisplayMode.EColor16M;
			case PixelFormat.Format32bppRgb:
				return TDisplayMode.EColor16MU;
			case PixelFormat.Format16bppRgb555:
			default:
				throw new NotSupportedException ();
			}
		}
		
		/// <summary>
		/// Bits per pixel for each mode; EColor16MU counts 32 even though it has no alpha. Unknown
		/// modes throw.
		/// </summary>
		private static int GetBitsPerPixel(TDisplayMode displayMode)
		{
			switch (displayMode) {
			case TDisplayMode.EGray2:
				return 1;
			
			case TDisplayMode.EGray4:
				return 2;
			
			case TDisplayMode.EGray16:
			case TDisplayMode.EColor16:
				return 4;
			
			case TDisplayMode.EGray256:
			case TDisplayMode.EColor256:
				return 8;
			
			case TDisplayMode.EColor4K:
				return 12;
			
			case TDisplayMode.EColor64K:
				return 16;
			
			case TDisplayMode.EColor16M:
				return 24;

			case TDisplayMode.EColor16MU:
			case TDisplayMode.EColor16MA:
				return 32;
			
			default:
				throw new NotSupportedException ();
			}
		}
		
		/// <summary>
		/// Tells whether a pixel format is compatible with a displayMode
		/// </summary>
		/// <param name="pixelFormat">
		/// A <see cref="PixelFormat"/>
		/// </param>
		/// <param name="displayMode">
		/// A <see cref="TDisplayMode"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		private static bool IsCompatiblePixelFormat(PixelFormat pixelFormat, TDisplayMode displayMode)
		{
			// Compatibility is the exact inverse of ToDisplayMode, with DontCare matching
			// everything.
			switch (pixelFormat) {
			case PixelFormat.DontCare:
				return true;
			
			case PixelFormat.Format16bppRgb565:
				return displayMode == TDisplayMode.EColor64K;
			
			case PixelFormat.Format24bppRgb:
				return displayMode == TDisplayMode.EColor16M;
			
			case PixelFormat.Format32bppRgb:
				return displayMode == TDisplayMode.EColor16MU;
			
			default:
				return false;
			}
		}
    }
}
