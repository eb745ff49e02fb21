/*
 * Dialog for editing a list of notes that the caller passes in and keeps. Adds and removes act on
 * that same List<Notes> in place and mark the owning InitialForm dirty through isDirty.
 * RefreshList always rebuilds the list box from that list in sorted order, using the Notes
 * IComparable ordering. A new note gets the next OID after the largest one in use. A short timer
 * moves focus to the entry box once the form is showing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm.BasicPlus
{
    [System.CLSCompliant(false)]
    public partial class SetupNotesForm : Form
    {
        InitialForm theForm;
        List<Notes> _notes;
        ToolTip helpTip;

        /// <summary>
        /// Forwards to the owning form's flag, so this dialog keeps no dirty state of its own.
        /// theForm must be non-null before any add or remove.
        /// </summary>
        internal bool isDirty
        {
            get { return theForm.isDirty; }
            set { theForm.isDirty = value; }
        }

        public SetupNotesForm(List<Notes> notes, InitialForm tf)
        {
            InitializeComponent();
            _notes = notes;
            theForm = tf;
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            RemoveSI.Enabled = (listBox1.SelectedIndex == -1 ? false : true);
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Add needs at least four characters. With MaxLength 50 set in the designer, accepted
            // names are 4 to 50 characters long.
            AddSI.Enabled = (textBox1.Text.Length > 3);
        }

        private void AddSI_Click(object sender, EventArgs e)
        {
            // One pass both rejects a duplicate name and finds the highest OID. The duplicate test
            // uses string.CompareTo, so equality is culture-sensitive. Example: OIDs 1, 4 and 2
            // give the new note OID 5, and an empty list gives OID 1.
            uint largestOID = 0;
            foreach (Notes existing in _notes)
            {
                if (textBox1.Text.CompareTo(existing.Note) == 0)
                {
                    MessageBox.Show("Unable to add note, as Note with the same name already exists", "Duplicate note",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (existing.OID > largestOID)
                    largestOID = existing.OID;
            }
            Notes Note = new Notes();

            Note.OID = largestOID + 1;
            // The Note setter throws ArgumentException for text containing '|', the separator used
            // by Serialize. The message is shown, and nothing is added or marked dirty.
            try
            {
                Note.Note = textBox1.Text;
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Invalid note", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Note.LastModified = System.DateTime.Now;
            isDirty = true;
            _notes.Add(Note);
            listBox1.Items.Add(Note);

            textBox1.Text = "";
            textBox1.Focus();
            // RefreshList clears and refills the list box in sorted order, so the new item ends up
            // in its sorted place.
            RefreshList();
        }

        private void RemoveSI_Click(object sender, EventArgs e)
        {
            // Also reached from the Delete key in listBox1_KeyDown, where no item may be selected.
            if (listBox1.SelectedIndex != -1)
            {
                isDirty = true;
                _notes.Remove((Notes)(listBox1.SelectedItem));
                listBox1.Items.Remove(listBox1.SelectedItem);
                RefreshList();
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = false;
            // Enter adds only when the Add button is enabled, so the same length rule applies.
            if (e.KeyChar == '\r' && AddSI.Enabled)
                AddSI_Click(sender, new EventArgs());
        }

        private void RefreshList()
        {
            // Sorting a copy leaves the caller's list in its own order while the list box shows
            // the sorted view.
            List<Notes> theNotes = new List<Notes>();
            listBox1.Items.Clear();
            foreach (Notes n in _notes)
                theNotes.Add(n);

            theNotes.Sort();
            foreach (Notes n in theNotes)
                listBox1.Items.Add(n);
        }

        private void SetupNotesForm_Load(object sender, EventArgs e)
        {
            RefreshList();
            textBox1.Focus();
            // Focus can fail during Load because the form is not yet visible. The timer's first
            // tick sets it again after the form is shown.
            SetFocusLabel.Enabled = true;
        }

        private void HelpRequestedHandler(object sender, HelpEventArgs hlpevent)
        {
            // The mouse position arrives in screen coordinates. Converting it to client
            // coordinates lets it be matched against the form's child controls.
            System.Drawing.Point pt = this.PointToClient(hlpevent.MousePos);
            Control c = this.GetChildAtPoint(pt);
            if (c != null)
            {
                if (toolTips.GetToolTip(c) != "")
                {
                    // Moves the balloon down by the title bar height so it appears near the
                    // pointer.
                    pt.Y = pt.Y + System.Windows.Forms.SystemInformation.CaptionHeight;
                    string tipstr = toolTips.GetToolTip(c);
                    // One balloon tooltip serves every request and goes with the form's components.
                    ToolTip theToolTip = helpTip ?? (helpTip = new ToolTip(components));
                    theToolTip.IsBalloon = true;
                    theToolTip.InitialDelay = 0;
                    theToolTip.ShowAlways = true;
                    theToolTip.UseFading = false;
                    theToolTip.UseAnimation = false;
                    // Shows the control's own tooltip text as a balloon for 3000 ms. Setting
                    // Handled to true stops further help processing.
                    theToolTip.Show(tipstr, this, pt, 3000);
                    theToolTip.Show(tipstr, this, pt, 3000);
                    hlpevent.Handled = true;
                }
                else
                {
                    // With no tooltip text, the event is left unhandled so default help processing
                    // continues.
                    hlpevent.Handled = false;
                }
            }
            else
            {
                hlpevent.Handled = false;
            }
        }

        private void CloseBtn_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a form shown with ShowDialog. Every change has already
            // been applied to the shared list, so Cancel discards nothing.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                RemoveSI_Click(sender, e);
        }

        private void SetFocusLabel_Tick(object sender, EventArgs e)
        {
            // Turned off on the first tick so focus is set only once.
            SetFocusLabel.Enabled = false;
            textBox1.Focus();
        }
    }
}
