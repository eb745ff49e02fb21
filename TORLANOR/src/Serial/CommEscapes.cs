namespace TORLANOR.Serial{
	// constants used in calls to the EscapeCommFunction method in the SerialPort class
	internal enum CommEscapes: uint{
		/// <summary>
		/// Values 1 to 9 are single function codes, not bits; send one per call.
		/// </summary>
		SETXOFF=1,
		SETXON=2,
		SETRTS=3,
		CLRRTS=4,
		SETDTR=5,
		CLRDTR=6,
		RESETDEV=7,
		SETBREAK=8,
		CLRBREAK=9
	}	
}
