// Stands in for the USB probe driver's USBProbe class: whether a USB probe is attached, and the
// USBProbeObject that reads it. The probe is the simulated one named by THERMAPALM_USB_PROBE (see
// SimulatedUSBProbe.cs).
using System;
using System.Threading;

public static class USBProbe
{
    public static bool IsUSBProbeAttached
    {
        get { return SimulatedUSBProbe.Attached() != null; }
    }

    /// <summary>
    /// Reads the attached USB probe once per UpdateInterval and raises NewReading with the result,
    /// unless InhibitReadings is set; RequestReading asks for one reading at once. Events come on a
    /// thread-pool thread, and none come while no probe is attached.
    /// </summary>
    public class USBProbeObject : IDisposable
    {
        private readonly object sync = new object();
        private Timer timer;
        private TimeSpan updateInterval = TimeSpan.FromSeconds(1);

        public class NewReadingEventArgs : EventArgs
        {
            public NewReadingEventArgs(decimal reading, DateTime calibratedAt, string serialNumber)
            {
                Reading = reading;
                CalibratedAt = calibratedAt;
                SerialNumber = serialNumber;
            }

            public decimal Reading { get; private set; }
            public DateTime CalibratedAt { get; private set; }
            public string SerialNumber { get; private set; }
        }

        public event EventHandler<NewReadingEventArgs> NewReading;

        public USBProbeObject()
        {
            timer = new Timer(Tick, null, updateInterval, updateInterval);
        }

        public bool InhibitReadings { get; set; }

        public TimeSpan UpdateInterval
        {
            get { return updateInterval; }
            set
            {
                updateInterval = value;
                lock (sync)
                    if (timer != null && value > TimeSpan.Zero)
                        timer.Change(value, value);
            }
        }

        public void RequestReading()
        {
            ThreadPool.QueueUserWorkItem(delegate { Read(); });
        }

        private void Tick(object state)
        {
            if (!InhibitReadings)
                Read();
        }

        private void Read()
        {
            SimulatedUSBProbe probe = SimulatedUSBProbe.Attached();
            EventHandler<NewReadingEventArgs> handler = NewReading;
            if (probe != null && handler != null && timer != null)
                handler(this, new NewReadingEventArgs(probe.Reading, probe.CalibratedAt, probe.SerialNumber));
        }

        public void Close()
        {
            lock (sync)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
