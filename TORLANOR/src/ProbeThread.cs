/*
 * Drives one serial-attached temperature probe, of PT1000 or PTTP type, over Modbus RTU. The
 * worker loop in ci_thread schedules conversions, turns raw A-to-D counts into temperatures
 * through the probe's stored calibration, and raises update events through PalmProbe. The ci_
 * methods are called from other threads and take PalmProbe.LockCOMObject before they touch the
 * port or shared state; the worker takes the same lock around each probe exchange. A reading has
 * two phases: dse_RequestConvSetPending starts a conversion and sets a pending flag, and after a
 * short sleep the result is fetched, checked against a rolling conversion counter and converted.
 * pt1000_ReadProbesData must load the type, serial number and calibration before counts can be
 * converted, and on Windows CE a power-notification queue triggers probe restarts.
 */
using System;
using System.Text;
using System.Threading;
using TORLANOR.Serial;
using System.Runtime.InteropServices;



namespace TORLANOR
{
    #region Scan thread

    /// <summary>
    /// Holds all state for the probe on the COM port named by m_sComPort. Fields such as gCRC and
    /// the pending flags are plain fields, so callers serialise probe exchanges with
    /// PalmProbe.LockCOMObject.
    /// </summary>
    internal class ProbeThread
	{
        /// <summary>
        /// These coredll counter calls return zero when no high-resolution counter is available;
        /// the QueryPerformance wrappers below turn that zero into an exception.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "QueryPerformanceFrequency", SetLastError = true)]
        internal static extern int QueryPerformanceFrequencyCE(ref long lpFrequency);

        [DllImport("coredll.dll", EntryPoint = "QueryPerformanceCounter", SetLastError = true)]
        internal static extern int QueryPerformanceCounterCE(ref long lpPerformanceCount);

        /// <summary>
        /// P/Invoke declarations and data layouts for the CE message-queue and power-notification
        /// calls that the constructor sets up and ci_thread polls.
        /// </summary>
        internal class NativeMethods
        {
            #region Constants

            public const int WAIT_OBJECT_0 = 0x00000000;
            public const int EVENT_SET = 3;

            #endregion

            #region Flags

            [Flags()]
            public enum PowerEventType : int
            {
                PBT_TRANSITION = 0x01,
                PBT_RESUME = 0x02,
                PBT_POWERSTATUSCHANGE = 0x04,
                PBT_POWERINFOCHANGE = 0x08,
            }

            [Flags()]
            public enum PowerState : int
            {
                POWER_STATE_ON = 0x00010000,
                POWER_STATE_OFF = 0x00020000,
                POWER_STATE_CRITICAL = 0x00040000,
                POWER_STATE_BOOT = 0x00080000,
                POWER_STATE_IDLE = 0x00100000,
                POWER_STATE_SUSPEND = 0x00200000,
                POWER_STATE_RESET = 0x00800000,
            }

            #endregion

            /// <summary>
            /// Options passed to CreateMsgQueue; the queue holds up to 20 messages of at most 100
            /// bytes each.
            /// </summary>
            public class MSGQUEUEOPTIONS
            {
                public int dwSize;
                public int dwFlags;
                public int dwMaxMessages;
                public int cbMaxMessage;
                public int bReadAccess;

                public MSGQUEUEOPTIONS()
                {

                    if (TORLANOR.Serial.CommAPI.FullFramework == false)
                    {
                        // dwSize is filled only on the compact framework, which is the only case
                        // in which the constructor creates the queue.
                        dwSize = Marshal.SizeOf(typeof(MSGQUEUEOPTIONS));
                    }
                    dwFlags = 0; // Writeable by all processes.
                    dwMaxMessages = 20;
                    cbMaxMessage = 100;
                    bReadAccess = 1; // A read handle: ci_thread reads the power messages.
                }
            }

            /// <summary>
            /// Wraps a raw buffer filled by ReadMsgQueue and decodes it at fixed offsets: message
            /// type at byte 0, power-state flags at byte 4, payload length at byte 8 and the
            /// power-state payload from byte 12. A buffer left untouched by the read decodes as
            /// message 0, which matches none of the event bits.
            /// </summary>
            public class POWER_BROADCAST
            {
                byte[] m_data;

                public POWER_BROADCAST(int size)
                {
                    m_data = new byte[size];
                }

                public byte[] Data
                {
                    get
                    {
                        return m_data;
                    }
                }
                public PowerEventType Message
                {
                    get
                    {
                        return ((PowerEventType)BitConverter.ToInt32(m_data, 0));
                    }
                }


                public PowerState Flags
                {
                    get
                    {
                        return ((PowerState)BitConverter.ToInt32(m_data, sizeof(Int32)));
                    }
                }


                public Int32 Length
                {
                    get
                    {
                        return BitConverter.ToInt32(m_data, 2 * sizeof(Int32));
                    }
                }

                /// <summary>
                /// Copies Length bytes that follow the three header integers; Length is read
                /// straight from the buffer, so it must fit in the remaining bytes or BlockCopy
                /// throws.
                /// </summary>
                public byte[] SystemPowerState
                {
                    get
                    {
                        byte[] sps = new byte[Length];
                        Buffer.BlockCopy(m_data, 3 * sizeof(Int32), sps, 0, Length);
                        return sps;
                    }
                }
            }

            [DllImport("coredll")]
            public static extern IntPtr CreateMsgQueue(string Name, MSGQUEUEOPTIONS Options);

            [DllImport("coredll")]
            public static extern bool ReadMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, int cbBufferSize, out int lpNumberOfBytesRead, int dwTimeout, out int pdwFlags);

            [DllImport("coredll")]
            public static extern IntPtr CreateEvent(int dwReserved1, bool bManualReset, bool bInitialState, string Name);

            [DllImport("coredll")]
            public static extern bool EventModify(IntPtr hEvent, int func);

            [DllImport("coredll")]
            public static extern bool CloseHandle(IntPtr h);

            /// <summary>
            /// Asks the system to post the selected power events into the queue whose handle is
            /// passed.
            /// </summary>
            [DllImport("coredll")]
            public static extern IntPtr RequestPowerNotifications(IntPtr hMsgQ, PowerEventType Flags);

            [DllImport("coredll")] //Not currently used
            public static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);
        }

		/// <summary>
		/// initTime and initTickCount are captured together in the constructor; they anchor every
		/// conversion between GetTicks values and wall-clock DateTime values.
		/// </summary>
		private DateTime initTime;
		private Int64 initTickCount;

		#region Members
		
		#region Thread control flags

		/// <summary>
		/// quit is polled once per ci_thread loop; finished is set only after the loop has exited
		/// and released the queue and the port.
		/// </summary>
		public bool quit = false;
		public bool finished = false;

		#endregion

		#region Calibration Constants

		/// <summary>
		/// Sentinel meaning no valid reading. isNoReading tests for it with a 0.01 tolerance, and
		/// GenerateUpdateEvent and ci_GetReading report it while an error is set.
		/// </summary>
		private const double dNO_READING_YET = -5555.55;
		private const byte MAXBUFFERDATA = 64;
		/// <summary>
		/// Also used as both the receive and transmit buffer sizes passed to the Port constructor.
		/// </summary>
		private const Int32 MAXRXBUFFER = 255;
		private const byte MAXTXBUFFER = 88;
		private const Int32 MAXCONVBUFFER = 255;

		private const Int32 MB_FLASH_PASSWORD = 0x1234;
		private const Int32 MB_ERASE_PASSWORD = 0x5678;

		/* Error codes */
		private const Int32 READMODBUSERROR = 0x100;
		private const Int32 WRITEMODBUSERROR = 0x200;
		private const Int32 ASCIIREADFLASHERROR = 0x300;
		private const Int32 ASCIIWRITEFLASHERROR = 0x400;
		private const Int32 ASCIIERASEFLASHERROR = 0x500;

		private const Int32 FOUR_YEARS_AS_SECONDS = 126230400;

		private const byte DEG_K = 2;
		private const byte DEG_C = 1;
		private const byte DEG_F = 0;

		private const Byte UNITS_SECONDS = 0;
		// check temperature constants
		private const double dTEMP_OVERRUN = -2425.0;
		private const double dMIN_READING = -300.0;
		private const double dMAX_READING = 600.0;
		private const double dMIN_NO_READING = 5555.55;
		private const double dMAX_NO_READING = -5555.55;

		/// <summary>
		/// Offset between kelvin and degrees Celsius, subtracted in pt1000_HartSteinhart.
		/// </summary>
		private const double KELVINS = 273.15;

		private const Byte SERIALNUMBERSIZE = 16;

		/// <summary>
		/// Length of the AtoD history used for smoothing PT1000 counts.
		/// </summary>
		private const Byte MAXATODSAMPLES = 8;
		private const Int32 ATODCALINTERVAL = 60 * 60;

		private const byte MB_CONV = 0;
		private const byte MB_CONVCAL = 2;
		private const byte MB_CONVSLEEP = 4;
		private const byte MB_CONVCALSLEEP = 6;
		private const byte MB_CONV_DONTWAIT = 10;
		private const byte MB_CONVCAL_DONTWAIT = 12;
		private const byte MB_CONVSLEEP_DONTWAIT = 14;
		private const byte MB_CONVCALSLEEP_DONTWAIT = 16;
		private const byte MB_READ = 20;
		private const byte MB_READSLEEP = 22;
		private const byte MB_PROBETYPE = 30;
		private const byte MB_THERMCONV = 40;
		private const byte MB_INTERNALCONV = 41;
		private const byte MB_THERMCONV_DONTWAIT = 50;
		private const byte MB_THERM_READ = 60;

		private const byte MB_FLASHADDRESS = 100;
		private const byte MB_FLASHPASSWORD = 101;
		private const byte MB_FLASHERASE = 102;
		private const byte MB_FLASHDATA = 104;

		/// <summary>
		/// Limits used both to clamp dLastReading and to raise MaxError or MinError.
		/// </summary>
		private const double MAX_PT1000_TEMP = 250.0;
		private const double MIN_PT1000_TEMP = -200.0;
		private const double MAX_THERMISTOR_TEMP = 120.0;
		private const double MIN_THERMISTOR_TEMP = -40.0;


		/// <summary>
		/// A change of more than this many degrees from the baseline reading set after an A-to-D
		/// calibration makes dse_CalculateReading request a new calibration.
		/// </summary>
		private const byte MAX_CHANGE_BEFORE_ATOD_CAL = 25;
		private const byte MAXCALPOINTS = 6;

		/// <summary>
		/// Threshold for ambientCount. dse_RunAtReadingDue adds ten per update-interval second, so
		/// with a one-second interval an ambient read is scheduled every sixty passes.
		/// </summary>
		private const int TIME_FOR_AMBIENT_READ = 600;

		#endregion

		#region Probe communication

		private PalmProbeType ProbeType = PalmProbeType.Unknown;		// Unknown, PT1000 or PTTP

		/// <summary>
		/// Total resistance at each calibration point, in the same order as the points, filled by
		/// pt1000_ReadCalibrationData and used as the resistance axis of the interpolation.
		/// </summary>
		private double[] calTotRes = new double[MAXCALPOINTS];

		/// <summary>
		/// Running Modbus CRC shared by comms_ResetCRC, comms_Crc16 and comms_CalcCRC; its value is
		/// meaningful only right after comms_CalcCRC.
		/// </summary>
		private UInt16 gCRC;

		/// <summary>
		/// PT1000 count history with the newest at index 0; a zero marks an empty slot, which
		/// dse_CalculateReading fills from its newer neighbour.
		/// </summary>
		private uint[] AtoD = new uint[MAXATODSAMPLES];

		private Serial.Port m_CommPort;
		public string m_sComPort;
		/// <summary>
		/// True only between a successful comms_OpenSerialPort and a forced comms_CloseSerialPort.
		/// </summary>
		private bool SerialPortOpen = false;





		#endregion


		#region Probe information

		/// <summary>
		/// Final bracket left by pt1000_Bisection; pt1000_HartSteinhartInverse passes it to
		/// pt1000_Secant as the two starting points.
		/// </summary>
		private double gXhi;
		private double gXlo;

		/// <summary>
		/// gPT is filled and checked by pt1000_ReadCalibrationData; PT is assigned from it only
		/// after verification succeeds and is what the reading calculations use.
		/// </summary>
		CalDataType PT = new CalDataType();
		CalDataType gPT = new CalDataType();

		// Updated by probe
		private ProbeError Error;
		/// <summary>
		/// SetError moves the previous Error into LastError, which IsFirstTimeReadError compares
		/// against.
		/// </summary>
		private ProbeError LastError;
		private UInt16 ambientCount = TIME_FOR_AMBIENT_READ;			// 10 minutes = 10 * 60 = 600
		/// <summary>
		/// Starts at 20, the ambient at which pt1000_GetAmbientCorrection returns zero, until a
		/// real ambient read replaces it.
		/// </summary>
		private double ambientTemp = 20.0;
		/// <summary>
		/// Resistance in parallel with the PT1000 sensor. Calibration resistances include it, and
		/// readings have it removed with pt1000_InvParallelRes.
		/// </summary>
		private double ImpedancePT1K = 6.5e6;
		private string SerialNumber;		// 16 chars
		private Int16 CalYear;
		private byte CalMonth;
		private byte CalDay;
		/// <summary>
		/// Local copy of the probe's rolling conversion counter, kept between 128 and 255 by
		/// pt1000_RequestConversion and checked in dse_CalculateReading.
		/// </summary>
		private byte ConversionCounter;

		// Controls
		private Byte ScheduleEventsCount = 0;

		#endregion


		#region Read control
		
		// Settable via set props
		private int sUpdateInterval = 1;	// User notes 1 second by default

		/// <summary>
		/// Starts true, so no reading is taken until ci_Start clears it.
		/// </summary>
		private bool bInhibitReading = true;

		/// <summary>
		/// Two-phase conversion state: set by dse_RequestConvSetPending and cleared when the result
		/// or the calibration conversion is collected.
		/// </summary>
		private bool bReadingPending = false;
		private bool bCalibrationPending = false;
		/// <summary>
		/// bJustCalibrated makes the next PT1000 reading become the drift baseline instead of being
		/// compared with it.
		/// </summary>
		private bool bJustCalibrated = false;
		private bool bRequestCalibration = true;			// TRUE at power up

		/// <summary>
		/// Wall-clock time of the last successful reading, returned by ci_GetSampleTime.
		/// </summary>
		private System.DateTime dtSampleTime;

		private double dLastReading = dNO_READING_YET;
		/// <summary>
		/// Drift baseline: a reading that moves more than MAX_CHANGE_BEFORE_ATOD_CAL from it sets
		/// bRequestCalibration.
		/// </summary>
		private double dLastReadingWithAtoDCal;
		private Int64 lastScheduleEventTime;
		/// <summary>
		/// Next due time in GetTicks units; zero means not yet scheduled, and the first
		/// dse_RunAtReadingDue pass only sets it to now.
		/// </summary>
		private Int64 dtNextSampleTime = 0;
		/// <summary>
		/// Grows on every scheduling pass and is cleared by StartProbeAgain or the full rescan
		/// branch; above 8 a range or sensor error triggers a restart, and at 50 the port is reset.
		/// </summary>
		private Int64 ErrorCount = 0;

		#endregion

		#endregion

        /// <summary>
        /// Handle of the power-notification queue, or IntPtr.Zero off the compact framework or when
        /// the native calls are missing; ci_thread polls it only when it is non-zero and closes it
        /// on exit.
        /// </summary>
        private IntPtr m_hQueue; // Power queue

        /// <summary>
        /// Sets reading state to its power-up values. On the compact framework it creates a named
        /// queue and subscribes it to transition, resume and status-change events; a
        /// MissingMethodException from the native calls leaves the queue at zero, so the worker
        /// then runs without power handling.
        /// </summary>
        public ProbeThread()
		{
            
			dse_DoAmbient_and_return = false;
			initTickCount = GetTicks();
			initTime = DateTime.Now;

			dLastReading = dNO_READING_YET;
			bRequestCalibration = true;
			ProbeType = PalmProbeType.Unknown;

			ImpedancePT1K = 6.5e6;
			ambientCount = TIME_FOR_AMBIENT_READ;
			ambientTemp = 20.0;
			sUpdateInterval = 1;
			bInhibitReading = true;

            if (CommAPI.FullFramework == false)
            {
                try
                {
                    m_hQueue = NativeMethods.CreateMsgQueue("PALMPROBE_LIB_QUEUE", new NativeMethods.MSGQUEUEOPTIONS());
                    NativeMethods.RequestPowerNotifications(m_hQueue, NativeMethods.PowerEventType.PBT_TRANSITION | NativeMethods.PowerEventType.PBT_RESUME | NativeMethods.PowerEventType.PBT_POWERSTATUSCHANGE);
                }
                catch (MissingMethodException)
                {
                    m_hQueue = IntPtr.Zero;
                }
            }
            else
            {
                m_hQueue = IntPtr.Zero;
            }
		}

		/// <summary>
		/// Second phase of a normal reading. Success clears the error and stamps dtSampleTime;
		/// failure keeps the error that dse_CalculateReading set. Subscribers get an update either
		/// way, carrying the sentinel while an error is set.
		/// </summary>
		public void dse_GetReadingConversionResult()
		{

			if (dse_CalculateReading())
			{
				SetError(ProbeError.NoError);
				dtSampleTime = DateTime.Now;
				GenerateUpdateEvent();
			}
			else
			{
				GenerateUpdateEvent();
			}
		}

		/// <summary>
		/// Collects a finished calibration conversion, then performs one full request and fetch
		/// cycle and issues a second request, so the next pending result comes from a conversion
		/// made after the calibration. Each step is a probe round trip; any failure records
		/// ReadError with both pending flags already cleared, so the next scheduled pass starts
		/// over.
		/// </summary>
		public void dse_ReadDoneCalibration()
		{
			UInt32 ui32Tmp = 0;

			bCalibrationPending = false;
			bReadingPending = false;

			if (!pt1000_GetConversion(ref ui32Tmp))
			{
				SetError(ProbeError.ReadError);
				return;
			}

			if (!pt1000_RequestConversion(false, ref ui32Tmp))
			{
				SetError(ProbeError.ReadError);
				return;
			}
			if (!pt1000_GetConversion(ref ui32Tmp))
			{
				SetError(ProbeError.ReadError);
				return;
			}
			if (!pt1000_RequestConversion(false, ref ui32Tmp))
			{
				SetError(ProbeError.ReadError);
				return;
			}
			// Only now is a normal result awaited, and the last reading becomes the drift
			// baseline.
			bReadingPending = true;
			dLastReadingWithAtoDCal = dLastReading;
		}

		/// <summary>
		/// Called once per ci_thread loop. It advances dtNextSampleTime by one interval, bumps the
		/// ambient and error counters and restarts the probe after range or sensor errors. It then
		/// either takes a two-phase reading with short sleeps, or, after enough error passes,
		/// resets and rescans the probe. A pass flagged for an ambient read does only that.
		/// </summary>
		public void dse_RunAtReadingDue()
		{
			ProbeError ErrorTmp;
			Int64 time_now;
			bool bSuccess;

			// The pass before moved the schedule half a second earlier and set this flag. This
			// pass reads the ambient temperature and adds the half second back (5 * 1000000 ticks
			// of 100 ns), restoring the normal cadence.
			if (dse_DoAmbient_and_return)
			{
				lock (PalmProbe.LockCOMObject)
				{
					pt1000_GetAmbientTemp();
				}
				dtNextSampleTime += 5 * 1000000;
				dse_DoAmbient_and_return = false;
				return;
			}

			// It is time to get a new reading
			time_now = GetTicks();

			// 1000 * 10000 ticks is one second, so the schedule advances by sUpdateInterval
			// seconds.
			if (dtNextSampleTime != 0)
			{
				dtNextSampleTime += sUpdateInterval * 1000 * 10000;
			}
			else
			{
				dtNextSampleTime = time_now;
				return;
			}

			if (bInhibitReading)
			{
				return;
			}

			// The ambient is checked every TIME_FOR_AMBIENT_READ minutes
			if (ambientCount == UInt16.MaxValue)
				ambientCount = 0;
			else
				ambientCount += (System.UInt16)(sUpdateInterval * 10);


			// ErrorCount wraps at UInt16.MaxValue like ambientCount. With a one-second interval it
			// gains ten per pass, so it exceeds 8 after one pass and reaches 50 after five passes
			// without a reset.
			if (ErrorCount == UInt16.MaxValue)
				ErrorCount = 0;
			else
				ErrorCount += sUpdateInterval * 10;

			// The error is sampled before any restart below, so the branch choice uses the state
			// this pass started with.
			ErrorTmp = Error;

			// Something has gone wrong with the probe
			if (ErrorCount > 8)
			{
				// Only range and sensor errors trigger a restart; StartProbeAgain clears Error and
				// ErrorCount.
				if (Error == ProbeError.MaxError ||
					Error == ProbeError.MinError ||
					Error == ProbeError.SensorError)
				{
					lock (PalmProbe.LockCOMObject)
					{
						StartProbeAgain();
					}
				}
			}

			// With a one-second interval, ambientCount starts at 600 and becomes 610, and 610 + 10
			// > 600 schedules an ambient read. pt1000_GetAmbientTemp then resets it to 0, and the
			// next one comes when it reaches 600 again, sixty passes later.
			if ((ambientCount + sUpdateInterval * 10 /*10s updates*/) > TIME_FOR_AMBIENT_READ)
			{
				dtNextSampleTime -= (5 * 1000000); // get'n an ambient reading 
				dse_DoAmbient_and_return = true;
			}

			// If error, reset the probe periodically
			if ((ErrorTmp != ProbeError.ProbeTypeError) && (ErrorTmp != ProbeError.CalDataError))
			{
				// Normal path, taken with no error or when a read error has just appeared, which
				// gives one retry before the reset branch further down is used.
				if (ErrorTmp == ProbeError.NoError || IsFirstTimeReadError() == true)
				{
					bSuccess = false;
					lock (PalmProbe.LockCOMObject)
					{
						// Should not succeed in this attempt
						bSuccess = dse_RequestConvSetPending();
					}
					if (bSuccess == false)
					{
						SetError(ProbeError.ReadError);
						GenerateUpdateEvent();
					}

					// A calibration conversion gets 200 ms before dse_ReadDoneCalibration collects
					// it; that call can set bReadingPending, so the reading check below may run in
					// the same pass.
					if (bCalibrationPending)
					{
						// Wait
						Thread.Sleep(200);
						lock (PalmProbe.LockCOMObject)
						{
							dse_ReadDoneCalibration();
						}
					}

					if (bReadingPending == true)
					{
						// Wait
						Thread.Sleep(100);
						lock (PalmProbe.LockCOMObject)
						{
							dse_GetReadingConversionResult();
						}
						if (bRequestCalibration)
						{
							// The reading just computed requested a calibration, so the next pass
							// comes a quarter second sooner to run it.
							dtNextSampleTime -= (Int64)(1000 * 10000 * 0.25);
						}
					}
					return;
				}
			}
			// Reached after ErrorCount has built up under a persistent error, or under a type or
			// calibration-data error. The probe is reset, the port force-closed and reopened, and
			// the probe data read again. After a type or calibration error the calibration is
			// always reloaded; otherwise only when the scan reports a change.
			if (ErrorCount >= 50)
			{
				ErrorCount = 0;
				comms_ResetProbe();
				comms_CloseSerialPort(true);
				comms_OpenSerialPort();
				bool bFullScan = false;
				lock (PalmProbe.LockCOMObject)
				{
					bFullScan = pt1000_ReadProbesData(false, ((ErrorTmp != ProbeError.CalDataError) && (ErrorTmp != ProbeError.ProbeTypeError)));
				}
				if (bFullScan == false)
				{
					GenerateUpdateEvent();
					return;
				}

				SetError(ProbeError.NoError);
				// The rescan has already set the probe up, so this conversion is a normal one
				// rather than a calibration.
				bRequestCalibration = false;
				lock (PalmProbe.LockCOMObject)
				{
					bSuccess = dse_RequestConvSetPending();
				}
				if (bSuccess == false)
				{
					SetError(ProbeError.ReadError);
					GenerateUpdateEvent();
				}

				if (bCalibrationPending)
				{
					// Wait
					Thread.Sleep(200);
					lock (PalmProbe.LockCOMObject)
					{
						dse_ReadDoneCalibration();
					}
				}
				if (bReadingPending == true)
				{
					// Wait
					Thread.Sleep(100);
					lock (PalmProbe.LockCOMObject)
					{
						dse_GetReadingConversionResult();
					}
				}
			}
		}

		/// <summary>
		/// Per-tick scheduler: each call bumps ScheduleEventsCount, ambientCount and ErrorCount by
		/// one and runs the same two-phase reading as dse_RunAtReadingDue, but without sleeps or
		/// the COM lock; a requested conversion is collected on a later call.
		/// </summary>
		public void dse_DoScheduledEvents()
		{
			ProbeError ErrorTmp;
			Int64 time_now;
			bool bSuccess;

			time_now = GetTicks();

			if (dtNextSampleTime == 0)
			{
				dtNextSampleTime = time_now;
			}

			if (ScheduleEventsCount == Byte.MaxValue)
				ScheduleEventsCount = 0;
			else
				ScheduleEventsCount++;

			// The ambient is checked every TIME_FOR_AMBIENT_READ minutes
			if (ambientCount == UInt16.MaxValue)
				ambientCount = 0;
			else
				ambientCount ++;


			if (ErrorCount == UInt16.MaxValue)
				ErrorCount = 0;
			else
				ErrorCount ++;
			
			bool bTimeToGetSample = (time_now >= dtNextSampleTime);


            // Handle Massive System time re set after e.g. flight time
            if (time_now < lastScheduleEventTime)
            {
                // If the clock has gone backwards, the schedule could sit far in the future, so it
                // is rebuilt one interval from now.
                dtNextSampleTime = time_now + sUpdateInterval * 1000 * 10000;
            }
            lastScheduleEventTime = time_now;


			// Something has gone wrong with the probe
			if (ErrorCount > 8)
			{
				if (Error == ProbeError.MaxError ||
					Error == ProbeError.MinError ||
					Error == ProbeError.SensorError)
				{
					StartProbeAgain();
				}
			}

			// A new conversion is requested only when one is due and nothing is in flight;
			// otherwise the else branch collects pending results.
			if (bTimeToGetSample && (bCalibrationPending == false) && (bReadingPending == false))
			{
				dtNextSampleTime += sUpdateInterval * 1000 * 10000;

				if (bInhibitReading)
				{
					return;
				}
				ScheduleEventsCount = 0;

				ErrorTmp = Error;

				// A pass without a read, calibration or type error starts the count over, so the
				// reset branch below needs fifty calls in a row with such an error.
				if (!IsError(ErrorTmp))
				{
					ErrorCount = 0;
				}

				// It is time to get a new reading

				// Check ambient temp every TIME_FOR_AMBIENT_READ minutes
				if (ambientCount >= TIME_FOR_AMBIENT_READ)
				{
					pt1000_GetAmbientTemp();
				}

				// If error, reset the probe periodically
				if ((ErrorTmp != ProbeError.ProbeTypeError) && (ErrorTmp != ProbeError.CalDataError))
				{
					if (ErrorTmp == ProbeError.NoError || IsFirstTimeReadError() == true)
					{
						// Should not succeed in this attempt, try next
						bSuccess = dse_RequestConvSetPending();
						if (bSuccess == false)
						{
							SetError(ProbeError.ReadError);
							GenerateUpdateEvent();
						}
						return;
					}
				}

				if (ErrorCount >= 50)
				{
					ErrorCount = 0;
					comms_ResetProbe();
					comms_CloseSerialPort(true);
					comms_OpenSerialPort();
					if (!pt1000_ReadProbesData(
						false,		// ref result
						((ErrorTmp != ProbeError.CalDataError) && (ErrorTmp != ProbeError.ProbeTypeError))		// ignore if same cal data
						)
						)
					{
						GenerateUpdateEvent();
						return;
					}

					SetError(ProbeError.NoError);

					bRequestCalibration = false;
					bSuccess = dse_RequestConvSetPending();
					if (bSuccess == false)
					{
						SetError(ProbeError.ReadError);
						GenerateUpdateEvent();
					}
				}
				return;
			}
			else
			{
				if (bCalibrationPending)
				{
					// ScheduleEventsCount was zeroed when the conversion was requested, so the
					// calibration result is collected on the second call after that.
					if (ScheduleEventsCount == 2)	// Check after two seconds
					{
						dse_ReadDoneCalibration();
					}
					return;
				}

				// Reading pending
				if (bReadingPending == true)
				{
					bReadingPending = false;
					dse_GetReadingConversionResult();
				}
			}
		}

		/// <summary>
		/// Worker thread body. Each loop polls the power queue without waiting, runs one
		/// dse_RunAtReadingDue pass, then sleeps until dtNextSampleTime. On quit it closes the
		/// queue handle and the port, and sets finished last.
		/// </summary>
		public void ci_thread()
		{
			Thread.CurrentThread.Name = "Comms Thread for " + m_sComPort;



			while (quit == false)
			{
				Int64 baseTime;
				baseTime = GetTicks();
 
                if (m_hQueue != IntPtr.Zero)
                {
                    NativeMethods.POWER_BROADCAST pb = new NativeMethods.POWER_BROADCAST(1024);

                    int size = 0;
                    int flags = 0;
                    // A timeout of 0 makes the read return at once; when no message is waiting,
                    // the fresh buffer stays zero and neither flag test below matches.
                    NativeMethods.ReadMsgQueue(m_hQueue, pb.Data, pb.Data.Length, out size, 0, out flags);

                    if ((pb.Message & NativeMethods.PowerEventType.PBT_TRANSITION) == NativeMethods.PowerEventType.PBT_TRANSITION)
                    {
                        // A transition whose flags include POWER_STATE_ON restarts the probe: the
                        // port is force-closed, the probe reset and the error state cleared.
                        if ((pb.Flags & NativeMethods.PowerState.POWER_STATE_ON) == NativeMethods.PowerState.POWER_STATE_ON)
                        {
                            lock (Thread.CurrentThread)
                            {
                                StartProbeAgain();
                            }
                        }
                    }

                    pb = null;
                }

                dse_RunAtReadingDue();


                baseTime = GetTicks();

                // If the schedule lags the current time by more than sUpdateInterval * 1000 * 10
                // ticks, it is moved to now, so the loop does not run a burst of catch-up passes.
                if (dtNextSampleTime < (baseTime - sUpdateInterval * 1000 * 10))
                {
                    dtNextSampleTime = baseTime;
                }
                


                if (baseTime < dtNextSampleTime)
                {

                    TimeSpan waitTime = new TimeSpan(dtNextSampleTime - baseTime);

                    // Prevent grossly wrong clock change
                    if (waitTime.TotalSeconds > 3 * (double)sUpdateInterval)
                    {
                        // Example with a one-second interval: a computed wait of 5 s is over 3 s,
                        // so the thread sleeps 1 s and the schedule is set from the current time.
                        waitTime = new TimeSpan(0, 0, sUpdateInterval);
                        dtNextSampleTime = baseTime + sUpdateInterval * 1000 * 10;
                    }

                    // Example: with a one-second interval and 6,000,000 ticks left, the thread
                    // sleeps 600 ms.
                    Thread.Sleep(Convert.ToInt32(waitTime.TotalMilliseconds));


                }
            } // while not quit


            if (m_hQueue != (IntPtr)0)
            {
                NativeMethods.CloseHandle(m_hQueue);
                m_hQueue = (IntPtr)0;
            }
            try
            {
                // The port object exists only after comms_OpenSerialPort has run, so a thread that
                // never opened it finds it null, and that exception is ignored.
                m_CommPort.Close();
            }
            catch (NullReferenceException)
            {
            }
            finished = true;
		}

        #region Access methods for scan thread

        /* Access functions for MyThread */
        public PPRetType ci_GetProbeInfo(out ProbeInfoType Result)
        {
            PPRetType retVal = PPRetType.NoError;

            // Result is created before the lock, so the out parameter is assigned on every path.
            Result = new ProbeInfoType();


            lock (PalmProbe.LockCOMObject)
            {
                retVal = do_GetProbeInfo(ref Result);
            }
            return retVal;
        }


        /// <summary>
        /// Rescans the probe and refuses anything but PT1000 or PTTP. It then builds a type label,
        /// appends the firmware version when that read succeeds, and copies the serial number and
        /// calibration date gathered by the scan.
        /// </summary>
        public PPRetType do_GetProbeInfo(ref ProbeInfoType result)
        {
            string vstr;
            byte[] vsn = new byte[5];
            if (pt1000_ReadProbesData(false, false) == false)
            {
                return PPRetType.NoProbe;
            }

            if ((ProbeType != PalmProbeType.PT1000) && (ProbeType != PalmProbeType.PTTP))
            {
                return (PPRetType.NoProbe);
            }

            if (ProbeType == PalmProbeType.PT1000)
            {
                result.ProbeType = "PT1000  ";
            }
            else if (ProbeType == PalmProbeType.PTTP)
            {
                result.ProbeType = "Thermistor ";
            }

            if (comms_OpenSerialPort() == true)
            {
                // Read version
                if (comms_ReadModbus(1, PModBusAddr.FIRMWAREV, 2, ref vsn, 1))
                {
                    Int32 iTmp;
                    // The firmware word packs three version bytes: for iTmp = 0x00010203 the
                    // appended text is V1.2.3.
                    iTmp = BitConverter.ToInt32(vsn, 0);

                    vstr = "V";
                    vstr += (byte)((iTmp & 0x00FF0000) >> 16);
                    vstr += ".";
                    vstr += (byte)((iTmp & 0x0000FF00) >> 8);
                    vstr += ".";
                    vstr += (byte)((iTmp & 0x000000FF));
                    result.ProbeType += vstr;
                }
                comms_CloseSerialPort(false);
            }

            result.SerialNo = SerialNumber;
            result.CalMonth = CalMonth;
            result.CalDay = CalDay;
            result.CalYear = CalYear;

            // The serial number is built from raw flash bytes, so NUL characters become spaces
            // before the strings are returned.
            result.SerialNo = result.SerialNo.Replace('\0', ' ');
            result.ProbeType = result.ProbeType.Replace('\0', ' ');

            return (PPRetType.NoError);
        }


        /// <summary>
        /// Sets the flag whether or not the monitor on this instance is free, so the call never
        /// blocks; the worker reads the flag on its next pass.
        /// </summary>
        public PPRetType ci_InhibitReadings(bool inhibit)
            {
            if (Monitor.TryEnter(this))
                {
                    bInhibitReading = inhibit;
                    Monitor.Exit(this);
                }
            else
                {
                    bInhibitReading = inhibit;
                }
            return PPRetType.NoError;

            }

        /// <summary>
        /// Clears the inhibit flag after one probe scan whether or not the scan succeeded; a failed
        /// scan leaves ReadError set for the worker to handle.
        /// </summary>
        public PPRetType ci_Start()
        {


            lock (PalmProbe.LockCOMObject)
            {
                if (pt1000_ReadProbesData(false, false) == false)
                {
                    ci_InhibitReadings(false);
                }
                ci_InhibitReadings(false);

            }

            return PPRetType.NoError;
        }

        public PPRetType ci_End()
        {
            lock (PalmProbe.LockCOMObject)
            {
                ci_InhibitReadings(true);
            }

            return PPRetType.NoError;
        }

        public PPRetType ci_GetReading(out double result)
        {
            PPRetType retVal;
            lock (PalmProbe.LockCOMObject)
            {
                // Range errors still return the clamped last reading, so callers see the limit
                // value; every other error returns the sentinel with NoProbe.
                if ((Error == ProbeError.NoError)||(Error == ProbeError.MaxError) || (Error == ProbeError.MinError))
                {
                    result = dLastReading;
                    retVal = PPRetType.NoError;
                }
                else
                {
                    result = dNO_READING_YET;
                    retVal = TORLANOR.PPRetType.NoProbe;
                }
            }
            return retVal;
        }

        public PPRetType ci_SetUpdateInterval(Int32 seconds)
        {
            // Nothing to do!
            if (sUpdateInterval == seconds)
                return (PPRetType.NoError);

            // The worker reads the interval each time it advances dtNextSampleTime, so a change
            // takes effect on its next pass.
            lock (PalmProbe.LockCOMObject)
            {
                sUpdateInterval = seconds;
            }

            return (PPRetType.NoError);
        }

        /* Functions for user hooked interface */


        public PPRetType ci_GetProbeVersionNumber(ref string vnstring)
        {
            Int32 ProbeVersion;
            byte[] ver = new byte[5];
            int major;
            int minor;
            int build;
            lock (PalmProbe.LockCOMObject)
            {
                ver = new byte[5];
                comms_OpenSerialPort();
                // Three tries are allowed here, and comms_ReadModbus leaves the bytes in
                // little-endian order. Example: 0x00020A03 gives major 2, minor 10 and build 3,
                // which is formatted as 2.10.3.
                if (comms_ReadModbus(1, PModBusAddr.FIRMWAREV, 2, ref ver, 3))
                {
                    ProbeVersion = BitConverter.ToInt32(ver, 0);
                    comms_CloseSerialPort(false);

                    major = (ProbeVersion & 0x00FF0000) >> 16;
                    minor = (ProbeVersion & 0x0000FF00) >> 8;
                    build = ProbeVersion & 0x000000FF;

                    vnstring = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}.{2}",
                        major.ToString(System.Globalization.CultureInfo.CurrentCulture),
                        minor.ToString(System.Globalization.CultureInfo.CurrentCulture),
                        build.ToString(System.Globalization.CultureInfo.CurrentCulture));

                    return PPRetType.NoError;
                }
                comms_CloseSerialPort(false);
                vnstring = "unknown";

            }

            return (PPRetType.NoProbe);
        }

        public PPRetType ci_GetVersionNumber(out string vnstring)
        {
            lock (PalmProbe.LockCOMObject)
            {
                vnstring = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}.{2}",
                    GetType().Assembly.GetName().Version.Major,
                    GetType().Assembly.GetName().Version.Minor,
                    GetType().Assembly.GetName().Version.Build);
            }
            return (PPRetType.NoError);
        }

        public PPRetType ci_GetProbeType(out PalmProbeType probeType)
        {
            PPRetType retVal;
            lock (PalmProbe.LockCOMObject)
            {
                // The port is opened only if needed. comms_CloseSerialPort(false) afterwards just
                // returns true, so the port stays open after this call.
                if (!comms_IsPortOpen())
                {
                    comms_OpenSerialPort();
                }

                if (pt1000_ScanProbeType(out probeType))
                {
                    retVal = PPRetType.NoError;
                }
                else
                {
                    retVal = PPRetType.NoProbe;
                    probeType = PalmProbeType.Unknown;
                }

                if (comms_IsPortOpen())
                {
                    comms_CloseSerialPort(false);
                }
            }

            return retVal;
        }

        public PPRetType ci_ResetProbe(ref bool rbResult)
        {
            PPRetType retVal;
            lock (PalmProbe.LockCOMObject)
            {
                // rbResult reports whether the reset ran; the method's own result is NoError
                // either way.
                if (comms_ResetProbe() == true)
                {
                    rbResult = true;
                }
                else
                {
                    rbResult = false;
                }
                retVal = PPRetType.NoError;
            }
            return retVal;
        }

        /// <summary>
        /// Reads Error without blocking, like ci_InhibitReadings; only NoError maps to NoError, and
        /// every other probe error maps to NoProbe.
        /// </summary>
        public PPRetType ci_GetExtendedError(ref ProbeError error)
        {
            if (Monitor.TryEnter(this))
                {
                    error = Error;
                    Monitor.Exit(this);
                }
                else
                {
                    error = Error;
                }

            if (error == ProbeError.NoError)
                {
                    return PPRetType.NoError;
                }
            else
                {
                
                return PPRetType.NoProbe;
                }
        }

        public PPRetType ci_IsPortOpen(ref bool rbResult)
        {
            lock (PalmProbe.LockCOMObject)
            {
                rbResult = comms_IsPortOpen();
            }
            return PPRetType.NoError;
        }


        public PPRetType ci_OpenSerialPort(out bool rbResult)
        {
            lock (PalmProbe.LockCOMObject)
            {
                rbResult = comms_OpenSerialPort();
            }
            return (PPRetType.NoError);
        }

        public PPRetType ci_CloseSerialPort()
        {
            lock (PalmProbe.LockCOMObject)
            {
                comms_CloseSerialPort(false);
            }

            return PPRetType.NoError;
        }

        public PPRetType ci_ReadModbus(ref bool rbResult, byte ID, Int16 Addr, Int16 Regs, ref byte[] pC, Int16 retries)
        {
            PPRetType vRetVal;
            lock (PalmProbe.LockCOMObject)
            {
            // Raw Modbus access for callers: Addr is cast straight to PModBusAddr, and pC must
            // hold at least Regs * 2 bytes.
            if (comms_ReadModbus(ID, (PModBusAddr)Addr, Regs, ref pC, retries))
            {
                rbResult = true;
                vRetVal = PPRetType.NoError;
            }
            else
            {
                rbResult = false;
                vRetVal = PPRetType.NoProbe;
            }
        }

            return vRetVal;
        }

        public PPRetType ci_WriteModbus(ref bool rbResult, byte ID, Int16 Addr, Int16 Regs, ref byte[] pC, Int16 retries)
            {
            PPRetType vRetVal;
            lock (PalmProbe.LockCOMObject)
        {
            if (comms_WriteModbus(ID, (PModBusAddr)Addr, Regs, ref pC, retries))
            {
                rbResult = true;
                vRetVal = PPRetType.NoError;
            }
            else
            {
                rbResult = false;
                vRetVal = PPRetType.NoProbe;
            }
        }
            return vRetVal;
            }

        public PPRetType ci_GetSampleTime(out DateTime result)
        {
            result = DateTime.Now;

            lock (PalmProbe.LockCOMObject)
            {
                result = dtSampleTime;
            }
            return PPRetType.NoError;
        }

        public PPRetType ci_GetNextSampleTime(out DateTime result)
        {
            lock (PalmProbe.LockCOMObject)
            {
                // Converts the tick schedule to wall-clock time. Example: initTickCount 50,000,000
                // and dtNextSampleTime 80,000,000 give initTime plus 3 seconds.
                result = initTime.AddTicks(dtNextSampleTime - initTickCount);
            }
            return PPRetType.NoError;

        }

        public PPRetType ci_SetNextSampleTime(DateTime nextSampleTime)
        {
            lock (PalmProbe.LockCOMObject)
            {
                // Inverse of ci_GetNextSampleTime; a time before initTime gives a value below
                // initTickCount, which the worker treats as overdue and moves to now.
                dtNextSampleTime = initTickCount + (nextSampleTime.Ticks - initTime.Ticks);
            }
            return (PPRetType.NoError);

        }

        public PPRetType ci_ReadProbesData(ref bool result)
        {
            lock (PalmProbe.LockCOMObject)
            {
                result = pt1000_ReadProbesData(false, false);
            }
            return PPRetType.NoError;
        }

        public PPRetType ci_ReturnProbeType(out PalmProbeType result)
        {
            

            // Reads the type without blocking, like ci_GetExtendedError.
            if (Monitor.TryEnter(this))
            {
                result = this.ProbeType;
                Monitor.Exit(this);
            }
            else
            {
                result = this.ProbeType;
            }
            return (PPRetType.NoError);
        }

        #endregion

        public bool comms_IsPortOpen()
		{
			return (SerialPortOpen);
		}

		/// <summary>
		/// Returns at once if the port is already open. Otherwise it creates the port at 9600 baud
		/// with 8 data bits, no parity and two stop bits, turns handshaking and XON/XOFF off,
		/// drives DTR and RTS on, then sets timeouts. SerialPortOpen becomes true only after all of
		/// these steps succeed.
		/// </summary>
		public bool comms_OpenSerialPort()
		{
			DetailedPortSettings myPortDetailedSettings = new DetailedPortSettings();

			if (comms_IsPortOpen())
			{
				return true;
			}

            myPortDetailedSettings.DSRSensitive = false;
            myPortDetailedSettings.OutCTS = false;
            myPortDetailedSettings.OutDSR = false;
            myPortDetailedSettings.OutX = false;
            myPortDetailedSettings.InX = false;
            myPortDetailedSettings.DiscardNulls = false;
            myPortDetailedSettings.DTRControl = DTRControlFlows.enable;
            myPortDetailedSettings.RTSControl = RTSControlFlows.enable;
            myPortDetailedSettings.TxContinueOnXOff = false;
            myPortDetailedSettings.ErrorChar = '\0';
            myPortDetailedSettings.AbortOnError = false;
			myPortDetailedSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
			myPortDetailedSettings.BasicSettings.ByteSize = 8;
			myPortDetailedSettings.BasicSettings.StopBits = StopBits.two;
			myPortDetailedSettings.BasicSettings.Parity = Parity.none;

            try
            {
                m_CommPort = new Port(m_sComPort, myPortDetailedSettings, MAXRXBUFFER, MAXRXBUFFER);
                if (m_CommPort.Open() == false)
                {
                    return (false);
                }

                m_CommPort.RThreshold = 1;
                m_CommPort.SThreshold = 1;

            }
            catch (CommPortException)
            {
				return false;
            }
			CommTimeouts myCommTimeouts = new CommTimeouts();

			// Read timeouts in milliseconds: 100 between bytes, and 1000 plus 1 per requested byte
			// in total, so a 9-byte reply may take up to 1009 ms. Zero write values disable write
			// timeouts.
			myCommTimeouts.ReadIntervalTimeout			= 100;
			myCommTimeouts.ReadTotalTimeoutMultiplier	=   1;
			myCommTimeouts.ReadTotalTimeoutConstant		=1000;
			myCommTimeouts.WriteTotalTimeoutMultiplier	=   0;
			myCommTimeouts.WriteTotalTimeoutConstant	=   0;
			CommAPI.SetCommTimeouts(m_CommPort.hPort, myCommTimeouts);

			SerialPortOpen = true;

			return true;

		}

		/// <summary>
		/// Only a forced call closes the port and clears SerialPortOpen. With force false it just
		/// returns true, so the non-forced calls elsewhere leave the port open between exchanges.
		/// </summary>
		public bool comms_CloseSerialPort(bool force)
		{
			if (force && m_CommPort.IsOpen)
			{
				m_CommPort.Close();
				SerialPortOpen = false;
			}
			return true;
		}

		/// <summary>
		/// Modbus function 3 (read holding registers) sent to device ID, tried up to retries times.
		/// A reply counts only if it echoes ID and function, its byte count equals Regs * 2 and its
		/// CRC matches; its data bytes are then copied into pC in reverse order. pC must hold Regs
		/// * 2 bytes. If every try fails it returns false and leaves pC untouched.
		/// </summary>
		public bool comms_ReadModbus(byte ID, PModBusAddr Addr, Int16 Regs, ref byte[] pC, Int16 retries)
		{
            byte rByteCount = 0;
            Int64 i;
            int j = 0;
            byte[] tByte = new byte[MAXTXBUFFER];


            byte[] rByte = new byte[MAXRXBUFFER];

			// Reply layout: ID, function, byte count, Regs * 2 data bytes, then two CRC bytes.
			rByte = new byte[2 + 1 + Regs * 2 + 2];


			while (retries > 0)
			{
				tByte = new byte[8];

				retries--;

				tByte[0] = ID;
				tByte[1] = 3;
				// Address and register count are sent high byte first, as Modbus frames require.
				tByte[2] = (byte)((Int16)Addr >> 8);
				tByte[3] = (byte)(Int16)Addr;
				tByte[4] = (byte)(Regs >> 8);
				tByte[5] = (byte)Regs;

                comms_ResetCRC();
                comms_CalcCRC(ref tByte, 6);
                // The CRC is sent low byte first.
                tByte[6] = (byte)(gCRC & 0x00FF);
                tByte[7] = (byte)((gCRC & 0xFF00) >> 8);

				// Purging both buffers drops stale bytes, so the reply read next starts at its
				// first byte.
				CommAPI.PurgeComm(m_CommPort.hPort, PurgeFlags.PURGE_TXCLEAR);       // Clear the uart TX buffer
                CommAPI.PurgeComm(m_CommPort.hPort, PurgeFlags.PURGE_RXCLEAR);       // Clear the uart RX buffer

                m_CommPort.SetPortDCB();
                             

				CommAPI.WriteFile(m_CommPort.hPort, tByte, 8, ref j);
				// The read asks for the exact reply length and ends early on the timeouts set in
				// comms_OpenSerialPort; j receives the number of bytes read.
				CommAPI.ReadFile(m_CommPort.hPort, rByte, (uint)(3 + Regs * 2 + 2), ref j);


				if ((j != 0) && (rByte[0] == ID) && (rByte[1] == 3))
				{
					rByteCount = rByte[2];
					if (rByteCount == Regs * 2)
					{
						comms_ResetCRC();
						comms_CalcCRC(ref rByte, (byte)(3 + rByteCount));
						if (((byte)(gCRC & 0x00FF) == rByte[3 + rByteCount]) &&
							((byte)((gCRC & 0xFF00) >> 8) == rByte[3 + rByteCount + 1]))
						{
							// The retry count never goes below zero through the loop, so -10 marks
							// success for the check after the loop.
							retries = -10;	// CRC Good so jump out
							break;
						}
					}
				}
			}

			if (retries != -10)	// Only true if CRC's are good in RTU loop back
				return false;

            // The reversal turns the big-endian reply into the layout that BitConverter reads on
            // little-endian hardware. Example with Regs = 2 and data bytes 12 34 56 78: pC[3] =
            // 12, pC[2] = 34, pC[1] = 56 and pC[0] = 78, so ToInt32 gives 0x12345678.
            j = 3; // Start of returned data		
			for (i = rByteCount - 1; i >= 0 && i < 0xFF00; i--)
			{
				if (i != 0xFFFF)
				{
					pC[i] = rByte[j];
					j++;
				}
			}

			return true;
		}

		/// <summary>
		/// Modbus function 16 (write multiple registers). Each two-byte pair from pC is swapped, so
		/// a little-endian value goes out high byte first: pC = {34, 12} sends 12 34. Success needs
		/// an 8-byte reply whose CRC equals the CRC of the request's first six bytes, and which
		/// echoes ID, function, address and register count.
		/// </summary>
		public bool comms_WriteModbus(byte ID, PModBusAddr Addr, Int16 Regs, ref byte[] pC, Int16 retries)
		{
            byte rByteCount;
            int i;
            int dwP;
            int j = 0;
			int k = 0;
            byte[] tByte = new byte[255];
            byte[] rByte = new byte[8];
            rByteCount = 0;
			// Payload byte count; the frame is 7 header bytes, then this many data bytes, then 2
			// CRC bytes.
			rByteCount = (byte)(Regs * 2);
			if (rByteCount > 255)
			{
				return false;
			}

			while (retries > 0)
			{
				retries--;
				j = 0;
				tByte[0] = ID;
				tByte[1] = 16;
				tByte[2] = (byte)((Int16)Addr >> 8);
				tByte[3] = (byte)(Int16)Addr;
				tByte[4] = (byte)(Regs >> 8);
				tByte[5] = (byte)Regs;
				tByte[6] = rByteCount;
				for (i = 0; i < rByteCount; i += 2)
				{
					tByte[7 + i + 1] = pC[j];
					j++;
					tByte[7 + i] = pC[j];
					j++;
				}

				comms_ResetCRC();
				comms_CalcCRC(ref tByte, (byte)(7 + rByteCount));
				tByte[7 + rByteCount] = (byte)((gCRC & 0x00FF));
				tByte[7 + rByteCount + 1] = (byte)(((gCRC & 0xFF00) >> 8) & 0x00FF);
				

				dwP = 7 + rByteCount + 2;
				CommAPI.PurgeComm(m_CommPort.hPort, PurgeFlags.PURGE_TXCLEAR);       // Clear the uart TX buffer
				CommAPI.PurgeComm(m_CommPort.hPort, PurgeFlags.PURGE_RXCLEAR);       // Clear the uart RX buffer

				m_CommPort.SetPortDCB();

				CommAPI.WriteFile(m_CommPort.hPort, tByte, (uint)(dwP), ref k);
				

				CommAPI.ReadFile(m_CommPort.hPort, rByte, 8, ref k);

				if (k == 8)
				{
					comms_ResetCRC();
					comms_CalcCRC(ref tByte, 6);

					if (((byte)(gCRC & 0x00FF) == rByte[6]) &&
						((byte)(((gCRC & 0xFF00) >> 8) & 0x00FF) == rByte[7]))
					{
						if (

							(rByte[0] == ID) &&
							(rByte[1] == 16) &&
							((Int16)Addr == (rByte[2] << 8) + rByte[3]) &&
							(Regs == (rByte[4] << 8) + rByte[5])

							)

						{
							retries = -10;
							break;
						}
					}
				}

			}



			if (retries != -10)	// Only true if CRC's are good in RTU loop back
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sets the RTS line; m_CommPort must already have been created by comms_OpenSerialPort.
		/// </summary>
		public PPRetType comms_SetRTS(bool bState)
		{
			m_CommPort.RTSEnable = bState;
			return PPRetType.NoError;
		}

		/// <summary>
		/// Resets the probe by pulsing RTS. It opens the port if needed, drives RTS low and spins
		/// until more than 600,000 ticks (60 ms) have passed. It then drives RTS high, force-closes
		/// the port and reopens it only if it was open on entry. Returns false when the port cannot
		/// be opened.
		/// </summary>
		public bool comms_ResetProbe()
		{
			bool isPortOpen = comms_IsPortOpen();

			if (!comms_OpenSerialPort())
			{
				return false;
			}


			//   ASSERT_RTS; //RTS On--
			if (comms_SetRTS(false) == PPRetType.NoError || comms_SetRTS(false) == PPRetType.NoError)
			{

				// Pause
				DateTime dtStart = DateTime.Now;
				bool bOK = false;
				// Busy-waits on DateTime ticks; the 10 ms sleep runs once, after the period has
				// passed.
				while (!bOK)
				{
					if (DateTime.Now.Ticks - dtStart.Ticks > (60 * 1000 * 10))
					{
						bOK = true;
						Thread.Sleep(10);
					}
				}

				// DEASSERT_RTS; //RTS Off--
				if (comms_SetRTS(true) == PPRetType.NoError || comms_SetRTS(true) == PPRetType.NoError)
				{

					// Force echo to be off
					comms_CloseSerialPort(true);

					// open or close serial port as appropriate
					if (isPortOpen)
					{
						comms_OpenSerialPort();
					}
					else
					{
						comms_CloseSerialPort(false);
					}

					// Wait for return to AP
					Thread.Sleep(120);

					return true;
				}
			}

			if (!isPortOpen)
				comms_CloseSerialPort(false);

			return false;
		}

		/// <summary>
		/// Two-step flash read: the address is written to FLASH_ADDR, then regs registers are read
		/// from FLASH_IO, each step with two tries. pData receives the bytes reversed, as
		/// comms_ReadModbus leaves them.
		/// </summary>
		public bool comms_ReadFlash(byte ID, ProbeFlashAddress flashAddr, Int16 regs, ref byte[] pData)
		{
			byte[] wBuffer = new byte[3];
			// GetBytes gives the 16-bit address low byte first; comms_WriteModbus swaps the pair,
			// so it goes out high byte first.
			wBuffer = BitConverter.GetBytes((Int16)flashAddr);

			// First write the address
			if (!comms_WriteModbus(ID, PModBusAddr.FLASH_ADDR, 1, ref wBuffer, 2))
			{
				return false;
			}

			// Then read the data
			if (!comms_ReadModbus(ID, PModBusAddr.FLASH_IO, regs, ref pData, 2))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Resets the CRC itself, so the result covers exactly the first byteCount bytes of rByte;
		/// because byteCount is a byte, the span is at most 255.
		/// </summary>
		public void comms_CalcCRC(ref byte[] rByte, byte byteCount)
		{
			int pByte = 0;

			comms_ResetCRC();
			for (; byteCount > 0; byteCount--)
			{
                comms_Crc16(rByte[pByte]);
				pByte++;
			}
		}

		public void comms_ResetCRC()
		{
			gCRC = 0xFFFF;
		}

		/// <summary>
		/// One byte of the Modbus CRC-16: reflected polynomial 0xA001, one right shift per bit.
		/// Combined with the 0xFFFF start from comms_ResetCRC, this gives the standard Modbus
		/// checksum.
		/// </summary>
		public void comms_Crc16(byte DataByte)
		{
			gCRC ^= (UInt16)DataByte;

			for (byte i = 0; i < 8; i++)
			{
                if ((gCRC & 1) > 0)
                {
                    gCRC = (UInt16)(gCRC >> 1);
                    gCRC ^= 0xA001;
                }
                else
                {
                    gCRC = (UInt16)(gCRC >> 1);
                }
			}
		}

		/// <summary>
		/// Bisection search for fd(x) = y on [x0, x1], swapping the ends if they are reversed. It
		/// returns 0 at once when both ends give the same sign, without updating gXlo and gXhi.
		/// Otherwise it halves the bracket until the width is at most ex, the right-end error is at
		/// most ef, or maxcount steps are done. It then stores the final bracket in gXlo and gXhi
		/// and returns its midpoint.
		/// </summary>
		public double pt1000_Bisection(
			double x0, double x1, double y,
			ref CalDataType rPT,
			calcFuncDelegate fd,
			double ex,
			double ef,
			int maxcount)
		{
			double x, f, f0, f1;
			int count = 0;

			if (x0 > x1)
			{
				x = x0;
				x0 = x1;
				x1 = x;
			}

			f0 = fd(x0, ref rPT) - y;
			f1 = fd(x1, ref rPT) - y;

			if ((f0 * f1) > 0)
				return 0;

			do
			{
				x = (x0 + x1) / 2;
				f = fd(x, ref rPT) - y;
				// The root stays in whichever half shows a sign change against the left end.
				if ((f0 * f) < 0)
				{
					f1 = f;
					x1 = x;
				}
				else
				{
					f0 = f;
					x0 = x;
				}
				count++;
			} while ((Fabs(x0 - x1) > ex) && ((Fabs(f1)) > ef) && (count < maxcount));

			gXlo = x0;
			gXhi = x1;
			return ((x0 + x1) / 2);
		}

		/// <summary>
		/// Reads one register from PROBE_TYPE with two tries and stores it as the probe type; on
		/// failure both the field and the out parameter are left Unknown.
		/// </summary>
		public bool pt1000_ScanProbeType(out PalmProbeType pProbeType)
		{
			pProbeType = PalmProbeType.Unknown;

			ProbeType = PalmProbeType.Unknown;

			byte[] buf = new byte[6];

			if (!comms_ReadModbus(1, PModBusAddr.PROBE_TYPE, 1, ref buf, 2))
			{
				return false;
			}

			ProbeType = (PalmProbeType)(BitConverter.ToInt32(buf, 0));
			pProbeType = ProbeType;

			return true;
		}

		/// <summary>
		/// Reads 8 registers (16 bytes) of flash. The string is built from buf[0] to buf[15] in the
		/// order comms_ReadModbus leaves them, which is the reverse of the order received.
		/// </summary>
		public bool pt1000_ReadSerialNumber(ref string pSN)
		{
			byte[] buf = new byte[30];
			short i;

			if (!comms_ReadFlash(1, ProbeFlashAddress.SerialNumber, 8, ref buf))
			{
				return false;
			}

			pSN = "";
			for (i = 0; i < SERIALNUMBERSIZE; i++)
			{
				pSN += (char)(buf[i]);
			}

			return true;
		}

		/// <summary>
		/// The date is packed into one 32-bit value: year in bits 16 to 26, month in bits 8 to 11
		/// and day in bits 0 to 4. Example: 0x00030205 gives year 3, month 2, day 5.
		/// </summary>
		public bool pt1000_ReadCalDate(ref Int16 rYear, ref byte rMonth, ref byte rDay)
		{
			Int32 cal;
			byte[] buf = new byte[4];

			if (!comms_ReadFlash(1, ProbeFlashAddress.CalDate, 2, ref buf))
			{
				return false;
			}

			cal = BitConverter.ToInt32(buf, 0);

			rYear = (Int16)((cal & 0x7FF0000) >> 16);
			rMonth = (byte)((cal & 0x000F00) >> 8);
			rDay = (byte)(cal & 0x00001F);

			return true;
		}


		/// <summary>
		/// Reads the calibration set for the current ProbeType into pPT: alpha, delta and beta for
		/// PT1000, or A to D for PTTP from the same first three slots plus D. It then reads the
		/// ambient and error temperatures, the point count (1 to MAXCALPOINTS), the calibration
		/// date, and each point's temperature and count. A failed read or an unknown type returns
		/// false and can leave pPT partly filled.
		/// </summary>
		public bool pt1000_ReadCalData(ref CalDataType pPT)
		{
			byte[] buf = new byte[16];
			Int16 cAddr;
			short i;

			// Read Alpha, Delta or alpha, beta
			if (ProbeType == PalmProbeType.PT1000)
			{
				if (!comms_ReadFlash(1, ProbeFlashAddress.Alpha, 4, ref buf))
				{
					return false;
				}
				// Each double spans 4 registers; the byte reversal in comms_ReadModbus puts the
				// bytes in the order BitConverter expects.
				pPT.alpha = BitConverter.ToDouble(buf, 0);

				if (!comms_ReadFlash(1, ProbeFlashAddress.Delta, 4, ref buf))
				{
					return false;
				}
				pPT.delta = BitConverter.ToDouble(buf, 0);

				if (!comms_ReadFlash(1, ProbeFlashAddress.Beta, 4, ref buf))
				{
					return false;
				}
				pPT.beta = BitConverter.ToDouble(buf, 0);
			}
			else if (ProbeType == PalmProbeType.PTTP)
			{
				// Read Alpha, Beta, C, D
				if (!comms_ReadFlash(1, ProbeFlashAddress.Alpha, 4, ref buf))
				{
					return false;
				}
				pPT.A = BitConverter.ToDouble(buf, 0);

				if (!comms_ReadFlash(1, ProbeFlashAddress.Delta, 4, ref buf))
				{
					return false;
				}
				pPT.B = BitConverter.ToDouble(buf, 0);

				if (!comms_ReadFlash(1, ProbeFlashAddress.Beta, 4, ref buf))
				{
					return false;
				}
				pPT.C = BitConverter.ToDouble(buf, 0);

				if (!comms_ReadFlash(1, ProbeFlashAddress.D, 4, ref buf))
				{
					return false;
				}
				pPT.D = BitConverter.ToDouble(buf, 0);
			}
			else
			{
				return false;
			}

			// Read ambient temp
			if (!comms_ReadFlash(1, ProbeFlashAddress.AmbientTemp, 4, ref buf))
			{
				return false;
			}
			pPT.ambientCalTemp = BitConverter.ToDouble(buf, 0);

			// Read error temp
			if (!comms_ReadFlash(1, ProbeFlashAddress.ErrorTemp, 4, ref buf))
			{
				return false;
			}
			pPT.errorTemp = BitConverter.ToDouble(buf, 0);

			// Read number of cal points
			if (!comms_ReadFlash(1, ProbeFlashAddress.NoCalPoints, 2, ref buf))
			{
				return false;
			}
			pPT.numCalPoints = BitConverter.ToInt32(buf, 0);

			if (pPT.numCalPoints > MAXCALPOINTS || pPT.numCalPoints < 1)
			{
				return false;
			}

			// Read cal date
			if (!pt1000_ReadCalDate(ref pPT.CalYear, ref pPT.CalMonth, ref pPT.CalDay))
			{
				return false;
			}

			// Read cal points - temps
			cAddr = (Int16)ProbeFlashAddress.CalTemp1;
			for (i = 0; i < pPT.numCalPoints; i++)
			{
				if (!comms_ReadFlash(1, (ProbeFlashAddress)cAddr, 4, ref buf))
				{
					return false;
				}
				pPT.calTemp[i] = BitConverter.ToDouble(buf, 0);

				// Calibration temperatures are doubles spaced 8 flash address units apart; the
				// counts read below are 32-bit values spaced 4 apart.
				cAddr += 8;
			}

			// Read cal points - tots
			cAddr = (Int16)ProbeFlashAddress.CalPoint1;
			for (i = 0; i < pPT.numCalPoints; i++)
			{
				if (!comms_ReadFlash(1, (ProbeFlashAddress)cAddr, 2, ref buf))
				{
					return false;
				}
				pPT.calPoint[i] = BitConverter.ToInt32(buf, 0);

				cAddr += 4;
			}

			return true;
		}

		/// <summary>
		/// Range-checks calibration data before use. NaN is tested first because a NaN would pass
		/// every comparison below. PT1000 coefficients must sit inside fixed bands, with counts and
		/// temperatures rising point by point; A, B and C are also filled here. PTTP coefficients
		/// must sit inside their bands, with counts falling and temperatures rising. The date must
		/// be in a fixed year range, month 1 to 12 and day 1 to 31.
		/// </summary>
		public bool pt1000_VerifyCalData(ref CalDataType rPT)
		{
			if (ProbeType == PalmProbeType.PT1000)
			{
				// Verify the cal data
				if (double.IsNaN(rPT.alpha) ||
					double.IsNaN(rPT.delta) ||
					double.IsNaN(rPT.beta)
					)
				{
					return false;
				}

				if ((rPT.alpha < 0.001) ||
					(rPT.alpha > 0.01)
					)
				{
					return false;
				}

				if ((rPT.delta < 0.5) ||
					(rPT.delta > 5.0)
					)
				{
					return false;
				}

				if ((rPT.beta < 0.05) ||
					(rPT.beta > 0.5)
					)
				{
					return false;
				}

				pt1000_PT1000CalcABC(ref rPT);

				// Verify cal data
				for (int iP = 0; iP < rPT.numCalPoints - 1; iP++)
				{
					// cos assume ascending
					if ((rPT.calPoint[iP + 1] < rPT.calPoint[iP]) ||
						(rPT.calTemp[iP + 1] < rPT.calTemp[iP])
						)
					{
						return false;
					}
				}
			}
			else if (ProbeType == PalmProbeType.PTTP)
			{
				if (double.IsNaN(rPT.A) ||
					double.IsNaN(rPT.B) ||
					double.IsNaN(rPT.C) ||
					double.IsNaN(rPT.D)
					)
				{
					return false;
				}

				if ((rPT.A < 0.0003) ||
					(rPT.A > 0.003)
					)
				{
					return false;
				}

				if ((rPT.B < 0.00006) ||
					(rPT.B > 0.0006)
					)
				{
					return false;
				}

				if ((rPT.C < 2.0E-8) ||
					(rPT.C > 2.0E-7)
					)
				{
					return false;
				}

				if ((rPT.D < 6.0E-12) ||
					(rPT.D > 6.0E-11)
					)
				{
					return false;
				}

				// Verify cal data
				for (int iP = 0; iP < rPT.numCalPoints - 1; iP++)
				{
					// cos assume descending
					if ((rPT.calPoint[iP + 1] > rPT.calPoint[iP]) ||
						(rPT.calTemp[iP + 1] < rPT.calTemp[iP])
						)
					{
						return false;
					}
				}
			}
			else
			{
				return false;
			}

			// Check the cal dates
			if ((rPT.CalYear < 2004) ||
				(rPT.CalYear > 2038)			// sooo, this is a problem for 2038, cos we're using a signed 16bit int to store the year
				)
			{
				return false;
			}

			if ((rPT.CalMonth < 1) ||
				(rPT.CalMonth > 12)
				)
			{
				return false;
			}

			if ((rPT.CalDay < 1) ||
				(rPT.CalDay > 31)
				)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Converts alpha, delta and beta into Callendar-Van Dusen coefficients: A = alpha(1 +
		/// delta/100), B = -alpha delta / 10^4, C = -alpha beta / 10^8. Example: alpha 0.00385,
		/// delta 1.5 and beta 0.1 give A = 0.00390775, B = -5.775e-7, C = -3.85e-12.
		/// </summary>
		private static void pt1000_PT1000CalcABC(ref CalDataType rPT)
		{
			rPT.A = (rPT.alpha + rPT.alpha * rPT.delta / 100.0);			// PT1000 cal alpha and delta is * 1000.0 (scaled)
			rPT.B = (-rPT.alpha * rPT.delta / (100.0 * 100.0));
			rPT.C = (-rPT.alpha * rPT.beta / (10.0 * 10.0 * 10.0 * 10.0 * 10.0 * 10.0 * 10.0 * 10.0));
			/* 
			Note
			------------------------------------------------------ -
				the cal program has excessive precision for alpha -
				too!  Cos real alpha * 1000 has resolution of only
			1E+6. -
			----------------------------------------------------- -
				*/
		}
		/// <summary>
		/// Secant search for fd(x) = y from two starting points. Before each step the points are
		/// swapped so the one with the smaller error is the newest; the next point is where the
		/// line through both crosses zero. It stops when the last step is at most ex, the error is
		/// at most ef, or maxcount steps have run, and returns the newest point.
		/// </summary>
		private static double pt1000_Secant(double x0, double x1, double y,
			ref CalDataType pPT,
			calcFuncDelegate fd,
			double ex, double ef, int maxcount)
		{
			double xn, f0, f1;
			int count = 0;

			f0 = fd(x0, ref pPT) - y;
			f1 = fd(x1, ref pPT) - y;
			do
			{
				if (Fabs(f0) < Fabs(f1))
				{
					xn = f0;
					f0 = f1;
					f1 = xn;
					xn = x0;
					x0 = x1;
					x1 = xn;
				}
				xn = x1 - f1 * (x1 - x0) / (f1 - f0);
				x0 = x1;
				f0 = f1;
				x1 = xn;

				f1 = fd(xn, ref pPT) - y;
				count++;
			}
			while ((Fabs(x0 - x1) > ex) && (Fabs(f1) > ef) && (count < maxcount));

			return (x1);
		}

		/// <summary>
		/// Callendar-Van Dusen resistance at t degrees for a sensor of 1000 ohms at zero: 1000(1 +
		/// A t + B t^2) for t &gt;= 0, with the C t^3 (t - 100) term added below zero.
		/// pt1000_Secant inverts it to get temperature from resistance.
		/// </summary>
		private double pt1000_CalVanDusen(double t, ref CalDataType rPT)
		{
			// temp is now Ohms

			if (t < 0)
			{
				// Values cross at zero anyway
				return 1000.0 * (t * t * t * (t - 100.0) * rPT.C + rPT.B * t * t + rPT.A * t + 1.0);
			}
			return 1000.0 * (rPT.B * t * t + rPT.A * t + 1.0);
		}

		/// <summary>
		/// Two resistances in parallel. Example: 1000 and 6.5e6 ohms give about 999.85 ohms, and
		/// pt1000_InvParallelRes(999.85, 6.5e6) gives about 1000 back.
		/// </summary>
		private static double pt1000_ParallelRes(double R1, double R2)
		{
			return (R1 * R2 / (R1 + R2));
		}

		private static double pt1000_InvParallelRes(double RP, double R1)
		{
			return (R1 * RP / (R1 - RP));
		}

		/// <summary>
		/// Extended Steinhart-Hart: 1/T = A + B ln R + C (ln R)^3 + D (ln R)^5, with T in kelvin
		/// and the result returned in degrees Celsius. R must be positive for the logarithm.
		/// </summary>
		private double pt1000_HartSteinhart(double R, ref CalDataType rPT)
		{
			double ret;
			double lr = System.Math.Log(R);
			double lr3 = lr * lr * lr;
			double lr5 = lr3 * lr * lr;

			ret = 1.0 / (rPT.A + rPT.B * lr + rPT.C * lr3 + rPT.D * lr5);

			return (ret - KELVINS);
		}

		/// <summary>
		/// Finds the thermistor resistance for temperature t. A starting bracket is picked by
		/// temperature band, 8 bisection steps narrow it, then up to 10 secant steps from the
		/// bisection's final bracket refine it to 1e-9.
		/// </summary>
		private double pt1000_HartSteinhartInverse(double t, ref CalDataType pPT)
		{
			double x, r0, r1;

			// Speed things up here
			if (t < (-50.0))
			{
				r0 = (500000.0);
				r1 = (51000000.0);
			}
			else if (t < (-10.0))
			{
				r0 = (50000.0);
				r1 = (700000.0);
			}
			else if (t < (40.0))
			{
				r0 = (5000.0);
				r1 = (60000.0);
			}
			else if (t < (100.0))
			{
				r0 = (500.0);
				r1 = (6000.0);
			}
			else
			{
				r0 = (14.0);
				r1 = (800.0);
			}

			calcFuncDelegate calcDel = new calcFuncDelegate(pt1000_HartSteinhart);

			pt1000_Bisection(r0, r1, t, ref pPT, calcDel, 0.001, 0.001, 8);
			x = pt1000_Secant(gXlo, gXhi, t, ref pPT, calcDel, 1e-9, 1e-9, 10);

			return (x);
		}





		/// <summary>
		/// Loads and verifies calibration into gPT, then precomputes the resistance at each
		/// calibration temperature: for PT1000 the Callendar-Van Dusen value in parallel with
		/// ImpedancePT1K, and for PTTP the inverse Steinhart-Hart value. PT is replaced only after
		/// both steps succeed, so a failed read keeps the previous calibration in use.
		/// </summary>
		public bool pt1000_ReadCalibrationData()
		{
			int iP;

			if (!pt1000_ReadCalData(ref gPT))
			{
				return false;
			}

			if (!pt1000_VerifyCalData(ref gPT))
			{
				return false;
			}

			for (iP = 0; iP < gPT.numCalPoints; iP++)
			{
				if (ProbeType == PalmProbeType.PT1000)
				{
					calTotRes[iP] = pt1000_CalVanDusen(gPT.calTemp[iP], ref gPT);
					calTotRes[iP] = pt1000_ParallelRes(calTotRes[iP], ImpedancePT1K);
				}
				else if (ProbeType == PalmProbeType.PTTP)
				{
					calTotRes[iP] = pt1000_HartSteinhartInverse(gPT.calTemp[iP], ref gPT);
				}
			}

			PT = gPT;

			return true;
		}

		/// <summary>
		/// Reads type, serial number and calibration date. rbChanged comes from comparing ProbeType
		/// with vRetType and the scanned serial number with SerialNumber, and the stored serial
		/// number and date are replaced only when it is true. A type other than PT1000 or PTTP
		/// records ProbeTypeError and sets ProbeType to Unknown.
		/// </summary>
		public bool pt1000_ScanProbeReadSerialNumber(ref bool rbChanged)
		{
			string serialNo = "";
			PalmProbeType probeType = PalmProbeType.Unknown;
			PalmProbeType vRetType;
			Int16 calYear = 0;
			Byte calMonth = 0;
			Byte calDay = 0;

			// See what probe is available
			if (!pt1000_ScanProbeType(out probeType))
			{
				return false;
			}
			vRetType = ProbeType;

			if ((probeType == PalmProbeType.PT1000) || (probeType == PalmProbeType.PTTP))
			{
				ProbeType = probeType;
			}
			else
			{
				SetError(ProbeError.ProbeTypeError);
				ProbeType = PalmProbeType.Unknown;
				return false;
			}

			// Get serial number
			if (!pt1000_ReadSerialNumber(ref serialNo))
			{
				return false;
			}

			// Get cal  date
			if (!pt1000_ReadCalDate(ref calYear, ref calMonth, ref calDay))
			{
				return false;
			}

			if (ProbeType != vRetType || serialNo != SerialNumber)
			{
				rbChanged = true;
				SerialNumber = serialNo;
				CalYear = calYear;
				CalMonth = calMonth;
				CalDay = calDay;
			}
			else
			{
				rbChanged = false;
			}

			return true;
		}

		/// <summary>
		/// Full probe setup: open the port, raise the start event, read identity, prime the
		/// conversion counter, load calibration when asked, read the ambient temperature, raise the
		/// end event and clear the error. Every failure after the start event goes through
		/// pt1000_AbortScan, so an end event follows the start event. bIgnoreCalDataIfSame true
		/// skips the calibration load unless the scan reports a change.
		/// </summary>
		public bool pt1000_ReadProbesData(bool bNotFoundAlert, bool bIgnoreCalDataIfSame)
		{
			Int64 res;
			byte[] buf = new byte[4];
			bool cdSame = false;

			if (!comms_OpenSerialPort())
			{
				SetError(ProbeError.ReadError);
				comms_CloseSerialPort(false);
				return false;
			}

			DoStartScan();

			if (!pt1000_ScanProbeReadSerialNumber(ref cdSame))
			{
				SetError(ProbeError.ReadError);
				return pt1000_AbortScan();
			}

			if (ProbeType == PalmProbeType.PT1000)
			{
				UInt16 Sample;
				for (Sample = 0; Sample < MAXATODSAMPLES; Sample++)
				{
					// The A-to-D history is cleared so the averaging in dse_CalculateReading does not mix
					// samples from a different probe or from before the reset.
					AtoD[Sample] = 0;
				}

				// The three reads run in order and stop at the first failure; buf keeps only the
				// last one, whose top byte is the probe's conversion counter.
				if (
					!comms_ReadModbus(1, PModBusAddr.RAD_CAL_SLEEP, 2, ref buf, 1) ||
					!comms_ReadModbus(1, PModBusAddr.RAD_CONV_SLEEP, 2, ref buf, 1) ||
					!comms_ReadModbus(1, PModBusAddr.RAD_SLEEP, 2, ref buf, 1)
					)
				{
					return pt1000_AbortScan();
				}

				res = BitConverter.ToInt32(buf, 0);

				ConversionCounter = (byte)((res & 0xFF000000) >> 24);

				// The next PT1000 reading becomes the drift baseline, and no calibration
				// conversion is requested.
				bJustCalibrated = true;
				bRequestCalibration = false;
			}
			else if (ProbeType == PalmProbeType.PTTP)
			{
				if (!comms_ReadModbus(1, PModBusAddr.T_RAD, 2, ref buf, 1))
				{
					return pt1000_AbortScan();
				}

				res = BitConverter.ToInt32(buf, 0);

				ConversionCounter = (byte)((res & 0xFF000000) >> 24);
			}

			// Get probes calibration data
			if (!bIgnoreCalDataIfSame || cdSame)
			{
				// Reached when the caller does not skip unchanged data or when the scan reported a
				// change; cdSame holds the rbChanged result.
				if (!pt1000_ReadCalibrationData())
				{
					if (bNotFoundAlert)
						comms_CloseSerialPort(false);

					return pt1000_AbortScan();
				}

				pt1000_GetAmbientTemp();
			}

			DoEndScan();

			comms_CloseSerialPort(false);

			SetError(ProbeError.NoError);
			return true;
		}

		private bool pt1000_AbortScan()
		{
			DoEndScan();
			comms_CloseSerialPort(false);
			return false;
		}

		/// <summary>
		/// Reads the ambient register and calls the non-forced close only if the port was closed on
		/// entry. The low 16 bits r are scaled as ((1.5 r / 65520) - 0.986) / 0.00355, and
		/// errorTemp is subtracted; r = 43680 scales to about 3.94. ambientCount is reset even when
		/// the read fails, so a failed read is retried only after the next full count.
		/// </summary>
		public bool pt1000_GetAmbientTemp()
		{
			bool bRet;
			bool bPortCurrentlyOpen = comms_IsPortOpen();

			if (!bPortCurrentlyOpen)
			{
				if (!comms_OpenSerialPort())
				{
					return (false);
				}
			}

			byte[] buf = new byte[4];

			bRet = comms_ReadModbus(1, PModBusAddr.AMBIENT_CONV_RAD, 2, ref buf, 1);
			Int32 res = BitConverter.ToInt32(buf, 0);

			if (!bPortCurrentlyOpen)
			{
				comms_CloseSerialPort(false);	// shut the port
			}

			if (bRet)
			{
				double tmpDouble;

				// A counter at 255 is moved to 128 here as well.
				if (ConversionCounter == 255)
				{
					ConversionCounter = 128;
				}

				res = res & 0xFFFF;

				tmpDouble = ((1.5 * res) / 65520.0 - 0.986) / 0.00355;

				ambientTemp = tmpDouble - PT.errorTemp;
			}

			ambientCount = 0;

			return bRet;
		}

		/// <summary>
		/// Correction in degrees added to a PT1000 reading, scaled per 10 degrees of ambient away
		/// from 20 and zero at exactly 20. Example: ambient 30 and t = 100 give -0.004064 - 0.00275
		/// = -0.006814.
		/// </summary>
		public double pt1000_GetAmbientCorrection(double t)
		{
			if (ambientTemp < 20.0)
			{
				return ((20.0 - ambientTemp) / 10.0 * (1.086E-5 * t + 3.0E-3));
			}

			return ((ambientTemp - 20.0) / 10.0 * (-4.064E-5 * t - 2.75E-3));
		}

		/// <summary>
		/// Starts a conversion by reading a register: a calibration or normal conversion for
		/// PT1000, or the conversion register for PTTP. pt1000_GetConversion fetches the result
		/// later. A successful request advances ConversionCounter to stay in step with the probe.
		/// </summary>
		public bool pt1000_RequestConversion(bool bCalibration, ref UInt32 Value)
		{
			bool bRet = false;
			byte[] buf = new byte[4];

			bRet = false;

			if (comms_OpenSerialPort())
			{
				if (ProbeType == PalmProbeType.PT1000)
				{
					if (bCalibration)
					{
						bRet = comms_ReadModbus(1, PModBusAddr.RAD_CAL, 2, ref buf, 1);
					}
					else
					{
						bRet = comms_ReadModbus(1, PModBusAddr.RAD_CONV_SLEEP, 2, ref buf, 1);
					}
					Value = BitConverter.ToUInt32(buf, 0);
				}
				else if (ProbeType == PalmProbeType.PTTP)
				{
					bRet = comms_ReadModbus(1, PModBusAddr.T_RAD_CONV, 2, ref buf, 1);
					Value = BitConverter.ToUInt32(buf, 0);
				}
			}
			comms_CloseSerialPort(false);

			if (bRet)
			{
				// The counter runs 128..255 and then wraps back to 128. It must match the probe's
				// own counter, which dse_CalculateReading checks.
				if (ConversionCounter == 255)
				{
					ConversionCounter = 128;
				}
				else
				{
					ConversionCounter++;
				}
			}
			return bRet;
		}

		/// <summary>
		/// Fetches the result of the last requested conversion: the top byte is the probe's
		/// conversion counter, and the lower 24 bits are the A-to-D value.
		/// </summary>
		public bool pt1000_GetConversion(ref UInt32 Value)
		{
			bool bRet = false;
			byte[] buf = new byte[4];

			if (comms_OpenSerialPort())
			{
				if (ProbeType == PalmProbeType.PT1000)
				{
					bRet = comms_ReadModbus(1, PModBusAddr.RAD_SLEEP, 2, ref buf, 1);
				}
				else if (ProbeType == PalmProbeType.PTTP)
				{
					bRet = comms_ReadModbus(1, PModBusAddr.T_RAD, 2, ref buf, 1);
				}
				Value = BitConverter.ToUInt32(buf, 0);
			}
			comms_CloseSerialPort(false);


			return bRet;
		}

		/// <summary>
		/// Absolute value of a double.
		/// </summary>
		public static double Fabs(double x)
		{
			if (x >= 0.0)
				return x;
			return -x;
		}

		/// <summary>
		/// Error changes made here keep the previous value in LastError; StartProbeAgain sets both
		/// fields directly instead.
		/// </summary>
		public void SetError(ProbeError err)
		{
			LastError = Error;
			Error = err;
		}

		/// <summary>
		/// First phase of a reading. A PT1000 probe gets a calibration conversion when
		/// bRequestCalibration is set and a normal one otherwise; a PTTP probe always gets a normal
		/// one. The request flag is cleared after success and failure alike, so a failed
		/// calibration request waits until drift sets the flag again.
		/// </summary>
		public bool dse_RequestConvSetPending()
		{
			UInt32 ui32Tmp = 0;
			if (pt1000_RequestConversion(bRequestCalibration, ref ui32Tmp))
			{
				if (ProbeType == PalmProbeType.PT1000)
				{
					if (bRequestCalibration)
					{
						bCalibrationPending = true;
					}
					else
					{
						bReadingPending = true;
					}
				}
				else
				{
					bCalibrationPending = false;
					bReadingPending = true;
				}

				bRequestCalibration = false;

				return true;
			}

			bReadingPending = false;
			bRequestCalibration = false;
			return false;
		}

		/// <summary>
		/// Second phase of a reading. It fetches the conversion, checks the rolling counter,
		/// unpacks the signed 24-bit count and rejects counts out of range. PT1000 counts are then
		/// smoothed, the count is interpolated to a resistance between calibration points, and the
		/// probe's model turns that into a temperature. On failure it returns false with Error set,
		/// and dLastReading is clamped for range errors.
		/// </summary>
		public bool dse_CalculateReading()
		{
			double rImpedance;
			UInt32 ui32Tmp;
			byte conversionCounter;
			byte check2;
			int x0 = 0;
			int x = 0;
			double x1 = 0;
			double f0 = 0;
			UInt32 i;
			i = 0;
			double x2 = 0;
			UInt32 spread;
			double xlo;
			double xhi;

			ui32Tmp = 0;


			// Get conversion
			if (!pt1000_GetConversion(ref ui32Tmp))
			{
				SetError(ProbeError.ReadError);
				return false;
			}

			if ((ProbeType != PalmProbeType.PTTP) && (ProbeType != PalmProbeType.PT1000))
			{
				return false;
			}

			// The probe's counter must equal ours or be one behind it, with 128 following 255.
			// Example: probe value 255 gives check2 128, so a local value of 255 or 128 passes,
			// while 200 forces a rescan.
			conversionCounter = (Byte)((ui32Tmp & 0xFF000000) >> 24);

			if (conversionCounter == 255)
			{
				check2 = 128;
			}
			else
			{
				check2 = (Byte)(conversionCounter + 1);
			}


			if (ConversionCounter != conversionCounter && ConversionCounter != check2)
			{
				// On a mismatch the probe data are read again, with calibration reloaded only if
				// the identity changed, and the probe is reset if that fails; after a successful
				// rescan the reading goes on.
				if (!pt1000_ReadProbesData(false, true))
				{
					comms_ResetProbe();
					return false;
				}
			}
			else
			{
				ConversionCounter = conversionCounter;
			}

			// Bit 23 is the sign of the 24-bit count. Negative counts get the top byte set, which
			// makes them at least 0xFF000000 as unsigned, so the upper range check below catches
			// them; positive counts lose the counter byte.
			if ((ui32Tmp & 0x00800000) > 0)
			{
				// Twos compliment - so negative number
				ui32Tmp |= 0xFF000000;
			}
			else
			{
				ui32Tmp &= 0x007FFFFF;
			}

			if (ProbeType == PalmProbeType.PT1000)
			{
				// Counts at the top of the 24-bit range or below 0x4E20 count as a sensor failure.
				// An existing reading is pinned to the matching limit, but the sentinel stays if
				// no reading was ever made.
				if ((ui32Tmp >= 0x7fffff) || (ui32Tmp < 0x4E20))
				{
					if (!isNoReading(dLastReading))
					{
						if (ui32Tmp >= 0x7fffff)
						{
							dLastReading = MAX_PT1000_TEMP;
						}
						else
						{
							dLastReading = MIN_PT1000_TEMP;
						}
					}

					SetError(ProbeError.SensorError);
					return false;
				}
			}
			else if (ProbeType == PalmProbeType.PTTP)
			{
				// For the thermistor a count at or above the upper bound pins the reading to the
				// low limit, and one below the lower bound to the high limit.
				if ((ui32Tmp >= 1046000) || (ui32Tmp < 1020))
				{
					if (!isNoReading(dLastReading))
					{
						if (ui32Tmp >= 1046000)
						{
							dLastReading = MIN_THERMISTOR_TEMP;
						}
						else
						{
							dLastReading = MAX_THERMISTOR_TEMP;
						}
					}

					SetError(ProbeError.SensorError);
					return false;
				}
			}

			// Thermistor method uses ABCD cals so don't use Callibration point system for thermistor readings
			if (ProbeType == PalmProbeType.PT1000)
			{
				// Insert latest AtoD result
				for (i = 7; i >= 1; i--)
				{
					// Shifts the history so index 0 can take the new sample; the oldest sample is
					// dropped.
					AtoD[i] = AtoD[i - 1];
				}
				AtoD[0] = ui32Tmp;

				// Make sure all are populated (when we start up)
				for (i = 1; i < MAXATODSAMPLES; i++)
				{
					// After the history has been cleared, each zero slot copies its newer
					// neighbour, so one sample fills all eight.
					if (AtoD[i] == 0)
					{
						AtoD[i] = AtoD[i - 1];
					}
				}

				// Calculate spread between the two latest AtoD samples
				if (AtoD[0] >= AtoD[1])
					spread = AtoD[0] - AtoD[1];
				else
					spread = AtoD[1] - AtoD[0];

				// Average if difference is acceptable
				if (spread < 300)
				{
					// Averaging depth depends on the interval: 4 samples at 1 s, 2 at 2 s and none
					// otherwise. Example at 1 s: 1000100, 1000000, 999900 and 1000000 have a
					// spread of 100 and average to 1000000. A jump of 300 or more between the
					// newest two restarts the history from the new sample.
					if (sUpdateInterval == 1)
						ui32Tmp = (AtoD[0] + AtoD[1] + AtoD[2] + AtoD[3]) / 4;
					else if (sUpdateInterval == 2)
						ui32Tmp = (AtoD[0] + AtoD[1]) / 2;
					else
						ui32Tmp = AtoD[0];
				}
				else
				{
					// Reset array to this sample
					for (i = 0; i < MAXATODSAMPLES; i++)
					{
						AtoD[i] = ui32Tmp;
					}
				}
			}

			// now calc the temperature
			if (PT.numCalPoints <= 1)
			{
				// With one calibration point, the interpolation line runs from that point to a
				// fixed second count and resistance set in the code here.
				x0 = PT.calPoint[0];
				x1 = calTotRes[0];
				if (ProbeType == PalmProbeType.PT1000)
				{
					x = 8383607;
					f0 = pt1000_ParallelRes(2000, ImpedancePT1K);
					calcFuncDelegate calcDel = new calcFuncDelegate(pt1000_CalVanDusen);
					pt1000_Secant(0, 300.0, f0, ref PT, calcDel, 1e-9, 1e-9, 10);
				}
				else if (ProbeType == PalmProbeType.PTTP)
				{
					x = 5120;
					f0 = 28.104;
					pt1000_HartSteinhart(f0, ref PT);
				}
			}
			else
			{
				// Finds segment i as the first point above the count (PT1000's rising points) or
				// below it (PTTP's falling points). The search stops at the last point, so counts
				// beyond the ends extrapolate from the outer segment. The segment runs from point
				// i - 1 to point i.
				for (i = 1; i < PT.numCalPoints; i++)
				{
					if ((i == PT.numCalPoints - 1)) break;

					if ((ProbeType == PalmProbeType.PT1000) && (ui32Tmp < PT.calPoint[i])) break;

					if ((ProbeType == PalmProbeType.PTTP && (ui32Tmp > PT.calPoint[i]))) break;

				}

				x = PT.calPoint[i];

				f0 = calTotRes[i];
				x0 = PT.calPoint[i - 1];
				x1 = calTotRes[i - 1];
			}




			// Calculate the ohm/tot cals

			if (ProbeType == PalmProbeType.PT1000)
			{
				/*
					 * The next bit should never happen - but don't give the user a heart attack if
					 * it does.
					 */
				if (x0 >= x)
					x0 = x - 1;

				// Linear interpolation of total resistance against count. Example: points (100000,
				// 900.0) and (200000, 1100.0) with count 150000 give 200 / 100000 * 50000 + 900 =
				// 1000 ohms. The parallel input impedance is then removed to leave the sensor's
				// own resistance.
				rImpedance = (f0 - x1) / (x - x0) * ((Int64)ui32Tmp - x0) + x1;

				rImpedance = pt1000_InvParallelRes(rImpedance, ImpedancePT1K);

				calcFuncDelegate calcDel = new calcFuncDelegate(pt1000_CalVanDusen);
				// The sensor has 1000 ohms at zero degrees, so the side of that value picks the
				// search range: 0 to 300 degrees, or MIN_PT1000_TEMP to 0.
				if (rImpedance >= 1000.0)
					dLastReading = pt1000_Secant(0, 300.0, rImpedance, ref PT, calcDel, 1e-9, 1e-9, 10);
				else
					dLastReading = pt1000_Secant(MIN_PT1000_TEMP, 0.0, rImpedance, ref PT, calcDel, 1e-9, 1e-9, 10);


				rImpedance = pt1000_GetAmbientCorrection(dLastReading);

				dLastReading += rImpedance;

				// The limit checks come after the ambient correction, so a corrected value past a
				// limit is reported as a range error.
				if (dLastReading > MAX_PT1000_TEMP)
				{
					SetError(ProbeError.MaxError);
					dLastReading = MAX_PT1000_TEMP;
					return false;
				}

				if (dLastReading < MIN_PT1000_TEMP)
				{
					SetError(ProbeError.MinError);
					dLastReading = MIN_PT1000_TEMP;
					return false;
				}

				if (bJustCalibrated)
				{
					bJustCalibrated = false;
					dLastReadingWithAtoDCal = dLastReading;
				}
				else
				{
					// A drift of more than MAX_CHANGE_BEFORE_ATOD_CAL degrees requests an A-to-D
					// calibration on the next conversion and moves the baseline.
					if (Fabs(dLastReading - dLastReadingWithAtoDCal) > MAX_CHANGE_BEFORE_ATOD_CAL)
					{
						dLastReadingWithAtoDCal = dLastReading;
						bRequestCalibration = true;
					}
				}
			}
			else if (ProbeType == PalmProbeType.PTTP)
			{
				// OK, we have two calibration points in M and T. Use these.

				if (x0 <= x)
					x0 = x + 1;

				// Thermistor interpolation runs on reciprocals. Counts and resistances are
				// inverted with the scale constants shown, interpolated linearly, clamped, and
				// inverted back to ohms before the Steinhart-Hart step.
				xlo = 1048320.0 / x;
				xhi = 1048320.0 / x0;
				x2 = 5760.0 / x1;
				x1 = 5760.0 / f0;

				rImpedance = ((x1 - x2) / (xlo - xhi)) * (1048320.0 / ui32Tmp - xhi) + x2;

				// Both bounds are positive and finite, so the resistance passed to the logarithm
				// is too.
				if (rImpedance < 1.8534211878573174E-3)
				{
					rImpedance = 1.8534211878573174E-3;
				}
				else if (rImpedance > 1129.4117647058824)
				{
					rImpedance = 1129.4117647058824;
				}

				rImpedance = 5760.0 / rImpedance;

				dLastReading = pt1000_HartSteinhart(rImpedance, ref PT);

				if (dLastReading > MAX_THERMISTOR_TEMP)
				{
					SetError(ProbeError.MaxError);
					dLastReading = MAX_THERMISTOR_TEMP;
					return false;
				}
				else if (dLastReading < MIN_THERMISTOR_TEMP)
				{
					SetError(ProbeError.MinError);
					dLastReading = MIN_THERMISTOR_TEMP;
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// True only when the current error is a read error and the one before it was not a read,
		/// calibration or type error. Example: NoError then ReadError gives true; a second
		/// SetError(ReadError) makes LastError ReadError and gives false.
		/// </summary>
		public bool IsFirstTimeReadError()
		{
			if ((Error == ProbeError.ReadError) &&
				(IsError(LastError) == false))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Errors that block readings; MaxError, MinError and SensorError are not in the set.
		/// </summary>
		public static bool IsError(ProbeError err)
		{
			return ((err == ProbeError.CalDataError) || (err == ProbeError.ReadError) || (err == ProbeError.ProbeTypeError));
		}

        /// <summary>
        /// Throws instead of returning zero, so an unsupported counter surfaces as an exception in
        /// GetTicks callers.
        /// </summary>
        public static Int64 QueryPerformanceCounter()
        {
            Int64 Time = 0;
            if (QueryPerformanceCounterCE(ref Time) == 0)
            {
                throw new SystemException("The hardware does not support a high frequency counter.");
            }

            return Time;
        }

        public static Int64 QueryPerformanceFrequency()
        {
            Int64 Freq = 0;
            if (QueryPerformanceFrequencyCE(ref Freq) == 0)
            {
                throw new System.SystemException("The hardware does not support a high frequency counter.");
            }
            return Freq;

        }

        /// <summary>
        /// Time in 100 ns units so it can be added to DateTime ticks: counter * 1e7 / frequency.
        /// Example: frequency 3,686,400 and counter 7,372,800 give 20,000,000, which is two
        /// seconds. A frequency of exactly 1000 uses Environment.TickCount milliseconds times 10000
        /// instead.
        /// </summary>
        public Int64 GetTicks()
        {
            if (QueryPerformanceFrequency() != 0)
            {
                if (QueryPerformanceFrequency() != 1000)
                {
                    return (Int64)(1e7 * QueryPerformanceCounter() / QueryPerformanceFrequency());
                }
                else
                {
                    return (Int64)Environment.TickCount * 10000;
                }
            }
            else
            {
                return (Int64)Environment.TickCount * 10000;
            }
        }

        /// <summary>
        /// Events Call back
        /// </summary>
        /// 
        public void GenerateUpdateEvent()
        {

            // The event carries the last reading when there is no error and the sentinel
            // otherwise, stamped with initTime plus the elapsed ticks. Thread.Sleep(0) after
            // raising the event yields the rest of the time slice.
            double vReading = dNO_READING_YET;

            PalmProbeEventArgs e = new PalmProbeEventArgs();


            if (Error == ProbeError.NoError)
            {

                e.Reading = dLastReading;
            }
            else
            {
                e.Reading = vReading;
            }
            Int64 ticksSinceInit = GetTicks() - initTickCount;
            e.ReadingTime = initTime.AddTicks(ticksSinceInit);
            oldTickDiff = ticksSinceInit;
                  
                    
            PalmProbe.GenerateEvent(e);
            Thread.Sleep(0);
        }

        protected internal static bool isNoReading(Double test) 
        {
            // True within 0.01 of the sentinel, so values close to it still count as no reading.
            if (test > dNO_READING_YET - 1e-2 && test < dNO_READING_YET + 1e-2)
                return true;
            return false;
        }

		#region Additional methods from ds_probe.c

		/// <summary>
		/// Restarts after a power transition or a range or sensor error. It force-closes the port,
		/// pulses the probe reset, clears both error fields and ErrorCount, and sets the schedule
		/// from Environment.TickCount.
		/// </summary>
		internal void StartProbeAgain()
		{
			comms_CloseSerialPort(true);
			comms_ResetProbe();
			Error = ProbeError.NoError;
			LastError = ProbeError.NoError;
			ErrorCount = 0;
			dtNextSampleTime = System.Environment.TickCount;
		}

		/// <summary>
		/// Start and end events bracket each probe scan; pt1000_ReadProbesData raises one of each
		/// on every path after the port opens.
		/// </summary>
		private void DoStartScan()
		{
			PalmProbe.GenerateStartEvent();

		}
        
		public void DoEndScan()
		{
			PalmProbe.GenerateEndEvent();
		}

		#endregion
        /// <summary>
        /// Set by dse_RunAtReadingDue so that its next call performs only an ambient read.
        /// </summary>
        private bool dse_DoAmbient_and_return;
        private Int64 oldTickDiff;

        /// <summary>
        /// Function of one value given a calibration set; pt1000_Bisection and pt1000_Secant solve
        /// fd(x) = y with it.
        /// </summary>
        public delegate double calcFuncDelegate(double e_val, ref CalDataType cdt);
    }//EOC ProbeThread

    #endregion //Scan thread
}//EON TORLANOR
