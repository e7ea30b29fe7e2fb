/*
 * Converts between twips and pixels and finds native fonts for a device whose native pointer is
 * held by the CBase base. Point and rectangle conversions call straight into gdi.dll with that
 * pointer, while the single-axis conversions, font lookup and font release are left to subclasses.
 * GetNearestFont builds a pixel-sized TFontSpec from a managed Font and asks the subclass for the
 * native font. It then passes the result code to Utilities.MapNativeErrorToManagedException and
 * wraps the pointer in a CFbsFont tied to this device.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Symbian.Windowing.Fonts;

namespace Symbian.Windowing
{
	internal abstract class MGraphicsDeviceMap : CBase
	{
		internal abstract SizeF Dpi
		{
			get;
		}

		protected MGraphicsDeviceMap(IntPtr nativePtr, bool ownedExternally)
			: base(nativePtr, ownedExternally)
		{
		}

		public Point TwipsToPixels(Point point)
		{
			// The point goes to the native call by reference, and the converted value comes back
			// as the return value, not through the argument.
			return TwipsToPixels(base.NativePtr, ref point);
		}

		[DllImport("gdi.dll", EntryPoint = "#206", CallingConvention = CallingConvention.Cdecl)]
		private static extern Point TwipsToPixels(IntPtr nativePtr, ref Point aTwipPoint);

		public Rectangle TwipsToPixels(Rectangle rect)
		{
			return TwipsToPixels(base.NativePtr, ref rect);
		}

		[DllImport("gdi.dll", EntryPoint = "#205", CallingConvention = CallingConvention.Cdecl)]
		private static extern Rectangle TwipsToPixels(IntPtr nativePtr, ref Rectangle aTwipRect);

		public abstract int HorizontalTwipsToPixels(int twips);

		public abstract int VerticalTwipsToPixels(int twips);

		public Point PixelsToTwips(Point point)
		{
			return PixelsToTwips(base.NativePtr, ref point);
		}

		[DllImport("gdi.dll", EntryPoint = "#204", CallingConvention = CallingConvention.Cdecl)]
		private static extern Point PixelsToTwips(IntPtr nativePtr, ref Point aPixelPoint);

		public Rectangle PixelsToTwips(Rectangle rect)
		{
			return PixelsToTwips(base.NativePtr, ref rect);
		}

		[DllImport("gdi.dll", EntryPoint = "#203", CallingConvention = CallingConvention.Cdecl)]
		private static extern Rectangle PixelsToTwips(IntPtr nativePtr, ref Rectangle aPixelRect);

		public abstract int HorizontalPixelsToTwips(int pixels);

		public abstract int VerticalPixelsToTwips(int pixels);

		public CFbsFont GetNearestFont(Font managedFont)
		{
			var spec = TFontSpec.CreateFontSpecInPixels(managedFont, this);
			IntPtr fontPtr;
			int result = GetNearestFontToDesignHeightInPixels(out fontPtr, ref spec);
			Utilities.MapNativeErrorToManagedException(result);
			return new CFbsFont(fontPtr, this);
		}

		protected abstract int GetNearestFontToDesignHeightInPixels(out IntPtr font, ref TFontSpec fontSpec);

		public abstract void ReleaseFont(CFbsFont font);

		internal static readonly SizeF DEFAULT_DPI = new SizeF(96f, 96f);
	}
}
