/*
 * Draws a bar filled from the left by Value's share of the Minimum to Maximum range, green once
 * that share reaches a quarter and red below it. The range properties are plain auto-properties,
 * so setting them does not repaint; the new fill appears at the next Paint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm {
    public class ThresholdProgressBar : UserControl {
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // ThresholdProgressBar
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ThresholdProgressBar";
            this.Size = new Size(210, 50);
            this.Paint += new PaintEventHandler(this.ThresholdProgressBar_Paint);
            this.ResumeLayout(false);
        }

        #endregion


        public int Maximum { get; set; }

        public int Minimum { get; set; }

        public int Value { get; set; }

        /// <summary>
        /// The defaults give a range of 0 to 100, half filled.
        /// </summary>
        public ThresholdProgressBar() : base() {
            InitializeComponent();
            this.Maximum = 100;
            this.Minimum = 0;
            this.Value = 50;
        }

        private void ThresholdProgressBar_Paint(object sender, PaintEventArgs e) {

            // The threshold is a quarter of the range, counted from Minimum: with 0 to 100 and
            // Value 20, 20 is below 25, so the else branch paints 0.2 of the default 210-pixel
            // width, 42 pixels, in red.
            if (this.Value - this.Minimum >= (this.Maximum-this.Minimum) * .25) {
                double fraction = 1.0 * (this.Value - this.Minimum) / (this.Maximum-this.Minimum);
                // With range 0-100 and Value 50, fraction is 0.5 and the green width is 0.5 * Width,
                // half of the control.
                using (SolidBrush br = new SolidBrush(Color.Green))
                    e.Graphics.FillRectangle(br, 0, 0, (int)(fraction * Width), Height);
            } else {
                double fraction = 1.0 * (this.Value - this.Minimum) / (this.Maximum-this.Minimum);
                using (SolidBrush br = new SolidBrush(Color.Red))
                    e.Graphics.FillRectangle(br, 0, 0, (int)(fraction * Width), Height);
            }

        }

    }
}
