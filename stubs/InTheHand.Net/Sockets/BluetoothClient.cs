// Stands in for 32feet.NET's InTheHand.Net.Sockets.BluetoothClient: device discovery and an RFCOMM
// connection giving a NetworkStream. There is no Bluetooth here: discovery reports the simulated
// probes named by THERMAPALM_BLUETOOTH_PROBES (see SimulatedDevices.cs), and Connect opens a TCP
// connection on loopback to the program playing that probe. PINs and authentication are kept but
// nothing checks them.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient : IDisposable
    {
        private TcpClient tcp;
        private string pin;
        private readonly Dictionary<BluetoothAddress, string> devicePins = new Dictionary<BluetoothAddress, string>();

        public bool Authenticate { get; set; }

        public void SetPin(string pin)
        {
            this.pin = pin;
        }

        public void SetPin(BluetoothAddress device, string pin)
        {
            devicePins[device] = pin;
        }

        public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly)
        {
            List<BluetoothDeviceInfo> found = new List<BluetoothDeviceInfo>();
            foreach (SimulatedDevices.Device device in SimulatedDevices.InRange())
                if (found.Count < maxDevices)
                    found.Add(new BluetoothDeviceInfo(device.Address, device.Name));
            return found.ToArray();
        }

        public IAsyncResult BeginDiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly, AsyncCallback callback, object state)
        {
            Task<BluetoothDeviceInfo[]> task = Task.Factory.StartNew(s => DiscoverDevices(maxDevices, authenticated, remembered, unknown, discoverableOnly), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public BluetoothDeviceInfo[] EndDiscoverDevices(IAsyncResult asyncResult)
        {
            return ((Task<BluetoothDeviceInfo[]>)asyncResult).Result;
        }

        /// <summary>
        /// Only the serial-port service is offered. An address out of range fails as a real
        /// connect does, with a SocketException.
        /// </summary>
        public void Connect(BluetoothAddress address, Guid service)
        {
            SimulatedDevices.Device device = SimulatedDevices.Find(address);
            if (device == null || service != BluetoothService.SerialPort)
                throw new SocketException((int)SocketError.TimedOut);
            TcpClient client = new TcpClient();
            client.NoDelay = true;
            client.Connect(device.Host, device.Port);
            tcp = client;
        }

        public bool Connected
        {
            get { return tcp != null && tcp.Connected; }
        }

        public NetworkStream GetStream()
        {
            if (tcp == null)
                throw new InvalidOperationException("Not connected.");
            return tcp.GetStream();
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (tcp != null)
            {
                tcp.Close();
                tcp = null;
            }
        }
    }
}
