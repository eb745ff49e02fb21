/*
 * Shows a formatted reading and lets the user pick the stored label to save it under. On load the
 * list is filled from a TPBPDictionary of labels, null entries are dropped, the rest are sorted,
 * and the label whose OID equals Settings.LastSavedLabel is preselected. RedoLayout places the
 * button and reading text by handedness and platform, sizes the list to the free space, and shows
 * the scroll extension only when the items overflow. Next, the button or Enter stores
 * SelectedLabel, warns when the reading is outside the label's limits, and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using TORLANOR.LargeButtonListBoxExtender;
using TORLANOR.RounderButtons.CF2;

namespace TORLANOR.ThermaPalm
{
	/// <summary>
	/// Modal dialog: choose the label a reading is stored under. On OK, SelectedLabel holds the
	/// chosen label; on Cancel it stays null.
	/// </summary>
	class SaveAReading : Form
	{
		#region Declarations
		/// <summary>
		/// Kept only for the limit check in nextMI_Click.
		/// </summary>
		readonly decimal _Reading;

		public Labels SelectedLabel;

		private IContainer components;
		private MainMenu mainMenu1;

		private Label label3;
		private MenuItem CancelMenuItem;
		ListBox listOfLabels;
		private PictureBox labelErrorIcon;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private MenuItem nextMI;
		private RoundedButtons ActionBtn1;
		private ListBoxExtension theExtension;
		private Label SavedReadingLabel;

		/// <summary>
		/// This class hides the P/Invoke declarations away from users of this form.
		/// </summary>
		private class NativeMethods
		{
			internal const int LB_GETITEMHEIGHT = 0x1A1; // 417: Retrieves the height of items in a list box.

			/// <summary>
			/// The P/Invoke signature: System.Runtime.InteropServices.DllImportAttribute("coredll.dll"). 
			/// </summary>
			[DllImport("coredll.dll", EntryPoint = "SendMessage")]
			public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

			private NativeMethods()
			{
			}
		}

		#endregion
        
		/// <summary>
		/// InitializeComponent must run first, because SavedReadingLabel is created there before
		/// its text is set.
		/// </summary>
		public SaveAReading(decimal Reading, int noDP, ProbeType pt)
		{
			InitializeComponent();

			this._Reading = Reading;
			this.SavedReadingLabel.Text = ItemFormatting.FormatForDisplay(Reading,pt);

			if (SystemInformation2.IsGenericWindowsCE)
			{
				this.BackColor = System.Drawing.Color.White;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
			}
		}

		private void CancelMenuItem_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void SaveAReading_Load(object sender, EventArgs e)
		{
			// The font is rebuilt at Settings.UIFontSize, keeping its name and style, before
			// RedoLayout measures the item height.
			listOfLabels.Font = new Font(listOfLabels.Font.Name, Settings.UIFontSize, listOfLabels.Font.Style);

			listOfLabels.Items.Clear();
			List<Labels> theSortedList = new List<Labels>();
			TPBPDictionary<Labels> labels = new TPBPDictionary<Labels>();
			foreach (Labels lab in labels)
			{
				// An entry synced without a value ("Default" or empty) is read as null: no label.
				if (lab != null)
					theSortedList.Add(lab);
			}
			// List.Sort uses the default comparer, so Labels must be comparable or the sort
			// throws.
			theSortedList.Sort();
			foreach (Labels lab in theSortedList)
			{
				if (lab.OID == Settings.LastSavedLabel)
				{
					// Items.Add returns the new index, so the matching label is selected as it is
					// added; if several match, the last one stays selected. The selection fires
					// SelectedIndexChanged, which enables Next.
					listOfLabels.SelectedIndex = listOfLabels.Items.Add(lab);
				}
				else
				{
					listOfLabels.Items.Add(lab);
				}
			}
			RedoLayout();
		}
		private void labelErrorIcon_Click(object sender, EventArgs e)
		{
			MessageBox.Show("You must select a label to save this reading against.", "No Label Selected", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}
		private static void noteErrorIcon_Click(object sender, EventArgs e)
		{
			if (sender == null)
			{
				throw new ArgumentNullException("sender");
			}
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			MessageBox.Show("The Vertical line ('|') is not allowed in a note", "Invalid Note entered", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}

		private void inputPanel1_EnabledChanged(object sender, EventArgs e)
		{
			RedoLayout();
		}
		/// <summary>
		/// Called on load, on resize and when the input panel changes state.
		/// </summary>
		void RedoLayout()
		{
			theExtension.fitToLeft = !Settings.LeftHanded;
			if (!Settings.LeftHanded)
			{
				ActionBtn1.Left = 5;
				// Right-handed: the reading text sits 3 px from the right edge. On generic CE the
				// screen working area is used, with a floor 5 px right of the button. Example:
				// width 240 and label width 97 give left 140; the button's right edge of 93 sets a
				// floor of 98, so 140 stands and the width becomes 240-140-5 = 95.
				SavedReadingLabel.Left = this.Width - SavedReadingLabel.Width - 3;
				if(SystemInformation2.IsGenericWindowsCE)
				{
					SavedReadingLabel.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - SavedReadingLabel.Width - 3;
					if (SavedReadingLabel.Left < ActionBtn1.Right + 5)
					{
						SavedReadingLabel.Left = ActionBtn1.Right + 5;
					}
					SavedReadingLabel.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - SavedReadingLabel.Left - 5;
				}
			}
			else
			{
				ActionBtn1.Left = this.Width - ActionBtn1.Width - 5;
				SavedReadingLabel.Left = 3;
			}
			ActionBtn1.Top = this.Height - ActionBtn1.Height - 5;
			SavedReadingLabel.Top = this.Height - SavedReadingLabel.Height - 5;
			if(SystemInformation2.IsGenericWindowsCE)
			{
				SavedReadingLabel.Height = ActionBtn1.Height;
				// On generic CE the bottom is measured from the working area less the menu height,
				// with a 5 px margin.
				ActionBtn1.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - ActionBtn1.Height - 5 - System.Windows.Forms.SystemInformation.MenuHeight;
				SavedReadingLabel.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - SavedReadingLabel.Height - 5 - System.Windows.Forms.SystemInformation.MenuHeight;
			}
			if (inputPanel1.Enabled)
			{
				Rectangle r = inputPanel1.VisibleDesktop;
				// With the keyboard up, the list ends 5 pixels above the visible desktop bottom
				// when that is above the button; otherwise it ends 5 pixels above the button.
				if(r.Height < ActionBtn1.Top)
				{
					listOfLabels.Height =  inputPanel1.VisibleDesktop.Height - listOfLabels.Top - 5;
				}
				else
				{
					listOfLabels.Height = ActionBtn1.Top - this.listOfLabels.Top - 5;
				}
			}
			else
			{
				listOfLabels.Height = ActionBtn1.Top - this.listOfLabels.Top - 5;
			}
			// Overflow test: for example, 10 items of 20 px make 200, which exceeds 162, so the
			// extension is shown. The list then loses 60 px of width and moves to the side away
			// from the extension, which fitToLeft puts on the left for right-handed users.
			if (listOfLabels.Items.Count * GetItemHeight(listOfLabels.Handle) > listOfLabels.Height)
			{
				theExtension.Visible = true;
				listOfLabels.Width = this.Width - 60;
				if (Settings.LeftHanded)
				{
					listOfLabels.Left = 10;
				}
				else
				{
					listOfLabels.Left = 50;
				}
			}
			else
			{
				theExtension.Visible = false;
				listOfLabels.Width = this.Width - 20;
				listOfLabels.Left = 10;
			}
		}
		/// <summary>
		/// Sends LB_GETITEMHEIGHT with wParam 0, the height of the first item.
		/// </summary>
		static int GetItemHeight(IntPtr Handle)
		{
			return NativeMethods.SendMessage(Handle, NativeMethods.LB_GETITEMHEIGHT, 0, 0);
		}
		private void nextMI_Click(object sender, EventArgs e)
		{
			// Reached only with a selection: the menu item is enabled only then, and
			// ActionBtn1_Click checks first. The limits are inclusive, and the warning does not
			// block, so the dialog still returns OK.
			SelectedLabel = (Labels)listOfLabels.SelectedItem;
			if (this._Reading > SelectedLabel.HighLimit || this._Reading < SelectedLabel.LowLimit)
			{
				MessageBox.Show("The reading is out of range for this label.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			this.DialogResult = DialogResult.OK;
		}
		private void listOfLabels_SelectedIndexChanged(object sender, EventArgs e)
		{
			nextMI.Enabled = (listOfLabels.SelectedIndex != -1);
		}
		private void ActionBtn1_Click(object sender, EventArgs e)
		{
			if(listOfLabels.SelectedIndex != -1)
			{
				nextMI_Click(sender, e);
			}
		}

		private void SaveAReading_Resize(object sender, EventArgs e)
		{
			// Each control's text is fitted before the positions are recomputed.
			foreach (Control c in this.Controls)
			{
				c.EnsureAllTextShown();
			}
			RedoLayout();
		}

		private void listOfLabels_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Enter in the list acts like the Next button.
				ActionBtn1_Click(sender, new EventArgs());
			}
		}

		private void SaveAReading_KeyDown(object sender, KeyEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Next starts disabled until a selection exists, and theExtension is partnered with
		/// listOfLabels so it can scroll it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveAReading));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.nextMI = new System.Windows.Forms.MenuItem();
			this.CancelMenuItem = new System.Windows.Forms.MenuItem();
			this.label3 = new System.Windows.Forms.Label();
			this.listOfLabels = new System.Windows.Forms.ListBox();
			this.labelErrorIcon = new System.Windows.Forms.PictureBox();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
			this.ActionBtn1 = new TORLANOR.RounderButtons.CF2.RoundedButtons();
			this.theExtension = new TORLANOR.LargeButtonListBoxExtender.ListBoxExtension();
			this.SavedReadingLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.nextMI);
			this.mainMenu1.MenuItems.Add(this.CancelMenuItem);
			// 
			// nextMI
			// 
			this.nextMI.Enabled = false;
			this.nextMI.Text = "&Next";
			this.nextMI.Click += new System.EventHandler(this.nextMI_Click);
			// 
			// CancelMenuItem
			// 
			this.CancelMenuItem.Text = "Cancel";
			this.CancelMenuItem.Click += new System.EventHandler(this.CancelMenuItem_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 4);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(191, 20);
			this.label3.Text = "Label:";
			// 
			// listOfLabels
			// 
			this.listOfLabels.Location = new System.Drawing.Point(3, 27);
			this.listOfLabels.Name = "listOfLabels";
			this.listOfLabels.Size = new System.Drawing.Size(141, 162);
			this.listOfLabels.TabIndex = 5;
			this.listOfLabels.SelectedIndexChanged += new System.EventHandler(this.listOfLabels_SelectedIndexChanged);
			this.listOfLabels.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listOfLabels_KeyDown);
			// 
			// labelErrorIcon
			// 
			this.labelErrorIcon.Image = ((System.Drawing.Image)(resources.GetObject("labelErrorIcon.Image")));
			this.labelErrorIcon.Location = new System.Drawing.Point(28, 123);
			this.labelErrorIcon.Name = "labelErrorIcon";
			this.labelErrorIcon.Size = new System.Drawing.Size(21, 20);
			this.labelErrorIcon.Visible = false;
			this.labelErrorIcon.Click += new System.EventHandler(this.labelErrorIcon_Click);
			// 
			// inputPanel1
			// 
			this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
			// 
			// ActionBtn1
			// 
			this.ActionBtn1.AdjustTextByFont = false;
			this.ActionBtn1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ActionBtn1.BackColor = System.Drawing.Color.White;
			this.ActionBtn1.CurveRadius = 5;
			this.ActionBtn1.FakeADropDown = false;
			this.ActionBtn1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.ActionBtn1.Font2 = null;
			this.ActionBtn1.Location = new System.Drawing.Point(4, 209);
			this.ActionBtn1.Name = "ActionBtn1";
			this.ActionBtn1.Size = new System.Drawing.Size(88, 56);
			this.ActionBtn1.SoundsEnabled = false;
			this.ActionBtn1.TabIndex = 30;
			this.ActionBtn1.Text = "Next";
			this.ActionBtn1.Text2 = "Next";
			this.ActionBtn1.Click += new System.EventHandler(this.ActionBtn1_Click);
			// 
			// theExtension
			// 
			this.theExtension.BackColor = System.Drawing.Color.Transparent;
			this.theExtension.fitToLeft = false;
			this.theExtension.Location = new System.Drawing.Point(144, 27);
			this.theExtension.Name = "theExtension";
			this.theExtension.partneredListBox = this.listOfLabels;
			this.theExtension.Size = new System.Drawing.Size(45, 162);
			this.theExtension.TabIndex = 33;
			// 
			// SavedReadingLabel
			// 
			this.SavedReadingLabel.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Regular);
			this.SavedReadingLabel.Location = new System.Drawing.Point(98, 212);
			this.SavedReadingLabel.Name = "SavedReadingLabel";
			this.SavedReadingLabel.Size = new System.Drawing.Size(97, 53);
			this.SavedReadingLabel.Text = "SavedReadingLabel";
			this.SavedReadingLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// SaveAReading
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.SavedReadingLabel);
			this.Controls.Add(this.theExtension);
			this.Controls.Add(this.ActionBtn1);
			this.Controls.Add(this.listOfLabels);
			this.Controls.Add(this.labelErrorIcon);
			this.Controls.Add(this.label3);
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "SaveAReading";
			this.Text = "Save Reading";
			this.Load += new System.EventHandler(this.SaveAReading_Load);
			this.Resize += new System.EventHandler(this.SaveAReading_Resize);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SaveAReading_KeyDown);
			this.ResumeLayout(false);
		}
	}
}
