namespace TORLANOR.Serial{
	// enumerated type used in SerialPort class
	internal enum StopBits {
		/// <summary>
		/// onePointFive is 1 and two is 2, so the ordinal is not the stop-bit count.
		/// </summary>
		one,
		onePointFive, 
		two
	}
}
