/*
 * Text cursor description laid out as six 32-bit fields in native order. Width and flags have no
 * accessors, and Color converts through TRgb's packed value.
 */
using System;
using System.Drawing;

namespace Symbian.Windowing
{
    internal struct TTextCursor
    {
        public int Type { get { return _type; } set { _type = value; } }
        public int Height { get { return _height; } set { _height = value; } }
        public int Ascent { get { return _ascent; } set { _ascent = value; } }
        public TRgb Color { get { return new TRgb(_rgbColor); } set { _rgbColor = value.Value; } }

        public enum NamedCursors
        {
            ETypeNone,
            ETypeRectangle,
            ETypeHollowRectangle,
            /// <summary>
            /// ETypeFirst and ETypeLast are aliases that bound the basic named cursor shapes.
            /// </summary>
            ETypeFirst = ETypeRectangle,
            ETypeLast = ETypeHollowRectangle,
            ETypeLastBasic = 1000
        }

        private Int32 _type;
        private Int32 _height;
        private Int32 _ascent;
        private Int32 _width;
        private UInt32 _flags;
        private UInt32 _rgbColor;
    }
}
