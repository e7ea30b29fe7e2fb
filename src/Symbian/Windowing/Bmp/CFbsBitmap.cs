using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;

namespace Symbian.Windowing.Bmp
{
	/// <summary>
	/// Wraps a native CFbsBitmap. A bitmap is used on the thread that made it; another thread gets
	/// a duplicate of it that shares its pixels.
	/// </summary>
	internal class CFbsBitmap : CBase
	{
		#region native
		[DllImport("fbscli.dll", EntryPoint = "#31", CallingConvention = CallingConvention.ThisCall)]
		private static extern void ctor(IntPtr _this);

		[DllImport("fbscli.dll", EntryPoint = "#26", CallingConvention = CallingConvention.ThisCall)]
		private static extern int Create(IntPtr _this, ref Size aSizeInPixels, TDisplayMode aDispMode);

		[DllImport("fbscli.dll", EntryPoint = "#117", CallingConvention = CallingConvention.ThisCall)]
		private static extern Size SizeInPixels(IntPtr _this);

		[DllImport("fbscli.dll", EntryPoint = "#109", CallingConvention = CallingConvention.ThisCall)]
		private static extern TDisplayMode DisplayModeImpl(IntPtr _this);

		[DllImport("fbscli.dll", EntryPoint = "#108", CallingConvention = CallingConvention.ThisCall)]
		private static extern IntPtr DataAddress(IntPtr _this);

		[DllImport("fbscli.dll", EntryPoint = "#225", CallingConvention = CallingConvention.ThisCall)]
		private static extern int DataStride(IntPtr _this);

		[DllImport("fbscli.dll", EntryPoint = "#132", CallingConvention = CallingConvention.ThisCall)]
		private static extern void GetPixel(IntPtr _this, out TRgb aColor, ref Point aPixel);

		[DllImport("fbscli.dll", EntryPoint = "#24", CallingConvention = CallingConvention.ThisCall)]
		private static extern int Save(IntPtr _this, ref TPtrC16 aFilename);

		[DllImport("fbscli.dll", EntryPoint = "#30", CallingConvention = CallingConvention.ThisCall)]
		private static extern int Duplicate(IntPtr _this, int aHandle);

		[DllImport("fbscli.dll", EntryPoint = "#130", CallingConvention = CallingConvention.ThisCall)]
		private static extern int Handle(IntPtr _this);
		#endregion

		/// <summary>
		/// Whether this thread has connected to the font and bitmap server.
		/// </summary>
		[ThreadStatic]
		private static bool fbsConnected;

		private readonly Thread _thread;
		private readonly Dictionary<Thread, CFbsBitmap> _duplicates = new Dictionary<Thread, CFbsBitmap>();

		/// <summary>
		/// A new, empty bitmap; Create gives it a size.
		/// </summary>
		public CFbsBitmap() : this(NewBitmap())
		{
		}

		/// <summary>
		/// Takes ownership of a native bitmap.
		/// </summary>
		public CFbsBitmap(IntPtr nativeBitmap) : base(nativeBitmap, false)
		{
			_thread = Thread.CurrentThread;
		}

		private static IntPtr NewBitmap()
		{
			IntPtr p = Marshal.AllocForNativeType(NativeType.CFbsBitmap);
			ctor(p);
			return p;
		}

		public IntPtr NativePointer
		{
			get { return NativePtr; }
		}

		public void Create(Size size, TDisplayMode displayMode)
		{
			Utilities.MapNativeErrorToManagedException(Create(NativePtr, ref size, displayMode));
		}

		public Size Size
		{
			get { return SizeInPixels(NativePtr); }
		}

		public TDisplayMode DisplayMode
		{
			get { return DisplayModeImpl(NativePtr); }
		}

		/// <summary>
		/// The address of the first scan line.
		/// </summary>
		public IntPtr Scan0
		{
			get { return DataAddress(NativePtr); }
		}

		/// <summary>
		/// Bytes from one scan line to the next.
		/// </summary>
		public int Stride
		{
			get { return DataStride(NativePtr); }
		}

		public TRgb GetPixel(Point point)
		{
			TRgb color;
			GetPixel(NativePtr, out color, ref point);
			return color;
		}

		public void Save(string fileName)
		{
			TPtrC16 name = new TPtrC16(fileName);
			Utilities.MapNativeErrorToManagedException(Save(NativePtr, ref name));
		}

		/// <summary>
		/// This bitmap on the thread that made it; on another thread a duplicate sharing its
		/// pixels, made once for that thread.
		/// </summary>
		public CFbsBitmap GetBitmapOnThread(Thread thread)
		{
			if (thread == _thread)
				return this;
			lock (_duplicates)
			{
				CFbsBitmap duplicate;
				if (!_duplicates.TryGetValue(thread, out duplicate))
				{
					if (!fbsConnected)
					{
						Utilities.MapNativeErrorToManagedException(RFbsSession.Connect());
						fbsConnected = true;
					}
					duplicate = new CFbsBitmap();
					Utilities.MapNativeErrorToManagedException(Duplicate(duplicate.NativePtr, Handle(NativePtr)));
					_duplicates.Add(thread, duplicate);
				}
				return duplicate;
			}
		}

		/// <summary>
		/// Deletes the native bitmap and the duplicates made for other threads.
		/// </summary>
		public override void Dispose()
		{
			lock (_duplicates)
			{
				foreach (CFbsBitmap duplicate in _duplicates.Values)
					duplicate.Dispose();
				_duplicates.Clear();
			}
			base.Dispose();
		}
	}
}
