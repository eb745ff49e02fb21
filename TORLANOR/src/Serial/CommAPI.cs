using System;
using System.Runtime.InteropServices;
namespace TORLANOR.Serial{
	/// <summary>
	/// The system serial port calls. FullFramework is true everywhere but Windows CE; the full
	/// framework's calls live in kernel32 (named without ".dll": Mono's own map for "kernel32.dll"
	/// sends it elsewhere).
	/// </summary>
	internal static class CommAPI{
		public static bool FullFramework{
			get { return Environment.OSVersion.Platform != PlatformID.WinCE; }
		}

		internal const UInt32 GENERIC_READ = 0x80000000;
		internal const UInt32 GENERIC_WRITE = 0x40000000;
		internal const UInt32 OPEN_EXISTING = 3;
		internal static readonly IntPtr INVALID_HANDLE_VALUE = (IntPtr)(-1);

		[DllImport("kernel32", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CreateFile(string lpFileName, UInt32 dwDesiredAccess, UInt32 dwShareMode, IntPtr lpSecurityAttributes, UInt32 dwCreationDisposition, UInt32 dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32", SetLastError = true)]
		internal static extern bool SetCommState(IntPtr hFile, ref DCB lpDCB);

		[DllImport("kernel32", SetLastError = true)]
		internal static extern bool SetCommTimeouts(IntPtr hFile, CommTimeouts lpCommTimeouts);

		[DllImport("kernel32", SetLastError = true)]
		internal static extern bool PurgeComm(IntPtr hFile, PurgeFlags dwFlags);

		[DllImport("kernel32", SetLastError = true)]
		internal static extern bool EscapeCommFunction(IntPtr hFile, CommEscapes dwFunc);

		[DllImport("kernel32", EntryPoint = "WriteFile", SetLastError = true)]
		static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, UInt32 nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, IntPtr lpOverlapped);

		[DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
		static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, UInt32 nNumberOfBytesToRead, ref int lpNumberOfBytesRead, IntPtr lpOverlapped);

		public static bool WriteFile(IntPtr hFile, byte[] buffer, UInt32 count, ref int written){
			return WriteFile(hFile, buffer, count, ref written, IntPtr.Zero);
		}

		/// <summary>
		/// Reads up to count bytes within the port's timeouts; read is 0 when nothing came.
		/// </summary>
		public static bool ReadFile(IntPtr hFile, byte[] buffer, UInt32 count, ref int read){
			return ReadFile(hFile, buffer, count, ref read, IntPtr.Zero);
		}
	}

	/// <summary>
	/// The system DCB structure; Flags packs the one- and two-bit fields in their system order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct DCB{
		public UInt32 DCBlength;
		public UInt32 BaudRate;
		public UInt32 Flags;
		public UInt16 wReserved;
		public UInt16 XonLim;
		public UInt16 XoffLim;
		public byte ByteSize;
		public byte Parity;
		public byte StopBits;
		public sbyte XonChar;
		public sbyte XoffChar;
		public sbyte ErrorChar;
		public sbyte EofChar;
		public sbyte EvtChar;
		public UInt16 wReserved1;
	}
}
