namespace TORLANOR.Serial{
	/// <summary>
	/// Line settings: rate, data bits, stop bits and parity.
	/// </summary>
	internal class BasicPortSettings{
		public BaudRates BaudRate = BaudRates.CBR_9600;
		public byte ByteSize = 8;
		public Parity Parity = Parity.none;
		public StopBits StopBits = StopBits.one;
	}

	/// <summary>
	/// Line settings plus flow control and error handling; Port.SetPortDCB hands them to the
	/// system as a DCB.
	/// </summary>
	internal class DetailedPortSettings{
		public BasicPortSettings BasicSettings = new BasicPortSettings();
		public bool OutCTS;
		public bool OutDSR;
		public DTRControlFlows DTRControl;
		public bool DSRSensitive;
		public bool TxContinueOnXOff;
		public bool OutX;
		public bool InX;
		public char ErrorChar;
		public bool DiscardNulls;
		public RTSControlFlows RTSControl;
		public bool AbortOnError;
	}
}
