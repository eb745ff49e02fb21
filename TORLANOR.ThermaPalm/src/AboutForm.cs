/*
 * Shows an about screen filled from localized resource strings, in either a product mode or a
 * company-info mode chosen at construction. The constructor builds the controls, replaces the
 * designer texts and loads the logo from an embedded resource set. Load then writes the version
 * line and records the logo's starting width. Resize lays every control out again from the current
 * form size, stacking them in portrait and using two columns in landscape. The button closes the
 * form with an OK result, and the email link asks the shell to open a mailto address.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using TORLANOR.RounderButtons.CF2;

namespace TORLANOR.ThermaPalm {
	internal partial class AboutForm : Form {
		/// <summary>
		/// Set once in the constructor; it chooses the title, the button text and whether the
		/// version line is left blank.
		/// </summary>
		private readonly bool isCompanyInfo;
		/// <summary>
		/// Widest logo width seen so far; Resize only ever raises it, so the logo never narrows
		/// again once widened.
		/// </summary>
		private int LogoWidth;

		public AboutForm(bool isCompanyInfo) {
			this.isCompanyInfo = isCompanyInfo;
			// Must run before the lines below, which assign to controls it creates.
			InitializeComponent();

			roundedButtons1.SoundsEnabled = Settings.PlaySounds;
			ResourceManager rm = new ResourceManager("TORLANOR.ThermaPalm.logos", Assembly.GetExecutingAssembly());
			pictureBox1.Image = (Image)(rm.GetObject("etilogo.bmp"));

			this.CompanyNameLabel.Text = resources.getString("TORLANOR_COMPANY_NAME");
			this.AddressLabel.Text = resources.getString("TORLANOR_ADDRESS");
			this.PhoneLabel.Text = resources.getString("TORLANOR_PHONE");
			this.FaxLabel.Text = resources.getString("TORLANOR_FAX");
			this.EmailLabel.Text = resources.getString("TORLANOR_EMAIL");
			this.roundedButtons1.Text = resources.getString("BACK_TO_APP");
			this.VersionLabel.Text = resources.getString("APP_NAME");

			this.Text = resources.getString("ABOUT") + " " + resources.getString("APP_NAME");
			// Company mode puts the company name in the title and replaces the localized button
			// text with a fixed English one.
			if (isCompanyInfo) {
				this.Text = resources.getString("ABOUT") + " " + this.CompanyNameLabel.Text;
				this.roundedButtons1.Text = "Continue to Application";
			}


			// On generic Windows CE the form fills the whole primary screen and has no border.
			if (SystemInformation2.IsGenericWindowsCE) {
				this.Size = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);

				this.FormBorderStyle = FormBorderStyle.None;
			}

		}


		private void AboutForm_Load(object sender, EventArgs e) {
			if (isCompanyInfo) {
				VersionLabel.Text = "";
			}
			else {
				VersionLabel.Text = resources.getString("APP_NAME") + " v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + AboutForm.BuildLettersForVersion() + "/" + TORLANORProbes.VersionNumber;
			}

			LogoWidth = this.pictureBox1.Width;

			// Portrait gets a two-line-high company label and landscape a single line, though
			// Resize later sets the height to 35 in both cases.
			if (this.Height > this.Width) {
				CompanyNameLabel.Height = 35;
			}
			else {
				CompanyNameLabel.Height = 18;
			}
		}

		public static string BuildLettersForVersion() {

			int build = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision;

			// A revision of 65 becomes "A" and 97 becomes "a"; anything outside 65..123 adds
			// nothing.
			if (build >= 65 && build <= 123) // if the build is between A and z then show a letter
			{
				string letter = string.Empty;

				letter += System.Convert.ToChar(build);

				return letter;
			}
			else {
				return string.Empty;
			}
		}

		private void roundedButtons1_Click(object sender, EventArgs e) {
			// Setting DialogResult closes a form that was shown modally.
			this.DialogResult = DialogResult.OK;
		}


		private void AboutForm_Resize(object sender, EventArgs e) {
			foreach (Control c in this.Controls) {
				c.EnsureAllTextShown();
			}

			{
				// The layout area starts as the whole form; the platform checks below move its top
				// down past the menu and, on DT430, inset it further.
				Rectangle gClientRectangle = new Rectangle(0, 0, this.Width, this.Height);
				if (SystemInformation2.IsGenericWindowsCE == true)
					gClientRectangle = new Rectangle(0, SystemInformation.MenuHeight, this.Width, this.Height - SystemInformation.MenuHeight);

				if (SystemInformation2.IsDT430) {
					gClientRectangle = new Rectangle(10, 30 + SystemInformation.MenuHeight, this.Width - 10, this.Height - 60);
				}

				// Keeps the largest of the recorded width, the box width and the image width, so
				// the logo is centred by its real size.
				if (pictureBox1.Width > this.LogoWidth) {
					LogoWidth = pictureBox1.Width;
				}
				if (pictureBox1.Image != null && pictureBox1.Image.Width > LogoWidth) {
					LogoWidth = pictureBox1.Image.Width;
				}


				pictureBox1.Top = gClientRectangle.Top;
				if (this.LogoWidth > 0) {
					pictureBox1.Width = this.LogoWidth;
					pictureBox1.Left = gClientRectangle.Width / 2 - LogoWidth / 2;
					if (pictureBox1.Image != null)
						pictureBox1.Height = pictureBox1.Image.Height;
				}

				// A logo taller than half the layout area is scaled down with its aspect kept:
				// height 200 and width 100 in a 300-high area become 150 by 75.
				if (pictureBox1.Height > gClientRectangle.Height / 2) {
					var newHeight = gClientRectangle.Height / 2.0;
					pictureBox1.Width = (int)((newHeight / pictureBox1.Height) * pictureBox1.Width);
					pictureBox1.Height = (int)newHeight;
				}
				// The button sits 5 px above the layout height, which is measured from 0 rather
				// than from the area's top.
				roundedButtons1.Top = gClientRectangle.Height - 5 - roundedButtons1.Height;

				VersionLabel.Top = pictureBox1.Bottom + 5;
				VersionLabel.Left = 10;
				VersionLabel.Width = gClientRectangle.Width - 20;

				if (SystemInformation2.IsDT430) {
					VersionLabel.Height = 35;
				}
				if (SystemInformation2.IsAceeca) {
					VersionLabel.Height = 35;
				}

				CompanyNameLabel.Top = VersionLabel.Bottom + 5;
				CompanyNameLabel.Height = 35;

				if (gClientRectangle.Height > gClientRectangle.Width) {
					CompanyNameLabel.Left = 10;
					CompanyNameLabel.Width = gClientRectangle.Width - 20;

					AddressLabel.Left = 10;
					AddressLabel.Width = gClientRectangle.Width - 20;

					PhoneLabel.Left = 10;
					PhoneLabel.Width = gClientRectangle.Width - 20;

					FaxLabel.Left = 10;
					FaxLabel.Width = gClientRectangle.Width - 20;

					EmailLabel.Left = 10;
					EmailLabel.Width = gClientRectangle.Width - 20;

					roundedButtons1.Left = 10;
					roundedButtons1.Width = gClientRectangle.Width - 20;
					// The space between the version line and the button, minus the five label
					// heights, is split into gaps. With the version bottom at 80, the button top
					// at 270 and heights of 35, 31, 16, 18 and 17, this gives 190 - 117 = 73, so
					// each gap is 14.
					var freeSpace = (roundedButtons1.Top - VersionLabel.Bottom);
					freeSpace -= CompanyNameLabel.Height;
					freeSpace -= AddressLabel.Height;
					freeSpace -= PhoneLabel.Height;
					freeSpace -= FaxLabel.Height;
					freeSpace -= EmailLabel.Height;

					var fixedGap = (int)(freeSpace / 5.0);

					CompanyNameLabel.Top = VersionLabel.Bottom;
					AddressLabel.Top = CompanyNameLabel.Bottom + fixedGap;
					PhoneLabel.Top = AddressLabel.Bottom + fixedGap;
					FaxLabel.Top = PhoneLabel.Bottom + fixedGap;
					EmailLabel.Top = FaxLabel.Bottom + fixedGap;

					// If the gaps come out negative, the email label can reach the button; every
					// label then moves up so the email ends 2 px above it.
					if (EmailLabel.Bottom >= roundedButtons1.Top) {
						var overlap = (EmailLabel.Bottom - roundedButtons1.Top) + 2;

						EmailLabel.Top -= overlap;
						FaxLabel.Top -= overlap;
						PhoneLabel.Top -= overlap;
						AddressLabel.Top -= overlap;
						CompanyNameLabel.Top -= overlap;
					}
				}
				else {
					// Landscape puts company and address on the left half and phone and fax on the
					// right, with email under fax starting 10 px left of centre.
					CompanyNameLabel.Top = VersionLabel.Bottom;
					CompanyNameLabel.Left = 10;
					CompanyNameLabel.Width = (gClientRectangle.Width / 2) - 20;

					AddressLabel.Top = CompanyNameLabel.Bottom;
					AddressLabel.Left = 10;
					AddressLabel.Width = (gClientRectangle.Width / 2) - 20;


					PhoneLabel.Top = VersionLabel.Bottom;
					PhoneLabel.Left = gClientRectangle.Width / 2;
					PhoneLabel.Width = (gClientRectangle.Width / 2) - 10;

					FaxLabel.Top = PhoneLabel.Bottom;
					FaxLabel.Left = gClientRectangle.Width / 2;
					FaxLabel.Width = (gClientRectangle.Width / 2) - 10;


					EmailLabel.Top = FaxLabel.Bottom;
					EmailLabel.Left = (gClientRectangle.Width / 2) - 10;
					EmailLabel.Width = (gClientRectangle.Width / 2) + 10;

					roundedButtons1.Left = 10;
					roundedButtons1.Width = gClientRectangle.Width - 20;
				}

			}
		}

		private void EmailLabel_Click(object sender, EventArgs e) {
			try {
				string mail = "mailto:sales@vendor.example";
				// The mailto URI is passed to the shell as the file name, and the Process is
				// disposed once started.
				using (Process p = new Process()) {
					ProcessStartInfo info = new ProcessStartInfo(mail, "");
					p.StartInfo = info;
					p.Start();
				}
			}
			catch (System.ComponentModel.Win32Exception) {

				// Start throws Win32Exception when the system cannot launch anything for the URI,
				// so the user sees an error box instead.
				MessageBox.Show("The Operating System was unable to launch an email application. This is a limitation of your PDA.", "Email launch failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
		}

	}
}
