/*
 * Puts three kinds of temperature probe behind one object: a serial probe driven through the
 * static PalmProbe API, a USB probe object, and a Bluetooth probe over a BluetoothClient serial
 * connection. Each transport's reading event is converted to NewReadingEventArgs and raised
 * through the single NewReading event. SetActiveProbe is the one switching point: it tears down
 * every transport other than the requested one, then opens that one with the stored update
 * interval and inhibit flag. Connect and disconnect calls, USB attach and detach notifications and
 * Bluetooth drops drive it, and USB detach and Bluetooth loss are announced with a no-reading
 * event. Scan notifications from the serial library show and hide a ScanningWindow on the UI
 * thread.
 */
using System;
using System.Reflection;
using TORLANOR.ThermaPalm;
using System.Windows.Forms;
using InTheHand.Net.Sockets;
using InTheHand.Net;
namespace TORLANOR
{
    /// <summary>
    /// Event object for <see cref="TORLANORProbes.NewReading" /> event.
    /// </summary>
    public class NewReadingEventArgs : EventArgs
    {
        /// <summary>
        /// Reading value read from probe in Celcius.
        /// </summary>
        public decimal Value;
        /// <summary>
        /// Time and date of reading being taken from probe.
        /// </summary>
        public DateTime ReadingTakenAt;
        /// <summary>
        /// Values of the number of valid decimal places. For normal
        /// operation this will be 1 however if probe has been replaced
        /// and this actually in test mode then it could be 2.
        /// </summary>
        public int NumberOfValidDecimalPlaces;

        /// <summary>
        /// A value of 0 in noDecimalPlacesValid is passed together with -5555.55 to stand for
        /// "no valid reading", the serial probe's and the handheld's no-reading value.
        /// </summary>
        internal NewReadingEventArgs(decimal value, DateTime takenAt, int noDecimalPlacesValid)
        {
            this.Value = value;
            this.ReadingTakenAt = takenAt;
            this.NumberOfValidDecimalPlaces = noDecimalPlacesValid;
        }

        /// <summary>
        /// The decimal places come from the type the serial library currently reports, not from the
        /// event: PTTP gives 2 and any other type gives 1. The reading time is the probe's own.
        /// </summary>
        internal NewReadingEventArgs(PalmProbeEventArgs value)
        {
            PalmProbeType ppt;
            PalmProbe.PalmProbeReturnProbeType(out ppt);
            this.NumberOfValidDecimalPlaces = ppt == PalmProbeType.PTTP ? 2 : 1;
            this.ReadingTakenAt = value.ReadingTime;
            this.Value = (decimal)value.Reading;
        }

        /// <summary>
        /// USB and Bluetooth readings always claim 1 decimal place and are timestamped with the
        /// local clock when converted.
        /// </summary>
        internal NewReadingEventArgs(USBProbe.USBProbeObject.NewReadingEventArgs value)
        {
            this.NumberOfValidDecimalPlaces = 1;
            this.ReadingTakenAt = DateTime.Now;
            this.Value = value.Reading;
        }

        internal NewReadingEventArgs(BluetoothProbeNewReadingEventArgs value)
        {
            this.NumberOfValidDecimalPlaces = 1;
            this.ReadingTakenAt = DateTime.Now;
            this.Value = value.Reading;
        }
    }

    /// <summary>
    /// This class provides support for all type of TORLANOR probes on Palm and CE devices.
    /// </summary>
    public class TORLANORProbes : IDisposable
    {
        /// <summary>
        /// Backing delegates for the two events. Add and remove lock on this instance, and each
        /// raise copies the delegate to a local first, so a handler removed on another thread
        /// between the null check and the call cannot leave a null to invoke.
        /// </summary>
        EventHandler<NewReadingEventArgs> _newReading;
        EventHandler<EventArgs> _buttonPressed;
        /// <summary>
        /// Event raised when <see cref="PalmProbe"/> raises an event to signal a new reading from probe.
        /// </summary>
        public event EventHandler<NewReadingEventArgs> NewReading
        {
            add
            {
                lock (this)
                    this._newReading += value;
            }
            remove
            {
                lock (this)
                    this._newReading -= value;
            }
        }

        /// <summary>
        /// Event raised when Bluetooth probe button is pressed. Use this
        /// to trigger reads in other code.
        /// </summary>
        public event EventHandler<EventArgs> ButtonPressed
        {
            add
            {
                lock (this)
                    this._buttonPressed += value;
            }
            remove
            {
                lock (this)
                    this._buttonPressed -= value;
            }
        }

        /// <summary>
        /// Stored interval, which SetActiveProbe hands to each transport it opens, so a value set
        /// before connecting still reaches the probe.
        /// </summary>
        TimeSpan _updateInterval;
        /// <summary>
        /// Gets or sets the probe update interval.
        /// <para>Valid values are between 1 and 3600 seconds.</para>
        /// <para>Default value is 1 in which case there will be an update once per second.</para>
        /// </summary>
        public TimeSpan UpdateInterval
        {
            get { return _updateInterval;; }
            // The value is always stored, but live transports receive it only when it lies
            // strictly between 0 and 3600 seconds. The serial library takes whole seconds, so 90.7
            // seconds reaches it as 90.
            set 
            {
                this._updateInterval = value;
                if (value.TotalSeconds > 0 && value.TotalSeconds < 3600)
                {
                    if (_bluetoothProbe != null)
                        _bluetoothProbe.UpdateInterval = value;
                    if (_usbProbe != null)
                        _usbProbe.UpdateInterval = value;
                    // The serial library is called only when a COM port has been given and it
                    // reports the port open.
                    if (!string.IsNullOrEmpty(_palmProbeOpenOn))
                    {
                        bool isopen = false;
                        PalmProbe.PalmProbeIsPortOpen(ref isopen);
                        if (isopen)
                            PalmProbe.PalmProbeSetUpdateInterval((int)value.TotalSeconds);
                    }
                }
            }
        }
        /// <summary>
        /// Stored inhibit flag, also passed to transports when SetActiveProbe opens them.
        /// </summary>
        bool _inhibitUpdates;
        /// <summary>
        /// Gets or sets whether probe output should be inhibited. If inhibited
        /// then no <see cref="TORLANORProbes.NewReading"/> events will be sent.
        /// </summary>
        /// <para>Default value is <c>false</c></para>
        public bool InhibitUpdates
        {
            get { return _inhibitUpdates; }
            set 
            {
                // Unlike the interval, the flag has no range check and goes to every live
                // transport, with the same open-port check for the serial probe.
                _inhibitUpdates = value;
                if (_bluetoothProbe != null)
                    _bluetoothProbe.InhibitReadings = value;
                if (_usbProbe != null)
                    _usbProbe.InhibitReadings = value;
                if (!string.IsNullOrEmpty(_palmProbeOpenOn))
                {
                    bool isopen = false;
                    PalmProbe.PalmProbeIsPortOpen(ref isopen);
                    if (isopen)
                        PalmProbe.PalmProbeInhibitReadings(value);
                }
            }
        }

        /// <summary>
        /// Returns the <see cref="ProbeType"/> of currently active probe.
        /// </summary>
        public ProbeType TypeOfProbe { get; private set; }

        /// <summary>
        /// Returns detected probe information. Returns <c>null</c> if unable
        /// to determine probe information for attached probe.
        /// </summary>
        public ProbeInfoType? ProbeInformation
        {
            get
            {
                // Each probe type reports its details differently. Types with no source of
                // details, including Unknown and CheckingForSerialProbe, reach the default and
                // give null.
                ProbeInfoType probeInfo = new ProbeInfoType();
                switch (TypeOfProbe)
                {
                    case ProbeType.PdaProbeThermistor:
                    case ProbeType.PdaProbePt1000:
                        if (PalmProbe.PalmProbeGetProbeInfo(out probeInfo) == PPRetType.NoProbe)
                            return null;
                        return probeInfo;
                    case ProbeType.BluetoothProbe:
                        _bluetoothProbe.GetProbeInformation(ref probeInfo);
                        return probeInfo;
                    case ProbeType.LowCostUSBProbe:
                        // The USB probe has no query call, so a one-shot handler is attached, a
                        // reading is requested and DoEvents pumps messages until the handler fills
                        // _cacheUSBProbe or 2 seconds pass; a timeout gives null. Calibration date
                        // and serial number come from that reading. Other UI messages run during
                        // the wait, and the same reading also reaches NewReading through
                        // USBProbeNewReadingX.
                        _usbProbe.NewReading += new EventHandler<USBProbe.USBProbeObject.NewReadingEventArgs>(SingleEventHandlerUSBProbe);
                        try
                        {
                            // Cleared before the request so a reading cached by an earlier call is
                            // not taken as the answer.
                            _cacheUSBProbe = null;
                            _usbProbe.RequestReading();
                            DateTime dt = DateTime.Now  + new TimeSpan(0, 0, 2);
                            while (_cacheUSBProbe == null)
                            {
                                if (DateTime.Now > dt)
                                    return null;
                                System.Windows.Forms.Application.DoEvents();
                            }
                            probeInfo.CalDay = _cacheUSBProbe.CalibratedAt.Day;
                            probeInfo.CalMonth = _cacheUSBProbe.CalibratedAt.Month;
                            probeInfo.CalYear = _cacheUSBProbe.CalibratedAt.Year;
                            probeInfo.ProbeType = "USB Probe";
                            probeInfo.SerialNo = _cacheUSBProbe.SerialNumber;
                            return probeInfo;
                        }
                        finally
                        {
                            // Runs on success and timeout alike; a new delegate for the same
                            // method and target compares equal, so this removes the handler
                            // attached above.
                            _usbProbe.NewReading -= new EventHandler<USBProbe.USBProbeObject.NewReadingEventArgs>(SingleEventHandlerUSBProbe);
                        }
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Latest USB reading seen by SingleEventHandlerUSBProbe; null means none has arrived since
        /// ProbeInformation last requested one.
        /// </summary>
        private USBProbe.USBProbeObject.NewReadingEventArgs _cacheUSBProbe;
        private void SingleEventHandlerUSBProbe(object sender, USBProbe.USBProbeObject.NewReadingEventArgs e)
        {
            _cacheUSBProbe = e;
        }


        /// <summary>
        /// Returns Version number of TORLANOR SDK.
        /// </summary>
        public static string VersionNumber { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }

        /// <summary>
        /// Returns details about any error condition set on probe.
        /// </summary>
        public ProbeErrors ExtendedError
        {
            get
            {
                // While still searching for a serial probe, any failure to read the error, whether
                // an exception or a return other than NoError, is reported as ReadError.
                if (TypeOfProbe == ProbeType.CheckingForSerialProbe)
                {
                    ProbeError result = ProbeError.NoError;
                    try { if (PalmProbe.PalmProbeGetExtendedError(ref result) == PPRetType.NoError) return ProbeErrorToProbeErrors(result); }
                    catch (LibraryException)
                    {
                        return ProbeErrors.ReadError;
                    }
                    return ProbeErrors.ReadError;
                }
                else if (TypeOfProbe == ProbeType.PdaProbePt1000  || TypeOfProbe == ProbeType.PdaProbeThermistor)
                {
                    // For identified serial probes the return code is ignored and whatever the
                    // library wrote into result is mapped; USB, Bluetooth and Unknown always
                    // report NoError.
                    ProbeError result = ProbeError.NoError;
                    PalmProbe.PalmProbeGetExtendedError(ref result);
                    return ProbeErrorToProbeErrors(result);

                }
                else
                    return ProbeErrors.NoError;
            }
        }

        /// <summary>
        /// Maps the library error enum onto the public one by matching name; NoError and any value
        /// not listed give NoError.
        /// </summary>
        static ProbeErrors ProbeErrorToProbeErrors(ProbeError result)
        {
            switch (result)
            {
                case ProbeError.ReadError:
                    return ProbeErrors.ReadError;
                case ProbeError.SensorError:
                    return ProbeErrors.SensorError;
                case ProbeError.MaxError:
                    return ProbeErrors.MaxError;
                case ProbeError.MinError:
                    return ProbeErrors.MinError;
                case ProbeError.ProbeTypeError:
                    return ProbeErrors.ProbeTypeError;
                case ProbeError.CalDataError:
                    return ProbeErrors.CalDataError;
            }
            return ProbeErrors.NoError;
        }
        /// <summary>
        /// Allows you to override when the next reading is expected from the probe.
        /// </summary>
        /// <param name="value">Future date and time for requesting reading from probe.</param>
        public void OverrideNextReadingTime(DateTime value)
        {
        }


        /// <summary>
        /// Reset probe.
        /// </summary>
        public void ResetProbe()
        {
            // Only the serial probe is reset. The reset call is made three times in a row, and
            // only when a COM port was given and the library reports it open.
            if (!string.IsNullOrEmpty(_palmProbeOpenOn))
            {
                bool opened = false;
                PalmProbe.PalmProbeIsPortOpen(ref opened);
                if (opened)
                {
                    PalmProbe.PalmProbeResetProbe(ref opened);
                    PalmProbe.PalmProbeResetProbe(ref opened);
                    PalmProbe.PalmProbeResetProbe(ref opened);
                }
            }
        }

        /// <summary>
        /// Live Bluetooth connection. SetActiveProbe treats a non-null value as the marker that
        /// Bluetooth is open, and it is set together with _bluetoothProbe after a successful
        /// connect.
        /// </summary>
        BluetoothClient _bluetoothClient;
        /// <summary>
        /// Address from the last ConnectToBluetoothProbe call, reused when a dropped probe is
        /// reconnected; DisconnectFromBluetoothProbe clears it.
        /// </summary>
        BluetoothAddress _bluetoothToConnect;
        USBProbe.USBProbeObject _usbProbe;
        readonly USBProbeDetection _detectUSBProbe;//detect if a usb probe attched
        BluetoothProbe _bluetoothProbe;
        /// <summary>
        /// COM port of the serial probe. A non-empty value is the only test made before calling the
        /// serial library, and Dispose resets it to empty.
        /// </summary>
        string _palmProbeOpenOn;
        /// <summary>
        /// Captured from the thread that opens the serial probe; banner updates are posted to it.
        /// </summary>
        WindowsFormsSynchronizationContext _uiContext;
        /// <summary>
        /// Banner state: the window is non-null only while shown, and _scansRunning counts started
        /// scans minus ended ones.
        /// </summary>
        ScanningWindow _scanningWindow;
        int _scansRunning;

        /// <summary>
        /// Scan start and end come on pool threads and may arrive in either order; the banner is
        /// shown on the UI thread while more scans have started than ended.
        /// </summary>
        void PalmProbe_StartScanEvent(object sender, EventArgs e)
        {
            // Each post checks the count current when it runs on the UI thread. If an end arrives
            // before its start, the count goes 0, -1, 0, so neither post shows the banner.
            System.Threading.Interlocked.Increment(ref _scansRunning);
            _uiContext.Post(ShowScanningWindow, null);
        }

        void PalmProbe_EndScanEvent(object sender, EventArgs e)
        {
            System.Threading.Interlocked.Decrement(ref _scansRunning);
            _uiContext.Post(ShowScanningWindow, null);
        }

        void ShowScanningWindow(object state)
        {
            // At most one window exists. It is created when scans are running and none is shown,
            // and it is closed and cleared once the count drops to zero or below.
            if (_scansRunning > 0 && _scanningWindow == null)
            {
                _scanningWindow = new ScanningWindow();
                _scanningWindow.Show();
            }
            else if (_scansRunning <= 0 && _scanningWindow != null)
            {
                _scanningWindow.Close();
                _scanningWindow = null;
            }
        }

        /// <summary>
        /// Instantiates an instance of the TORLANORProbes class.
        /// </summary>
        public TORLANORProbes()
        {
            // USB attach and detach notifications start here, so the active probe can switch to
            // USB before any connect call. No transport exists yet, so the two setters below only
            // store their values.
            _detectUSBProbe = new USBProbeDetection();
            _detectUSBProbe.probeStatusChange += new EventHandler<USBProbeDetectedEventArgs>(detectUSBProbe_probeStatusChange);
            UpdateInterval = new TimeSpan(0, 0, 1);
            InhibitUpdates = false;
            TypeOfProbe = ProbeType.Unknown;
        }

        /// <summary>
        /// Connects to a Bluetooth probe with given endpoint.
        /// </summary>
        /// <param name="endPoint">Bluetooth endpoint to connect to e.g. 00179400E134.</param>
        public void ConnectToBluetoothProbe(BluetoothAddress endPoint)
        {
            // The address is kept for reconnects, and clearing the flag lets a later drop
            // reconnect. If a Bluetooth client already exists, SetActiveProbe keeps it and
            // connects nothing new. TypeOfProbe becomes BluetoothProbe only when the first reading
            // arrives.
            _bluetoothToConnect = endPoint;
            isDisconnectingBluetooth = false;
            SetActiveProbe(ProbeType.BluetoothProbe);
        }

        bool isDisconnectingBluetooth = false;
        /// <summary>
        /// Commands library to disconnect from Bluetooth probe and detect any active
        /// probes again.
        /// </summary>
        public void DisconnectFromBluetoothProbe()
        {
            _bluetoothToConnect = null;
            // Tells the disconnect handler to skip its next reconnect; the handler clears the flag
            // when it uses it.
            isDisconnectingBluetooth = true;
            // Set before switching because SetActiveProbe leaves TypeOfProbe unchanged when no COM
            // port has been given, which would otherwise still report Bluetooth.
            TypeOfProbe = ProbeType.CheckingForSerialProbe;
            EventHandler<NewReadingEventArgs> newReading = _newReading;
            // Listeners get the no-reading value with 0 valid places to mark the loss before the
            // next probe is chosen.
            if (newReading != null)
                newReading(this, new NewReadingEventArgs(BluetoothProbeNewReadingEventArgs.NoReading, DateTime.Now, 0));

            // An attached USB probe is preferred over serial probing.
            if (USBProbe.IsUSBProbeAttached)
                SetActiveProbe(ProbeType.LowCostUSBProbe);
            else
                SetActiveProbe(ProbeType.CheckingForSerialProbe);
        }

        /// <summary>
        /// Call this function to start reading from an internal COM port probe
        /// such as one wired into Waypoint V or a Rheometrix Mobile MX1000.
        /// PdaProbeThermistor or PdaProbePt1000 will be returned.
        /// </summary>
        /// <param name="comPort">COM port, e.g. COM1 or COM9</param>
        public void ConnectToSerialProbe(string comPort)
        {
            // Stored before switching because SetActiveProbe reads it both to close the serial
            // port and to reopen it.
            _palmProbeOpenOn = comPort;
            // A USB or Bluetooth probe that is already active takes priority. The COM port is only
            // stored and is opened later when the active probe changes to serial. A serial probe
            // already open is closed first, so a second call reopens it once, on the new port.
            if (TypeOfProbe != ProbeType.LowCostUSBProbe && TypeOfProbe != ProbeType.BluetoothProbe)
                SetActiveProbe(ProbeType.CheckingForSerialProbe);
        }


        /// <summary>
        /// Closes each transport that differs from the requested type, then opens the requested
        /// one. The serial test checks the two identified serial types, so a request for
        /// CheckingForSerialProbe closes the serial port and then reopens it. USB and Bluetooth are
        /// not reopened when already open, and a transport whose preconditions are missing is
        /// skipped, leaving TypeOfProbe as it was.
        /// </summary>
        void SetActiveProbe(ProbeType value)
        {
            if (_usbProbe != null)
            {
                if (value != ProbeType.LowCostUSBProbe)
                {
                    // The handler is removed before closing so no reading from the old USB probe
                    // is raised after the switch.
                    _usbProbe.NewReading -= USBProbeNewReadingX;
                    _usbProbe.Close();
                    _usbProbe.Dispose();
                    _usbProbe = null;
                }
            }

            if (!string.IsNullOrEmpty(_palmProbeOpenOn))
            {
                if (value != ProbeType.PdaProbePt1000 && value != ProbeType.PdaProbeThermistor)
                {
                    try
                    {
                        // Handlers come off before the library stops and the port closes. A
                        // LibraryException from any step is swallowed so the Bluetooth teardown
                        // below still runs.
                        PalmProbe.PalmProbeEvent -= new PalmProbeEventHandler(PalmProbe_PalmProbeEvent);
                        PalmProbe.StartScanEvent -= PalmProbe_StartScanEvent;
                        PalmProbe.EndScanEvent -= PalmProbe_EndScanEvent;
                        PalmProbe.PalmProbeEnd();
                        PalmProbe.PalmProbeClose();
                        PalmProbe.PalmProbeCloseSerialPort();
                    }
                    catch (LibraryException)
                    {
                    }
                }
            }

            if (_bluetoothClient != null)
            {
                if (value != ProbeType.BluetoothProbe)
                {
                    if (_bluetoothProbe != null)
                    {
                        // The probe's handlers are removed before disposal so its events no longer
                        // reach this class once it is being replaced.
                        _bluetoothProbe.probeHasDisconnectedEvent -= new EventHandler<BluetoothProbe.BluetoothDisconnectEventArgs>(_bluetoothProbe_probeHasDisconnectedEvent);
                        _bluetoothProbe.ButtonPressed -= new EventHandler<EventArgs>(_bluetoothProbe_ButtonPressed);
                        _bluetoothProbe.NewReading -= new EventHandler<BluetoothProbeNewReadingEventArgs>(BluetoothNewReading);
                        _bluetoothProbe.Dispose();
                        _bluetoothProbe = null;
                    }
                    _bluetoothClient.Close();
                    _bluetoothClient.Dispose();
                    _bluetoothClient = null;
                }
            }

            switch (value)
            {
                case ProbeType.CheckingForSerialProbe:
                case ProbeType.PdaProbeThermistor:
                case ProbeType.PdaProbePt1000:
                    if (!string.IsNullOrEmpty(_palmProbeOpenOn))
                    {
                        bool isopen = false;
                        PalmProbe.PalmProbeOpen(_palmProbeOpenOn);
                        // The interval in whole seconds, the inhibit flag and the handlers are all
                        // set before PalmProbeStart, so the library starts with current settings.
                        PalmProbe.PalmProbeSetUpdateInterval((int)UpdateInterval.TotalSeconds);
                        PalmProbe.PalmProbeInhibitReadings(InhibitUpdates);
                        PalmProbe.PalmProbeEvent += new PalmProbeEventHandler(PalmProbe_PalmProbeEvent);
                        // The scan banner is shown on the thread that connects, when that is a UI thread.
                        _uiContext = System.Threading.SynchronizationContext.Current as WindowsFormsSynchronizationContext;
                        // Without a Windows Forms context on this thread, scan events are not
                        // subscribed and no banner appears.
                        if (_uiContext != null)
                        {
                            PalmProbe.StartScanEvent += PalmProbe_StartScanEvent;
                            PalmProbe.EndScanEvent += PalmProbe_EndScanEvent;
                        }
                        PalmProbe.PalmProbeStart();
                        PalmProbeType pprt = PalmProbeType.Unknown;
                        // A closed port or a type the library reports as Unknown keeps
                        // CheckingForSerialProbe; PTTP maps to PdaProbeThermistor and PTPP to
                        // PdaProbePt1000.
                        PalmProbe.PalmProbeIsPortOpen(ref isopen);
                        if (isopen)
                        {
                            PalmProbe.PalmProbeGetProbeType(out pprt);
                            if (pprt == PalmProbeType.Unknown)
                                TypeOfProbe = ProbeType.CheckingForSerialProbe;
                            else
                                TypeOfProbe = ConvertPalmProbeTypeToProbeType(pprt);
                        }
                        else
                            TypeOfProbe = ProbeType.CheckingForSerialProbe;
                    }
                    break;

                case ProbeType.LowCostUSBProbe:
                    // A USB object is made only when hardware is reported attached and none exists
                    // yet; it receives the stored settings at creation.
                    if (USBProbe.IsUSBProbeAttached && _usbProbe == null)
                    {
                        _usbProbe = new USBProbe.USBProbeObject() { InhibitReadings = InhibitUpdates, UpdateInterval=UpdateInterval };
                        _usbProbe.NewReading += new EventHandler<USBProbe.USBProbeObject.NewReadingEventArgs>(USBProbeNewReadingX);
                        TypeOfProbe = ProbeType.LowCostUSBProbe;
                    }
                    break;

                case ProbeType.BluetoothProbe:
                    if (_bluetoothClient == null)
                    {
                        // Up to five attempts, each with a fresh client. Only a SocketException
                        // counts as a failed attempt; any other exception leaves this method.
                        // Success sets tryNo to -1 to end the loop, so afterwards -1 means
                        // connected and 0 means all five attempts failed.
                        int tryNo = 5;
                        while (tryNo > 0)
                        {
                            try
                            {

                                _bluetoothClient = new global::InTheHand.Net.Sockets.BluetoothClient();
                                // PIN setting, pairing and authentication are each tried
                                // separately with failures ignored, so one failing step does not
                                // stop the others or the connect; only Connect decides success.
                                try
                                {
                                    _bluetoothClient.SetPin("1234");
                                }
                                catch (Exception) { }
                                try
                                {
                                    _bluetoothClient.SetPin(_bluetoothToConnect, "1234");
                                }
                                catch (Exception) { }
                                try
                                {
                                    global::InTheHand.Net.Bluetooth.BluetoothSecurity.PairRequest(_bluetoothToConnect,"1234");
                                }
                                catch (Exception) { }
                                try
                                {
                                     _bluetoothClient.Authenticate = true;
                                }
                                catch { }
                                _bluetoothClient.Connect(_bluetoothToConnect, global::InTheHand.Net.Bluetooth.BluetoothService.SerialPort);
                                // The connection stream and the stored settings go to
                                // BluetoothProbe, and its reading, button and disconnect events
                                // are routed through this class.
                                _bluetoothProbe = new BluetoothProbe(_bluetoothClient.GetStream(), _bluetoothClient) { InhibitReadings = InhibitUpdates ,UpdateInterval=UpdateInterval};
                                _bluetoothProbe.NewReading += new EventHandler<BluetoothProbeNewReadingEventArgs>(BluetoothNewReading);
                                _bluetoothProbe.ButtonPressed += new EventHandler<EventArgs>(_bluetoothProbe_ButtonPressed);
                                _bluetoothProbe.probeHasDisconnectedEvent += new EventHandler<BluetoothProbe.BluetoothDisconnectEventArgs>(_bluetoothProbe_probeHasDisconnectedEvent);
                                tryNo = -1;
                            }
                            catch (System.Net.Sockets.SocketException socketException)
                            {
                                // The closed client stays in the field; after the last failure the
                                // fallback call below closes and disposes it and clears the field.
                                _bluetoothClient.Close();
                                tryNo--;
                            }
                        }
                        // After five failures a blocking message box warns the user, then serial
                        // probing resumes.
                        if (tryNo > -1)
                        {
                            System.Windows.Forms.MessageBox.Show("Unable to connect to Bluetooth probe", "Bluetooth connection error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            SetActiveProbe(ProbeType.CheckingForSerialProbe);
                        }
                    }
                    break;
            }

        }


        /// <summary>
        /// Listeners get a no-reading event and the active probe falls back to USB if attached,
        /// else serial. When the event asks for a reconnect, one is attempted with the stored
        /// address unless DisconnectFromBluetoothProbe set the flag; the flag is then cleared, so
        /// only one reconnect is skipped.
        /// </summary>
        void _bluetoothProbe_probeHasDisconnectedEvent(object sender, BluetoothProbe.BluetoothDisconnectEventArgs e)
        {
            // Handle the disconnect
            // Generate a bad reading so no readings go to PC!
            EventHandler<NewReadingEventArgs> newReading = _newReading;
            if (newReading != null)
                newReading(sender, new NewReadingEventArgs(BluetoothProbeNewReadingEventArgs.NoReading, DateTime.Now, 0));
            // Set first for the same reason as in DisconnectFromBluetoothProbe: without a COM port
            // the switch below leaves the type unchanged.
            TypeOfProbe = ProbeType.CheckingForSerialProbe;
            SetActiveProbe(USBProbe.IsUSBProbeAttached ? ProbeType.LowCostUSBProbe : ProbeType.CheckingForSerialProbe);
            if (e.TryReconnect)
            {
                if (isDisconnectingBluetooth)
                {
                    isDisconnectingBluetooth = false;
                    return;
                }
                // Try a reconnect...
                SetActiveProbe(ProbeType.BluetoothProbe);
            }
        }

        /// <summary>
        /// Forwards the press with the Bluetooth probe as sender.
        /// </summary>
        void _bluetoothProbe_ButtonPressed(object sender, EventArgs e)
        {
            EventHandler<EventArgs> buttonPressed = _buttonPressed;
            if (buttonPressed != null)
                buttonPressed(sender, e);
        }

        /// <summary>
        /// Any serial type other than PTTP and PTPP becomes Unknown.
        /// </summary>
        static ProbeType ConvertPalmProbeTypeToProbeType(PalmProbeType ppt)
        {
            switch (ppt)
            {
                case PalmProbeType.PTTP:
                    return ProbeType.PdaProbeThermistor;
                case PalmProbeType.PTPP:
                    return ProbeType.PdaProbePt1000;
            }
            return ProbeType.Unknown;
        }

        /// <summary>
        /// Forwards USB readings; the sender passed on is the USB probe object, not this class.
        /// </summary>
        void USBProbeNewReadingX(object sender, USBProbe.USBProbeObject.NewReadingEventArgs e)
        {
            EventHandler<NewReadingEventArgs> newReading = _newReading;
            if (newReading != null)
                newReading(sender, new NewReadingEventArgs(e));
        }

        void BluetoothNewReading(object sender, BluetoothProbeNewReadingEventArgs e)
        {
            // Connecting alone does not set the type, so TypeOfProbe becomes BluetoothProbe only
            // when the first reading arrives.
            TypeOfProbe = ProbeType.BluetoothProbe;
            EventHandler<NewReadingEventArgs> newReading = _newReading;
            if (newReading != null)
                newReading(sender, new NewReadingEventArgs(e));
        }

        void PalmProbe_PalmProbeEvent(object sender, PalmProbeEventArgs e)
        {
            EventHandler<NewReadingEventArgs> newReading = _newReading;
            if (newReading != null)
                newReading(sender, new NewReadingEventArgs(e));
        }

        /// <summary>
        /// Call to release all resources allocated by TORLANORProbes. 
        /// </summary>
        public void Dispose()
        {
            // Tears down the USB detector and every open transport in the same way as
            // SetActiveProbe. Clearing _palmProbeOpenOn stops later UpdateInterval, InhibitUpdates
            // and ResetProbe calls from reaching the serial library.
            if (_detectUSBProbe != null)
            {
                _detectUSBProbe.probeStatusChange -= new EventHandler<USBProbeDetectedEventArgs>(detectUSBProbe_probeStatusChange);
                _detectUSBProbe.Dispose();
            }

            if (!string.IsNullOrEmpty(_palmProbeOpenOn))
            {
                PalmProbe.PalmProbeEvent -= new PalmProbeEventHandler(PalmProbe_PalmProbeEvent);
                PalmProbe.StartScanEvent -= PalmProbe_StartScanEvent;
                PalmProbe.EndScanEvent -= PalmProbe_EndScanEvent;
                try
                {
                    PalmProbe.PalmProbeEnd();
                    PalmProbe.PalmProbeClose();
                    PalmProbe.PalmProbeCloseSerialPort();
                }
                catch (LibraryException)
                {
                }
                _palmProbeOpenOn = string.Empty;
            }

            if (this._usbProbe != null)
            {
                _usbProbe.NewReading -= USBProbeNewReadingX;
                _usbProbe.Close();
                _usbProbe.Dispose();
                _usbProbe = null;
            }
            if (this._bluetoothClient != null)
            {
                if (_bluetoothProbe != null)
                {
                    _bluetoothProbe.probeHasDisconnectedEvent -= new EventHandler<BluetoothProbe.BluetoothDisconnectEventArgs>(_bluetoothProbe_probeHasDisconnectedEvent);
                    _bluetoothProbe.ButtonPressed -= new EventHandler<EventArgs>(_bluetoothProbe_ButtonPressed); ;
                    _bluetoothProbe.NewReading -= new EventHandler<BluetoothProbeNewReadingEventArgs>(BluetoothNewReading);
                    _bluetoothProbe.Dispose();
                    _bluetoothProbe = null;
                }
                this._bluetoothClient.Close();
                this._bluetoothClient.Dispose();
                this._bluetoothClient = null;
            }

        }

        void detectUSBProbe_probeStatusChange(object sender, USBProbeDetectedEventArgs e)
        {
            // On detach the type is reset first, for the reason given in
            // DisconnectFromBluetoothProbe, then serial probing restarts and listeners get a
            // no-reading event. On attach the USB probe takes over, which closes any serial or
            // Bluetooth connection.
            if (e.IsConnected == false)
            {
                TypeOfProbe = ProbeType.CheckingForSerialProbe;
                SetActiveProbe(ProbeType.CheckingForSerialProbe);
                EventHandler<NewReadingEventArgs> newReading = _newReading;
                if (newReading != null)
                    newReading(sender, new NewReadingEventArgs(BluetoothProbeNewReadingEventArgs.NoReading, DateTime.Now, 0));
            }
            else if (e.IsConnected == true)
                SetActiveProbe(ProbeType.LowCostUSBProbe);
        }

        /// <summary>
        /// Returns the number of inputs connected the the bluetooth device.
        /// </summary>
        public int GetNumberOfBluetoothInputs()
        {
            // Without a connected Bluetooth probe, one input is assumed.
            if (_bluetoothProbe != null)
                return _bluetoothProbe.GetNumberOfInputs();
            return 1;
        }

        /// <summary>
        /// Returns the choices for the user to select an input.
        /// </summary>
        public GPICReturnValue GetProbeInputChoices()
        {
            // Gives null when no Bluetooth probe is connected.
            if (_bluetoothProbe != null)
                return _bluetoothProbe.GetProbeInputChoices();
            return null;
        }

        /// <summary>
        /// Changes the bluetooth probe input number to the given value.
        /// </summary>
        public void SetBluetoothInputNo(int value)
        {
            // Ignored when no Bluetooth probe is connected.
            if (_bluetoothProbe != null)
                _bluetoothProbe.SetBluetoothInput(value);
        }

        /// <summary>
        /// Updates the bluetooth sensor input names.
        /// </summary>
        public void UpdateBluetoothNames(string input1, string input2)
        {
            // TypeOfProbe is BluetoothProbe only after the first Bluetooth reading, so names
            // cannot be updated until one has arrived.
            if (this.TypeOfProbe == ProbeType.BluetoothProbe && this._bluetoothProbe != null)
            {
                this._bluetoothProbe.UpdateNames(input1, input2);
            }
        }        

}
}
