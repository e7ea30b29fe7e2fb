/*
 * Declares the drawing contract for the windowing layer, along with the numeric enums for pen and
 * brush styles, key codes, window-server event codes and event modifier bits. The draw methods
 * take only geometry, text or images. Pen, brush, brush pattern, font and clipping are set by
 * their own calls, so a context holds that state between calls. In the enums, some values are
 * given explicitly and the rest count up from the member before them, so the order of members is
 * part of their values.
 */
using System;
using System.Drawing;
using Symbian.Windowing.Fonts;
using Symbian.Windowing.Bmp;

namespace Symbian.Windowing
{
	internal interface IGraphicsContext
	{
		SizeF Dpi { get;}
		IntPtr Pointer { get; }

		void DrawRectangle (Rectangle rect);
		void DrawEllipse (Rectangle rect);
		void Clear();
		void SetPen(Color color);
		void SetPen(Pen pen);
		void DrawLine(Point p1, Point p2);
		void Activate(IntPtr window);
		void Deactivate();
		/// <summary>
		/// The three DrawImage overloads differ in what is taken and where it goes: the whole image
		/// at a top-left point, a source rectangle at a top-left point, or a source rectangle into
		/// a destination rectangle.
		/// </summary>
		void DrawImage(Image image, Point topLeft, bool invertMask, bool useMask);
		void DrawImage(Image image, Point topLeft, Rectangle sourceRect, bool invertMask, bool useMask);
		void DrawImage(Image image, Rectangle destRect, Rectangle sourceRect, bool invertMask, bool useMask);
		void SetBrush(Brush brush, bool setPen);
		void UseBrushPattern(CFbsBitmap bitmap);
		void DiscardBrushPattern();
		void DrawText(string text, Point position);
		void SetFont(CFbsFont nativeFont, bool underline, bool strikeout);
		void DrawPolygon (Point[] points);
		void DrawPolyline (Point[] points);
		void Plot (Point point);
		void SetClippingRegion(Region region);
		void CancelClippingRegion();
		void CancelClippingRect();
		void Dispose();
		/// <summary>
		/// The point is converted in place through the ref parameter rather than returned.
		/// </summary>
		void PointToNative (ref Point point);
		CGraphicsDevice Device {get;}
	}
	/// <summary>
	/// Members take values from 0 in declaration order, so ENullPen is 0 and EDotDotDashPen is 5;
	/// inserting or reordering members shifts every later value.
	/// </summary>
	internal enum TPenStyle
	{
		ENullPen,
		ESolidPen,
		EDottedPen,
		EDashedPen,
		EDotDashPen,
		EDotDotDashPen 
	};

	/// <summary>
	/// Values run from 0 in declaration order: EPatternedBrush is 2 and EDiamondCrossHatchBrush is
	/// 8.
	/// </summary>
	internal enum TBrushStyle
	{
		ENullBrush,
		ESolidBrush,
		EPatternedBrush,
		EVerticalHatchBrush,
		EForwardDiagonalHatchBrush,
		EHorizontalHatchBrush,
		ERearwardDiagonalHatchBrush,
		ESquareCrossHatchBrush,
		EDiamondCrossHatchBrush
	};

	/// <summary>
	/// Codes up to 0x7f are the ASCII control, space and delete values. From EKeyPrintScreen at
	/// 0xf800, each member counts up by one, so EKeyPause is 0xf801 and EKeyHome is 0xf802.
	/// </summary>
	internal enum TKeyCode : uint
	{
		EKeyNull	= 0x00,	
		EKeyBell	= 0x07,	
		EKeyBackspace	= 0x08,	
		EKeyTab		= 0x09,	
		EKeyLineFeed	= 0x0a,	
		EKeyVerticalTab	= 0x0b,	
		EKeyFormFeed	= 0x0c,	
		EKeyEnter	= 0x0d,	
		EKeyEscape	= 0x1b,	

		EKeySpace	= 0x20,	
		EKeyDelete	= 0x7f,	

		EKeyPrintScreen = 0xf800,	

		EKeyPause,
		EKeyHome,
		EKeyEnd,
		EKeyPageUp,
		EKeyPageDown,
		EKeyInsert,
		EKeyLeftArrow,
		EKeyRightArrow,
		EKeyUpArrow,
		EKeyDownArrow,
		EKeyLeftShift,
		EKeyRightShift,
		EKeyLeftAlt,
		EKeyRightAlt,
		EKeyLeftCtrl,
		EKeyRightCtrl,
		EKeyLeftFunc,
		EKeyRightFunc,
		EKeyCapsLock,
		EKeyNumLock,
		EKeyScrollLock,
		/// <summary>
		/// EKeyF1 through EKeyF24 are consecutive from 0xf816 to 0xf82d, so function key n is
		/// 0xf815 + n.
		/// </summary>
		EKeyF1,			
		EKeyF2,			
		EKeyF3,			
		EKeyF4,			
		EKeyF5,			
		EKeyF6,			
		EKeyF7,			
		EKeyF8,			
		EKeyF9,			
		EKeyF10,		
		EKeyF11,		
		EKeyF12,		
		EKeyF13,		
		EKeyF14,		
		EKeyF15,		
		EKeyF16,		
		EKeyF17,		
		EKeyF18,		
		EKeyF19,		
		EKeyF20,		
		EKeyF21,		
		EKeyF22,		
		EKeyF23,		
		EKeyF24,		
		EKeyOff,	
		EKeyIncContrast,
		EKeyDecContrast,
		EKeyBacklightOn,
		EKeyBacklightOff,
		EKeyBacklightToggle,
		EKeySliderDown,
		EKeySliderUp,
		EKeyMenu,
		EKeyDictaphonePlay,
		EKeyDictaphoneStop,
		EKeyDictaphoneRecord,
		EKeyHelp,
		EKeyDial,
		EKeyScreenDimension0,
		EKeyScreenDimension1,
		EKeyScreenDimension2,
		EKeyScreenDimension3,
		EKeyIncVolume,
		EKeyDecVolume,

		EKeyDevice0,
		EKeyDevice1,
		EKeyDevice2,
		EKeyDevice3,
		EKeyDevice4,
		EKeyDevice5,
		EKeyDevice6,
		EKeyDevice7,
		EKeyDevice8,
		EKeyDevice9,
		EKeyDeviceA,
		EKeyDeviceB,
		EKeyDeviceC,
		EKeyDeviceD,
		EKeyDeviceE,
		EKeyDeviceF,

		EKeyApplication0,
		EKeyApplication1,
		EKeyApplication2,
		EKeyApplication3,
		EKeyApplication4,
		EKeyApplication5,
		EKeyApplication6,
		EKeyApplication7,
		EKeyApplication8,
		EKeyApplication9,
		EKeyApplicationA,
		EKeyApplicationB,
		EKeyApplicationC,
		EKeyApplicationD,
		EKeyApplicationE,
		EKeyApplicationF,

		EKeyYes,
		EKeyNo,
		EKeyIncBrightness,
		EKeyDecBrightness
	};

	/// <summary>
	/// TWsEvent.Type casts the native int straight to this enum, so each member's position fixes
	/// the code it matches.
	/// </summary>
	internal enum TEventCode 
	{
		/// <summary>
		/// EEventNull = 0, EEventKey = 1, EEventKeyUp = 2 and EEventKeyDown = 3, by declaration
		/// order.
		/// </summary>
		EEventNull,
		EEventKey,
		EEventKeyUp,
		EEventKeyDown ,
		EEventModifiersChanged,

		EEventPointer,
		EEventPointerEnter,
		EEventPointerExit,
		EEventPointerBufferReady,

		EEventDragDrop,
		
		EEventFocusLost,
		EEventFocusGained,
		EEventSwitchOn ,
		EEventPassword,
		
		EEventWindowGroupsChanged,
		EEventErrorMessage,
		EEventMessageReady,
		EEventMarkInvalid,
		EEventSwitchOff,
		EEventKeySwitchOff,
		EEventScreenDeviceChanged,
		EEventFocusGroupChanged,
		EEventCaseOpened,
		EEventCaseClosed,
		EEventWindowGroupListChanged,

		/// <summary>
		/// The explicit values restart the numbering: EEventWindowGroupListChanged is 24, codes 25
		/// to 99 have no name, and EEventUser is 1000.
		/// </summary>
		EEventKeyRepeat=100,	
		EEventUser=1000,	
	};

	/// <summary>
	/// Each modifier is a single bit from 0 to 27, and EAllModifiers (0x0fffffff) is exactly those
	/// 28 bits set.
	/// </summary>
	[Flags]
		internal enum TEventModifier				
	{
		EModifierAutorepeatable = (1<< 0),
		EModifierKeypad = (1<<1),
		EModifierLeftAlt = (1<<2),
		EModifierRightAlt = (1<<3),
		EModifierAlt = (1<<4),

		EModifierLeftCtrl = (1<<5),
		EModifierRightCtrl = (1<<6),
		EModifierCtrl = (1<<7),

		EModifierLeftShift = (1<<8),
		EModifierRightShift = (1<<9),
		EModifierShift = (1<<10),

		EModifierLeftFunc = (1<<11),
		EModifierRightFunc = (1<<12),
		EModifierFunc = (1<<13),

		EModifierCapsLock = (1<<14),
		EModifierNumLock = (1<<15),
		EModifierScrollLock = (1<<16),

		EModifierKeyUp = (1<<17),
		EModifierSpecial = (1<<18),
		EModifierDoubleClick = (1<<19),

		EModifierPureKeycode = (1<<20),

		EModifierKeyboardExtend = (1<<21),
		/// <summary>
		/// Because its value is 0, this flag can't be seen as a set bit: masking with it always
		/// yields 0, and HasFlag returns true for any value.
		/// </summary>
		EModifierCancelRotation = (0),
		EModifierRotateBy90 = (1<<22),

		EModifierRotateBy180 = (1<<23),

		EModifierRotateBy270 = (1<<24),
		EModifierPointer3DButton1 = (1<<25), 
		EModifierPointer3DButton2 = (1<<26),
		EModifierPointer3DButton3 = (1<<27),
		EAllModifiers = 0x0fffffff,
	};
}
