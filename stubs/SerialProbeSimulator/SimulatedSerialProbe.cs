// Stands in for the serial probe: answers the Modbus RTU map the probe library speaks (slave 1,
// 9600 8N2; function 3 reads, function 16 writes to register 100) on a pseudo-terminal:
//   30 probe type (0 PT1000, 1 thermistor); 200 firmware; 12/16 PT1000 calibrate, 14 PT1000 start
//   conversion, 22 PT1000 result; 50 thermistor start, 60 thermistor result; 41 ambient;
//   100 flash address (write), 103 flash data at that address.
// Results are 32 bits: the top byte is a counter 128..255 that each start or calibrate advances,
// the low 24 bits the raw count it was given. Values go on the wire most significant byte first.
// Flash (byte addresses): 0x1000 serial number (16 bytes), 0x1010/0x1018/0x1020/0x1040 the four
// constants (doubles), 0x1028 ambient cal temperature, 0x1030 error temperature, 0x1038 number of
// cal points, 0x103C cal date (year << 16 | month << 8 | day), 0x1050 + 8i cal temperatures,
// 0x10A0 + 4i cal counts. The probe computes no temperature: the program does.
// RTS held low for 60 ms or more and raised again resets the probe (its counter starts again).
// A pty has no modem lines: the serial stand-in (stubs/native/kernel32/comm.c) keeps RTS in the
// pty's ws_xpixel field (TIOCM_RTS bit), which is read here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SerialProbeSimulator
{
    public sealed class SimulatedSerialProbe
    {
        const int FlashBase = 0x1000;
        const int TIOCM_RTS = 0x004;

        readonly byte[] flash = new byte[0xC0];
        readonly List<byte> frame = new List<byte>();
        int master = -1, slave = -1;
        int flashAddress;
        byte counter = 128;
        bool rtsSeenHigh, rtsLow;
        DateTime rtsLowSince;

        public int ProbeType;                   // 0 PT1000, 1 thermistor
        public volatile uint Count;
        public volatile uint AmbientCount = 46169;
        public uint Firmware = 0x010203;
        public string PtyPath { get; private set; }
        public string LinkPath;
        public int? Garble;                     // a line with noise: this byte of every reply is flipped
        public event EventHandler Reset;

        public static SimulatedSerialProbe FromArguments(string[] args)
        {
            var o = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i += 2)
            {
                if (!args[i].StartsWith("--") || i + 1 >= args.Length)
                    throw new ArgumentException("Bad option: " + args[i]);
                o[args[i].Substring(2)] = args[i + 1];
            }
            var p = new SimulatedSerialProbe();
            bool thermistor = Get(o, "type", "pt1000").ToLowerInvariant() == "thermistor";
            p.ProbeType = thermistor ? 1 : 0;
            p.Count = uint.Parse(Get(o, "count", thermistor ? "300000" : "4770000"), CultureInfo.InvariantCulture);
            p.AmbientCount = uint.Parse(Get(o, "ambient", "46169"), CultureInfo.InvariantCulture);
            string[] fw = Get(o, "firmware", "1.2.3").Split('.');
            p.Firmware = (uint)(byte.Parse(fw[0]) << 16 | byte.Parse(fw[1]) << 8 | byte.Parse(fw[2]));
            p.LinkPath = Get(o, "link", null);
            if (o.ContainsKey("garble"))
                p.Garble = int.Parse(o["garble"], CultureInfo.InvariantCulture);

            p.SetSerialNumber(Get(o, "serial", thermistor ? "SIM-THERM-0001" : "SIM-PT1000-0001"));
            string[] coef = Get(o, "coef", thermistor ? "1.1e-3,2.3e-4,9e-8,1e-11" : "0.00385,1.4999,0.10863").Split(',');
            int[] coefAt = { 0x1010, 0x1018, 0x1020, 0x1040 };
            for (int i = 0; i < coef.Length && i < 4; i++)
                p.SetDouble(coefAt[i], Double(coef[i]));
            p.SetDouble(0x1028, Double(Get(o, "ambientcal", "20")));
            p.SetDouble(0x1030, Double(Get(o, "errortemp", "0")));
            string[] cal = Get(o, "cal", thermistor ? "0:600000,50:100000" : "0:4000000,100:5540000").Split(',');
            p.SetInt(0x1038, cal.Length);
            for (int i = 0; i < cal.Length && i < 6; i++)
            {
                string[] tn = cal[i].Split(':');
                p.SetDouble(0x1050 + 8 * i, Double(tn[0]));
                p.SetInt(0x10A0 + 4 * i, int.Parse(tn[1], CultureInfo.InvariantCulture));
            }
            DateTime d = DateTime.ParseExact(Get(o, "caldate", "2024-03-21"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            p.SetInt(0x103C, d.Year << 16 | d.Month << 8 | d.Day);
            return p;
        }

        static string Get(Dictionary<string, string> o, string key, string fallback)
        {
            string v;
            return o.TryGetValue(key, out v) ? v : fallback;
        }

        static double Double(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        SimulatedSerialProbe()
        {
            for (int i = 0; i < flash.Length; i++)
                flash[i] = 0xFF;                // erased flash
        }

        void SetSerialNumber(string serial)
        {
            byte[] b = Encoding.ASCII.GetBytes(serial);
            for (int i = 0; i < 16; i++)
                flash[i] = i < b.Length ? b[i] : (byte)0;
        }

        void SetDouble(int address, double value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, flash, address - FlashBase, 8);
        }

        void SetInt(int address, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, flash, address - FlashBase, 4);
        }

        /// <summary>
        /// Makes the pseudo-terminal (raw, so bytes pass unchanged) and keeps its other end open
        /// so that the program may close and reopen it.
        /// </summary>
        public void Open()
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new InvalidOperationException("No pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            PtyPath = Marshal.PtrToStringAnsi(ptsname(master));
            byte[] t = new byte[128];
            tcgetattr(master, t);
            cfmakeraw(t);
            tcsetattr(master, 0, t);
            slave = open(PtyPath, O_RDWR | O_NOCTTY);
            if (LinkPath != null)
            {
                unlink(LinkPath);
                symlink(PtyPath, LinkPath);
            }
        }

        /// <summary>
        /// Answers requests until the process ends.
        /// </summary>
        public void Run()
        {
            byte[] buf = new byte[256];
            short[] pfd = new short[4];
            DateTime lastByte = DateTime.Now;
            while (true)
            {
                CheckRts();
                pfd[0] = (short)master; pfd[1] = (short)(master >> 16); pfd[2] = POLLIN; pfd[3] = 0;
                if (poll(pfd, 1, 5) > 0 && (pfd[3] & POLLIN) != 0)
                {
                    long n = (long)read(master, buf, (IntPtr)buf.Length);
                    for (int i = 0; i < n; i++)
                        frame.Add(buf[i]);
                    lastByte = DateTime.Now;
                    Answer();
                }
                else if (frame.Count > 0 && (DateTime.Now - lastByte).TotalMilliseconds > 50)
                    frame.Clear();              // a broken request: the gap ends it
            }
        }

        void CheckRts()
        {
            byte[] ws = new byte[8];
            if (ioctl(master, TIOCGWINSZ, ws) != 0)
                return;
            bool high = (BitConverter.ToUInt16(ws, 4) & TIOCM_RTS) != 0;
            if (!high && !rtsLow)
            {
                rtsLow = true;
                rtsLowSince = DateTime.Now;
            }
            else if (high && rtsLow)
            {
                rtsLow = false;
                if (rtsSeenHigh && (DateTime.Now - rtsLowSince).TotalMilliseconds >= 60)
                {
                    counter = 128;
                    frame.Clear();
                    EventHandler h = Reset;
                    if (h != null)
                        h(this, EventArgs.Empty);
                }
            }
            if (high)
                rtsSeenHigh = true;
        }

        void Answer()
        {
            if (frame.Count < 8)
                return;
            int length = frame[1] == 16 ? 9 + frame[6] : 8;
            if (frame.Count < length)
                return;
            byte[] req = frame.GetRange(0, length).ToArray();
            frame.Clear();
            if (req[0] != 1 || Crc(req, length - 2) != (req[length - 2] | req[length - 1] << 8))
                return;                         // not for slave 1, or garbled: no answer
            int address = req[2] << 8 | req[3], regs = req[4] << 8 | req[5];
            if (req[1] == 3)
            {
                byte[] data = Read(address, regs);
                if (data == null)
                {
                    Send(new byte[] { 1, 0x83, 2 });
                    return;
                }
                byte[] reply = new byte[3 + data.Length];
                reply[0] = 1; reply[1] = 3; reply[2] = (byte)data.Length;
                for (int i = 0; i < data.Length; i++)
                    reply[3 + i] = data[data.Length - 1 - i];     // most significant byte first
                Send(reply);
            }
            else if (req[1] == 16 && address == 100 && regs == 1)
            {
                flashAddress = req[7] << 8 | req[8];
                Send(new byte[] { 1, 16, req[2], req[3], req[4], req[5] });
            }
            else
                Send(new byte[] { 1, (byte)(req[1] | 0x80), 2 });
        }

        /// <summary>
        /// The 2 * regs bytes of a register read, least significant first; null for no such register.
        /// </summary>
        byte[] Read(int address, int regs)
        {
            byte[] data = new byte[2 * regs];
            uint value;
            switch (address)
            {
                case 30: value = (uint)ProbeType; break;
                case 200: value = Firmware; break;
                case 12:
                case 14:
                case 16:
                case 50:
                    counter = counter == 255 ? (byte)128 : (byte)(counter + 1);
                    value = (uint)counter << 24 | Count & 0xFFFFFF;
                    break;
                case 22:
                case 60: value = (uint)counter << 24 | Count & 0xFFFFFF; break;
                case 41: value = (uint)counter << 24 | AmbientCount & 0xFFFF; break;
                case 103:
                    for (int i = 0; i < data.Length; i++)
                    {
                        int at = flashAddress - FlashBase + i;
                        data[i] = at >= 0 && at < flash.Length ? flash[at] : (byte)0xFF;
                    }
                    return data;
                default: return null;
            }
            byte[] v = BitConverter.GetBytes(value);
            Array.Copy(v, data, Math.Min(4, data.Length));
            return data;
        }

        void Send(byte[] body)
        {
            byte[] reply = new byte[body.Length + 2];
            Array.Copy(body, reply, body.Length);
            int crc = Crc(body, body.Length);
            reply[body.Length] = (byte)crc;
            reply[body.Length + 1] = (byte)(crc >> 8);
            if (Garble.HasValue)
                reply[Garble.Value >= 0 ? Garble.Value : reply.Length + Garble.Value] ^= 0x01;
            write(master, reply, (IntPtr)reply.Length);
        }

        /// <summary>
        /// Modbus CRC-16: polynomial 0xA001, starting at 0xFFFF.
        /// </summary>
        static int Crc(byte[] b, int count)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= b[i];
                for (int j = 0; j < 8; j++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        const int O_RDWR = 2, O_NOCTTY = 0x100;
        const short POLLIN = 1;
        const ulong TIOCGWINSZ = 0x5413;

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int poll(short[] fds, ulong nfds, int timeout);
        [DllImport("libc", SetLastError = true)] static extern int ioctl(int fd, ulong request, byte[] arg);
        [DllImport("libc")] static extern int symlink(string target, string link);
        [DllImport("libc")] static extern int unlink(string path);
    }
}
