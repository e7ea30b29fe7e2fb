/*
 * Builds a native font specification from a System.Drawing.Font. A native helper fills the spec
 * from the typeface name, then managed code sets the proportional flag, the style flags and the
 * height. The explicit layout mirrors native memory, so the offsets must stay as they are.
 * TFontStyle gets posture, weight and print position from a native constructor and keeps the glyph
 * bitmap type in the upper 16 bits of its flags.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Drawing;

namespace Symbian.Windowing.Fonts
{
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
    internal struct TFontSpec
    {
        #region native
        [DllImport("nativehelper.dll", EntryPoint = "#19", CallingConvention = CallingConvention.Cdecl)]
        private static extern TFontSpec getFontSpecFromTypeFace(ref TPtrC16 typeFaceName);
        #endregion

        public static TFontSpec CreateFontSpecInPixels(Font font, MGraphicsDeviceMap device)
        {
            TFontSpec spec = CreateFontSpec(font);
            // Computed in float and truncated at the end: a 10 pt font at 96 dpi gives 10 * 96 /
            // 67 = 14.3, stored as 14.
            spec.Height = (int)(font.Size * device.Dpi.Height / 67F);
            return spec;
        }

        public static TFontSpec CreateFontSpecInTwips(Font font, MGraphicsDeviceMap device)
        {
            TFontSpec spec = CreateFontSpec(font);
            // Size times dpi is truncated to whole pixels before the device converts it to twips,
            // and integer division follows. If the device maps 960 pixels to 14400 twips, the
            // height is 14400 / 67 = 214.
            spec.Height = device.VerticalPixelsToTwips((int)(font.Size * device.Dpi.Height)) / 67; //67 is the difference between em and pt
            return spec;
        }

        private static TFontSpec CreateFontSpec(Font font)
        {
            TPtrC16 name = new TPtrC16(font.Name);
            TFontSpec spec = getFontSpecFromTypeFace(ref name);
            // Set after the native lookup, so any proportional bit the helper returned is
            // overwritten with on.
            spec.Proportional = true;

            // Only the Italic and Bold bits of FontStyle are read; underline and strikeout leave
            // the spec unchanged.
            TFontStyle fs = new TFontStyle(
                (font.Style & FontStyle.Italic) == FontStyle.Italic ? TFontPosture.EPostureItalic : TFontPosture.EPostureUpright,
                (font.Style & FontStyle.Bold) == FontStyle.Bold ? TFontStrokeWeight.EStrokeWeightBold : TFontStrokeWeight.EStrokeWeightNormal,
                TFontPrintPosition.EPrintPosNormal);
            // Overwrites the upper half of the flags the native constructor produced, forcing
            // anti-aliased glyphs.
            fs.BitmapType = TGlyphBitmapType.EAntiAliasedGlyphBitmap;
            spec._fontStyleFlags = fs.Flags;
            return spec;
        }

        public int Height { get { return _height; } set { _height = value; } }

        public uint FontStyleFlags { get { return _fontStyleFlags; } }

        public uint Flags { get { return _flags; } }

        public bool Proportional
        {
            get
            {
                // Tests or changes only the EProportional bit and leaves the other bits in _flags
                // as they were.
                return (_flags & (uint)TypeFaceAttributes.EProportional) == (uint)TypeFaceAttributes.EProportional;
            }
            set
            {
                if (value)
                {
                    _flags |= (uint)TypeFaceAttributes.EProportional;
                }
                else
                {
                    _flags &= ~((uint)TypeFaceAttributes.EProportional);
                }
            }
        }

        public int TypefaceNameLength { get { return _typefaceNameLength; } }

        [FieldOffset(56)]
        private Int32 _height;
        [FieldOffset(60)]
        private UInt32 _fontStyleFlags;

        [FieldOffset(52)]
        private UInt32 _flags;
        [FieldOffset(0)]
        private Int32 _typefaceNameLength;
        /// <summary>
        /// First character of an inline name buffer. At 2 bytes per char, the 24-character maximum
        /// fills offsets 4 to 51 and ends where _flags begins.
        /// </summary>
        [FieldOffset(4)]
        private unsafe char _typefaceName;
        [FieldOffset(64)]
        private int _reserved1;
        [FieldOffset(68)]
        private int _reserved2;
        static int deviceScalingFactor;
        public unsafe String TypefaceName
        {
            get
            {
                if (_typefaceNameLength == 0) return String.Empty;
                // Pins the name field and reads _typefaceNameLength characters from its address. A
                // zero length returns early without pinning.
                fixed (char* pChar = &_typefaceName)
                {
                    return new string(pChar, 0, _typefaceNameLength);
                }
            }
        }

        public static int KMaxTypefaceNameLength
        {
            get { return 24; }
        }

        private enum TypeFaceAttributes
        {
            EProportional = 1,
            ESerif = 2,
            ESymbol = 4
        }
        [DllImport("egul.dll", EntryPoint = "#108", CallingConvention = CallingConvention.Cdecl)]
        static extern int TwipsFromPoints(int points);

    }
    internal struct TFontStyle
    {
        #region native

        [DllImport("gdi.dll", EntryPoint = "#16", CallingConvention = CallingConvention.ThisCall)]
        static extern void ctor(ref TFontStyle _this, TFontPosture posture, TFontStrokeWeight strokeWeight, TFontPrintPosition printPosition);
        #endregion
        internal TFontStyle(TFontPosture posture, TFontStrokeWeight strokeWeight, TFontPrintPosition printPosition)
        {
            _flags = 0;
            _reserved1 = 0;
            _reserved2 = 0;
            // Every field is zeroed first because a struct constructor must assign all fields
            // before this can be passed by reference to native code.
            ctor(ref this, posture, strokeWeight, printPosition);
        }

        private TFontStyle(uint flags)
        {
            _flags = flags;
            _reserved1 = 0;
            _reserved2 = 0;
        }

        internal uint Flags { get { return _flags; } }

        internal TGlyphBitmapType BitmapType
        {
            get
            {
                return (TGlyphBitmapType)(_flags >> 16);
            }
            set
            {
                // Clears the upper 16 bits and then ORs in the shifted value, so flags 0x00000011
                // with value 2 become 0x00020011.
                _flags &= 0x0000FFFF;
                _flags |= ((uint)value) << 16;
            }
        }

        private uint _flags;
        private int _reserved1;
        private int _reserved2;
    }

    /// <summary>
    /// Filled by reference from the native GetFontMetrics, with sequential fields in native order:
    /// six 16-bit values, then a 32-bit reserved word.
    /// </summary>
    internal struct TOpenFontMetrics
    {
        private Int16 _size;
        private Int16 _ascent;
        private Int16 _descent;
        private Int16 _maxHeight;
        private Int16 _maxDepth;
        private Int16 _maxWidth;
        private UInt32 _reserved;

        public Int16 Size { get { return _size; } }
        public Int16 Ascent { get { return _ascent; } }
        public Int16 Descent { get { return _descent; } }
        public Int16 MaxHeight { get { return _maxHeight; } }
        public Int16 MaxDepth { get { return _maxDepth; } }
        public Int16 MaxWidth { get { return _maxWidth; } }
    }
}
