using System;
using System.Drawing;

namespace TORLANOR.LargeButtonListBoxExtender
{
	/// <summary>
	/// One entry of an ODListBox: the text it shows, the object it stands for (Tag) and,
	/// optionally, its own text colour. An empty ForeColor draws in the list's colour.
	/// </summary>
	public class ListItem
	{
		/// <summary>
		/// The text the list shows; derived items may set it once they know it.
		/// </summary>
		protected string text;

		private object tag;
		private Color foreColor = Color.Empty;

		public ListItem()
		{
			this.text = String.Empty;
		}

		public ListItem(string text)
		{
			this.text = text;
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		public Color ForeColor
		{
			get { return foreColor; }
			set { foreColor = value; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
