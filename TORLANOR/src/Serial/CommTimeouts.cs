using System;
using System.Runtime.InteropServices;
namespace TORLANOR.Serial{
	/// <summary>
	/// The system COMMTIMEOUTS structure, in milliseconds. A read ends when more than
	/// ReadIntervalTimeout passes between two bytes, or after ReadTotalTimeoutMultiplier per byte
	/// asked for plus ReadTotalTimeoutConstant in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class CommTimeouts{
		public UInt32 ReadIntervalTimeout;
		public UInt32 ReadTotalTimeoutMultiplier;
		public UInt32 ReadTotalTimeoutConstant;
		public UInt32 WriteTotalTimeoutMultiplier;
		public UInt32 WriteTotalTimeoutConstant;
	}
}
