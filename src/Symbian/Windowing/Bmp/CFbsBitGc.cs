/*
 * Draws into a native bitmap-backed graphics context by forwarding managed drawing calls to
 * platform-invoke entry points in bitgdi.dll. Each call takes the native context pointer held by
 * the CBase base class as its first argument. Managed types such as Color, Pen, Brush, Bitmap and
 * Region are converted to native equivalents (TRgb values, native bitmap and region pointers,
 * TPtrC16 descriptors) just before each call. Pen, brush, font and clipping settings live on the
 * native context, so they must be set before the drawing calls that should use them, and they stay
 * in effect until changed. The device comes from the constructor or is looked up lazily from the
 * native context.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Symbian.Windowing.Fonts;

namespace Symbian.Windowing.Bmp
{
	/// <summary>
	/// A Graphic context used to draw into a Symbian.Windowing.CFbsBitmap. CFbsBitmap objects are managed objects.
	/// This is a managed wrapper for the native CFbsBitGc object.
	/// </summary>
	internal class CFbsBitGc : CBase, IGraphicsContext
	{
		/// <summary>
		/// Device supplied at construction, or null until the Device property first resolves it
		/// from the native context.
		/// </summary>
		private CFbsBitmapDevice _device;

		/// <summary>
		/// Creates a wrapper with no known device, so Device fetches it from native code on first
		/// use.
		/// </summary>
		internal CFbsBitGc(IntPtr nativeGc): this(nativeGc, null)
		{
		}

		/// <summary>
		/// The native pointer goes to the base class. When a device is given, it is stored so that
		/// Device does not need to query native code.
		/// </summary>
		internal CFbsBitGc(IntPtr nativeGc, CFbsBitmapDevice device): base(nativeGc, false)
		{
			_device = device;
		}

		#region Native methods

		/// <summary>
		/// Native entry points bound by ordinal. Under the ThisCall convention, the first IntPtr
		/// argument of each one serves as the C++ this pointer of the native context.
		/// </summary>
		[DllImport("bitgdi.dll", EntryPoint = "#151", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawRect(IntPtr _this, ref Rectangle rect);

		[DllImport("bitgdi.dll", EntryPoint = "#85", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawEllipse(IntPtr _this, ref Rectangle rect);

		[DllImport("bitgdi.dll", EntryPoint = "#150", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawLine(IntPtr _this, ref Point point1, ref Point point2);

		[DllImport("bitgdi.dll", EntryPoint = "#135", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Clear(IntPtr _this);

		[DllImport("bitgdi.dll", EntryPoint = "#90", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetPenColor(IntPtr _this, ref TRgb color);

		[DllImport("bitgdi.dll", EntryPoint = "#91", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetPenStyle(IntPtr _this, TPenStyle penStyle);

		[DllImport("bitgdi.dll", EntryPoint = "#82", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetPenSize(IntPtr _this, ref Size size);

		[DllImport("bitgdi.dll", EntryPoint = "#99", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetBrushColor(IntPtr _this, ref TRgb color);

		[DllImport("bitgdi.dll", EntryPoint = "#100", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetBrushStyle(IntPtr _this, TBrushStyle brushStyle);

		[DllImport("bitgdi.dll", EntryPoint = "#156", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawText(IntPtr _this, ref TPtrC16 text, ref Point point);

		[DllImport("bitgdi.dll", EntryPoint = "#146", CallingConvention=CallingConvention.ThisCall)]
		private static extern void UseFont(IntPtr _this, IntPtr font);

		[DllImport("bitgdi.dll", EntryPoint = "#107", CallingConvention=CallingConvention.ThisCall)]
		private static extern void UseBrushPattern(IntPtr _this, IntPtr bitmap);

		[DllImport("bitgdi.dll", EntryPoint = "#120", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DiscardBrushPattern(IntPtr _this);

		[DllImport("bitgdi.dll", EntryPoint = "#116", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetUnderlineStyle(IntPtr _this, TFontUnderline aUnderlineStyle);

		[DllImport("bitgdi.dll", EntryPoint = "#127", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetStrikethroughStyle(IntPtr _this, TFontStrikethrough aStrikethroughStyle);

		[DllImport("bitgdi.dll", EntryPoint = "#78", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawBitmap(IntPtr _this, ref Rectangle destRect, IntPtr bitmap, ref Rectangle sourceRect);

		[DllImport("bitgdi.dll", EntryPoint = "#246", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawBitmapMasked(IntPtr _this, ref Rectangle destRect, IntPtr bitmap, ref Rectangle sourceRect, IntPtr bitmapMask, bool invertMask);

		/// <summary>
		/// The array is marshalled with its length passed separately. The int result is a native
		/// error code, which the public DrawPolygon turns into a managed exception.
		/// </summary>
		[DllImport("bitgdi.dll", EntryPoint = "#86", CallingConvention=CallingConvention.ThisCall)]
		private static extern int DrawPolygon(IntPtr _this, Point[] points, int numPoints, CWindowGc.FillRule fillRule);

		[DllImport("bitgdi.dll", EntryPoint = "#94", CallingConvention=CallingConvention.ThisCall)]
		private static extern int DrawPolyline(IntPtr _this, Point[] points, int numPoints);

		[DllImport("bitgdi.dll", EntryPoint = "#161", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Destructor(IntPtr _this);

		[DllImport("bitgdi.dll", EntryPoint = "#137", CallingConvention=CallingConvention.ThisCall)]
		private static extern void BitBlt(IntPtr _this, ref Point point, IntPtr fbsBitmap);

		[DllImport("bitgdi.dll", EntryPoint = "#138", CallingConvention=CallingConvention.ThisCall)]
		private static extern void BitBlt(IntPtr _this, ref Point point, IntPtr fbsBitmap, ref Rectangle srcRect);

		[DllImport("bitgdi.dll", EntryPoint = "#92", CallingConvention=CallingConvention.ThisCall)]
		private static extern void BitBltMasked(IntPtr _this, ref Point point, IntPtr fbsBitmap, ref Rectangle srcRect, IntPtr fbsBitmapMask, bool invertMask);

		[DllImport("bitgdi.dll", EntryPoint = "#133", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Plot(IntPtr _this, ref Point point);

		[DllImport("bitgdi.dll", EntryPoint = "#266", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetClippingRegion(IntPtr _this, IntPtr nativeRegion);

		[DllImport("bitgdi.dll", EntryPoint = "#123", CallingConvention=CallingConvention.ThisCall)]
		private static extern void CancelClippingRegion(IntPtr _this);

		[DllImport("bitgdi.dll", EntryPoint = "#117", CallingConvention=CallingConvention.ThisCall)]
		private static extern void CancelClippingRect(IntPtr _this);

		[DllImport("bitgdi.dll", EntryPoint = "#201", CallingConvention=CallingConvention.ThisCall)]
		private static extern IntPtr GetDevice(IntPtr _this);

		#endregion

		/// <summary>
		/// Gets the pointer to the native CFbsBitGc object.
		/// </summary>
		/// <value>The pointer to the native CFbsBitGc object.</value>
		public IntPtr Pointer
		{
			get
			{
				return base.NativePtr;
			}
		}

		/// <summary>
		/// Gets the device corresponding to this graphics context.
		/// </summary>
		/// <value>The graphics device.</value>
		public CGraphicsDevice Device
		{
			get
			{
				// On the first read without a constructor-supplied device, this wraps the native
				// context's device pointer and caches the wrapper for every later read.
				if (_device == null)
				{
					_device = CFbsBitmapDevice.FromExisting(GetDevice(base.NativePtr));
				}
				return _device;
			}

		}
		/// <summary>
		/// Gets the dpi of the graphic context's device.
		/// </summary>
		/// <value>The dpi.</value>
		public SizeF Dpi
		{
			get
			{
				// Reads through Device, so the first Dpi access may trigger the native device
				// lookup.
				return Device.Dpi;
			}
		}

		/// <summary>
		/// Draws a rectangle.
		/// </summary>
		/// <param name="rect">The rectangle to be drawn.</param>
		public void DrawRectangle(Rectangle rect)
		{
			DrawRect(base.NativePtr, ref rect);
		}

		/// <summary>
		/// Clear the whole bitmap.
		/// </summary>
		public void Clear()
		{
			Clear(base.NativePtr);
		}

		public void DrawLine(Point p1, Point p2)
		{
			DrawLine(base.NativePtr, ref p1, ref p2);
		}

		/// <summary>
		/// Resets the pen to a one-pixel solid line in the given colour, overriding any width or
		/// style set earlier by SetPen(Pen).
		/// </summary>
		public void SetPen(Color color)
		{
			TRgb rgb = color.GetRgb();
			SetPenColor(base.NativePtr, ref rgb);
			Size size = new Size(1,1);
			SetPenSize(base.NativePtr, ref size);
			SetPenStyle(base.NativePtr, TPenStyle.ESolidPen);
		}

		public void SetPen(Pen pen)
		{
			TRgb rgb = pen.Color.GetRgb();
			SetPenColor(base.NativePtr, ref rgb);
			// The cast truncates toward zero, so a width of 2.7 gives a 2x2 pen and any width
			// below 1 gives a 0x0 pen.
			int w = (int)pen.Width;
			Size size = new Size(w,w);
			SetPenSize(base.NativePtr, ref size);
			SetPenStyle(base.NativePtr, pen.PenStyle);
		}

		/// <summary>
		/// Sets the native brush from a managed brush. When setPen is true, it also adjusts the
		/// pen: a null brush or a texture brush turns the pen off, and a solid brush gives a solid
		/// pen of the same colour. Any other brush type throws ArgumentException.
		/// </summary>
		public void SetBrush(Brush brush, bool setPen)
		{
			if (brush == null)
			{
				SetBrushStyle(base.NativePtr, TBrushStyle.ENullBrush);
				
				if (setPen)
				{
					SetPenStyle(base.NativePtr, TPenStyle.ENullPen);
				}
			}
			else if (brush is SolidBrush)
			{
				TRgb rgb = ((SolidBrush)brush).Color.GetRgb();
				SetBrushColor(base.NativePtr, ref rgb);
				SetBrushStyle(base.NativePtr, TBrushStyle.ESolidBrush);
				
				if (setPen)
				{
					SetPenStyle(base.NativePtr, TPenStyle.ESolidPen);
					SetPenColor(base.NativePtr, ref rgb);
				}
			}
			else if (brush is TextureBrush)
			{
				// The texture's native bitmap is installed as the pattern first, and only then is
				// the style switched to patterned.
				UseBrushPattern(base.NativePtr, ((TextureBrush)brush).Image.NativeBitmap.NativePointer);
				SetBrushStyle(base.NativePtr, TBrushStyle.EPatternedBrush);
				
				if (setPen)
				{
					SetPenStyle(base.NativePtr, TPenStyle.ENullPen);
				}
			}
			else
			{
				throw new ArgumentException();
			}
		}

		public void Activate(IntPtr window)
		{
			throw new Exception();
		}

		public void Deactivate()
		{
			throw new Exception();
		}

		/// <summary>
		/// Blits the whole image at topLeft. The masked blit is used only when the bitmap has a
		/// mask and useMask is true, with drawInverted passed as the mask-inversion flag. Otherwise
		/// drawInverted has no effect and a plain blit is done. Images that are not Bitmap throw
		/// ArgumentException.
		/// </summary>
		public void DrawImage(Image image, Point topLeft, bool drawInverted, bool useMask)
		{
			Bitmap bitmap = image as Bitmap;
			if (bitmap == null)
			{
				throw new ArgumentException();
			}
			
			if(bitmap.HasMask)
			{
				if(useMask)
				{
					// The source covers the full image; for example, a 32x16 image gives
					// (0,0,32,16).
					Rectangle sourceRect = new Rectangle(0, 0, image.Width, image.Height);
					BitBltMasked(base.NativePtr, ref topLeft, bitmap.NativeBitmap.NativePointer, ref sourceRect, bitmap.NativeBitmapMask.NativePointer, drawInverted);
                    return;
                }
            }

            BitBlt(base.NativePtr, ref topLeft, bitmap.NativeBitmap.NativePointer);
        }

		/// <summary>
		/// Makes the same masked or unmasked choice as the overload above, but copies only
		/// sourceRect of the bitmap to topLeft.
		/// </summary>
		public void DrawImage(Image image, Point topLeft, Rectangle sourceRect, bool drawInverted, bool useMask)
		{
			Bitmap bitmap = image as Bitmap;
			if (bitmap == null)
			{
				throw new ArgumentException();
			}
			
			if(bitmap.HasMask)
			{
				if(useMask)
				{
					BitBltMasked(base.NativePtr, ref topLeft, bitmap.NativeBitmap.NativePointer, ref sourceRect, bitmap.NativeBitmapMask.NativePointer, drawInverted);
					return;
				}
			}
				
			BitBlt(base.NativePtr, ref topLeft, bitmap.NativeBitmap.NativePointer, ref sourceRect);
		}

		/// <summary>
		/// Draws sourceRect of the bitmap into destRect through the native DrawBitmap calls. Unlike
		/// the other overloads, a null image gives ArgumentNullException rather than
		/// ArgumentException.
		/// </summary>
		public void DrawImage(Image image, Rectangle destRect, Rectangle sourceRect, bool drawInverted, bool useMask)
		{
			if (image == null)
			{
				throw new ArgumentNullException();
			}

			Bitmap bitmap = image as Bitmap;
			if (bitmap == null)
			{
				throw new ArgumentException();
			}
			
			if(bitmap.HasMask)
			{
				if(useMask)
				{
					DrawBitmapMasked(base.NativePtr, ref destRect, bitmap.NativeBitmap.NativePointer, ref sourceRect, bitmap.NativeBitmapMask.NativePointer, drawInverted);
					return;
				}
			}
			DrawBitmap(base.NativePtr, ref destRect, bitmap.NativeBitmap.NativePointer, ref sourceRect);
		}

		public void GetPixel(int x, int y)
		{
		}

		public void DrawText(string text, Point position)
		{
			// Wraps the managed string in a 16-bit descriptor for the native call.
			TPtrC16 ptr = new TPtrC16(text);
			DrawText(base.NativePtr, ref ptr, ref position);
		}

		/// <summary>
		/// Selects the font on the native context, then turns underline and strikethrough on or
		/// off. These settings apply to later DrawText calls until changed.
		/// </summary>
		public void SetFont(CFbsFont nativeFont, bool underline, bool strikeout)
		{
			UseFont(nativeFont);
			SetUnderlineStyle(base.NativePtr, underline ? TFontUnderline.EUnderlineOn : TFontUnderline.EUnderlineOff);
			SetStrikethroughStyle(base.NativePtr, strikeout ? TFontStrikethrough.EStrikethroughOn : TFontStrikethrough.EStrikethroughOff);
		}

		private void UseFont(CFbsFont font)
		{
			UseFont(base.NativePtr, font.NativePointer);
		}
		
		/// <summary>
		/// Switches to the patterned style and then installs the bitmap as the pattern.
		/// DiscardBrushPattern is the matching call that drops it.
		/// </summary>
		public void UseBrushPattern(CFbsBitmap bitmap)
		{
			SetBrushStyle(base.NativePtr, TBrushStyle.EPatternedBrush);
			UseBrushPattern(base.NativePtr, bitmap.NativePointer);
		}

		public void DiscardBrushPattern()
		{
			DiscardBrushPattern(base.NativePtr);
		}

		public void DrawPolygon(Point[] points)
		{
			// Always uses the alternate fill rule, and any non-zero native result becomes a
			// managed exception. A null array throws NullReferenceException at points.Length
			// before any native call is made.
			int err = DrawPolygon(base.NativePtr, points, points.Length, CWindowGc.FillRule.Alternate);
			Utilities.MapNativeErrorToManagedException(err);
		}

		public void DrawPolyline(Point[] points)
		{
			// The native return value is not inspected here, unlike in DrawPolygon.
			DrawPolyline(base.NativePtr, points, points.Length);
		}

		public void DrawEllipse(Rectangle rect)
		{
			DrawEllipse(base.NativePtr, ref rect);
		}

		public void Plot(Point point)
		{
			Plot(base.NativePtr, ref point);
		}

		public void SetClippingRegion(Region region)
		{
			// Passes the native region behind the managed Region. The clip stays in effect until
			// CancelClippingRegion is called.
			SetClippingRegion(base.NativePtr, region.NativeObject.NativePointer);
		}

		public void CancelClippingRegion()
		{
			CancelClippingRegion(base.NativePtr);
		}
		
		public void CancelClippingRect()
		{
			CancelClippingRect(base.NativePtr);
		}
		
		public void BitBlt(CFbsBitmap b, Point p)
		{
			BitBlt(base.NativePtr, ref p, b.NativePointer);
		}

		public void PointToNative(ref Point point)
		{
			//nothing to do
		}

		private void Destructor()
		{
			Destructor(base.NativePtr);
		}
	}
}
