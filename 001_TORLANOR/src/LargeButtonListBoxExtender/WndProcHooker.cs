using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TORLANOR.LargeButtonListBoxExtender
{
	/// <summary>
	/// Lets a class see chosen window messages of another control before that control does, and
	/// keep them from it. The control's window is subclassed through a NativeWindow, which works
	/// wherever Windows Forms runs (also under Mono, which has no native window procedures).
	/// </summary>
	public static class WndProcHooker
	{
		/// <summary>
		/// Receives a hooked message. Setting handled to true stops the message there, and the
		/// value returned becomes the message's result.
		/// </summary>
		public delegate int WndProcCallback(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled);

		private static readonly Dictionary<Control, HookedWindow> hooked = new Dictionary<Control, HookedWindow>();

		/// <summary>
		/// Sends msg of ctl to callback first. The hook lasts until UnhookWndProc, across
		/// re-creations of the control's window.
		/// </summary>
		public static void HookWndProc(Control ctl, WndProcCallback callback, uint msg)
		{
			HookedWindow window;
			if (!hooked.TryGetValue(ctl, out window))
			{
				window = new HookedWindow(ctl);
				hooked.Add(ctl, window);
			}
			window.Callbacks[msg] = callback;
		}

		/// <summary>
		/// Stops sending msg of ctl to its callback; the control's window is released when it has
		/// no hooked message left.
		/// </summary>
		public static void UnhookWndProc(Control ctl, uint msg)
		{
			HookedWindow window;
			if (!hooked.TryGetValue(ctl, out window))
				return;
			window.Callbacks.Remove(msg);
			if (window.Callbacks.Count == 0)
			{
				window.Detach();
				hooked.Remove(ctl);
			}
		}

		/// <summary>
		/// Delivers a message to ctl as the system would, hooks first. For notifications that a
		/// native control sends its parent and a managed one does not. Returns whether a hook
		/// handled it.
		/// </summary>
		internal static bool Notify(Control ctl, uint msg, uint wParam, int lParam)
		{
			HookedWindow window;
			if (ctl == null || !hooked.TryGetValue(ctl, out window))
				return false;
			bool handled = false;
			window.Call(ctl.IsHandleCreated ? ctl.Handle : IntPtr.Zero, msg, wParam, lParam, ref handled);
			return handled;
		}

		private sealed class HookedWindow : NativeWindow
		{
			private readonly Control ctl;
			internal readonly Dictionary<uint, WndProcCallback> Callbacks = new Dictionary<uint, WndProcCallback>();

			internal HookedWindow(Control ctl)
			{
				this.ctl = ctl;
				ctl.HandleCreated += Ctl_HandleCreated;
				ctl.HandleDestroyed += Ctl_HandleDestroyed;
				if (ctl.IsHandleCreated)
					AssignHandle(ctl.Handle);
			}

			private void Ctl_HandleCreated(object sender, EventArgs e)
			{
				AssignHandle(ctl.Handle);
			}

			private void Ctl_HandleDestroyed(object sender, EventArgs e)
			{
				ReleaseHandle();
			}

			internal void Detach()
			{
				ctl.HandleCreated -= Ctl_HandleCreated;
				ctl.HandleDestroyed -= Ctl_HandleDestroyed;
				if (Handle != IntPtr.Zero)
					ReleaseHandle();
			}

			internal int Call(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled)
			{
				WndProcCallback callback;
				if (!Callbacks.TryGetValue(msg, out callback))
					return 0;
				return callback(hwnd, msg, wParam, lParam, ref handled);
			}

			protected override void WndProc(ref Message m)
			{
				bool handled = false;
				int result = Call(m.HWnd, (uint)m.Msg, (uint)(long)m.WParam, (int)(long)m.LParam, ref handled);
				if (handled)
				{
					m.Result = (IntPtr)result;
					return;
				}
				base.WndProc(ref m);
			}
		}
	}
}
