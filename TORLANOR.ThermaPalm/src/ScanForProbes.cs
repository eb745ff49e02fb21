using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TORLANOR.LargeButtonListBoxExtender;
using TORLANOR.RounderButtons.CF2;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using Timer = System.Windows.Forms.Timer;

namespace TORLANOR.ThermaPalm
{
    /// <summary>
    /// A form to show when "finding" bluetooth devices
    /// </summary>
    public class ScanForProbes : Form
    {
        /// <summary>
        /// Constructor.  -- Simply initializes the component
        /// </summary>
        public ScanForProbes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Executes once the form is loaded.  - Hides all our controls except the progress bar & label, then starts finding BlueTooth probes
        /// </summary>
        /// <param name="sender">The Origional sender (the form)</param>
        /// <param name="e">The event data</param>
        private void ScanForProbesLoad(object sender, EventArgs e)
        {
            listOfProbes.Visible = false;
            listLabel.Visible = false;
            SelectButton.Visible = false;
            // With a one-second tick interval, 15 steps fill the bar after about 15 seconds,
            // whether or not discovery has ended by then.
            progressBar1.Maximum = 15;

            // Both controls take the middle 80% of the width, leaving 10% on each side, e.g. a
            // width of 240 gives Left 24 and Width 192.
            progressBar1.Left = label1.Left = Width / 10;
            progressBar1.Width = label1.Width = Width * 4 / 5;

            // Centres the label and bar as one block, with a 5-pixel gap between them.
            label1.Top = (Height - (label1.Height + progressBar1.Height + 5)) / 2;
            progressBar1.Top = label1.Bottom + 5;

            // With no Bluetooth radio nothing can be found: told as when no probes are found.
            if (BluetoothRadio.PrimaryRadio == null)
            {
                MessageBox.Show("No Probes Found", "No Probes", MessageBoxButtons.OK,
                                MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.Cancel;
                return;
            }
            client = BluetoothRadio.PrimaryRadio.StackFactory.CreateBluetoothClient();
            // Discovery runs asynchronously with up to 255 results and DiscoverCallback as the
            // completion handler; the form is passed as the state object.
            client.BeginDiscoverDevices(255, false, false, true, true, DiscoverCallback, this);
            DiscoveryTimer.Enabled = true;
            listOfProbes.Focus();
        }

        /// <summary>
        /// Executes once the discovery has terminated.  Hides the label and progress bar and shows our probe list
        /// </summary>
        /// <param name="value">The async result</param>
        private void DiscoverCallback(IAsyncResult value)
        {
            // Discovery completes on a stack thread, so the whole handling is marshalled back onto
            // the UI thread before any control is touched.
            if (progressBar1.InvokeRequired)
            {
                progressBar1.Invoke(new Action<IAsyncResult>(DiscoverCallback), new object[]{value});
            }
            else
            {
                // Discovery that ends after the dialog closed (Dispose released the client) has
                // nothing to show.
                if (client == null) return;
                // Stops the progress timer first so that no further ticks run once the result is
                // being shown.
                DiscoveryTimer.Enabled = false;
                progressBar1.Value = progressBar1.Maximum;
                progressBar1.Visible = false;
                List<BluetoothDeviceInfo> foundDevices = new List<BluetoothDeviceInfo>();
                BluetoothDeviceInfo[] devices = client.EndDiscoverDevices(value);
                if (devices != null)
                {
                    // A device counts as a probe when its lowercased name starts with "torlanor s"
                    // or contains "bluetherm", or when a ':' appears past the first two characters
                    // of the name. A device reported more than once (same address) counts once.
                    foundDevices.AddRange((from BluetoothDeviceInfo device in devices where device.DeviceName.ToLower().StartsWith("torlanor s") || device.DeviceName.ToLower().Contains("bluetherm") || device.DeviceName.IndexOf(':') > 1 select device).Distinct());
                }

                // With no probes the dialog cancels, so SelectedProbe stays null for the caller.
                if (foundDevices.Count == 0)
                {
                    MessageBox.Show("No Probes Found", "No Probes", MessageBoxButtons.OK,
                                    MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.Cancel;
                    return;
                }
                // With exactly one probe it is chosen and the dialog closes; the list is still
                // filled below but is never used.
                if (foundDevices.Count == 1)
                {
                    SelectedProbe = foundDevices[0];
                    DialogResult = DialogResult.OK;
                }
                foreach (BluetoothDeviceInfo device in foundDevices)
                {
                    listOfProbes.Items.Add(new BluetoothDeviceInfoVisibilityWrapper(device));
                }
                label1.Visible = false;
                listOfProbes.Visible = true;
                listLabel.Visible = true;
                SelectButton.Visible = true;

                SelectButton.Left = listLabel.Left = Width / 10;
                SelectButton.Width = listOfProbes.Width = listLabel.Width = 4 * Width / 5;
                // Leaves 50 pixels at the bottom for the Select button, which sits 45 pixels above
                // the bottom edge.
                listOfProbes.Height = Height - listOfProbes.Top - 50;
                // This overrides the 80% width set above, stretching the list to 10 pixels short
                // of the right edge.
                listOfProbes.Width = (Width  - 10) - listOfProbes.Left;
                SelectButton.Top = Height - 45;

                SelectButton.Enabled = true;
            }

        }

        /// <summary>
        /// Gets or sets the selected probe.
        /// </summary>
        /// <value>The selected probe.</value>
        public BluetoothDeviceInfo SelectedProbe
        {
            get;
            set;
        }

        /// <summary>
        /// Runs once the discovery timer ticks
        /// </summary>
        /// <param name="sender">The timer</param>
        /// <param name="e">The event data</param>
        private void DiscoveryTimerTick(object sender, EventArgs e)
        {
            if (progressBar1.InvokeRequired)
            {
                progressBar1.Invoke(new Action<object, EventArgs>(DiscoveryTimerTick), new object[]{sender, e});
            }
            else
            {
                int value = progressBar1.Value;
                // The value is capped at Maximum so a discovery running past 15 ticks leaves the
                // bar full instead of going out of range.
                if (value < progressBar1.Maximum)
                {
                    progressBar1.Value = value + 1;
                }
            }
        }

        /// <summary>
        /// Executes once the selected button gets clicked
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event data</param>
        private void SelectButtonClick(object sender, EventArgs e)
        {
            // The list's OK button and the Select button both end up here; with nothing selected
            // the dialog stays open.
            if (listOfProbes.SelectedItem != null && listOfProbes.SelectedItem is BluetoothDeviceInfoVisibilityWrapper)
            {
                // The implicit conversion below unwraps the item back to its BluetoothDeviceInfo.
                SelectedProbe = (BluetoothDeviceInfoVisibilityWrapper) listOfProbes.SelectedItem;
                DialogResult = DialogResult.OK;
            }
        }

        private void ScanForProbesResize(object sender, EventArgs e)
        {
            // Reapplies the left-handed setting whenever the form is resized.
            listOfProbes.LeftHanded = Settings.LeftHanded;
        }

        /// <summary>
        /// Class BluetoothDeviceInfoVisibilityWrapper. This class is used internally.  Wraps a BluetoothDeviceInfo object so that the listBox can use it, while suppressing duplicate items
        /// </summary>
		private sealed class BluetoothDeviceInfoVisibilityWrapper : ListItem
        {
            private readonly BluetoothDeviceInfo info;

            internal BluetoothDeviceInfoVisibilityWrapper(BluetoothDeviceInfo value)
            {
                info = value;
                // The list box shows the cached text, so the display name is worked out once, when
                // the item is built.
                base.text = this.ToString();
            }

            public override string ToString()
            {
                // Only adds the trademark sign to the shown name; the device itself is left as it
                // was.
                return info.DeviceName.Replace("BlueTherm", "BlueTherm™").Replace("TORLANOR S", "BlueTherm™ S");
            }

            public override bool Equals(object obj)
            {
                // Two wrappers are equal when they wrap equal device infos.
                BluetoothDeviceInfoVisibilityWrapper other = obj as BluetoothDeviceInfoVisibilityWrapper;
                return other != null && info.Equals(other.info);
            }

            public override int GetHashCode()
            {
                return info.GetHashCode();
            }

            public static implicit operator BluetoothDeviceInfo(BluetoothDeviceInfoVisibilityWrapper value)
            {
                return value.info;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // The Bluetooth client is released whether or not disposing is true.
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ScanForProbes));
			this.components = new Container();
			this.label1 = new Label();
			this.progressBar1 = new ProgressBar();
			this.DiscoveryTimer = new Timer(this.components);
			this.listLabel = new Label();
			this.SelectButton = new RoundedButtons();
			this.listOfProbes = new LargeListBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// progressBar1
			// 
			resources.ApplyResources(this.progressBar1, "progressBar1");
			this.progressBar1.Name = "progressBar1";
			// 
			// DiscoveryTimer
			// 
			this.DiscoveryTimer.Interval = 1000;
			this.DiscoveryTimer.Tick += DiscoveryTimerTick;
			// 
			// listLabel
			// 
			resources.ApplyResources(this.listLabel, "listLabel");
			this.listLabel.Name = "listLabel";
			// 
			// SelectButton
			// 
			this.SelectButton.AdjustTextByFont = false;
			this.SelectButton.BackColor = Color.White;
			this.SelectButton.CurveRadius = 5;
			resources.ApplyResources(this.SelectButton, "SelectButton");
			this.SelectButton.FakeADropDown = false;
			this.SelectButton.Font2 = null;
			this.SelectButton.Name = "SelectButton";
			this.SelectButton.OverrideAndDrawImage = RoundedButtons.ClassicButtonImages.None;
			this.SelectButton.SoundsEnabled = false;
			this.SelectButton.Text2 = null;
			this.SelectButton.Click += SelectButtonClick;
			// 
			// listOfProbes
			// 
			this.listOfProbes.AutoValidate = AutoValidate.EnablePreventFocusChange;
			this.listOfProbes.BackColor = Color.White;
			this.listOfProbes.CodeIsChangingSelectedIndex = false;
			this.listOfProbes.LeftHanded = true;
			resources.ApplyResources(this.listOfProbes, "listOfProbes");
			this.listOfProbes.Name = "listOfProbes";
			this.listOfProbes.OKButtonVisible = true;
			this.listOfProbes.PlaySounds = false;
			this.listOfProbes.SelectedIndex = -1;
			this.listOfProbes.SelectedItem = null;
			this.listOfProbes.SingleClickSelect = false;
			this.listOfProbes.TopIndex = 0;
			this.listOfProbes.TruncateText = false;
			this.listOfProbes.OKButtonClick += SelectButtonClick;
			// 
			// ScanForProbes
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			resources.ApplyResources(this, "$this");
			this.BackColor = Color.White;
			this.Controls.Add(this.SelectButton);
			this.Controls.Add(this.listLabel);
			this.Controls.Add(this.listOfProbes);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ScanForProbes";
			this.Load += ScanForProbesLoad;
			this.Resize += ScanForProbesResize;
			this.ResumeLayout(false);
		}
		#endregion

		private BluetoothClient client;
        private IContainer components;
		private Label label1;
		private ProgressBar progressBar1;
		private Timer DiscoveryTimer;
	    private LargeListBox listOfProbes;
	    private Label listLabel;
	    private RoundedButtons SelectButton;
    }
}
