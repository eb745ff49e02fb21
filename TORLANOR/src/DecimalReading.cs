using System;

namespace TORLANOR
{
    /// <summary>
    /// A reading decoded from a Bluetooth probe packet, with whether it is valid and, when it is
    /// not, why. The number is kept even for an invalid reading (see ConvertToTemperature).
    /// </summary>
    internal struct DecimalReading
    {
        internal enum ErrorType
        {
            None,
            OpenCircuit,
            CJCError
        }

        private readonly decimal value;

        public DecimalReading(decimal value, bool invalidReading, ErrorType error)
        {
            this.value = value;
            this.InvalidReading = invalidReading;
            this.Error = error;
        }

        public bool InvalidReading { get; private set; }

        public ErrorType Error { get; private set; }

        public static explicit operator decimal(DecimalReading value)
        {
            return value.value;
        }
    }
}
