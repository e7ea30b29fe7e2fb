using System;

namespace Symbian.OS
{
	/// <summary>
	/// A Symbian error code that has no closer managed exception.
	/// </summary>
	public class SymbianException : Exception
	{
		public SymbianException(int errorCode)
			: base("Symbian OS error " + errorCode)
		{
			ErrorCode = errorCode;
		}

		public int ErrorCode { get; }
	}
}
