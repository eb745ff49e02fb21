using System;
using System.Drawing;
using System.Windows.Forms;
using TORLANOR.RounderButtons.CF2;

namespace TORLANOR.LargeButtonListBoxExtender
{
	/// <summary>
	/// Large rounded up and down buttons that sit beside an ordinary ListBox (partneredListBox)
	/// and move its selection one item at a time. The extension follows the list: it takes the
	/// list's top and height and stands on its left (fitToLeft) or right side.
	/// </summary>
	public class ListBoxExtension : UserControl
	{
		private readonly RoundedButtons upButton;
		private readonly RoundedButtons downButton;
		private ListBox _partneredListBox;
		private bool _fitToLeft = false;

		public ListBoxExtension()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			upButton = new RoundedButtons();
			upButton.OverrideAndDrawImage = RoundedButtons.ClassicButtonImages.UpArrow;
			upButton.Click += new EventHandler(upButton_Click);
			downButton = new RoundedButtons();
			downButton.OverrideAndDrawImage = RoundedButtons.ClassicButtonImages.DownArrow;
			downButton.Click += new EventHandler(downButton_Click);
			Controls.Add(upButton);
			Controls.Add(downButton);
			LayoutButtons();
		}

		public bool fitToLeft
		{
			get { return _fitToLeft; }
			set { _fitToLeft = value; FollowPartner(); }
		}

		public ListBox partneredListBox
		{
			get { return _partneredListBox; }
			set
			{
				if (_partneredListBox != null)
				{
					_partneredListBox.Move -= new EventHandler(partner_Changed);
					_partneredListBox.Resize -= new EventHandler(partner_Changed);
				}
				_partneredListBox = value;
				if (_partneredListBox != null)
				{
					_partneredListBox.Move += new EventHandler(partner_Changed);
					_partneredListBox.Resize += new EventHandler(partner_Changed);
				}
				FollowPartner();
			}
		}

		private void partner_Changed(object sender, EventArgs e)
		{
			FollowPartner();
		}

		private void FollowPartner()
		{
			if (_partneredListBox == null)
				return;
			int left = _fitToLeft ? _partneredListBox.Left - Width : _partneredListBox.Right;
			Bounds = new Rectangle(left, _partneredListBox.Top, Width, _partneredListBox.Height);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutButtons();
		}

		private void LayoutButtons()
		{
			upButton.Bounds = new Rectangle(0, 0, Width, Height / 2);
			downButton.Bounds = new Rectangle(0, Height - Height / 2, Width, Height / 2);
		}

		private void upButton_Click(object sender, EventArgs e)
		{
			MoveSelection(-1);
		}

		private void downButton_Click(object sender, EventArgs e)
		{
			MoveSelection(1);
		}

		/// <summary>
		/// Selects the neighbouring item; with nothing selected, the first item shown.
		/// </summary>
		private void MoveSelection(int step)
		{
			if (_partneredListBox == null || _partneredListBox.Items.Count == 0)
				return;
			int index = _partneredListBox.SelectedIndex;
			if (index == -1)
				index = _partneredListBox.TopIndex;
			else if (index + step >= 0 && index + step < _partneredListBox.Items.Count)
				index += step;
			_partneredListBox.SelectedIndex = index;
		}
	}
}
