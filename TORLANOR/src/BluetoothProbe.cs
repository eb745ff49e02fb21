/*
 * Talks to a Bluetooth probe over a read/write stream using two background threads, both started
 * by the constructor. The write thread keeps sending one fixed information request, paced by
 * UpdateInterval and paused by InhibitReadings. The read thread gathers the replies into
 * fixed-size packets and dispatches each one by its first byte to the shared probe object and to
 * the reading, button and disconnect events. The first lost link or disconnect packet is reported
 * on a fresh thread, which raises the disconnect event and then disposes the probe. The other
 * methods read the last stored probe details or send a packet that renames the sensors.
 */
namespace TORLANOR
{
    using System;
    using System.Net.Sockets;
    using System.Linq;
    using System.Text;

    using InTheHand.Net;
    using InTheHand.Net.Bluetooth;
    using InTheHand.Net.Sockets;
    using System.IO;
    using System.Threading;

    internal class BluetoothProbe : IDisposable
    {
        /// <summary>
        /// Holds one packet as it arrives; after a partial read, readBufferOffset points past the
        /// bytes received so far and the next read fills only the rest.
        /// </summary>
        private byte[] readBuffer = new byte[global::BluetoothProbe.BluetoothProbeObject.packetSize];
        /// <summary>
        /// Kept as a byte, so the packet size must fit in a byte for the offset arithmetic to hold.
        /// </summary>
        private byte readBufferOffset = 0;
        private Stream _stream;
        private Thread _readThread;
        private bool _readThreadToQuit = false;
        private Thread _writeThread;
        private bool _writeThreadToQuit = false;
        /// <summary>
        /// Null means the write thread only yields between requests instead of sleeping.
        /// </summary>
        private TimeSpan? _updateInterval = null;
        private InTheHand.Net.Sockets.BluetoothClient _client;

        /// <summary>
        /// Updated by the read thread from each information packet and read by the other methods;
        /// until the first such packet it holds the object's initial values.
        /// </summary>
        private global::BluetoothProbe.BluetoothProbeObject bp = new global::BluetoothProbe.BluetoothProbeObject();
        /// <summary>
        /// Stays 1 unless the probe reports a second sensor and SetBluetoothInput stores another
        /// value; it goes out with every reading event.
        /// </summary>
        int selectedInput = 1;

        public BluetoothProbe(NetworkStream stream, BluetoothClient bluetoothClient)
        {
            if (!stream.CanRead || !stream.CanWrite)
                throw new ArgumentException("must be a read/write stream", "stream");

            this._stream = stream;
            this._client = bluetoothClient;  // need to keep reference to this else the bluetooth


            // Both threads run as soon as they are started, so packets that arrive before a caller
            // subscribes still update bp but raise no event.
            this._readThread = new Thread(ReadThread);
            _readThread.Start();

            this._writeThread = new Thread(WriteThread);
            _writeThread.Start();
        }

        private void ReadThread()
        {
            try
            {
                readBufferOffset = 0;
                Thread.CurrentThread.IsBackground = true;
                Thread.CurrentThread.Name = "Bluetooth Read Thread";
                while (!_readThreadToQuit)
                {
                    if (_stream != null && _stream.CanRead)
                    {
                        // Asks for at most the bytes still missing from the current packet, so a
                        // read never spills into the next one; with a 20-byte packet and 12 bytes
                        // held, up to 8 are requested.
                        int count = _stream.Read(readBuffer, readBufferOffset, global::BluetoothProbe.BluetoothProbeObject.packetSize - readBufferOffset);
                        // A read of 0 bytes means the other side closed the link.
                        if (count == 0)
                            throw new IOException("The Bluetooth link was closed.");

                        readBufferOffset += (byte)count;
                        if (readBufferOffset >= global::BluetoothProbe.BluetoothProbeObject.packetSize)
                        { //we have received a valid packet, close to a multiple byte - lets see if we can understand the response
                            readBufferOffset = 0;
                            // The first byte chooses the packet kind: 1 carries probe details, 3 a
                            // button press and 5 a disconnect; any other value is ignored.
                            if (readBuffer[0] == 1)
                            { // we have received some information
                                bp.SetRetrieveInformationStructure(readBuffer);
                                // Handlers run on this read thread, so no further packet is read
                                // until they return.
                                if (NewReading != null)
                                    NewReading(this, new BluetoothProbeNewReadingEventArgs(bp, selectedInput));
                            }

                            if (readBuffer[0] == 3)
                            {
                                if (ButtonPressed != null)
                                    ButtonPressed(this, new EventArgs());
                            }

                            if (readBuffer[0] == 5)
                            {
                                // The other side disconnected
                                probeHadDisconnected(false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                // A lost link is reported like a failed write; a read ended by Dispose is not.
                if (!_readThreadToQuit)
                    probeHadDisconnected(true);
            }
        }

        public event EventHandler<BluetoothProbeNewReadingEventArgs> NewReading;

        public event EventHandler<EventArgs> ButtonPressed;

        private void WriteThread()
        {
            // Uses its own probe object rather than bp, so the request is built once and sent
            // unchanged on every pass, unaffected by the read thread's updates.
            global::BluetoothProbe.BluetoothProbeObject probe = new  global::BluetoothProbe.BluetoothProbeObject();
            byte[] request = probe.GetRetrieveInformationStructure(global::BluetoothProbe.DetailsToUpdate.All, 0);
            while (!_writeThreadToQuit)
            {
                if (_updateInterval == null)
                {
                    Thread.Sleep(0);
                }
                else
                {
                    // The interval is cast to whole seconds before it is multiplied, so 2.7 s
                    // sleeps 2000 ms and anything under one second sleeps 0 ms.
                    Thread.Sleep((int)_updateInterval.Value.TotalSeconds*1000);
                }
                // While readings are inhibited the loop keeps sleeping but sends nothing; the read
                // thread carries on.
                if (InhibitReadings == false)
                {
                    try
                    {
                        _stream.Write(request, 0, global::BluetoothProbe.BluetoothProbeObject.packetSize);
                    }
                    catch (IOException)
                    {
                        // the other side has disconnected - close the probe
                        // and tell the context of the problem - it's better than waiting for the 
                        // watchdog to stop it

                        probeHadDisconnected(true);
                        // The thread ends here; Dispose, run by the disconnect thread, joins it
                        // later.
                        break;
                    }
                }
            }
        }

        private bool shouldDisconnectReconnect = false;
        private int disconnectReported = 0;
        /// <summary>
        /// Dispose joins the read and write threads, so it must run on a new thread; calling it
        /// from either of them would make that thread wait on itself. Only the first report
        /// counts, as after a disconnect packet the link closes too.
        /// </summary>
        private void probeHadDisconnected(bool tryReconnect)
        {
            // Exchange returns the previous value, so only the first caller sees 0 and goes on.
            if (Interlocked.Exchange(ref disconnectReported, 1) == 1)
                return;
            // Written before the new thread starts, so that thread sees the value.
            shouldDisconnectReconnect = tryReconnect;
            new Thread(probeHadDisconnectedThread).Start();
        }

        /// <summary>
        /// Handlers run before Dispose, while the stream is still set and the read and write
        /// threads may still be running.
        /// </summary>
        private void probeHadDisconnectedThread()
        {
            if (probeHasDisconnectedEvent != null)
            {
                probeHasDisconnectedEvent(this, new BluetoothDisconnectEventArgs(shouldDisconnectReconnect));
            }

            Dispose();
        }

        /// <summary>
        /// TryReconnect is true when the link failed on a read or a write, and false when the probe
        /// sent a disconnect packet.
        /// </summary>
        public class BluetoothDisconnectEventArgs : EventArgs
        {
            public bool TryReconnect { get; set; }

            public BluetoothDisconnectEventArgs(bool tryReconnect)
            {
                this.TryReconnect = tryReconnect;
            }
        }

        public event EventHandler<BluetoothDisconnectEventArgs> probeHasDisconnectedEvent;

        public TimeSpan? UpdateInterval
        {
            get { return _updateInterval; }
            set { _updateInterval = value; }
        }

        /// <summary>
        /// Checked by the write thread on each pass after its sleep.
        /// </summary>
        public bool InhibitReadings { get; set; }

        /// <summary>
        /// Both references are set to null after the join, so a second call, also one made at the
        /// same time, does nothing.
        /// </summary>
        public void Dispose()
        {
            // The disconnect thread and the program may both dispose the probe at once.
            lock (this)
            {
                // The write thread sees the flag only after its current sleep ends, so with a 10 s
                // interval this join can wait about 10 s.
                if (_writeThread !=null)
                {
                    _writeThreadToQuit = true;
                    _writeThread.Join();
                    _writeThread = null;
                }

                if (_readThread !=null)
                {
                    _readThreadToQuit = true;
                    // A blocked read only returns when the stream is closed.
                    if (_stream != null)
                        _stream.Close();
                    _readThread.Join();
                    _readThread = null;
                }

                if (_stream != null)
                {
                    _stream.Close();
                    _stream.Dispose();
                    _stream = null;
                }
            }
        }

        /// <summary>
        /// Keeps only ASCII letters and digits, so "AB-12 x" becomes "AB12x"; if nothing is left,
        /// the result is an empty string.
        /// </summary>
        private string EnsureSerialNoCharsOnly(String p)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in p)
            {
                if ((c >= '0' && c <= '9') ||
                    (c >= 'A' && c <= 'Z') ||
                    (c >= 'a' && c <= 'z'))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Overwrites the fields of pit from the last stored details, so before any information
        /// packet they reflect bp's initial values.
        /// </summary>
        public void GetProbeInformation(ref ProbeInfoType pit)
        {
            pit.CalDay = bp.CalibratedAt.Day;
            pit.CalMonth = bp.CalibratedAt.Month;
            pit.CalYear = bp.CalibratedAt.Year;
            pit.ProbeType = "Bluetooth T/C";
            pit.SerialNo = EnsureSerialNoCharsOnly(bp.SerialNumber);

            pit.BatteryLevel = MapBatteryVoltage(bp.BatteryVoltage);
            pit.SignalStrength = null;

            if (String.IsNullOrEmpty(pit.SerialNo))
                pit.SerialNo = "NO SERIAL";
        }

        /// <summary>
        /// Maps cell voltage to a percentage in three bands and never returns null. From 1.2 V the
        /// value is 25 plus 750 per volt above 1.2, capped at 100: 1.25 V gives 62.5, and 1.3 V or
        /// more gives 100. From 1.1 V to just under 1.2 V it is 250 per volt above 1.1, so 1.15 V
        /// gives 12.5. Below 1.1 V it is 0.
        /// </summary>
        private decimal? MapBatteryVoltage(decimal BatteryVoltage)
        {
            decimal result = 100;
            if (BatteryVoltage >= 1.2M)
            {
                result = 25 + (BatteryVoltage - 1.2M) * 750.0M;
                if (result > 100.0M)
                    result = 100.0M;
            }
            else if (BatteryVoltage >= 1.1M)
            {
                result = (BatteryVoltage - 1.1M) * 250.0M;
                if (result > 25.0M)
                    result = 25.0M;
            }
            else
            {
                result = 0.0M;
            }
            return result;
        }

        /// <summary>
        /// Reports two inputs only when the stored details give sensor 2 a nonzero type.
        /// </summary>
        internal int GetNumberOfInputs()
        {
            if (bp == null) return 1;
            if (bp.Sensor2Type == 0) return 1;            
            return 2;
        }

        /// <summary>
        /// A null or empty sensor name is shown as "Sensor 1" or "Sensor 2".
        /// </summary>
        internal GPICReturnValue GetProbeInputChoices()
        {
            return new GPICReturnValue() { 
                Input1Name = String.IsNullOrEmpty(bp.Sensor1Name) ? "Sensor 1" : bp.Sensor1Name, 
                Input2Name = String.IsNullOrEmpty(bp.Sensor2Name) ? "Sensor 2" : bp.Sensor2Name,
                selectedInput = selectedInput
            };
        }

        /// <summary>
        /// With two inputs the value is stored as given; otherwise the selection is forced back to
        /// input 1.
        /// </summary>
        internal void SetBluetoothInput(int value)
        {
            if (GetNumberOfInputs() == 2)
                selectedInput = value;
            else
                selectedInput = 1;
        }

        /// <summary>
        /// Builds a separate probe object that carries only the new names and writes its set packet
        /// straight away on the calling thread; bp is not changed.
        /// </summary>
        internal void UpdateNames(string input1, string input2)
        {
            global::BluetoothProbe.BluetoothProbeObject names = new global::BluetoothProbe.BluetoothProbeObject();
            names.Sensor1Name = input1;
            names.Sensor2Name = input2;
            byte[] packet = names.GetSetInformationStructure(global::BluetoothProbe.DetailsToUpdate.ProbeName, 0, false);
            _stream.Write(packet, 0, packet.Length);
        }
    }
}
