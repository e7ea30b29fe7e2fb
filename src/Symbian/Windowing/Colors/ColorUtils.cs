/*
 * Connects two native services to managed code. GetSystemColor looks up the colour of a logical
 * system colour. CreateGradientBitmap fills a native bitmap with a gradient between two colours,
 * using the shared window-server session from CEikonEnv.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Symbian.Windowing.Bmp;

namespace Symbian.Windowing.Colors
{
    /// <summary>
    /// Helpers for system colors and gradient bitmaps.
    /// </summary>
	internal static class ColorUtils
	{
		[DllImport("nativehelper.dll", EntryPoint = "#7", CallingConvention = CallingConvention.Cdecl)]
		private static extern TRgb getSystemColor([MarshalAs(UnmanagedType.U4)] TLogicalColor aLogicalColor);

		[DllImport("egul.dll", EntryPoint = "#21", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CreateGradientBitmapL(IntPtr fbsBitmap, RWsSession session, int breadth, TBitmapOrientation orientation, TRgb startColor, TRgb endColor);

		internal enum TBitmapOrientation
		{
			EBitmapOrientationVertical = 0,
			EBitmapOrientationHorizontal = 1,
		}

		internal static System.Drawing.Color GetSystemColor(TLogicalColor logicalColor)
		{
			return System.Drawing.Color.FromRgb(getSystemColor(logicalColor));
		}

		internal static void CreateGradientBitmap(CFbsBitmap bitmap, int breadth, TBitmapOrientation orientation, TRgb startColor, TRgb endColor)
		{
			// breadth and orientation are passed to the native routine unchanged. The session
			// comes from the CEikonEnv singleton, so reading it may create that wrapper first.
			CreateGradientBitmapL(bitmap.NativePointer, CEikonEnv.Static.WsSession, breadth, orientation, startColor, endColor);
		}
	}
}
