/*
 * Static wrappers over ordinal exports of fbscli.dll. Connect hands DoConnect's int result back
 * unchanged, and Disconnect calls the native disconnect without a result.
 */
using System.Runtime.InteropServices;

namespace Symbian.Windowing
{
	internal static class RFbsSession
	{
		public static int Connect()
		{
			return DoConnect();
		}

		[DllImport("fbscli.dll", EntryPoint = "#41", CallingConvention = CallingConvention.Cdecl)]
		private static extern int DoConnect();

		public static void Disconnect()
		{
			DoDisconnect();
		}

		[DllImport("fbscli.dll", EntryPoint = "#36", CallingConvention = CallingConvention.Cdecl)]
		private static extern void DoDisconnect();
	}
}
