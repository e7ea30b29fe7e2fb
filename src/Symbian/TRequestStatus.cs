using System.Runtime.InteropServices;

namespace Symbian
{
	/// <summary>
	/// The completion status of an asynchronous request, laid out as Symbian's.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct TRequestStatus
	{
		internal const int KRequestPending = unchecked((int)0x80000001);

		private int _status;
		private int _flags;

		public int Int
		{
			get { return _status; }
		}

		public void SetPending()
		{
			_status = KRequestPending;
		}
	}
}
