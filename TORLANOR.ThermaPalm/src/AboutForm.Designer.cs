using System;
using System.Drawing;
using System.Windows.Forms;
namespace TORLANOR.ThermaPalm {
	partial class AboutForm {
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label CompanyNameLabel;
		private TORLANOR.RounderButtons.CF2.RoundedButtons roundedButtons1;
		private Label VersionLabel;
		private Label FaxLabel;
		private LinkLabel EmailLabel;
		private Label PhoneLabel;
		private Label AddressLabel;

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() {
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.CompanyNameLabel = new System.Windows.Forms.Label();
			this.roundedButtons1 = new TORLANOR.RounderButtons.CF2.RoundedButtons();
			this.VersionLabel = new System.Windows.Forms.Label();
			this.FaxLabel = new System.Windows.Forms.Label();
			this.EmailLabel = new System.Windows.Forms.LinkLabel();
			this.PhoneLabel = new System.Windows.Forms.Label();
			this.AddressLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((AnchorStyles)(AnchorStyles.Top));
			this.pictureBox1.Location = new System.Drawing.Point(96, 6);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(50, 50);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			// 
			// CompanyNameLabel
			// 
			this.CompanyNameLabel.Anchor = AnchorStyles.None;
			this.CompanyNameLabel.Location = new System.Drawing.Point(1, 108);
			this.CompanyNameLabel.Name = "CompanyNameLabel";
			this.CompanyNameLabel.Size = new System.Drawing.Size(234, 35);
			this.CompanyNameLabel.Text = "Example Vendor Co.";
			this.CompanyNameLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// roundedButtons1
			// 
			this.roundedButtons1.AdjustTextByFont = false;
			this.roundedButtons1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
			this.roundedButtons1.BackColor = System.Drawing.Color.White;
			this.roundedButtons1.CurveRadius = 5;
			this.roundedButtons1.FakeADropDown = false;
			this.roundedButtons1.Font2 = null;
			this.roundedButtons1.Location = new System.Drawing.Point(3, 269);
			this.roundedButtons1.Name = "roundedButtons1";
			this.roundedButtons1.Size = new System.Drawing.Size(234, 23);
			this.roundedButtons1.SoundsEnabled = false;
			this.roundedButtons1.TabIndex = 4;
			this.roundedButtons1.Text = "Back to Application";
			this.roundedButtons1.Text2 = null;
			this.roundedButtons1.Click += new System.EventHandler(this.roundedButtons1_Click);
			// 
			// VersionLabel
			// 
			this.VersionLabel.Anchor = AnchorStyles.None;
			this.VersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.VersionLabel.Location = new System.Drawing.Point(3, 59);
			this.VersionLabel.Name = "VersionLabel";
			this.VersionLabel.Size = new System.Drawing.Size(234, 19);
			this.VersionLabel.Text = "ThermaPalm™ vxx.xx.xx";
			this.VersionLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// FaxLabel
			// 
			this.FaxLabel.Anchor = AnchorStyles.None;
			this.FaxLabel.Location = new System.Drawing.Point(3, 212);
			this.FaxLabel.Name = "FaxLabel";
			this.FaxLabel.Size = new System.Drawing.Size(228, 18);
			this.FaxLabel.Text = "Fax:    +44 0000 000001";
			this.FaxLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// EmailLabel
			// 
			this.EmailLabel.Anchor = AnchorStyles.None;
			this.EmailLabel.Location = new System.Drawing.Point(7, 240);
			this.EmailLabel.Name = "EmailLabel";
			this.EmailLabel.Size = new System.Drawing.Size(220, 17);
			this.EmailLabel.TabIndex = 1;
			this.EmailLabel.Text = "Email: sales@vendor.example";
			this.EmailLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.EmailLabel.Click += new System.EventHandler(this.EmailLabel_Click);
			// 
			// PhoneLabel
			// 
			this.PhoneLabel.Anchor = AnchorStyles.None;
			this.PhoneLabel.Location = new System.Drawing.Point(7, 184);
			this.PhoneLabel.Name = "PhoneLabel";
			this.PhoneLabel.Size = new System.Drawing.Size(228, 16);
			this.PhoneLabel.Text = "Phone: +44 0000 000000";
			this.PhoneLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// AddressLabel
			// 
			this.AddressLabel.Anchor = AnchorStyles.None;
			this.AddressLabel.Location = new System.Drawing.Point(3, 143);
			this.AddressLabel.Name = "AddressLabel";
			this.AddressLabel.Size = new System.Drawing.Size(228, 31);
			this.AddressLabel.Text = "1 Sample Street, Sampletown,\rSample County, AB1 2CD";
			this.AddressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// AboutForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(240, 295);
			this.Controls.Add(this.FaxLabel);
			this.Controls.Add(this.EmailLabel);
			this.Controls.Add(this.PhoneLabel);
			this.Controls.Add(this.AddressLabel);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.roundedButtons1);
			this.Controls.Add(this.CompanyNameLabel);
			this.Controls.Add(this.VersionLabel);
			this.Name = "AboutForm";
			this.Text = "About ThermaPalm™";
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.Resize += new System.EventHandler(this.AboutForm_Resize);
			this.ResumeLayout(false);
		}
	}
}
