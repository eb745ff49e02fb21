/*
 * Assigns fixed integer addresses to named probe commands and settings, grouped in blocks of ten
 * or a hundred, with most members in a block spaced two apart.
 */
namespace TORLANOR
{
	internal enum PModBusAddr
	  {
		    CONV_WAIT_RAD				= 0,
		    CONV_WAIT_RAD_CAL			= 2,
		    CONV_WAIT_RAD_SLEEP			= 4,
		    CONV_WAIT_RAD_CAL_SLEEP		= 6,

		    // conver probe to radiometer
		    RAD_CONV					= 10,
		    RAD_CAL						= 12,
		    RAD_CONV_SLEEP				= 14,
		    RAD_CAL_SLEEP				= 16,

		    RAD							= 20,
		    RAD_SLEEP					= 22,
		    PROBE_TYPE					= 30,

		    /// <summary>
		    /// This pair and the four FLASH_ members are one apart instead.
		    /// </summary>
		    T_CONV_RADI					= 40, //40
		    AMBIENT_CONV_RAD			= 41,
		    T_RAD_CONV					= 50, //50

		    T_RAD						= 60, //60


		    FLASH_ADDR					= 100,
		    FLASH_PASS1					= 101,
		    FLASH_PASS2					= 102,
		    FLASH_IO					= 103,

		    FIRMWAREV					= 200,

		    INF_LOOP					= 54321,
		    RESCPU						= 65535
	  }
}
