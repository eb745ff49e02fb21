namespace TORLANOR.Serial{
	// enumerated type used in SerialPort class
	internal enum Parity {
		/// <summary>
		/// Ordinals none=0 through space=4 match the Win32 parity codes.
		/// </summary>
		none,
		odd,
		even,
		mark,
		space
	}
}
