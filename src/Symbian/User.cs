using System;
using System.Runtime.InteropServices;

namespace Symbian
{
	/// <summary>
	/// euser's User: native memory and request waits.
	/// </summary>
	internal static class User
	{
		#region native
		[DllImport("euser.dll", EntryPoint = "#646", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Alloc(int aSize);

		[DllImport("euser.dll", EntryPoint = "#652", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr AllocZ(int aSize);

		[DllImport("euser.dll", EntryPoint = "#644", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Free(IntPtr aCell);

		[DllImport("euser.dll", EntryPoint = "#604", CallingConvention = CallingConvention.Cdecl)]
		public static extern void WaitForRequest(ref TRequestStatus aStatus);
		#endregion
	}

	/// <summary>
	/// The native objects that managed code allocates itself before constructing them in place.
	/// </summary>
	internal enum NativeType
	{
		Int32,
		Obj,
		RWindowGroup,
		CFbsBitmap,
		CActiveScheduler
	}

	internal static class MarshalExtensions
	{
		extension(Marshal)
		{
			/// <summary>
			/// Zeroed native memory for an object of the type, from User::AllocZ.
			/// </summary>
			internal static IntPtr AllocForNativeType(NativeType type)
			{
				return User.AllocZ(SizeOf(type));
			}

			/// <summary>
			/// Frees memory from AllocForNativeType and clears the pointer.
			/// </summary>
			internal static void FreeNativeObject(ref IntPtr nativeObject)
			{
				User.Free(nativeObject);
				nativeObject = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Bytes for each type, as the native side lays it out.
		/// </summary>
		private static int SizeOf(NativeType type)
		{
			switch (type)
			{
				case NativeType.Int32:
					return 4;
				case NativeType.RWindowGroup:
					return 16;
				default:
					return 32;
			}
		}
	}

	/// <summary>
	/// The calling thread's CActiveScheduler.
	/// </summary>
	internal static class ActiveScheduler
	{
		#region native
		[DllImport("euser.dll", EntryPoint = "#427", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr Current();

		[DllImport("euser.dll", EntryPoint = "#430", CallingConvention = CallingConvention.ThisCall)]
		private static extern void ctor(IntPtr _this);

		[DllImport("euser.dll", EntryPoint = "#428", CallingConvention = CallingConvention.Cdecl)]
		private static extern void Install(IntPtr aScheduler);
		#endregion

		/// <summary>
		/// Installs a new active scheduler on the calling thread unless it has one.
		/// </summary>
		public static void EnsureThreadHasScheduler()
		{
			if (Current() != IntPtr.Zero)
				return;
			IntPtr scheduler = Marshal.AllocForNativeType(NativeType.CActiveScheduler);
			ctor(scheduler);
			Install(scheduler);
		}
	}
}
