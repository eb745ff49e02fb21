using System;
namespace TORLANOR.Serial{
	// constants used in calls to the GetCommErrors method in the SerialPort class
	[FlagsAttribute]
	internal enum CommErrorFlags : uint{
		/// <summary>
		/// These are bit flags; several errors can be reported together, so test each bit.
		/// </summary>
		RXOVER=1,
		OVERRUN=2,
		RXPARITY=4,
		FRAME=8,
		BREAK=0x10,
		TXFULL=0x100,
		PTO=0x200,
		IOE=0x400,
		DNS=0x800,
		OOP=0x1000,
		MODE=0x8000
	}
}
