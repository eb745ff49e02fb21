using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TORLANOR.RounderButtons.CF2;

namespace TORLANOR.LargeButtonListBoxExtender
{
    public partial class LargeListBox : UserControl
    {
        /// <summary>
        /// Double-click arrives through two paths: DoubleClick2 from the message hook, and the
        /// designer-wired DoubleClick. Both end in OKBtn_Click.
        /// </summary>
        public LargeListBox()
        {
            InitializeComponent();
            LeftHandedChanged += new EventHandler<LargeListBox.LeftHandedChangedEventArgs>(LargeListBox_LeftHandedChanged);
            underlyingListBox.SelectedIndexChanged += new EventHandler(underlyingListBox_SelectedIndexChanged);
            underlyingListBox.Click += new EventHandler(underlyingListBox_Click);                   // extended ListBox class handles mouse clicks slightly differently; this was the easiest way to modify the behavior
            underlyingListBox.DoubleClick2 += new EventHandler(underlyingListBox_DoubleClick);   // extended ListBox class handles mouse clicks slightly differently; this was the easiest way to modify the behavior
            // Setting OKButtonVisible later has no effect until the next resize. There it is
            // combined with the height check.
            OKBtn.Visible = _okButtonVisible;

            // The colour is forced through the overriding BackColor, so the inner list and the
            // base control both turn white.
            if (System.Environment.OSVersion.Platform == PlatformID.WinCE && SystemDefs.isWindowsCE())
            {
                this.BackColor = Color.White;
            }
        }

        #region Delegation

        public bool TruncateText
        {
            get => underlyingListBox.TruncateText;
            set => underlyingListBox.TruncateText = value;
        }

        #endregion

        public bool LeftHanded
        {
            get { return _leftHanded; }
            // Any assignment, even the same value, raises LeftHandedChanged. That re-runs the
            // layout so the buttons move to the other side.
            set
            {
                _leftHanded = value;
                if (LeftHandedChanged != null) LeftHandedChanged(this, new LeftHandedChangedEventArgs());
            }
        }

        public bool PlaySounds
        {
            get { return _playSounds; }
            set { _playSounds = value; }
        }
        
        public bool OKButtonVisible
        {
            get { return _okButtonVisible; }
            set { _okButtonVisible = value; }
        }

        public bool SingleClickSelect
        {
            get { return _SingleClickSelect; }
            set { _SingleClickSelect = value; }
        }

        public bool CodeIsChangingSelectedIndex
        {
            get { return _codeIsChangingSelectedIndex; }
            set { _codeIsChangingSelectedIndex = value;}
        }
        #region Events

        /// <summary>
        /// Left-handed changes reuse the resize layout rather than a separate flip routine.
        /// </summary>
        void LargeListBox_LeftHandedChanged(object sender, LargeListBox.LeftHandedChangedEventArgs e) { LargeListBox_Resize(sender, new EventArgs()); }

        public event EventHandler<LeftHandedChangedEventArgs> LeftHandedChanged;

        public event EventHandler SelectedIndexChanged;

        public event EventHandler OKButtonClick;

        #endregion
        #region Listeners

        /// <summary>
        /// With SingleClickSelect, one tap confirms just as the OK button would. Without it, only
        /// double-click or OK confirms.
        /// </summary>
        private void underlyingListBox_Click(object sender, EventArgs e)
        {
            if (SingleClickSelect)
                OKBtn_Click(sender, e);
        }

        private void underlyingListBox_DoubleClick(object sender, EventArgs e)
        {
            OKBtn_Click(sender, e);
        }

        private void underlyingListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(sender, e);
            // Only a real selection is remembered, so the scroll buttons have an index to
            // restore after the selection is cleared.
            if (underlyingListBox.SelectedItem != null)
                lastSelectedIndex = underlyingListBox.SelectedIndex;
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            // Confirming with nothing selected does nothing, and no sound plays. The sound plays
            // after the handlers return.
            if (underlyingListBox.SelectedItem != null)
            {
                if (this.OKButtonClick != null)
                    this.OKButtonClick(sender, e);
                if (_playSounds)
                    SoundPlayer.PlayButtonClick();
            }
        }

        private void ScrollListUpButton_Click(object sender, EventArgs e)
        {
            // With no selection, the first press restores the last remembered index instead of
            // moving.
            if (underlyingListBox.SelectedItem == null)
            {
                CodeIsChangingSelectedIndex = true;
                underlyingListBox.SelectedIndex = lastSelectedIndex;
                if (_playSounds) SoundPlayer.PlayButtonClick();
                CodeIsChangingSelectedIndex = false;
                return;
            }
            int indx = underlyingListBox.SelectedIndex;

            indx--;

            // At the first item, nothing changes and only the failure sound plays.
            if (indx >= 0) //We want to check if the index we are about to select is valid
            {
                CodeIsChangingSelectedIndex = true; // If the code is going to be actually changing the index, we need to set this to true
                                                    // so that the main code doesn't reset the ComboBox text, menus, etc. until the user actually moves their finger
                                                    // or otherwise directly changes the selection.  We only want to update the other items (text, etc) when the
                                                    // user targets a different item that TOUCHING the one in the drop down like this would.
                                                    // Using this program flag system, we can update the combobox text when the user releases their finger, instead
                                                    // of updating it every time the index is merely changed
                underlyingListBox.SelectedIndex = indx;
                // The flag must stay set until EnsureVisible has scrolled, then be cleared before
                // the sound plays.
                lastSelectedIndex = underlyingListBox.SelectedIndex;
                underlyingListBox.EnsureVisible(underlyingListBox.SelectedIndex);
                CodeIsChangingSelectedIndex = false;
                if (_playSounds) SoundPlayer.PlayButtonClick();
            }
            else
            {
                if (_playSounds) SoundPlayer.PlayButtonClickFailed();
            }
        }

        private void ScrollListDownBtn_Click(object sender, EventArgs e)
        {
            // Mirrors the up button: with no selection, the first press only restores the last
            // remembered index.
            if(underlyingListBox.SelectedItem == null)
            {
                CodeIsChangingSelectedIndex = true;
                underlyingListBox.SelectedIndex = lastSelectedIndex;
                if (_playSounds) SoundPlayer.PlayButtonClick();
                CodeIsChangingSelectedIndex = false;
                return;
            }
            int indx = underlyingListBox.SelectedIndex;

            indx++;

            // At the last item, nothing changes and only the failure sound plays.
            if (indx < underlyingListBox.Items.Count) //We want to check if the index we are about to select is valid
            {
                CodeIsChangingSelectedIndex = true; // If the code is going to be actually changing the index, we need to set this to true
                                                     // so that the main code doesn't reset the ComboBox text, menus, etc. until the user actually moves their finger
                                                     // or otherwise directly changes the selection.  We only want to update the other items (text, etc) when the
                                                     // user targets a different item that TOUCHING the one in the drop down like this would.
                                                     // Using this program flag system, we can update the combobox text when the user releases their finger, instead
                                                     // of updating it every time the index is merely changed
                underlyingListBox.SelectedIndex = indx;
                lastSelectedIndex = underlyingListBox.SelectedIndex;
                underlyingListBox.EnsureVisible(underlyingListBox.SelectedIndex);
                CodeIsChangingSelectedIndex = false;
                if (_playSounds) SoundPlayer.PlayButtonClick();
            }
            else
            {
                if (_playSounds) SoundPlayer.PlayButtonClickFailed();
            }
        }
        #endregion


        public class LeftHandedChangedEventArgs : EventArgs
        {
        }

        #region Member Exposures

        public new Color BackColor
        {
            get { return underlyingListBox.BackColor; }
            set { 
                // Both the list and the surrounding control take the colour, so the gap beside the
                // buttons matches.
                underlyingListBox.BackColor = value;
                base.BackColor = value;
            }

        }

        public new Font Font
        {
            get { return underlyingListBox.Font; }
            // Only the list's font changes. The buttons keep their own font.
            set { underlyingListBox.Font = value; }
        }

        public new Color ForeColor
        {
            get { return underlyingListBox.ForeColor; }
            set { underlyingListBox.ForeColor = value; }
        }

        public ODListBox.ItemCollection Items
        {
            get { return underlyingListBox.Items; }
       
        }

        public int SelectedIndex
        {
            get { return underlyingListBox.SelectedIndex; }
            set { underlyingListBox.SelectedIndex = value; }
        }

        public object SelectedItem
        {
            get { return underlyingListBox.SelectedItem; }
            set { underlyingListBox.SelectedItem = value; }
        }
               
        /// <summary>
        /// Read-only here. It reports the list's text.
        /// </summary>
        public string Text
        {
            get { return underlyingListBox.Text; }
        }

        public int TopIndex
        {
            get { return underlyingListBox.TopIndex; }
            set { underlyingListBox.TopIndex = value;}
        }

        #endregion

        /// <summary>
        /// Called when our parent changes.
        /// This allows us to set our background color to the same as the parent.
        /// </summary>
        private void LargeListBox_ParentChanged(object sender, EventArgs e)
        {
            // Only the outer control adopts the parent colour. The list keeps its own BackColor.
            if (this.Parent != null)
                base.BackColor = this.Parent.BackColor;
        }

        #region Drawing

        private void LargeListBox_Resize(object sender, EventArgs e)
        {
            // Any exception during layout is swallowed, so a failed pass leaves the previous
            // positions.
            try
            {
                if(this.underlyingListBox.ShowScrollbar && this.underlyingListBox.SelectedIndex != -1)
                    this.underlyingListBox.EnsureVisible(this.underlyingListBox.SelectedIndex);
                int trueHeight = 0;
                // A zero ItemHeight leaves trueHeight at 0, which squashes both arrow buttons to
                // zero height.
                if (underlyingListBox.ItemHeight != 0)
                {
                    //I need a trick to fit in the OK and up down buttons to look nice.
                    //you see, they will be irregularly placed if the list is really tall.
                    // so we need to emulate what a dropdown would do - limit itself to how many
                    // integer amounts of items it could have, hence truncating the drawing area  
                    //of remainders. This tricks each of our buttons into taking the same amount
                    //of space, and also allows our list to break in even amounts roundily
                    trueHeight = (this.Height / underlyingListBox.ItemHeight) * underlyingListBox.ItemHeight - 2;
                }

                
                this.underlyingListBox.Height = this.Height;
                // The list's width always reserves the down button's width plus a 2-pixel gap,
                // whichever side the buttons sit on.
                this.underlyingListBox.Width = this.Width - this.ScrollListDownBtn.Width - 2;
                OKBtn.Height = 40;
                //figure out what baut position first
                if (trueHeight < 122)
                {
                    OKBtn.Visible = false;
                    if(trueHeight < 81) //if we cannot fit all three buttons
                    {
                        ScrollListUpButton.Height = trueHeight / 2;
                        this.ScrollListDownBtn.Height = trueHeight / 2;
                    }
                    else
                    {
                        ScrollListUpButton.Height = 40;
                        this.ScrollListDownBtn.Height = 40;
                    }
                }
                else
                {
                    ScrollListUpButton.Height = 40;
                    this.ScrollListDownBtn.Height = 40;
                    OKBtn.Visible = OKButtonVisible;
                }

                //!important! OK button must come second and be more flexible than the others, for invisability when buttons are squished
                OKBtn.Height += (trueHeight - (2 * (trueHeight / 2)));
              
                // OK is centred between the two arrows. Example: trueHeight 158 and OK height 40
                // give Top 60.
                OKBtn.Top = (trueHeight - OKBtn.Height) / 2 + 1;
                // The down button is bottom-aligned to trueHeight plus 2, undoing the minus 2 in
                // the height calculation.
                this.ScrollListDownBtn.Top = trueHeight - this.ScrollListDownBtn.Height + 2; 
                

                //Flip buttons and the box to align left if needed
                if (this.LeftHanded)
                {
                    // The list moves to the left edge and all three buttons stack in one column 2
                    // pixels to its right.
                    this.underlyingListBox.Left = 0;
                    this.ScrollListUpButton.Left = this.underlyingListBox.Right + 2;
                    this.ScrollListDownBtn.Left = this.underlyingListBox.Right + 2;
                    this.OKBtn.Left = this.underlyingListBox.Right + 2;
                }
                else
                {
                    this.underlyingListBox.Left = this.OKBtn.Width + 2;
                    this.ScrollListUpButton.Left = 0;
                    this.ScrollListDownBtn.Left = 0;
                    this.OKBtn.Left = 0;
                }
            }
            catch { }
        }
        private void PostInitTimer_Tick(object sender, EventArgs e)
        {
            // Runs only once. The timer disables itself on its first tick, 500 ms after
            // construction.
            this.PostInitTimer.Enabled = false;
            LargeListBox_Resize(sender, e); // this makes it "relayout" properly - we need this cuz we only set the hight correctlly during a Resize(), but we don't automatically Resize(), only Layout(). Awesome!
        }
        #endregion
    }
}
