/*
 * Wraps a native font pointer handed in together with its graphics device map, and reads pixel
 * metrics from it through thiscall imports from gdi.dll and fbscli.dll. Each property makes a
 * fresh native call; nothing is cached. Extra values such as the line gap come from a single
 * extended-function entry point, chosen by an id constant. Disposal here only records the disposed
 * state and suppresses finalization.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Symbian.OS.Naming;

namespace Symbian.Windowing.Fonts
{
    internal class CFbsFont: IDisposable
    {
        /// <summary>
        /// Ids passed to ExtendedFunction to choose which value the font returns.
        /// </summary>
        const int KFontCapitalAscent = 0x1020498E;
        const int KFontMaxAscent = 0x10204B10;
        const int KFontMaxDescent = 0x10205AFC;
        const int KFontLineGap = 0x10204B12;
        const int KFontStandardDescent = 0x10204B11;
        #region native
        [DllImport("fbscli.dll", EntryPoint = "#102", CallingConvention = CallingConvention.ThisCall)]
        static extern void Destructor(IntPtr font);
        [DllImport("gdi.dll", EntryPoint = "#311", CallingConvention = CallingConvention.ThisCall)]
        static extern int HeightInPixels(IntPtr font);
        [DllImport("gdi.dll", EntryPoint = "#310", CallingConvention = CallingConvention.ThisCall)]
        static extern int AscentInPixels(IntPtr font);
        [DllImport("gdi.dll", EntryPoint = "#224", CallingConvention = CallingConvention.ThisCall)]
        static extern int DescentInPixels(IntPtr font);
        [DllImport("fbscli.dll", EntryPoint = "#178", CallingConvention = CallingConvention.ThisCall)]
        static extern int TextWidthInPixels(IntPtr font, ref TPtrC16 text);
        [DllImport("gdi.dll", EntryPoint = "#316", CallingConvention = CallingConvention.ThisCall)]
        static extern int BaselineOffsetInPixels(IntPtr font);
        [DllImport("fbscli.dll",EntryPoint = "#172", CallingConvention = CallingConvention.ThisCall)]
        static extern bool GetFontMetrics(IntPtr font, ref TOpenFontMetrics metrics);
        #endregion
        [DllImport("gdi.dll", EntryPoint = "#135", CallingConvention = CallingConvention.ThisCall)]
        static extern int ExtendedFunction(IntPtr font, int functionId, IntPtr param);

        /// <summary>
        /// Value from the font's extended function with the line-gap id: the recommended distance
        /// between baselines, in pixels.
        /// </summary>
        internal int FontLineGapInPixels
        {
            get { return ExtendedFunction(KFontLineGap); }
        }

        /// <summary>
        /// Always passes IntPtr.Zero as the parameter and uses the int the native function returns
        /// as the result.
        /// </summary>
        private int ExtendedFunction(int functionId)
        {
            return ExtendedFunction(_this, functionId, IntPtr.Zero);
        }

        private IntPtr _this;
        private bool _disposed;
        /// <summary>
        /// Device map the font came from, stored alongside the native pointer.
        /// </summary>
        private MGraphicsDeviceMap _owner;

        public CFbsFont(IntPtr nativeFont, MGraphicsDeviceMap owner)
        {
            _this = nativeFont;
            _owner = owner;
        }

        ~CFbsFont()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public int Height
        {
            get
            {
                return HeightInPixels(_this);
            }
        }

        internal int Descent
        {
            get
            {
                return DescentInPixels(_this);
            }
        }

        internal int Ascent
        {
            get
            {
                return AscentInPixels(_this);
            }
        }

        public int BaselineOffset
        {
            get
            {
                return BaselineOffsetInPixels(_this);
            }
        }

        public IntPtr NativePointer
        {
            get
            {
                return _this;
            }
        }

        public int TextWidthInPixels(string text)
        {
            // Null and empty strings return 0 at once without calling native code. Any other
            // string is wrapped in a TPtrC16 descriptor and passed by reference.
            if (text == null) { return 0; }
            if (text == string.Empty) { return 0; }
            var aText = new TPtrC16(text);
            return TextWidthInPixels(_this, ref aText);
        }

        public TOpenFontMetrics GetFontMetrics()
        {
            TOpenFontMetrics metrics = new TOpenFontMetrics();
            bool success = GetFontMetrics(_this, ref metrics);
            // The native call reports failure through its bool result, so false becomes a plain
            // Exception and the partly filled struct is never returned.
            if (!success)
            {
                throw new Exception("Font metrics could not be obtained.");
            }
            return metrics;
            
        }
        private void Dispose(bool disposing)
        {
            // Only the first call has any effect. Called from Dispose it also suppresses the
            // finalizer; called from the finalizer it only sets the flag.
            if (!_disposed)
            {
                if (disposing) { GC.SuppressFinalize(this); }
                _disposed = true;
            }
        }
    }
}
