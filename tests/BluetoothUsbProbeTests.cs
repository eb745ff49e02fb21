/*
 * Tests the probe driver's Bluetooth and USB handling end to end. Each test gets a fresh simulated
 * Bluetooth probe listening on a loopback port and a fresh driver pointed at it through
 * environment settings, and both are disposed afterwards. Readings the driver raises are collected
 * in a list under a lock. Forget and Arrives keep a cursor into that list, so each wait accepts
 * only a reading newer than the last one matched. Tests call Connect before using the Bluetooth
 * probe, because it also proves the first reading came in. The USB probe is attached and detached
 * by setting or clearing its environment setting while the driver runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BluetoothProbeSimulator;
using InTheHand.Net;
using TORLANOR;
using Xunit;

namespace ThermaPalm.Tests
{
    /// <summary>
    /// The probe drivers' Bluetooth and USB jobs, against the simulated Bluetooth probe (run in
    /// this process) and the simulated USB probe, both named by the settings the stand-ins read.
    /// </summary>
    public class BluetoothUsbProbeTests : IDisposable
    {
        /// <summary>
        /// The constructor's Bluetooth setting maps this address to the simulated probe's loopback
        /// port, so connecting to it reaches the simulator.
        /// </summary>
        const string Address = "0017940AB001";
        /// <summary>
        /// Holds the USB probe's value, serial number and calibration date, separated by
        /// semicolons; the USB tests expect 19.9, USB12345 and the matching year, month and day
        /// back from the driver.
        /// </summary>
        const string UsbProbe = "19.9;USB12345;2023-11-30";
        /// <summary>The serial probe's and the handheld's "no reading" value.</summary>
        const decimal NoReading = -5555.55m;

        /// <summary>
        /// xUnit builds the class again for every test, so each test gets an untouched probe. Tests
        /// change its inputs, readings and names directly, and later readings and queries reflect
        /// those changes.
        /// </summary>
        readonly SimulatedBluetoothProbe probe = new SimulatedBluetoothProbe
        {
            SerialNumber = "BT1234567",
            Sensor1Name = "Fridge",
            Sensor2Name = "Freezer",
            Inputs = 2,
            Reading1 = "21.5",
            Reading2 = "-18.25",
            BatteryVolts = 1.25m,
            CalibratedAt = new DateTime(2024, 3, 1)
        };
        /// <summary>
        /// Each test builds a new driver in the constructor and disposes it in Dispose.
        /// </summary>
        readonly TORLANORProbes probes;
        /// <summary>
        /// Shared by the event handler and the waiting loops, so every read or write of this list
        /// and of seen holds its lock.
        /// </summary>
        readonly List<NewReadingEventArgs> readings = new List<NewReadingEventArgs>();
        /// <summary>
        /// Index of the first reading that a following Arrives may still match; only Forget and
        /// Arrives move it.
        /// </summary>
        int seen;
        /// <summary>
        /// Changed with Interlocked because the handler and the waiting test may run on different
        /// threads.
        /// </summary>
        int buttonPresses;

        public BluetoothUsbProbeTests()
        {
            // Cleared before the driver exists, so each test starts with no USB probe attached
            // even if an earlier run left the setting in place.
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", null);
            probe.Start(0);
            // Built only after Start, because the port is known only once the probe is listening.
            Environment.SetEnvironmentVariable("THERMAPALM_BLUETOOTH_PROBES", Address + "=TORLANOR S1@127.0.0.1:" + probe.Port);
            probes = new TORLANORProbes();
            probes.NewReading += (s, e) => { lock (readings) readings.Add(e); };
            probes.ButtonPressed += (s, e) => Interlocked.Increment(ref buttonPresses);
        }

        public void Dispose()
        {
            probes.Dispose();
            probe.Dispose();
            // Clearing both settings leaves nothing for the next test's constructor to pick up.
            Environment.SetEnvironmentVariable("THERMAPALM_BLUETOOTH_PROBES", null);
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", null);
        }

        /// <summary>
        /// Polls every 50 ms for up to 15 seconds. On timeout it returns false rather than
        /// throwing, so each caller wraps it in Assert.True.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Only readings that come after this call count for <see cref="Arrives"/>.</summary>
        void Forget()
        {
            // Moving the cursor to the end means a value already seen, such as an earlier 21.5,
            // cannot satisfy the next wait.
            lock (readings)
                seen = readings.Count;
        }

        /// <summary>
        /// Waits for a reading with the given value after the last one waited for (or forgotten).
        /// </summary>
        bool Arrives(decimal value, int decimalPlaces = 1)
        {
            return WaitFor(() =>
            {
                lock (readings)
                {
                    // Both the value and the decimal places must match: a lost link gives
                    // NoReading with 0 places, while an open circuit gives it with 1. For example,
                    // with readings [21.5, NoReading/0, 21.5] and seen = 0, Arrives(NoReading, 0)
                    // finds index 1 and sets seen to 2, so a following Arrives(21.5) can only
                    // match index 2.
                    int i = readings.FindIndex(seen, r => r.Value == value && r.NumberOfValidDecimalPlaces == decimalPlaces);
                    if (i >= 0)
                        seen = i + 1;
                    return i >= 0;
                }
            });
        }

        void Connect()
        {
            // Forget comes first so that a 21.5 left over from earlier cannot stand in for the
            // reading from this connection.
            Forget();
            probes.ConnectToBluetoothProbe(BluetoothAddress.Parse(Address));
            Assert.True(Arrives(21.5m));
        }

        [Fact]
        public void ConnectedProbeReadsTheSelectedInput()
        {
            Connect();
            // After connecting, input 1 is selected and the input names come from the probe.
            Assert.Equal(ProbeType.BluetoothProbe, probes.TypeOfProbe);
            Assert.Equal(2, probes.GetNumberOfBluetoothInputs());
            GPICReturnValue choices = probes.GetProbeInputChoices();
            Assert.Equal("Fridge", choices.Input1Name);
            Assert.Equal("Freezer", choices.Input2Name);
            Assert.Equal(1, choices.selectedInput);

            // The new value shows that readings now come from input 2, not only that the choice
            // was stored.
            probes.SetBluetoothInputNo(2);
            Assert.True(Arrives(-18.25m));
            Assert.Equal(2, probes.GetProbeInputChoices().selectedInput);
        }

        [Fact]
        public void OneInputProbeKeepsInputOne()
        {
            probe.Inputs = 1;
            Connect();
            Assert.Equal(1, probes.GetNumberOfBluetoothInputs());
            // Forget before the request, so the 21.5 that follows must be a fresh reading from
            // input 1.
            Forget();
            probes.SetBluetoothInputNo(2);
            Assert.Equal(1, probes.GetProbeInputChoices().selectedInput);
            Assert.True(Arrives(21.5m));
        }

        [Fact]
        public void RenamedInputsReachTheProbe()
        {
            Connect();
            probes.UpdateBluetoothNames("Chiller", "Oven");
            // Waits on both sides: the names first reach the probe, then the driver's choices
            // report them.
            Assert.True(WaitFor(() => probe.Sensor1Name == "Chiller" && probe.Sensor2Name == "Oven"));
            Assert.True(WaitFor(() => probes.GetProbeInputChoices().Input1Name == "Chiller"));
            Assert.Equal("Oven", probes.GetProbeInputChoices().Input2Name);
        }

        [Fact]
        public void ProbeButtonRaisesButtonPressed()
        {
            Connect();
            // PressButton reports whether the press was sent. The count must reach exactly 1,
            // which shows a single press raises a single event.
            Assert.True(probe.PressButton());
            Assert.True(WaitFor(() => buttonPresses == 1));
        }

        [Fact]
        public void ProbeInformationGivesBatterySerialAndCalibrationDate()
        {
            Connect();
            ProbeInfoType info = probes.ProbeInformation.Value;
            Assert.Equal(62.5m, info.BatteryLevel);
            Assert.Equal("BT1234567", info.SerialNo);
            Assert.Equal(new[] { 2024, 3, 1 }, new[] { info.CalYear, info.CalMonth, info.CalDay });
            // A set holding the filled-in info and a default one has two members, so equality
            // tells them apart.
            Assert.Equal(2, new HashSet<ProbeInfoType> { info, new ProbeInfoType() }.Count);
        }

        [Fact]
        public void OpenCircuitAndColdJunctionErrorsGiveNoReading()
        {
            Connect();
            // "open" and later "cjc" are error replies. Each becomes NoReading with the default
            // one decimal place; the 21.5 in between separates the two cases.
            probe.Reading1 = "open";
            Assert.True(Arrives(NoReading));
            probe.Reading1 = "21.5";
            Assert.True(Arrives(21.5m));
            probe.Reading2 = "cjc";
            probes.SetBluetoothInputNo(2);
            Assert.True(Arrives(NoReading));
        }

        [Fact]
        public void DisconnectEndsReadingsAndALaterConnectReconnectsWhenTheLinkIsLost()
        {
            Connect();
            probes.DisconnectFromBluetoothProbe();
            // An explicit disconnect reports NoReading with 0 places, and the driver stops calling
            // itself a Bluetooth probe.
            Assert.True(Arrives(NoReading, 0));
            Assert.NotEqual(ProbeType.BluetoothProbe, probes.TypeOfProbe);
            Assert.True(WaitFor(() => !probe.Connected));

            Connect();
            // After the link drops nothing calls Connect, so the 21.5 that follows comes from the
            // driver reconnecting by itself.
            Assert.True(probe.DropLink());
            Assert.True(Arrives(NoReading, 0));
            Assert.True(Arrives(21.5m));
            Assert.Equal(ProbeType.BluetoothProbe, probes.TypeOfProbe);
        }

        [Fact]
        public void ALinkLostWhileReadingsAreInhibitedIsReported()
        {
            Connect();
            // Even with updates inhibited, the lost link is still reported.
            probes.InhibitUpdates = true;
            Assert.True(probe.DropLink());
            Assert.True(Arrives(NoReading, 0));
        }

        [Fact]
        public void DisconnectWhileReadingsAreInhibitedReturns()
        {
            Connect();
            probes.InhibitUpdates = true;
            Thread.Sleep(1500);                 // the last reply is in; no more are asked for
            // A background thread lets a hung disconnect fail the Join after 5 seconds instead of
            // blocking the test run or keeping the process alive.
            Thread disconnecting = new Thread(probes.DisconnectFromBluetoothProbe) { IsBackground = true };
            disconnecting.Start();
            Assert.True(disconnecting.Join(5000));
        }

        [Fact]
        public void ProbeSwitchingOffGoesBackToTheUsbProbe()
        {
            // The USB reading is waited for first, so the driver has a USB probe to fall back to
            // when the Bluetooth probe switches off.
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", UsbProbe);
            Assert.True(Arrives(19.9m));
            Connect();
            Assert.True(probe.SwitchOff());
            Assert.True(Arrives(NoReading, 0));
            Assert.True(Arrives(19.9m));
            Assert.Equal(ProbeType.LowCostUSBProbe, probes.TypeOfProbe);
            Assert.False(probe.Connected);
        }

        [Fact]
        public void UsbProbeIsUsedWhileAttached()
        {
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", UsbProbe);
            Assert.True(Arrives(19.9m));
            Assert.Equal(ProbeType.LowCostUSBProbe, probes.TypeOfProbe);
            ProbeInfoType info = probes.ProbeInformation.Value;
            Assert.Equal("USB12345", info.SerialNo);
            Assert.Equal(new[] { 2023, 11, 30 }, new[] { info.CalYear, info.CalMonth, info.CalDay });

            // Removing the setting detaches the USB probe. The driver then reports NoReading with
            // 0 places and goes back to looking for a serial probe.
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", null);
            Assert.True(Arrives(NoReading, 0));
            Assert.Equal(ProbeType.CheckingForSerialProbe, probes.TypeOfProbe);
        }
    }
}
