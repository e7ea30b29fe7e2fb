using System;

namespace Symbian.Windowing.Bmp
{
	/// <summary>
	/// TFrameInfo's flags.
	/// </summary>
	[Flags]
	internal enum TFrameInfoFlags
	{
		EColor = 0x00000001,
		ETransparencyPossible = 0x00000002,
		EFullyScaleable = 0x00000004,
		EConstantAspectRatio = 0x00000008,
		ECanDither = 0x00000010,
		EAlphaChannel = 0x00000020,
		ELeaveInPlace = 0x00000040,
		ERestoreToBackground = 0x00000080,
		ERestoreToPrevious = 0x00000100,
		EPartialDecodeInvalid = 0x00000200,
		EMngMoreFramesToDecode = 0x00000400,
		EUsesFrameSizeInPixels = 0x00000800
	}

	/// <summary>
	/// How far the decoder has read a frame's information.
	/// </summary>
	internal enum TFrameInfoState
	{
		EFrameInfoUninitialised,
		EFrameInfoProcessingFrameHeader,
		EFrameInfoProcessingFrame,
		EFrameInfoProcessingComplete
	}
}
