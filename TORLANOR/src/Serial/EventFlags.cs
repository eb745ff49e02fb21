namespace TORLANOR.Serial{
	// enumeration used in APIPulseEvent, APIResetEvent and  APISetEvent
	internal enum EventFlags {
		/// <summary>
		/// Values 1 to 3 each select one action; they are not combined.
		/// </summary>
		EVENT_PULSE    = 1,
		EVENT_RESET  = 2,
		EVENT_SET = 3
	}
}
