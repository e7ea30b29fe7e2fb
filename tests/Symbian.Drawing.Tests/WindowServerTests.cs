/*
 * Exercises the window server: the shared environment, the native window tree with its links,
 * order and extents, invalid regions through invalidate, redraw and scroll, window groups with
 * resource counting, and session key and redraw events reported through request statuses. The
 * helpers reach the root window through the single static environment, format pointers the way the
 * call log prints them, and copy a window's invalid region into an array. Tests that compare
 * logged calls first empty the log, and the event tests first drain whatever is queued, so earlier
 * tests can't leak into them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Symbian.Windowing;
using Xunit;

namespace Symbian.Drawing.Tests
{
	/// <summary>
	/// The environment, windows, groups and session events on the stand-in's window server.
	/// </summary>
	public class WindowServerTests
	{
		/// <summary>
		/// CEikonEnv.Static returns the same object each time, so every test shares one
		/// environment, session and root window.
		/// </summary>
		internal static CEikonEnv Env => CEikonEnv.Static;
		internal static IntPtr Root => Env.RootWin.NativePointer;

		// A pointer as the call log prints it.
		internal static string Ptr(IntPtr p) => "0x" + p.ToString("x");

		/// <summary>
		/// Rectangle is a value type, so the copies taken by index outlive the region disposed
		/// below.
		/// </summary>
		private static Rectangle[] InvalidRegion(IntPtr window)
		{
			RRegion region = new RRegion();
			RWindow.GetInvalidRegionForWindow(window, ref region);
			Rectangle[] rects = Enumerable.Range(0, region.RectangleCount).Select(i => region[i]).ToArray();
			region.Dispose();
			return rects;
		}

		[Fact]
		public void EnvironmentWrapsTheRunningOne()
		{
			CEikonEnv env = CEikonEnv.Static;
			Assert.Same(env, CEikonEnv.Static);
			Assert.NotEqual(IntPtr.Zero, env.NativePtr);
			Assert.NotEqual(IntPtr.Zero, env.AppUi);
			Assert.Equal(TDisplayMode.EColor16MU, env.DefaultDisplayMode);
			Assert.False(env.WsSession.IsInvalid);
			Assert.Equal(new Size(240, 320), env.ScreenDevice.ScreenSize);
			// The root window has no parent, so the link query gives 0.
			Assert.Equal(0u, RWindow.ParentForWindow(env.RootWin.NativePointer));
			StandIn.TakeLog();
			env.QueueCoeEnv();
			env.QueueRedrawer();
			env.DequeueCoeEnv();
			env.SyncNotifyFocusObserversOfChangeInFocus();
			string p = Ptr(env.NativePtr);
			// Both queue calls log the same ReAddCoeEnv line, and dequeuing logs as
			// CActive::Deque, all on the environment pointer.
			Assert.Equal($"nativehelper ReAddCoeEnv {p}\nnativehelper ReAddCoeEnv {p}\neuser CActive::Deque {p}\n" +
				$"cone CCoeEnv::SyncNotifyFocusObserversOfChangeInFocus {p}\n", StandIn.TakeLog());
		}

		[Fact]
		public void FepIsAskedForAgainWhileZeroThenCached()
		{
			CEikonEnv env = CEikonEnv.Static;
			string p = Ptr(env.NativePtr);
			StandIn.TakeLog();
			Assert.Equal(IntPtr.Zero, env.Fep);
			Assert.Equal(IntPtr.Zero, env.Fep);
			env.InputCapabilitiesChanged();
			IntPtr fep = env.Fep;
			Assert.NotEqual(IntPtr.Zero, fep);
			Assert.Equal(fep, env.Fep);
			// Both zero results were asked for again, but the nonzero one was cached, so the
			// fourth read adds no line: there are three Fep lines in all.
			Assert.Equal($"cone CCoeEnv::Fep {p}\ncone CCoeEnv::Fep {p}\ncone CCoeEnv::InputCapabilitiesChanged {p}\n" +
				$"cone CCoeEnv::Fep {p}\n", StandIn.TakeLog());
		}

		[Fact]
		public void WindowsKeepTheirExtentAndPlaceAmongSiblings()
		{
			IntPtr parent = RWindow.CreateWindow(Root);
			IntPtr back = RWindow.CreateWindow(parent), front = RWindow.CreateWindow(parent);
			// The link queries return uint handles, and H turns a window pointer into the value
			// they are compared with.
			uint H(IntPtr w) => (uint)w.ToInt32();
			Assert.Equal(H(Root), RWindow.ParentForWindow(parent));
			Assert.Equal(H(parent), RWindow.ParentForWindow(back));
			// The newest child, front, comes first, back is its next sibling, and 0 ends the chain
			// in both directions.
			Assert.Equal(H(front), RWindow.ChildForWindow(parent));
			Assert.Equal((H(back), 0u), (RWindow.NextSiblingForWindow(front), RWindow.NextSiblingForWindow(back)));
			Assert.Equal((H(front), 0u), (RWindow.PrevSiblingForWindow(back), RWindow.PrevSiblingForWindow(front)));
			// An ordinal position of -1 moves front behind back (back 0, front 1), and 0 brings it
			// back to first child.
			RWindow.SetOrdinalPosition(front, -1);
			Assert.Equal((0, 1), (RWindow.GetOrdinalPositionForWindow(back), RWindow.GetOrdinalPositionForWindow(front)));
			RWindow.SetOrdinalPosition(front, 0);
			Assert.Equal(H(front), RWindow.ChildForWindow(parent));

			RWindow.SetExtentForWindow(parent, new Point(10, 20), new Size(100, 50));
			RWindow.SetPositionForWindow(back, new Point(3, 4));
			Assert.Equal(new Point(10, 20), RWindow.GetPositionForWindow(parent));
			Assert.Equal(new Size(100, 50), RWindow.GetSizeForWindow(parent));
			Assert.Equal(new Point(3, 4), RWindow.InquireOffsetForWindow(back, parent));
			// The parent sits at (10,20) in the root and back at (3,4) in the parent, so the root
			// lies at -(10+3, 20+4) = (-13,-24) from back.
			Assert.Equal(new Point(-13, -24), RWindow.InquireOffsetForWindow(Root, back));
			RWindow.ValidateChain(back);

			StandIn.TakeLog();
			RWindow.SetBackgroundColorForWindow(back, new TRgb(0xFF112233));
			RWindow.SetPointerCaptureForWindow(back, RWindow.CaptureFlags.TCaptureDragDrop);
			RWindow.EndRedrawWindow(back);
			string p = Ptr(back);
			Assert.Equal($"ws32 RWindow::SetBackgroundColor {p} #FF112233\nws32 RWindowBase::SetPointerCapture {p} 7\n" +
				$"ws32 RWindow::EndRedraw {p}\n", StandIn.TakeLog());

			var own = new RWindow();
			own.Construct(back, 7);
			// The child query gives the handle passed to Construct, 7, not the window's pointer.
			Assert.Equal(7u, RWindow.ChildForWindow(back));
			own.Dispose();
			Assert.Equal(0u, RWindow.ChildForWindow(back));
			RWindow.DestroyWindow(parent);
			// Once the parent is destroyed, back reports no parent.
			Assert.Equal(0u, RWindow.ParentForWindow(back));
		}

		[Fact]
		public void ConstructUnderWhatIsNoWindowThrows()
		{
			var window = new RWindow();
			Assert.Throws<ArgumentException>(() => window.Construct(IntPtr.Zero, 1));
			Assert.Throws<ArgumentException>(() => window.Construct(window.NativePointer, 1));
			window.Dispose();
		}

		/// <summary>
		/// Two invalidations become one rectangle spanning both, clipped to the window.
		/// (5,5)-(15,15) and (40,30)-(50,40) give (5,5,45,35). A redraw only clears the invalid
		/// area when its rectangle covers all of it.
		/// </summary>
		[Fact]
		public void InvalidatedAreaStaysUntilARedrawCoversIt()
		{
			IntPtr w = RWindow.CreateWindow(Root);
			RWindow.SetExtentForWindow(w, Point.Empty, new Size(50, 40));
			Assert.Empty(InvalidRegion(w));
			RWindow.InvalidateWindow(w, new Rectangle(5, 5, 10, 10));
			RWindow.InvalidateWindow(w, new Rectangle(40, 30, 20, 20));
			Assert.Equal(new[] { new Rectangle(5, 5, 45, 35) }, InvalidRegion(w));
			RWindow.BeginRedrawWindow(w);
			RWindow.EndRedrawWindow(w);
			Assert.Empty(InvalidRegion(w));
			RWindow.InvalidateWindow(w);
			RWindow.BeginRedrawWindow(w, new Rectangle(0, 0, 10, 10));
			Assert.Equal(new[] { new Rectangle(0, 0, 50, 40) }, InvalidRegion(w));
			RWindow.BeginRedrawWindow(w, new Rectangle(0, 0, 50, 40));
			Assert.Empty(InvalidRegion(w));
			RWindow.DestroyWindow(w);
		}

		/// <summary>
		/// Scrolling the 20x20 area at (10,10) leaves the uncovered strip invalid. For dy = -5 that
		/// is the bottom 5 rows, (10,25,20,5). A shift larger than the area, such as -50, leaves
		/// the whole area invalid.
		/// </summary>
		[Theory]
		[InlineData(0, -5, 10, 25, 20, 5)]
		[InlineData(0, 5, 10, 10, 20, 5)]
		[InlineData(5, 0, 10, 10, 5, 20)]
		[InlineData(-5, 0, 25, 10, 5, 20)]
		[InlineData(0, -50, 10, 10, 20, 20)]
		public void ScrollInvalidatesWhatItUncovers(int dx, int dy, int x, int y, int width, int height)
		{
			IntPtr w = RWindow.CreateWindow(Root);
			RWindow.SetExtentForWindow(w, Point.Empty, new Size(40, 40));
			RWindow.ScrollWindow(w, new Rectangle(10, 10, 20, 20), dx, dy, false);
			Assert.Equal(new[] { new Rectangle(x, y, width, height) }, InvalidRegion(w));
			RWindow.DestroyWindow(w);
		}

		[Fact]
		public void GroupsOwnedCloseOnDisposeAndWrappedOnesStayOpen()
		{
			RWsSession session = Env.WsSession;
			int before = session.ResourceCount;
			var group = new RWindowGroup();
			group.Construct(0x55, false);
			Assert.Equal(group.NativePointer.ToInt32(), group.Handle);
			IntPtr w = RWindow.CreateWindow(group.NativePointer);
			// A window under the group reports the handle given to Construct as its parent, while
			// the group itself reports no parent.
			Assert.Equal((0x55u, 0u), (RWindow.ParentForWindow(w), RWindow.ParentForWindow(group.NativePointer)));
			Assert.Equal(before + 2, session.ResourceCount);
			StandIn.TakeLog();
			var cursor = new TTextCursor { Type = 1, Height = 12, Ascent = 10, Color = new TRgb(0xFF000080) };
			group.SetTextCursor(w, new Point(3, 4), cursor);
			group.CancelTextCursor();
			string g = Ptr(group.NativePointer);
			Assert.Equal($"ws32 RWindowGroup::SetTextCursor {g} {Ptr(w)} (3,4) 1 12 10 0 0 #FF000080\n" +
				$"ws32 RWindowGroup::CancelTextCursor {g}\n", StandIn.TakeLog());
			group.Dispose();
			// Disposing a group it constructed releases both resources, and the group's pointer
			// then takes no children.
			Assert.Equal(before, session.ResourceCount);
			Assert.Throws<ArgumentException>(() => RWindow.CreateWindow(group.NativePointer));

			// A group that only wraps the root leaves the root usable after Dispose, as the window
			// created next shows.
			new RWindowGroup(Root).Dispose();
			RWindow.DestroyWindow(RWindow.CreateWindow(Root));
		}

		[Fact]
		public void KeyEventsReachTheGroupWithFocus()
		{
			RWsSession session = Env.WsSession;
			var e = TWsEvent.Empty;
			// Drains queued events until a null event, so keys from other tests can't come first.
			do session.GetEvent(ref e); while (e.Type != TEventCode.EEventNull);
			var group = new RWindowGroup();
			group.Construct(0x66, true);
			var status = new TRequestStatus();
			session.EventReady(ref status);
			Assert.Equal(TRequestStatus.KRequestPending, status.Int);
			var tab = new TKeyEvent(TKeyCode.EKeyTab, TStdScanCode.EStdKeyTab, TEventModifier.EModifierShift, 2);
			session.SimulateKeyEvent(tab);
			// The first simulated key completes the pending status with 0.
			Assert.Equal(0, status.Int);
			session.SimulateKeyEvent(new TKeyEvent(97, 'A', 0, 0));
			session.EventReady(ref status);
			// With an event already queued, EventReady completes at once.
			Assert.Equal(0, status.Int);
			session.GetEvent(ref e);
			Assert.True(e.IsKeyEvent);
			// Events come out in the order sent, tagged with the handle of the focused group.
			Assert.Equal((TEventCode.EEventKey, 0x66u, tab), (e.Type, e.Handle, e.KeyEvent));
			session.GetEvent(ref e);
			Assert.Equal(new TKeyEvent(97, 'A', 0, 0), e.KeyEvent);
			session.EventReady(ref status);
			session.EventReadyCancel();
			// With the queue empty, the status stays pending until the cancel completes it with
			// -3.
			Assert.Equal(-3, status.Int);
			group.Dispose();
		}

		[Fact]
		public void RedrawsComeForInvalidatedWindowsOnceActiveAndVisible()
		{
			RWsSession session = Env.WsSession;
			var redraw = new TWsRedrawEvent();
			// Drains pending redraws until a zero handle.
			do session.GetRedraw(ref redraw); while (redraw.Handle != 0);
			IntPtr w = RWindow.CreateWindow(Root);
			RWindow.SetExtentForWindow(w, new Point(1, 2), new Size(30, 20));
			var status = new TRequestStatus();
			session.RedrawReady(ref status);
			RWindow.InvalidateWindow(w, new Rectangle(1, 1, 5, 5));
			RWindow.SetVisibilityForWindow(w, false);
			RWindow.ActivateWindow(w);
			Assert.Equal(TRequestStatus.KRequestPending, status.Int);
			RWindow.SetVisibilityForWindow(w, true);
			// A hidden window's invalid area raises no redraw even once active; making it visible
			// completes the status.
			Assert.Equal(0, status.Int);
			session.GetRedraw(ref redraw);
			// Although only (1,1,5,5) was invalidated, the redraw covers the whole 30x20 window in
			// window coordinates.
			Assert.Equal(((uint)w.ToInt32(), new Rectangle(0, 0, 30, 20)), (redraw.Handle, redraw.Rect));
			session.GetRedraw(ref redraw);
			Assert.Equal(0u, redraw.Handle);
			session.RedrawReady(ref status);
			session.RedrawReadyCancel();
			Assert.Equal(-3, status.Int);
			RWindow.DestroyWindow(w);
		}

		[Fact]
		public void SessionRecordsFlushAndLoggingAndGivesItsSettings()
		{
			RWsSession session = Env.WsSession;
			StandIn.TakeLog();
			session.Flush();
			session.LogCommand(RWsSession.LoggingCommand.ELoggingStatusDump);
			string p = Ptr(session.DangerousGetHandle());
			Assert.Equal($"ws32 RWsSession::Flush {p}\nws32 RWsSession::LogCommand {p} 2\n", StandIn.TakeLog());
			session.GetDoubleClickSettings(out int interval, out int distance);
			Assert.Equal((500000, 4), (interval, distance));
			// Index 1 gives the root group's handle, and -1 gives 0.
			Assert.Equal(Env.RootWin.Handle, session.GetWindowGroupHandle(1));
			Assert.Equal(0, session.GetWindowGroupHandle(-1));
		}
	}
}
