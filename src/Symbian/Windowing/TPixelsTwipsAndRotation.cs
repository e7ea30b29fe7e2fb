/*
 * Receives native screen-mode geometry by reference. The five int fields keep native order, and
 * only the pixel size is exposed.
 */
using System.Drawing;

namespace Symbian.Windowing
{
    internal struct TPixelsTwipsAndRotation
    {
        private int _pixelSizeWidth;
        private int _pixelSizeHeight;
        private int _twipSizeWidth;
        private int _twipSizeHeight;
        private int _rotation;
        public Size PixelSize
        {
            get { return new Size(_pixelSizeWidth, _pixelSizeHeight); }
        }
    }
}
