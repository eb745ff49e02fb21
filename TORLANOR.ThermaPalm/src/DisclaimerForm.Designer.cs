using System;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm
{
    partial class DisclaimerForm
    {
        private TORLANOR.RounderButtons.CF2.RoundedButtons AcceptBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBox1;
        private TORLANOR.RounderButtons.CF2.RoundedButtons NotAcceptBtn;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.AcceptBtn = new TORLANOR.RounderButtons.CF2.RoundedButtons();
            this.NotAcceptBtn = new TORLANOR.RounderButtons.CF2.RoundedButtons();

            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 28);
            this.label1.Text = "Disclaimer:";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(16, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(192, 166);
            this.label2.Text = "TORLANOR Ltd. cannot accept responsibility for any consequential loss resulting from fa" + "ilure of this instrument.";
            // 
            // checkBox1
            // 
            this.checkBox1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.checkBox1.Location = new System.Drawing.Point(3, 193);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(212, 29);
            this.checkBox1.TabIndex = 2;
            this.checkBox1.Text = "Do not show this next time.";
            // 
            // AcceptBtn
            // 
            this.AcceptBtn.AdjustTextByFont = false;
            this.AcceptBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.AcceptBtn.BackColor = System.Drawing.Color.White;
            this.AcceptBtn.CurveRadius = 5;
            this.AcceptBtn.FakeADropDown = false;
            this.AcceptBtn.Font2 = null;
            this.AcceptBtn.Location = new System.Drawing.Point(7, 231);
            this.AcceptBtn.Name = "AcceptBtn";
            this.AcceptBtn.Size = new System.Drawing.Size(100, 56);
            this.AcceptBtn.SoundsEnabled = false;
            this.AcceptBtn.TabIndex = 1;
            this.AcceptBtn.Text = "I Accept";
            this.AcceptBtn.Text2 = null;
            this.AcceptBtn.Click += new System.EventHandler(this.AcceptBtn_Click_1);
            // 
            // NotAcceptBtn
            // 
            this.NotAcceptBtn.AdjustTextByFont = false;
            this.NotAcceptBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.NotAcceptBtn.BackColor = System.Drawing.Color.White;
            this.NotAcceptBtn.CurveRadius = 5;
            this.NotAcceptBtn.FakeADropDown = false;
            this.NotAcceptBtn.Font2 = null;
            this.NotAcceptBtn.Location = new System.Drawing.Point(128, 231);
            this.NotAcceptBtn.Name = "NotAcceptBtn";
            this.NotAcceptBtn.Size = new System.Drawing.Size(100, 56);
            this.NotAcceptBtn.SoundsEnabled = false;
            this.NotAcceptBtn.TabIndex = 0;
            this.NotAcceptBtn.Text = "I do not Accept";
            this.NotAcceptBtn.Text2 = null;
            this.NotAcceptBtn.Click += new System.EventHandler(this.NotAcceptBtn_Click_1);
            // 
            // DisclaimerForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(242, 292);
            this.Controls.Add(this.NotAcceptBtn);
            this.Controls.Add(this.AcceptBtn);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.KeyPreview = true;
            this.Name = "DisclaimerForm";
            this.Text = "Disclaimer";
            this.Load += new System.EventHandler(this.DisclaimerForm_Load);
            this.Resize += new System.EventHandler(this.DisclaimerForm_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DisclaimerForm_KeyDown);
            this.ResumeLayout(false);
        }

        #endregion

        private void DisclaimerForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Left:
                    break;
                case System.Windows.Forms.Keys.Up:
                    break;
                case System.Windows.Forms.Keys.Right:
                    break;
                case System.Windows.Forms.Keys.Down:
                    break;
                case System.Windows.Forms.Keys.Enter:
                    this.AcceptBtn_Click_1(sender, e);
                    break;
            }
        }
    }
}
