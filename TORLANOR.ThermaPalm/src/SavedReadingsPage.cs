/*
 * Shows the saved readings in a sorted list and puts the details of the selected one in a note
 * label under it. On Load, every SavedReading from a newly built TPBPDictionary is copied to a
 * list, sorted and added to the list box. When nothing is added, a centred message replaces the
 * list. Each change of selection looks up the reading's label and user in their own dictionaries
 * and fills the note label. Arrow keys move the selection while CodeIsChangingSelectedIndex is
 * set, so that no click sound plays. Enter closes the page with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Reflection;
using TORLANOR.RounderButtons.CF2;
using TORLANOR.LargeButtonListBoxExtender;

namespace TORLANOR.ThermaPalm
{
    class SavedReadingsPage : Form
    {
        #region InitializeComponent
        private void InitializeComponent()
        {
            this.ExtNoteLabel = new System.Windows.Forms.Label();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.OKmi = new System.Windows.Forms.MenuItem();
            this.HELPmi = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.theList = new TORLANOR.LargeButtonListBoxExtender.LargeListBox();
            this.SuspendLayout();
            // 
            // ExtNoteLabel
            // 
            this.ExtNoteLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.ExtNoteLabel.Location = new System.Drawing.Point(5, 218);
            this.ExtNoteLabel.Name = "ExtNoteLabel";
            this.ExtNoteLabel.Size = new System.Drawing.Size(231, 43);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.OKmi);
            this.mainMenu1.MenuItems.Add(this.HELPmi);
            // 
            // OKmi
            // 
            this.OKmi.Text = "OK";
            this.OKmi.Click += new System.EventHandler(this.OKmi_Click);
            // 
            // HELPmi
            // 
            this.HELPmi.Text = "Help";
            this.HELPmi.Click += new System.EventHandler(this.HELPmi_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(5, 107);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(231, 25);
            this.label1.Text = "No readings have been saved";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label1.Visible = false;
            // 
            // theList
            // 
            this.theList.AutoScroll = true;
            this.theList.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.theList.BackColor = System.Drawing.SystemColors.Window;
            this.theList.CodeIsChangingSelectedIndex = false;
            this.theList.ForeColor = System.Drawing.SystemColors.WindowText;
            this.theList.LeftHanded = false;
            this.theList.Location = new System.Drawing.Point(5, 5);
            this.theList.Name = "theList";
            this.theList.OKButtonVisible = false;
            this.theList.PlaySounds = false;
            this.theList.SelectedIndex = -1;
            this.theList.SelectedItem = null;
            this.theList.SingleClickSelect = false;
            this.theList.Size = new System.Drawing.Size(231, 210);
            this.theList.TabIndex = 6;
            this.theList.TopIndex = 0;
            this.theList.TruncateText = true;
            this.theList.SelectedIndexChanged += new System.EventHandler(this.theList_SelectedIndexChanged);
            // 
            // SavedReadingsPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ExtNoteLabel);
            this.Controls.Add(this.theList);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "SavedReadingsPage";
            this.Load += new System.EventHandler(this.SavedReadingsPage_Load);
            this.Resize += new System.EventHandler(this.SavedReadingsPage_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SavedReadingsPage_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion
        #region Variables
        private TORLANOR.LargeButtonListBoxExtender.LargeListBox theList;
        private Label label1;
        private MainMenu mainMenu1;
        private MenuItem OKmi;
        private MenuItem HELPmi;
        /// <summary>
        /// Gets its text from theList_SelectedIndexChanged, so it stays empty until a row is
        /// selected.
        /// </summary>
        private Label ExtNoteLabel;
        #endregion
        #region Initialize
        /// <summary>
        /// Resource strings replace the designer's "OK"/"Help" captions. On generic Windows CE the
        /// form is sized to the full primary screen and loses its minimize and maximize boxes.
        /// </summary>
        public SavedReadingsPage()
        {
            this.InitializeComponent();
            this.Text = resources.getString("SAVED_READINGS_TITLE");
            this.OKmi.Text = resources.getString("OK");
            this.HELPmi.Text = resources.getString("HELP");
            this.theList.PlaySounds = Settings.PlaySounds;
            this.theList.TruncateText = true;
            if (SystemInformation2.IsGenericWindowsCE)
            {
                this.BackColor = Color.White;
                this.MinimizeBox = false;
                this.MaximizeBox = false;
                this.Size = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            }
        }
        #endregion
        #region Form.Load
        private void SavedReadingsPage_Load(object sender, EventArgs e)
        {

            theList.Items.Clear();
            List<SavedReading> my_list = new List<SavedReading>();
            TPBPDictionary<SavedReading> savedRead_list = new TPBPDictionary<SavedReading>();
            foreach (SavedReading savedRead in savedRead_list)
            {
                my_list.Add(savedRead);
            }
            // The sort uses SavedReading's own ordering, and that order is the order of the rows.
            my_list.Sort();
            List<Labels> mySecondList = new List<Labels>();
            TPBPDictionary<Labels> label_list = new TPBPDictionary<Labels>();
            foreach (Labels l in label_list)
            {
                mySecondList.Add(l);
            }
            mySecondList.Sort();
            foreach (SavedReading s in my_list)
            {
                // Readings whose string form begins with "F" get a red row; all others keep the
                // list's default colour.
                if (s.ToString()[0].ToString() == "F")
                {
                    ListItem listItem = theList.Items.Add(s);
                    listItem.ForeColor = Color.Red;
                }
                else
                {
                    theList.Items.Add(s);
                }
            }
            // With no rows, the list and note label are hidden and only label1 ("No readings have
            // been saved") is shown.
            if (theList.Items.Count == 0)
            {
                theList.Visible = false;
                ExtNoteLabel.Visible = false;
                label1.Visible = true;
            }
            else
            {
                // Selecting the top row raises SelectedIndexChanged, which fills the note label at
                // once. The flag marks this as a change made by code, so the handler plays no
                // click sound.
                theList.CodeIsChangingSelectedIndex = true;
                theList.SelectedIndex = theList.TopIndex;
                theList.CodeIsChangingSelectedIndex = false;
            }
        }
        #endregion
        #region Menu Item Handlers
        private void OKmi_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
        #endregion
        private void SavedReadingsPage_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            string helpfilename = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase), "help.html");
            TORLANOR.Help2.ShowHelp(this, helpfilename, "SavedReadingsHelp");

        }

        private void HELPmi_Click(object sender, EventArgs e)
        {
            // Opens help.html, found in the same directory as the running assembly's CodeBase, at
            // the "SavedReadingsHelp" topic.
            string helpfilename = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase), "help.html");
            TORLANOR.Help2.ShowHelp(this, helpfilename, "SavedReadingsHelp");

        }
        private void SavedReadingsPage_Resize(object sender, EventArgs e)
        {
            foreach (Control c in Controls)
            {
                c.EnsureAllTextShown();
            }
            // label1 is centred vertically; with Height 268 and label height 25, Top = (268-25)/2
            // = 121.
            label1.Left = 5;
            label1.Width = this.Width - 10;
            label1.Top = (this.Height - label1.Height) / 2;
            theList.Left = 5;
            theList.Width = this.Width - 10;
            // On generic CE the list sits below the menu bar. With Height 268, note height 43 and
            // MenuHeight 26: Top = 31, Height = 268-43-15-26-15 = 169. Otherwise Height =
            // 268-43-10 = 215.
            if (SystemInformation2.IsGenericWindowsCE)
            {
                theList.Top = SystemInformation.MenuHeight + 5;
                theList.Height = this.Height - ExtNoteLabel.Height - 15 - SystemInformation.MenuHeight - 15;
            }
            else
            {
                theList.Height = this.Height - ExtNoteLabel.Height - 10;
            }
            ExtNoteLabel.Left = theList.Left;
            ExtNoteLabel.Width = this.Width - 10;
            if (SystemInformation2.IsGenericWindowsCE)
            {
                // Keeps the note label above the menu on CE (268-43-15-26 = 184). Otherwise it
                // sits 5 pixels above the bottom edge (220).
                ExtNoteLabel.Top = this.Height - ExtNoteLabel.Height - 15 - SystemInformation.MenuHeight;
            }
            else
            {
                ExtNoteLabel.Top = this.Height - ExtNoteLabel.Height - 5;
            }
            // The list's handedness is read from Settings again on every resize, so a changed
            // setting takes effect the next time the page lays out.
            if (Settings.LeftHanded)
            {
                this.theList.LeftHanded = true;
            }
            else
            {
                this.theList.LeftHanded = false;
            }

        }
        private void theList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is a ListItem whose Tag holds the SavedReading. Its Label and User
            // values, cast to int, are the keys into the label and user dictionaries.
            if (theList.SelectedItem != null)
            {
                if (theList.PlaySounds)
                {
                    if (!theList.CodeIsChangingSelectedIndex)
                    {
                        SoundPlayer.PlayButtonClick();
                    }
                }
                TPBPDictionary<Labels> label_list = new TPBPDictionary<Labels>();
                Labels label = new Labels();
                // TryGetValue sets label to the default (null for a class) when the key is
                // missing, which is why null is checked below rather than relying on the new
                // Labels above.
                label_list.TryGetValue((int)((SavedReading)((ListItem)theList.SelectedItem).Tag).Label, out label);

                TPBPDictionary<Users> user_list = new TPBPDictionary<Users>();
                Users user = new Users();
                user_list.TryGetValue((int)((SavedReading)((ListItem)theList.SelectedItem).Tag).User, out user);

                SavedReading selected = (SavedReading)((ListItem)theList.SelectedItem).Tag;
                string labelText = string.Empty;
                if (label != null)
                {
                    labelText = label.Label;
                    if (labelText == null)
                    {
                        labelText = string.Empty;
                    }
                }
                else
                {
                    labelText = String.Empty;
                }
                // A missing user leaves the name empty. String.Format prints a null Username or
                // Note as empty text, e.g. "Reading #7; Taken from Kitchen by ; Note: ".
                string userName = String.Empty;
                if (user != null)
                {
                    userName = user.Username;
                }
                ExtNoteLabel.Text = String.Format("Reading #{0}; Taken from {1} by {2}; Note: {3}", selected.OID, labelText, userName, selected.Note);

            }
        }

        /// <summary>
        /// KeyPreview is on, so the form handles these keys before the list does. The bounds checks
        /// keep the index within 0..Count-1. With an empty list, Count-1 is -1 and neither branch
        /// fires.
        /// </summary>
        private void SavedReadingsPage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                if (theList.SelectedIndex > 0)
                {
                    theList.CodeIsChangingSelectedIndex = true;
                    theList.SelectedIndex = theList.SelectedIndex - 1;
                    theList.CodeIsChangingSelectedIndex = false;
                }
            }
            if (e.KeyCode == Keys.Down)
            {
                if (theList.SelectedIndex < theList.Items.Count - 1)
                {
                    theList.CodeIsChangingSelectedIndex = true;
                    theList.SelectedIndex = theList.SelectedIndex + 1;
                    theList.CodeIsChangingSelectedIndex = false;
                }
            }
            if (e.KeyCode == Keys.Enter)
            {
                // Sets DialogResult to OK, which closes the page when it was shown with
                // ShowDialog.
                this.OKmi_Click(sender, e);
            }
        }
    }
}
