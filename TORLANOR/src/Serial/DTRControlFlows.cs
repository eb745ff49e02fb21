namespace TORLANOR.Serial{
	// enumerated type used in SerialPort class
	internal enum DTRControlFlows{
		/// <summary>
		/// Order gives 0, 1, 2; reordering changes the number each name stands for.
		/// </summary>
		disable, 
		enable, 
		handshake
	}
}
