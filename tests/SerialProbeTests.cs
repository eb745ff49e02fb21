/*
 * Runs the serial probe driver against a simulator process that serves a pseudo-terminal, with an
 * environment variable mapping a port name to that pty. Each test starts the simulator with its
 * own arguments through Connect, then waits for NewReading events, which arrive on other threads
 * and are kept in a locked list. A test can also send the simulator commands on its input or pause
 * and resume it with signals; SerialSimulator counts the "reset" lines it prints. Dispose closes
 * the driver before killing the simulator and clears the mapping, so no test sees another's port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TORLANOR;
using Xunit;

namespace ThermaPalm.Tests
{
    /// <summary>
    /// The probe drivers' serial probe jobs, against the serial probe simulator
    /// (bin/SerialProbeSimulator.exe) on a pseudo-terminal that THERMAPALM_SERIAL_PORTS names COM7.
    /// </summary>
    public class SerialProbeTests : IDisposable
    {
        /// <summary>
        /// The port name the driver is given; THERMAPALM_SERIAL_PORTS maps it to the simulator's
        /// pty.
        /// </summary>
        const string Port = "COM7";
        /// <summary>
        /// The value the driver raises when it has no reading; Valid leaves it out.
        /// </summary>
        const decimal NoReading = -5555.55m;

        SerialSimulator simulator;
        readonly TORLANORProbes probes;
        /// <summary>
        /// Filled from the driver's event threads, so every access takes the lock.
        /// </summary>
        readonly List<NewReadingEventArgs> readings = new List<NewReadingEventArgs>();

        public SerialProbeTests()
        {
            // Cleared so the simulated USB probe stays off unless a test turns it on.
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", null);
            probes = new TORLANORProbes();
            probes.NewReading += (s, e) => { lock (readings) readings.Add(e); };
        }

        public void Dispose()
        {
            // The driver is disposed first, so it closes the port before the simulator and its pty
            // go away.
            probes.Dispose();
            if (simulator != null)
                simulator.Dispose();
            Environment.SetEnvironmentVariable("THERMAPALM_SERIAL_PORTS", null);
        }

        void Connect(params string[] simulatorArguments)
        {
            simulator = new SerialSimulator(simulatorArguments);
            // The mapping is set before ConnectToSerialProbe so the driver can resolve the port to
            // the pty when it opens it.
            Environment.SetEnvironmentVariable("THERMAPALM_SERIAL_PORTS", Port + "=" + simulator.Pty);
            probes.ConnectToSerialProbe(Port);
        }

        /// <summary>
        /// Polls every 20 ms and returns false on time-out, so the caller's Assert.True fails
        /// instead of hanging.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>The readings that are not the no-reading marker.</summary>
        List<NewReadingEventArgs> Valid()
        {
            // Readings with zero valid decimal places are dropped as well.
            lock (readings)
                return readings.Where(r => r.Value != NoReading && r.NumberOfValidDecimalPlaces > 0).ToList();
        }

        int Count()
        {
            lock (readings)
                return readings.Count;
        }

        [Fact]
        public void NewReadingComesAtTheUpdateIntervalWithTheTemperatureFromTheCountsAndCalibration()
        {
            // A 2 s interval; each gap between readings must fall between 1.7 and 2.3 s.
            probes.UpdateInterval = TimeSpan.FromSeconds(2);
            Connect();
            Assert.True(WaitFor(() => Valid().Count >= 3, 20));
            List<NewReadingEventArgs> got = Valid();
            // PT1000, alpha 0.00385, delta 1.4999: cal 0 C at 4000000, 100 C at 5540000 (each
            // through 6.5 MOhm in parallel); count 4770000 is halfway: Rp = 1135.2124 Ohm,
            // R = 1135.4107 Ohm, T = (-A + sqrt(A^2 - 4B(1 - R/1000))) / 2B = 49.62357 C;
            // ambient 19.995 C adds 0.0000017 C.
            Assert.All(got, r => Assert.Equal(49.62357m, Math.Round(r.Value, 5)));
            // A PT1000 reading has one valid decimal place.
            Assert.All(got, r => Assert.Equal(1, r.NumberOfValidDecimalPlaces));
            for (int i = 1; i < got.Count; i++)
            {
                // The gaps are measured from the times the readings carry, not from when the
                // events arrived.
                double apart = (got[i].ReadingTakenAt - got[i - 1].ReadingTakenAt).TotalSeconds;
                Assert.InRange(apart, 1.7, 2.3);
            }
            Assert.Equal(ProbeType.PdaProbePt1000, probes.TypeOfProbe);
        }

        [Fact]
        public void InhibitUpdatesPausesReadingsUntilCleared()
        {
            Connect();
            Assert.True(WaitFor(() => Valid().Count >= 2));
            probes.InhibitUpdates = true;
            Thread.Sleep(1500);                 // a reading already under way may still come
            // Counted after the settle time; no reading may arrive in the next 3 s.
            int before = Count();
            Thread.Sleep(3000);
            Assert.Equal(before, Count());
            probes.InhibitUpdates = false;
            // Once cleared, two more readings must arrive within 10 s.
            Assert.True(WaitFor(() => Count() >= before + 2, 10));
        }

        [Fact]
        public void ProbeInformationGivesTypeSerialAndCalibrationDate()
        {
            // The serial, calibration date and firmware given to the simulator must come back
            // through ProbeInformation.
            Connect("--serial", "PT-4711", "--caldate", "2023-11-09", "--firmware", "2.7.13");
            Assert.True(WaitFor(() => Valid().Count >= 1));
            ProbeInfoType? info = probes.ProbeInformation;
            Assert.True(info.HasValue);
            // The sensor name, two spaces, then V followed by the firmware.
            Assert.Equal("PT1000  V2.7.13", info.Value.ProbeType);
            // SerialNo may carry trailing padding, so it is trimmed before comparing.
            Assert.Equal("PT-4711", info.Value.SerialNo.TrimEnd());
            // The calibration date comes back as separate day, month and year fields.
            Assert.Equal(9, info.Value.CalDay);
            Assert.Equal(11, info.Value.CalMonth);
            Assert.Equal(2023, info.Value.CalYear);
        }

        [Fact]
        public void ExtendedErrorReportsACountOutOfRange()
        {
            Connect();
            Assert.True(WaitFor(() => Valid().Count >= 1));
            Assert.Equal(ProbeErrors.NoError, probes.ExtendedError);
            simulator.Send("count 12000");      // below the PT1000's 20000: the sensor is open
            // The error must show as SensorError within 10 s.
            Assert.True(WaitFor(() => probes.ExtendedError == ProbeErrors.SensorError, 10));
            // The reading raised with the error (on a pool thread) is the no-reading marker.
            Assert.True(WaitFor(() => { lock (readings) return readings[readings.Count - 1].Value == NoReading; }, 5));
            // Back to the first test's count, so the error clears and valid readings resume.
            simulator.Send("count 4770000");
            Assert.True(WaitFor(() => probes.ExtendedError == ProbeErrors.NoError && Valid().Count >= 2, 15));
        }

        [Fact]
        public void ResetProbePulsesRts()
        {
            Connect();
            Assert.True(WaitFor(() => Valid().Count >= 1));
            probes.ResetProbe();
            // At least three "reset" lines from the simulator after ResetProbe.
            Assert.True(WaitFor(() => simulator.Resets >= 3, 5));
            int before = Valid().Count;
            // The probe's counter started again; the library reads the probe afresh and goes on.
            Assert.True(WaitFor(() => Valid().Count >= before + 2, 10));
        }

        [Fact]
        public void DisposeClosesThePort()
        {
            Connect();
            Assert.True(WaitFor(() => Valid().Count >= 1));
            // Before disposal, this process must have a descriptor open on the pty.
            Assert.True(OpenOnThePty());
            probes.Dispose();
            // Dispose must have closed that descriptor.
            Assert.False(OpenOnThePty());
            int after = Count();
            // No reading may arrive in the 2.5 s after disposal.
            Thread.Sleep(2500);
            Assert.Equal(after, Count());
        }

        [Fact]
        public void ScanningWindowShowsWhileTheProbeIsScanned()
        {
            // The window is expected on this thread, so the thread gets a Windows Forms context
            // and pumps messages while it waits; the old context is restored in finally.
            SynchronizationContext before = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                Connect();
                Assert.True(WaitFor(() => Valid().Count >= 1));
                simulator.Signal(19);       // the probe stops answering: the library rescans it
                bool shown = false;
                // For up to 20 s, messages are pumped until a ScanningWindow is open.
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!shown && DateTime.Now < end)
                {
                    Application.DoEvents();
                    shown = Application.OpenForms.OfType<ScanningWindow>().Any();
                    Thread.Sleep(20);
                }
                // SIGCONT resumes the simulator before the assert, so a failed assert does not
                // leave it stopped.
                simulator.Signal(18);
                Assert.True(shown);
                int valid = Valid().Count;
                end = DateTime.Now.AddSeconds(20);
                // Waits until the window has closed and a new valid reading has arrived, for at
                // most 20 s.
                while ((Application.OpenForms.OfType<ScanningWindow>().Any() || Valid().Count <= valid) && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.Empty(Application.OpenForms.OfType<ScanningWindow>());
                Assert.True(Valid().Count > valid);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(before);
            }
        }

        [Fact]
        public void ConnectingAgainGivesEachReadingOnce()
        {
            Connect();
            // The second connect to the same port is what this test checks.
            probes.ConnectToSerialProbe(Port);
            Assert.True(WaitFor(() => Valid().Count >= 4, 20));
            List<NewReadingEventArgs> got = Valid();
            // As many distinct times as readings: no reading was raised twice.
            Assert.Equal(got.Count, got.Select(r => r.ReadingTakenAt).Distinct().Count());
        }

        [Fact]
        public void SerialProbeIsOpenedWhenTheUsbProbeIsUnplugged()
        {
            // The USB probe is plugged in first and must be the one chosen.
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", "19.9;USB12345;2023-11-30");
            Assert.True(WaitFor(() => probes.TypeOfProbe == ProbeType.LowCostUSBProbe));
            Connect();
            // Unplugging the USB probe leaves the serial probe to be opened.
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", null);
            // A value other than 19.9 can only come from the serial probe.
            Assert.True(WaitFor(() => Valid().Any(r => r.Value != 19.9m)));
            Assert.Equal(ProbeType.PdaProbePt1000, probes.TypeOfProbe);
        }

        [Fact]
        public void PortCallsFromAnotherThreadAnswerAfterInhibitAndExtendedError()
        {
            Connect("--firmware", "2.7.13");
            Assert.True(WaitFor(() => Valid().Count >= 1));
            probes.InhibitUpdates = false;
            Assert.Equal(ProbeErrors.NoError, probes.ExtendedError);
            // The library's own calls, as another thread of the program makes them.
            Type library = typeof(TORLANORProbes).Assembly.GetType("TORLANOR.PalmProbe");
            // By-ref arguments are written back into this array, so read[0] is checked after the
            // call.
            object[] read = { 0, (byte)1, (short)200, (short)2, new byte[5], (short)3 };
            // A background thread keeps a hung call from holding the process open; Join allows it
            // 10 s.
            Thread other = new Thread(() => library.GetMethod("PalmProbeReadModbus").Invoke(null, read)) { IsBackground = true };
            other.Start();
            Assert.True(other.Join(10000));
            Assert.Equal(1, read[0]);
            object[] version = { null };
            // The out parameter is written back into version[0].
            Assert.Equal(PPRetType.NoError, library.GetMethod("PalmProbeGetProbeVersionNumber").Invoke(null, version));
            Assert.Equal("2.7.13", version[0]);
            object[] next = { null };
            library.GetMethod("PalmProbeGetNextSampleTime").Invoke(null, next);
            // The next sample time must be within 5 s of now.
            Assert.InRange((DateTime)next[0], DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
        }

        [Fact]
        public void ScanningWindowCentresItsLabelAndBordersTheWholeWindow()
        {
            using (ScanningWindow window = new ScanningWindow())
            {
                window.Show();
                // Single: the window has exactly one label.
                Label label = window.Controls.OfType<Label>().Single();
                // The designer's 50 pixels suit this machine's 11-pixel font as they are.
                Assert.Equal(50, window.Height);
                // Centred vertically: the top is half the spare height, for example (50 - 13) / 2
                // = 18 for a 13-pixel label.
                Assert.Equal((window.Height - label.Height) / 2, label.Top);
                Size size = window.ClientSize;
                using (Bitmap drawn = new Bitmap(size.Width, size.Height))
                using (Graphics g = Graphics.FromImage(drawn))
                {
                    // Cleared to white first, so any black pixel can only come from the window's
                    // own painting.
                    g.Clear(Color.White);
                    // Only the left part is repainted, as when a window over it is moved away.
                    typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(window, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 100, 20)) });
                    // The pixel on the bottom row at x = 50 lies below the 20-pixel clip
                    // rectangle, so it is black only if the border is drawn from the window's size
                    // rather than from the clip rectangle.
                    Assert.Equal(Color.Black.ToArgb(), drawn.GetPixel(50, size.Height - 1).ToArgb());
                }
            }
        }

        /// <summary>Whether this process has the simulator's pty open.</summary>
        bool OpenOnThePty()
        {
            // Each entry in /proc/self/fd is a link to whatever that descriptor has open.
            foreach (string fd in Directory.GetFiles("/proc/self/fd"))
            {
                byte[] target = new byte[256];
                // readlink does not null-terminate, so only the n bytes it returns are decoded; a
                // target longer than 256 bytes is cut short.
                int n = readlink(fd, target, target.Length);
                if (n > 0 && Encoding.UTF8.GetString(target, 0, n) == simulator.Pty)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// readlink from the C library reads the target of a symbolic link.
        /// </summary>
        [DllImport("libc")]
        static extern int readlink(string path, byte[] buf, int size);

        [Fact]
        public void AReplyWithABadCrcIsRefused()
        {
            // Every reply's last byte (the CRC's high byte) is flipped: nothing may be taken.
            Connect("--garble", "-1");
            // Waits 4 s, during which every reply arrives garbled.
            Thread.Sleep(4000);
            Assert.Empty(Valid());
            // The driver is still checking for a serial probe and reports a read error.
            Assert.Equal(ProbeType.CheckingForSerialProbe, probes.TypeOfProbe);
            Assert.Equal(ProbeErrors.ReadError, probes.ExtendedError);
        }

        [Fact]
        public void Pt1000CalibrationBelowZeroWithAmbientCorrection()
        {
            // Cal -50 C at 3000000, 0 C at 4000000, 100 C at 5540000; count 3500000 falls in the
            // first segment. By hand: R(-50) = 1000(1 + A(-50) + B(2500) + C(-50)^3(-150)) =
            // 803.0906 Ohm, Rp = 802.9914 / 999.8462 Ohm, halfway 901.4188 Ohm, R = 901.5438 Ohm;
            // solving R(t) for t < 0 gives -25.09992 C. Ambient count 50000 is 44.701 C, which
            // adds (44.701 - 20) / 10 * (-4.064e-5 * t - 2.75e-3) = -0.00427 C: -25.10419 C.
            Connect("--cal", "-50:3000000,0:4000000,100:5540000", "--count", "3500000", "--ambient", "50000");
            Assert.True(WaitFor(() => Valid().Count >= 1));
            // Compared at four places, -25.1042.
            Assert.Equal(-25.1042m, Math.Round(Valid()[0].Value, 4));
        }

        [Fact]
        public void ThermistorCalibrationBySteinhartHart()
        {
            // A 1.1e-3, B 2.3e-4, C 9e-8, D 1e-11: 1/T = A + B lnR + C ln^3 R + D ln^5 R gives
            // 0 C at R0 = 42420.344 Ohm and 50 C at R1 = 4606.360 Ohm. Cal counts 600000 and
            // 100000; count 300000: conductance 5760/R interpolated on 1048320/count between
            // 5760/R0 and 5760/R1 gives R = 16057.265 Ohm, which is 20.11501 C.
            Connect("--type", "thermistor", "--count", "300000");
            Assert.True(WaitFor(() => Valid().Count >= 1));
            NewReadingEventArgs r = Valid()[0];
            Assert.Equal(20.11501m, Math.Round(r.Value, 5));
            // Thermistor readings carry two valid decimal places, against the PT1000's one.
            Assert.Equal(2, r.NumberOfValidDecimalPlaces);
            Assert.Equal(ProbeType.PdaProbeThermistor, probes.TypeOfProbe);
        }

        /// <summary>The simulator as a process; its first line names the pty.</summary>
        sealed class SerialSimulator : IDisposable
        {
            readonly Process process;
            public readonly string Pty;
            /// <summary>
            /// Incremented with Interlocked on the output thread and read from the test thread.
            /// </summary>
            public int Resets;

            public SerialSimulator(string[] arguments)
            {
                // The simulator runs under mono from the test assembly's folder; its arguments are
                // joined with single spaces and not quoted, so each must be free of spaces.
                string exe = Path.Combine(Path.GetDirectoryName(typeof(SerialProbeTests).Assembly.Location), "SerialProbeSimulator.exe");
                var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", arguments))
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };
                process = Process.Start(start);
                // The first line, "pty " followed by the path, is read before the constructor
                // returns, so the pty exists by the time Connect uses it.
                string first = process.StandardOutput.ReadLine();
                Assert.StartsWith("pty ", first);
                // Substring(4) drops the "pty " prefix.
                Pty = first.Substring(4);
                // A background thread reads every later line, counting one reset per "reset" line,
                // and ends when the process's output closes.
                var output = new Thread(() =>
                {
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null)
                        if (line == "reset")
                            Interlocked.Increment(ref Resets);
                });
                output.IsBackground = true;
                output.Start();
            }

            public void Send(string line)
            {
                process.StandardInput.WriteLine(line);
                // Flushed so the simulator receives the command at once.
                process.StandardInput.Flush();
            }

            /// <summary>Stops (SIGSTOP, 19) or continues (SIGCONT, 18) the simulator.</summary>
            public void Signal(int signal)
            {
                // kill from the C library sends the signal to the simulator's process id.
                kill(process.Id, signal);
            }

            [DllImport("libc")]
            static extern int kill(int pid, int signal);

            public void Dispose()
            {
                // Kill throws InvalidOperationException when the process has already exited, and
                // that case is ignored.
                try { process.Kill(); } catch (InvalidOperationException) { }
                // Waits at most 5 s for the exit before releasing the process object.
                process.WaitForExit(5000);
                process.Dispose();
            }
        }
    }
}
