/*
 * Encodes a native bitmap into an image file. CreateForFile opens a native encoder for a
 * destination file name and an ASCII MIME type. Convert writes a bitmap through that encoder and
 * blocks until the request finishes. Dispose or the finalizer destroys the native encoder, at most
 * once.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Symbian.IO;

namespace Symbian.Windowing.Bmp
{
	internal class CImageEncoder : System.IDisposable
	{
		private IntPtr thisPtr;
		private bool disposed = false;

		[DllImport("imageconversion.dll", EntryPoint="#63", CallingConvention=CallingConvention.Cdecl)]
		private static extern IntPtr FileNewL(RFs aFs, ref TPtrC16 aDestinationFilename, ref TDesC8 aMIMEType, int aOptions);
		
		private CImageEncoder(IntPtr nativeImageEncoder)
		{
			thisPtr = nativeImageEncoder;
		}

		[DllImport("imageconversion.dll", EntryPoint="#59", CallingConvention=CallingConvention.Cdecl)]
		private static extern void Convert(IntPtr thisPtr, ref TRequestStatus aRequestStatus, IntPtr aSource, IntPtr aFrameImageData);

		/// <summary>
		/// Releases resources used by this CImageEncoder object.
		/// </summary>
		~CImageEncoder()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases resources used by this CImageEncoder object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// The disposed flag makes this run once. The native destructor is called only for a
		/// non-zero pointer, and the pointer is cleared afterwards so it cannot be destroyed twice.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					System.GC.SuppressFinalize(this);
				}
				
				if (thisPtr != IntPtr.Zero)
				{
					Destructor(thisPtr);
					thisPtr = IntPtr.Zero;
				}
				disposed = true;
			}
		}

		[DllImport("imageconversion.dll", EntryPoint="#68", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Destructor(IntPtr thisPtr);

		/// <summary>
		/// The MIME string is converted to ASCII bytes, which stay pinned by fixed only while
		/// FileNewL reads the 8-bit descriptor built over them. The native encoder exists before
		/// the managed wrapper is constructed.
		/// </summary>
		public static unsafe CImageEncoder CreateForFile(string fileName, string mimeType)
		{
			ActiveScheduler.EnsureThreadHasScheduler();
			IntPtr nativeEncoder;
			TPtrC16 filename = new TPtrC16(fileName);
    		byte[] mtBytes = Encoding.ASCII.GetBytes(mimeType);
			fixed (byte* mime = mtBytes)
			{
				TDesC8 mimeSelector = new TDesC8(mime, mtBytes.Length);
				nativeEncoder = CImageEncoder.FileNewL(RFs.Instance, ref filename, ref mimeSelector, 1);
			}
			return new CImageEncoder(nativeEncoder);
		}

		public void Convert(CFbsBitmap bitmap)
		{
			// The status is marked pending before the native call, and then the request is waited
			// on synchronously. No frame image data is passed.
			TRequestStatus status = new TRequestStatus();
			status.SetPending();
			Convert(thisPtr, ref status, bitmap.NativePointer, System.IntPtr.Zero);
			Utilities.WaitForRequestSuccess(ref status);
		}
	}
}
