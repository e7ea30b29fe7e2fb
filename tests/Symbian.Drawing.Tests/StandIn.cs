using System;
using System.Runtime.InteropServices;

namespace Symbian.Drawing.Tests
{
	/// <summary>
	/// Reads the Symbian stand-in's call log.
	/// </summary>
	internal static class StandIn
	{
		[DllImport("euser.dll", EntryPoint = "standin_log")]
		private static extern IntPtr standin_log();

		/// <summary>
		/// The lines logged since the last read, which empties the log.
		/// </summary>
		public static string TakeLog()
		{
			return Marshal.PtrToStringUTF8(standin_log());
		}
	}
}
