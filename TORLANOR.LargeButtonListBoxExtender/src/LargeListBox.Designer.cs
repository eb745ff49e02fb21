using System;
using TORLANOR.RounderButtons.CF2; 
using System.Windows.Forms;

namespace TORLANOR.LargeButtonListBoxExtender
{
    public partial class LargeListBox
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
            if (underlyingListBox != null)
            {
                underlyingListBox.SelectedIndexChanged -= new EventHandler(underlyingListBox_SelectedIndexChanged);
                underlyingListBox.Click -= new EventHandler(underlyingListBox_Click);            // extended ListBox class handles mouse clicks slightly differently; this was the easiest way to modify the behavior
                underlyingListBox.DoubleClick2 -= new EventHandler(underlyingListBox_DoubleClick);  // extended ListBox class handles mouse clicks slightly differently; this was the easiest way to modify the behavior
            }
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
            this.OKBtn = new RoundedButtons();
            this.ScrollListDownBtn = new RoundedButtons();
            this.ScrollListUpButton = new RoundedButtons();
            this.PostInitTimer = new System.Windows.Forms.Timer();
            this.underlyingListBox = new ODListBox();
            this.SuspendLayout();
            // 
            // OKBtn
            // 
            this.OKBtn.AdjustTextByFont = false;
            this.OKBtn.Anchor = AnchorStyles.None;
            this.OKBtn.AutoValidate = AutoValidate.EnablePreventFocusChange;
            this.OKBtn.BackColor = System.Drawing.Color.White;
            this.OKBtn.CurveRadius = 5;
            this.OKBtn.FakeADropDown = false;
            this.OKBtn.Font2 = null;
            this.OKBtn.Location = new System.Drawing.Point(1, 62);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.OverrideAndDrawImage = RoundedButtons.ClassicButtonImages.None;
            this.OKBtn.Size = new System.Drawing.Size(40, 41);
            this.OKBtn.SoundsEnabled = false;
            this.OKBtn.TabIndex = 5;
            this.OKBtn.Text = "OK";
            this.OKBtn.Text2 = null;
            this.OKBtn.Visible = false;
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // ScrollListDownBtn
            // 
            this.ScrollListDownBtn.AdjustTextByFont = false;
            this.ScrollListDownBtn.Anchor = AnchorStyles.None;
            this.ScrollListDownBtn.AutoValidate = AutoValidate.EnablePreventFocusChange;
            this.ScrollListDownBtn.BackColor = System.Drawing.Color.White;
            this.ScrollListDownBtn.CurveRadius = 5;
            this.ScrollListDownBtn.FakeADropDown = false;
            this.ScrollListDownBtn.Font = new System.Drawing.Font("Courier New", 16F, System.Drawing.FontStyle.Bold);
            this.ScrollListDownBtn.Font2 = null;
            this.ScrollListDownBtn.Location = new System.Drawing.Point(1, 121);
            this.ScrollListDownBtn.Name = "ScrollListDownBtn";
            this.ScrollListDownBtn.OverrideAndDrawImage = RoundedButtons.ClassicButtonImages.DownArrow;
            this.ScrollListDownBtn.Size = new System.Drawing.Size(40, 40);
            this.ScrollListDownBtn.SoundsEnabled = false;
            this.ScrollListDownBtn.TabIndex = 4;
            this.ScrollListDownBtn.Text2 = null;
            this.ScrollListDownBtn.Click += new System.EventHandler(this.ScrollListDownBtn_Click);
            // 
            // ScrollListUpButton
            // 
            this.ScrollListUpButton.AdjustTextByFont = false;
            this.ScrollListUpButton.Anchor = AnchorStyles.Top;
            this.ScrollListUpButton.AutoValidate = AutoValidate.EnablePreventFocusChange;
            this.ScrollListUpButton.BackColor = System.Drawing.Color.White;
            this.ScrollListUpButton.CurveRadius = 5;
            this.ScrollListUpButton.FakeADropDown = false;
            this.ScrollListUpButton.Font = new System.Drawing.Font("Courier New", 16F, System.Drawing.FontStyle.Bold);
            this.ScrollListUpButton.Font2 = null;
            this.ScrollListUpButton.Location = new System.Drawing.Point(1, 0);
            this.ScrollListUpButton.Name = "ScrollListUpButton";
            this.ScrollListUpButton.OverrideAndDrawImage = RoundedButtons.ClassicButtonImages.UpArrow;
            this.ScrollListUpButton.Size = new System.Drawing.Size(40, 40);
            this.ScrollListUpButton.SoundsEnabled = false;
            this.ScrollListUpButton.TabIndex = 3;
            this.ScrollListUpButton.Text2 = null;
            this.ScrollListUpButton.Click += new System.EventHandler(this.ScrollListUpButton_Click);
            // 
            // PostInitTimer
            // 
            this.PostInitTimer.Enabled = true;
            this.PostInitTimer.Interval = 500;
            this.PostInitTimer.Tick += new System.EventHandler(this.PostInitTimer_Tick);
            // 
            // underlyingListBox
            // 
            this.underlyingListBox.BackgroundImage = null;
            this.underlyingListBox.EvenItemColor = System.Drawing.Color.White;
            this.underlyingListBox.LineColor = System.Drawing.Color.White;
            this.underlyingListBox.Location = new System.Drawing.Point(47, 0);
            this.underlyingListBox.Name = "underlyingListBox";
            this.underlyingListBox.ShowLines = false;
            this.underlyingListBox.Size = new System.Drawing.Size(270, 161);
            this.underlyingListBox.TabIndex = 6;
            this.underlyingListBox.Text = "odListBox1";
            this.underlyingListBox.TruncateText = false;
            this.underlyingListBox.WrapText = false;
            this.underlyingListBox.DoubleClick += new System.EventHandler(this.underlyingListBox_DoubleClick);
            // 
            // LargeListBox
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoValidate = AutoValidate.EnablePreventFocusChange;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.underlyingListBox);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.ScrollListDownBtn);
            this.Controls.Add(this.ScrollListUpButton);
            this.Name = "LargeListBox";
            this.Size = new System.Drawing.Size(320, 162);
            this.DoubleClick += new System.EventHandler(this.underlyingListBox_DoubleClick);
            this.ParentChanged += new System.EventHandler(this.LargeListBox_ParentChanged);
            this.Resize += new System.EventHandler(this.LargeListBox_Resize);
            this.ResumeLayout(false);
        }

        #endregion

        private RoundedButtons OKBtn;
        private RoundedButtons ScrollListDownBtn;
        private RoundedButtons ScrollListUpButton;
        private System.Windows.Forms.Timer PostInitTimer;
        private ODListBox underlyingListBox;


        #region Extra stuff I added

        private bool _leftHanded = false;
        private bool _playSounds = false;
        private bool _okButtonVisible = false;
        private bool _SingleClickSelect = false;
        private bool _codeIsChangingSelectedIndex = false;

        private int lastSelectedIndex = 0;

        #endregion
    }
}
