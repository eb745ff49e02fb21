/*
 * Builds the startup screen: a logo, contact text, a version line and two rounded buttons, with
 * captions taken from the shared resource manager. The constructor runs the designer setup, then
 * replaces captions, loads the logo image and, on generic Windows CE, makes the form borderless
 * and screen-sized. Load fills the version text, lays the controls out through the Resize handler
 * and focuses Continue. Clicking the logo or contact label, Disclaimer or Continue, or pressing
 * Return, only sets DialogResult to No, Yes or Cancel, which closes a modally shown form and tells
 * the caller which was chosen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TORLANOR.RounderButtons.CF2;
using System.Resources;
using TORLANOR;
using TORLANOR.ThermaPalm;

namespace TORLANOR.ThermaPalm
{
    /// <summary>
    /// The intro form.
    /// 
    /// It shows the logo, the contact details, the version and two buttons.
    /// </summary>
    partial class IntroForm : Form
    {
        private Label ContactLabel;
        private TORLANOR.RounderButtons.CF2.RoundedButtons ContinueButton;
        private TORLANOR.RounderButtons.CF2.RoundedButtons DisclaimerButton;
        private PictureBox pictureBox2;
        private Label VersionLabel;
        /// <summary>
        /// Source of the caption strings the constructor and Load handler read by key.
        /// </summary>
        private readonly ResourceManager resources = Resources.resources;

        /// <summary>
        /// Create a new IntroForm
        /// </summary>
        public IntroForm()
        {
            // Must run first, because it creates the controls that the following lines give text,
            // sounds and images.
            InitializeComponent();
            this.ContactLabel.Text = resources.getString("CONTACT_DETAILS");
            this.VersionLabel.Text = resources.getString("APP_NAME");
            this.DisclaimerButton.Text = resources.getString("VIEW_DISCLAIMER");
            this.ContinueButton.Text = resources.getString("CONTINUE_TO_APP");
            this.Text = resources.getString("APP_NAME");
            // Replaces the SoundsEnabled = false set in InitializeComponent, so the user setting
            // wins.
            ContinueButton.SoundsEnabled = Settings.PlaySounds;
            DisclaimerButton.SoundsEnabled = Settings.PlaySounds;
			// The logo's click is wired here rather than in InitializeComponent, and it leads to
			// the same handler as the contact label.
			this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            ResourceManager picmanager = new ResourceManager("TORLANOR.ThermaPalm.logos", Assembly.GetExecutingAssembly());
            this.pictureBox2.Image = (Image)picmanager.GetObject("etilogo.bmp");
            if (TORLANOR.ThermaPalm.SystemInformation2.IsGenericWindowsCE)
            {
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                this.Size = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            }
        }

        /// <summary>
        /// show the application version number when the form loads.
        /// </summary>
        /// <param name="sender">The object that fired the event</param>
        /// <param name="e">The event arguments</param>
        private void IntroForm_Load(object sender, EventArgs e)
        {
            // Version.ToString(3) gives only major.minor.build, so the revision shows only as a
            // letter suffix: version 2.1.4 with revision 98 reads "v2.1.4b", followed by "/" and
            // the probes version number.
            this.VersionLabel.Text =  this.resources.getString( "APP_NAME") + " v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + BuildLettersForVersion() +
                "/" + TORLANOR.TORLANORProbes.VersionNumber;
            // Lays the controls out once on load, so they are placed before any later resize
            // happens.
            IntroForm_Resize(sender, e);
            ContinueButton.Focus();
        }

        /// <summary>
        /// Turns the assembly revision into a one-letter suffix when it is the character code of a
        /// letter from 'A' to 'z'. Revision 65 gives "A", while 0 or 91 ('[', not a letter) gives
        /// an empty string.
        /// </summary>
        public static string BuildLettersForVersion()
        {
            int rev = Assembly.GetExecutingAssembly().GetName().Version.Revision;
            if ((rev >= (int)'A') && (rev <= (int)'z') && char.IsLetter((char)rev))
            {
                string result = string.Empty;
                result += Convert.ToChar(rev);
                return result;
            }
            else
            {
                return string.Empty;
            }
        }

        private void Contact_Click(object sender, EventArgs e)
        {
            // Either check can fail through the logo and contact label handlers, which pass their
            // own arguments on unchanged.
            if (sender == null) { throw new ArgumentNullException("sender"); }
            if (e == null) { throw new ArgumentNullException("e"); }

            this.DialogResult = System.Windows.Forms.DialogResult.No;
        }

        private void DisclaimerButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Yes;
        }

        private void ContinueButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            this.Contact_Click(sender, e);
        }

        private void ContactLabel_Click(object sender, EventArgs e)
        {
            this.Contact_Click(sender, e);
        }

        private void IntroForm_Resize(object sender, EventArgs e)
        {
            foreach (Control item in this.Controls)
            {
                item.EnsureAllTextShown();
            }

            {
                // Starts from the whole form; the two device checks below narrow it, and the DT430
                // one runs last, so it wins if both hold.
                Rectangle mainRect = new Rectangle(0, 0, this.Width, this.Height);
                if (SystemInformation2.IsGenericWindowsCE)
                {
                    mainRect = new Rectangle(0, SystemInformation.MenuHeight, this.Width, this.Height - SystemInformation.MenuHeight);
                }
                if (SystemInformation2.IsDT430)
                {
                    mainRect = new Rectangle(10, 30, this.Width - 10, this.Height - 60);
                }
                // keep each button within half of the available width.
                if (this.DisclaimerButton.Width > (mainRect.Width / 2) - 10)
                {
                    // An available width of 240 caps each button at 110 pixels, leaving room for
                    // both in one row.
                    this.DisclaimerButton.Width = (mainRect.Width / 2) - 10;
                }
                if (this.ContinueButton.Width > (mainRect.Width / 2) - 10)
                {
                    this.ContinueButton.Width = (mainRect.Width / 2) - 10;
                }

                int width;
                if (pictureBox2.Image != null)
                {
                    // This width keeps the image's aspect ratio at the box's current height, so a
                    // 200x100 image in a 50-high box needs 100; the box is only widened, never
                    // narrowed.
                    width = (int) (((double) pictureBox2.Image.Width/(double) pictureBox2.Image.Height)*
                                   (double) this.pictureBox2.Height);
                    if (width > this.pictureBox2.Width)
                    {
                        this.pictureBox2.Width = width;
                    }
                }
                this.pictureBox2.Top = mainRect.Top;
                // Centred using only the available width, measured from x = 0.
                this.pictureBox2.Left = (mainRect.Width - this.pictureBox2.Width)/2;

                this.ContactLabel.Left = (mainRect.Width - this.ContactLabel.Width) / 2;
                this.ContactLabel.Top = this.pictureBox2.Bottom + 5;

                // Both buttons share one row, 5 pixels above the bottom of the available area.
                this.DisclaimerButton.Top = mainRect.Height - this.DisclaimerButton.Height - 5;
                this.ContinueButton.Top = this.DisclaimerButton.Top;
                // Left-handed mode puts Disclaimer on the left and Continue on the right;
                // otherwise the two swap sides.
                if (Settings.LeftHanded)
                {
                    this.ContinueButton.Left = mainRect.Width - this.ContinueButton.Width - 10;
                    this.DisclaimerButton.Left = 10;
                }
                else
                {
                    this.DisclaimerButton.Left = (mainRect.Width - this.DisclaimerButton.Width) - 10;
                    this.ContinueButton.Left = 10;
                }

                this.VersionLabel.Left = 0;
                // The version label spans the full available width and sits vertically centred.
                this.VersionLabel.Width = mainRect.Width;
                this.VersionLabel.Top = (mainRect.Height - this.VersionLabel.Height)/2;
            }
        }

        private void IntroForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see keys before the focused control; Return acts like
            // clicking Continue, and the arrow cases do nothing.
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Return:
                    this.ContinueButton_Click(sender, e);
                    break;
                case System.Windows.Forms.Keys.Left:
                    break;
                case System.Windows.Forms.Keys.Up:
                    break;
                case System.Windows.Forms.Keys.Right:
                    break;
                case System.Windows.Forms.Keys.Down:
                    break;
            }
        }

        /// <summary>
        /// Designer-style setup; the constructor later replaces the captions it applies, and the
        /// Resize handler replaces the positions.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResources = new System.ComponentModel.ComponentResourceManager(typeof(IntroForm));
            this.ContactLabel = new System.Windows.Forms.Label();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.DisclaimerButton = new TORLANOR.RounderButtons.CF2.RoundedButtons();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.ContinueButton = new TORLANOR.RounderButtons.CF2.RoundedButtons();
            this.SuspendLayout();
            // 
            // ContactLabel
            // 
            componentResources.ApplyResources(this.ContactLabel, "ContactLabel");
            this.ContactLabel.Name = "ContactLabel";
            this.ContactLabel.Click += new System.EventHandler(this.ContactLabel_Click);
            // 
            // VersionLabel
            // 
            componentResources.ApplyResources(this.VersionLabel, "VersionLabel");
            this.VersionLabel.Name = "VersionLabel";
            // 
            // DisclaimerButton
            // 
            this.DisclaimerButton.AdjustTextByFont = false;
            componentResources.ApplyResources(this.DisclaimerButton, "DisclaimerButton");
            this.DisclaimerButton.BackColor = System.Drawing.Color.White;
            this.DisclaimerButton.CurveRadius = 5;
            this.DisclaimerButton.FakeADropDown = false;
            this.DisclaimerButton.Font2 = null;
            this.DisclaimerButton.Name = "DisclaimerButton";
            this.DisclaimerButton.SoundsEnabled = false;
            this.DisclaimerButton.Text2 = null;
            this.DisclaimerButton.Click += new System.EventHandler(this.DisclaimerButton_Click);
            // 
            // pictureBox2
            // 
            componentResources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            // 
            // ContinueButton
            // 
            this.ContinueButton.AdjustTextByFont = false;
            this.ContinueButton.BackColor = System.Drawing.Color.White;
            this.ContinueButton.CurveRadius = 5;
            this.ContinueButton.FakeADropDown = false;
            this.ContinueButton.Font2 = null;
            componentResources.ApplyResources(this.ContinueButton, "ContinueButton");
            this.ContinueButton.Name = "ContinueButton";
            this.ContinueButton.SoundsEnabled = false;
            this.ContinueButton.Text2 = null;
            this.ContinueButton.Click += new System.EventHandler(this.ContinueButton_Click);
            // 
            // IntroForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            componentResources.ApplyResources(this, "$this");
            this.Controls.Add(this.ContinueButton);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.DisclaimerButton);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.ContactLabel);
            this.KeyPreview = true;
            this.Name = "IntroForm";
            this.Load += new System.EventHandler(this.IntroForm_Load);
            this.Resize += new System.EventHandler(this.IntroForm_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IntroForm_KeyDown);
            this.ResumeLayout(false);
        }
    }
}
