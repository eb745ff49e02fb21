namespace TORLANOR.ThermaPalm
{
    partial class BluetoothSelection
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AutoScaleDimensions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "BluetoothSelection";
            this.Size = new System.Drawing.Size(639, 90);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.BigToggleSwitch_Paint);
            this.Click += new System.EventHandler(this.BigToggleSwitch_Click);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BigToggleSwitch_MouseMove);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
