/*
 * Wraps the native calls used to subclass a list box window. SetWindowLong with GWL_WNDPROC
 * installs a new window procedure, CallWindowProc forwards messages to an earlier one, and
 * DefWindowProc gives default handling. Each wrapper checks Environment.OSVersion.Platform on
 * every call and routes to coredll.dll on Windows CE or user32.dll elsewhere. The message
 * constants, HIWORD and NMHDR let a handler recognise WM_COMMAND and WM_NOTIFY traffic.
 */
using System;
using System.Runtime.InteropServices;

namespace TORLANOR.LargeButtonListBoxExtender
{
	// Summary:
	//     Contains platform invoke signatures, constants, and helper methods used
	//     by the extended listbox control to handle windows messages
	public sealed class Win32
	{

		//  Constants
		public const int GWL_WNDPROC = -4;

		public const uint WM_NOTIFY = 0x004E;
		public const uint WM_COMMAND     = 0x00000111;

		public const uint NM_CLICK		 = 0xFFFFFFFE;

		public const uint LBN_DBLCLK     = 2;


		/// <summary>
		/// Drops the low 16 bits, so 0x00020005 returns 2; a uint has nothing above bit 31, so no
		/// mask is needed.
		/// </summary>
		public static uint HIWORD(uint value)
		{
			return (value >> 16);
		}

		//  Structs
		[StructLayout(LayoutKind.Sequential)]
		public class NMHDR
		{
			/// <summary>
			/// Sequential layout means field order must match the native header: sending window,
			/// its identifier, then the notification code.
			/// </summary>
			public IntPtr hwndFrom;
			public uint   idFrom;
			public uint   code;
		}

		//  Delegate
		public delegate int WndProc(IntPtr hwnd, uint msg, uint wParam, int lParam);

		/// <summary>
		/// Every native entry point has a user32 and a coredll import with one signature; callers
		/// use the managed wrapper that picks between them.
		/// </summary>
		[DllImport("user32.dll", EntryPoint="DefWindowProcW", CharSet=CharSet.Unicode)]
		public static extern int DefWindowProcWin32(IntPtr hwnd, uint msg, uint wParam, int lParam);

		[DllImport("coredll.dll", EntryPoint="DefWindowProcW", CharSet=CharSet.Unicode)]
		public static extern int DefWindowProcCE(IntPtr hwnd, uint msg, uint wParam, int lParam);

		public static int DefWindowProc(IntPtr hwnd, uint msg, uint wParam, int lParam)
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
				return DefWindowProcCE(hwnd, msg, wParam, lParam);
			else
				return DefWindowProcWin32(hwnd, msg, wParam, lParam);
		}

		[DllImport("user32.dll", EntryPoint="SetWindowLongW", CharSet=CharSet.Unicode)]
		public static extern IntPtr SetWindowLongWin32(IntPtr hwnd, int nIndex, IntPtr dwNewLong);

		[DllImport("coredll.dll", EntryPoint="SetWindowLongW", CharSet=CharSet.Unicode)]
		public static extern IntPtr SetWindowLongCE(IntPtr hwnd, int nIndex, IntPtr dwNewLong);

		/// <summary>
		/// With GWL_WNDPROC the return value is the prior window procedure, which must be kept for
		/// CallWindowProc and for restoring the window later.
		/// </summary>
		public static IntPtr SetWindowLong(IntPtr hwnd, int nIndex, IntPtr dwNewLong)
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
				return SetWindowLongCE(hwnd, nIndex, dwNewLong);
			else
				return SetWindowLongWin32(hwnd, nIndex, dwNewLong);
		}

		[DllImport("user32.dll", EntryPoint="CallWindowProcW", CharSet=CharSet.Unicode)]
		public static extern int CallWindowProcWin32(IntPtr lpPrevWndFunc, IntPtr hwnd, uint msg, uint wParam, Int32 lParam);

		[DllImport("coredll.dll", EntryPoint="CallWindowProcW", CharSet=CharSet.Unicode)]
		public static extern int CallWindowProcCE(IntPtr lpPrevWndFunc, IntPtr hwnd, uint msg, uint wParam, Int32 lParam);

		public static int CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hwnd, uint msg, uint wParam, int lParam)
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
				return CallWindowProcCE(lpPrevWndFunc, hwnd, msg, wParam, lParam);
			else
				return CallWindowProcWin32(lpPrevWndFunc, hwnd, msg, wParam, lParam);
		}


	}
}
