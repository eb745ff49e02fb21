/*
 * A modal reminder whose result comes only from the OK button or the window's close box. The OK
 * handler turns the check box state into the dialog result, so the caller reads one value and
 * never touches the check box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm.BasicPlus.Sync
{
    /// <summary>
    /// Asks the user to close ThermaPalm on the handheld before its data is replaced. Closing with
    /// "Do not show this again" ticked gives DialogResult.Retry, which the caller stores so the
    /// reminder is not shown again; otherwise the result is OK.
    /// </summary>
    public class NeedToKillProcess : Form
    {
        private Label message;
        private CheckBox dontShowAgain;
        private Button okButton;

        public NeedToKillProcess()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.message = new Label();
            this.dontShowAgain = new CheckBox();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // message
            // 
            this.message.Location = new Point(12, 12);
            this.message.Name = "message";
            this.message.Size = new Size(360, 60);
            this.message.Text = "Please close ThermaPalm on the handheld before synchronising: its labels, operators, notes " +
                "and settings are about to be replaced, and its saved readings exported. Press OK when it is closed.";
            // 
            // dontShowAgain
            // 
            this.dontShowAgain.Location = new Point(12, 80);
            this.dontShowAgain.Name = "dontShowAgain";
            this.dontShowAgain.Size = new Size(260, 24);
            this.dontShowAgain.Text = "Do not show this again";
            // 
            // okButton
            // 
            this.okButton.Location = new Point(297, 80);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // NeedToKillProcess
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new Size(384, 116);
            this.Controls.Add(this.message);
            this.Controls.Add(this.dontShowAgain);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NeedToKillProcess";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Close ThermaPalm on the handheld";
            this.ResumeLayout(false);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, so this line both ends the dialog
            // and reports the tick.
            this.DialogResult = dontShowAgain.Checked ? DialogResult.Retry : DialogResult.OK;
        }
    }
}
