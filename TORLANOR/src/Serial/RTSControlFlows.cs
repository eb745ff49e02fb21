namespace TORLANOR.Serial{
	// enumerated type used in SerialPort class
	internal enum RTSControlFlows {
		/// <summary>
		/// toggle is 3, after handshake; the order fixes each value.
		/// </summary>
		disable, 
		enable, 
		handshake,
		toggle 
	}
}
