/*
 * Owner-drawn button control that paints a rounded, outlined rectangle with a caption or an arrow
 * glyph. OnPaint renders into an offscreen bitmap and copies it to the screen, and reuses that
 * bitmap while the mode it was drawn for still equals the current display mode. Property setters
 * and resize or text events mark the cache stale by resetting bmp_dispmode to dmNone, while enable
 * changes and ForceDown discard the bitmap outright. Mouse down saves the current mode and
 * switches to the pressed look, and mouse up restores the saved mode. Captions are either shrunk
 * to fit or word-wrapped through SplitIntoLines.
 */
namespace TORLANOR.RounderButtons.CF2
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    public class RoundedButtons : UserControl
    {
        private IContainer components = null;
        /// <summary>
        /// Current visual state; OnPaint compares it with bmp_dispmode to decide whether the cached
        /// bitmap can be reused.
        /// </summary>
        private DisplayMode m_DisplayMode = DisplayMode.dmNormal;
        /// <summary>
        /// Mode saved by OnMouseDown so that OnMouseUp can restore it.
        /// </summary>
        private DisplayMode o_dispmode;
        private int m_CurveRadius = 5;
        /// <summary>
        /// Offscreen image of the whole client area, owned by this control and disposed whenever it
        /// is replaced or the control is disposed.
        /// </summary>
        private Bitmap bmp = null;
        /// <summary>
        /// Mode the cached bitmap was drawn for; setting it to dmNone marks the cache stale so that
        /// the next OnPaint rebuilds the image.
        /// </summary>
        private DisplayMode bmp_dispmode = DisplayMode.dmNone;
        private string m_Text2;
        private Font m_Font2;
        private ClassicButtonImages overrideAndDrawImage = ClassicButtonImages.None;
        private bool isDropDown = false;
        /// <summary>
        /// When true, the control is drawn pressed (black fill, white text) whatever the mouse
        /// state.
        /// </summary>
        private bool _forcedown = false;
        private bool _soundsEnabled = false;
        private bool _isAdjustTextByFont = false;

        internal enum DisplayMode
        {
            dmNone,
            dmNormal,
            dmMouseOver,
            dmClicked
        }

        public enum ClassicButtonImages
        {
            None,
            UpArrow,
            DownArrow
        }

        /// <summary>
        /// Also disposes the cached bitmap, which is not held in components.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            if ( disposing && bmp != null ) bmp.Dispose();
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "RoundedButtons";
            this.Size = new System.Drawing.Size(179, 120);
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Secondary caption drawn in a band at the top in Font2; it is drawn only when it is
        /// non-empty and Font2 is set.
        /// </summary>
        public string Text2
        {
            get
            {
                return m_Text2;
            }
            set
            {
                bmp_dispmode = DisplayMode.dmNone;
                m_Text2 = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Any value other than None replaces all caption text with a centred arrow. The setter
        /// does not reset the cache, so the change shows only once the bitmap is next rebuilt.
        /// </summary>
        public ClassicButtonImages OverrideAndDrawImage
        {
            get { return overrideAndDrawImage; }
            set { overrideAndDrawImage = value; }
        }

        public Font Font2
        {
            get { return m_Font2; }
            set
            {
                bmp_dispmode = DisplayMode.dmNone;
                m_Font2 = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Draws a small downward triangle at the right edge; like OverrideAndDrawImage, it takes
        /// effect on the next cache rebuild.
        /// </summary>
        public bool FakeADropDown { get { return isDropDown; } set { isDropDown = value; } }

        /// <summary>
        /// When true, Text is shrunk point by point to fit on one line instead of being wrapped.
        /// </summary>
        public bool AdjustTextByFont { get { return _isAdjustTextByFont; } set { _isAdjustTextByFont = value; } }


        public RoundedButtons()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Used as both the width and height of each corner ellipse, so corners are rounded with
        /// half this value; the default of 5 gives ellipses 5 pixels across.
        /// </summary>
        public int CurveRadius
        {
            set
            {
                bmp_dispmode = DisplayMode.dmNone;
                m_CurveRadius = value;
                Invalidate();
            }
            get
            {
                return m_CurveRadius;
            }
        }

        /// <summary>
        /// When true, OnMouseDown calls SoundPlayer.PlayButtonClick after raising the event.
        /// </summary>
        public bool SoundsEnabled
        {
            set { _soundsEnabled = value; }
            get { return _soundsEnabled; }
        }


        protected override void OnPaint(PaintEventArgs e)
        {

            // Fast path: the bitmap was drawn for the current mode and nothing has marked it
            // stale, so it is copied as is.
            if ( bmp != null &&
                 bmp_dispmode == m_DisplayMode )
            {
                e.Graphics.DrawImage( bmp, 0, 0, ClientRectangle, GraphicsUnit.Pixel );
                return;
            }

            // Recorded before drawing so that later paints in the same mode hit the cache.
            bmp_dispmode = m_DisplayMode;

            Graphics g;
            Size curvsize = new Size( m_CurveRadius, m_CurveRadius );

            Color ExteriorColour = Color.Black;
            if ( !Enabled )
            {
                ExteriorColour = Color.Gray;

            }
            {
                // The old bitmap is released before a new one is allocated at the current client
                // size and cleared to white.
                if ( bmp != null ) bmp.Dispose();
                bmp = new Bitmap( ClientRectangle.Width, ClientRectangle.Height );
                g = Graphics.FromImage( bmp );
                using ( SolidBrush bBrush = new SolidBrush( Color.White ) )
                {
                    g.FillRectangle( bBrush, ClientRectangle );
                }

                // Shrinking by one pixel makes Right and Bottom the last pixel inside the bitmap,
                // because a Rectangle's Right is one past its final column.
                Rectangle newclient = ClientRectangle;
                newclient.Width -= 1;
                newclient.Height -= 1;

                // Octagon inset one pixel from the top and left edges that fills the interior
                // between the corners. For a 201 by 168 control with radius 5: (2,1), (198,1),
                // (200,2), (200,165), (198,167), (2,167), (1,165), (1,2).
                Point[] rgn = new Point[8];

                rgn[0].X = newclient.Left + curvsize.Width / 2;
                rgn[0].Y = newclient.Top + 1;

                rgn[1].X = newclient.Right - curvsize.Width / 2;
                rgn[1].Y = newclient.Top + 1;

                rgn[2].X = newclient.Right;
                rgn[2].Y = newclient.Top + curvsize.Height / 2;

                rgn[3].X = newclient.Right;
                rgn[3].Y = newclient.Bottom - curvsize.Height / 2;

                rgn[4].X = newclient.Right - curvsize.Width / 2;
                rgn[4].Y = newclient.Bottom;

                rgn[5].X = newclient.Left + curvsize.Width / 2;
                rgn[5].Y = newclient.Bottom;

                rgn[6].X = newclient.Left + 1;
                rgn[6].Y = newclient.Bottom - curvsize.Height / 2;

                rgn[7].X = newclient.Left + 1;
                rgn[7].Y = newclient.Top + curvsize.Height / 2;
                Color InteriorColour = Color.White;
                // The pressed look fills black both when the mouse is down and when ForceDown is
                // active.
                if ( m_DisplayMode == DisplayMode.dmClicked || _forcedown )
                {
                    InteriorColour = Color.Black;
                }

                using ( Pen iPen = new Pen( ExteriorColour ) )
                {

                    // The border is drawn as four straight edges plus a filled and outlined
                    // ellipse at each corner. The octagon fill at the end then paints over the
                    // parts of those ellipses that lie inside it, so that mostly the outer arcs
                    // remain.
                    g.DrawLine( iPen,
                    newclient.Left + curvsize.Width / 2,
                    newclient.Top,
                    newclient.Right - curvsize.Width / 2,
                    newclient.Top );

                    using ( SolidBrush brush = new SolidBrush( InteriorColour ) )
                    {
                        g.FillEllipse( brush,
                                        newclient.Right - curvsize.Width, newclient.Top,
                                        curvsize.Width, curvsize.Height );

                        g.DrawEllipse( iPen,
                                        newclient.Right - curvsize.Width, newclient.Top,
                                        curvsize.Width, curvsize.Height );

                        g.DrawLine( iPen,
                                        newclient.Right,
                                        newclient.Top + curvsize.Height / 2,
                                        newclient.Right,
                                        newclient.Bottom - curvsize.Height / 2 );


                        g.FillEllipse( brush,
                                        newclient.Right - curvsize.Width,
                                        newclient.Bottom - curvsize.Height,
                                        curvsize.Width, curvsize.Height );

                        g.DrawEllipse( iPen,
                                      newclient.Right - curvsize.Width,
                                      newclient.Bottom - curvsize.Height,
                                      curvsize.Width, curvsize.Height );

                        g.DrawLine( iPen,
                                      newclient.Right - curvsize.Width / 2,
                                      newclient.Bottom,
                                      newclient.Left + curvsize.Width / 2,
                                      newclient.Bottom );

                        g.FillEllipse( brush,
                                        newclient.Left,
                                        newclient.Bottom - curvsize.Height,
                                        curvsize.Width, curvsize.Height );

                        g.DrawEllipse( iPen,
                                         newclient.Left,
                                         newclient.Bottom - curvsize.Height,
                                         curvsize.Width, curvsize.Height );


                        g.DrawLine( iPen,
                                            newclient.Left,
                                            newclient.Bottom - curvsize.Height / 2,
                                            newclient.Left,
                                            newclient.Top + curvsize.Height / 2 );

                        g.FillEllipse( brush,
                                        newclient.Left,
                                        newclient.Top,
                                        curvsize.Width, curvsize.Height );

                        g.DrawEllipse( iPen,
                                         newclient.Left,
                                         newclient.Top,
                                         curvsize.Width, curvsize.Height );

                        // Must come after the corner ellipses, since it overdraws their inner
                        // halves.
                        g.FillPolygon( brush, rgn );
                        if ( isDropDown )
                        {
                            // Down-pointing triangle 17 pixels wide, ending 4 pixels from the
                            // right edge and centred vertically. It is white only when forced
                            // down, to contrast with the black fill.
                            Point[] arrowPoints = new Point[3] { new Point( ClientRectangle.Right - 21, Height / 2 - 4 ),
                                                        new Point(ClientRectangle.Right-4,Height / 2-4),
                                                        new Point(ClientRectangle.Right-13,Height/2 +5)};
                            if (!_forcedown) using (SolidBrush arrow = new SolidBrush(Color.Black)) g.FillPolygon(arrow, arrowPoints);
                            else using (SolidBrush arrow = new SolidBrush(Color.White)) g.FillPolygon(arrow, arrowPoints);
                        }

                    }
                }
            }

            Color TextColour = Color.Black;

            // The gray disabled colour is overridden by white when the control is pressed.
            if ( !Enabled ) TextColour = Color.Gray;

            if ( m_DisplayMode == DisplayMode.dmClicked || _forcedown ) TextColour = Color.White;

            if ( overrideAndDrawImage == ClassicButtonImages.None )
            {
                using ( SolidBrush brush = new SolidBrush( TextColour ) )
                {
                    StringFormat stringFormat = new StringFormat();
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;

                    // Default caption area, inset 5 pixels on each side and using the full height.
                    Rectangle nclient = new Rectangle( ClientRectangle.Left + 5, ClientRectangle.Top,
                                                                ClientRectangle.Width - 10, ClientRectangle.Height );

                    // Text2 takes a band as tall as its measured height. Text then uses what
                    // remains, starting 2 pixels above that band's bottom and inset 10 pixels on
                    // each side.
                    if ( Text2 != null && Text2 != "" && Font2 != null )
                    {
                        float AText2Height = g.MeasureString( Text2, Font2 ).Height;
                        Rectangle Text2Rect = new Rectangle( ClientRectangle.Left, ClientRectangle.Top,
                                                            ClientRectangle.Width, (int)AText2Height );
                        g.DrawString( Text2, Font2, brush, Text2Rect, stringFormat );
                        //Recentre within remaining space
                        nclient = new Rectangle( ClientRectangle.Left + 10, Text2Rect.Bottom - 2,
                                                            ClientRectangle.Width - 20,
                                                            ClientRectangle.Height - Text2Rect.Height );

                    }
                    if ( Text != null )
                    {
                        // Starts from the control Font and drops one point at a time until the
                        // text fits an area inset a further 10 pixels on each side, stopping at
                        // size 1. Example: on a 201-wide control the fit area is 171 wide, so a
                        // caption measuring 190 at 9 points shrinks until it is narrower than 171.
                        if ( _isAdjustTextByFont )
                        {
                            Font fitFont = new Font( Font.Name, Font.Size, Font.Style );
                            Rectangle fitArea = new Rectangle( nclient.Left + 10, nclient.Top,
                                                                nclient.Width - 20, nclient.Height );
                            while ( g.MeasureString( Text, fitFont ).Width > fitArea.Width && fitFont.Size > 1 )
                            {
                                // Each replaced font is disposed by the using block; only the last
                                // one survives, and it is disposed after drawing.
                                using ( Font old = fitFont ) fitFont = new Font( Font.Name, old.Size - 1, Font.Style );
                            }
                            g.DrawString( Text, fitFont, brush, fitArea, stringFormat );
                            fitFont.Dispose();
                        }
                        else
                        {
                            // we want to be able to display on more than one line, if 
                            // necessary.


                            // make string as is first - if it fits on one line - 
                            // display and forget further splitting.

                            string displaytext = SplitIntoLines( Text, g );
                            // No newline means SplitIntoLines returned the text unchanged, so it
                            // is centred on one line.
                            if ( displaytext.IndexOf( "\n" ) == -1 )
                                g.DrawString( displaytext, Font, brush, nclient, stringFormat );
                            // else is a string with carraige returns in - display multi line
                            else
                            {
                                string[] lines = displaytext.Split( '\n' );


                                // each string should be on its own line, take height of line from any one.
                                float height = g.MeasureString( lines[0], Font ).Height;
                                // Centres the block vertically. Example: a caption area 168 tall
                                // with 3 lines of height 14 starts at Top + (168 - 42) / 2 = Top +
                                // 63. The value is clamped at 0 when there are too many lines to
                                // fit.
                                float nclienttop = nclient.Top + ((nclient.Height - (height * lines.GetLength( 0 ))) / 2.0f);
                                if ( nclienttop < 0 ) nclienttop = 0;
                                for ( int i = 0; i < lines.GetLength( 0 ); i++ )
                                {
                                    g.DrawString( lines[i], Font, brush,
                                                    new RectangleF( nclient.Left, (nclienttop + (i * height)), nclient.Width, height ),
                                                    stringFormat );
                                }
                            }
                        }
                    }
                    stringFormat.Dispose();
                }
            }
            else
            {
                // Arrow glyph filling the middle third of the control. On a 201 by 168 control the
                // up arrow has its tip at (100,56) and its base from (67,112) to (134,112).
                switch ( overrideAndDrawImage )
                {
                    case ClassicButtonImages.None: break;
                    case ClassicButtonImages.UpArrow:
                        using ( SolidBrush brush = new SolidBrush( TextColour ) )
                        {
                            g.FillPolygon( brush, new Point[3]{
                                new Point(ClientRectangle.Width/2,ClientRectangle.Height/3),
                                new Point(ClientRectangle.Width/3,2*(ClientRectangle.Height/3)),
                                new Point(2*(ClientRectangle.Width/3),2*(ClientRectangle.Height/3))});
                        }
                        break;
                    case ClassicButtonImages.DownArrow:
                        using ( SolidBrush brush = new SolidBrush( TextColour ) )
                        {
                            g.FillPolygon( brush, new Point[3]{
                                new Point(ClientRectangle.Width/2,2*(ClientRectangle.Height/3)),
                                new Point(ClientRectangle.Width/3,ClientRectangle.Height/3),
                                new Point(2*(ClientRectangle.Width/3),ClientRectangle.Height/3)});
                        }
                        break;
                    // Reached only for values outside the defined enum members, for example an
                    // integer cast to ClassicButtonImages.
                    default: throw ( new ArgumentOutOfRangeException() );
                }


            }

            // Drawing into the bitmap is finished, so it is copied to the screen in the same way
            // as on the cached path.
            g.Dispose();
            e.Graphics.DrawImage( bmp, 0, 0, ClientRectangle, GraphicsUnit.Pixel );
        }


        // dumb function to split a string into a series of individual lines if
        // it will not fit on the current client rectangle. Splits lines on spaces
        // NB: This function should really check whether each returned string
        //     is less than the width of the rectangle. if not more splits need
        //     to be done - ie, doesn't assume the client rectangle is large enough
        //     to contain at least one character per line.
        private string SplitIntoLines( string text, Graphics gOff )
        {
            // Inserts "\n" between words when the text is too wide for the whole control. The
            // lines are then packed to the caption area's width (inset 5 px on each side), as
            // each is drawn one line tall and a wider one would lose its wrapped words.
            SizeF teststringsize = gOff.MeasureString( text, Font );
            // Text narrower than the whole control is returned as is, so the caller draws it on
            // one line.
            if ( teststringsize.Width < Width ) return text;

            // Splits on single spaces, so consecutive spaces yield empty words that are carried
            // into the output.
            string[] splitstring = text.Split( ' ' );
            StringBuilder StrBuild = new StringBuilder();

            // Greedy packing: each pass starts a line with word i, and j ends as the index of the
            // first word left for the next line. Because j is at least i + 1, every pass advances
            // and the loop ends.
            for ( int i = 0; i < splitstring.Length; )
            {
                string appstr = splitstring[i];
                string measstr = appstr;
                int j = i + 1;
                // A single word already wider than Width skips this loop and is placed alone on
                // its line.
                while ( gOff.MeasureString( measstr, Font ).Width < Width )
                {
                    // The last word has been consumed, so everything measured so far becomes the
                    // final line.
                    if ( j >= splitstring.Length ) { appstr = measstr; break; }
                    appstr = measstr;
                    measstr = appstr + " " + splitstring[j];
                    j++;
                    // The word just added is given back to the next line when it does not fit.
                    if ( gOff.MeasureString( measstr, Font ).Width >= Width - 10 ) { j--; break; }
                }
                StrBuild.Append( appstr );
                StrBuild.Append( "\n" );
                i = j;
            }
            // Split returns at least one element, so at least one line with its newline was
            // appended and removing the trailing newline is always possible.
            StrBuild.Remove( StrBuild.Length - 1, 1 );
            return StrBuild.ToString();

        }


        /// <summary>
        /// The saved mode lets OnMouseUp return to whatever state preceded the press. Invalidate
        /// only queues the repaint, so the sound plays after the MouseDown event has been raised.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs e )
        {
            o_dispmode = m_DisplayMode;
            m_DisplayMode = DisplayMode.dmClicked;
            Invalidate();
            base.OnMouseDown( e );
            if ( _soundsEnabled ) SoundPlayer.PlayButtonClick();
        }

        /// <summary>
        /// Restores the mode saved at mouse down; the repaint reuses the cache only if that mode
        /// matches what the bitmap was drawn for.
        /// </summary>
        protected override void OnMouseUp( MouseEventArgs e )
        {
            m_DisplayMode = o_dispmode;
            Invalidate();
            base.OnMouseUp( e );
        }

        /// <summary>
        /// OnPaint copies a bitmap covering the whole client area, so a background painted first
        /// would only be overdrawn.
        /// </summary>
        protected override void OnPaintBackground( PaintEventArgs pevent )
        {
            //This space deliberately left blank.
        }

        /// <summary>
        /// Enabled is not part of the cache check, so the bitmap is discarded and Refresh repaints
        /// immediately in the new colours.
        /// </summary>
        protected override void OnEnabledChanged( EventArgs e )
        {
            if ( bmp != null ) bmp.Dispose();
            bmp = null;
            Refresh();
            base.OnEnabledChanged( e );
        }

        /// <summary>
        /// The caption is baked into the bitmap, so a new Text needs a rebuild.
        /// </summary>
        protected override void OnTextChanged( EventArgs e )
        {
            bmp_dispmode = DisplayMode.dmNone;
            Invalidate();
            base.OnTextChanged( e );
        }

        /// <summary>
        /// The bitmap was sized to the old client area, so it must be rebuilt at the new size.
        /// </summary>
        protected override void OnResize( EventArgs e )
        {
            bmp_dispmode = DisplayMode.dmNone;
            Invalidate();
            base.OnResize( e );
        }

        /// <summary>
        /// _forcedown is not part of the cache check, so both branches discard the bitmap and
        /// Refresh repaints synchronously in the new state.
        /// </summary>
        public void ForceDown( bool down )
        {
            if ( down )
            {
                _forcedown = true;
                if ( bmp != null ) bmp.Dispose();
                bmp = null;
                Invalidate();
                Refresh();
            }
            else
            {
                _forcedown = false;
                if ( bmp != null ) bmp.Dispose();
                bmp = null;
                Invalidate();
                Refresh();
            }
        }

    }

}
