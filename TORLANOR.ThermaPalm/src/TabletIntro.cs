/*
 * Shows a full-screen sign-in form with the logo, the version and a list of users, and stores the
 * chosen user in Settings. On load the users are read from a TPBPDictionary<Users>, null entries
 * are dropped, the rest are sorted and listed, and the user whose OID matches
 * Settings.LoggedInUser is preselected. If no user is found a message is shown and the form
 * closes. Pressing the button is possible only while a user is selected; it saves that user's OID
 * and ends the dialog with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using Microsoft.Win32;

namespace TORLANOR.ThermaPalm
    {
    public class TabletIntro : Form
        {
        private IContainer components;
        private Label label2;
        private Label label1;
        private Label FaxLabel;
        private LinkLabel EmailLabel;
        private Label PhoneLabel;
        private Label AddressLabel;
        private PictureBox pictureBox1;
        private TORLANOR.RounderButtons.CF2.RoundedButtons roundedButtons1;
        private Label CompanyNameLabel;
        private Label VersionLabel;
        private TORLANOR.LargeButtonListBoxExtender.LargeListBox listOfUsers;
        private Label label3;
        private Label label4;

        public TabletIntro()
            {
            InitializeComponent();
            ResourceManager rm = new ResourceManager("TORLANOR.ThermaPalm.logos", Assembly.GetExecutingAssembly());
            pictureBox1.Image = (Image)rm.GetObject("etilogo.bmp");
            VersionLabel.Text = resources.getString("APP_NAME") + " v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + BuildLettersForVersion() + "/" + TORLANOR.TORLANORProbes.VersionNumber;
            }

        /// <summary>
        /// Turns the fourth version part into one character by its code. 66 gives "B", and any
        /// revision that is not a letter from 65 to 122 ('A' to 'z') gives an empty string.
        /// </summary>
        public static string BuildLettersForVersion()
            {
            int revision = Assembly.GetExecutingAssembly().GetName().Version.Revision;
            // is revision a letter between A & z

            if(revision>=65 && revision<=122 && char.IsLetter((char)revision))
                { // is a valid letter
                string buff = string.Empty;
                buff+=Convert.ToChar(revision);
                return buff;
                }
            return string.Empty;            
            }

        private void TabletIntro_Load(object sender, System.EventArgs e)
            {
            // Stretches the list from its top down to the bottom of the form.
            listOfUsers.Height = Height-listOfUsers.Top;
            listOfUsers.Font = new Font(listOfUsers.Font.Name, Settings.UIFontSize, listOfUsers.Font.Style);

            listOfUsers.Items.Clear();
            List<Users> users = new List<Users>();
            TPBPDictionary<Users> loadedUsers = new TPBPDictionary<Users>();
            foreach(Users us in loadedUsers)
                {
                // An entry synced without a value ("Default" or empty) is read as null: no user.
                if(us != null)
                    users.Add(us);
                }
            // With no users nobody can sign in, and closing the dialog ends the program. The return
            // is needed because Close does not stop the rest of this handler.
            if(users.Count<1)
                {
                MessageBox.Show("Please sync the PDA with the PC");
                Close();
                return;
                }

            // The order comes from the comparison defined on Users.
            users.Sort();
            foreach(Users user in users)
                {
                if(user.OID==Settings.LoggedInUser)
                    {
                    listOfUsers.CodeIsChangingSelectedIndex=true;
                    // The item returned by Add is located again to get its index, and that index
                    // is selected. If several users share the stored OID, the last one added stays
                    // selected.
                    listOfUsers.SelectedIndex=listOfUsers.Items.IndexOf(listOfUsers.Items.Add(user));
                    listOfUsers.CodeIsChangingSelectedIndex=false;
                    }
                else
                    {
                    listOfUsers.Items.Add(user);
                    }
                }
            }

        private void roundedButtons1_Click_1(object sender, EventArgs e)
            {
            // Relies on the button being enabled only while an item is selected; with no selection
            // SelectedItem would be null and the cast chain would fail.
            Settings.LoggedInUser = (int)((Users)((TORLANOR.LargeButtonListBoxExtender.ListItem)listOfUsers.SelectedItem).Tag).OID;
            // Setting DialogResult on a modally shown form closes it.
            DialogResult = DialogResult.OK;
            }

        private void listOfUsers_SelectedIndexChanged(object sender, EventArgs e)
            {
            // Keeps the button off while no item is selected, which protects the click handler.
            roundedButtons1.Enabled=listOfUsers.SelectedIndex>-1;
            }

        protected override void Dispose(bool disposing)
            {
            if(disposing && components != null)
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        /// <summary>
        /// Most sizes, positions and texts come from the form's resources through ApplyResources;
        /// the code here sets the remaining properties and wires the Load, Click and
        /// SelectedIndexChanged handlers.
        /// </summary>
        private void InitializeComponent()
            {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TabletIntro));
            label2 = new Label();
            label1 = new Label();
            FaxLabel = new Label();
            EmailLabel = new LinkLabel();
            PhoneLabel = new Label();
            AddressLabel = new Label();
            pictureBox1 = new PictureBox();
            CompanyNameLabel = new Label();
            VersionLabel = new Label();
            label3 = new Label();
            label4 = new Label();
            listOfUsers = new TORLANOR.LargeButtonListBoxExtender.LargeListBox();
            roundedButtons1 = new TORLANOR.RounderButtons.CF2.RoundedButtons();
            SuspendLayout();
            //
            // label2
            //
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // FaxLabel
            //
            resources.ApplyResources(FaxLabel, "FaxLabel");
            FaxLabel.Name = "FaxLabel";
            //
            // EmailLabel
            //
            resources.ApplyResources(EmailLabel, "EmailLabel");
            EmailLabel.Name = "EmailLabel";
            //
            // PhoneLabel
            //
            resources.ApplyResources(PhoneLabel, "PhoneLabel");
            PhoneLabel.Name = "PhoneLabel";
            //
            // AddressLabel
            //
            resources.ApplyResources(AddressLabel, "AddressLabel");
            AddressLabel.Name = "AddressLabel";
            //
            // pictureBox1
            //
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            //
            // CompanyNameLabel
            //
            resources.ApplyResources(CompanyNameLabel, "CompanyNameLabel");
            CompanyNameLabel.Name = "CompanyNameLabel";
            //
            // VersionLabel
            //
            resources.ApplyResources(VersionLabel, "VersionLabel");
            VersionLabel.Name = "VersionLabel";
            //
            // label3
            //
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            //
            // label4
            //
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            //
            // listOfUsers
            //
            listOfUsers.AutoValidate = AutoValidate.Disable;
            listOfUsers.BackColor = SystemColors.Window;
            listOfUsers.CodeIsChangingSelectedIndex = false;
            listOfUsers.ForeColor = SystemColors.WindowText;
            listOfUsers.LeftHanded = true;
            resources.ApplyResources(listOfUsers, "listOfUsers");
            listOfUsers.Name = "listOfUsers";
            listOfUsers.OKButtonVisible = false;
            listOfUsers.PlaySounds = false;
            listOfUsers.SelectedIndex = -1;
            listOfUsers.SelectedItem = null;
            listOfUsers.SingleClickSelect = false;
            listOfUsers.TopIndex = 0;
            listOfUsers.TruncateText = false;
            listOfUsers.SelectedIndexChanged += new EventHandler(listOfUsers_SelectedIndexChanged);
            //
            // roundedButtons1
            //
            roundedButtons1.AdjustTextByFont = false;
            resources.ApplyResources(roundedButtons1, "roundedButtons1");
            roundedButtons1.BackColor = Color.White;
            roundedButtons1.CurveRadius = 5;
            roundedButtons1.FakeADropDown = false;
            roundedButtons1.Font2 = null;
            roundedButtons1.Name = "roundedButtons1";
            roundedButtons1.OverrideAndDrawImage = TORLANOR.RounderButtons.CF2.RoundedButtons.ClassicButtonImages.None;
            roundedButtons1.SoundsEnabled = false;
            roundedButtons1.Text2 = null;
            roundedButtons1.Click += new EventHandler(roundedButtons1_Click_1);
            //
            // TabletIntro
            //
            AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            BackColor = SystemColors.ControlLightLight;
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(listOfUsers);
            Controls.Add(FaxLabel);
            Controls.Add(EmailLabel);
            Controls.Add(PhoneLabel);
            Controls.Add(AddressLabel);
            Controls.Add(pictureBox1);
            Controls.Add(roundedButtons1);
            Controls.Add(CompanyNameLabel);
            Controls.Add(VersionLabel);
            Controls.Add(label2);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TabletIntro";
            WindowState = FormWindowState.Maximized;
            Load += new EventHandler(TabletIntro_Load);
            ResumeLayout(false);
            }
        }
    }
