namespace TORLANOR.Serial{
	// enumerated type used in SerialPort class
	internal enum Handshake{
		/// <summary>
		/// none is 0, so a default-initialised field means no handshaking.
		/// </summary>
		none, 
		XonXoff, 
		CtsRts,
		DsrDtr
	}
}
