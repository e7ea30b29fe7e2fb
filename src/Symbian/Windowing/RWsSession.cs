/*
 * Maps native window-server records into managed structs and exposes the session's calls through
 * P/Invoke into ws32.dll. EventReady and RedrawReady each take a TRequestStatus and have matching
 * Cancel calls; GetEvent and GetRedraw fill a caller's struct in place through a ref. The layouts
 * of TWsEvent and TWsRedrawEvent are fixed so that native code can write into them directly. The
 * session is a SafeHandle that never releases its native object.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Symbian.Windowing
{
	/// <summary>
	/// The 40 bytes are a 16-byte header (type at 0, handle at 4, 64-bit time at 8), followed by
	/// event-specific data from offset 16.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 40)]
	internal struct TWsEvent
	{
		[FieldOffset(0)]
		private Int32 _type;
		[FieldOffset(4)]
		private UInt32 _handle;
		[FieldOffset(8)]
		private Int64 _time;

		[FieldOffset (16)]
		unsafe private fixed uint eventData[3];
		
		/// <summary>
		/// The raw int is cast without checks, so an unknown code becomes an unnamed enum value
		/// rather than an error.
		/// </summary>
		public TEventCode Type { get {return (TEventCode) _type;}}
		public uint Handle { get {return _handle;}}
		public unsafe TKeyEvent KeyEvent
		{
			get 
			{
				fixed (uint *data = eventData)
				{
					return new TKeyEvent (data[0], (int) data[1], data[2], (int) data[3]);
				}
			}
		}

		/// <summary>
		/// Only codes 1 to 3 count; EEventKeyRepeat (100) is not treated as a key event here.
		/// </summary>
		public bool IsKeyEvent { get { return Type == TEventCode.EEventKeyDown  ||  Type == TEventCode.EEventKeyUp  ||  Type == TEventCode.EEventKey;}}

		/// <summary>
		/// All fields are zero, so Type reads as EEventNull (0).
		/// </summary>
		public static TWsEvent Empty
		{
			get
			{
				 return new TWsEvent();
			}
		}
		
		/// <summary>
		/// KeyEvent is read whatever the event type, so for non-key events the code and scan code
		/// show whatever the payload bytes hold.
		/// </summary>
		public override string ToString ()
		{
			return Type  + ", " + KeyEvent.Code + ", " + KeyEvent.ScanCode;
		}
	}

	/// <summary>
	/// Sequential layout makes the memory order the handle followed by the Rectangle's fields.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct TWsRedrawEvent
	{
		private UInt32 _handle;
		private Rectangle _rect;

		public uint Handle { get { return _handle;}}
		public Rectangle Rect {	get { return _rect;	}	}
	}

	/// <summary>
	/// Deriving from SafeHandle lets each P/Invoke pass the session's handle value directly as the
	/// native this pointer.
	/// </summary>
	internal class RWsSession : SafeHandle
	{
		[DllImport("ws32.dll", EntryPoint="#1", CallingConvention=CallingConvention.ThisCall)]
		static extern void EventReady (RWsSession _this, ref TRequestStatus aStat);
		[DllImport("ws32.dll", EntryPoint="#23", CallingConvention=CallingConvention.ThisCall)]
		static extern void EventReadyCancel (RWsSession _this);
		[DllImport("ws32.dll", EntryPoint="#72", CallingConvention=CallingConvention.ThisCall)]
		static extern void GetEvent (RWsSession _this, ref TWsEvent aEvent);
		[DllImport("ws32.dll", EntryPoint="#7", CallingConvention=CallingConvention.ThisCall)]
		static extern void RedrawReady (RWsSession _this, ref TRequestStatus aStat);
		[DllImport("ws32.dll", EntryPoint="#29", CallingConvention=CallingConvention.ThisCall)]
		static extern void RedrawReadyCancel (RWsSession _this);
		[DllImport("ws32.dll", EntryPoint="#73", CallingConvention=CallingConvention.ThisCall)]
		static extern void GetRedraw (RWsSession _this, ref TWsRedrawEvent redrawEvent);
		[DllImport("ws32.dll", EntryPoint="#69", CallingConvention=CallingConvention.ThisCall)]
		static extern void Flush (RWsSession _this);
		[DllImport("ws32.dll", EntryPoint="#2", CallingConvention=CallingConvention.ThisCall)]
		static extern void LogCommand(RWsSession _this, LoggingCommand loggingCommand);
		[DllImport("ws32.dll", EntryPoint="#27", CallingConvention=CallingConvention.ThisCall)]
		static extern void SimulateKeyEvent(RWsSession _this, TKeyEvent keyEvent);
		[DllImport("ws32.dll", EntryPoint="#11", CallingConvention=CallingConvention.ThisCall)]
		static extern int ResourceCountImpl(RWsSession _this);
		[DllImport("ws32.dll", EntryPoint="#43", CallingConvention=CallingConvention.ThisCall)]
		static extern int GetDoubleClickSettings (RWsSession _this, ref int interval, ref int distance);
		[DllImport("ws32.dll", EntryPoint="#35", CallingConvention=CallingConvention.ThisCall)]
		static extern int GetWindowGroupHandle(RWsSession _this, int aIdentifier);

		public enum LoggingCommand
		{
			ELoggingEnable,
			ELoggingDisable,
			ELoggingStatusDump,
			ELoggingHeapDump
		}

		/// <summary>
		/// Passing false for ownsHandle tells SafeHandle not to call ReleaseHandle for this object.
		/// </summary>
		private RWsSession ()
			: base (IntPtr.Zero, false)
		{

		}

		/// <summary>
		/// The native session belongs to the environment, so nothing is released here.
		/// </summary>
		public override bool IsInvalid
		{
			// A zero pointer is the only value treated as invalid.
			get { return handle == IntPtr.Zero; }
		}

		/// <summary>
		/// Reports success without releasing anything.
		/// </summary>
		protected override bool ReleaseHandle ()
		{
			return true;
		}

		public int ResourceCount
		{
			get
			{
				return ResourceCountImpl (this);
			}
		}

		public void EventReady (ref TRequestStatus status)
		{
			EventReady (this, ref status);
		}

		public void EventReadyCancel ()
		{
			EventReadyCancel (this);
		}

		public void GetEvent (ref TWsEvent wse)
		{
			GetEvent (this, ref wse);
		}

		public void RedrawReady (ref TRequestStatus status)
		{
			RedrawReady (this, ref status);
		}

		public void RedrawReadyCancel ()
		{
			RedrawReadyCancel (this);
		}

		public void GetRedraw (ref TWsRedrawEvent redrawEvent)
		{
			GetRedraw (this, ref redrawEvent);
		}

		public void Flush ()
		{
			RWsSession.Flush (this);
		}

		public void LogCommand (LoggingCommand loggingCommand)
		{
			RWsSession.LogCommand (this, loggingCommand);	
		}

		public void SimulateKeyEvent (TKeyEvent keyEvent)
		{
			RWsSession.SimulateKeyEvent (this, keyEvent);	
		}

		/// <summary>
		/// The outputs must be assigned before they can be passed by ref. They stay 0 if the native
		/// call writes nothing to them.
		/// </summary>
		public void GetDoubleClickSettings (out int interval, out int distance)
		{
			interval = 0;
			distance = 0;
			GetDoubleClickSettings (this, ref interval, ref distance);
		}

		public int GetWindowGroupHandle (int identifier)
		{
			// The native result is returned unchanged.
			return GetWindowGroupHandle (this, identifier);
		}
	}
}
