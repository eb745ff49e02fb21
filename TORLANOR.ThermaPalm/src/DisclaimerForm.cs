/*
 * Shows a localized disclaimer dialog whose answer comes back to the caller through DialogResult.
 * The constructor loads the texts and sound settings, and on generic Windows CE it makes the form
 * fill the screen with no border. Load copies doNotShowChecked into the checkbox and runs the
 * resize layout once. Accept returns OK or Yes depending on the checkbox, and pressing Enter does
 * the same; decline returns No.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TORLANOR.ThermaPalm
{
    /// <summary>
    /// Disclaimer Form, asks the user to accept or decline the disclaimer.
    /// </summary>
    internal partial class DisclaimerForm : Form
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DisclaimerForm()
        {
            this.InitializeComponent();

            this.AcceptBtn.SoundsEnabled = Settings.PlaySounds;
            this.NotAcceptBtn.SoundsEnabled = Settings.PlaySounds;

            this.label2.Text = Resources.resources.getString("TORLANOR_DISCLAIMER");
            this.label1.Text = Resources.resources.getString("DISCLAIMER_PROMPT");
            this.checkBox1.Text = Resources.resources.getString("NEXT_TIME_DO_NOT_SHOW");
            this.AcceptBtn.Text = Resources.resources.getString("I_ACCEPT");
            this.NotAcceptBtn.Text = Resources.resources.getString("I_DO_NOT_ACCEPT");
            this.Text = Resources.resources.getString("DISCLAIMER_TITLE");

            // Full screen with no border, so the resize layout below takes its button row from the
            // screen's working area.
            if (SystemInformation2.IsGenericWindowsCE == true)
            {
                //fullsize it
                this.Size = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
                this.FormBorderStyle =   FormBorderStyle.None;
            }
        }



        private void DisclaimerForm_Load(object sender, EventArgs e)
        {
            // doNotShowChecked must be set before the form loads, or the checkbox starts unchecked.
            this.checkBox1.Checked = doNotShowChecked;
            
            // Places the controls once before the first show, then gives Accept the focus so Enter
            // and the default focus both mean accept.
            this.DisclaimerForm_Resize(sender, e);
            this.AcceptBtn.Focus();

        }

        private void DisclaimerForm_Resize(object sender, EventArgs e)
        {
            foreach (Control c in this.Controls)
                c.EnsureAllTextShown();

            // Buttons sit 5 px above the form's bottom edge; for example, Height 292 and button
            // height 56 give Top 231.
            this.AcceptBtn.Top = this.NotAcceptBtn.Top = this.Height - 5  - this.AcceptBtn.Height;
            if (SystemInformation2.IsGenericWindowsCE == true)
            {
                this.AcceptBtn.Top = this.NotAcceptBtn.Top = Screen.PrimaryScreen.WorkingArea.Height - 5 - this.AcceptBtn.Height;
            }

            // Each button is half the width less 15 px, truncated; for example, Width 242 gives
            // 106.
            this.AcceptBtn.Width = (int)((double)this.Width / 2.0 - 10.0 - 5.0);
            this.NotAcceptBtn.Width = this.AcceptBtn.Width;

            // Left-handed mode swaps the sides, putting Accept on the right.
            if (Settings.LeftHanded == true)
            {
                this.NotAcceptBtn.Left = 10;
                this.AcceptBtn.Left = this.Width - 10 - this.NotAcceptBtn.Width;
            }
            else
            {
                this.AcceptBtn.Left = 10;
                this.NotAcceptBtn.Left = this.Width - 10 - this.AcceptBtn.Width;
            }

            this.checkBox1.Left = 10; 
            this.checkBox1.Width = this.Width - 20;
            this.checkBox1.Top = this.AcceptBtn.Top - this.checkBox1.Height - 10;

            // label2 starts one label1 height below label1 and stretches down to 10 px above the
            // checkbox.
            this.label2.Top = this.label1.Bottom + this.label1.Height;
            this.label2.Width = this.Width - 20;
            this.label2.Height = this.checkBox1.Top - this.label2.Top - 10;
        }



        /// <summary>
        /// OK versus Yes tells the caller whether to stop showing the disclaimer; setting
        /// DialogResult closes a modal form.
        /// </summary>
        private void AcceptBtn_Click_1(object sender, EventArgs e)
        {
            if (this.checkBox1.Checked == true)
                this.DialogResult = DialogResult.OK;
            else
                this.DialogResult = DialogResult.Yes;
        }

        private void NotAcceptBtn_Click_1(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;
            this.Close();
        }

        /// <summary>
        /// Read only in Load; any later change to the checkbox reaches the caller only through
        /// DialogResult.
        /// </summary>
        internal bool doNotShowChecked;

    }
}
