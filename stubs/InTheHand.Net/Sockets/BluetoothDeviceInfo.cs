// Stands in for 32feet.NET's InTheHand.Net.Sockets.BluetoothDeviceInfo: a device found by
// discovery (here, a simulated probe named by THERMAPALM_BLUETOOTH_PROBES).
using System;

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(BluetoothAddress address)
            : this(address, address.ToString())
        {
        }

        internal BluetoothDeviceInfo(BluetoothAddress address, string name)
        {
            DeviceAddress = address;
            DeviceName = name;
        }

        public BluetoothAddress DeviceAddress { get; private set; }

        public string DeviceName { get; set; }

        /// <summary>Two device infos are equal when they name the same address.</summary>
        public override bool Equals(object obj)
        {
            BluetoothDeviceInfo other = obj as BluetoothDeviceInfo;
            return other != null && other.DeviceAddress.Equals(DeviceAddress);
        }

        public override int GetHashCode()
        {
            return DeviceAddress.GetHashCode();
        }
    }
}
