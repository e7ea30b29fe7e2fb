/*
 * Names the Symbian error codes that MapNativeErrorToManagedException turns into managed
 * exceptions. Zero is success and every listed failure is negative.
 */
namespace Symbian
{
	/// <summary>
	/// Symbian OS system-wide error codes.
	/// </summary>
	internal enum Error
	{
		KErrNone = 0,
		KErrNotFound = -1,
		KErrGeneral = -2,
		KErrCancel = -3,
		KErrNoMemory = -4,
		KErrNotSupported = -5,
		KErrArgument = -6,
		KErrOverflow = -9,
		KErrAlreadyExists = -11,
		KErrPathNotFound = -12,
		KErrInUse = -14,
		KErrCorrupt = -20,
		KErrAccessDenied = -21,
		KErrLocked = -22,
		KErrEof = -25,
		KErrBadName = -28,
		KErrTimedOut = -33
	}
}
