using System;
using System.IO;
using Symbian.OS;

namespace Symbian
{
	internal static class Utilities
	{
		/// <summary>
		/// Throws the managed exception for a Symbian error code; KErrNone and positive values
		/// return.
		/// </summary>
		public static void MapNativeErrorToManagedException(int error)
		{
			if (error >= (int)Error.KErrNone)
				return;
			switch ((Error)error)
			{
				case Error.KErrNotFound:
					throw new FileNotFoundException();
				case Error.KErrPathNotFound:
					throw new DirectoryNotFoundException();
				case Error.KErrNoMemory:
					throw new OutOfMemoryException();
				case Error.KErrNotSupported:
					throw new NotSupportedException();
				case Error.KErrArgument:
				case Error.KErrBadName:
					throw new ArgumentException();
				case Error.KErrOverflow:
					throw new OverflowException();
				case Error.KErrCancel:
					throw new OperationCanceledException();
				case Error.KErrCorrupt:
					throw new InvalidDataException();
				case Error.KErrAccessDenied:
					throw new UnauthorizedAccessException();
				case Error.KErrAlreadyExists:
				case Error.KErrInUse:
				case Error.KErrLocked:
				case Error.KErrEof:
					throw new IOException();
				case Error.KErrTimedOut:
					throw new TimeoutException();
				default:
					throw new SymbianException(error);
			}
		}

		/// <summary>
		/// Waits for the request to complete and throws for a failed completion code.
		/// </summary>
		public static void WaitForRequestSuccess(ref TRequestStatus status)
		{
			User.WaitForRequest(ref status);
			MapNativeErrorToManagedException(status.Int);
		}
	}
}
