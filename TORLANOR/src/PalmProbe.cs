/*
 * Gives the rest of the program one static entry point to a probe worker object that runs its loop
 * on a thread of its own. PalmProbeOpen creates the ProbeThread and starts it. Most other calls
 * take LockCOMObject, check that the worker is running and forward to the matching ci_ method,
 * throwing LibraryException when it is not. The port-open and version queries answer without a
 * running worker instead. PalmProbeClose raises the worker's quit flag and waits until it reports
 * finished. PalmProbeEventArgs carries a reading and its time, and the internal Generate methods
 * raise the reading and scan start and end events on thread-pool threads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace TORLANOR
{
    /// <summary>
    /// Reading and ReadingTime wrap the internal fields, which code in the same assembly may also
    /// set directly.
    /// </summary>
    public class PalmProbeEventArgs: System.EventArgs
    {
        internal double pReading;
        internal DateTime pReadingTime;

        public double Reading
        {
            get { return pReading; }
            set { pReading = value; }
        }

        public DateTime ReadingTime
        {
            get { return pReadingTime; }
            set { pReadingTime = value; }
        }
    }

    sealed class PalmProbe
    {
        /// <summary>
        /// t, pt and threadRunning describe the single worker shared by all callers; Open starts no
        /// second one while threadRunning is true.
        /// </summary>
        private static Thread t;
        private static ProbeThread pt;
        static bool threadRunning = false;
        /// <summary>
        /// The handler lists are kept by hand so the accessors below can combine them and the
        /// Generate methods can test them for null.
        /// </summary>
        static PalmProbeEventHandler readingHandlers;
        static PalmProbeStartScanEventHandler startScanHandlers;
        static PalmProbeEndScanEventHandler endScanHandlers;

        public static event PalmProbeEventHandler PalmProbeEvent
        {
            // On static accessors Synchronized locks on the type, so two subscriptions at the same
            // time cannot both read the old list and lose one handler.
            [MethodImpl(MethodImplOptions.Synchronized)] 
            add { readingHandlers = (PalmProbeEventHandler)Delegate.Combine(readingHandlers, value); }
            [MethodImpl(MethodImplOptions.Synchronized)] 
            remove { readingHandlers = (PalmProbeEventHandler)Delegate.Remove(readingHandlers, value); }
        }

        public static event PalmProbeStartScanEventHandler StartScanEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { startScanHandlers = (PalmProbeStartScanEventHandler)Delegate.Combine(startScanHandlers, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { startScanHandlers = (PalmProbeStartScanEventHandler)Delegate.Remove(startScanHandlers, value); }
        }
        public static event PalmProbeEndScanEventHandler EndScanEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { endScanHandlers = (PalmProbeEndScanEventHandler)Delegate.Combine(endScanHandlers, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { endScanHandlers = (PalmProbeEndScanEventHandler)Delegate.Remove(endScanHandlers, value); }
        }

        ~PalmProbe()
        {
            if (pt != null)
            {
                pt.quit = false;
                while (!pt.finished)
                    Thread.Sleep(0);
            }
        }

        internal static void GenerateEvent(PalmProbeEventArgs args)
        {
            // Returns at once and the handlers run later on a pool thread, so the caller never
            // waits and the order between queued events is not fixed; with no handler the args are
            // dropped.
            if (readingHandlers != null) ThreadPool.QueueUserWorkItem(new WaitCallback(GenerateEventCB), args);
        }

        internal static void GenerateStartEvent()
        {
            if (startScanHandlers != null) ThreadPool.QueueUserWorkItem(new WaitCallback(GenerateStartEventCB));
        }

        internal static void GenerateEndEvent()
        {
            if (endScanHandlers != null) ThreadPool.QueueUserWorkItem(new WaitCallback(GenerateEndEventCB));
        }

        /// <summary>
        /// The list is read again here, so a handler removed after queuing is not called. Any
        /// NullReferenceException, whether the list turned null between the check and the call or a
        /// handler threw it, is swallowed; other exceptions are not caught.
        /// </summary>
        internal static void GenerateStartEventCB(Object o)
        {
            try
            {
                if (startScanHandlers!=null)
                {
                    startScanHandlers(null, new System.EventArgs());
                }
            }
            catch (NullReferenceException)
            {
            }
        }

        internal static void GenerateEndEventCB(Object o)
        {
            try
            {
                if (endScanHandlers!=null)
                {
                    endScanHandlers(null, new System.EventArgs());
                }
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Same pattern for readings; the state must be a PalmProbeEventArgs, or the cast throws
        /// before the try is reached.
        /// </summary>
        internal static void GenerateEventCB(Object stateInfo)
        {
            PalmProbeEventArgs args = (PalmProbeEventArgs)stateInfo;
            try
            {
                if (readingHandlers!=null)
                    readingHandlers(null, args);
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Serializes every call into the worker object; Open checks and starts under it too, so
        /// two calls to Open at once cannot start two threads.
        /// </summary>
        public static object LockCOMObject = new object();

        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private PalmProbe()// Prevent instances of COM object of this class
        {
        }

        /// <summary>
        /// Returns NoError and changes nothing when a worker is already running, even if another
        /// port is given.
        /// </summary>
        public static PPRetType PalmProbeOpen(string port)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                {
                    // The thread for the instrument interface is already running
                    return PPRetType.NoError;
                }

                pt = new ProbeThread();
                pt.finished = false;
                t = new Thread(new ThreadStart(pt.ci_thread));
                // Set before Start, so the port is in place when the thread begins.
                pt.m_sComPort = port;
                t.Start();

                // Set only after Start and still inside the lock, so calls that take the lock see
                // a running worker only once its thread has started.
                threadRunning = true;
                return PPRetType.NoError;
            }
        }

        /// <summary>
        /// Only the quit flag is set under the lock. The wait for finished happens outside it,
        /// spinning with Sleep(0), so this call blocks until the worker reports it is done; pt is
        /// kept.
        /// </summary>
        public static PPRetType PalmProbeClose()
        {
            if (threadRunning && pt != null)
            {
                lock (LockCOMObject)
                {
                    pt.quit = true;
                }

                while (!pt.finished)
                    Thread.Sleep(0);

                threadRunning = false;
                t = null;
            }

            return PPRetType.NoError;
        }

        /// <summary>
        /// Like the calls below, both the running check and the forwarded call happen under the
        /// lock, so no two ci_ calls run at the same time.
        /// </summary>
        public static PPRetType PalmProbeInhibitReadings(bool inhibit)
        {
            lock(LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_InhibitReadings(inhibit);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeStart()
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_Start();
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeEnd()
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_End();
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeGetReading(out double result)
        {
            result = 0.0;
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_GetReading(out result);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeSetUpdateInterval(int seconds)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_SetUpdateInterval(seconds);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeGetProbeType(out PalmProbeType probeType)
        {
            probeType = PalmProbeType.PTPP;
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_GetProbeType(out probeType);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeResetProbe(ref bool result)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_ResetProbe(ref result);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeGetExtendedError(ref ProbeError result)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_GetExtendedError(ref result);
                throw new LibraryException("Library not open.");
            }
        }

        /// <summary>
        /// Here a closed library is not an error: result becomes false and NoProbe is returned.
        /// </summary>
        public static PPRetType PalmProbeIsPortOpen(ref bool result)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_IsPortOpen(ref result);
                else
                {
                    result = false;
                    return PPRetType.NoProbe;
                }
            }
        }

        public static PPRetType PalmProbeOpenSerialPort(out bool pState)
        {
            pState = false;

            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_OpenSerialPort(out pState);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeCloseSerialPort()
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_CloseSerialPort();
                throw new LibraryException("Library not open.");
            }
        }

        /// <summary>
        /// The int result becomes a bool for the worker, 0 meaning false and any other value true,
        /// and then goes back as 0 or 1; an input of 5 that stays true comes back as 1.
        /// </summary>
        public static PPRetType PalmProbeReadModbus(ref int result, byte identification, short address, short noRegisters, ref byte[] arrayBytes, short retries)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                {
                    bool res;

                    if (result == 0)
                        res = false;
                    else
                        res = true;
                    PPRetType r = pt.ci_ReadModbus(ref res, identification, address, noRegisters, ref arrayBytes, retries);
                    if (res)
                        result = 1;
                    else
                        result = 0;
                    return r;
                }
                throw new LibraryException("Library not open.");
            }
        }

        /// <summary>
        /// Same int-to-bool round trip as PalmProbeReadModbus.
        /// </summary>
        public static PPRetType PalmProbeWriteModbus(ref int result, byte identification, short address, short noRegisters, ref byte[] arrayBytes, short retries)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                {
                    bool res;

                    if (result == 0)
                        res = false;
                    else
                        res = true;
                    PPRetType r = pt.ci_WriteModbus(ref res, identification, address, noRegisters, ref arrayBytes, retries);
                    if (res)
                        result = 1;
                    else
                        result = 0;
                    return r;
                }
                throw new LibraryException("Library not open.");
            }
        }

        /// <summary>
        /// Same int-to-bool round trip as PalmProbeReadModbus.
        /// </summary>
        public static PPRetType PalmProbeReadProbesData(ref int result)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                {
                    bool res;

                    if (result == 0)
                        res = false;
                    else
                        res = true;
                    PPRetType r = pt.ci_ReadProbesData(ref res);
                    if (res)
                        result = 1;
                    else
                        result = 0;
                    return r;
                }
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeReturnProbeType(out PalmProbeType result)
        {
            result = PalmProbeType.PTPP;
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_ReturnProbeType(out result);
                throw new LibraryException("Library not open.");
            }
        }

        /// <summary>
        /// dt is taken by ref but handed on by value, so the caller's variable is not changed.
        /// </summary>
        public static PPRetType PalmProbeSetNextSampleTime(ref DateTime dt)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_SetNextSampleTime(dt);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeGetNextSampleTime(out DateTime dt)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_GetNextSampleTime(out dt);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeGetSampleTime(out DateTime dt)
        {
            dt = DateTime.Now;
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_GetSampleTime(out dt);
                throw new LibraryException("Library not open.");
            }
        }

        public static PPRetType PalmProbeGetProbeInfo(out ProbeInfoType pit)
        {
            pit = new ProbeInfoType();

            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_GetProbeInfo(out pit);
                throw new LibraryException("Library not open.");
            }
        }

        /// <summary>
        /// Entering LockCOMObject again through PalmProbeGetProbeInfo works because a Monitor lock
        /// can be re-entered by the thread that holds it; only the return code of the probe-type
        /// call is passed back.
        /// </summary>
        public static PPRetType PalmProbeGetProbeInfoEx(out ProbeInfoType pit, out PalmProbeType prt)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                {
                    PalmProbeGetProbeInfo(out pit);
                    return pt.ci_ReturnProbeType(out prt);
                }
                throw new LibraryException("Library not open.");
            }
        }

        /// <summary>
        /// With no running worker this returns the executing assembly's version as
        /// major.minor.build, formatted for the current culture, together with NoError.
        /// </summary>
        public static PPRetType PalmProbeGetVersionNumber(out string versionNumberString)
        {
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_GetVersionNumber(out versionNumberString);
                versionNumberString = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}.{2}",
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major,
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor,
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build);
                
                return PPRetType.NoError;
            }
        }

        /// <summary>
        /// The string starts empty and is passed by ref for the worker to fill.
        /// </summary>
        public static PPRetType PalmProbeGetProbeVersionNumber(out string versionNumberString)
        {
            versionNumberString = "";
            lock (LockCOMObject)
            {
                if (threadRunning)
                    return pt.ci_GetProbeVersionNumber(ref versionNumberString);
                throw new LibraryException("Library not open.");
            }
        }
    }
}
