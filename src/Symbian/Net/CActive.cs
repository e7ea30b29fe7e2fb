using System;
using System.Runtime.InteropServices;

namespace Symbian.Net
{
	/// <summary>
	/// An active object: a request status at a fixed native address, and whether a request is
	/// outstanding on it.
	/// </summary>
	internal sealed unsafe class CActive : IDisposable
	{
		private TRequestStatus* _status;

		public CActive()
		{
			_status = (TRequestStatus*)NativeMemory.AllocZeroed((nuint)sizeof(TRequestStatus));
		}

		public TRequestStatus* StatusPointer
		{
			get { return _status; }
		}

		public bool IsActive { get; private set; }

		/// <summary>
		/// Marks that a request has been issued on the status.
		/// </summary>
		public void SetActive()
		{
			IsActive = true;
		}

		public void Dispose()
		{
			NativeMemory.Free(_status);
			_status = null;
		}
	}
}
