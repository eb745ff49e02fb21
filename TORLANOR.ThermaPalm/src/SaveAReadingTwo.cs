/*
 * A form that shows one reading, lets the user pick or type a note for it, and stores it as a new
 * SavedReading. The constructor keeps the reading, decimal places and label and shows the
 * formatted value. Load fills the note list from the stored notes and preselects the last note
 * used. Picking a list entry copies it into the text box. Save rejects a note containing '|',
 * otherwise passes everything to SaveReading and closes with OK. RedoLayout places the controls
 * again after Load, on Resize and when the input panel changes, with separate branches for generic
 * Windows CE and for left-handed use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using TORLANOR.LargeButtonListBoxExtender;
using TORLANOR.RounderButtons.CF2;
using Microsoft.WindowsCE.Forms;
using InputPanel=Microsoft.WindowsCE.Forms.InputPanel;

namespace TORLANOR.ThermaPalm
{
    internal class SaveAReadingTwo : Form
    {
        private readonly IContainer components;
        private MainMenu mainMenu1;
        private MenuItem SavedReadingsMenuItem;
        private Label noteLabel;
        private MenuItem CancelMenuItem;
        private RounderButtons.CF2.RoundedButtons AlternateSaveMechanism;
        private PictureBox noteErrorIcon;
        private TextBox teBox;
        private InputPanel inputPanel1;
        private Label StoredReadingValueLabel;
        private Label StoredReadingNumber;
        private LargeListBox listOfNotes;

        /// <summary>
        /// Set once in the constructor and passed unchanged to SaveReading when Save is pressed.
        /// </summary>
        private readonly decimal _Reading;
        private readonly int noDP;
        private readonly Labels selectedLabel;

        protected override void Dispose( bool disposing)
        {
            if( disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Positions here suit a 240x268 client area. RedoLayout later overrides most of them from
        /// the real form size. The text box accepts at most 50 characters, and the note error icon
        /// starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SaveAReadingTwo));
            this.mainMenu1 = new MainMenu();
            this.SavedReadingsMenuItem = new MenuItem();
            this.CancelMenuItem = new MenuItem();
            this.noteLabel = new Label();
            this.AlternateSaveMechanism = new RounderButtons.CF2.RoundedButtons();
            this.noteErrorIcon = new PictureBox();
            this.teBox = new TextBox();
            this.inputPanel1 = new InputPanel();
            this.StoredReadingValueLabel = new Label();
            this.StoredReadingNumber = new Label();
            this.listOfNotes = new LargeListBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.SavedReadingsMenuItem);
            this.mainMenu1.MenuItems.Add(this.CancelMenuItem);
            // 
            // SavedReadingsMenuItem
            // 
            this.SavedReadingsMenuItem.Text = "Saved Readings";
            this.SavedReadingsMenuItem.Click += new EventHandler(SavedReadingsMenuItem_Click);
            // 
            // CancelMenuItem
            // 
            this.CancelMenuItem.Text = "Cancel";
            this.CancelMenuItem.Click += new EventHandler(CancelMenuItem_Click);
            // 
            // noteLabel
            // 
            this.noteLabel.Location =
                new System.Drawing.Point(5, 8);
            this.noteLabel.Name = "noteLabel";
            this.noteLabel.Size =
                new System.Drawing.Size(42, 16);
            this.noteLabel.Text = "Note:";
            this.noteLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // AlternateSaveMechanism
            // 
            this.AlternateSaveMechanism.BackColor = System.Drawing.Color.White;
            this.AlternateSaveMechanism.CurveRadius = 5;
            this.AlternateSaveMechanism.FakeADropDown = false;
            this.AlternateSaveMechanism.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Regular);
            this.AlternateSaveMechanism.Font2 = null;
            this.AlternateSaveMechanism.Location =
                new System.Drawing.Point(5, 207);
            this.AlternateSaveMechanism.Name = "AlternateSaveMechanism";
            this.AlternateSaveMechanism.Size =
                new System.Drawing.Size(88, 56);
            this.AlternateSaveMechanism.SoundsEnabled = false;
            this.AlternateSaveMechanism.TabIndex = 19;
            this.AlternateSaveMechanism.Text = "Save";
            this.AlternateSaveMechanism.Text2 = null;
            this.AlternateSaveMechanism.Click += new EventHandler(AlternateSaveMechanism_Click);
            // 
            // noteErrorIcon
            // 
            this.noteErrorIcon.Image = ((Image)(resources.GetObject("noteErrorIcon.Image")));
            this.noteErrorIcon.Location =
                new System.Drawing.Point(219, 7);
            this.noteErrorIcon.Name = "noteErrorIcon";
            this.noteErrorIcon.Size =
                new System.Drawing.Size(16, 16);
            this.noteErrorIcon.Visible = false;
            this.noteErrorIcon.Click += new EventHandler(noteErrorIcon_Click);
            // 
            // teBox
            // 
            this.teBox.Location =
                new System.Drawing.Point(47, 5);
            this.teBox.MaxLength = 50;
            this.teBox.Name = "teBox";
            this.teBox.Size =
                new System.Drawing.Size(172, 21);
            this.teBox.TabIndex = 22;
            // 
            // inputPanel1
            // 
            this.inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);
            // 
            // StoredReadingValueLabel
            // 
            this.StoredReadingValueLabel.Anchor = AnchorStyles.None;
            this.StoredReadingValueLabel.Font =
                new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Regular);
            this.StoredReadingValueLabel.Location =
                new System.Drawing.Point(97, 223);
            this.StoredReadingValueLabel.Name = "StoredReadingValueLabel";
            this.StoredReadingValueLabel.Size =
                new System.Drawing.Size(138, 40);
            this.StoredReadingValueLabel.Text = "22.2";
            this.StoredReadingValueLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // StoredReadingNumber
            // 
            this.StoredReadingNumber.Font =
                new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.StoredReadingNumber.Location =
                new System.Drawing.Point(97, 207);
            this.StoredReadingNumber.Name = "StoredReadingNumber";
            this.StoredReadingNumber.Size =
                new System.Drawing.Size(138, 16);
            this.StoredReadingNumber.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listOfNotes
            // 
            this.listOfNotes.AutoValidate = AutoValidate.EnablePreventFocusChange;
            this.listOfNotes.BackColor = System.Drawing.SystemColors.Window;
            this.listOfNotes.CodeIsChangingSelectedIndex = false;
            this.listOfNotes.ForeColor = System.Drawing.SystemColors.WindowText;
            this.listOfNotes.LeftHanded = true;
            this.listOfNotes.Location =
                new System.Drawing.Point(5, 28);
            this.listOfNotes.Name = "listOfNotes";
            this.listOfNotes.OKButtonVisible = false;
            this.listOfNotes.PlaySounds = false;
            this.listOfNotes.SelectedIndex = -1;
            this.listOfNotes.SelectedItem = null;
            this.listOfNotes.SingleClickSelect = false;
            this.listOfNotes.Size =
                new System.Drawing.Size(230, 176);
            this.listOfNotes.TabIndex = 35;
            this.listOfNotes.TopIndex = 0;
            this.listOfNotes.OKButtonClick += new EventHandler(listOfNotes_OKButtonClick);
            this.listOfNotes.SelectedIndexChanged += new EventHandler(listOfNotes_SelectedIndexChanged);
            // 
            // SaveAReadingTwo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.listOfNotes);
            this.Controls.Add(this.StoredReadingNumber);
            this.Controls.Add(this.StoredReadingValueLabel);
            this.Controls.Add(this.teBox);
            this.Controls.Add(this.noteErrorIcon);
            this.Controls.Add(this.AlternateSaveMechanism);
            this.Controls.Add(this.noteLabel);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "SaveAReadingTwo";
            this.Text = "Save Reading";
            this.Load += new EventHandler(SaveAReadingTwo_Load);
            this.Resize += new EventHandler(SaveAReadingTwo_Resize);
            this.KeyDown += new KeyEventHandler(SaveAReadingTwo_KeyDown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Throws on a null label before any controls are built. The value text is formatted for
        /// the probe type, and ItemFormatting colours it from the reading and the label. On generic
        /// Windows CE the form drops its minimise and maximise boxes, turns white and takes the
        /// full screen size.
        /// </summary>
        public SaveAReadingTwo(decimal Reading, int noDP, Labels selLabel, ProbeType pt)
        {
            if (selLabel == null)
                throw new ArgumentNullException("selLabel");
            this.InitializeComponent();
             _Reading = Reading;
            this.noDP = noDP;
            selectedLabel = selLabel;
            this.StoredReadingValueLabel.Text = ItemFormatting.FormatForDisplay(Reading, pt);
            ItemFormatting.ColourText(Reading, selectedLabel, StoredReadingValueLabel);

            
            listOfNotes.PlaySounds = Settings.PlaySounds;
            AlternateSaveMechanism.SoundsEnabled = Settings.PlaySounds;
            if (SystemInformation2.IsGenericWindowsCE)
            {
                MaximizeBox = false;
                MinimizeBox = false;
                this.BackColor = Color.White;
                this.listOfNotes.BackColor = Color.White;
                Size=new System.Drawing.Size(Screen.PrimaryScreen.Bounds.Width,Screen.PrimaryScreen.Bounds.Height);
            }
            
        }

        /// <summary>
        /// Setting DialogResult closes the modally shown form with Cancel, and nothing is stored.
        /// </summary>
        private void CancelMenuItem_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Blocks until the saved readings page is closed, disposes it, then repaints this form.
        /// </summary>
        private void SavedReadingsMenuItem_Click(object sender, EventArgs e)
        {
            SavedReadingsPage srp = new SavedReadingsPage();
            srp.ShowDialog();
            srp.Dispose();
            this.Invalidate();
            this.Refresh();
        }

        /// <summary>
        /// The displayed number is the stored-reading count plus one, the same rule SaveReading
        /// uses for the new OID. With 3 stored readings the label reads "Stored Reading #4" and the
        /// saved OID is 4.
        /// </summary>
        private void SaveAReadingTwo_Load(object sender, EventArgs e)
        {
            TPBPDictionary<SavedReading> myReadings = new TPBPDictionary<SavedReading>();
            StoredReadingNumber.Text = "Stored Reading #" + (myReadings.Count + 1);

            Notes rootnote = new Notes();
            List<Notes> SortList = new List<Notes>();
            TPBPDictionary<Notes> tpnote = new TPBPDictionary<Notes>();
            // With no stored notes the list stays empty, and this method does not call RedoLayout.
            if (tpnote.Count > 0)
            {
                foreach (Notes note in tpnote)
                    SortList.Add(note);

                // Order comes from the Notes type's own comparison.
                SortList.Sort();

                // "<blank>" sits at index 0 as the no-note choice, and the selection handler turns
                // it back into empty text.
                rootnote.Note = "<blank>";
                listOfNotes.Items.Insert(0,rootnote);

                foreach (Notes note in SortList)
                {
                    if (note != null)
                    {
                        // Every note equal to LastSavedNote is selected as it is added, so among
                        // duplicates the last one stays selected.
                        if (note.Note == Settings.LastSavedNote)
                            {
                                listOfNotes.CodeIsChangingSelectedIndex = true;
                                // Add returns the item it added, so IndexOf gives that item's
                                // index, which is what gets assigned. The flag is raised around
                                // the change so the handler treats it as code-driven and plays no
                                // click sound.
                                listOfNotes.SelectedIndex = listOfNotes.Items.IndexOf(listOfNotes.Items.Add(note));
                                listOfNotes.CodeIsChangingSelectedIndex = false;
                                teBox.Text = note.Note;
                            }
                            else
                                listOfNotes.Items.Add(note);
                    }
                }
                // When nothing matched, the blank entry is selected and the text box is cleared.
                if (listOfNotes.SelectedIndex == -1) 
                    {
                        listOfNotes.CodeIsChangingSelectedIndex = true;
                        listOfNotes.SelectedIndex = 0;
                        listOfNotes.CodeIsChangingSelectedIndex = false;
                        teBox.Text = "";
                    }
                RedoLayout();
            }
        }

        private static void labelErrorIcon_Click(object sender, EventArgs e)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");

            if (e == null)
                throw new ArgumentNullException("e");

            MessageBox.Show("You must select a label to save this reading against.", "No Label Selected",
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Tapping the error icon explains why the last Save was refused.
        /// </summary>
        private static void noteErrorIcon_Click(object sender, EventArgs e)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");

            if (e == null)
                throw new ArgumentNullException("e");

            MessageBox.Show("The Vertical line ('|') is not allowed in a note", "Invalid Note entered",
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        private void AlternateSaveMechanism_Click(object sender, EventArgs e)
        {
            // A '|' would split the saved line into extra fields: the error icon shows instead.
            bool invalidNote = teBox.Text.IndexOf('|') != -1;
            noteErrorIcon.Visible = invalidNote;
            if (invalidNote)
                return;
            // The record is stored before DialogResult closes the form, so an OK result follows a
            // completed save.
            SaveReading(_Reading, noDP, selectedLabel, teBox.Text);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// A click sound plays only when CodeIsChangingSelectedIndex is false, that is for
        /// user-driven changes. "&lt;blank&gt;" clears the text box; any other item copies its
        /// ToString into the box, which the user can still edit.
        /// </summary>
        private void listOfNotes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listOfNotes == null || listOfNotes.SelectedItem == null)
                return;

            if (listOfNotes.SelectedIndex != -1)
            {
                if (listOfNotes.PlaySounds && !(listOfNotes.CodeIsChangingSelectedIndex))
                    SoundPlayer.PlayButtonClick();
                if (listOfNotes.SelectedItem.ToString() == "<blank>")
                    teBox.Text = "";
                else
                    teBox.Text = listOfNotes.SelectedItem.ToString();
            }


        }

        /// <summary>
        /// Each top-level control gets EnsureAllTextShown, and then the layout is recomputed for
        /// the new size.
        /// </summary>
        private void SaveAReadingTwo_Resize(object sender, EventArgs e)
        {
            foreach (Control i in Controls)
                i.EnsureAllTextShown();
            RedoLayout();
        }

        /// <summary>
        /// The bottom row is placed first, because the list height depends on it. At Height 268 a
        /// 56-high button gets Top 268-56-5=207, and the list height is 207-26-5=176, matching the
        /// designer values. On generic Windows CE the screen working area is used instead, and the
        /// top row and the list move down by the menu height.
        /// </summary>
        private void RedoLayout()
        {
            AlternateSaveMechanism.Top = Height - AlternateSaveMechanism.Height - 5;
            if (SystemInformation2.IsGenericWindowsCE)
                AlternateSaveMechanism.Top = Screen.PrimaryScreen.WorkingArea.Height - AlternateSaveMechanism.Height -
                                             5 - global::System.Windows.Forms.SystemInformation.MenuHeight;

            listOfNotes.Height = AlternateSaveMechanism.Top - teBox.Bottom - 5;
            if (SystemInformation2.IsGenericWindowsCE)
            {
                listOfNotes.Top = 28 + global::System.Windows.Forms.SystemInformation.MenuHeight;
                listOfNotes.Height = AlternateSaveMechanism.Top - teBox.Bottom - 5 - global::System.Windows.Forms.SystemInformation.MenuHeight;
                teBox.Top = 5 + global::System.Windows.Forms.SystemInformation.MenuHeight;
                noteLabel.Top = 8 + global::System.Windows.Forms.SystemInformation.MenuHeight;
                noteErrorIcon.Top = 7 + global::System.Windows.Forms.SystemInformation.MenuHeight;
            }
            // The reading number sits level with the Save button, and the value label sits
            // directly below it.
            StoredReadingNumber.Top = AlternateSaveMechanism.Top;
            StoredReadingValueLabel.Top = StoredReadingNumber.Bottom;
            if (SystemInformation2.IsGenericWindowsCE)
            {
                // The text box leaves room for the icon plus 13 pixels, and the icon sits 3 pixels
                // to its right. At Width 240 the box becomes 240-47-16-13=164 wide, and the icon
                // moves to 47+164+3=214.
                teBox.Width = Screen.PrimaryScreen.WorkingArea.Width - teBox.Left - noteErrorIcon.Width - 13;
                noteErrorIcon.Left = teBox.Right + 3;
                listOfNotes.Width = Screen.PrimaryScreen.WorkingArea.Width - 10;
            }
            else
            {
                teBox.Width = Width - teBox.Left - noteErrorIcon.Width - 13;
                noteErrorIcon.Left = teBox.Right + 3;
                listOfNotes.Width = Width - 10;
            }
            // Left-handed mode swaps sides: Save goes to the right, the reading labels go to the
            // left, and the list is told to use its left-handed setting.
            if (!Settings.LeftHanded)
            {
                AlternateSaveMechanism.Left = 5;
                StoredReadingNumber.Left = Width - StoredReadingNumber.Width - 5;
                StoredReadingValueLabel.Left = Width - StoredReadingValueLabel.Width - 5;
                listOfNotes.LeftHanded = false;
            }
            else
            {
                AlternateSaveMechanism.Left = Width - AlternateSaveMechanism.Width - 5;
                StoredReadingNumber.Left = 5;
                StoredReadingValueLabel.Left = 5;
                listOfNotes.LeftHanded = true;
            }
        }

        /// <summary>
        /// Showing or hiding the input panel re-runs the layout from the current sizes.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
            RedoLayout();
        }

        /// <summary>
        /// Opens the reading store, builds a record with OID equal to the count plus one, and adds
        /// it through the ICollection interface. LastSavedLabel and LastSavedNote are updated so
        /// the next form preselects them. The label must be non-null because its OID is read. Both
        /// timestamps come from separate DateTime.Now calls.
        /// </summary>
        internal static void SaveReading(decimal reading, int decimalPlaces, Labels label, string note)
        {
            TPBPDictionary<SavedReading> myReadings = new TPBPDictionary<SavedReading>();
            SavedReading newReading = new SavedReading();
            newReading.CapturedInDP = decimalPlaces;
            newReading.Label=label.OID;
           newReading.OID = ((uint) (myReadings.Count + 1));
            Settings.LastSavedLabel = (int)newReading.Label;
            newReading.LastModified = DateTime.Now;
            newReading.Note = note;
            Settings.LastSavedNote = newReading.Note;
            newReading.ReadingInC = reading;
            newReading.ReadingOccurredAt = DateTime.Now;
            newReading.User = (uint)Settings.LoggedInUser;

            ((ICollection<SavedReading>)myReadings).Add(newReading);
        }

        /// <summary>
        /// The list's OK button returns focus to the text box with the caret after the last
        /// character.
        /// </summary>
        private void listOfNotes_OKButtonClick(object sender, EventArgs e)
            {
                teBox.Focus();
                teBox.SelectionStart = teBox.Text.Length;
            }

        /// <summary>
        /// KeyPreview is true, so these keys reach the form first. Up and Down move focus from the
        /// text box to the list; otherwise they step the selection within bounds with the flag
        /// raised, so no click sound plays. Left and Right return to the text box when an item is
        /// selected. Enter runs the same validation and save as the Save button.
        /// </summary>
        private void SaveAReadingTwo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                if (teBox.Focused)
                    listOfNotes.Focus();
                else
                    if (listOfNotes.SelectedIndex > 0)
                    {
                        listOfNotes.CodeIsChangingSelectedIndex = true;
                        listOfNotes.SelectedIndex = listOfNotes.SelectedIndex - 1;
                        listOfNotes.CodeIsChangingSelectedIndex = false;
                    }
            }
            if (e.KeyCode == Keys.Down)
            {
                if (teBox.Focused)
                    listOfNotes.Focus();
                else
                    if (listOfNotes.SelectedIndex < listOfNotes.Items.Count - 1)
                    {
                        listOfNotes.CodeIsChangingSelectedIndex = true;
                        listOfNotes.SelectedIndex = listOfNotes.SelectedIndex + 1;
                        listOfNotes.CodeIsChangingSelectedIndex = false;
                    }
            }
            if (e.KeyCode == Keys.Left)
            {
                if (listOfNotes.SelectedIndex != -1)
                    teBox.Focus();
            }
            if (e.KeyCode == Keys.Right)
            {
                if (listOfNotes.SelectedIndex != -1)
                    teBox.Focus();
            }
            if (e.KeyCode == Keys.Enter)
            {
                AlternateSaveMechanism_Click(sender, e);
            }
        }
    }
}
