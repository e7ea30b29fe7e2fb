using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Symbian.OS.Naming;

namespace Symbian
{
	/// <summary>
	/// A 16-bit descriptor over a string: the length in the low 28 bits and the descriptor type
	/// in the top 4, then the address of the characters.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct TPtrC16
	{
		/// <summary>
		/// Each string's characters are copied once into an array that the collector never moves,
		/// kept alive as long as the string is.
		/// </summary>
		private static readonly ConditionalWeakTable<string, char[]> pinned = new ConditionalWeakTable<string, char[]>();

		private int _lengthAndType;
		private IntPtr _ptr;

		public unsafe TPtrC16(string text)
		{
			char[] chars = pinned.GetValue(text, s =>
			{
				char[] a = GC.AllocateUninitializedArray<char>(s.Length + 1, true);
				s.CopyTo(0, a, 0, s.Length);
				a[s.Length] = '\0';
				return a;
			});
			_lengthAndType = text.Length | ((int)TDesType.EPtrC << 28);
			_ptr = (IntPtr)Unsafe.AsPointer(ref chars[0]);
		}
	}

	/// <summary>
	/// An 8-bit descriptor over bytes that the caller keeps in place.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct TDesC8
	{
		private int _lengthAndType;
		private IntPtr _ptr;

		public unsafe TDesC8(byte* data, int length)
		{
			_lengthAndType = length | ((int)TDesType.EPtrC << 28);
			_ptr = (IntPtr)data;
		}
	}
}
