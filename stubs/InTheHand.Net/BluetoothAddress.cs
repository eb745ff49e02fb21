// Stands in for 32feet.NET's InTheHand.Net.BluetoothAddress: a 48-bit Bluetooth device address,
// written as 12 hex digits (e.g. 00179400E134), with or without ':' or '-' between the bytes.
using System;
using System.Globalization;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        private readonly long address;

        public BluetoothAddress(long address)
        {
            this.address = address & 0xFFFFFFFFFFFFL;
        }

        public static BluetoothAddress Parse(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            string digits = value.Replace(":", "").Replace("-", "").Trim();
            long result;
            if (digits.Length != 12 || !long.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                throw new FormatException("Not a Bluetooth address: " + value);
            return new BluetoothAddress(result);
        }

        public long ToInt64()
        {
            return address;
        }

        /// <summary>
        /// Equality here comes only through Equals and GetHashCode; with no == operator, a == b
        /// compares references, unlike 32feet.NET, whose == compares the addresses.
        /// </summary>
        public override bool Equals(object obj)
        {
            BluetoothAddress other = obj as BluetoothAddress;
            return other != null && other.address == address;
        }

        public override int GetHashCode()
        {
            return address.GetHashCode();
        }

        public override string ToString()
        {
            return address.ToString("X12", CultureInfo.InvariantCulture);
        }
    }
}
