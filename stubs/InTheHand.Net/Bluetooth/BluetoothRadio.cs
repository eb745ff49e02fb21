// Stands in for 32feet.NET's InTheHand.Net.Bluetooth.BluetoothRadio and its stack factory. The one
// "radio" here is the simulated one of this stand-in (see SimulatedDevices.cs).
using InTheHand.Net.Bluetooth.Factory;
using InTheHand.Net.Sockets;

namespace InTheHand.Net.Bluetooth
{
    public class BluetoothRadio
    {
        private static readonly BluetoothRadio primary = new BluetoothRadio();

        public static BluetoothRadio PrimaryRadio
        {
            get { return primary; }
        }

        public BluetoothFactory StackFactory
        {
            get { return BluetoothFactory.Instance; }
        }
    }
}

namespace InTheHand.Net.Bluetooth.Factory
{
    public class BluetoothFactory
    {
        internal static readonly BluetoothFactory Instance = new BluetoothFactory();

        public BluetoothClient CreateBluetoothClient()
        {
            return new BluetoothClient();
        }
    }
}
