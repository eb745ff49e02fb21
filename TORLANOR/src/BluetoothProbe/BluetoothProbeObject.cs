/*
 * Models a Bluetooth temperature probe's configuration and readings, and converts them to and from
 * a fixed 128-byte packet. GetRetrieveInformationStructure, GetSetInformationStructure and
 * GetServerGetResponse build outgoing packets. Each one writes a command byte, the version,
 * selection bits at offsets 2 and 3, a sequence number in the user-defined field, and finally a
 * CRC-16 over the first 126 bytes. SetRetrieveInformationStructure parses an incoming packet into
 * the properties and records whether its checksum matched. Temperatures, limits, trims and
 * calibration values travel as unsigned integers equal to (value + 300) × 100000. Dates travel as
 * seconds since a fixed epoch, and text as zero-padded ASCII.
 */
using System;
using System.Text;
using TORLANOR;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BluetoothProbe
{
    /// <summary>
    /// The Category and Description attributes group and label the properties when the object is
    /// shown in a property grid, and Browsable(false) keeps the packet methods out of that grid.
    /// </summary>
    internal interface IBluetoothProbeObject : INotifyPropertyChanged
    {
        [Category("Probe Configuration")]
        [Description("The date and time that the probe was calibrated - as bytes")]
        string CalibratedAtAsBytes { get; }

        [Category("Probe Configuration")]
        [Description("The version of the firmware in the probe")]
        Version FirmwareVersion { get; }

        [Category("Probe Configuration")]
        [Description("The date and time that the probe was calibrated")]
        DateTime CalibratedAt { get; }

        [Category("Probe Configuration")]
        [Description("The AtoD reading at -40°C")]
        ushort MinusFortyCal { get; set; }

        [Category("Probe Configuration")]
        [Description("The AtoD reading at 150°C")]
        ushort OneFiftyCal { get; set; }

        [Category("Sensor 1")]
        [Description("The high limit for sensor 1")]
        decimal Sensor1HighLimit { get; set; }

        [Category("Sensor 1")]
        [Description("The low limit for sensor 1")]
        decimal Sensor1LowLimit { get; set; }

        [Category("Sensor 1")]
        [Description("The reading for sensor 1")]
        DecimalReading Sensor1Reading { get;}

        [Category("Sensor 1")]
        [Description("The trim for sensor 1")]
        decimal Sensor1Trim { get; set; }

        [Category("Sensor 1")]
        [Description("The type of sensor 1")]
        SensorTypes Sensor1Type { get; }

        [Category("Sensor 1")]
        [Description("The units for sensor 1")]
        Units Sensor1Units { get; set; }

        [Category("Sensor 2")]
        [Description("The high limit for sensor 2")]
        decimal Sensor2HighLimit { get; set; }

        [Category("Sensor 2")]
        [Description("The low limit for sensor 2")]
        decimal Sensor2LowLimit { get; set; }

        [Category("Sensor 2")]
        [Description("The reading for sensor 2")]
        DecimalReading Sensor2Reading { get; }

        [Category("Sensor 2")]
        [Description("The trim for sensor 2")]
        decimal Sensor2Trim { get; set; }

        [Category("Sensor 2")]
        [Description("The type of sensor 2")]
        SensorTypes Sensor2Type { get; }

        [Category("Sensor 2")]
        [Description("The units for sensor 2")]
        Units Sensor2Units { get; set; }

        [Category("Probe Configuration")]
        [Description("The serial Number of the probe")]
        string SerialNumber { get; set; }
        /// <summary>
        /// Cal1 to Cal3 travel in the packet with the same +300 × 100000 encoding as temperatures,
        /// but they carry no grid attributes here.
        /// </summary>
        decimal Cal1 { get; set; }
        decimal Cal2 { get; set; }
        decimal Cal3 { get; set; }
        decimal BatteryTemperature { get; set; }
        decimal BatteryVoltage { get; set; }   
        string Sensor1Name { get; set; }
        string Sensor2Name { get; set; }

        /// <summary>
        /// Builds a request packet that only names, through its selection bits, which fields the
        /// other side should report.
        /// </summary>
        [Browsable(false)]
        byte[] GetRetrieveInformationStructure(DetailsToUpdate value, int sequenceNumber);

        /// <summary>
        /// When setReadings is true, the current sensor readings are also written into the packet.
        /// </summary>
        [Browsable(false)]
        byte[] GetSetInformationStructure(DetailsToUpdate value, int sequenceNumber, bool setReadings);

        [Browsable(false)]
        byte[] GetSetInformationStructure(DetailsToUpdate value, int sequenceNumber);
        
        /// <summary>
        /// Expects a complete packet of packetSize bytes and overwrites the parsed properties from
        /// it.
        /// </summary>
        [Browsable(false)]
        void SetRetrieveInformationStructure(byte[] value);
    }

    /// <summary>
    /// Values are taken from the high nibble of a type/units byte; for example 0x12 gives
    /// TemperatureThermocouple.
    /// </summary>
    internal enum SensorTypes
    {
        NotPresent,
        TemperatureThermocouple,
        TemperatureThermistor,
        TemperaturePT100,
        Humidity = 2
    }

    /// <summary>
    /// Values are taken from the low nibble of a type/units byte; for example 0x12 gives DegreesF.
    /// </summary>
    internal enum Units
    {
        Unknown, DegreesC, DegreesF, Kelvin, RH
    }

    /// <summary>
    /// These caller-facing selection flags are not the wire layout: the packet builders translate
    /// each flag into a bit of Byte2Values or Byte3Values.
    /// </summary>
    [Flags]
    internal enum DetailsToUpdate : ulong
    {
        None = 0,
        ProbeName = 0x0001,
        SerialNumber = 0x0002,

        HighLimit1 = 0x0004,
        LowLimit1 = 0x0008,
        Trim1 = 0x0010,

        HighLimit2 = 0x0020,
        LowLimit2 = 0x0040,
        Trim2 = 0x0080,

        Cal1 = 0x0100,
        Cal2 = 0x0200,
        Cal3 = 0x0400,
        CalDate = 0x0800,

        BatteryCondition = 0x1000,
        ProbeType = 0x2000,
        FirmwareVersion = 0x4000,

        Readings = 0x8000,

        /// <summary>
        /// Holds every flag except FirmwareVersion, BatteryCondition and Readings.
        /// </summary>
        AllBarCal = ProbeType | CalDate | Cal3 | Cal2 | Cal1 | Trim2 | LowLimit2 | HighLimit2 |
                Trim1 | LowLimit1 | HighLimit1 | SerialNumber | ProbeName,

        /// <summary>
        /// Adds FirmwareVersion, BatteryCondition and Readings to the AllBarCal set.
        /// </summary>
        All = ProbeType | CalDate | Cal3 | Cal2 | Cal1 | Trim2 | LowLimit2 | HighLimit2 |
                Trim1 | LowLimit1 | HighLimit1 | SerialNumber | ProbeName | FirmwareVersion | BatteryCondition | Readings
    }

    /// <summary>
    /// Holds the probe state that is parsed from, or written into, 128-byte packets; only the
    /// properties with hand-written setters raise PropertyChanged.
    /// </summary>
    internal class BluetoothProbeObject: IBluetoothProbeObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Wire bits of the byte at offset 2, which is the low byte of the CommandBits field.
        /// </summary>
        [Flags]
        internal enum Byte2Values : byte
        {
            None = 0,
            SerialNumber = 1,
            ProbeName = 2,
            Sensor1Temperature = 4,
            Sensor1HighLimit = 8,
            Sensor1LowLimit = 16,
            Sensor1Trim = 32,
            Sensor2Temperature = 64,
            Sensor2HighLimit = 128,
        }

        /// <summary>
        /// Wire bits of the byte at offset 3, which is the high byte of the CommandBits field.
        /// </summary>
        [Flags]
        internal enum Byte3Values : byte
        {
            None = 0,
            Sensor2LowLimit = 1,
            Sensor2Trim = 2,
            BatteryCondition =4,
            Cal1 = 8,
            Cal2 = 16,
            Cal3 = 32,
            FirmwareVersion = 64,
            TypesAndUnits = 128
        }

        /// <summary>
        /// Byte positions inside the packet. Multi-byte fields are read and written with
        /// BitConverter, so they follow the machine byte order. The serial slot spans offsets 4 to
        /// 0x0D, of which nine bytes are used.
        /// </summary>
        internal enum PacketOffsets
        {
            //byte  type of packet
            Command = 0x0000,
            //byte  version of this API that this data is to be used with - initially "1"
            Version = 0x0001,
            //U16  which of the following are valid      
            CommandBits = 0x0002,
            //byte array  Serial Number 9 bytes
            SerialNumber = 0x0004,
            //byte array  Sensor 1 Probe Name - 20 bytes
            Sensor1ProbeName = 0x000E,
            //byte array  Sensor 2 Probe Name - 20 bytes
            Sensor2ProbeName = 0x0022,
            //u32 Sensor 1 Reading ( +300 x 10^5 )
            Sensor1Reading = 0x0036,
            // u32 Sensor 1 High Limit ( +300 x 10^5 )
            Sensor1HighLimit = 0x003A,
            // u32 Sensor 1 Low Limit  ( +300 x 10^5 )
            Sensor1LowLimit = 0x003E,
            // u32 Sensor 1 Trim  ( +300 x 10^5 )
            Sensor1Trim = 0x0042,
            // u32 Sensor 1 Trim Date calc date sent as secs since 2005
            Sensor1TrimDate = 0x0046,
            //u32 Sensor 2 Reading ( +300 x 10^5 )
            Sensor2Reading = 0x004A,
            //u32 Sensor 2 High Limit ( +300 x 10^5 )
            Sensor2HighLimit = 0x004E,
            //u32 Sensor 2 Low Limit  ( +300 x 10^5 )
            Sensor2LowLimit = 0x0052,
            //u32 Sensor 2 Trim  ( +300 x 10^5 )
            Sensor2Trim = 0x0056,
            //u32 Sensor 2 Trim Date calc date sent as secs since 2005
            Sensor2TrimDate = 0x005A,
            //u16 Battery Voltage - the top 3 bits hold the charging state
            BatteryVolts = 0x005E,
            //u32 Battery Temperature (+300 x 10^5 ) but probably return zero
            BatteryTemp = 0x0060,
            //u32 Cal1 get calibration details ( +300 x 10^5 )
            Cal1 = 0x0064,
            //u32 Cal2 
            Cal2 = 0x0068,
            //u32 Cal3 
            Cal3 = 0x006C,
            //u32 probe Calibration Date calc date sent as secs since 2005
            ProbeCalDate = 0x0070,
            //4 x byte firmware version major, minor, micro, flags
            FirmwareVersion = 0x0074,
            //byte sensor 1 type in bits 7-4, units in bits 3-0
            Sensor1TypeUnits = 0x0078,
            //byte sensor 2 type in bits 7-4, units in bits 3-0
            Sensor2TypeUnits = 0x0079,
            // u32 anything user defined - to be sent back in the next read ?
            UserDefined = 0x007A,
            //checksum
            Checksum = 0x007E
        }

        /// <summary>
        /// Every packet built or accepted is this length; the last two bytes hold the checksum,
        /// which covers the 126 bytes before it.
        /// </summary>
        public static readonly int packetSize = 128;

        /// <summary>
        /// Returns a packet with command 4, version 1 and every other field zero. Its checksum is
        /// computed after those two bytes are set, so it matches the content.
        /// </summary>
        public static byte[] GetCorrectlyConfiguredBytes()
        {
            byte[] value = new byte[packetSize];
            value[0] = 4;
            value[1] = 1;
            CopyArray(BitConverter.GetBytes(GetChecksum(value)), 0, value, PacketOffsets.Checksum, 2);
            return value;
        }

        [Browsable(false)]
        public byte[] GetRetrieveInformationStructure(DetailsToUpdate value, int sequenceNo)
        {
            // The array starts zeroed, so any field not selected below stays zero in the request.
            byte[] bytes = new byte[packetSize];
            //new packets should identify themselves
            bytes[0] = 1;
            //add the version
            bytes[1] = 1;
            //add the which info is in this packet bytes
            bytes[2] = 0x00;
            bytes[3] = 0x00;
            // Each bit is added at most once, so += acts as a bitwise OR; for example
            // SerialNumber|Cal1 gives byte 2 = 0x01 and byte 3 = 0x08.
            if ((value & DetailsToUpdate.SerialNumber) > 0)
                bytes[2] += (byte)Byte2Values.SerialNumber;
            if ((value & DetailsToUpdate.ProbeName) > 0)
                bytes[2] += (byte)Byte2Values.ProbeName;
            if ((value & DetailsToUpdate.HighLimit1) > 0)
                bytes[2] += (byte)Byte2Values.Sensor1HighLimit;
            if ((value & DetailsToUpdate.LowLimit1) > 0)
                bytes[2] += (byte)Byte2Values.Sensor1LowLimit;
            if ((value & DetailsToUpdate.Trim1) > 0)
                bytes[2] += (byte)Byte2Values.Sensor1Trim;
            if ((value & DetailsToUpdate.HighLimit2) > 0)
                bytes[2] += (byte)Byte2Values.Sensor2HighLimit;
            if ((value & DetailsToUpdate.LowLimit2) > 0)
                bytes[3] += (byte)Byte3Values.Sensor2LowLimit;
            if ((value & DetailsToUpdate.Trim2) > 0)
                bytes[3] += (byte)Byte3Values.Sensor2Trim;
            if ((value & DetailsToUpdate.BatteryCondition) > 0)
                bytes[3] += (byte)Byte3Values.BatteryCondition;
            if ((value & DetailsToUpdate.Cal1) > 0)
                bytes[3] += (byte)Byte3Values.Cal1;
            if ((value & DetailsToUpdate.Cal2) > 0)
                bytes[3] += (byte)Byte3Values.Cal2;
            if ((value & DetailsToUpdate.Cal3) > 0)
                bytes[3] += (byte)Byte3Values.Cal3;
            if ((value & DetailsToUpdate.FirmwareVersion) > 0)
                bytes[3] += (byte)Byte3Values.FirmwareVersion;
            if ((value & DetailsToUpdate.ProbeType) > 0)
                bytes[3] += (byte)Byte3Values.TypesAndUnits;
            // Readings has no wire bit of its own: it sets both sensor temperature bits, adding
            // 0x44 to byte 2.
            if ((value & DetailsToUpdate.Readings) > 0)
            {
                bytes[2] += (byte)Byte2Values.Sensor1Temperature;
                bytes[2] += (byte)Byte2Values.Sensor2Temperature;
            }
            // The sequence number goes into the user-defined field as four bytes, and
            // SetRetrieveInformationStructure reads it back from the same offset.
            CopyArray(BitConverter.GetBytes(sequenceNo), 0, bytes, PacketOffsets.UserDefined, 4);
            // The checksum must be the last write, because it covers every earlier byte, including
            // the sequence number.
            CopyArray(BitConverter.GetBytes(GetChecksum(bytes)), 0, bytes, PacketOffsets.Checksum, 2);
            return bytes;
        }

        /// <summary>
        /// Reuses the set packet with the current readings filled in, then changes the command byte
        /// to 1 and writes both type/units bytes. Because those bytes changed after
        /// GetSetInformationStructure computed its checksum, the checksum is computed again at the
        /// end.
        /// </summary>
        public byte[] GetServerGetResponse(DetailsToUpdate value, int sequenceNo)
        {
            //server get response - 
            //should be autopopulated - and user can't change these 
            byte[] bytes = GetSetInformationStructure(value, sequenceNo, true);
            // first byte must be set = this type of packet is a 'set' subset to 'retrieve'
            bytes[0] = 1;
            //The 2 types shouldn't be touchable by the user either
            bytes[(int)PacketOffsets.Sensor1TypeUnits] = MakeTypeAndUnits(Sensor1Type, Sensor1Units);
            // MakeTypeAndUnits throws OverflowException if the type shifted left by four, plus the
            // units, exceeds 255.
            bytes[(int)PacketOffsets.Sensor2TypeUnits] = MakeTypeAndUnits(Sensor2Type, Sensor2Units);
            //recalc and copy checksum
            CopyArray(BitConverter.GetBytes(GetChecksum(bytes)), 0, bytes, PacketOffsets.Checksum, 2);
            return bytes;

        }

        /// <summary>
        /// Wraps Array.Copy so that an enum offset can be used as the destination index; it throws
        /// if the range runs past either array.
        /// </summary>
        private static void CopyArray(byte[] value, int offset, byte[] destination, PacketOffsets location, int length)
        {
            Array.Copy(value, offset, destination, (int)location, length);
        }

        /// <summary>
        /// Same as the three-argument overload with the current readings left out.
        /// </summary>
        [Browsable(false)]
        public byte[] GetSetInformationStructure(DetailsToUpdate value, int sequenceNo)
        {
            return GetSetInformationStructure(value, sequenceNo, false);
        }

        
        /// <summary>
        /// Writes only the fields whose flags are set. CalDate, BatteryCondition, FirmwareVersion,
        /// ProbeType and Readings are not tested, so they add nothing here. Readings are written
        /// only through setCurrentReadings, which fills in the values but sets no command bit.
        /// </summary>
        [Browsable(false)]
        public byte[] GetSetInformationStructure(DetailsToUpdate value, int sequenceNo, bool setCurrentReadings)
        {
            byte[] bytes = new byte[packetSize];
            //calc structure for transmission
            //it has to be sent as a new packet
            bytes[0] = 2;
            //add the version
            bytes[1] = 1;
            //add the which info is in this packet bytes
           
            if ((value & DetailsToUpdate.ProbeName) > 0)
            {
                // The single ProbeName bit covers both 20-byte name slots; if a name is null, its
                // slot stays zero.
                bytes[2] += (byte)Byte2Values.ProbeName;
                if (Sensor1Name != null)
                {
                    // Encoding.ASCII turns any non-ASCII character into '?', so the bytes sent may
                    // differ from the stored name.
                    byte[] nameArray = Encoding.ASCII.GetBytes(Sensor1Name);
                    //we've got 20 bytes here - fill them completely
                    //so that the string is overwritten
                    byte lengthOfWrite = (byte)nameArray.GetLength(0);
                    // Names are cut to 20 bytes. Shorter names leave zero padding behind them, and
                    // SetRetrieveInformationStructure trims that padding off again.
                    if (lengthOfWrite > 20)
                        lengthOfWrite = 20;
                    CopyArray(nameArray, 0, bytes, PacketOffsets.Sensor1ProbeName, lengthOfWrite);
                }
                if (Sensor2Name != null)
                {
                    byte[] nameArray = Encoding.ASCII.GetBytes(Sensor2Name);
                    //we've got 20 bytes here - fill them completely
                    //so that the string is overwritten
                    byte lengthOfWrite = (byte)nameArray.GetLength(0);
                    if (lengthOfWrite > 20)
                        lengthOfWrite = 20;
                    CopyArray(nameArray, 0, bytes, PacketOffsets.Sensor2ProbeName, lengthOfWrite);
                }
            }
            if ((value & DetailsToUpdate.SerialNumber) > 0)
            {
                // SerialNumber must not be null here, because Encoding.ASCII.GetBytes throws on
                // null.
                bytes[2] += (byte)Byte2Values.SerialNumber;                
                byte[] serialArray = Encoding.ASCII.GetBytes(SerialNumber);
                int serialLength = serialArray.Length;
                // At most nine bytes are sent; for example "AB1234567890" goes out as "AB1234567".
                if (serialLength > 9)
                    serialLength = 9;
                for (int i = 0; i < 9; i++)
                    bytes[i + (int)PacketOffsets.SerialNumber] = 0;                
                CopyArray(serialArray, 0, bytes, PacketOffsets.SerialNumber, serialLength);
            }
            if ((value & DetailsToUpdate.HighLimit1) > 0)
            {
                bytes[2] += (byte)Byte2Values.Sensor1HighLimit;
                // MakeTemperatureArray returns eight bytes, and only the first four are copied
                // into the u32 slot.
                CopyArray(MakeTemperatureArray(Sensor1HighLimit), 0, bytes, PacketOffsets.Sensor1HighLimit, 4);
            }
            if ((value & DetailsToUpdate.LowLimit1) > 0)
            {
                bytes[2] += (byte)Byte2Values.Sensor1LowLimit;
                CopyArray(MakeTemperatureArray(Sensor1LowLimit), 0, bytes, PacketOffsets.Sensor1LowLimit, 4);
            }
            if ((value & DetailsToUpdate.Trim1) > 0)
            {
                bytes[2] += (byte)Byte2Values.Sensor1Trim;
                CopyArray(MakeTemperatureArray(Sensor1Trim), 0, bytes, PacketOffsets.Sensor1Trim, 4);
                // Selecting a trim also sends its trim date, as seconds since the epoch used by
                // MakeDateTime.
                CopyArray(BitConverter.GetBytes(MakeDateTime(Sensor1TrimDate)), 0, bytes, PacketOffsets.Sensor1TrimDate, 4);
            }
            if ((value & DetailsToUpdate.HighLimit2) > 0)
            {
                bytes[2] += (byte)Byte2Values.Sensor2HighLimit;
                CopyArray(MakeTemperatureArray(Sensor2HighLimit), 0, bytes, PacketOffsets.Sensor2HighLimit, 4);
            }
            if ((value & DetailsToUpdate.LowLimit2) > 0)
            {
                bytes[3] += (byte)Byte3Values.Sensor2LowLimit;
                CopyArray(MakeTemperatureArray(Sensor2LowLimit), 0, bytes, PacketOffsets.Sensor2LowLimit, 4);
            }
            if ((value & DetailsToUpdate.Trim2) > 0)
            {
                bytes[3] += (byte)Byte3Values.Sensor2Trim;
                CopyArray(MakeTemperatureArray(Sensor2Trim), 0, bytes, PacketOffsets.Sensor2Trim, 4);
                CopyArray(BitConverter.GetBytes(MakeDateTime(Sensor2TrimDate)), 0, bytes, PacketOffsets.Sensor2TrimDate, 4);
            }
            if ((value & DetailsToUpdate.Cal1) > 0)
            {
                bytes[3] += (byte)Byte3Values.Cal1;
                // Calibration values use the same +300 × 100000 encoding as temperatures.
                CopyArray(MakeCalValue(Cal1), 0, bytes, PacketOffsets.Cal1, 4);
                //if any cal values are changed - we need to change the cal dates
                CopyArray(BitConverter.GetBytes(MakeDateTime(CalibratedAt)), 0, bytes, PacketOffsets.ProbeCalDate, 4);
            }
            if ((value & DetailsToUpdate.Cal2) > 0)
            {
                bytes[3] += (byte)Byte3Values.Cal2;
                CopyArray(MakeCalValue(Cal2), 0, bytes, PacketOffsets.Cal2, 4);
                // Each Cal flag writes the same CalibratedAt seconds, so any single Cal flag or
                // any combination of them leaves one consistent date in the packet.
                CopyArray(BitConverter.GetBytes(MakeDateTime(CalibratedAt)), 0, bytes, PacketOffsets.ProbeCalDate, 4);
            }
            if ((value & DetailsToUpdate.Cal3) > 0)
            {
                bytes[3] += (byte)Byte3Values.Cal3;
                CopyArray(MakeCalValue(Cal3), 0, bytes, PacketOffsets.Cal3, 4);
                CopyArray(BitConverter.GetBytes(MakeDateTime(CalibratedAt)), 0, bytes, PacketOffsets.ProbeCalDate, 4);
            }
            // Readings are converted through DecimalReading's decimal conversion and encoded like
            // limits.
            if (setCurrentReadings)
            {
                CopyArray(MakeTemperatureArray((decimal)Sensor1Reading), 0, bytes, PacketOffsets.Sensor1Reading, 4);
                CopyArray(MakeTemperatureArray((decimal)Sensor2Reading), 0, bytes, PacketOffsets.Sensor2Reading, 4);
            }
            CopyArray(BitConverter.GetBytes(sequenceNo), 0, bytes, PacketOffsets.UserDefined, 4);
            CopyArray(BitConverter.GetBytes(GetChecksum(bytes)), 0, bytes, PacketOffsets.Checksum, 2);
            return bytes;
        }

        /// <summary>
        /// CRC-16 in reflected form: polynomial 0xA001 (0x8005 reversed), starting value 0, with
        /// the result inverted at the end.
        /// </summary>
        internal static class Crc16
        {
            /// <summary>
            /// Checksums the first numberOfBytesToCheckSum bytes; a count larger than the array
            /// throws IndexOutOfRangeException.
            /// </summary>
            public static ushort ComputeChecksum(byte[] bytes, int numberOfBytesToCheckSum)
            {
                ushort crc = 0;

                for (int index = 0; index < numberOfBytesToCheckSum; ++index)
                    CalculateCRC(bytes[index], ref crc);

                return (ushort)~crc;
            }

            /// <summary>
            /// Processes one bit per loop, lowest bit first. temp is nonzero when the low bits of
            /// crc and p differ, and in that case the shifted crc is XORed with 0xA001.
            /// </summary>
            static void CalculateCRC(byte p, ref ushort crc)
            {
                for (int i = 0; i < 8; i++)
                {
                    uint temp = ((uint)(crc ^ p) & 0x0001u) << 15;
                    p >>= 1;
                    crc >>= 1;
                    if (temp != 0)
                        crc ^= 0xA001;
                }
            }

            /// <summary>
            /// Returns the checksum low byte first, whatever the machine byte order, whereas
            /// BitConverter.GetBytes follows the machine order.
            /// </summary>
            public static byte[] ComputeChecksumBytes(byte[] bytes, int numberOfBytesToCheckSum)
            {
                // Compute chucksum and put it in array
                ushort ChecksumCRC = ComputeChecksum(bytes, numberOfBytesToCheckSum);                
                byte[] checksumBytes = new byte[2];
                checksumBytes[0] = (byte)(ChecksumCRC & 0xff);
                checksumBytes[1] = (byte)(ChecksumCRC >> 8);
                return checksumBytes;
            }

        }

        /// <summary>
        /// Covers offsets 0 to 125 and leaves out the checksum slot, so it gives the same result
        /// whether or not a checksum is already stored there; SetRetrieveInformationStructure
        /// relies on this.
        /// </summary>
        internal static ushort GetChecksum(byte[] store)
        {
            return Crc16.ComputeChecksum(store, packetSize - 2);
        }

        /// <summary>
        /// Example: 1.5 becomes (301.5 × 100000) = 30,150,000. The cast to ulong drops any digits
        /// beyond the fifth decimal place.
        /// </summary>
        private static byte[] MakeCalValue(decimal value)
        {
            return BitConverter.GetBytes((ulong)((value + 300.0m) * 100000m));
        }

        /// <summary>
        /// Returns whole seconds since the epoch, truncating any fraction; one day after the epoch
        /// gives 86,400.
        /// </summary>
        private static uint MakeDateTime(DateTime value)
        {
            return (uint)(value - new DateTime(2005, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// Inverse of MakeDateTime: 86,400 gives one day after the epoch.
        /// </summary>
        private static DateTime MakePcDateTime(uint value)
        {
            return new DateTime(2005, 1, 1) + new TimeSpan(0,0,(int)value);
        }

        /// <summary>
        /// Keeps only ASCII letters and digits; for example "AB-12 3?" becomes "AB123".
        /// </summary>
        private static string EnsureSerialNoCharsOnly(string p)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in p)
                if ((c >= '0' && c <= '9')
                   || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                    sb.Append(c);
            return sb.ToString();
        }

        [Browsable(false)]
        public void SetRetrieveInformationStructure(byte[] value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if(value.Length != packetSize)
                throw new ArgumentException("the array must be " + packetSize + " bytes in length", "value");

            // Leading and trailing NULs are trimmed before filtering. If nothing is left, the
            // serial is replaced by the placeholder text.
            string tmpSerial = Encoding.ASCII.GetString(value, (int)PacketOffsets.SerialNumber, 9);
            SerialNumber = EnsureSerialNoCharsOnly(tmpSerial.Trim('\0'));
            if (string.IsNullOrEmpty(SerialNumber))
            {
                SerialNumber = "NO SERIAL";
            }
            // Each name slot is 20 bytes, and its NUL padding is removed.
            string tmpSensorName = Encoding.ASCII.GetString(value, (int)PacketOffsets.Sensor1ProbeName, 20);
            Sensor1Name = tmpSensorName.Trim('\0');

            tmpSensorName = Encoding.ASCII.GetString(value, (int)PacketOffsets.Sensor2ProbeName, 20) ;
            Sensor2Name = tmpSensorName.Trim('\0');

            // Every field is parsed whether or not its command bit is set, so an unselected zero
            // field reads as 0 / 100000 − 300 = −300.
            Sensor1Reading = ConvertToTemperature(value, PacketOffsets.Sensor1Reading);
            Sensor1HighLimit = (decimal)ConvertToTemperature(value, PacketOffsets.Sensor1HighLimit);
            Sensor1LowLimit = (decimal)ConvertToTemperature(value, PacketOffsets.Sensor1LowLimit);
            Sensor1Trim = (decimal)ConvertToTemperature(value, PacketOffsets.Sensor1Trim);
            Sensor1TrimDate = MakePcDateTime(BitConverter.ToUInt32(value, (int)PacketOffsets.Sensor1TrimDate));
            Sensor2Reading = ConvertToTemperature(value, PacketOffsets.Sensor2Reading);
            Sensor2HighLimit = (decimal)ConvertToTemperature(value, PacketOffsets.Sensor2HighLimit);
            Sensor2LowLimit = (decimal)ConvertToTemperature(value, PacketOffsets.Sensor2LowLimit);
            Sensor2Trim = (decimal)ConvertToTemperature(value, PacketOffsets.Sensor2Trim);
            Sensor2TrimDate = MakePcDateTime(BitConverter.ToUInt32(value, (int)PacketOffsets.Sensor2TrimDate));

            //lose the top bits - in case bits set there
            BatteryVoltage = ((decimal)((BitConverter.ToUInt16(value, (int)PacketOffsets.BatteryVolts)) & 0x1fff)) / 1000.0m;

            BatteryTemperature = (decimal)ConvertToTemperature(value, PacketOffsets.BatteryTemp);
            // The battery u16 holds two values: its low 13 bits are millivolts and its top 3 bits
            // are the charging state. For example, raw 0x4E20 gives 3616 / 1000 = 3.616 V and
            // 0x40, which is FastCharge.
            StateOfCharger = ConvertToChargingState(value, PacketOffsets.BatteryVolts);

            // Calibration values are decoded exactly like temperatures, but without the
            // error-pattern checks.
            Cal1 = ConvertToCal(value, PacketOffsets.Cal1);
            Cal2 = ConvertToCal(value, PacketOffsets.Cal2);
            Cal3 = ConvertToCal(value, PacketOffsets.Cal3);

            // Setting CalibratedAt through its setter also refreshes calibrationBytes and raises
            // PropertyChanged when the value differs.
            CalibratedAt = MakePcDateTime(BitConverter.ToUInt32(value, (int)PacketOffsets.ProbeCalDate));
            // The four firmware bytes map, in order, to the major, minor, build and revision parts
            // of Version.
            FirmwareVersion = new Version(value[(int)PacketOffsets.FirmwareVersion], value[(int)PacketOffsets.FirmwareVersion+1],
                value[(int)PacketOffsets.FirmwareVersion + 2], value[(int)PacketOffsets.FirmwareVersion+3]);

            // The type is in the high nibble and the units in the low nibble; for example 0x12
            // gives type 1 and units 2.
            Sensor1Type = (SensorTypes)((value[(int)PacketOffsets.Sensor1TypeUnits] & 0xf0) >> 4);
            Sensor1Units = (Units)(value[(int)PacketOffsets.Sensor1TypeUnits] & 0x0f);
            Sensor2Type = (SensorTypes)((value[(int)PacketOffsets.Sensor2TypeUnits] & 0xf0) >> 4);
            Sensor2Units = (Units)(value[(int)PacketOffsets.Sensor2TypeUnits] & 0x0f);
            SequenceNumber = BitConverter.ToInt32(value, (int)PacketOffsets.UserDefined);
            // A mismatch only sets ChecksumValid to false. No exception is thrown, and all
            // properties above have already been overwritten.
            _checksum = GetChecksum(value);
            ChecksumValid = BitConverter.ToUInt16(value, (int)PacketOffsets.Checksum) == _checksum;
        }

        /// <summary>
        /// Holds the user-defined field of the last parsed packet.
        /// </summary>
        public int SequenceNumber { get; set; }
        
        /// <summary>
        /// True when the stored checksum equals the one computed over the first 126 bytes of the
        /// last parsed packet.
        /// </summary>
        [Description("Whether the configuration packet was valid")]
        [Category("Probe Configuration")]
        public bool ChecksumValid { get; set; }


        /// <summary>
        /// Reads the high byte of the little-endian u16, at offset + 1, and masks it with 0xE0.
        /// This keeps the top three bits in place, and the enum values are multiples of 0x20 to
        /// match.
        /// </summary>
        private static ChargingState ConvertToChargingState(byte[] value, PacketOffsets p)
        {
            return (ChargingState)(value[(int)p + 1] & 0xe0);
        }

        /// <summary>
        /// Values are the raw top three bits of the battery field, already shifted into bits 5 to 7
        /// of the high byte.
        /// </summary>
        internal enum ChargingState
        {
            NotCharging = 0,
            PreCharge = 0x20,
            FastCharge = 0x40,
            TopOff = 0x60,
            Trickle = 0x80,
            ErrorBattTempReachedAbsoluteMaximum = 0xa0,
            ErrorBattVoltageExceededMaximum = 0xc0,
            ErrorPrechargeTimeout = 0xe0
        }

        /// <summary>
        /// Each byte is written in hex without zero padding, followed by a space; for example the
        /// bytes 5, 171, 0, 16 give "0x5 0xAB 0x0 0x10 ".
        /// </summary>
        [Category("Probe Configuration")]
        [Description("The date and time that the probe was calibrated - as bytes")]
        public string CalibratedAtAsBytes
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("0x");
                sb.Append(calibrationBytes[0].ToString("X"));
                sb.Append(" ");
                sb.Append("0x");
                sb.Append(calibrationBytes[1].ToString("X"));
                sb.Append(" ");
                sb.Append("0x");
                sb.Append(calibrationBytes[2].ToString("X"));
                sb.Append(" ");
                sb.Append("0x");
                sb.Append(calibrationBytes[3].ToString("X"));
                sb.Append(" ");
                return sb.ToString();
            }
        }

        [Category("Probe Configuration")]
        [Description("The version of the firmware in the probe")]
        public Version FirmwareVersion { get; private set; }

        /// <summary>
        /// The setter does nothing when the value is unchanged, so calibrationBytes and the
        /// notification update only on a real change.
        /// </summary>
        [Description("The date and time that the probe was calibrated")]
        [Category("Probe Configuration")]
        public DateTime CalibratedAt
        {
            get { return calibratedAt; }
            set
            {
                if (calibratedAt != value)
                {
                    calibratedAt = value;
                    if (calibrationBytes == null)
                        calibrationBytes = new byte[4];
                    // PacketOffsets.Command serves here only as offset 0 into the 4-byte array.
                    // CalibratedAtAsBytes shows zeros until CalibratedAt has been changed once.
                    CopyArray(BitConverter.GetBytes(MakeDateTime(CalibratedAt)), 0, calibrationBytes, PacketOffsets.Command, 4);
                    OnPropertyChanged("CalibratedAt");
                }
            }
        }

        /// <summary>
        /// The packet methods in this class neither read nor write these two values.
        /// </summary>
        [Category("Probe Configuration")]
        [Description("The AtoD reading at -40°C")]
        public ushort MinusFortyCal { get; set; }

        [Category("Probe Configuration")]
        [Description("The AtoD reading at 150°C")]
        public ushort OneFiftyCal { get; set; }

        /// <summary>
        /// The limit, trim and unit auto-properties raise no PropertyChanged when set.
        /// </summary>
        [Category("Sensor 1")]
        [Description("The high limit for sensor 1")]
        public decimal Sensor1HighLimit { get; set; }

        [Category("Sensor 1")]
        [Description("The low limit for sensor 1")]
        public decimal Sensor1LowLimit { get; set; }

        /// <summary>
        /// Filled by SetRetrieveInformationStructure and sent only when setCurrentReadings is true.
        /// </summary>
        [Category("Sensor 1")]
        [Description("The reading for sensor 1")]
        public DecimalReading Sensor1Reading { get; internal set; }

        [Category("Sensor 1")]
        [Description("The trim for sensor 1")]
        public decimal Sensor1Trim { get; set; }

        /// <summary>
        /// Set by SetRetrieveInformationStructure, and written out only by GetServerGetResponse.
        /// </summary>
        [Category("Sensor 1")]
        [Description("The type of sensor 1")]
        public SensorTypes Sensor1Type { get; internal set; }

        [Category("Sensor 1")]
        [Description("The units for sensor 1")]
        public Units Sensor1Units { get; set; }

        [Category("Sensor 2")]
        [Description("The high limit for sensor 2")]
        public decimal Sensor2HighLimit { get; set; }

        [Category("Sensor 2")]
        [Description("The low limit for sensor 2")]
        public decimal Sensor2LowLimit { get; set; }

        [Category("Sensor 2")]
        [Description("The reading for sensor 2")]
        public DecimalReading Sensor2Reading { get; internal set; }

        [Category("Sensor 2")]
        [Description("The trim for sensor 2")]
        public decimal Sensor2Trim { get; set; }

        [Category("Sensor 2")]
        [Description("The type of sensor 2")]
        public SensorTypes Sensor2Type { get; internal set; }

        [Category("Sensor 2")]
        [Description("The units for sensor 2")]
        public Units Sensor2Units { get; set; }

        [Category("Probe Configuration")]
        [Description("The serial Number of the probe")]
        public string SerialNumber { get; set; }



        /// <summary>
        /// Filled from the packet and sent whenever the matching Trim flag is set; each set raises
        /// PropertyChanged.
        /// </summary>
        DateTime _sensor2TrimDate;
        internal DateTime Sensor2TrimDate { get { return _sensor2TrimDate; } set { _sensor2TrimDate = value; OnPropertyChanged("Sensor2TrimDate"); } }

        DateTime _sensor1TrimDate;
        internal DateTime Sensor1TrimDate { get { return _sensor1TrimDate; } set { _sensor1TrimDate = value; OnPropertyChanged("Sensor1TrimDate"); } }
        /// <summary>
        /// Checksum computed over the last parsed packet, which is compared with the stored one.
        /// </summary>
        internal ushort _checksum;
        decimal _cal1, _cal2, _cal3, _bTemp;
        private ChargingState stateOfCharger;
        private string sensor2Name;
        /// <summary>
        /// Holds CalibratedAt as four bytes of epoch seconds, kept in step by the CalibratedAt
        /// setter.
        /// </summary>
        private byte[] calibrationBytes = new byte[4];
        private DateTime calibratedAt;
        private string sensor1Name;
        private decimal batteryVoltage;

        /// <summary>
        /// Example: raw 30,150,000 / 100000 = 301.5, minus 300 gives 1.5.
        /// </summary>
        private static decimal ConvertToCal(byte[] value, PacketOffsets position)
        {
            decimal temp = BitConverter.ToUInt32(value, (int)position);
            temp /= 100000;
            temp -= 300;
            return temp;
        }

        /// <summary>
        /// Unlike CalibratedAt, these setters raise PropertyChanged on every set, even when the
        /// value is the same.
        /// </summary>
        public decimal Cal1 { get { return _cal1; } set { _cal1 = value; OnPropertyChanged("Cal1"); } }
        public decimal Cal2 { get { return _cal2; } set { _cal2 = value; OnPropertyChanged("Cal2"); } }
        public decimal Cal3 { get { return _cal3; } set { _cal3 = value; OnPropertyChanged("Cal3"); } }
        public decimal BatteryTemperature { get { return _bTemp; } set { _bTemp = value; OnPropertyChanged("BatteryTemperature"); } }
        public ChargingState StateOfCharger { get { return stateOfCharger; } set { stateOfCharger = value; OnPropertyChanged("StateOfCharger"); } }
        public decimal BatteryVoltage { get { return batteryVoltage; } set { batteryVoltage = value; OnPropertyChanged("BatteryVoltage"); } }
        


        /// <summary>
        /// Names are sent only when the ProbeName flag is set, and each one is cut to 20 ASCII
        /// bytes on the way out.
        /// </summary>
        public string Sensor1Name { get { return sensor1Name; } set { sensor1Name = value; OnPropertyChanged("Sensor1Name"); } }

        public string Sensor2Name { get { return sensor2Name; } set { sensor2Name = value; OnPropertyChanged("Sensor2Name"); } }


        /// <summary>
        /// Decodes a u32 as (raw / 100000) − 300 and wraps it in a DecimalReading, together with
        /// any error pattern found in the raw bytes.
        /// </summary>
        private static DecimalReading ConvertToTemperature(byte[] value, PacketOffsets position)
        {
            DecimalReading.ErrorType errorType = DecimalReading.ErrorType.None;
            int pos = (int)position;
            bool invalidReading = false;
            // All four bytes 0xFF mark an open-circuit reading.
            if (value[pos] == 0xff && value[pos+1] == 0xff && value[pos+2] == 0xff && value[pos+3] == 0xff)
            {
                errorType = DecimalReading.ErrorType.OpenCircuit;
                invalidReading = true;

            }
            // Three 0xFF bytes followed by 0xFE mark a CJC error.
            if (value[pos] == 0xff && value[pos + 1] == 0xff && value[pos + 2] == 0xff && value[pos + 3] == 0xfe)
            {
                invalidReading = true;
                errorType = DecimalReading.ErrorType.CJCError;
            }

            // The numeric value is still computed for the error patterns, so a flagged reading
            // carries a large meaningless number.
            decimal temp = BitConverter.ToUInt32(value, pos);
            temp /= 100000;
            temp -= 300;

            return new DecimalReading(temp, invalidReading, errorType);
        }

        /// <summary>
        /// Example: 25.5 becomes 325.5 × 100000 = 32,550,000, which ConvertToTemperature decodes
        /// back to 25.5.
        /// </summary>
        private static byte[] MakeTemperatureArray(decimal value)
        {
            return BitConverter.GetBytes((ulong)((value + 300.0m) * 100000m));
        }

        /// <summary>
        /// Example: TemperatureThermocouple (1) with DegreesC (1) gives (1 &lt;&lt; 4) + 1 = 0x11.
        /// </summary>
        private static byte MakeTypeAndUnits(SensorTypes sensorTypes, Units units)
        {
            int val = 0;
            val += (int)sensorTypes << 4;
            val += (int)units;
            return checked((byte)val);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler into a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        void OnPropertyChanged(string value)
        {
            PropertyChangedEventHandler pc = PropertyChanged;
            if (pc != null)
                pc(this, new PropertyChangedEventArgs(value));
        }
    }

}
