/*
 * Drives the handheld's main form end to end against a probe simulated in this process. For each
 * test, the constructor starts the probe, writes constant sampling to the current user's registry
 * and shows the form; Dispose undoes all three. A test names the devices in range through an
 * environment variable, then starts a scan from the menu while a WinForms timer answers whatever
 * window comes up. It then polls the reading label with WaitFor, which pumps messages, until the
 * expected text shows or 15 seconds pass.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BluetoothProbeSimulator;
using Microsoft.Win32;
using TORLANOR.LargeButtonListBoxExtender;
using TORLANOR.ThermaPalm;
using Xunit;

namespace ThermaPalm.Tests
{
    /// <summary>
    /// The handheld's main form with a Bluetooth probe: Scan for Probes, the input switch, the
    /// probe's button and Disconnect, against the simulated probe (run in this process) that the
    /// stand-in radio finds through THERMAPALM_BLUETOOTH_PROBES.
    /// </summary>
    public class BluetoothScanTests : IDisposable
    {
        /// <summary>
        /// Per-user key holding TypeOfSampling; Dispose deletes only that value and leaves the key
        /// itself in place.
        /// </summary>
        const string SettingsKey = "Software\\TORLANOR Ltd\\ThermaPalm Basic+\\Settings";
        /// <summary>
        /// The simulated probe's own address; the scan test lists it twice to check that a probe
        /// seen twice is listed once.
        /// </summary>
        const string Address = "0017940BC001";

        readonly SimulatedBluetoothProbe probe = new SimulatedBluetoothProbe
        {
            SerialNumber = "BT7654321",
            Sensor1Name = "Fridge",
            Sensor2Name = "Freezer",
            Inputs = 2,
            Reading1 = "21.5",
            Reading2 = "-18.2"
        };
        readonly InstrumentForm form;

        public BluetoothScanTests()
        {
            // The USB and serial-port variables are cleared so that no value left in the process
            // environment reaches the form; only the Bluetooth one is set, per test, by InRange.
            Environment.SetEnvironmentVariable("THERMAPALM_USB_PROBE", null);
            Environment.SetEnvironmentVariable("THERMAPALM_SERIAL_PORT", null);
            probe.Start(0);
            // Constant sampling: every reading is shown as it comes.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                key.SetValue("TypeOfSampling", 0, RegistryValueKind.DWord);
            // The form is built only after the probe, the variables and the registry value are in
            // place, so whatever it reads at start-up already sees them.
            form = new InstrumentForm();
            form.Show();
        }

        public void Dispose()
        {
            form.Close();
            probe.Dispose();
            Environment.SetEnvironmentVariable("THERMAPALM_BLUETOOTH_PROBES", null);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                key.DeleteValue("TypeOfSampling", false);
        }

        void InRange(params string[] devices)
        {
            Environment.SetEnvironmentVariable("THERMAPALM_BLUETOOTH_PROBES", string.Join(";", devices));
        }

        string Probe(string address, string name)
        {
            return address + "=" + name + "@127.0.0.1:" + probe.Port;
        }

        T Find<T>(Control parent, string name) where T : Control
        {
            // Controls.Find with true searches all nested children, and Single throws when there
            // is no control of that name or more than one, so a renamed control fails the test at
            // once.
            return (T)parent.Controls.Find(name, true).Single();
        }

        string Shown
        {
            get { return Find<Label>(form, "ReadingLabel").Text; }
        }

        BluetoothSelection InputSwitch
        {
            get { return Find<BluetoothSelection>(form, "InputSelection"); }
        }

        static void Raise(Control control, string method, EventArgs e)
        {
            // The protected On... methods are called by reflection, so the events fire as if the
            // control had received real input, without moving the real mouse.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>A tap at x on the control: the pointer moves there, then the click.</summary>
        static void Tap(Control control, int x)
        {
            // The move must come first, because the click carries no position; the control can
            // learn x only from the last move, and y is set to half its height.
            Raise(control, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, control.Height / 2, 0));
            Raise(control, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Polls every 20 ms and calls Application.DoEvents between tries, so work queued to the
        /// form's thread keeps running; after 15 seconds it returns false and the caller's Assert
        /// reports the text passed as its message.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > 15)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Chooses "Scan for Probes" from the menu while a timer answers the window of the given
        /// type once it shows (after 20 seconds every window is closed, so no test hangs). Returns
        /// whether it was shown.
        /// </summary>
        bool Scan(string windowType, Action<Form> answer)
        {
            Stopwatch clock = Stopwatch.StartNew();
            bool answered = false;
            // A WinForms timer ticks through the message loop, so its handler still runs while
            // PerformClick sits inside a window that the menu item shows modally.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    // The last visible open form other than the main one is taken as the window
                    // now on top.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != form);
                    // Past 20 seconds every other form is closed, whatever its type, so that a
                    // modal loop ends and PerformClick returns; after that point nothing more is
                    // answered.
                    if (clock.Elapsed.TotalSeconds > 20)
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                            f.Close();
                    else if (!answered && top != null && top.GetType().Name == windowType)
                    {
                        // Set before the answer runs, so a tick that comes while the answer itself
                        // is still showing or closing windows does not answer a second time; it is
                        // also what Scan returns.
                        answered = true;
                        answer(top);
                    }
                };
                timer.Start();
                // PerformClick returns only after the menu handler has finished, including any
                // window it shows modally, so the timer is still running for the whole scan.
                form.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().Single(m => m.Text == "Scan for Probes").PerformClick();
            }
            return answered;
        }

        /// <summary>Connects through the scan with only the simulated probe in range.</summary>
        void Connect()
        {
            // Exactly one probe is in range, so the scan connects to it without showing a list.
            InRange(Probe(Address, "TORLANOR S1"));
            // A single probe is chosen without asking: nothing to answer.
            Scan("ScanForProbes", f => { });
        }

        [Fact]
        public void ScanListsEachProbeOnceAndConnectsTheOneChosen()
        {
            // The address repeated and the Headset entry test the listing: the assertion below
            // expects only the two BlueTherm entries, shown with the ™ sign.
            InRange(Probe("0017940BC002", "BlueTherm Two"), Probe(Address, "TORLANOR S1"),
                Probe(Address, "TORLANOR S1"), Probe("0017940BC003", "Headset"));
            string[] listed = null;
            Assert.True(Scan("ScanForProbes", f =>
            {
                LargeListBox list = Find<LargeListBox>(f, "listOfProbes");
                // Each item's text is read by selecting it in turn and taking SelectedItem, in
                // list order.
                listed = Enumerable.Range(0, list.Items.Count).Select(i =>
                {
                    list.SelectedIndex = i;
                    return list.SelectedItem.ToString();
                }).ToArray();
                // If the probe was not listed, IndexOf gives -1 and no item is selected, so the
                // connect check below fails.
                list.SelectedIndex = Array.IndexOf(listed, "BlueTherm™ S1");
                Raise(Find<Control>(f, "SelectButton"), "OnClick", EventArgs.Empty);
            }));

            Assert.Equal(new[] { "BlueTherm™ Two", "BlueTherm™ S1" }, listed);
            // The label's current text is passed as the message, so a timeout shows what was
            // displayed instead.
            Assert.True(WaitFor(() => Shown.StartsWith("21.5")), Shown);
            Assert.True(probe.Connected);
        }

        [Fact]
        public void NoProbeFoundOrTheListClosedConnectsNothing()
        {
            InRange(Probe("0017940BC003", "Headset"));
            string message = null;
            // The answered window is matched by its type name, and its Text is the caption checked
            // below.
            Assert.True(Scan("MessageBoxForm", box =>
            {
                message = box.Text;
                box.Close();
            }));
            Assert.Equal("No Probes", message);

            InRange(Probe("0017940BC002", "BlueTherm Two"), Probe(Address, "TORLANOR S1"));
            // Second part: two probes give a list, and closing it without a choice must connect
            // nothing.
            Assert.True(Scan("ScanForProbes", f => f.Close()));
            // A wrong connection can only be ruled out by waiting, so there is a fixed 1.5 s pause
            // and one message pump before the checks.
            Thread.Sleep(1500);
            Application.DoEvents();
            Assert.False(probe.Connected);
            // The label starts with "---" while no reading is shown.
            Assert.StartsWith("---", Shown);
        }

        [Fact]
        public void InputSwitchShowsTheProbeAndChangesTheReadingShown()
        {
            Connect();
            Assert.True(WaitFor(() => Shown.StartsWith("21.5") && InputSwitch.Visible), Shown);
            Assert.Equal("BT7654321", InputSwitch.SerialNumber);

            // The right quarter is input 2, the left quarter input 1.
            Tap(InputSwitch, InputSwitch.Width - 5);
            Assert.True(WaitFor(() => Shown.StartsWith("-18.2")), Shown);
            Tap(InputSwitch, 5);
            Assert.True(WaitFor(() => Shown.StartsWith("21.5")), Shown);
        }

        [Fact]
        public void OneInputProbeHasNoInputSwitch()
        {
            // Set before Connect so the probe already reports one input when the form connects.
            probe.Inputs = 1;
            Connect();
            Assert.True(WaitFor(() => Shown.StartsWith("21.5")), Shown);
            Assert.False(InputSwitch.Visible);
        }

        [Fact]
        public void ProbeButtonTakesTheActionAndDisconnectEndsTheLink()
        {
            Connect();
            Assert.True(WaitFor(() => Shown.StartsWith("21.5") && InputSwitch.Visible), Shown);
            Control action = Find<Control>(form, "ActionButton");
            // The button's text while readings are live, used to tell when the hold starts and
            // ends.
            string live = action.Text;

            // Constant sampling: the button holds the reading, as the action button does.
            Assert.True(probe.PressButton());
            Assert.True(WaitFor(() => action.Text != live), action.Text);
            // While held, the probe's new reading of 30 must not reach the label; since nothing
            // may change, a fixed 2.5 s wait is used instead of polling.
            probe.Reading1 = "30";
            Thread.Sleep(2500);
            Application.DoEvents();
            Assert.StartsWith("21.5", Shown);
            Assert.True(probe.PressButton());
            // The second press releases the hold: the button text returns and the label shows the
            // new reading as "30.0", one decimal place for the "30" sent.
            Assert.True(WaitFor(() => action.Text == live && Shown.StartsWith("30.0")), action.Text + " " + Shown);

            form.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().Single(m => m.Text == "Disconnect Probe").PerformClick();
            Assert.True(WaitFor(() => !probe.Connected), "still connected");
            // After the link ends, the input switch is hidden and the label is back to "---".
            Assert.False(InputSwitch.Visible);
            Assert.StartsWith("---", Shown);
        }
    }
}
