// Stands in for 32feet.NET's InTheHand.Net.Bluetooth.BluetoothSecurity. No pairing happens here:
// a pair request succeeds when the device is in range (named by THERMAPALM_BLUETOOTH_PROBES).
namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothSecurity
    {
        public static bool PairRequest(BluetoothAddress device, string pin)
        {
            return SimulatedDevices.Find(device) != null;
        }
    }
}
