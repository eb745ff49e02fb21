using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace TORLANOR.ThermaPalm
{
    partial class DisplayPage : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label DecPlacesLabel;

        private System.Windows.Forms.CheckBox DTCB;

        private System.Windows.Forms.CheckBox LHUseCB;

        private readonly List<Control> radioButtonsDeg;

        private int selectedRadioButtonDeg;
        private System.Windows.Forms.RadioButton DegC;
        private System.Windows.Forms.RadioButton DegF;
        private System.Windows.Forms.RadioButton DegK;

        private readonly List<Control> radioButtonsDP;

        private int selectedRadioButtonDP;
        private System.Windows.Forms.RadioButton DP0;
        private System.Windows.Forms.RadioButton DP1;
        private System.Windows.Forms.RadioButton DP2;

        internal Boolean DispDateTime;
        private System.Windows.Forms.Label UnitsLabel;

        internal Boolean LeftHanded;

        internal Boolean DisplaySummary;
        internal Boolean PlaySounds;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        internal int noDP;
        private RounderButtons.CF2.RoundedButtons OKBtn;
        private readonly ProbeType theProbe;
        internal InstrumentForm.ReadingUnitsType units;
        private System.Windows.Forms.CheckBox DisplaySummaryCB;
        private System.Windows.Forms.CheckBox PlaySoundsCB;

        internal InstrumentForm.SampleType sampleType;
        private System.Windows.Forms.Panel panelDeg;
        private System.Windows.Forms.Panel panelDP;

        public DisplayPage(ProbeType probeType)
        {
            radioButtonsDeg = new List<Control>(0);
            radioButtonsDP = new List<Control>(0);

            InitializeComponent();
            Text = resources.getString("DISPLAYPAGE_TITLE");
            DTCB.Text = resources.getString("DISPLAY_DATE_TIME");
            LHUseCB.Text = resources.getString("LEFT_HANDED_USE");
            DisplaySummaryCB.Text = resources.getString("DISPLAY_SUMMARY");
            UnitsLabel.Text = resources.getString("UNITS_PROMPT");
            DegC.Text = resources.getString("C");
            DegF.Text = resources.getString("F");
            DegK.Text = resources.getString("K");
            DecPlacesLabel.Text = resources.getString("DECIMAL_PLACES_PROMPT");
            menuItem1.Text = resources.getString("HELP");
            OKBtn.Text = resources.getString("OK");

            theProbe = probeType;

            if (SystemInformation2.IsGenericWindowsCE)
            {
                BackColor = Color.White;
                panelDeg.BackColor = Color.White;
                panelDP.BackColor = Color.White;
                MaximizeBox = false;
                MinimizeBox = false;
                Size = new Size(Screen.PrimaryScreen.Bounds.Width, 
                    Screen.PrimaryScreen.Bounds.Height);
            }
        }

        private void DisplayPage_Load(System.Object sender, System.EventArgs e)
        {
            // Initialise the radio buttons
            switch (units)
            {
                case InstrumentForm.ReadingUnitsType.Celcius:
                    DegC.Checked = true;
                    DegF.Checked = false;
                    DegK.Checked = false;
                    selectedRadioButtonDeg = 0;
                    break;
                case InstrumentForm.ReadingUnitsType.Farenheit:
                    DegC.Checked = false;
                    DegF.Checked = true;
                    DegK.Checked = false;
                    selectedRadioButtonDeg = 1;
                    break;
                case InstrumentForm.ReadingUnitsType.Kelvin:
                    DegC.Checked = false;
                    DegF.Checked = false;
                    DegK.Checked = true;
                    selectedRadioButtonDeg = 2;
                    break;
            }

            switch (noDP)
            {
                case 0:
                    DP0.Checked = true;
                    DP1.Checked = false;
                    DP2.Checked = false;
                    selectedRadioButtonDP = 0;
                    break;
                case 1:
                    DP0.Checked = false;
                    DP1.Checked = true;
                    DP2.Checked = false;
                    selectedRadioButtonDP = 1;
                    break;
                case 2:
                    DP0.Checked = false;
                    DP1.Checked = false;
                    DP2.Checked = true;
                    selectedRadioButtonDP = 2;
                    break;
            }

            DTCB.Checked = DispDateTime;
            LHUseCB.Checked = LeftHanded;
            DisplaySummaryCB.Checked = DisplaySummary;
            PlaySoundsCB.Checked = PlaySounds;

            DP2.Enabled = theProbe == ProbeType.PalmProbe;

            DisplayPage_Resize(sender, e);

            if (DegC.Enabled)
            {
                radioButtonsDeg.Add(DegC);
            }

            if (DegF.Enabled)
            {
                radioButtonsDeg.Add(DegF);
            }

            if (DegK.Enabled)
            {
                radioButtonsDeg.Add(DegK);
            }

            if (DP0.Enabled)
            {
                radioButtonsDP.Add(DP0);
            }

            if (DP1.Enabled)
            {
                radioButtonsDP.Add(DP1);
            }

            if (DP2.Enabled)
            {
                radioButtonsDP.Add(DP2);
            }

            DTCB.Focus();
        }

        private void OKBtn_Click(System.Object sender, System.EventArgs e)
        {
            DispDateTime = DTCB.Checked;
            LeftHanded = LHUseCB.Checked;
            DisplaySummary = DisplaySummaryCB.Checked;
            PlaySounds = PlaySoundsCB.Checked;
            if (DegC.Checked)
            {
                units = InstrumentForm.ReadingUnitsType.Celcius;
            }
            if (DegF.Checked)
            {
                units = InstrumentForm.ReadingUnitsType.Farenheit;
            }
            if (DegK.Checked)
            {
                units = InstrumentForm.ReadingUnitsType.Kelvin;
            }
            if (DP0.Checked)
            {
                noDP = 0;
            }
            if (DP1.Checked)
            {
                noDP = 1;
            }
            if (DP2.Checked)
            {
                noDP = 2;
            }
            DialogResult = DialogResult.OK;
        }

        private void DTCB_CheckStateChanged(System.Object sender, System.EventArgs e)
        {
        }


        private void menuItem1_Click(System.Object sender, System.EventArgs e)
        {
            var assemblyDirectory = System.IO.Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);

            var helpPath = System.IO.Path.Combine(assemblyDirectory, "help.html");
            TORLANOR.Help2.ShowHelp(this, helpPath, "DisplaySettingsHelp");
        }

        private void DisplayPage_HelpRequested(System.Object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            var assemblyDirectory = System.IO.Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);

            var helpPath = System.IO.Path.Combine(assemblyDirectory, "help.html");
            TORLANOR.Help2.ShowHelp(this, helpPath, "DisplaySettingsHelp");
        }

        private void DisplayPage_Resize(System.Object sender, System.EventArgs e)
        {
            foreach (var con in Controls)
            {
                ((Control)con).EnsureAllTextShown();
            }

            Rectangle area = new Rectangle(0, 0, Width, Height);

            if (SystemInformation2.IsGenericWindowsCE)
            {
                area = new Rectangle(
                    0, SystemInformation.MenuHeight, Width,
                    Height - SystemInformation.MenuHeight);
            }

            if (SystemInformation2.IsDT430)
            {
                area = new Rectangle(
                    10, 30 + SystemInformation.MenuHeight, Width - 10,
                    Screen.PrimaryScreen.WorkingArea.Bottom - 60 - SystemInformation.MenuHeight);
            }

            if (SystemInformation2.IsAceeca)
            {
                area = new Rectangle(
                    0, SystemInformation.MenuHeight, Width - 10,
                    Screen.PrimaryScreen.WorkingArea.Bottom - SystemInformation.MenuHeight);
            }

            if (area.Height > area.Width)
            {
                // Arrange label first
                DTCB.Top = 10 + area.Top;
                DTCB.Left = 5 + area.Left;
                LHUseCB.Top = DTCB.Bottom + 10;
                LHUseCB.Left = 5 + area.Left;

                DisplaySummaryCB.Top = LHUseCB.Bottom + 10;
                DisplaySummaryCB.Left = 5 + area.Left;

                PlaySoundsCB.Left = DisplaySummaryCB.Right + 10;
                PlaySoundsCB.Top = DisplaySummaryCB.Top;

                UnitsLabel.Top = DisplaySummaryCB.Bottom + 2;
                UnitsLabel.Left = 5 + area.Left;
                UnitsLabel.TextAlign = ContentAlignment.TopLeft;

                panelDeg.Top = UnitsLabel.Bottom;
                panelDeg.Left = 5 + area.Left;

                DecPlacesLabel.Top = panelDeg.Bottom;
                DecPlacesLabel.Left = 5 + area.Left;
                DecPlacesLabel.TextAlign = ContentAlignment.TopLeft;

                panelDP.Top = DecPlacesLabel.Bottom;
                panelDP.Left = 5 + area.Left;

                // OK button vertical
                OKBtn.Top = area.Height - OKBtn.Height - 5;
            }
            else
            {
                // Arrange label first
                DTCB.Top = 10 + area.Top;
                DTCB.Left = 5 + area.Left;
                LHUseCB.Top = DTCB.Bottom + 5;
                LHUseCB.Left = 5 + area.Left;

                DisplaySummaryCB.Top = 10 + area.Top;
                DisplaySummaryCB.Left = DTCB.Right + 10;

                PlaySoundsCB.Left = DisplaySummaryCB.Left;
                PlaySoundsCB.Top = LHUseCB.Top;

                UnitsLabel.Top = LHUseCB.Bottom + 10;
                UnitsLabel.TextAlign = ContentAlignment.TopRight;

                panelDeg.Top = UnitsLabel.Top - 2;
                panelDeg.Left = UnitsLabel.Right;

                DecPlacesLabel.Top = panelDeg.Bottom + 10;
                DecPlacesLabel.TextAlign = ContentAlignment.TopRight;

                panelDP.Top = DecPlacesLabel.Top - 2;
                panelDP.Left = DecPlacesLabel.Right;

                // OK button horizontal
                OKBtn.Top = area.Height - OKBtn.Height - 5;
            }

            if (Settings.LeftHanded)
            {
                OKBtn.Left = area.Width - OKBtn.Width - 5;
            }
            else
            {
                OKBtn.Left = area.Left + 5;
            }

            if (area.Height > area.Width)
            {
                DP0.Left = area.Width / 10;

                DP1.Left = 4 * area.Width / 10;

                DP2.Left = 7 * area.Width / 10;

                DegC.Left = area.Width / 10;

                DegF.Left = 4 * area.Width / 10;

                DegK.Left = 7 * area.Width / 10;

            }
            else
            {
                DP0.Left = 0 * area.Width;

                DP1.Left = 2 * area.Width / 10;

                DP2.Left = 4 * area.Width / 10;

                DegC.Left = 0 * area.Width;

                DegF.Left = 2 * area.Width / 10;

                DegK.Left = 4 * area.Width / 10;
            }

            DP0.Height = DP1.Height = DP2.Height =
                DegC.Height = DegF.Height = DegK.Height =
                    DisplaySummaryCB.Height + 1;

            DP0.Width = DP1.Width = DP2.Width =
                DegC.Width = DegF.Width = DegK.Width =
                    area.Width / 5;

            if (OKBtn.Top <= panelDP.Bottom)
            {
                OKBtn.Height = area.Height - panelDP.Bottom - 5;
                OKBtn.Top = area.Height - OKBtn.Height;
            }

        }

        private void LHUseCB_CheckStateChanged(System.Object sender, System.EventArgs e)
        {
            Settings.LeftHanded = LHUseCB.Checked;
            DisplayPage_Resize(sender, e);
        }

        private void InitializeComponent()
        {
            this.DTCB = new System.Windows.Forms.CheckBox();
            this.LHUseCB = new System.Windows.Forms.CheckBox();
            this.UnitsLabel = new System.Windows.Forms.Label();
            this.DegC = new System.Windows.Forms.RadioButton();
            this.DegF = new System.Windows.Forms.RadioButton();
            this.DegK = new System.Windows.Forms.RadioButton();
            this.DecPlacesLabel = new System.Windows.Forms.Label();
            this.DP0 = new System.Windows.Forms.RadioButton();
            this.DP1 = new System.Windows.Forms.RadioButton();
            this.DP2 = new System.Windows.Forms.RadioButton();
            this.OKBtn = new RounderButtons.CF2.RoundedButtons();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.DisplaySummaryCB = new System.Windows.Forms.CheckBox();
            this.PlaySoundsCB = new System.Windows.Forms.CheckBox();
            this.panelDeg = new System.Windows.Forms.Panel();
            this.panelDP = new System.Windows.Forms.Panel();
            this.panelDeg.SuspendLayout();
            this.panelDP.SuspendLayout();
            this.SuspendLayout();
            // 
            // DTCB
            // 
            this.DTCB.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DTCB.Location = new System.Drawing.Point(5, 10);
            this.DTCB.Name = "DTCB";
            this.DTCB.Size = new System.Drawing.Size(128, 25);
            this.DTCB.TabIndex = 0;
            this.DTCB.Text = "Display Date/Time";
            this.DTCB.CheckStateChanged += new System.EventHandler(this.DTCB_CheckStateChanged);
            // 
            // LHUseCB
            // 
            this.LHUseCB.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.LHUseCB.Location = new System.Drawing.Point(5, 40);
            this.LHUseCB.Name = "LHUseCB";
            this.LHUseCB.Size = new System.Drawing.Size(128, 25);
            this.LHUseCB.TabIndex = 1;
            this.LHUseCB.Text = "Left Handed Use";
            this.LHUseCB.CheckStateChanged += new System.EventHandler(this.LHUseCB_CheckStateChanged);
            // 
            // UnitsLabel
            // 
            this.UnitsLabel.Location = new System.Drawing.Point(5, 100);
            this.UnitsLabel.Name = "UnitsLabel";
            this.UnitsLabel.Size = new System.Drawing.Size(128, 20);
            this.UnitsLabel.Text = "Units:";
            // 
            // DegC
            // 
            this.DegC.Location = new System.Drawing.Point(0, 0);
            this.DegC.Name = "DegC";
            this.DegC.Size = new System.Drawing.Size(75, 25);
            this.DegC.TabIndex = 0;
            this.DegC.Text = "°C";
            this.DegC.GotFocus += new System.EventHandler(this.DegC_GotFocus);
            // 
            // DegF
            // 
            this.DegF.Location = new System.Drawing.Point(75, 0);
            this.DegF.Name = "DegF";
            this.DegF.Size = new System.Drawing.Size(75, 25);
            this.DegF.TabIndex = 1;
            this.DegF.Text = "°F";
            this.DegF.GotFocus += new System.EventHandler(this.DegF_GotFocus);
            // 
            // DegK
            // 
            this.DegK.Location = new System.Drawing.Point(150, 0);
            this.DegK.Name = "DegK";
            this.DegK.Size = new System.Drawing.Size(75, 25);
            this.DegK.TabIndex = 2;
            this.DegK.Text = "K";
            this.DegK.GotFocus += new System.EventHandler(this.DegK_GotFocus);
            // 
            // DecPlacesLabel
            // 
            this.DecPlacesLabel.Location = new System.Drawing.Point(5, 157);
            this.DecPlacesLabel.Name = "DecPlacesLabel";
            this.DecPlacesLabel.Size = new System.Drawing.Size(128, 20);
            this.DecPlacesLabel.Text = "Decimal Places:";
            // 
            // DP0
            // 
            this.DP0.Location = new System.Drawing.Point(0, -1);
            this.DP0.Name = "DP0";
            this.DP0.Size = new System.Drawing.Size(75, 25);
            this.DP0.TabIndex = 0;
            this.DP0.Text = "0";
            this.DP0.GotFocus += new System.EventHandler(this.DP0_GotFocus);
            // 
            // DP1
            // 
            this.DP1.Location = new System.Drawing.Point(75, -1);
            this.DP1.Name = "DP1";
            this.DP1.Size = new System.Drawing.Size(75, 25);
            this.DP1.TabIndex = 1;
            this.DP1.Text = "1";
            this.DP1.GotFocus += new System.EventHandler(this.DP1_GotFocus);
            // 
            // DP2
            // 
            this.DP2.Location = new System.Drawing.Point(150, -1);
            this.DP2.Name = "DP2";
            this.DP2.Size = new System.Drawing.Size(75, 25);
            this.DP2.TabIndex = 2;
            this.DP2.Text = "2";
            this.DP2.GotFocus += new System.EventHandler(this.DP2_GotFocus);
            // 
            // OKBtn
            // 
            this.OKBtn.AdjustTextByFont = false;
            this.OKBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.OKBtn.BackColor = Color.White;
            this.OKBtn.CurveRadius = 5;
            this.OKBtn.FakeADropDown = false;
            this.OKBtn.Font2 = null;
            this.OKBtn.Location = new System.Drawing.Point(3, 209);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new System.Drawing.Size(88, 56);
            this.OKBtn.SoundsEnabled = false;
            this.OKBtn.TabIndex = 4;
            this.OKBtn.Tag = "";
            this.OKBtn.Text2 = null;
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Help";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

            // DisplaySummaryCB
            // 
            this.DisplaySummaryCB.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DisplaySummaryCB.Location = new System.Drawing.Point(5, 70);
            this.DisplaySummaryCB.Name = "DisplaySummaryCB";
            this.DisplaySummaryCB.Size = new System.Drawing.Size(128, 25);
            this.DisplaySummaryCB.TabIndex = 2;
            this.DisplaySummaryCB.Text = "Display Summary";
            // 
            // PlaySoundsCB
            // 
            this.PlaySoundsCB.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.PlaySoundsCB.Location = new System.Drawing.Point(134, 69);
            this.PlaySoundsCB.Name = "PlaySoundsCB";
            this.PlaySoundsCB.Size = new System.Drawing.Size(128, 25);
            this.PlaySoundsCB.TabIndex = 3;
            this.PlaySoundsCB.Text = "Play Sounds";
            this.PlaySoundsCB.CheckStateChanged += new System.EventHandler(this.PlaySoundsCB_CheckStateChanged);

            // panelDeg
            // 
            this.panelDeg.Controls.Add(this.DegC);
            this.panelDeg.Controls.Add(this.DegK);
            this.panelDeg.Controls.Add(this.DegF);
            this.panelDeg.Location = new System.Drawing.Point(5, 123);
            this.panelDeg.Name = "panelDeg";
            this.panelDeg.Size = new System.Drawing.Size(229, 31);
            this.panelDP.Controls.Add(this.DP0);
            this.panelDP.Controls.Add(this.DP2);
            this.panelDP.Controls.Add(this.DP1);
            this.panelDP.Location = new System.Drawing.Point(3, 175);
            this.panelDP.Name = "panelDP";
            panelDP.Size = new System.Drawing.Size(230, 28);

            // 
            // DisplayPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.panelDP);
            this.Controls.Add(this.panelDeg);
            this.Controls.Add(this.PlaySoundsCB);
            this.Controls.Add(this.DisplaySummaryCB);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.LHUseCB);
            this.Controls.Add(this.DecPlacesLabel);
            this.Controls.Add(this.UnitsLabel);
            this.Controls.Add(this.DTCB);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "DisplayPage";
            this.Text = "Display Settings - ThermaPalm™";
            this.Load += new System.EventHandler(this.DisplayPage_Load);
            this.Resize += new System.EventHandler(this.DisplayPage_Resize);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DisplayPage_HelpRequested);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DisplayPage_KeyDown);
            this.panelDeg.ResumeLayout(false);
            this.panelDP.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void PlaySoundsCB_CheckStateChanged(object sender, EventArgs e)
        {
            PlaySounds = PlaySoundsCB.Checked;
            Settings.PlaySounds = PlaySounds;
            OKBtn.SoundsEnabled = Settings.PlaySounds;
        }

        private void DisplayPage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                foreach (Control ctrl in Controls)
                {
                    if (ctrl.Name == "panelDeg")
                    {
                        if (DegC.Focused || DegF.Focused || DegK.Focused)
                        {
                            PlaySoundsCB.Focus();
                            e.Handled = true;
                            break;
                        }
                    }
                    if (ctrl.Name == "panelDP")
                    {
                        if (DP0.Focused || DP1.Focused || DP2.Focused)
                        {
                            radioButtonsDeg[selectedRadioButtonDeg].Focus();
                            e.Handled = true;
                            break;
                        }
                    }
                    if (ctrl.Focused)
                    {
                        switch (ctrl.GetType().Name)
                        {
                            case "CheckBox":
                                if (ctrl.Name == "DTCB")
                                {
                                    radioButtonsDP[selectedRadioButtonDP].Focus();
                                }
                                if (ctrl.Name == "LHUseCB")
                                {
                                    DTCB.Focus();
                                }
                                if (ctrl.Name == "DisplaySummaryCB")
                                {
                                    LHUseCB.Focus();
                                }
                                if (ctrl.Name == "PlaySoundsCB")
                                {
                                    DisplaySummaryCB.Focus();
                                }
                                e.Handled = true;
                                break;
                        }
                        e.Handled = true;
                        break;
                    }
                }
            }
            if (e.KeyCode == Keys.Down)
            {
                foreach (Control ctrl in Controls)
                {
                    if (ctrl.Name == "panelDeg")
                    {
                        if (DegC.Focused || DegF.Focused || DegK.Focused)
                        {
                            radioButtonsDP[selectedRadioButtonDP].Focus();
                            e.Handled = true;
                            break;
                        }
                    }
                    if (ctrl.Name == "panelDP")
                    {
                        if (DP0.Focused || DP1.Focused || DP2.Focused)
                        {
                            DTCB.Focus();
                            e.Handled = true;
                            break;
                        }
                    }
                    if (ctrl.Focused)
                    {
                        switch (ctrl.GetType().Name)
                        {
                            case "CheckBox":
                                if (ctrl.Name == "DTCB")
                                {
                                    LHUseCB.Focus();
                                }
                                if (ctrl.Name == "LHUseCB")
                                {
                                    DisplaySummaryCB.Focus();
                                }
                                if (ctrl.Name == "DisplaySummaryCB")
                                {
                                    PlaySoundsCB.Focus();
                                }
                                if (ctrl.Name == "PlaySoundsCB")
                                {
                                    radioButtonsDeg[selectedRadioButtonDeg].Focus();
                                }

                                e.Handled = true;
                                break;
                        }
                        e.Handled = true;
                        break;
                    }
                }
            }
            if (e.KeyCode == Keys.Left)
            {
                foreach (Control ctrl in Controls)
                {
                    if (ctrl.Focused)
                    {
                        switch (ctrl.GetType().Name)
                        {
                            case "CheckBox":
                                if (ctrl as CheckBox != null)
                                {
                                    if (((CheckBox)ctrl).Checked)
                                    {
                                        ((CheckBox)ctrl).Checked = false;
                                    }
                                    else
                                    {
                                        ((CheckBox)ctrl).Checked = true;
                                    }
                                }
                                break;
                            case "RadioButton":
                                if (ctrl == DegC || ctrl == DegF || ctrl == DegK)
                                {
                                    if (selectedRadioButtonDeg == radioButtonsDeg.Count - 1)
                                    {
                                        selectedRadioButtonDeg = 0;
                                    }
                                    else
                                    {
                                        selectedRadioButtonDeg++;
                                    }
                                    radioButtonsDeg[selectedRadioButtonDeg].Focus();
                                }
                                if (ctrl == DP0 || ctrl == DP1 || ctrl == DP2)
                                {
                                    if (selectedRadioButtonDP == radioButtonsDP.Count - 1)
                                    {
                                        selectedRadioButtonDP = 0;
                                    }
                                    else
                                    {
                                        selectedRadioButtonDP++;
                                    }
                                    radioButtonsDP[selectedRadioButtonDP].Focus();
                                }
                                break;
                        }
                        e.Handled = true;
                        break;
                    }
                }
            }
            if (e.KeyCode == Keys.Right)
            {
                foreach (Control ctrl in Controls)
                {
                    if (ctrl.Focused)
                    {
                        switch (ctrl.GetType().Name)
                        {
                            case "CheckBox":
                                if (ctrl as CheckBox != null)
                                {
                                    ((CheckBox)ctrl).Checked = !((CheckBox)ctrl).Checked;
                                }
                                break;
                            case "RadioButton":

                                if (ctrl == DegC || ctrl == DegF || ctrl == DegK)
                                {
                                    if (selectedRadioButtonDeg == 0)
                                    {
                                        selectedRadioButtonDeg = radioButtonsDeg.Count - 1;
                                    }
                                    else
                                    {
                                        selectedRadioButtonDeg--;
                                    }
                                    radioButtonsDeg[selectedRadioButtonDeg].Focus();
                                }
                                else
                                {
                                    if (selectedRadioButtonDP == 0)
                                    {
                                        selectedRadioButtonDP = radioButtonsDP.Count - 1;
                                    }
                                    else
                                    {
                                        selectedRadioButtonDP--;
                                    }
                                    radioButtonsDP[selectedRadioButtonDP].Focus();
                                }
                                break;
                        }
                        e.Handled = true;
                        break;
                    }
                }
            }
            if (e.KeyCode == Keys.Enter)
            {
                OKBtn_Click(sender, e);
            }
        }

        private void DegC_GotFocus(object sender, EventArgs e)
        {
            selectedRadioButtonDeg = 0;
        }

        private void DegF_GotFocus(object sender, EventArgs e)
        {
            selectedRadioButtonDeg = 1;
        }

        private void DegK_GotFocus(object sender, EventArgs e)
        {
            selectedRadioButtonDeg = 2;
        }

        private void DP0_GotFocus(object sender, EventArgs e)
        {
            selectedRadioButtonDP = 0;
        }

        private void DP1_GotFocus(object sender, EventArgs e)
        {
            selectedRadioButtonDP = 1;
        }

        private void DP2_GotFocus(object sender, EventArgs e)
        {
            selectedRadioButtonDP = 2;
        }
    }
}
