using System;
using System.Runtime.InteropServices;
using Xunit;

// The stand-in's state and call log are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
