/*
 * Wraps the Win32 calls used to subclass a window: SetWindowLong with GWL_WNDPROC installs a new
 * window procedure and returns the previous one, CallWindowProc forwards messages to that previous
 * procedure, and DefWindowProc gives default handling. Each wrapper checks the platform on every
 * call and binds to coredll.dll on Windows CE or user32.dll otherwise. Callers must keep the
 * pointer SetWindowLong returns to pass later to CallWindowProc.
 */
using System;
using System.Runtime.InteropServices;

namespace TORLANOR
{
	/// <summary>
	/// Provides Win32 internals to enable subclassing any windows proc.
	/// </summary>
	internal sealed class Win32X
	{
		#region consts
		public const int WM_PAINT = 0x000F;
		public const int WM_CANCELMODE = 0x001F;
        /// <summary>
        /// Index passed to SetWindowLong so that it replaces the window procedure.
        /// </summary>
        public const int GWL_WNDPROC = -4;
		#endregion

		#region delegates
		/// <summary>
		/// Signature a replacement window procedure must match; a delegate of this type handed to
		/// native code must stay referenced while the window can still call it.
		/// </summary>
		public delegate int WndProc(IntPtr hwnd, uint msg, uint wParam, int lParam);
		#endregion

		/// <summary>
		/// Private ctor
		/// </summary>
		private Win32X(){}
	
		/// <summary>
		/// Actual native method declarations
		/// </summary>
		public sealed class NativeMethods
		{
			/// <summary>
			/// Each CE and PC pair binds the same entry point in a different DLL, and the wrappers
			/// below call only the one for the running platform.
			/// </summary>
			[DllImport("coredll.dll", EntryPoint = "DefWindowProc")]
            public static extern int DefWindowProcCE(
            IntPtr hwnd, uint msg, uint wParam, int lParam);

			[DllImport("user32.dll", EntryPoint = "DefWindowProc")]
            public static extern int DefWindowProcPC(
            IntPtr hwnd, uint msg, uint wParam, int lParam);

			[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
            public static extern IntPtr SetWindowLongPC(
            IntPtr hwnd, int nIndex, IntPtr dwNewLong);

			[DllImport("coredll.dll", EntryPoint = "SetWindowLong")]
			public static extern IntPtr SetWindowLongCE(
				IntPtr hwnd, int nIndex, IntPtr dwNewLong); 
			
			[DllImport("user32.dll", EntryPoint = "CallWindowProc")]
            public static extern int CallWindowProcPC(
            IntPtr lpPrevWndFunc, IntPtr hwnd, uint msg, uint wParam, int lParam);

			[DllImport("coredll.dll", EntryPoint = "CallWindowProc")]
            public static extern int CallWindowProcCE(
            IntPtr lpPrevWndFunc, IntPtr hwnd, uint msg, uint wParam, int lParam);

			/// <summary>
			/// Private ctor
			/// </summary>
			private NativeMethods(){}

			#region wrappers
			public static int DefWindowProc(
				IntPtr hwnd, uint msg, uint wParam, int lParam)
			{
				// Any platform other than WinCE takes the user32.dll path.
				if (System.Environment.OSVersion.Platform == 
					System.PlatformID.WinCE)
					return DefWindowProcCE(hwnd, msg, wParam, lParam); 
				else
					return DefWindowProcPC(hwnd, msg, wParam, lParam);
			}

			public static IntPtr SetWindowLong(
				IntPtr hwnd, int nIndex, IntPtr dwNewLong)
			{
				if (System.Environment.OSVersion.Platform == 
					System.PlatformID.WinCE)
					return SetWindowLongCE(hwnd, nIndex, dwNewLong); 
				else
					return SetWindowLongPC(hwnd, nIndex, dwNewLong);
			}

			public static int CallWindowProc(
				IntPtr lpPrevWndFunc, IntPtr hwnd, uint msg, uint wParam,int lParam)
			{
				if (System.Environment.OSVersion.Platform == 
					System.PlatformID.WinCE)
					return CallWindowProcCE(lpPrevWndFunc, hwnd, msg, wParam, lParam); 
				else
					return CallWindowProcPC(lpPrevWndFunc, hwnd, msg, wParam, lParam);
			}
			#endregion
		}
	}
}
