/*
 * Wraps a bitgdi device that draws into a CFbsBitmap. Each CGraphicsDevice operation (twips
 * conversion, font lookup, font release) passes NativePtr to the matching import. The public
 * constructor makes the native device with NewL from the bitmap. FromExisting wraps a pointer it
 * is given, and the two pass opposite flags to the base. CreateContext hands out a CFbsBitGc bound
 * to this device. Graphics.ForceDispose and the tests dispose that context before the device.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Symbian.Windowing.Fonts;

namespace Symbian.Windowing.Bmp
{
	/// <summary>
	/// A graphics device that draws into a CFbsBitmap.
	/// </summary>
	internal class CFbsBitmapDevice : CGraphicsDevice
	{
		#region native
		[DllImport("bitgdi.dll", EntryPoint = "#44", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr NewL(IntPtr aFbsBitmap);

		[DllImport("bitgdi.dll", EntryPoint = "#14", CallingConvention = CallingConvention.ThisCall)]
		private static extern int CreateContext(IntPtr _this, out IntPtr aGc);

		[DllImport("bitgdi.dll", EntryPoint = "#182", CallingConvention = CallingConvention.ThisCall)]
		private static extern int HorizontalTwipsToPixels(IntPtr _this, int aTwips);

		[DllImport("bitgdi.dll", EntryPoint = "#180", CallingConvention = CallingConvention.ThisCall)]
		private static extern int VerticalTwipsToPixels(IntPtr _this, int aTwips);

		[DllImport("bitgdi.dll", EntryPoint = "#181", CallingConvention = CallingConvention.ThisCall)]
		private static extern int HorizontalPixelsToTwips(IntPtr _this, int aPixels);

		[DllImport("bitgdi.dll", EntryPoint = "#179", CallingConvention = CallingConvention.ThisCall)]
		private static extern int VerticalPixelsToTwips(IntPtr _this, int aPixels);

		[DllImport("bitgdi.dll", EntryPoint = "#251", CallingConvention = CallingConvention.ThisCall)]
		private static extern int GetNearestFontToDesignHeightInPixels(IntPtr _this, out IntPtr aFont, ref TFontSpec aFontSpec);

		[DllImport("bitgdi.dll", EntryPoint = "#13", CallingConvention = CallingConvention.ThisCall)]
		private static extern void ReleaseFont(IntPtr _this, IntPtr aFont);
		#endregion

		/// <summary>
		/// A new device over the bitmap, owned by this wrapper.
		/// </summary>
		public CFbsBitmapDevice(CFbsBitmap bitmap)
			: base(NewL(bitmap.NativePointer), false)
		{
		}

		/// <summary>
		/// Private, so a borrowed pointer can only come in through FromExisting with the flag set
		/// to true.
		/// </summary>
		private CFbsBitmapDevice(IntPtr nativeDevice)
			: base(nativeDevice, true)
		{
		}

		/// <summary>
		/// Wraps a device owned elsewhere.
		/// </summary>
		public static CFbsBitmapDevice FromExisting(IntPtr nativeDevice)
		{
			return new CFbsBitmapDevice(nativeDevice);
		}

		/// <summary>
		/// This is a fixed value rather than a query to the native device.
		/// DeviceConvertsTwipsAt96Dpi expects 96 by 96 from gc.Dpi.
		/// </summary>
		internal override SizeF Dpi
		{
			get { return DEFAULT_DPI; }
		}

		/// <summary>
		/// A new context drawing into the bitmap.
		/// </summary>
		public CFbsBitGc CreateContext()
		{
			IntPtr gc;
			// A failing code throws here, so no CFbsBitGc is ever built over an unset gc.
			Utilities.MapNativeErrorToManagedException(CreateContext(NativePtr, out gc));
			return new CFbsBitGc(gc, this);
		}

		/// <summary>
		/// Each conversion goes straight to the native device. At 96 dpi a pixel is 15 twips: 1440
		/// twips give 96 pixels, 22 give 1 and 23 give 2.
		/// </summary>
		public override int HorizontalTwipsToPixels(int twips)
		{
			return HorizontalTwipsToPixels(NativePtr, twips);
		}

		public override int VerticalTwipsToPixels(int twips)
		{
			return VerticalTwipsToPixels(NativePtr, twips);
		}

		public override int HorizontalPixelsToTwips(int pixels)
		{
			return HorizontalPixelsToTwips(NativePtr, pixels);
		}

		public override int VerticalPixelsToTwips(int pixels)
		{
			return VerticalPixelsToTwips(NativePtr, pixels);
		}

		/// <summary>
		/// Returns the native code instead of throwing, unlike CreateContext, so deciding on
		/// failure is left to the caller.
		/// </summary>
		protected override int GetNearestFontToDesignHeightInPixels(out IntPtr font, ref TFontSpec fontSpec)
		{
			return GetNearestFontToDesignHeightInPixels(NativePtr, out font, ref fontSpec);
		}

		/// <summary>
		/// Passes only the font's native pointer; the CFbsFont wrapper itself is not disposed here.
		/// </summary>
		public override void ReleaseFont(CFbsFont font)
		{
			ReleaseFont(NativePtr, font.NativePointer);
		}
	}
}
