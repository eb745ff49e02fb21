// A simulated Bluetooth thermocouple probe, for the 32feet.NET stand-in (stubs/InTheHand.Net). It
// plays the probe end of the serial-port (SPP) link on a loopback TCP port and speaks the 128-byte
// packet protocol the probe driver (002 BluetoothProbe) speaks: every packet is 128 bytes, little
// endian, with a CRC-16 (poly 0xA001, start 0, inverted) of bytes 0-125 at 0x7E.
//   host -> probe  byte 0 = 1: poll; answered with a data packet.
//                  byte 0 = 2: set; with bit 2 of byte 2 the sensor names at 0x0E and 0x22 are
//                  stored and reported from then on.
//   probe -> host  byte 0 = 1: data; 3: button pressed; 5: probe disconnecting (then the link
//                  closes).
// Its serial number, sensor names, number of inputs, readings, battery, calibration date and
// firmware are set by its owner (Program.cs: the command line and stdin).
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BluetoothProbeSimulator
{
    public class SimulatedBluetoothProbe : IDisposable
    {
        public const int PacketSize = 128;

        private readonly object sync = new object();
        private TcpListener listener;
        private Thread acceptThread;
        private NetworkStream link;
        private int sequence;

        public string SerialNumber = "BT0000001";
        public string Sensor1Name = "Sensor 1";
        public string Sensor2Name = "Sensor 2";
        /// <summary>1 or 2; with 1 the second sensor reports type 0 (not present).</summary>
        public int Inputs = 1;
        /// <summary>A temperature in °C, or "open" (open circuit) or "cjc" (cold-junction error).</summary>
        public string Reading1 = "20";
        public string Reading2 = "20";
        public decimal BatteryVolts = 1.3m;
        public DateTime CalibratedAt = new DateTime(2024, 1, 15);
        public Version Firmware = new Version(1, 0, 0, 0);
        /// <summary>Where the simulator says what it did (connections, renames); null for silence.</summary>
        public TextWriter Log;

        public int LinkDelayMilliseconds = 50;

        public int Port { get; private set; }

        /// <summary>Whether a host is connected.</summary>
        public bool Connected
        {
            get { lock (sync) return link != null; }
        }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port, see <see cref="Port"/>).</summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "Probe simulator" };
            acceptThread.Start();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    Say("connected");
                    NetworkStream stream = client.GetStream();
                    lock (sync)
                        link = stream;
                    Serve(stream);
                    lock (sync)
                        if (link == stream)
                            link = null;
                    client.Close();
                    Say("disconnected");
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(NetworkStream stream)
        {
            byte[] packet = new byte[PacketSize];
            try
            {
                while (true)
                {
                    int got = 0;
                    while (got < PacketSize)
                    {
                        int count = stream.Read(packet, got, PacketSize - got);
                        if (count <= 0)
                            return;
                        got += count;
                    }
                    if (BitConverter.ToUInt16(packet, 0x7E) != Checksum(packet))
                        continue;
                    if (packet[0] == 1)
                    {
                        // A Bluetooth link takes tens of milliseconds to answer.
                        Thread.Sleep(LinkDelayMilliseconds);
                        Send(stream, DataPacket(packet));
                    }
                    else if (packet[0] == 2 && (packet[2] & 2) != 0)
                    {
                        Sensor1Name = Encoding.ASCII.GetString(packet, 0x0E, 20).TrimEnd('\0');
                        Sensor2Name = Encoding.ASCII.GetString(packet, 0x22, 20).TrimEnd('\0');
                        Say("renamed " + Sensor1Name + "|" + Sensor2Name);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        private byte[] DataPacket(byte[] request)
        {
            byte[] p = new byte[PacketSize];
            p[0] = 1;
            p[1] = 1;
            p[2] = request[2];
            p[3] = request[3];
            byte[] serial = Encoding.ASCII.GetBytes(SerialNumber);
            Array.Copy(serial, 0, p, 0x04, Math.Min(9, serial.Length));
            PutName(p, 0x0E, Sensor1Name);
            PutName(p, 0x22, Sensor2Name);
            PutReading(p, 0x36, Reading1);
            PutTemperature(p, 0x3A, 1370m);
            PutTemperature(p, 0x3E, -200m);
            PutTemperature(p, 0x42, 0m);
            if (Inputs == 2)
            {
                PutReading(p, 0x4A, Reading2);
                PutTemperature(p, 0x4E, 1370m);
                PutTemperature(p, 0x52, -200m);
                PutTemperature(p, 0x56, 0m);
            }
            Put(p, 0x5E, BitConverter.GetBytes((ushort)(BatteryVolts * 1000m)));
            PutTemperature(p, 0x60, 0m);
            Put(p, 0x70, BitConverter.GetBytes((uint)(CalibratedAt - new DateTime(2005, 1, 1)).TotalSeconds));
            p[0x74] = (byte)Firmware.Major;
            p[0x75] = (byte)Firmware.Minor;
            p[0x76] = (byte)Math.Max(0, Firmware.Build);
            p[0x77] = (byte)Math.Max(0, Firmware.Revision);
            // Type 1 (thermocouple) in the high nibble, units 1 (°C) in the low one.
            p[0x78] = 0x11;
            p[0x79] = (byte)(Inputs == 2 ? 0x11 : 0);
            Put(p, 0x7A, BitConverter.GetBytes(Interlocked.Increment(ref sequence)));
            return p;
        }

        private static void PutName(byte[] p, int offset, string name)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(name ?? "");
            Array.Copy(bytes, 0, p, offset, Math.Min(20, bytes.Length));
        }

        private static void PutReading(byte[] p, int offset, string reading)
        {
            if (string.Equals(reading, "open", StringComparison.OrdinalIgnoreCase))
                Put(p, offset, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
            else if (string.Equals(reading, "cjc", StringComparison.OrdinalIgnoreCase))
                Put(p, offset, new byte[] { 0xFF, 0xFF, 0xFF, 0xFE });
            else
                PutTemperature(p, offset, decimal.Parse(reading, NumberStyles.Number, CultureInfo.InvariantCulture));
        }

        /// <summary>Temperatures go as (T + 300) * 100000 in a u32.</summary>
        private static void PutTemperature(byte[] p, int offset, decimal celsius)
        {
            Put(p, offset, BitConverter.GetBytes((uint)((celsius + 300m) * 100000m)));
        }

        private static void Put(byte[] p, int offset, byte[] bytes)
        {
            Array.Copy(bytes, 0, p, offset, bytes.Length);
        }

        public static ushort Checksum(byte[] p)
        {
            ushort crc = 0;
            for (int i = 0; i < PacketSize - 2; i++)
            {
                crc ^= p[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return (ushort)~crc;
        }

        private void Send(NetworkStream stream, byte[] packet)
        {
            Put(packet, 0x7E, BitConverter.GetBytes(Checksum(packet)));
            lock (sync)
                stream.Write(packet, 0, PacketSize);
        }

        /// <summary>The probe's button was pressed. False when no host is connected.</summary>
        public bool PressButton()
        {
            return SendCommand(3, false);
        }

        /// <summary>The probe switches off: it says so and the link closes.</summary>
        public bool SwitchOff()
        {
            return SendCommand(5, true);
        }

        /// <summary>The link breaks (out of range): it closes with no packet.</summary>
        public bool DropLink()
        {
            NetworkStream stream;
            lock (sync)
                stream = link;
            if (stream == null)
                return false;
            stream.Close();
            return true;
        }

        private bool SendCommand(byte command, bool thenClose)
        {
            NetworkStream stream;
            lock (sync)
                stream = link;
            if (stream == null)
                return false;
            byte[] p = new byte[PacketSize];
            p[0] = command;
            p[1] = 1;
            try
            {
                Send(stream, p);
                if (thenClose)
                    stream.Close();
            }
            catch (IOException)
            {
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            return true;
        }

        private void Say(string text)
        {
            TextWriter log = Log;
            if (log != null)
                lock (log)
                {
                    log.WriteLine(text);
                    log.Flush();
                }
        }

        public void Dispose()
        {
            if (listener != null)
                listener.Stop();
            lock (sync)
                if (link != null)
                    link.Close();
        }
    }
}
