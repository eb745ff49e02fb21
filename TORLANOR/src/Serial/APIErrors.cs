namespace TORLANOR.Serial{
	internal enum APIErrors :int{
		ERROR_FILE_NOT_FOUND = 2,	// file not found
		ERROR_INVALID_NAME = 123,	// file name is invalid
		ERROR_ACCESS_DENIED = 5 ,	// access denied
		ERROR_INVALID_HANDLE = 6, // invalid handle
		/// <summary>
		/// ERROR_IO_PENDING means an overlapped operation is still running, not a failure.
		/// </summary>
		ERROR_IO_PENDING = 997	//  overlapped I/O is in progress.
	}
}
