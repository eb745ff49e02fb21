// Stands in for the USB probe driver's detection of a USB probe being plugged in or pulled out.
// It watches the simulated probe named by THERMAPALM_USB_PROBE (see SimulatedUSBProbe.cs) twice a
// second and raises probeStatusChange on a thread-pool thread: at start when a probe is already
// attached, and whenever one is attached or detached.
using System;
using System.Threading;

namespace TORLANOR.ThermaPalm
{
    public class USBProbeDetectedEventArgs : EventArgs
    {
        public USBProbeDetectedEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; private set; }
    }

    public class USBProbeDetection : IDisposable
    {
        private static readonly TimeSpan pollInterval = TimeSpan.FromMilliseconds(500);
        private readonly object sync = new object();
        private Timer timer;
        private bool attached;

        public event EventHandler<USBProbeDetectedEventArgs> probeStatusChange;

        /// <summary>
        /// The first look comes one poll after construction, so the owner can hook the event
        /// first.
        /// </summary>
        public USBProbeDetection()
        {
            timer = new Timer(Poll, null, pollInterval, pollInterval);
        }

        private void Poll(object state)
        {
            // One poll at a time, so the events come in the order of the changes.
            if (!Monitor.TryEnter(sync))
                return;
            try
            {
                bool now = USBProbe.IsUSBProbeAttached;
                if (timer == null || now == attached)
                    return;
                attached = now;
                EventHandler<USBProbeDetectedEventArgs> handler = probeStatusChange;
                if (handler != null)
                    handler(this, new USBProbeDetectedEventArgs(now));
            }
            finally
            {
                Monitor.Exit(sync);
            }
        }

        /// <summary>
        /// Takes no lock: a poll may be inside a handler that waits for the thread calling this.
        /// </summary>
        public void Dispose()
        {
            Timer t = timer;
            timer = null;
            if (t != null)
                t.Dispose();
        }
    }
}
