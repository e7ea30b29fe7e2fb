/*
 * Owns a native region that lives in memory from Marshal.AllocForNativeType and is built in place
 * by one of two euser.dll constructors. The set operations are called with this region as the
 * receiver and pass the other region only by its native pointer. Rectangle count and indexed
 * access go through a native helper plus the indexing import. Dispose closes the region and then
 * frees the allocation.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Symbian.Windowing
{
    class RRegion
    {
        #region native
        [DllImport("euser.dll", EntryPoint="#1146", CallingConvention=CallingConvention.ThisCall)]
        static extern void ctor(IntPtr _this);
        [DllImport("euser.dll", EntryPoint = "#1147", CallingConvention = CallingConvention.ThisCall)]
        static extern void ctor(IntPtr _this, ref Rectangle rect, int granularity);
        [DllImport("euser.dll", EntryPoint = "#1139", CallingConvention = CallingConvention.ThisCall)]
        static extern void Close(IntPtr _this);
        [DllImport("euser.dll", EntryPoint = "#1188", CallingConvention = CallingConvention.ThisCall)]
        static extern void AddRect(IntPtr _this, ref Rectangle rect);
        [DllImport("euser.dll", EntryPoint = "#1189", CallingConvention = CallingConvention.ThisCall)]
        static extern void SubRect(IntPtr _this, ref Rectangle rect, IntPtr anotherRegion);
        [DllImport("euser.dll", EntryPoint = "#1829", CallingConvention = CallingConvention.ThisCall)]
        static extern Rectangle BoundingRect(IntPtr _this);
        [DllImport("euser.dll", EntryPoint = "#1180", CallingConvention = CallingConvention.ThisCall)]
        static extern void Copy(IntPtr _this, IntPtr tRegion);
        [DllImport("euser.dll", EntryPoint = "#1185", CallingConvention = CallingConvention.ThisCall)]
        static extern void Union(IntPtr _this, IntPtr tRegion);
        [DllImport("euser.dll", EntryPoint = "#1191", CallingConvention = CallingConvention.ThisCall)]
        static extern void Intersect(IntPtr _this, IntPtr tRegion);
        [DllImport("euser.dll", EntryPoint = "#1192", CallingConvention = CallingConvention.ThisCall)]
        static extern void SubRegion(IntPtr _this, IntPtr aRegion, IntPtr aSubtractedRegion);
        [DllImport("euser.dll", EntryPoint = "#1831", CallingConvention = CallingConvention.ThisCall)]
        static extern bool isEmpty(IntPtr _this);
        [DllImport("euser.dll", EntryPoint = "#1184", CallingConvention = CallingConvention.ThisCall)]
        static extern bool Clear(IntPtr _this);
        [DllImport("euser.dll", EntryPoint = "#1832", CallingConvention = CallingConvention.ThisCall)]
        static extern bool Contains(IntPtr _this, ref Point point);
        [DllImport("euser.dll", EntryPoint = "#1187", CallingConvention = CallingConvention.ThisCall)]
        static extern void Offset(IntPtr _this, int dx, int dy);
        [DllImport("euser.dll", EntryPoint = "#1833", CallingConvention = CallingConvention.ThisCall)]
        static extern IntPtr IndexOperator(IntPtr _this, int index);
        [DllImport("euser.dll", EntryPoint = "#1190", CallingConvention = CallingConvention.ThisCall)]
        static extern void ClipRect(IntPtr _this, ref Rectangle rect);
        [DllImport("nativehelper.dll", EntryPoint = "#13", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetRectangleCount(IntPtr nativeRegion);
        #endregion

        public enum Granularity
        {
            /// <summary>
            /// Passed as the granularity when a region is built from a rectangle.
            /// </summary>
            EDefaultGranularity = 5
        }
        private IntPtr _this;
        private bool _disposed;


        public RRegion()
        {
            // Memory is allocated first and the native constructor then runs on it, so the object
            // sits outside the managed heap.
            _this = Marshal.AllocForNativeType(NativeType.Obj);
            RRegion.ctor(_this);
        }

        public RRegion(Rectangle rect)
        {
            _this = Marshal.AllocForNativeType(NativeType.Obj);
            // Starts the region as the given rectangle, with the default granularity of 5.
            RRegion.ctor(_this, ref rect, (int)RRegion.Granularity.EDefaultGranularity);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
                // Close runs before the memory is freed because it works on the object stored in
                // that memory. The flag makes any later call do nothing.
                RRegion.Close(_this);
                _disposed = true;
                Marshal.FreeNativeObject(ref _this);
            }
        }

        internal bool IsEmpty
        {
            get
            {
                return isEmpty(_this);
            }
        }

        internal IntPtr NativePointer
        {
            get
            {
                return _this;
            }
        }

        internal int RectangleCount { get { return GetRectangleCount(_this); } }

        internal void AddRect(Rectangle rect)
        {
            AddRect(_this, ref rect);
        }

        internal void SubRect(Rectangle rect, IntPtr anotherRegion)
        {
            // The extra region pointer is passed through to native code untouched.
            SubRect(_this, ref rect, anotherRegion);
        }

        internal Rectangle BoundingRect()
        {
            return BoundingRect(_this);
        }

        internal void Copy(RRegion region)
        {
            // Copy, Union and Intersect each make this region the receiver of the native call and
            // pass the argument region only by pointer.
            Copy(_this, region._this);
        }

        internal void Union(RRegion region)
        {
            Union(_this, region._this);
        }

        internal void Intersect(RRegion region)
        {
            Intersect(_this, region._this);
        }

        internal void SubRegion(RRegion region)
        {
            // Passes this region and the argument region, with IntPtr.Zero as the third native
            // argument.
            SubRegion(_this, region._this, IntPtr.Zero);
        }

        internal void Clear()
        {
            Clear(_this);
        }

        internal bool Contains(Point point)
        {
            return Contains(_this, ref point);
        }

        internal void Offset(int dx, int dy)
        {
            Offset(_this, dx, dy);
        }

        public unsafe Rectangle this[int index]
        {
            get
            {
                // The count is fetched on every access, and an index equal to or above it throws
                // ArgumentException. With 3 rectangles, index 3 fails before native code is
                // reached.
                int count = GetRectangleCount(_this);
                if (index > count - 1)
                {
                    throw new ArgumentException();
                }
                // The native call returns an address, and the 16 bytes there are copied out as a
                // Rectangle, so later changes to the region do not alter the returned value.
                return *(Rectangle*)IndexOperator(_this, index);
            }
        }

        internal void ClipRect(Rectangle rect)
        {
            ClipRect(_this, ref rect);
        }
    }
}
