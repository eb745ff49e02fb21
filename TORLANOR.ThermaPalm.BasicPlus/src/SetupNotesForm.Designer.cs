namespace TORLANOR.ThermaPalm.BasicPlus
{
    partial class SetupNotesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.RemoveSI = new System.Windows.Forms.Button();
            this.AddSI = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SetFocusLabel = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.ScrollAlwaysVisible = true;
            this.listBox1.Size = new System.Drawing.Size(340, 225);
            this.listBox1.TabIndex = 4;
            this.toolTips.SetToolTip(this.listBox1, "Shows the list of currently valid notes choices.");
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.listBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox1_KeyDown);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.CloseBtn);
            this.panel1.Controls.Add(this.RemoveSI);
            this.panel1.Controls.Add(this.AddSI);
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Location = new System.Drawing.Point(0, 229);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(340, 40);
            this.panel1.TabIndex = 5;
            // 
            // CloseBtn
            // 
            this.CloseBtn.Location = new System.Drawing.Point(288, 7);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(48, 23);
            this.CloseBtn.TabIndex = 3;
            this.CloseBtn.Text = "Close";
            this.CloseBtn.UseVisualStyleBackColor = true;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // RemoveSI
            // 
            this.RemoveSI.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.RemoveSI.Enabled = false;
            this.RemoveSI.Location = new System.Drawing.Point(227, 7);
            this.RemoveSI.Name = "RemoveSI";
            this.RemoveSI.Size = new System.Drawing.Size(55, 23);
            this.RemoveSI.TabIndex = 2;
            this.RemoveSI.Text = "Remove";
            this.toolTips.SetToolTip(this.RemoveSI, "Removes the currently selected note");
            this.RemoveSI.UseVisualStyleBackColor = true;
            this.RemoveSI.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.RemoveSI.Click += new System.EventHandler(this.RemoveSI_Click);
            // 
            // AddSI
            // 
            this.AddSI.Enabled = false;
            this.AddSI.Location = new System.Drawing.Point(182, 7);
            this.AddSI.Name = "AddSI";
            this.AddSI.Size = new System.Drawing.Size(39, 23);
            this.AddSI.TabIndex = 1;
            this.AddSI.Text = "Add";
            this.toolTips.SetToolTip(this.AddSI, "Adds a note");
            this.AddSI.UseVisualStyleBackColor = true;
            this.AddSI.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.AddSI.Click += new System.EventHandler(this.AddSI_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(13, 8);
            this.textBox1.MaxLength = 50;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(167, 20);
            this.textBox1.TabIndex = 0;
            this.toolTips.SetToolTip(this.textBox1, "Sets the name of the note to be added");
            this.textBox1.WordWrap = false;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            // 
            // SetFocusLabel
            // 
            this.SetFocusLabel.Tick += new System.EventHandler(this.SetFocusLabel_Tick);
            // 
            // SetupNotesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(340, 269);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupNotesForm";
            this.ShowIcon = false;
            this.Text = "Manage notes - ThermaPalm Basic+";
            this.Load += new System.EventHandler(this.SetupNotesForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button RemoveSI;
        private System.Windows.Forms.Button AddSI;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.Button CloseBtn;
        private System.Windows.Forms.Timer SetFocusLabel;
    }
}
