/*
 * Carries what an owner-drawn list item needs for painting: the graphics surface, font, item
 * bounds, index, DrawItemState flags and fore and back colors. The first constructor sets the
 * colors to the system text and window colors, and the second takes them from the caller. Both
 * DrawBackground overloads fill the same inset rectangle. Only the parameterless one picks the
 * highlight color when the Selected flag is set. DrawFocusRectangle outlines the bounds in the
 * highlight color. All values are read-only after construction.
 */
using System;
using System.Drawing;
using TORLANOR.LargeButtonListBoxExtender;

namespace TORLANOR.LargeButtonListBoxExtender
{
	// Summary:
	//     Provides data for the the DrawItem event.
	public class DrawItemEventArgs : EventArgs
	{
		// creates new DrawItemEventArgs
		public DrawItemEventArgs( Graphics graphics, Font font, Rectangle rect, 
			int index, DrawItemState state )
		{
			this.graphics = graphics;
			this.font = font;
			this.rect = rect;
			this.index = index;
			this.state = state;

			this.foreColor = SystemColors.ControlText;
			this.backColor = SystemColors.Window;
		}

		// creates new DrawItemEventArgs
		public DrawItemEventArgs(Graphics graphics,
			Font font,
			Rectangle rect,
			int index,
			DrawItemState state, 
			Color foreColor,
			Color backColor)
		{
			this.graphics = graphics;
			this.font = font;
			this.rect = rect;
			this.index = index;
			this.state = state;

			this.foreColor = foreColor;
			this.backColor = backColor;
		}
		// draws the item background
		public virtual void DrawBackground()
		{
			Brush brush;

			// Any state with the Selected flag, such as Selected with Focus, gets the highlight brush.
			if ((state & DrawItemState.Selected) != 0)
				brush = new SolidBrush(SystemColors.Highlight);
			else
				brush = new SolidBrush(this.backColor);

			// For bounds (0,0,100,20) this yields (1,0,100,19), and the next line moves it to
			// (1,1,100,19), so the top row and left column keep their prior paint.
			Rectangle rectangle = new Rectangle(rect.X + 1, rect.Y, rect.Width, rect.Height - 1);
			rectangle.Y += 1;

			graphics.FillRectangle(brush, rectangle);
			// A new brush is created on every call, so it is released here.
			brush.Dispose();
		}

		// draws the item background in the given color
		public virtual void DrawBackground(Color color)
		{
			Brush brush = new SolidBrush(color);

			Rectangle rectangle = new Rectangle(rect.X + 1, rect.Y, rect.Width, rect.Height - 1);
			rectangle.Y += 1;

			graphics.FillRectangle(brush, rectangle);
			brush.Dispose();
		}


		public virtual void DrawFocusRectangle()
		{
			Rectangle rectangle = rect;
			// For bounds (0,0,100,20), the width drops to 99, and Inflate(-1,0) then gives
			// (1,0,97,20).
			rectangle.Width -= 1;
			rectangle.Inflate(-1, 0);

			using (Pen pen = new Pen(SystemColors.Highlight))
				graphics.DrawRectangle(pen, rectangle);
		}

		public Color BackColor 
		{ 
			get { return backColor; } 
		}

		public Rectangle Bounds 
		{ 
			get { return rect; } 
		}

		public Font Font 
		{ 
			get { return font; } 
		}

		public Color ForeColor 
		{ 
			get { return foreColor; } 
		}

		public Graphics Graphics 
		{
			get { return graphics; }
		}
		
		public int Index 
		{ 
			get { return index; } 
		}


		public DrawItemState State 
		{ 
			get { return state; } 
		}

		// fields
		private System.Drawing.Color backColor;
		private System.Drawing.Font font;
		private System.Drawing.Color foreColor;
		private System.Drawing.Graphics graphics;
		private int index;
		private System.Drawing.Rectangle rect;
		private DrawItemState state;
	}
}
