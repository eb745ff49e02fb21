using System.Drawing;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm
{
    partial class InstrumentForm
    {
        private Label ReadingLabel;
        private Label DateTimeLabel;
        private TORLANOR.RounderButtons.CF2.RoundedButtons ActionButton;
        private MainMenu mainMenu1;
        private MenuItem MenuMenuItem;
        private MenuItem SaveReadingMenuItem;
        private MenuItem SavedReadingsMenuItem;
        private MenuItem DisplaySettingsMenuItem;
        private MenuItem InstrumentSettingsMenuItem;
        private MenuItem ScanForProbesMenuItem;
        private MenuItem DisconnectProbeMenuItem;
        private BluetoothSelection InputSelection;
        private MenuItem AboutMenuItem;
        private MenuItem ExitMenuItem;

        private void InitializeComponent()
        {
            this.ReadingLabel = new Label();
            this.DateTimeLabel = new Label();
            this.ActionButton = new TORLANOR.RounderButtons.CF2.RoundedButtons();
            this.mainMenu1 = new MainMenu();
            this.MenuMenuItem = new MenuItem();
            this.SaveReadingMenuItem = new MenuItem();
            this.SavedReadingsMenuItem = new MenuItem();
            this.DisplaySettingsMenuItem = new MenuItem();
            this.InstrumentSettingsMenuItem = new MenuItem();
            this.ScanForProbesMenuItem = new MenuItem();
            this.DisconnectProbeMenuItem = new MenuItem();
            this.InputSelection = new BluetoothSelection();
            this.AboutMenuItem = new MenuItem();
            this.ExitMenuItem = new MenuItem();
            this.SuspendLayout();
            //
            // ReadingLabel
            //
            this.ReadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ReadingLabel.Font = new Font("Tahoma", 26F, FontStyle.Bold);
            this.ReadingLabel.Location = new Point(5, 60);
            this.ReadingLabel.Name = "ReadingLabel";
            this.ReadingLabel.Size = new Size(230, 60);
            this.ReadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            //
            // DateTimeLabel
            //
            this.DateTimeLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.DateTimeLabel.Location = new Point(5, 125);
            this.DateTimeLabel.Name = "DateTimeLabel";
            this.DateTimeLabel.Size = new Size(230, 20);
            this.DateTimeLabel.TextAlign = ContentAlignment.TopCenter;
            //
            // InputSelection: shown only while a Bluetooth probe with two inputs is connected
            //
            this.InputSelection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.InputSelection.Location = new Point(5, 5);
            this.InputSelection.Name = "InputSelection";
            this.InputSelection.Size = new Size(230, 45);
            this.InputSelection.Visible = false;
            this.InputSelection.SelectedChanged += new System.EventHandler(this.InputSelection_SelectedChanged);
            //
            // ActionButton
            //
            this.ActionButton.AdjustTextByFont = false;
            this.ActionButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ActionButton.BackColor = Color.White;
            this.ActionButton.CurveRadius = 5;
            this.ActionButton.FakeADropDown = false;
            this.ActionButton.Font2 = null;
            this.ActionButton.Location = new Point(5, 233);
            this.ActionButton.Name = "ActionButton";
            this.ActionButton.Size = new Size(230, 56);
            this.ActionButton.SoundsEnabled = false;
            this.ActionButton.TabIndex = 0;
            this.ActionButton.Text2 = null;
            this.ActionButton.Click += new System.EventHandler(this.ActionButton_Click);
            //
            // mainMenu1
            //
            this.mainMenu1.MenuItems.Add(this.MenuMenuItem);
            //
            // MenuMenuItem
            //
            this.MenuMenuItem.MenuItems.Add(this.SaveReadingMenuItem);
            this.MenuMenuItem.MenuItems.Add(this.SavedReadingsMenuItem);
            this.MenuMenuItem.MenuItems.Add(this.DisplaySettingsMenuItem);
            this.MenuMenuItem.MenuItems.Add(this.InstrumentSettingsMenuItem);
            this.MenuMenuItem.MenuItems.Add(this.ScanForProbesMenuItem);
            this.MenuMenuItem.MenuItems.Add(this.DisconnectProbeMenuItem);
            this.MenuMenuItem.MenuItems.Add(this.AboutMenuItem);
            this.MenuMenuItem.MenuItems.Add(this.ExitMenuItem);
            this.MenuMenuItem.Text = "Menu";
            this.SaveReadingMenuItem.Text = "Save Reading";
            this.SaveReadingMenuItem.Click += new System.EventHandler(this.SaveReadingMenuItem_Click);
            this.SavedReadingsMenuItem.Text = "Saved Readings";
            this.SavedReadingsMenuItem.Click += new System.EventHandler(this.SavedReadingsMenuItem_Click);
            this.DisplaySettingsMenuItem.Text = "Display Settings";
            this.DisplaySettingsMenuItem.Click += new System.EventHandler(this.DisplaySettingsMenuItem_Click);
            this.InstrumentSettingsMenuItem.Text = "Instrument Settings";
            this.InstrumentSettingsMenuItem.Click += new System.EventHandler(this.InstrumentSettingsMenuItem_Click);
            this.ScanForProbesMenuItem.Text = "Scan for Probes";
            this.ScanForProbesMenuItem.Click += new System.EventHandler(this.ScanForProbesMenuItem_Click);
            this.DisconnectProbeMenuItem.Text = "Disconnect Probe";
            this.DisconnectProbeMenuItem.Click += new System.EventHandler(this.DisconnectProbeMenuItem_Click);
            this.AboutMenuItem.Text = "About";
            this.AboutMenuItem.Click += new System.EventHandler(this.AboutMenuItem_Click);
            this.ExitMenuItem.Text = "Exit";
            this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
            //
            // InstrumentForm
            //
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.ClientSize = new Size(240, 294);
            this.Controls.Add(this.ActionButton);
            this.Controls.Add(this.DateTimeLabel);
            this.Controls.Add(this.ReadingLabel);
            this.Controls.Add(this.InputSelection);
            this.Menu = this.mainMenu1;
            this.Name = "InstrumentForm";
            this.FormClosed += new FormClosedEventHandler(this.InstrumentForm_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
