/*
 * Dialog for editing an instrument's log sample rate, sample mode and auto-off override. The owner
 * sets the internal fields SampleRate, OverrideAutoOff, SkipNotes and samptype before showing it.
 * Load copies those fields into the controls, and OKBtn_Click checks that the rate is between 1
 * and 60 before writing the controls back into the same fields. Closing the form before OK has
 * succeeded runs that check, and the close is cancelled if the rate is invalid. Resize lays the
 * controls out per orientation and device, and KeyDown lets the arrow keys move between the rate
 * box, the mode buttons and the checkbox.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TORLANOR.RounderButtons.CF2;
using System.IO;
using System.Reflection;

namespace TORLANOR.ThermaPalm
{
	/// <summary>
	/// Summary description for InstrumentSettingsForm.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class InstrumentSettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton ConstantRB;
		private System.Windows.Forms.RadioButton AcquireRB;
		private System.Windows.Forms.RadioButton StartStopRB;
		private System.Windows.Forms.RadioButton SkipNotesRB;
		private System.Windows.Forms.RadioButton SavedReadingsRB;

		/// <summary>
		/// Filled in Load in the order Constant, Acquire, StartStop, SavedReadings, SkipNotes, so
		/// that an index 0 to 4 in selectedRadioButton picks the matching button. KeyDown indexes
		/// it, so it is empty until Load has run.
		/// </summary>
		private readonly List<Control> radioButtons = new List<Control>();
		/// <summary>
		/// Index into radioButtons of the mode button that arrow keys return to and step from. It
		/// is kept in step by Load, the GotFocus handlers and the Left/Right keys.
		/// </summary>
		private int selectedRadioButton;

		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private System.Windows.Forms.CheckBox OAutoOffCB;
		private RoundedButtons OKBtn;
		/// <summary>
		/// Set when the last OKBtn_Click refused the rate; Closing then cancels the close.
		/// </summary>
		private bool OKBtn_Click_Abort = false;
		/// <summary>
		/// Set only after a valid OK, so Closing does not validate a second time.
		/// </summary>
		private bool OKBtn_Click_Done = false;
		/// <summary>
		/// Fields the owner fills in before showing the dialog and reads back after it closes.
		/// </summary>
		internal bool OverrideAutoOff;
		private RoundedButtons SampleRatePlus;
		private RoundedButtons SampleRateMinus;
		private System.Windows.Forms.Label SampleModeLabel;
		internal int SampleRate;
		private System.Windows.Forms.Label SampleRateLabel;
		private System.Windows.Forms.TextBox SampleRateTB;
		internal InstrumentForm.SampleType samptype;
		internal bool SkipNotes;
		private System.Windows.Forms.Label UnitsLabel;

		/// <summary>
		/// Replaces the designer texts with localized strings. On generic Windows CE it also sizes
		/// the form to the whole screen.
		/// </summary>
		public InstrumentSettingsForm()
		{
			InitializeComponent();

			OKBtn.Text = resources.getString( "OK" );
			SampleRateLabel.Text = resources.getString( "SAMPLE_RATE_PROMPT" );
			UnitsLabel.Text = resources.getString( "SECONDS" );
			SampleModeLabel.Text = resources.getString( "SAMPLE_MODE_PROMPT" );
			ConstantRB.Text = resources.getString( "CONSTANT" );
			AcquireRB.Text = resources.getString( "ACQUIRE" );
			SavedReadingsRB.Text = resources.getString( "SAVED_READINGS" );
			StartStopRB.Text = resources.getString( "START" ) + "/" + resources.getString( "STOP" );
			OAutoOffCB.Text = resources.getString( "OVERRIDE_AUTO_OFF" );
			SkipNotesRB.Text = resources.getString( "SKIP_NOTES" );

			menuItem1.Text = resources.getString( "HELP" );

			OKBtn.SoundsEnabled = Settings.PlaySounds;

			if( SystemInformation2.IsGenericWindowsCE )
			{
				this.BackColor = Color.White;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Size = new Size( Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height );
			}
		}

		/// <summary>
		/// Runs from the button, from Enter in KeyDown and from Closing. On a bad rate it leaves
		/// every output field unchanged and sets the abort flag. For example, "0", "75" or an empty
		/// box show the message, and "12" is accepted.
		/// </summary>
		private void OKBtn_Click( object sender, System.EventArgs e )
		{
			OKBtn_Click_Abort = false;

			int samplerate;

			if( !int.TryParse( SampleRateTB.Text, out samplerate ) || samplerate < 1 || samplerate > 60 )
			{
				MessageBox.Show( "Log Sample Rate must be between 1 and 60 seconds" );
				SampleRateTB.Focus();
				OKBtn_Click_Abort = true;
				return;
			}

			SampleRate = samplerate;

			OverrideAutoOff = OAutoOffCB.Checked;

			SkipNotes = SkipNotesRB.Checked;

			// The buttons are separate tests, so if none is checked samptype keeps the value it
			// had on entry.
			if( ConstantRB.Checked )
				samptype = InstrumentForm.SampleType.Constant;

			if( AcquireRB.Checked )
				samptype = InstrumentForm.SampleType.Acquire;

			if( StartStopRB.Checked )
				samptype = InstrumentForm.SampleType.StartStop;

			if( SavedReadingsRB.Checked )
				samptype = InstrumentForm.SampleType.SavedReadings;

			if( SkipNotesRB.Checked )
				samptype = InstrumentForm.SampleType.SkipNotes;

			OKBtn_Click_Done = true;

			// Setting DialogResult closes a modal dialog, which raises Closing; the Done flag
			// stops it from running this method again.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The text box is filled from SampleRate before the mode buttons are set, so the int.Parse
		/// calls below always receive digits.
		/// </summary>
		private void InstrumentSettingsForm_Load( object sender, System.EventArgs e )
		{
			this.Text = resources.getString( "INSTRUMENT_SETTINGS_TITLE" );

			SampleRateTB.Text = SampleRate.ToString();
			OAutoOffCB.Checked = OverrideAutoOff;
			// This is overwritten by the samptype blocks below whenever samptype matches one of
			// the five modes.
			SkipNotesRB.Checked = SkipNotes;

			if( (samptype == InstrumentForm.SampleType.Constant) )
			{
				ConstantRB.Checked = true;
				AcquireRB.Checked = false;
				StartStopRB.Checked = false;
				SavedReadingsRB.Checked = false;
				SkipNotesRB.Checked = false;
				selectedRadioButton = 0;
			}
			if( (samptype == InstrumentForm.SampleType.Acquire) )
			{
				ConstantRB.Checked = false;
				AcquireRB.Checked = true;
				StartStopRB.Checked = false;
				SavedReadingsRB.Checked = false;
				SkipNotesRB.Checked = false;
				selectedRadioButton = 1;
			}
			if( (samptype == InstrumentForm.SampleType.StartStop) )
			{
				ConstantRB.Checked = false;
				AcquireRB.Checked = false;
				StartStopRB.Checked = true;
				SavedReadingsRB.Checked = false;
				SkipNotesRB.Checked = false;
				selectedRadioButton = 2;
			}
			if( (samptype == InstrumentForm.SampleType.SavedReadings) )
			{
				ConstantRB.Checked = false;
				AcquireRB.Checked = false;
				StartStopRB.Checked = false;
				SavedReadingsRB.Checked = true;
				SkipNotesRB.Checked = false;
				selectedRadioButton = 3;
			}
			if( (samptype == InstrumentForm.SampleType.SkipNotes) )
			{
				ConstantRB.Checked = false;
				AcquireRB.Checked = false;
				StartStopRB.Checked = false;
				SavedReadingsRB.Checked = false;
				SkipNotesRB.Checked = true;
				selectedRadioButton = 4;
			}

			// The rate buttons start disabled at the ends of the range. For example, a SampleRate
			// of 60 disables Plus and 1 disables Minus.
			if( int.Parse( SampleRateTB.Text ) >= 60 )
				SampleRatePlus.Enabled = false;
			if( int.Parse( SampleRateTB.Text ) <= 1 )
				SampleRateMinus.Enabled = false;

			radioButtons.Add( ConstantRB );
			radioButtons.Add( AcquireRB );
			radioButtons.Add( StartStopRB );
			radioButtons.Add( SavedReadingsRB );
			radioButtons.Add( SkipNotesRB );

			SampleRateTB.Focus();
		}

		/// <summary>
		/// Opens the InstrumentSettingsHelp topic of help.html in the directory of the running
		/// assembly. The HelpRequested handler below does the same.
		/// </summary>
		private void menuItem1_Click( object sender, System.EventArgs e )
		{
			var helpPath = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().GetName().CodeBase ), "help.html" );
			TORLANOR.Help2.ShowHelp( this, helpPath, "InstrumentSettingsHelp" );
		}

		private void InstrumentSettingsForm_HelpRequested( object sender, System.Windows.Forms.HelpEventArgs hlpevent )
		{
			var helpPath = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().GetName().CodeBase ), "help.html" );
			TORLANOR.Help2.ShowHelp( this, helpPath, "InstrumentSettingsHelp" );
		}

		/// <summary>
		/// Builds R, the usable area, then places the rate row at its top, the mode buttons and
		/// checkbox below it, and OK at its bottom. When more than one device flag is set, the
		/// later assignment of R wins.
		/// </summary>
		private void InstrumentSettingsForm_Resize( object sender, EventArgs e )
		{
			foreach( Control C in Controls )
			{
				C.EnsureAllTextShown();
			}
			Rectangle R = new Rectangle( 0, 0, this.Width, this.Height );
			if( SystemInformation2.IsGenericWindowsCE )
				R = new Rectangle( 0, SystemInformation.MenuHeight, this.Width, this.Height - SystemInformation.MenuHeight );

			if( SystemInformation2.IsDT430 )
				R = new Rectangle( 10, 30 + SystemInformation.MenuHeight, this.Width - 10, Screen.PrimaryScreen.WorkingArea.Bottom - 90 - SystemInformation.MenuHeight );

			if( SystemInformation2.IsAceeca )
			{
				R = new Rectangle( 0, SystemInformation.MenuHeight, this.Width - 10, Screen.PrimaryScreen.WorkingArea.Bottom - SystemInformation.MenuHeight );
			}

			if( SystemInformation2.IsGenericWindowsCE )
			{
				SampleRateLabel.Width = 100;
			}

			SampleRateTB.Top = R.Top + 5;
			SampleRatePlus.Top = R.Top + 5;
			SampleRateMinus.Top = R.Top + 5;
			UnitsLabel.Top = R.Top + 5;
			SampleRateLabel.Top = R.Top + 5;

			// Portrait puts everything in one column. Landscape puts SavedReadings, SkipNotes and
			// the checkbox in a right-hand column level with Constant, Acquire and StartStop.
			if( R.Height > R.Width )
			{
				SavedReadingsRB.Left = ConstantRB.Left;
				SavedReadingsRB.Top = StartStopRB.Bottom + 5;
				SkipNotesRB.Left = SavedReadingsRB.Left;
				SkipNotesRB.Top = SavedReadingsRB.Bottom + 5;
				OAutoOffCB.Left = SkipNotesRB.Left;
				OAutoOffCB.Top = SkipNotesRB.Bottom + 5;

				ConstantRB.Width = R.Width - ConstantRB.Left;
				AcquireRB.Width = R.Width - AcquireRB.Left;
				StartStopRB.Width = R.Width - StartStopRB.Left;
				SavedReadingsRB.Width = R.Width - SavedReadingsRB.Left;
				SkipNotesRB.Width = R.Width - SkipNotesRB.Left;
				OAutoOffCB.Width = R.Width - OAutoOffCB.Left;
			}
			else
			{
				ConstantRB.Width = R.Width / 2 - 10;
				AcquireRB.Width = R.Width / 2 - 10;
				StartStopRB.Width = R.Width / 2 - 10;
				SavedReadingsRB.Width = R.Width / 2 - 10;
				SkipNotesRB.Width = R.Width / 2 - 10;
				OAutoOffCB.Width = R.Width / 2 - 10;

				SavedReadingsRB.Left = R.Width / 2;
				SavedReadingsRB.Top = ConstantRB.Top;
				SkipNotesRB.Left = SavedReadingsRB.Left;
				SkipNotesRB.Top = AcquireRB.Top;
				OAutoOffCB.Left = SkipNotesRB.Left;
				OAutoOffCB.Top = StartStopRB.Top;
			}
			{
				// The rows are stacked from the label down. For example, with R.Top 0 the label
				// spans 5 to 21, the mode label starts at 23, ConstantRB at 41, AcquireRB at 68
				// and StartStopRB at 95 (heights 16 and 25).
				const uint spacing = 2;

				SampleModeLabel.Top = SampleRateLabel.Bottom + ( int )spacing;
				ConstantRB.Top = SampleModeLabel.Bottom + ( int )spacing;
				AcquireRB.Top = ConstantRB.Bottom + ( int )spacing;
				StartStopRB.Top = AcquireRB.Bottom + ( int )spacing;

				if( R.Height > R.Width )
				{
					SavedReadingsRB.Top = StartStopRB.Bottom + ( int )spacing;
				}
				else
				{
					SavedReadingsRB.Top = ConstantRB.Top;
				}

				// In landscape, SavedReadingsRB shares ConstantRB's top, so this places
				// SkipNotesRB on AcquireRB's row, matching the two-column layout above.
				SkipNotesRB.Top = SavedReadingsRB.Bottom + ( int )spacing;
				OAutoOffCB.Top = SkipNotesRB.Bottom + ( int )spacing;
				OKBtn.Top = R.Bottom - OKBtn.Height - 5;

				SampleRateTB.Left = SampleRateLabel.Right + ( int )spacing;
				SampleRatePlus.Left = SampleRateTB.Right + 1;
				SampleRateMinus.Left = SampleRatePlus.Right + 1;
				UnitsLabel.Left = SampleRateMinus.Right + ( int )spacing;

				if( Settings.LeftHanded )
				{
					// OK goes on the right for left-handed users and on the left otherwise.
					OKBtn.Left = this.Width - OKBtn.Width - 5;
				}
				else
				{
					OKBtn.Left = 5;
				}

				// If OK at its current height would overlap the checkbox, it is shrunk to fill the
				// gap below the checkbox, then placed at the bottom again.
				if( OKBtn.Top <= OAutoOffCB.Bottom )
				{
					OKBtn.Height = R.Height - OAutoOffCB.Bottom - 5;
				}

				OKBtn.Top = R.Bottom - OKBtn.Height - 5;

				if( SystemInformation2.IsAceeca )
				{
					OKBtn.Top = OAutoOffCB.Bottom + 5;
					OKBtn.Height = R.Height - OAutoOffCB.Bottom - 10;
				}
			}
		}

		/// <summary>
		/// Any close that happens before a valid OK runs the same validation, so closing the form
		/// by other means also stores the values.
		/// </summary>
		private void InstrumentSettingsForm_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			if( !OKBtn_Click_Done)
			{
				OKBtn_Click( sender, new EventArgs() );
			}

			if( OKBtn_Click_Abort )
				e.Cancel = true;
		}

		private void SampleRatePlus_Click( object sender, System.EventArgs e )
		{
			// A box left empty, holding a non-digit or already typed to 60 or more is not changed; OK
			// refuses what is out of range.
			int rate;
			if( SampleRatePlus.Enabled && int.TryParse( SampleRateTB.Text, out rate ) && rate < 60 )
			{
				SampleRateTB.Text = ( rate + 1 ).ToString();
				if( !SampleRateMinus.Enabled )
					SampleRateMinus.Enabled = true;
				// For example, stepping from 59 to 60 disables Plus. The Enabled test above
				// matters because KeyDown calls this handler directly even while the button is
				// disabled.
				if( rate + 1 >= 60 )
					SampleRatePlus.Enabled = false;
			}
		}

		/// <summary>
		/// Mirrors SampleRatePlus_Click. A box that is empty, not a number or already at 1 or below
		/// is left unchanged.
		/// </summary>
		private void SampleRateMinus_Click( object sender, System.EventArgs e )
		{
			int rate;
			if( SampleRateMinus.Enabled && int.TryParse( SampleRateTB.Text, out rate ) && rate > 1 )
			{
				SampleRateTB.Text = ( rate - 1 ).ToString();
				if( !SampleRatePlus.Enabled )
					SampleRatePlus.Enabled = true;
				// For example, stepping from 2 to 1 disables Minus.
				if( rate - 1 <= 1 )
					SampleRateMinus.Enabled = false;
			}
		}

		/// <summary>
		/// Creates the controls with their default positions and texts and hooks up all event
		/// handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.SampleRateLabel = new System.Windows.Forms.Label();
			this.UnitsLabel = new System.Windows.Forms.Label();
			this.SampleModeLabel = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.OAutoOffCB = new System.Windows.Forms.CheckBox();
			this.StartStopRB = new System.Windows.Forms.RadioButton();
			this.SavedReadingsRB = new System.Windows.Forms.RadioButton();
			this.AcquireRB = new System.Windows.Forms.RadioButton();
			this.ConstantRB = new System.Windows.Forms.RadioButton();
			this.SkipNotesRB = new System.Windows.Forms.RadioButton();
			this.OKBtn = new TORLANOR.RounderButtons.CF2.RoundedButtons();
			this.SampleRateTB = new System.Windows.Forms.TextBox();
			this.SampleRatePlus = new TORLANOR.RounderButtons.CF2.RoundedButtons();
			this.SampleRateMinus = new TORLANOR.RounderButtons.CF2.RoundedButtons();
			this.SuspendLayout();
			//
			// SampleRateLabel
			//
			this.SampleRateLabel.Location = new System.Drawing.Point( 11, 9 );
			this.SampleRateLabel.Name = "SampleRateLabel";
			this.SampleRateLabel.Size = new System.Drawing.Size( 74, 16 );
			this.SampleRateLabel.Text = "Sample Rate:";
			//
			// UnitsLabel
			//
			this.UnitsLabel.Location = new System.Drawing.Point( 158, 9 );
			this.UnitsLabel.Name = "UnitsLabel";
			this.UnitsLabel.Size = new System.Drawing.Size( 74, 16 );
			this.UnitsLabel.Text = "seconds";
			//
			// SampleModeLabel
			//
			this.SampleModeLabel.Location = new System.Drawing.Point( 10, 30 );
			this.SampleModeLabel.Name = "SampleModeLabel";
			this.SampleModeLabel.Size = new System.Drawing.Size( 90, 16 );
			this.SampleModeLabel.Text = "Sample Mode:";
			//
			// mainMenu1
			//
			this.mainMenu1.MenuItems.Add( this.menuItem1 );
			//
			// menuItem1
			//
			this.menuItem1.Text = "";
			this.menuItem1.Click += new System.EventHandler( this.menuItem1_Click );
			//
			// OAutoOffCB
			//
			this.OAutoOffCB.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.OAutoOffCB.Location = new System.Drawing.Point( 10, 175 );
			this.OAutoOffCB.Name = "OAutoOffCB";
			this.OAutoOffCB.Size = new System.Drawing.Size( 198, 25 );
			this.OAutoOffCB.TabIndex = 6;
			this.OAutoOffCB.TabStop = false;
			//
			// StartStopRB
			//
			this.StartStopRB.Location = new System.Drawing.Point( 10, 100 );
			this.StartStopRB.Name = "StartStopRB";
			this.StartStopRB.Size = new System.Drawing.Size( 198, 25 );
			this.StartStopRB.TabIndex = 3;
			this.StartStopRB.Text = "Start/Stop";
			this.StartStopRB.GotFocus += new System.EventHandler(this.StartStopRB_GotFocus);
			//
			// SavedReadingsRB
			//
			this.SavedReadingsRB.Location = new System.Drawing.Point( 10, 125 );
			this.SavedReadingsRB.Name = "SavedReadingsRB";
			this.SavedReadingsRB.Size = new System.Drawing.Size( 198, 25 );
			this.SavedReadingsRB.TabIndex = 4;
			this.SavedReadingsRB.Text = "Saved Readings";
			this.SavedReadingsRB.GotFocus += new System.EventHandler(this.SavedReadingsRB_GotFocus);
			//
			// AcquireRB
			//
			this.AcquireRB.Location = new System.Drawing.Point( 10, 75 );
			this.AcquireRB.Name = "AcquireRB";
			this.AcquireRB.Size = new System.Drawing.Size( 198, 25 );
			this.AcquireRB.TabIndex = 2;
			this.AcquireRB.Text = "Acquire";
			this.AcquireRB.GotFocus += new System.EventHandler(this.AcquireRB_GotFocus);
			//
			// ConstantRB
			//
			this.ConstantRB.Location = new System.Drawing.Point( 10, 50 );
			this.ConstantRB.Name = "ConstantRB";
			this.ConstantRB.Size = new System.Drawing.Size( 198, 25 );
			this.ConstantRB.TabIndex = 1;
			this.ConstantRB.Text = "Hold";
			this.ConstantRB.GotFocus += new System.EventHandler(this.ConstantRB_GotFocus);
			//
			// SkipNotesRB
			//
			this.SkipNotesRB.Location = new System.Drawing.Point( 10, 150 );
			this.SkipNotesRB.Name = "SkipNotesRB";
			this.SkipNotesRB.Size = new System.Drawing.Size( 198, 25 );
			this.SkipNotesRB.TabIndex = 5;
			this.SkipNotesRB.Text = "Saved Readings Skip Notes";
			this.SkipNotesRB.GotFocus += new System.EventHandler(this.SkipNotesRB_GotFocus);
			//
			// OKBtn
			//
			this.OKBtn.AdjustTextByFont = false;
			this.OKBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.OKBtn.BackColor = System.Drawing.Color.White;
			this.OKBtn.CurveRadius = 5;
			this.OKBtn.FakeADropDown = false;
			this.OKBtn.Font2 = null;
			this.OKBtn.Location = new System.Drawing.Point( 144, 209 );
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size( 88, 56 );
			this.OKBtn.SoundsEnabled = false;
			this.OKBtn.TabIndex = 9;
			this.OKBtn.TabStop = false;
			this.OKBtn.Text2 = null;
			this.OKBtn.Click += new System.EventHandler( this.OKBtn_Click );
			//
			// SampleRateTB
			//
			this.SampleRateTB.Location = new System.Drawing.Point( 87, 6 );
			this.SampleRateTB.MaxLength = 2;
			this.SampleRateTB.Name = "SampleRateTB";
			this.SampleRateTB.Size = new System.Drawing.Size( 26, 21 );
			this.SampleRateTB.TabIndex = 0;
			//
			// SampleRatePlus
			//
			this.SampleRatePlus.AdjustTextByFont = false;
			this.SampleRatePlus.BackColor = System.Drawing.Color.White;
			this.SampleRatePlus.CurveRadius = 5;
			this.SampleRatePlus.FakeADropDown = false;
			this.SampleRatePlus.Font = new System.Drawing.Font( "Tahoma", 10F, System.Drawing.FontStyle.Bold );
			this.SampleRatePlus.Font2 = null;
			this.SampleRatePlus.Location = new System.Drawing.Point( 114, 6 );
			this.SampleRatePlus.Name = "SampleRatePlus";
			this.SampleRatePlus.Size = new System.Drawing.Size( 21, 21 );
			this.SampleRatePlus.SoundsEnabled = true;
			this.SampleRatePlus.TabIndex = 7;
			this.SampleRatePlus.TabStop = false;
			this.SampleRatePlus.Text = "+";
			this.SampleRatePlus.Text2 = null;
			this.SampleRatePlus.Click += new System.EventHandler( this.SampleRatePlus_Click );
			//
			// SampleRateMinus
			//
			this.SampleRateMinus.AdjustTextByFont = false;
			this.SampleRateMinus.BackColor = System.Drawing.Color.White;
			this.SampleRateMinus.CurveRadius = 5;
			this.SampleRateMinus.FakeADropDown = false;
			this.SampleRateMinus.Font = new System.Drawing.Font( "Tahoma", 10F, System.Drawing.FontStyle.Bold );
			this.SampleRateMinus.Font2 = null;
			this.SampleRateMinus.Location = new System.Drawing.Point( 136, 6 );
			this.SampleRateMinus.Name = "SampleRateMinus";
			this.SampleRateMinus.Size = new System.Drawing.Size( 21, 21 );
			this.SampleRateMinus.SoundsEnabled = true;
			this.SampleRateMinus.TabIndex = 8;
			this.SampleRateMinus.TabStop = false;
			this.SampleRateMinus.Text = "-";
			this.SampleRateMinus.Text2 = null;
			this.SampleRateMinus.Click += new System.EventHandler( this.SampleRateMinus_Click );
			//
			// InstrumentSettingsForm
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 240, 268 );
			this.Controls.Add( this.SkipNotesRB );
			this.Controls.Add( this.SavedReadingsRB );
			this.Controls.Add( this.StartStopRB );
			this.Controls.Add( this.AcquireRB );
			this.Controls.Add( this.ConstantRB );
			this.Controls.Add( this.OAutoOffCB );
			this.Controls.Add( this.SampleRateMinus );
			this.Controls.Add( this.SampleRatePlus );
			this.Controls.Add( this.SampleRateTB );
			this.Controls.Add( this.OKBtn );
			this.Controls.Add( this.UnitsLabel );
			this.Controls.Add( this.SampleRateLabel );
			this.Controls.Add( this.SampleModeLabel );
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "InstrumentSettingsForm";
			this.Load += new System.EventHandler( this.InstrumentSettingsForm_Load );
			this.Closing += new System.ComponentModel.CancelEventHandler( this.InstrumentSettingsForm_Closing );
			this.Resize += new System.EventHandler( this.InstrumentSettingsForm_Resize );
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.InstrumentSettingsForm_HelpRequested );
			this.KeyDown += new System.Windows.Forms.KeyEventHandler( this.InstrumentSettingsForm_KeyDown );
			this.ResumeLayout( false );

		}

		/// <summary>
		/// Only direct children of the form are searched, and the first focused one decides. Up and
		/// Down cycle focus through text box, mode buttons and checkbox. Left and Right step the
		/// rate, move among the modes or toggle the checkbox. A match by type name means a focused
		/// rounded button still marks the key handled without acting.
		/// </summary>
		private void InstrumentSettingsForm_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			if( e.KeyCode == Keys.Up )
			{
				foreach( Control C in Controls )
				{
					if( C.Focused )
					{
						if( C.GetType().Name == "TextBox" )
						{
							OAutoOffCB.Focus();
						}

						if( C.GetType().Name == "RadioButton" )
						{
							SampleRateTB.Focus();
						}

						if( C.GetType().Name == "CheckBox" )
						{
							// Returns focus to the last mode button reached rather than always the
							// first.
							radioButtons[selectedRadioButton].Focus();
						}

						e.Handled = true;
						break;
					}
				}
			}

			if( e.KeyCode == Keys.Down )
			{
				foreach( Control C in Controls )
				{
					if( C.Focused )
					{
						if( C.GetType().Name == "TextBox" )
						{
							radioButtons[selectedRadioButton].Focus();
						}

						if( C.GetType().Name == "RadioButton" )
						{
							OAutoOffCB.Focus();
						}

						if( C.GetType().Name == "CheckBox" )
						{
							SampleRateTB.Focus();
						}

						e.Handled = true;
						break;
					}
				}
			}

			if( e.KeyCode == Keys.Left )
			{
				foreach( Control C in Controls )
				{
					if( C.Focused )
					{
						if( C.GetType().Name == "TextBox" )
						{
							SampleRateMinus_Click( sender, e );
						}

						if( C.GetType().Name == "RadioButton" )
						{
							// For the first RB (ConstantRB), wrap to the last one.
							if( selectedRadioButton == 0 )
								selectedRadioButton = 4;
							else
								selectedRadioButton--;
							radioButtons[selectedRadioButton].Focus();
						}

						if( C.GetType().Name == "CheckBox" )
						{
							// Left and Right both toggle the checkbox.
							CheckBox cb = C as CheckBox;
							if( cb != null )
							{
								if( cb.Checked )
									cb.Checked = false;
								else
									cb.Checked = true;
							}
						}

						e.Handled = true;
						break;
					}
				}
			}

			if( e.KeyCode == Keys.Right )
			{
				foreach( Control C in Controls )
				{
					if( C.Focused )
					{
						if( C.GetType().Name == "TextBox" )
						{
							SampleRatePlus_Click( sender, e );
						}

						if( C.GetType().Name == "RadioButton" )
						{
							// For the last RB (SkipNotesRB), wrap to the first one.
							if( selectedRadioButton == 4 )
								selectedRadioButton = 0;
							else
								selectedRadioButton++;
							radioButtons[selectedRadioButton].Focus();
						}

						if( C.GetType().Name == "CheckBox" )
						{
							CheckBox cb = C as CheckBox;
							if( cb != null )
							{
								cb.Checked = !cb.Checked;
							}
						}

						e.Handled = true;
						break;
					}
				}
			}

			// Enter is not marked handled; it runs the same validation and accept path as the OK
			// button.
			if( e.KeyCode == Keys.Enter )
			{
				OKBtn_Click(sender, e);
			}
		}

		/// <summary>
		/// These five handlers keep selectedRadioButton matched to a mode button that gets focus by
		/// tap or by the keys, using the same indices as radioButtons.
		/// </summary>
		private void ConstantRB_GotFocus( object sender, EventArgs e )
		{
			selectedRadioButton = 0;
		}

		private void AcquireRB_GotFocus( object sender, EventArgs e )
		{
			selectedRadioButton = 1;
		}

		private void StartStopRB_GotFocus( object sender, EventArgs e )
		{
			selectedRadioButton = 2;
		}

		private void SavedReadingsRB_GotFocus( object sender, EventArgs e )
		{
			selectedRadioButton = 3;
		}

		private void SkipNotesRB_GotFocus( object sender, EventArgs e )
		{
			selectedRadioButton = 4;
		}
	}
}
