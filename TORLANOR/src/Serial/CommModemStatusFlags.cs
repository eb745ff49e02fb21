using System;
namespace TORLANOR.Serial{
	// constants used in calls to the GetCommModemStatus method in the SerialPort class
	[FlagsAttribute]
	internal enum CommModemStatusFlags : uint{
		/// <summary>
		/// Several lines can be on at once; test each bit separately.
		/// </summary>
		MS_CTS_ON=0x10,
		MS_DSR_ON=0x20,
		MS_RING_ON=0x40,
		MS_RLSD_ON=0x80
	}
}
