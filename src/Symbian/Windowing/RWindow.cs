/*
 * Wraps native window-server windows through ThisCall P/Invokes into ws32.dll. An instance
 * allocates native storage, runs the native constructor against the CEikonEnv window-server
 * session, and then needs Construct with a parent and a handle before extent, activation and
 * redraw calls apply. Many members are static helpers that take a raw window pointer, so callers
 * can manage windows by pointer alone. CreateWindow performs allocation, native construction and
 * Construct in one step. Native error codes from construction are raised as managed exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
namespace Symbian.Windowing
{
	internal class RWindow		
	{
		/// <summary>
		/// The values combine bitwise. TCaptureDragDrop is 7, the union of enabled (1), drag-drop
		/// (2) and all-groups (4), and TCaptureEnabled repeats the value 1.
		/// </summary>
		public enum CaptureFlags
		{
			TCaptureFlagEnabled = 1,
			TCaptureFlagDragDrop = 2,
			TCaptureFlagAllGroups = 4,
			TCaptureDisabled = 0,
			TCaptureEnabled = 1,
			TCaptureDragDrop = 7
		}

		/// <summary>
		/// Points to native storage for the window object. The native constructor initialises it,
		/// and every instance call passes it as this.
		/// </summary>
		private IntPtr _this;
		/// <summary>
		/// Set once Dispose(bool) has closed and freed the window, so a repeated call does nothing.
		/// </summary>
		private bool _disposed;
       
		public int Handle
		{
			get { return _this.ToInt32(); }
		}
		
		public IntPtr NativePointer
		{
			get { return this._this; }
		}

		/// <summary>
		/// Initialises the object at _this and binds it to the given window-server session; it does
		/// not yet create a window under a parent.
		/// </summary>
		[DllImport("ws32.dll", EntryPoint="#278", CallingConvention=CallingConvention.ThisCall)]
		private static extern void ctor(IntPtr _this,RWsSession  windowServerSession);

		[DllImport("ws32.dll", EntryPoint="#275", CallingConvention=CallingConvention.ThisCall)]
		private static extern int Construct(IntPtr _this,IntPtr parent,uint handle);
		
		[DllImport("ws32.dll", EntryPoint="#277", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetExtent(IntPtr _this,ref  Point position,ref Size size);

		[DllImport("ws32.dll", EntryPoint="#107", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Activate(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#266", CallingConvention=CallingConvention.ThisCall)]
		private static extern void BeginRedraw(IntPtr _this);
		
		[DllImport("ws32.dll", EntryPoint="#265", CallingConvention=CallingConvention.ThisCall)]
		private static extern void BeginRedraw(IntPtr _this,ref Rectangle rect);
		
		[DllImport("ws32.dll", EntryPoint="#276", CallingConvention=CallingConvention.ThisCall)]
		private static extern void EndRedraw(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#264", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Invalidate(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#263", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Invalidate(IntPtr _this,ref Rectangle rect);

		[DllImport("ws32.dll", EntryPoint="#267", CallingConvention=CallingConvention.ThisCall)]
		private static extern void GetInvalidRegion(IntPtr _this,IntPtr region);

		[DllImport("ws32.dll", EntryPoint="#224", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Close(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#225", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Destroy(IntPtr _this); 

		[DllImport("ws32.dll", EntryPoint="#426", CallingConvention=CallingConvention.ThisCall)]
		private static extern uint Parent(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#269", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetBackgroundColor(IntPtr _this,TRgb color);

		[DllImport("ws32.dll", EntryPoint="#85", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetPosition(IntPtr _this,ref Point point);

		[DllImport("ws32.dll", EntryPoint="#205", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Scroll(IntPtr _this,ref Point point,ref Rectangle rect);

		[DllImport("ws32.dll", EntryPoint="#202", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Scroll(IntPtr _this,ref  Rectangle rect,ref Point point);

		[DllImport("ws32.dll", EntryPoint="#204", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Scroll(IntPtr _this,ref Point point);

		[DllImport("ws32.dll", EntryPoint="#81", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetVisible(IntPtr _this,bool visible);

		[DllImport("ws32.dll", EntryPoint="#388", CallingConvention=CallingConvention.ThisCall)]
		private static extern Point GetPosition(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#387", CallingConvention=CallingConvention.ThisCall)]
		private static extern  Size Size(IntPtr _this);
		
		[DllImport("ws32.dll", EntryPoint="#95", CallingConvention=CallingConvention.ThisCall)]
		private static extern Point SetPointerCapture(IntPtr _this,int flags);

		[DllImport("ws32.dll", EntryPoint="#386", CallingConvention=CallingConvention.ThisCall)]
		private static extern Point InquireOffset(IntPtr _this,IntPtr window);

		[DllImport("ws32.dll", EntryPoint="#420", CallingConvention=CallingConvention.ThisCall)]
		private static extern uint PrevSibling(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#419", CallingConvention=CallingConvention.ThisCall)]
		private static extern uint NextSibling(IntPtr _this);
		
		[DllImport("ws32.dll", EntryPoint="#425", CallingConvention=CallingConvention.ThisCall)]
		private static extern uint Child(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#421", CallingConvention=CallingConvention.ThisCall)]
		private static extern int OrdinalPosition(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#211", CallingConvention=CallingConvention.ThisCall)]
		private static extern void setOrdinalPosition(IntPtr _this,int position);

		/// <summary>
		/// Allocates storage through Marshal.AllocForNativeType and runs the native constructor on
		/// it. Construct must still be called before the window is usable.
		/// </summary>
		public RWindow()
		{
			this._this = Marshal.AllocForNativeType(NativeType.Int32);
			ctor(this._this,CEikonEnv.Static.WsSession);
		}
		
		/// <summary>
		/// Closes and frees the native window if it was not disposed earlier.
		/// </summary>
		~RWindow()
		{
			this.Dispose(false);
		}
		
		public void Dispose()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Closes the native window, frees its storage and sets _disposed. SuppressFinalize runs
		/// only when disposing is true.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				if (disposing)
				{
					GC.SuppressFinalize(this);
				}
				
				// Close runs while the storage is still allocated, because the native call reads
				// the object at _this; freeing first would hand it released memory.
				this.Close();
				Marshal.FreeNativeObject(ref this._this);
				this._disposed = true;
			}
		}

		/// <summary>
		/// A non-zero native result is raised as a managed exception, so a return from this method
		/// means the window was constructed.
		/// </summary>
		public void Construct(IntPtr parent,uint handle )
		{
			int ret = Construct(this._this, parent, handle);
			Utilities.MapNativeErrorToManagedException(ret);
		}

		public void SetExtent(Point position, Size size )
		{
			SetExtent(this._this,ref position,ref size);
		}
		
		
		public  void Activate()
		{
			Activate(this._this);
		}

		public void BeginRedraw()
		{
			BeginRedraw(this._this);
		}

		public  void BeginRedraw(ref Rectangle rect)
		{
			BeginRedraw(this._this,ref rect);
		}
		
		public void EndRedraw()
		{
			EndRedraw(this._this);
		}

		public void Invalidate()
		{
			Invalidate(this._this);
		}

		public void Close()
		{
			Close(this._this);
		}

		public static void ActivateWindow(IntPtr window)
		{
			Activate(window);
		}

		/// <summary>
		/// Allocates and natively constructs a window, then constructs it under parent using the
		/// pointer's own value as its handle. That lets handles from ParentForWindow and similar
		/// queries be cast back to pointers, as ValidateChain does.
		/// </summary>
		public static IntPtr CreateWindow(IntPtr parent)
		{
			IntPtr p = Marshal.AllocForNativeType(NativeType.Int32);
			ctor(p,CEikonEnv.Static.WsSession);
			try
			{
				ConstructWindow(p,parent,(uint)p.ToInt32());
			}
			catch
			{
				// A window that failed to construct is freed, since no caller gets its pointer.
				Marshal.FreeNativeObject(ref p);
				throw;
			}
			return p;
		}

		public static void ConstructWindow(IntPtr window,IntPtr parent,uint handle )
		{
			int ret = Construct(window, parent, handle);
			Utilities.MapNativeErrorToManagedException(ret);
		}

		public static void CloseWindow(IntPtr window)
		{
			Close(window);
		}

		public static void DestroyWindow(IntPtr window)
		{
			Destroy(window);
		}

		public static void BeginRedrawWindow(IntPtr window)
		{
			BeginRedraw(window);
		}
		
		public static void BeginRedrawWindow(IntPtr window,Rectangle rect)
		{
			BeginRedraw(window,ref rect);
		}

		public static void EndRedrawWindow(IntPtr window)
		{
			EndRedraw(window);
		}

		/// <summary>
		/// Native code writes the invalid area into the region through its native pointer; the
		/// RRegion reference itself is never replaced.
		/// </summary>
		public static void GetInvalidRegionForWindow(IntPtr window,ref RRegion region)
		{
			GetInvalidRegion(window,region.NativePointer);
		}

		public static uint ParentForWindow(IntPtr window)
		{
			return Parent(window);
		}

		public static void InvalidateWindow(IntPtr window)
		{
			Invalidate(window);
		}

		public static void InvalidateWindow(IntPtr window,Rectangle rect)
		{
			Invalidate(window,ref rect);
		}

		public static void SetBackgroundColorForWindow(IntPtr window,TRgb color)
		{
			SetBackgroundColor(window,color);
		}

		public static void SetExtentForWindow(IntPtr window,Point position, Size size)
		{
			SetExtent(window,ref position,ref size);
		}
		
		public static Point GetPositionForWindow(IntPtr window)
		{
			return GetPosition(window);
		}

		public static Size GetSizeForWindow(IntPtr window)
		{
			return Size(window);
		}

		public static void SetPositionForWindow(IntPtr window, Point position)
		{
     		SetPosition(window,ref position);
		}

		/// <summary>
		/// The X and Y amounts become the Point offset passed to the native scroll along with the
		/// rectangle; for example, 0 and 10 give an offset of (0,10).
		/// </summary>
		public static void ScrollWindow(IntPtr window, Rectangle rectangle, int XAmount, int YAmount, bool with_children)
		{
			Point pt = new Point(XAmount,YAmount);
			Scroll(window,ref rectangle,ref pt);
		}

		public static bool IsVisible(IntPtr window)
		{
			return true;
		}

		public static void SetVisibilityForWindow(IntPtr window,bool visible)
		{
			SetVisible(window,visible);
		}
		
		/// <summary>
		/// The enum is passed as its integer value, so combined flags such as TCaptureDragDrop
		/// reach native code as 7. The returned value is discarded.
		/// </summary>
		public static void SetPointerCaptureForWindow(IntPtr window, CaptureFlags flags)
		{
			SetPointerCapture(window,(int)flags);
		}

		/// <summary>
		/// Passes both window pointers to native code and returns the Point it reports for them.
		/// </summary>
		public static Point InquireOffsetForWindow(IntPtr window,IntPtr otherWindow)
		{
			return InquireOffset(window,otherWindow);
		}
	

		public static uint ChildForWindow(IntPtr window) 
		{
			return Child(window);
		}

		public static uint NextSiblingForWindow(IntPtr window) 
		{
			return NextSibling(window);
		}

		/// <summary>
		/// Walks from the window through successive ParentForWindow results, cast to pointers,
		/// until one of them is zero.
		/// </summary>
		public static void ValidateChain(IntPtr window)
		{
			for (IntPtr gWin=window; gWin != IntPtr.Zero; gWin=(IntPtr)ParentForWindow(gWin)) { /*Check parents down the chain*/ }
		}

		public static uint PrevSiblingForWindow(IntPtr window) 
		{ 
			return PrevSibling(window);
		}

		public static int GetOrdinalPositionForWindow(IntPtr window)
		{
			return OrdinalPosition(window);
		}

		/// <summary>
		/// Forwards the position unchanged to the native ordinal-position setter.
		/// </summary>
		public static void SetOrdinalPosition(IntPtr window, int position)
		{
			setOrdinalPosition(window,position);
		}
	}
}
