using System;
using System.Runtime.InteropServices;

namespace Symbian
{
	/// <summary>
	/// Base of the wrappers of native CBase objects. An owned native object is deleted through
	/// CBase::Delete on Dispose; one owned externally is left to its owner.
	/// </summary>
	internal class CBase : IDisposable
	{
		#region native
		[DllImport("euser.dll", EntryPoint = "#677", CallingConvention = CallingConvention.Cdecl)]
		private static extern void Delete(IntPtr aObj);
		#endregion

		private IntPtr _nativePtr;
		private readonly bool _ownedExternally;
		private bool _disposed;

		protected CBase(IntPtr nativePtr, bool ownedExternally)
		{
			_nativePtr = nativePtr;
			_ownedExternally = ownedExternally;
		}

		public IntPtr NativePtr
		{
			get { return _nativePtr; }
		}

		public bool IsDisposed
		{
			get { return _disposed; }
		}

		/// <summary>
		/// Deletes an owned native object; a second call does nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			if (!_ownedExternally && _nativePtr != IntPtr.Zero)
				Delete(_nativePtr);
		}
	}
}
