using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm.BasicPlus
{
    /// <summary>
    /// Edits the operator list in the way SetupNotesForm edits the notes.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class SetupOperatorsForm : Form
    {
        InitialForm theForm;
        List<Operators> _users;
        ToolTip helpTip;

        /// <summary>
        /// Forwards to the owning form, so any change made here marks that form's data as unsaved.
        /// </summary>
        internal bool isDirty
        {
            get { return theForm.isDirty; }
            set { theForm.isDirty = value; }
        }

        /// <summary>
        /// The list is the caller's own. Adds and removes change it in place.
        /// </summary>
        public SetupOperatorsForm(List<Operators> users, InitialForm tf)
        {
            InitializeComponent();
            _users = users;
            theForm = tf;
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            RemoveSI.Enabled = (listBox1.SelectedIndex == -1 ? false : true);
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            AddSI.Enabled = (textBox1.Text.Length > 0);
        }

        private void AddSI_Click(object sender, EventArgs e)
        {
            // The new OID is one above the highest in use, as for notes.
            uint largestOID = 0;
            foreach (Operators existing in _users)
            {
                if (textBox1.Text.CompareTo(existing.Username) == 0)
                {
                    MessageBox.Show("Unable to add operator, as an operator with the same name already exists", "Duplicate operator",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (existing.OID > largestOID)
                    largestOID = existing.OID;
            }
            Operators user = new Operators();
            try
            {
                user.Username = textBox1.Text;
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Invalid operator", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            user.OID = largestOID + 1;
            user.LastModified = System.DateTime.Now;
            isDirty = true;
            _users.Add(user);

            textBox1.Text = "";
            textBox1.Focus();
            RefreshList();
        }

        private void RemoveSI_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex != -1)
            {
                isDirty = true;
                _users.Remove((Operators)(listBox1.SelectedItem));
                RefreshList();
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = false;
            if (e.KeyChar == '\r' && AddSI.Enabled)
                AddSI_Click(sender, new EventArgs());
        }

        private void RefreshList()
        {
            // Sorts a copy, so the caller's list keeps its own order.
            List<Operators> theUsers = new List<Operators>(_users);
            listBox1.Items.Clear();
            theUsers.Sort();
            foreach (Operators u in theUsers)
                listBox1.Items.Add(u);
        }

        private void SetupOperatorsForm_Load(object sender, EventArgs e)
        {
            RefreshList();
            textBox1.Focus();
            // Focus set during Load comes before the form is visible; the timer sets it again.
            SetFocusLabel.Enabled = true;
        }

        private void HelpRequestedHandler(object sender, HelpEventArgs hlpevent)
        {
            System.Drawing.Point pt = this.PointToClient(hlpevent.MousePos);
            Control c = this.GetChildAtPoint(pt);
            if (c != null && toolTips.GetToolTip(c) != "")
            {
                pt.Y = pt.Y + System.Windows.Forms.SystemInformation.CaptionHeight;
                // One balloon tooltip serves every request and goes with the form's components.
                ToolTip theToolTip = helpTip ?? (helpTip = new ToolTip(components));
                theToolTip.IsBalloon = true;
                theToolTip.InitialDelay = 0;
                theToolTip.ShowAlways = true;
                theToolTip.UseFading = false;
                theToolTip.UseAnimation = false;
                theToolTip.Show(toolTips.GetToolTip(c), this, pt, 3000);
                hlpevent.Handled = true;
            }
            else
            {
                hlpevent.Handled = false;
            }
        }

        private void CloseBtn_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                RemoveSI_Click(sender, e);
        }

        private void SetFocusLabel_Tick(object sender, EventArgs e)
        {
            SetFocusLabel.Enabled = false;
            textBox1.Focus();
        }
    }
}
