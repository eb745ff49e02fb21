using System;
namespace TORLANOR.Serial{
	// Constants used in calls to Set/GetCommMask in the SerialPort class
	[FlagsAttribute]
	internal enum CommEventFlags : uint{
		NONE		= 0x00000000,  /* No events wanted */
		RXCHAR		= 0x00000001,  /* Any Character received */
		RXFLAG		= 0x00000002,  /* Received certain character */
		TXEMPTY		= 0x00000004,  /* Transmitt Queue Empty */
		CTS			= 0x00000008,  /* CTS changed state */
		DSR			= 0x00000010,  /* DSR changed state */
		RLSD		= 0x00000020,  /* RLSD changed state */
		BREAK		= 0x00000040,  /* BREAK received */
		ERR			= 0x00000080,  /* Line status error occurrent */
		RING		= 0x00000100,  /* Ring signal detected */
		PERR		= 0x00000200,  /* Printer error occured */
		RX80FULL	= 0x00000400,  /* Receive buffer is 80 percent full */
		EVENT1		= 0x00000800,  /* Provider specific event 1 */
		EVENT2		= 0x00001000,  /* Provider specific event 2 */
		POWER		= 0x00002000,  /* Power Status Changed	 */
		/// <summary>
		/// ALL, 0x3FFF, is the OR of every bit from RXCHAR to POWER; NONE, 0, clears the mask so no
		/// events are reported.
		/// </summary>
		ALL			= 0x00003FFF  /* All events */
	}
}
