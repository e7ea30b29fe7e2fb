using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Symbian.IO;

namespace Symbian.Windowing.Bmp
{
    /// <summary>
    /// Decodes the data of images.
    /// </summary>
    internal class CImageDecoder : System.IDisposable
    {
        IntPtr thisPtr;
        bool disposed = false;

        /// <summary>
        /// Flag values can be combined; the factory methods below OR them together.
        /// </summary>
        public enum Options
        {
            EOptionNone			= 0x00,
            EOptionNoDither		= 0x01,
            EOptionAlwaysThread	= 0x02,
            EOptionAllowZeroFrameOpen = 0x04,
            EAllowGeneratedMask = 0x08
        }

        [DllImport("imageconversion.dll", EntryPoint = "#34", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr DataNewL(RFs fileServerSession, ref TDesC8 sourceData, ref TDesC8 mimeType, Options options);

		/// <summary>
		/// Passing 0 for the image type, subtype and decoder UID leaves the choice of decoder to
		/// the native side.
		/// </summary>
		[DllImport("imageconversion.dll", EntryPoint = "#33", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr DataNewL(RFs fileServerSession, ref TDesC8 sourceData, Options options/*CImageDecoder::TOptions*/, int imageType/*TImageType*/, int imageSubType/*TImageSubType*/, int decoderUid/*for explicit decoder selection*/);

		[DllImport("imageconversion.dll", EntryPoint = "#36", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr FileNewL(RFs fileServerSession, ref TPtrC16 sourceFileName, Options options, int imageType, int imageSubType, int decoderUid);

		/// <summary>
		/// Two overloads share each ordinal; they differ only in how the request status is passed,
		/// by ref or as a raw pointer.
		/// </summary>
		[DllImport("imageconversion.dll", EntryPoint = "#32", CallingConvention = CallingConvention.ThisCall)]
		private static extern IntPtr Convert(IntPtr thisPtr, ref TRequestStatus status, IntPtr bitmapDestination, int frameNumber);

		[DllImport("imageconversion.dll", EntryPoint = "#32", CallingConvention = CallingConvention.ThisCall)]
		private static extern unsafe IntPtr Convert(IntPtr thisPtr, TRequestStatus* status, IntPtr bitmapDestination, int frameNumber);

		[DllImport("imageconversion.dll", EntryPoint = "#31", CallingConvention = CallingConvention.ThisCall)]
		private static extern IntPtr Convert(IntPtr thisPtr, ref TRequestStatus status, IntPtr bitmapDestination, IntPtr bitmapMaskDestination, int frameNumber);

		[DllImport("imageconversion.dll", EntryPoint = "#31", CallingConvention = CallingConvention.ThisCall)]
		private static extern unsafe IntPtr Convert(IntPtr thisPtr, TRequestStatus* status, IntPtr bitmapDestination, IntPtr bitmapMaskDestination, int frameNumber);

		[DllImport("imageconversion.dll", EntryPoint = "#45", CallingConvention = CallingConvention.ThisCall)]
		private static extern void Destructor(IntPtr thisPtr);

		[DllImport("imageconversion.dll", EntryPoint = "#298", CallingConvention = CallingConvention.ThisCall)]
		private static extern unsafe TFrameInfo* FrameInfo(IntPtr thisPtr, int frameNumber);

		[DllImport("imageconversion.dll", EntryPoint = "#287", CallingConvention = CallingConvention.ThisCall)]
		private static extern int FrameCountImpl(IntPtr thisPtr);

		private CImageDecoder(IntPtr nativeImageDecoder)
		{
			// A zero pointer from the native factory is rejected here, so every live instance
			// holds a non-zero handle until it is disposed.
			if (nativeImageDecoder == IntPtr.Zero)
			{
				throw new System.ArgumentException();
			}

			thisPtr = nativeImageDecoder;
		}

		/// <summary>
		/// Gets the frame count of this image.
		/// </summary>
		/// <value>Image frame count.</value>
		public int FrameCount
		{
			get
			{
				if (disposed || thisPtr == IntPtr.Zero)
				{
					throw new ObjectDisposedException(this.GetType().FullName);
				}
				return FrameCountImpl(thisPtr);
			}
		}

		/// <summary>
		/// Releases resources used by this CImageDecoder.
		/// </summary>
		~CImageDecoder()
		{
			Dispose(false);
		}

		/// <summary>
		/// Converts the image into bitmap data.
		/// </summary>
		/// <param name="status">Operation status.</param>
		/// <param name="bitmap">Destination bitmap.</param>
		/// <param name="mask">Destination mask (optional, may pass null).</param>
		/// <param name="frameNumber">Frame number (for multi-frame images only. Specify zero for non multi-frame images).</param>
		internal unsafe void Convert(TRequestStatus* status, CFbsBitmap bitmap, CFbsBitmap mask, int frameNumber)
		{
			// A mask is decoded only when one is supplied; otherwise the decoder's single-bitmap
			// entry is used.
			if (mask != null)
			{
				Convert(thisPtr, status, bitmap.NativePointer, mask.NativePointer, frameNumber);
				return;
			}
			Convert(thisPtr, status, bitmap.NativePointer, frameNumber);
		}

		/// <summary>
		/// Creates an instance of CImageDecoder representing an image in memory.
		/// </summary>
		/// <param name="rawData">The data of the raw image.</param>
		/// <returns>The CImageDecoder instance.</returns>
		public static CImageDecoder CreateFromData(ref TDesC8 rawData)
		{
			// Decoding in memory does not force a separate thread, but a mask may be generated.
			return new CImageDecoder(DataNewL(RFs.Instance, ref rawData, CImageDecoder.Options.EAllowGeneratedMask, 0, 0, 0));
		}

		/// <summary>
		/// Creates an instance of CImageDecoder representing an image in the specified file.
		/// </summary>
		/// <param name="fileName">The file name of the image.</param>
		/// <returns>The CImageDecoder instance.</returns>
		public static CImageDecoder CreateFromFile(string fileName)
		{
			// Decoding from a file always runs on a separate thread and needs an active scheduler
			// on the calling thread to complete its requests.
			ActiveScheduler.EnsureThreadHasScheduler();
			TPtrC16 filename = new TPtrC16(fileName);
			return new CImageDecoder(FileNewL(RFs.Instance, ref filename, Options.EOptionAlwaysThread | Options.EAllowGeneratedMask, 0, 0, 0));
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// The finalizer is suppressed only on explicit Dispose; both paths destroy the
					// native decoder exactly once.
					GC.SuppressFinalize(this);
				}

				if (thisPtr != IntPtr.Zero)
				{
					Destructor(thisPtr);
					// Cleared so that FrameCount and FrameInfo report a disposed object
					// afterwards.
					thisPtr = IntPtr.Zero;
				}
				disposed = true;
			}
		}

		/// <summary>
		/// Gets information about a specific frame.
		/// </summary>
		/// <param name="frameNumber">Frame number (for multi-frame images only. Should be zero for non-multi-frame images).</param>
		/// <returns>Information about the specified frame.</returns>
		public unsafe TFrameInfo FrameInfo(int frameNumber)
		{
			if (disposed || thisPtr == IntPtr.Zero)
			{
				throw new ObjectDisposedException(this.GetType().FullName);
			}
			// The native struct is copied out by value, so the result stays valid after the
			// decoder is destroyed.
			return *FrameInfo(thisPtr, frameNumber);
		}
	}

	/// <summary>
	/// Field order and sizes mirror the native layout and must not be changed; the padding field
	/// keeps the 64-bit delay aligned at 8 bytes.
	/// </summary>
	internal struct TFrameInfo
	{
		private int _frameCoordsInPixels_x1;
		private int _frameCoordsInPixels_y1;
		private int _frameCoordsInPixels_x2;
		private int _frameCoordsInPixels_y2;

		private int _frameSizeInTwips_width;
		private int _frameSizeInTwips_height;
		private int _bitsPerPixel;
		private int _padding_;
		private long _delay;

		private TFrameInfoFlags _flags;

		private int _sizeWidth;
		private int _sizeHeight;

		private TDisplayMode _displayMode;
		private uint _backgroundColor;
		private int _frameDataOffset;
		private int _currentDataOffset;
		private TFrameInfoState _currentFrameState;
		private int _reserved1;
		private int _reserved2;
		private int _reserved3;

		public Size OverallSizeInPixels
		{
			get
			{
				return new Size(_sizeWidth, _sizeHeight);
			}
		}
		public TDisplayMode DisplayMode
		{
			get
			{
				return _displayMode;
			}
		}
		public TFrameInfoFlags Flags
		{
			get
			{
				return _flags;
			}
		}
	}
}
