/*
 * Windows Forms demo form that places one RoundedButtons control, with corner size 5 and the
 * drop-down arrow on, above a ComboBox, and attaches a MainMenu.
 */
namespace TORLANOR.RounderButtons.CF2
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class RoundedButtonExample : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private RoundedButtons roundedButtons1;
        private ComboBox comboBox1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.roundedButtons1 = new RoundedButtons();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // roundedButtons1
            // 
            this.roundedButtons1.BackColor = System.Drawing.Color.White;
            this.roundedButtons1.CurveRadius = 5;
            this.roundedButtons1.FakeADropDown = true;
            this.roundedButtons1.Location = new System.Drawing.Point(23, 21);
            this.roundedButtons1.Name = "roundedButtons1";
            this.roundedButtons1.Size = new System.Drawing.Size(201, 168);
            this.roundedButtons1.TabIndex = 0;
            // 
            // comboBox1
            // 
            this.comboBox1.Location = new System.Drawing.Point(23, 243);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(201, 22);
            this.comboBox1.TabIndex = 1;
            // 
            // RoundedButtonExample
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.roundedButtons1);
            this.Menu = this.mainMenu1;
            this.Name = "RoundedButtonExample";
            this.Text = "RoundedButtonExample";
            this.ResumeLayout(false);

		}
		#endregion

		public RoundedButtonExample()
		{
			// Creates every child control and sets the 240 by 268 client size, so it must run
			// before the form is shown.
			InitializeComponent();
		}
	}
}
