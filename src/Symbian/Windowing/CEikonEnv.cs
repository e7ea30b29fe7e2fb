/*
 * Wraps the native UI environment as a single shared object: Static builds the wrapper on first
 * access from the native environment pointer and returns that same instance afterwards. The
 * window-server session, root window group, screen device and front-end processor pointer are
 * fetched from native helpers on first use and cached in fields, so later reads return the same
 * objects. The other members forward directly to native functions, passing either the environment
 * pointer or nothing to helper entry points.
 */
using System;
using System.Runtime.InteropServices;
using Symbian.Windowing.Bmp;

namespace Symbian.Windowing
{
	internal class CEikonEnv
	{
		private static CEikonEnv instance = null;

		private IntPtr thisPtr;

		/// <summary>
		/// Cached result of FepImpl, where zero means not yet fetched.
		/// </summary>
		private IntPtr cachedFep;

		private RWsSession wsSession = null;
		private RWindowGroup rootWindow = null;
		private CWsScreenDevice screenDevice = null;

		[DllImport("cone.dll", EntryPoint = "#182", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr StaticImpl();

        [DllImport("nativehelper.dll", EntryPoint = "#20", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr GetAppUi();

        [DllImport("nativehelper.dll", EntryPoint = "#96", CallingConvention = CallingConvention.Cdecl)]
        private static extern void ReAddCoeEnv();

		[DllImport("cone.dll", EntryPoint = "#349", CallingConvention = CallingConvention.ThisCall)]
		private static extern IntPtr FepImpl(IntPtr thisPtr);
		
		[DllImport("cone.dll", EntryPoint = "#178", CallingConvention = CallingConvention.ThisCall, CharSet = CharSet.Auto)]
		private static extern void SyncNotifyFocusObserversOfChangeInFocus(IntPtr thisPtr);
		
		[DllImport("cone.dll", EntryPoint = "#169", CallingConvention = CallingConvention.ThisCall)]
		private static extern void InputCapabilitiesChanged(IntPtr thisPtr);
		
		[DllImport("eikcore.dll", EntryPoint = "#339", CallingConvention = CallingConvention.ThisCall)]
		private static extern TDisplayMode DefaultDisplayModeImpl(IntPtr thisPtr);
		
		[DllImport("euser.dll", EntryPoint = "#1087", CallingConvention = CallingConvention.ThisCall)]
		private static extern void DequeueImpl(IntPtr thisPtr);
		
		[DllImport("nativehelper.dll",  EntryPoint = "#18", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CreateEikonEnv();
		
		[DllImport("nativehelper.dll",  EntryPoint = "#3", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr RootWinImpl();
		
		[DllImport("nativehelper.dll",  EntryPoint = "#6", CallingConvention = CallingConvention.Cdecl)]
		private static extern RWsSession WsSessionImpl();
		
		[DllImport("nativehelper.dll",  EntryPoint = "#9", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr ScreenDeviceImpl();

		/// <summary>
		/// A zero pointer is rejected with ArgumentException, so Static throws when the native
		/// lookup yields no environment.
		/// </summary>
		private CEikonEnv (IntPtr env)
		{
			if (env == IntPtr.Zero)
			{
				throw new ArgumentException();
			}
			this.thisPtr = env;
		}

		/// <summary>
		/// Not cached: each read calls the native helper again.
		/// </summary>
		public IntPtr AppUi
		{
			get
			{
				return CEikonEnv.GetAppUi();
			}
		}

		public TDisplayMode DefaultDisplayMode
		{
			get
			{
				return CEikonEnv.DefaultDisplayModeImpl(this.thisPtr);
			}
		}

		public IntPtr Fep
		{
			get
			{
				// Only a non-zero result is cached, so a zero from native code is queried again on
				// the next read.
				if (this.cachedFep == IntPtr.Zero)
				{
					cachedFep = CEikonEnv.FepImpl(this.thisPtr);
				}
				return cachedFep;
			}
		}

		public IntPtr NativePtr
		{
			get
			{
				return this.thisPtr;
			}
		}

		public void DequeueCoeEnv()
		{
			CEikonEnv.DequeueImpl(this.thisPtr);
		}

		/// <summary>
		/// QueueCoeEnv and QueueRedrawer both call the same native helper, ReAddCoeEnv, which takes
		/// no environment pointer.
		/// </summary>
		public void QueueCoeEnv()
		{
            CEikonEnv.ReAddCoeEnv();
		}
		
		public void QueueRedrawer()
		{
			CEikonEnv.ReAddCoeEnv();
		}
		
		public RWindowGroup RootWin
		{
			get
			{
                if (rootWindow == null)
                {
                    rootWindow = new RWindowGroup(RootWinImpl());
                }
				return rootWindow;
			}
		}

		public static CEikonEnv Static
		{
			get
			{
                
                // Created on the first read and reused by every later read.
                if (instance == null) 
                {
    				instance = new CEikonEnv(CEikonEnv.StaticImpl());
                }
				return instance;
			}
		}

		public RWsSession WsSession
		{
			get
			{
				// Caching depends on the native helper returning a non-null session; a null result
				// is fetched again on the next read.
				if (this.wsSession == null)
				{
					this.wsSession = WsSessionImpl();
				}
                return wsSession;
			}
		}

		public CWsScreenDevice ScreenDevice
		{
			get
			{
				if (screenDevice == null)
				{
					// Wraps the existing native screen device rather than creating a new one.
					screenDevice = CWsScreenDevice.FromExisting(ScreenDeviceImpl());
				}
				return screenDevice;
			}
		}

		public void SyncNotifyFocusObserversOfChangeInFocus()
		{
			CEikonEnv.SyncNotifyFocusObserversOfChangeInFocus(this.thisPtr);
		}

		public void InputCapabilitiesChanged()
		{
			CEikonEnv.InputCapabilitiesChanged(this.thisPtr);
		}
	}
}
