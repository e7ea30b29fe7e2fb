/*
 * Packs a colour into one 32-bit value with 0xFF in the top byte, then red, green and blue. RGB
 * 0x12, 0x34, 0x56 gives 0xFF123456, and FromColor ignores the colour's alpha.
 */
using System.Drawing;

namespace Symbian.Windowing
{
    internal struct TRgb
    {
        private uint _value;
        
        public TRgb(byte red, byte green, byte blue)
        {
            _value = (uint)red << 16 | (uint)green << 8 | blue | 0xFF000000;
        }
        public TRgb(uint hexval)
        {
            _value = hexval;
        }
        public uint Value { get { return _value; } }

        public static TRgb FromColor(Color color)
        {
            return new TRgb(color.R, color.G, color.B);
        }
    }


}
