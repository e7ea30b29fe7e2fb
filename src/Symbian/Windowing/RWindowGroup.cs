/*
 * Wraps a native window group through P/Invoke into ws32.dll, passing the native pointer as the
 * this-argument of every call. The parameterless constructor allocates native memory and runs the
 * native constructor against the environment's window-server session; Construct is a separate
 * later call. A wrapper built from an existing pointer only borrows it. Disposal closes and frees
 * the native object only when this wrapper allocated it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Symbian.Windowing
{
	internal class RWindowGroup : IDisposable
	{

		[DllImport("ws32.dll", EntryPoint="#160", CallingConvention=CallingConvention.ThisCall)]
		static extern void ctor(IntPtr _this, RWsSession windowServerSession);

		[DllImport("ws32.dll", EntryPoint="#157", CallingConvention=CallingConvention.ThisCall)]
		static extern int Construct (IntPtr _this, uint handle, bool initialFocusState);
		[DllImport("ws32.dll", EntryPoint="#224", CallingConvention=CallingConvention.ThisCall)]
		static extern void Close (IntPtr _this);
		[DllImport("ws32.dll", EntryPoint="#134", CallingConvention=CallingConvention.ThisCall)]
		static extern void SetTextCursor (IntPtr _this, IntPtr windowBase, ref Point position, ref TTextCursor textCursor);
		[DllImport("ws32.dll", EntryPoint="#142", CallingConvention=CallingConvention.ThisCall)]
		static extern void CancelTextCursor (IntPtr _this);
		
		public IntPtr NativePointer{ get {return _this;} }
		/// <summary>
		/// Returns the native pointer's address as an int, not a handle issued by the window
		/// server.
		/// </summary>
		public int Handle { get { return NativePointer.ToInt32();}}
		public RWindowGroup ()
		{
			_this = Marshal.AllocForNativeType (NativeType.RWindowGroup);
			ctor(_this, CEikonEnv.Static.WsSession);
			ownedExternally = false;
		}
		
		public RWindowGroup (IntPtr nativeWindowGroup)
		{
			_this = nativeWindowGroup;
			ownedExternally = true;
		}

		~RWindowGroup ()
		{
			Dispose (false);
		}

		private IntPtr _this;
		private bool _disposed;
		private bool ownedExternally;

		
		public void Dispose ()
		{
			Dispose (false);
		}

		/// <summary>
		/// The _disposed guard makes repeated calls do nothing. Passing true also removes the
		/// object from finalization.
		/// </summary>
		public void Dispose (bool disposing)
		{
			if (!_disposed) {
				if (disposing)
					GC.SuppressFinalize (this);
				if (!ownedExternally) {
					// Close runs on _this while its memory is still allocated, so it must come
					// before the free.
					Close ();
					Marshal.FreeNativeObject (ref _this);
				}
				_disposed = true;
			}
		}
		

		public void Construct (uint handle, bool initialFocusState)
		{
			int result = Construct (_this, handle, initialFocusState);
			Utilities.MapNativeErrorToManagedException (result);
		}


		public void Close ()
		{
			RWindowGroup.Close (_this);
		}
		
		/// <summary>
		/// position is a by-value copy, so the ref only fits the native signature and the caller's
		/// Point is left unchanged.
		/// </summary>
		public void SetTextCursor (IntPtr window, Point position, TTextCursor textCursor)
		{
			SetTextCursor (_this, window, ref position, ref textCursor);
		}

		public void CancelTextCursor ()
		{
			CancelTextCursor (_this);
		}
	}
}
