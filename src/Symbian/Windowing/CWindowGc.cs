/*
 * Wraps a native window graphics context in ws32.dll. Each call goes through a ThisCall P/Invoke
 * that passes the wrapped native pointer as the implicit this argument. Instances come from
 * CreateContext, which has a screen device create the native context, or from the internal
 * constructor given an existing pointer. The brush, pen, font and clipping setters only issue
 * native state calls, so they affect drawing calls made after them. Managed Brush, Pen, Image and
 * Region objects are unpacked into native bitmap, font or region pointers, or into TRgb colours,
 * before they reach native code.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Symbian.Windowing.Bmp;
using Symbian.Windowing.Fonts;
namespace Symbian.Windowing
{
	internal class CWindowGc: CBase, IGraphicsContext
		
	{
		/// <summary>
		/// Filled by Device on its first read and reused on every later read once it is set.
		/// </summary>
		private CWsScreenDevice _device;
		/// <summary>
		/// Passed by value as the native polygon call's fill-rule argument, so the member order
		/// matters: Alternate is 0 and Winding is 1.
		/// </summary>
		public enum FillRule
		{
			Alternate,
			Winding
		}

		/// <summary>
		/// Each import in this block takes the native context as its first argument. Structures
		/// such as Point, Rectangle, Size and TRgb are passed by ref so native code gets their
		/// address.
		/// </summary>
		[DllImport("ws32.dll", EntryPoint="#343", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawLine(IntPtr _this,ref Point point1,ref Point point2);

		[DllImport("ws32.dll", EntryPoint="#341", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Activate(IntPtr _this,IntPtr aDevice);

		[DllImport("ws32.dll", EntryPoint="#330", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Clear(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#292", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Deactivate(IntPtr _this);
		
		[DllImport("ws32.dll", EntryPoint="#314", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetClippingRect(IntPtr _this,ref  Rectangle rect);

		[DllImport("ws32.dll", EntryPoint="#319", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetClippingRegion(IntPtr _this,IntPtr nativeRegion);

		[DllImport("ws32.dll", EntryPoint="#324", CallingConvention=CallingConvention.ThisCall)]
		private static extern void CancelClippingRegion(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#321", CallingConvention=CallingConvention.ThisCall)]
		private static extern void CancelClippingRect(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#328", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Plot(IntPtr _this,ref Point point);
		
		[DllImport("ws32.dll", EntryPoint="#300", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawEllipse(IntPtr _this,ref Rectangle rect);

		[DllImport("ws32.dll", EntryPoint="#344", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DrawRect(IntPtr _this,ref Rectangle rect);

		[DllImport("ws32.dll", EntryPoint="#331", CallingConvention=CallingConvention.ThisCall)]
		private static extern void Reset(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#311", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetBrushColor(IntPtr _this,ref TRgb rgb);
		
		[DllImport("ws32.dll", EntryPoint="#312", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetBrushStyle(IntPtr _this,TBrushStyle brushStyle);

		[DllImport("ws32.dll", EntryPoint="#322", CallingConvention=CallingConvention.ThisCall)]
		private static extern void DiscardBrushPattern(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#304", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetPenColor(IntPtr _this,ref TRgb rgb);

		[DllImport("ws32.dll", EntryPoint="#305", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetPenStyle(IntPtr _this,TPenStyle penStyle);

		[DllImport("ws32.dll", EntryPoint="#298", CallingConvention=CallingConvention.ThisCall)]
		private static extern void SetPenSize(IntPtr _this,ref Size size);

		[DllImport("ws32.dll", EntryPoint="#340", CallingConvention=CallingConvention.ThisCall)]
		private static extern void UseFont(IntPtr _this,IntPtr font);

		[DllImport("ws32.dll", EntryPoint="#316", CallingConvention=CallingConvention.ThisCall)]
		private static extern void UseBrushPattern(IntPtr _this,IntPtr bitmap);

		[DllImport("ws32.dll", EntryPoint="#320", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void SetUnderlineStyle(IntPtr _this,TFontUnderline aUnderlineStyle);

		[DllImport("ws32.dll", EntryPoint="#327", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void SetStrikethroughStyle(IntPtr _this,TFontStrikethrough aStrikethroughStyle);

		[DllImport("ws32.dll", EntryPoint="#299", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void DiscardFont(IntPtr _this);

		/// <summary>
		/// The text arrives as a TPtrC16 passed by reference, not as a managed string.
		/// </summary>
		[DllImport("ws32.dll", EntryPoint="#346", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void DrawText(IntPtr _this,ref TPtrC16 text, ref Point point);

		[DllImport("ws32.dll", EntryPoint="#295", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void DrawBitmap(IntPtr _this,ref Point topLeft,IntPtr fbsBitmap); 

		[DllImport("ws32.dll", EntryPoint="#294", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void DrawBitmap(IntPtr _this,ref Rectangle destRect,IntPtr fbsBitmap, ref Rectangle sourceRect);
		
		[DllImport("ws32.dll", EntryPoint="#467", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void DrawBitmapMasked(IntPtr _this,ref Rectangle destRect,IntPtr fbsBitmap,ref  Rectangle sourceRect, IntPtr fbsBitmapMask,bool invertMask);

		[DllImport("ws32.dll", EntryPoint="#332", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void BitBlt(IntPtr _this,ref Point topLeft,IntPtr fbsBitmap);

		[DllImport("ws32.dll", EntryPoint="#333", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void BitBlt(IntPtr _this,ref Point topLeft,IntPtr fbsBitmap,ref Rectangle sourceRect);

		[DllImport("ws32.dll", EntryPoint="#334", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void BitBlt2(IntPtr _this,ref Point topLeft,IntPtr wsBitmap);

		[DllImport("ws32.dll", EntryPoint="#335", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void BitBlt2(IntPtr _this,ref Point topLeft,IntPtr wsBitmap,ref  Rectangle sourceRect);

		[DllImport("ws32.dll", EntryPoint="#306", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void BitBltMasked(IntPtr _this,ref Point topLeft,IntPtr fbsBitmap,ref Rectangle sourceRect, IntPtr fbsBitmapMask,bool invertMask);

		[DllImport("ws32.dll", EntryPoint="#307", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void BitBltMasked2(IntPtr _this,ref Point topLeft,IntPtr wsBitmap,ref Rectangle sourceRect, IntPtr wsBitmapMask,bool invertMask);

		/// <summary>
		/// Returns a native error code, which the public DrawPolygon turns into a managed
		/// exception.
		/// </summary>
		[DllImport("ws32.dll", EntryPoint="#301", CallingConvention=CallingConvention.ThisCall)]
		private static extern  int DrawPolygon(IntPtr _this,Point[] points, int numPoints,FillRule fillRule);

		[DllImport("ws32.dll", EntryPoint="#308", CallingConvention=CallingConvention.ThisCall)]
		private static extern  int DrawPolyline(IntPtr _this,Point[] points, int numPoints);

		[DllImport("ws32.dll", EntryPoint="#353", CallingConvention=CallingConvention.ThisCall)]
		private static extern  void Destructor(IntPtr _this);

		[DllImport("ws32.dll", EntryPoint="#427", CallingConvention=CallingConvention.ThisCall)]
		private static extern  IntPtr GetDevice(IntPtr _this);

		/// <summary>
		/// Wraps a native context pointer that already exists, and passes false to CBase along with
		/// it.
		/// </summary>
		internal CWindowGc(IntPtr nativeContext):base(nativeContext,false){}

		/// <summary>
		/// The screen device writes the new native context into nativeContext through the out
		/// parameter, and that pointer is wrapped as it is.
		/// </summary>
		public static CWindowGc CreateContext(CWsScreenDevice screenDevice)
		{
			IntPtr nativeContext;
			screenDevice.CreateContext(out nativeContext);
			return new CWindowGc(nativeContext);
		}

		#region IGraphicsContext Members
		/// <summary>
		/// Exposes the same native pointer that every drawing call passes as this.
		/// </summary>
		public IntPtr Pointer
		{
			get
			{
				return base.NativePtr;
			}
		}
    
		/// <summary>
		/// On first access, asks the native context for its device and wraps that pointer through
		/// CWsScreenDevice.FromExisting. Later reads return the cached wrapper.
		/// </summary>
		public CGraphicsDevice Device
		{
			get
			{
				if(this._device == null)
				{
					this._device = CWsScreenDevice.FromExisting(GetDevice(this.NativePtr));
				}
				return this._device;
			}
		}
		/// <summary>
		/// Reads through Device, so the first Dpi read also triggers the native device lookup.
		/// </summary>
		public SizeF Dpi
		{
			get
			{
				return this.Device.Dpi;
			}
		}
		public void DrawLine(Point point1,Point point2)
		{
			DrawLine(this.NativePtr,ref point1,ref point2);
		}
		
		/// <summary>
		/// The native context must be activated on a drawable window before drawing to it.
		/// Deactivate is the matching call that releases it.
		/// </summary>
		public void Activate(IntPtr drawableWindow) 
		{ 
			Activate(this.NativePtr, drawableWindow); 
		}
    
		public void Deactivate()
		{
			Deactivate(this.NativePtr);
		}
		
		public void Clear()
		{
			Clear(this.NativePtr);
		}

		/// <summary>
		/// The caller's rectangle is passed by address rather than copied into a new local.
		/// </summary>
		public void SetClippingRect(ref Rectangle rect)
		{
			SetClippingRect(this.NativePtr,ref rect);
		}

		public void Plot(Point point)
		{
			Plot(this.NativePtr,ref point);
		}
		
		public void DrawRectangle(Rectangle rect)
		{
			DrawRect(this.NativePtr,ref rect);
		}

		public void DrawEllipse(Rectangle rect)
		{
			DrawEllipse(this.NativePtr,ref rect);
		}

		public void Reset()
		{
			Reset(this.NativePtr);
		}

		/// <summary>
		/// Maps a managed brush onto the native brush style and, when setPen is true, onto the pen
		/// style as well. Any brush type other than null, SolidBrush or TextureBrush throws
		/// ArgumentException before any native call is made.
		/// </summary>
		public void SetBrush(Brush brush, bool setPen)
		{
			if (brush == null)
			{
				// A null brush switches off brush fill without changing the brush colour.
				SetBrushStyle(this.NativePtr, TBrushStyle.ENullBrush);
				if (setPen)
				{
					SetPenStyle(this.NativePtr, TPenStyle.ENullPen);
				}
			}
			else if (brush is SolidBrush)
			{
				// A single TRgb conversion feeds both the brush colour and the pen colour, so the
				// outline matches the fill exactly.
				TRgb rgbColor = ((SolidBrush)brush).Color.GetRgb();
				SetBrushColor(this.NativePtr, ref rgbColor);
				SetBrushStyle(this.NativePtr, TBrushStyle.ESolidBrush);
				if (setPen)
				{
					SetPenStyle(this.NativePtr, TPenStyle.ESolidPen);
					SetPenColor(this.NativePtr, ref rgbColor);
				}
			}
			else if (brush is TextureBrush)
			{
				// The image's native bitmap is installed as the pattern first, and only then is
				// the patterned style selected. The pen is nulled so the pattern is drawn without
				// an outline.
				UseBrushPattern(this.NativePtr, ((TextureBrush)brush).Image.NativeBitmap.NativePointer);
				SetBrushStyle(this.NativePtr, TBrushStyle.EPatternedBrush);
				if (setPen)
				{
					SetPenStyle(this.NativePtr, TPenStyle.ENullPen);
				}
			}
			else
			{
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// Sets a solid pen one pixel wide: the colour first, then a 1x1 size, then the solid
		/// style.
		/// </summary>
		public void SetPen(Color color)
		{
			TRgb rgb = color.GetRgb();
			SetPenColor(this.NativePtr, ref rgb);
			Size s = new Size(1, 1);     
			SetPenSize(this.NativePtr, ref s);
			SetPenStyle(this.NativePtr, TPenStyle.ESolidPen);
		}
		
		public void SetPen(Pen pen)
		{
			TRgb rgb = pen.Color.GetRgb();
			SetPenColor(this.NativePtr, ref rgb);
			// The cast truncates toward zero, so a width of 2.9 becomes 2 and 0.5 becomes 0. The
			// same value is used for both axes of the pen size.
			int w = (int)pen.Width;
			Size s = new Size(w, w);     
			SetPenSize(this.NativePtr, ref s);
			// The pen's own PenStyle is passed straight to native code, with no mapping.
			SetPenStyle(this.NativePtr, pen.PenStyle);
		}

		public void UseBrushPattern(CFbsBitmap bitmap)
		{
			SetBrushStyle(this.NativePtr, TBrushStyle.EPatternedBrush);
			UseBrushPattern(this.NativePtr, bitmap.NativePointer); 
		}

		public void DiscardBrushPattern()
		{
			DiscardBrushPattern(this.NativePtr);
		}

		/// <summary>
		/// Only reached through SetFont, which also sets the underline and strikethrough styles.
		/// </summary>
		private void UseFont(CFbsFont font)
		{
			UseFont(this.NativePtr, font.NativePointer);
		}

		public void DiscardFont()
		{
			DiscardFont(this.NativePtr);
		}

		/// <summary>
		/// Builds a TPtrC16 descriptor over the string, then passes both the descriptor and the
		/// position by reference.
		/// </summary>
		public void DrawText(string text, Point position)
		{
			TPtrC16 fontText = new TPtrC16 (text);
			DrawText(this.NativePtr, ref fontText, ref position);
		}

		/// <summary>
		/// Accepts only Bitmap images: null throws ArgumentNullException and any other Image
		/// subtype throws ArgumentException. A masked blit is used only when the bitmap has a mask
		/// and useMask is true, and drawInverted then becomes the invert-mask flag. Otherwise the
		/// plain bitmap is blitted at topLeft and drawInverted has no effect.
		/// </summary>
		public void DrawImage(Image image,Point topLeft, bool drawInverted, bool useMask)
		{
			if ( image == null )
			{
				throw  new ArgumentNullException();
			}
			Bitmap bmp = image as Bitmap;
			if ( bmp == null )
			{
				throw  new ArgumentException();
			}
			if ( bmp.HasMask )
			{
				if ( useMask )
				{
					// The source covers the whole bitmap; for a 32x16 bitmap it is (0,0,32,16).
					Rectangle rect = new Rectangle(0,0,bmp.Width,bmp.Height);
					BitBltMasked(this.NativePtr,ref topLeft,bmp.NativeBitmap.NativePointer,ref rect,bmp.NativeBitmapMask.NativePointer,drawInverted);
					return;
				}
			}
			BitBlt(this.NativePtr, ref topLeft, bmp.NativeBitmap.NativePointer); 
		}
    
		/// <summary>
		/// Same checks and mask choice as the previous overload, but copies only sourceRect of the
		/// bitmap to topLeft.
		/// </summary>
		public void DrawImage(Image image,Point topLeft, Rectangle sourceRect, bool drawInverted, bool useMask)
		{
			if ( image == null )
			{
				throw  new ArgumentNullException();
			}
			Bitmap bmp = image as Bitmap;
			if ( bmp == null )
			{
				throw  new ArgumentException();
			}
			if ( bmp.HasMask )
			{
				if ( useMask )
				{
					BitBltMasked(this.NativePtr,ref topLeft,bmp.NativeBitmap.NativePointer,ref sourceRect,bmp.NativeBitmapMask.NativePointer,drawInverted);
					return;
				}
			}
			BitBlt(this.NativePtr, ref topLeft, bmp.NativeBitmap.NativePointer, ref sourceRect);
		}

		/// <summary>
		/// Same checks and mask choice, but draws sourceRect into destRect through the native
		/// DrawBitmap calls instead of a blit at a point.
		/// </summary>
		public void DrawImage(Image image,Rectangle destRect,Rectangle sourceRect, bool drawInverted, bool useMask)
		{
			if ( image == null )
			{
				throw  new ArgumentNullException();
			}
			Bitmap bmp = image as Bitmap;
			if ( bmp == null )
			{
				throw  new ArgumentException();
			}
			if ( bmp.HasMask )
			{
				if ( useMask )
				{
					DrawBitmapMasked(this.NativePtr,ref destRect,bmp.NativeBitmap.NativePointer, ref sourceRect,bmp.NativeBitmapMask.NativePointer, drawInverted);
					return;
				}
			}
			DrawBitmap(this.NativePtr, ref destRect, bmp.NativeBitmap.NativePointer, ref sourceRect); 
		}

		/// <summary>
		/// Sets underline and strikethrough explicitly to on or off after selecting the font, so
		/// styles left over from an earlier SetFont do not carry over.
		/// </summary>
		public void SetFont(CFbsFont nativeFont, bool underline,bool strikeout)
		{
			this.UseFont(nativeFont); 
			SetUnderlineStyle(this.NativePtr, underline ? TFontUnderline.EUnderlineOn : TFontUnderline.EUnderlineOff);
			SetStrikethroughStyle(this.NativePtr, strikeout ? TFontStrikethrough.EStrikethroughOn : TFontStrikethrough.EStrikethroughOff);
		}

		public void DrawPolygon(Point[] points)
		{
			// Always uses the alternate fill rule. A null array throws on reading Length before
			// native code is reached.
			int ret = DrawPolygon(this.NativePtr, points, points.Length, FillRule.Alternate);
			Utilities.MapNativeErrorToManagedException(ret);
		}
		
		public void DrawPolyline(Point[] points)
		{
			// The point count comes from the array length, as it does in DrawPolygon.
			DrawPolyline(this.NativePtr, points, points.Length);
		}

		public void SetClippingRegion(Region region)
		{
			// Passes the region's native object pointer. This clipping is removed with
			// CancelClippingRegion, while rectangle clipping is removed separately with
			// CancelClippingRect.
			SetClippingRegion(this.NativePtr,region.NativeObject.NativePointer);
		}

		public void CancelClippingRegion()
		{
			CancelClippingRegion(this.NativePtr);
		}

		public void CancelClippingRect()
		{
			CancelClippingRect(this.NativePtr);
		}

		public void PointToNative(ref Point point)
		{
		}
		#endregion
	}
}
