using System;

namespace TORLANOR
{
    /// <summary>
    /// Event object for <see cref="BluetoothProbe.NewReading"/>: the temperature of the selected
    /// input of the packet just received.
    /// </summary>
    internal class BluetoothProbeNewReadingEventArgs : EventArgs
    {
        /// <summary>
        /// The "no reading" value, the same as the serial probe's and the handheld's
        /// (ItemFormatting.defaultReadingValue).
        /// </summary>
        internal const decimal NoReading = -5555.55m;

        /// <summary>
        /// Reading of the selected input in Celcius, or <see cref="NoReading"/> for an open
        /// circuit or cold-junction error.
        /// </summary>
        public decimal Reading;

        internal BluetoothProbeNewReadingEventArgs(global::BluetoothProbe.BluetoothProbeObject probe, int input)
        {
            DecimalReading reading = input == 2 ? probe.Sensor2Reading : probe.Sensor1Reading;
            this.Reading = reading.InvalidReading ? NoReading : (decimal)reading;
        }
    }
}
