/*
 * Wraps a native window-server screen device behind the CGraphicsDevice base: each wrapper
 * forwards to an imported ws32.dll function and passes NativePtr as the thiscall this pointer.
 * Instances come from FromExisting, which wraps an existing pointer, or from Current, which
 * returns the device held by CEikonEnv.Static. Dpi is worked out once from the pixel-to-twips
 * conversions and then cached. Screen size and typeface count are queried afresh on each read.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Symbian.OS;
using Symbian.Windowing.Fonts;
namespace Symbian.Windowing
{
    internal class CWsScreenDevice : CGraphicsDevice
    {
        /// <summary>
        /// Cached dots per inch, left empty (0,0) until Dpi is first read.
        /// </summary>
        private SizeF _dpi;

        #region native
        //CWsScreenDevice::CWsScreenDevice(RWsSession* aWsSession);
        [DllImport("ws32.dll", EntryPoint = "#187", CallingConvention = CallingConvention.ThisCall)]
        static extern void ctor(IntPtr NativePointer, RWsSession windowServerSession);

        // CWsScreenDevice::~CWsScreenDevice();
        [DllImport("ws32.dll", EntryPoint = "#190", CallingConvention = CallingConvention.ThisCall)]
        static extern void dtor(IntPtr NativePointer);

        //TInt CWsScreenDevice::Construct();
        [DllImport("ws32.dll", EntryPoint = "#184", CallingConvention = CallingConvention.ThisCall)]
        static extern int Construct(IntPtr NativePointer);

        // TInt CWsScreenDevice::CreateContext(CWsGraphicsContext*& aGc);
        [DllImport("ws32.dll", EntryPoint = "#176", CallingConvention = CallingConvention.ThisCall)]
        static extern int CreateContext(IntPtr NativePointer, out IntPtr graphicsContext);

        /// <summary>
        /// Each import is a thiscall, so its first argument is the native device pointer, which the
        /// wrappers below take from NativePtr.
        /// </summary>
        [DllImport("ws32.dll", EntryPoint = "#175", CallingConvention = CallingConvention.ThisCall)]
        static extern void ReleaseFont(IntPtr _this, IntPtr font);
        [DllImport("ws32.dll", EntryPoint = "#482", CallingConvention = CallingConvention.ThisCall)]
        static extern int GetNearestFontToDesignHeightInPixels(IntPtr _this, out IntPtr font, ref TFontSpec fontSpec);
        [DllImport("ws32.dll", EntryPoint = "#180", CallingConvention = CallingConvention.ThisCall)]
        static extern int GetNearestFontInPixels(IntPtr _this, out IntPtr font, ref TFontSpec fontSpec);
        [DllImport("ws32.dll", EntryPoint = "#414", CallingConvention = CallingConvention.ThisCall)]
        static extern void GetScreenModeSizeAndRotation(IntPtr _this, Int32 mode, ref TPixelsTwipsAndRotation sizeAndRotation);
        [DllImport("ws32.dll", EntryPoint = "#401", CallingConvention = CallingConvention.ThisCall)]
        static extern int CurrentScreenMode(IntPtr _this);
        [DllImport("ws32.dll", EntryPoint = "#396", CallingConvention = CallingConvention.ThisCall)]
        static extern int NumTypefaces(IntPtr _this);
        [DllImport("ws32.dll", EntryPoint = "#412", CallingConvention = CallingConvention.ThisCall)]
        static extern int HorizontalTwipsToPixels(IntPtr _this, int twips);
        [DllImport("ws32.dll", EntryPoint = "#410", CallingConvention = CallingConvention.ThisCall)]
        static extern int VerticalTwipsToPixels(IntPtr _this, int twips);
        [DllImport("ws32.dll", EntryPoint = "#411", CallingConvention = CallingConvention.ThisCall)]
        static extern int HorizontalPixelsToTwips(IntPtr _this, int pixels);
        [DllImport("ws32.dll", EntryPoint = "#409", CallingConvention = CallingConvention.ThisCall)]
        static extern int VerticalPixelsToTwips(IntPtr _this, int pixels);
        #endregion

        private CWsScreenDevice(IntPtr nativePointer, bool ownedExternally)
            : base(nativePointer, ownedExternally)
        {
        }

        public static CWsScreenDevice FromExisting(IntPtr nativePtr)
        {
            // Passes true for the base's ownedExternally flag.
            return new CWsScreenDevice(nativePtr, true);
        }

        public static CWsScreenDevice Current
        {
            get
            {
                return CEikonEnv.Static.ScreenDevice;
            }
        }

        public Size ScreenSize
        {
            get
            {
                TPixelsTwipsAndRotation sizeRotation = new TPixelsTwipsAndRotation();
                // Asks for the current mode first and then for that mode's geometry. The twips and
                // rotation fields are filled too, but only the pixel size is returned. Nothing is
                // cached, so a mode change shows up on the next read.
                GetScreenModeSizeAndRotation(NativePtr, CurrentScreenMode(NativePtr), ref sizeRotation);
                return sizeRotation.PixelSize;
            }
        }

        public int TypefacesCount
        {
            get { return NumTypefaces(NativePtr); }
        }

        internal override SizeF Dpi
        {
            get 
            {
                // SizeF.IsEmpty is true only when both parts are zero, so if both computed values
                // come out as 0 the cache stays empty and the next read computes them again.
                if (_dpi.IsEmpty)
                {
                    // Converts a 100-pixel run on each axis rather than a single pixel, so the
                    // integer twips result keeps more precision.
                    int horizontalHundredPixelsInTwips = HorizontalPixelsToTwips(100);
                    int verticalHundredPixelsInTwips = VerticalPixelsToTwips(100);
                    
                    _dpi.Width = this.HundredPixelsInTwipsToDpi(horizontalHundredPixelsInTwips);
                    _dpi.Height = this.HundredPixelsInTwipsToDpi(verticalHundredPixelsInTwips);
                }
                return _dpi;
            }
        }
        
        public void Construct()
        {
            int err = Construct(NativePtr);
            // The status code goes to Utilities.MapNativeErrorToManagedException instead of back
            // to the caller; CreateContext does the same.
            Utilities.MapNativeErrorToManagedException(err);
        }

        #region methods
        public void CreateContext(out IntPtr graphicsContext)
        {
            int error = CreateContext(NativePtr, out graphicsContext);
            Utilities.MapNativeErrorToManagedException(error);
        }

        public override int HorizontalTwipsToPixels(int twips)
        {
            return HorizontalTwipsToPixels(NativePtr, twips);
        }

        public override int VerticalTwipsToPixels(int twips)
        {
            return VerticalTwipsToPixels(NativePtr, twips);
        }

        public override int HorizontalPixelsToTwips(int pixels)
        {
            return HorizontalPixelsToTwips(NativePtr, pixels);
        }

        public override int VerticalPixelsToTwips(int pixels)
        {
            return VerticalPixelsToTwips(NativePtr, pixels);
        }
        #endregion

        /// <summary>
        /// Returns the native status code unchanged and hands back the raw font pointer, leaving
        /// the wrapping to the caller.
        /// </summary>
        protected override int GetNearestFontToDesignHeightInPixels(out IntPtr font, ref TFontSpec fontSpec)
        {
            return GetNearestFontToDesignHeightInPixels(NativePtr, out font, ref fontSpec);
        }

        public override void ReleaseFont(CFbsFont font)
        {
            // Once the device is disposed, this returns without calling native code.
            if (IsDisposed) { return; }
            ReleaseFont(NativePtr, font.NativePointer);
        }

        private float HundredPixelsInTwipsToDpi(int hundredPixelsInTwips)
        {
            // Uses integer arithmetic throughout: divide into 90000, add 12, then divide and
            // multiply by 24, which rounds to the nearest multiple of 24. With 1000 twips per 100
            // pixels: 90000/1000 = 90, 90+12 = 102, 102/24 = 4, 4*24 = 96. A zero argument throws
            // DivideByZeroException.
            return (90000 / hundredPixelsInTwips + 12) / 24 * 24;
        }
    }
}
