/*
 * Holds a native bidirectional text object built from a string and a maximum line count, and draws
 * or measures it with a CFbsFont. Each Draw wraps the text to the given width, converts the start
 * point with the context's PointToNative, and then passes the context pointer to native drawing.
 * Dispose frees the native object with User.Free.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Symbian.Windowing.Fonts;

namespace Symbian.Windowing
{
    internal class TBidiText: IDisposable
    {
        #region native

        [DllImport("gdi.dll", EntryPoint = "#165", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr NewL(ref TPtrC16 text, int maxLines);
        [DllImport("gdi.dll", EntryPoint = "#167", CallingConvention = CallingConvention.ThisCall)]
        static extern void WrapText(IntPtr _this, int wrappingWidth, IntPtr font, IntPtr breaker);
        [DllImport("gdi.dll", EntryPoint = "#247", CallingConvention = CallingConvention.ThisCall)]
        static extern void DrawText(IntPtr _this, IntPtr graphicsContext, ref Point left, int baselineSpacing);
        [DllImport("gdi.dll", EntryPoint = "#248", CallingConvention = CallingConvention.ThisCall)]
        static extern void DrawText(IntPtr _this, IntPtr graphicsContext, ref Point left, int baselineSpacing, TTextAlign aAlignment);
        [DllImport("gdi.dll", EntryPoint = "#242", CallingConvention = CallingConvention.ThisCall)]
        static extern TPtrC16 Text(IntPtr _this);
        [DllImport("gdi.dll", EntryPoint = "#308", CallingConvention = CallingConvention.ThisCall)]
        static extern Size MinimumSize(IntPtr nativePointer, int aWrappingWidth, IntPtr aFont, int aLineGap, int aMaxLines, IntPtr aBreaker);
        #endregion

        private IntPtr _this;
        private bool _disposed;
        public TBidiText(string text, int maxLines)
        {
            TPtrC16 textDescriptor = new TPtrC16(text);
            // NewL creates the native object, and its pointer is kept until Dispose.
            _this = NewL(ref textDescriptor, maxLines);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Frees the object whatever the disposing argument is; the flag prevents a second
                // free.
                User.Free(_this);
                _disposed = true;
            }
        }
        public Size MinimumSize(int wrappingWidth, CFbsFont font, int lineGap)
        {
            // Measures with -1 as the maximum line count.
            return this.MinimumSize(wrappingWidth, font, lineGap, -1);
        }

        public Size MinimumSize(int wrappingWidth, CFbsFont font, int lineGap, int maxLines)
        {
            // IntPtr.Zero is passed as the line breaker.
            return MinimumSize(_this, wrappingWidth, font.NativePointer, lineGap, maxLines, IntPtr.Zero);
        }

        public void Draw(IGraphicsContext gc, CFbsFont nativeFont, Point left, int wrappingWidth)
        {
            // Wrapping happens before drawing on every call, so a changed width or font takes
            // effect each time.
            this.WrapText(wrappingWidth, nativeFont);
            // left is converted in place; it is a copy, so the caller's Point is unchanged.
            gc.PointToNative(ref left);
            // This overload spaces lines by the font's full height.
            this.DrawText(gc.Pointer, left, nativeFont.Height);
        }

        public void Draw(IGraphicsContext gc, CFbsFont nativeFont, Point left, int wrappingWidth, ContentAlignment alignment)
        {
            // This overload spaces lines by the font's extended line-gap value instead of its
            // height.
            int lineGap = nativeFont.FontLineGapInPixels;

            this.WrapText(wrappingWidth, nativeFont);

            TTextAlign tAlign = TTextAlign.ELeft;
            // Only the three top alignments are mapped; any other value, such as MiddleCenter,
            // draws left aligned.
            switch (alignment)
            {
                case ContentAlignment.TopCenter:
                    tAlign = TTextAlign.ECenter;
                    break;
                case ContentAlignment.TopLeft:
                    tAlign = TTextAlign.ELeft;
                    break;
                case ContentAlignment.TopRight:
                    tAlign = TTextAlign.ERight;
                    break;
            }
            gc.PointToNative(ref left);
            this.DrawText(gc.Pointer, left, lineGap, tAlign);
        }

        private void WrapText(int wrappingWidth, CFbsFont f)
        {
            // IntPtr.Zero is passed as the line breaker here as well.
            WrapText(_this, wrappingWidth, f.NativePointer, IntPtr.Zero);
        }

        private void DrawText(IntPtr graphicsContext, Point left, int baselineSpacing)
        {
            DrawText(_this, graphicsContext, ref left, baselineSpacing);
        }

        private void DrawText(IntPtr graphicsContext, Point left, int baselineSpacing, TTextAlign align)
        {
            DrawText(_this, graphicsContext, ref left, baselineSpacing, align);
        }

    }
}
