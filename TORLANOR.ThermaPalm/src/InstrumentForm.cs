/*
 * Drives the handheld thermometer screen. The probes object raises readings and button presses on
 * its own thread, the handlers move them onto the UI thread, and two flags, live and acquiring,
 * decide whether a reading replaces the one shown. ApplySettings recomputes those flags, the
 * title, the sample interval and the button text from Settings, and runs after construction and
 * after every settings page closes, so any page visit resets a running Start/Stop or a pending
 * Acquire. The action button and the probe's own button share one handler whose effect depends on
 * the sample mode.
 */
using System;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm
{
    /// <summary>
    /// The main form: the live reading of the probe in the chosen units, the action button of the
    /// sample mode, and the menu to the other pages. Every page writes Settings, and the form
    /// applies them again when a page closes.
    /// </summary>
    public partial class InstrumentForm : Form
    {
        /// <summary>Sample modes, in the order of InstrumentSettingsForm's radio buttons.</summary>
        public enum SampleType { Constant, Acquire, StartStop, SavedReadings, SkipNotes }

        /// <summary>Stored as 0, 1, 2 (the Sync writes Units the same way).</summary>
        public enum ReadingUnitsType { Celcius = 0, Celsius = 0, Farenheit = 1, Kelvin = 2 }

        /// <summary>What the summary box shows; stored as its number only.</summary>
        public enum ShowingType { }

        /// <summary>
        /// Owns the probe connection; it is disposed in InstrumentForm_FormClosed.
        /// </summary>
        private readonly TORLANORProbes probes = new TORLANORProbes();
        /// <summary>
        /// Starts at the default value, which ShowReading treats as no reading yet and uses to keep
        /// the date hidden.
        /// </summary>
        private decimal reading = ItemFormatting.defaultReadingValue;
        private DateTime readingTakenAt;
        // Readings are shown while live; Acquire shows only the next one after a press.
        private bool live;
        /// <summary>
        /// Set by an Acquire press and cleared by the next reading, so one reading gets through per
        /// press.
        /// </summary>
        private bool acquiring;

        public InstrumentForm()
        {
            InitializeComponent();
            probes.NewReading += new EventHandler<NewReadingEventArgs>(probes_NewReading);
            probes.ButtonPressed += new EventHandler<EventArgs>(probes_ButtonPressed);
            // The COM port of a probe wired into the device; the setting names it.
            string port = Environment.GetEnvironmentVariable("THERMAPALM_SERIAL_PORT");
            if (!string.IsNullOrEmpty(port))
            {
                // With no variable set, no serial probe is connected here and a Bluetooth probe
                // can be chosen from the menu.
                probes.ConnectToSerialProbe(port);
            }
            ApplySettings();
        }

        private void ApplySettings()
        {
            // An empty store name falls back to the application name from the resources.
            Text = Settings.StoreName.Length > 0 ? Settings.StoreName : resources.getString("APP_NAME");
            probes.UpdateInterval = TimeSpan.FromSeconds(Settings.SampleRate);
            // Constant and the save-only modes start live; Acquire and Start/Stop start frozen, so
            // Start/Stop shows START until it is pressed.
            live = Settings.TypeOfSampling != SampleType.Acquire && Settings.TypeOfSampling != SampleType.StartStop;
            // Drops a pending Acquire press, since the mode may have changed.
            acquiring = false;
            ActionButton.SoundsEnabled = Settings.PlaySounds;
            SetActionText();
            ShowReading();
        }

        private void SetActionText()
        {
            switch (Settings.TypeOfSampling)
            {
                case SampleType.Constant:
                    // In Constant mode the button toggles live, and while frozen it offers to
                    // release the held value.
                    ActionButton.Text = live ? resources.getString("CONSTANT") : "Release";
                    break;
                case SampleType.Acquire:
                    ActionButton.Text = resources.getString("ACQUIRE");
                    break;
                case SampleType.StartStop:
                    // Shows the action a press would take: STOP while live, START while frozen.
                    ActionButton.Text = resources.getString(live ? "STOP" : "START");
                    break;
                default:
                    // SavedReadings and SkipNotes make the button a save button, labelled like the
                    // menu item.
                    ActionButton.Text = SaveReadingMenuItem.Text;
                    break;
            }
        }

        /// <summary>
        /// Shows the reading in the chosen units and decimal places, coloured against the limits of
        /// the label last saved with.
        /// </summary>
        private void ShowReading()
        {
            Labels label;
            // The label dictionary is opened just for this lookup and disposed at once; a missing
            // label leaves label null.
            using (TPBPDictionary<Labels> labels = new TPBPDictionary<Labels>())
            {
                labels.TryGetValue(Settings.LastSavedLabel, out label);
            }
            // Colouring needs the label's limits, so without a saved label only the plain
            // formatted text is shown.
            if (label != null)
            {
                ItemFormatting.ColourAndSetTextBox(reading, label, ReadingLabel, probes.TypeOfProbe);
            }
            else
            {
                ReadingLabel.Text = ItemFormatting.FormatForDisplay(reading, probes.TypeOfProbe);
            }
            // Hidden until a real reading arrives, because the default value means nothing has
            // been read and readingTakenAt is still unset.
            DateTimeLabel.Visible = Settings.DisplayDateAndTime && reading != ItemFormatting.defaultReadingValue;
            DateTimeLabel.Text = readingTakenAt.ToShortDateString() + " " + readingTakenAt.ToLongTimeString();
        }

        private void probes_NewReading(object sender, NewReadingEventArgs e)
        {
            // Readings arriving before the handle exists or after it is destroyed are dropped,
            // because BeginInvoke needs a window handle.
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                // Re-enters this same handler on the UI thread with the same arguments, and the
                // background call returns at once.
                BeginInvoke(new EventHandler<NewReadingEventArgs>(probes_NewReading), sender, e);
                return;
            }
            // Runs for every reading, even while frozen, so the input switch keeps following the
            // probe.
            ShowInputSelection();
            if (live || acquiring)
            {
                // Clearing here limits Acquire to one reading per press: after a press, a reading
                // of 21.3 is shown and a later 21.5 is ignored until the next press.
                acquiring = false;
                reading = e.Value;
                readingTakenAt = e.ReadingTakenAt;
                ShowReading();
            }
        }

        private void ActionButton_Click(object sender, EventArgs e)
        {
            switch (Settings.TypeOfSampling)
            {
                case SampleType.Constant:
                case SampleType.StartStop:
                    // Each press flips between showing live readings and holding the last one, and
                    // SetActionText below relabels the button.
                    live = !live;
                    break;
                case SampleType.Acquire:
                    // Lets the next reading through; see probes_NewReading.
                    acquiring = true;
                    break;
                default:
                    // In the save modes a press opens the same save dialogs as the menu item.
                    SaveReadingMenuItem_Click(sender, e);
                    break;
            }
            SetActionText();
        }

        private void SaveReadingMenuItem_Click(object sender, EventArgs e)
        {
            // Decimal places depend on the probe type and go to both dialogs, so both use the same
            // precision.
            int decimalPlaces = ItemFormatting.NoDecimalPlacesToDisplay(probes.TypeOfProbe);
            using (SaveAReading chooseLabel = new SaveAReading(reading, decimalPlaces, probes.TypeOfProbe))
            {
                // Step one picks a label, and any result other than OK cancels the save.
                if (chooseLabel.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                if (Settings.SkipNotes)
                {
                    // With notes skipped, the reading is saved at once with an empty note and the
                    // second dialog is never shown.
                    SaveAReadingTwo.SaveReading(reading, decimalPlaces, chooseLabel.SelectedLabel, "");
                    return;
                }
                using (SaveAReadingTwo addNote = new SaveAReadingTwo(reading, decimalPlaces, chooseLabel.SelectedLabel, probes.TypeOfProbe))
                {
                    addNote.ShowDialog(this);
                }
            }
        }

        private void SavedReadingsMenuItem_Click(object sender, EventArgs e)
        {
            using (SavedReadingsPage page = new SavedReadingsPage())
            {
                page.ShowDialog(this);
            }
        }

        private void DisplaySettingsMenuItem_Click(object sender, EventArgs e)
        {
            using (DisplayPage page = new DisplayPage(probes.TypeOfProbe))
            {
                // The page is filled from Settings, and its values are copied back only on OK.
                page.DispDateTime = Settings.DisplayDateAndTime;
                page.LeftHanded = Settings.LeftHanded;
                page.DisplaySummary = Settings.DisplaySummary;
                page.PlaySounds = Settings.PlaySounds;
                page.units = Settings.Units;
                page.noDP = Settings.NoDecimalPlaces;
                page.sampleType = Settings.TypeOfSampling;
                if (page.ShowDialog(this) == DialogResult.OK)
                {
                    Settings.DisplayDateAndTime = page.DispDateTime;
                    Settings.LeftHanded = page.LeftHanded;
                    Settings.DisplaySummary = page.DisplaySummary;
                    Settings.PlaySounds = page.PlaySounds;
                    Settings.Units = page.units;
                    Settings.NoDecimalPlaces = page.noDP;
                }
            }
            // Runs on Cancel too, so it also resets live and acquiring to the mode's starting
            // state.
            ApplySettings();
        }

        private void InstrumentSettingsMenuItem_Click(object sender, EventArgs e)
        {
            using (InstrumentSettingsForm page = new InstrumentSettingsForm())
            {
                // The page accepts only 1 to 60 seconds, so a stored rate outside is brought in.
                page.SampleRate = Math.Min(Math.Max(Settings.SampleRate, 1), 60);
                page.OverrideAutoOff = Settings.OverrideAutoOff;
                page.SkipNotes = Settings.SkipNotes;
                page.samptype = Settings.TypeOfSampling;
                if (page.ShowDialog(this) == DialogResult.OK)
                {
                    Settings.SampleRate = page.SampleRate;
                    Settings.OverrideAutoOff = page.OverrideAutoOff;
                    Settings.SkipNotes = page.SkipNotes;
                    // A changed sample mode takes effect in ApplySettings below, which recomputes
                    // live and the button text.
                    Settings.TypeOfSampling = page.samptype;
                }
            }
            ApplySettings();
        }

        private void ScanForProbesMenuItem_Click(object sender, EventArgs e)
        {
            using (ScanForProbes scan = new ScanForProbes())
            {
                if (scan.ShowDialog(this) == DialogResult.OK)
                {
                    // Only on OK is the chosen probe's device address handed to the probes object;
                    // a cancelled scan leaves the current connection alone.
                    probes.ConnectToBluetoothProbe(scan.SelectedProbe.DeviceAddress);
                }
            }
        }

        /// <summary>
        /// A Bluetooth probe's inputs are known from its first data on: the input switch is shown
        /// while the connected probe has two, with its serial number and the sensors' names.
        /// </summary>
        private void ShowInputSelection()
        {
            bool twoInputs = probes.TypeOfProbe == ProbeType.BluetoothProbe && probes.GetNumberOfBluetoothInputs() > 1;
            // The fields are filled only when the switch first becomes visible, so every new
            // reading does not overwrite the user's choice.
            if (twoInputs && !InputSelection.Visible)
            {
                GPICReturnValue choices = probes.GetProbeInputChoices();
                ProbeInfoType? info = probes.ProbeInformation;
                // A probe without information shows an empty serial number.
                InputSelection.SerialNumber = info.HasValue ? info.Value.SerialNo : string.Empty;
                InputSelection.Sensor1Name = choices.Input1Name;
                InputSelection.Sensor2Name = choices.Input2Name;
                // Any value other than 2 selects input 1.
                InputSelection.Selected = choices.selectedInput == 2 ? BluetoothSelection.SelectedInput.Input2 : BluetoothSelection.SelectedInput.Input1;
                InputSelection.IsInput2Available = true;
            }
            // Hidden whenever the probe is not a Bluetooth probe or reports a single input.
            InputSelection.Visible = twoInputs;
        }

        private void InputSelection_SelectedChanged(object sender, EventArgs e)
        {
            // Maps the switch back to the probe's input numbers, 1 or 2.
            probes.SetBluetoothInputNo(InputSelection.Selected == BluetoothSelection.SelectedInput.Input2 ? 2 : 1);
        }

        private void DisconnectProbeMenuItem_Click(object sender, EventArgs e)
        {
            probes.DisconnectFromBluetoothProbe();
        }

        /// <summary>The button on a Bluetooth probe does what the action button does.</summary>
        private void probes_ButtonPressed(object sender, EventArgs e)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<EventArgs>(probes_ButtonPressed), sender, e);
                return;
            }
            // Passes ActionButton as the sender, so the shared handler and any save it starts see
            // the same sender as a press on the screen.
            ActionButton_Click(ActionButton, e);
        }

        private void AboutMenuItem_Click(object sender, EventArgs e)
        {
            using (AboutForm about = new AboutForm(false))
            {
                about.ShowDialog(this);
            }
        }

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, which releases the probes.
            Close();
        }

        private void InstrumentForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unhooking before Dispose keeps late probe events from reaching a closed form.
            probes.NewReading -= new EventHandler<NewReadingEventArgs>(probes_NewReading);
            probes.ButtonPressed -= new EventHandler<EventArgs>(probes_ButtonPressed);
            probes.Dispose();
        }
    }
}
