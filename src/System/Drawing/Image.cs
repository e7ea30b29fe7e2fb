using System;
using Symbian.Windowing.Bmp;
using System.Drawing.Imaging;
using System.Threading;

namespace System.Drawing
{
	/// <summary>
	/// An abstract base class that provides functionality for the Bitmap class.
	/// </summary>
	/// <status>Unreviewed</status>
	public abstract class Image : MarshalByRefObject, IDisposable, ICloneable
    {
		#region Internal
		
		/// <summary>
		/// Guards Dispose so the native bitmaps are released once only.
		/// </summary>
		private bool _disposed = false;
		
        private CFbsBitmap _nativeBitmap;

		private CFbsBitmap _nativeBitmapMask;
		
		internal bool _invertMask = false;
		
		internal Size _size = Size.Empty;
		
		internal Image()
		{
		}
		
		#endregion
		
		#region IDisposable Members

		/// <summary>
		/// Dispose method.
		/// </summary>
		/// <since>?</since>
		public virtual void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Dispose method.
		/// </summary>
		/// <param name="disposing">Indicates whether the call is from 
		/// the <see cref="Dispose"/> method or the Destructor.</param>
		/// <since>?</since>        
		protected virtual void Dispose(bool disposing)
		{
			// Second and later calls do nothing.
			if (!this._disposed) 
			{
				if (disposing)
				{
					// Finalization is suppressed only for explicit disposal.
					GC.SuppressFinalize(this);
				}
				// Assumes a native bitmap has been set; the mask is optional and checked first.
				_nativeBitmap.Dispose();
				if (_nativeBitmapMask != null)
				{
					_nativeBitmapMask.Dispose();
				}
				this._disposed = true;
			}
		}

		#endregion
		
		#region Image Members (not in naming order)
		
		/// <summary>
		/// The height of the image in pixels.
		/// </summary>
		/// <returns>Gets the height, in pixels, of this <see cref="T:System.Drawing.Image"/>.</returns>
		/// <since>?</since>
		public int Height 
		{
			get 
			{
				return _size.Height; 
			}
		}
		
		/// <summary>
		/// The size of the image.
		/// </summary>
		/// <returns>Gets the width and height, in pixels, of this <see cref="T:System.Drawing.Image"/>.</returns>
		/// <since>?</since>
		public Size Size 
		{
			get 
			{
				return _size; 
			}
		}
		
		/// <summary>
		/// The width of the image in pixels.
		/// </summary>
		/// <returns>The width, in pixels, of this <see cref="T:System.Drawing.Image"/>.</returns>
		/// <since>?</since>
		public int Width 
		{
			get 
			{
				return _size.Width; 
			}
		}
		
		/// <summary>
		/// Creates a new thread-local CFbsBitmap if necessary.
		/// </summary>
		/// <returns>The thread-local CFbsBitmap.</returns>
		/// <since>?</since>
		internal CFbsBitmap NativeBitmap
		{
			// Each read returns the bitmap for the calling thread, so callers should not cache the
			// result across threads.
			get { return _nativeBitmap.GetBitmapOnThread(Thread.CurrentThread); }
			set
			{
				// The bitmap can be assigned once only; a second assignment throws.
				if (_nativeBitmap != null)
				{
					throw new InvalidProgramException();
				}
				_nativeBitmap = value;
			}
		}

		internal CFbsBitmap NativeBitmapMask
		{
			// With no mask, null is returned rather than a per-thread lookup.
			get { return (_nativeBitmapMask == null) ? null : _nativeBitmapMask.GetBitmapOnThread(Thread.CurrentThread); }
			set
			{
				// The mask can likewise be assigned once only.
				if (_nativeBitmapMask != null)
				{
					throw new InvalidProgramException();
				}
				_nativeBitmapMask = value;
			}
		}
		
		internal bool HasMask
		{
			get
			{
				return _nativeBitmapMask != null;
			}
		}
		
		internal bool InvertMask
		{
			get
			{
				return _invertMask;
			}
		}
		
		/// <summary>
		/// See <see cref="MSDN:ICloneable.Clone"/>.
		/// </summary>
		/// <remarks>
		/// May not be implemented for Image, Bitmap and Metafile in .NET Framework 3.5
		/// </remarks>
		/// <since>?</since>
		public object Clone()
		{
			// Only Bitmap can be cloned, by a deep copy of its pixels and mask.
			if(this is Bitmap)
				return new Bitmap(this);
			else
				throw new NotSupportedException ();
		}
		
		/// <summary>
		/// Saves this <see cref="T:System.Drawing.Image"/> to the specified file or stream, with the specified format and format parameters.
		/// </summary>
		/// <param name="filename">The file where you want to save the image.</param>
		/// <param name="format">The <see cref="T:System.Drawing.Imaging.ImageFormat"/> of the image.</param>
		/// <exception cref="T:System.ArgumentNullException">filename is null.</exception>
		/// <since>?</since>
		public void Save (String filename, ImageFormat format)
		{
			if ((filename == null) || (format == null))
				throw new ArgumentNullException();
			
			// Only the colour bitmap is written; the mask is not saved.
			if (_nativeBitmap == null)
			{
				throw new ArgumentException("Bitmap not initialized, cannot save");
			}
			
			// The encoder for the format's MIME type writes the file.
			using (CImageEncoder encoder = CImageEncoder.CreateForFile(filename, "image/" + format.ToString().ToLowerInvariant()))
				encoder.Convert(_nativeBitmap);
		}
		#endregion
    }
}
