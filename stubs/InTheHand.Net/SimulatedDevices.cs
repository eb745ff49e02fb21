// Part of the 32feet.NET stand-in: the Bluetooth devices "in range" of this machine. They are the
// simulated probes named by the environment variable THERMAPALM_BLUETOOTH_PROBES, one entry per
// probe, entries separated by ';':
//     <address>=<device name>@<host>:<port>      e.g. 001122334455=TORLANOR S1@127.0.0.1:5001
// An RFCOMM serial-port connection to <address> is a TCP connection to <host>:<port>, where
// stubs/BluetoothProbeSimulator (or any other program) plays the probe.
using System;
using System.Collections.Generic;
using System.Globalization;
using InTheHand.Net.Sockets;

namespace InTheHand.Net
{
    internal static class SimulatedDevices
    {
        internal const string Setting = "THERMAPALM_BLUETOOTH_PROBES";

        internal sealed class Device
        {
            internal BluetoothAddress Address;
            internal string Name;
            internal string Host;
            internal int Port;
        }

        /// <summary>Reads the setting afresh on every call, so devices come and go with it.</summary>
        internal static List<Device> InRange()
        {
            List<Device> devices = new List<Device>();
            string setting = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrEmpty(setting))
                return devices;
            foreach (string entry in setting.Split(';'))
            {
                int equals = entry.IndexOf('=');
                int at = entry.LastIndexOf('@');
                int colon = entry.LastIndexOf(':');
                int port;
                if (equals < 0 || at < equals || colon < at
                    || !int.TryParse(entry.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                    continue;
                devices.Add(new Device
                {
                    Address = BluetoothAddress.Parse(entry.Substring(0, equals)),
                    Name = entry.Substring(equals + 1, at - equals - 1),
                    Host = entry.Substring(at + 1, colon - at - 1),
                    Port = port
                });
            }
            return devices;
        }

        internal static Device Find(BluetoothAddress address)
        {
            foreach (Device device in InRange())
                if (device.Address.Equals(address))
                    return device;
            return null;
        }
    }
}
