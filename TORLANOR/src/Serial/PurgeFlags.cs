namespace TORLANOR.Serial{
	// constants used in calls to the PurgeComm method in the SerialPort class
	internal enum PurgeFlags {
		PURGE_TXABORT = 1,
		/// <summary>
		/// RXABORT, TXCLEAR and RXCLEAR are separate bits and can be ORed in one call.
		/// </summary>
		PURGE_RXABORT = 2,
		PURGE_TXCLEAR = 4,
		PURGE_RXCLEAR = 8
	}
}
