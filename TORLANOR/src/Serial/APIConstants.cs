namespace TORLANOR.Serial{
	// enumeration used in calls to APIWaitForMultipleObjects
	internal enum APIConstants: uint{
		WAIT_OBJECT_0   = 0,       
		WAIT_ABANDONED  = 0x00000080,
		WAIT_ABANDONED_0  = 0x00000080,
		/// <summary>
		/// INFINITE is a timeout argument, WAIT_FAILED a return value; both are 0xffffffff.
		/// </summary>
		WAIT_FAILED     = 0xffffffff, 
		INFINITE        = 0xffffffff
	}
}
