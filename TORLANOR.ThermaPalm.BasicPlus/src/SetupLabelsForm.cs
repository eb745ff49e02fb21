/*
 * Keeps the caller's list of labels, each with a low and high limit, in step with a sorted list
 * box. Adding checks that the name is unique and that both limits parse in the display units,
 * converts them to °C, and gives the label the next OID. Both add and remove mark the owning form
 * dirty and rebuild the box from a sorted copy. The box shows each label's limits converted back
 * into the display units, and focus returns to the name box after load and after each add.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm.BasicPlus
{
    /// <summary>
    /// Edits the label list in the way SetupNotesForm edits the notes. Limits are typed and shown
    /// in the display units and kept in °C, because readings are compared in °C against them.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class SetupLabelsForm : Form
    {
        InitialForm theForm;
        List<Labels> _labels;
        ToolTip helpTip;
        string _units;

        /// <summary>
        /// Forwards to the owning form, so any change made here marks that form's data as unsaved.
        /// </summary>
        internal bool isDirty
        {
            get { return theForm.isDirty; }
            set { theForm.isDirty = value; }
        }

        /// <summary>
        /// The list is the caller's own. Adds and removes change it in place. displayUnits is
        /// "°C", "°F" or "K"; anything else is taken as °C.
        /// </summary>
        public SetupLabelsForm(List<Labels> labels, string displayUnits, InitialForm tf)
        {
            InitializeComponent();
            _labels = labels;
            _units = displayUnits;
            theForm = tf;
            // Any other unit string leaves UnitsLabel unchanged, and ToC and FromC then pass
            // values through as they are.
            if (_units == "°F" || _units == "K")
                UnitsLabel.Text = _units;
        }

        /// <summary>
        /// Display units to °C. For example, 212 °F gives (212 - 32) * 5 / 9 = 100, and 300 K gives
        /// 26.85. Decimal division can round, so 33 °F is stored as 0.5555555555555555555555555556.
        /// </summary>
        private decimal ToC(decimal value)
        {
            if (_units == "°F")
                return (value - 32) * 5 / 9;
            if (_units == "K")
                return value - 273.15M;
            return value;
        }

        /// <summary>
        /// The inverse of ToC. For example, 100 °C gives 100 * 9 / 5 + 32 = 212 °F.
        /// </summary>
        private decimal FromC(decimal value)
        {
            if (_units == "°F")
                return value * 9 / 5 + 32;
            if (_units == "K")
                return value + 273.15M;
            return value;
        }

        private void listBox1_Format(object sender, ListControlConvertEventArgs e)
        {
            Labels l = (Labels)e.ListItem;
            // The "0.###" format shows at most three decimals, which hides any rounding left by
            // the round trip through °C.
            e.Value = l.Label + "  (" + FromC(l.LowLimit).ToString("0.###", CultureInfo.CurrentCulture) + " to "
                + FromC(l.HighLimit).ToString("0.###", CultureInfo.CurrentCulture) + " " + UnitsLabel.Text + ")";
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            RemoveSI.Enabled = (listBox1.SelectedIndex == -1 ? false : true);
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Any non-empty name enables Add. The notes form needs at least four characters.
            AddSI.Enabled = (textBox1.Text.Length > 0);
        }

        private void AddSI_Click(object sender, EventArgs e)
        {
            // The new OID is one above the highest in use, as for notes.
            uint largestOID = 0;
            foreach (Labels existing in _labels)
            {
                // The comparison is case-sensitive, as for notes.
                if (textBox1.Text.CompareTo(existing.Label) == 0)
                {
                    MessageBox.Show("Unable to add label, as a label with the same name already exists", "Duplicate label",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (existing.OID > largestOID)
                    largestOID = existing.OID;
            }
            decimal high, low;
            // Both limits are parsed in the current culture. Because of the || operator, the low
            // box is not parsed once the high box fails.
            if (!Decimal.TryParse(HighBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out high)
                || !Decimal.TryParse(LowBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out low))
            {
                MessageBox.Show("Enter the high and low limits as numbers in " + UnitsLabel.Text, "Invalid limits",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Equal limits are allowed. Each conversion keeps the order of values, so a check made
            // in display units still holds in °C.
            if (high < low)
            {
                MessageBox.Show("The high limit can't be below the low limit", "Invalid limits",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Labels label = new Labels();
            // If setting the name throws ArgumentException, its message is shown and the list is
            // left unchanged.
            try
            {
                label.Label = textBox1.Text;
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Invalid label", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            label.OID = largestOID + 1;
            label.HighLimit = ToC(high);
            label.LowLimit = ToC(low);
            label.LastModified = System.DateTime.Now;
            // The owner is marked dirty before the label joins the list.
            isDirty = true;
            _labels.Add(label);

            textBox1.Text = "";
            HighBox.Text = "";
            LowBox.Text = "";
            textBox1.Focus();
            RefreshList();
        }

        private void RemoveSI_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex != -1)
            {
                isDirty = true;
                // The selected item is removed from the caller's list. RefreshList then rebuilds
                // the box without it.
                _labels.Remove((Labels)(listBox1.SelectedItem));
                RefreshList();
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = false;
            // Handled stays false, so the key still reaches the text box. Enter adds only when Add
            // is enabled.
            if (e.KeyChar == '\r' && AddSI.Enabled)
                AddSI_Click(sender, new EventArgs());
        }

        private void RefreshList()
        {
            // Sorts a copy, so the caller's list keeps its own order.
            List<Labels> theLabels = new List<Labels>(_labels);
            listBox1.Items.Clear();
            // The sort uses the default comparer of Labels.
            theLabels.Sort();
            foreach (Labels l in theLabels)
                listBox1.Items.Add(l);
        }

        private void SetupLabelsForm_Load(object sender, EventArgs e)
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
            // A control with no tooltip text leaves Handled false, so the help request is not
            // served here.
            if (c != null && toolTips.GetToolTip(c) != "")
            {
                // The point is moved down by the caption height.
                pt.Y = pt.Y + System.Windows.Forms.SystemInformation.CaptionHeight;
                // One balloon tooltip serves every request and goes with the form's components.
                ToolTip theToolTip = helpTip ?? (helpTip = new ToolTip(components));
                theToolTip.IsBalloon = true;
                theToolTip.InitialDelay = 0;
                theToolTip.ShowAlways = true;
                theToolTip.UseFading = false;
                theToolTip.UseAnimation = false;
                // The balloon stays up for 3000 ms.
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
            // Cancel closes the dialog, but adds and removes have already changed the caller's
            // list.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key removes the selected label, the same as the Remove button.
            if (e.KeyCode == Keys.Delete)
                RemoveSI_Click(sender, e);
        }

        private void SetFocusLabel_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so it fires only once.
            SetFocusLabel.Enabled = false;
            textBox1.Focus();
        }
    }
}
