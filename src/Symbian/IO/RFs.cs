using System.Runtime.InteropServices;

namespace Symbian.IO
{
	/// <summary>
	/// A file server session. Passed by value to an import it reaches Symbian as the RFs&amp; the
	/// native side expects.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class RFs
	{
		#region native
		[DllImport("efsrv.dll", EntryPoint = "#68", CallingConvention = CallingConvention.ThisCall)]
		private static extern int Connect([In, Out] RFs _this, int aMessageSlots);
		#endregion

		private const int KFileServerDefaultMessageSlots = -1;

		private static readonly object sync = new object();
		private static RFs instance;

		private int _handle;

		/// <summary>
		/// The process's connected session, connected on first use.
		/// </summary>
		public static RFs Instance
		{
			get
			{
				lock (sync)
				{
					if (instance == null)
					{
						RFs fs = new RFs();
						Utilities.MapNativeErrorToManagedException(Connect(fs, KFileServerDefaultMessageSlots));
						instance = fs;
					}
					return instance;
				}
			}
		}
	}
}
