using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TORLANOR.LargeButtonListBoxExtender
{
	/// <summary>
	/// Lets a class see chosen window messages of another control before that control does, and
	/// keep them from it. Windows Forms under Mono has no native window procedures to subclass
	/// and its list box, being drawn in managed code, sends its parent no notifications; so the
	/// hooks are kept here and a managed control delivers the notification a native one would
	/// send through Notify.
	/// </summary>
	public static class WndProcHooker
	{
		/// <summary>
		/// Receives a hooked message. Setting handled to true stops the message there, and the
		/// value returned becomes the message's result.
		/// </summary>
		public delegate int WndProcCallback(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled);

		private static readonly Dictionary<Control, Dictionary<uint, WndProcCallback>> hooks =
			new Dictionary<Control, Dictionary<uint, WndProcCallback>>();

		/// <summary>
		/// Sends msg of ctl to callback first, until UnhookWndProc.
		/// </summary>
		public static void HookWndProc(Control ctl, WndProcCallback callback, uint msg)
		{
			Dictionary<uint, WndProcCallback> callbacks;
			if (!hooks.TryGetValue(ctl, out callbacks))
			{
				callbacks = new Dictionary<uint, WndProcCallback>();
				hooks.Add(ctl, callbacks);
			}
			callbacks[msg] = callback;
		}

		/// <summary>
		/// Stops sending msg of ctl to its callback.
		/// </summary>
		public static void UnhookWndProc(Control ctl, uint msg)
		{
			Dictionary<uint, WndProcCallback> callbacks;
			if (!hooks.TryGetValue(ctl, out callbacks))
				return;
			callbacks.Remove(msg);
			if (callbacks.Count == 0)
				hooks.Remove(ctl);
		}

		/// <summary>
		/// Delivers msg to ctl's hook, as the window procedure of a hooked native window would.
		/// Returns whether the hook handled it; if not, the caller goes on as the control would.
		/// </summary>
		internal static bool Notify(Control ctl, uint msg, uint wParam, int lParam)
		{
			Dictionary<uint, WndProcCallback> callbacks;
			WndProcCallback callback;
			if (ctl == null || !hooks.TryGetValue(ctl, out callbacks) || !callbacks.TryGetValue(msg, out callback))
				return false;
			bool handled = false;
			callback(ctl.IsHandleCreated ? ctl.Handle : IntPtr.Zero, msg, wParam, lParam, ref handled);
			return handled;
		}
	}
}
