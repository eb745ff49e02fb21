/*
 * Draws a segmented selector that shows a serial number and lets the user pick sensor input 1 or,
 * when enabled, input 2, raising SelectedChanged when the choice changes. The choice is held in
 * Selected. The setters for availability, serial number and the two names call Refresh, so Paint
 * redraws from that state. MouseMove records the pointer position because Click carries none, and
 * the click handler picks a side from that stored X. Paint builds each segment from corner
 * circles, edge lines and native two-color gradients filled through the nested GradientFill
 * wrapper, then draws labels whose font is shrunk until it fits.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TORLANOR.ThermaPalm
{
    public partial class BluetoothSelection : UserControl
    {
        /// <summary>
        /// Only Input1 and Input2 are ever assigned by this class; Selected starts at Input1.
        /// </summary>
        internal enum SelectedInput
        {
            Unknown,
            Input1,
            Input2
        }
        /// <summary>
        /// Read by Paint to pick colors and by the click handler to decide whether a click changes
        /// anything. Writing this field directly neither raises SelectedChanged nor repaints.
        /// </summary>
        internal SelectedInput Selected = SelectedInput.Input1;

        private bool isInput2Available = false;
        internal bool IsInput2Available
        {
            get
            {
                return isInput2Available;
            }

            set
            {
                isInput2Available = value;

                // Turning input 2 off while it is selected falls back to Input1 and raises
                // SelectedChanged before repainting, so the selection does not stay on a side that
                // is no longer offered.
                if (!value && Selected == SelectedInput.Input2)
                {
                    Selected = SelectedInput.Input1;
                    this.SignalSelectedChange();
                }

                // Repaints on every assignment, even an unchanged one, because Paint switches
                // between the two-segment and three-segment layouts on this flag.
                this.Refresh();
            }
        }

        // This event will be raised when the user selects Sensor 1 or 2
        public event EventHandler SelectedChanged;

        public BluetoothSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ActiveBorder outlines the selected sensor segment and InActiveBorder an unselected one;
        /// CenterBorder outlines the dark serial-number segment.
        /// </summary>
        private readonly Pen ActiveBorder = new Pen(Color.FromArgb(15, 42, 79));
        private readonly Pen CenterBorder = new Pen(Color.FromArgb(0, 0, 0));
        private readonly Pen InActiveBorder = new Pen(Color.FromArgb(190, 190, 190));
        
        private string serialNumber = string.Empty;
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                // The serial number is the text drawn in the dark segment, so a change repaints at
                // once.
                serialNumber = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Corner radius in pixels: each corner is an ellipse of diameter radius * 2 (10 px) set in
        /// the corner, and the straight edges start radius pixels in from it.
        /// </summary>
        private int radius = 5;
        /// <summary>
        /// Default labels until Sensor1Name and Sensor2Name are assigned.
        /// </summary>
        private string sensor2Name = "2";
        private string sensor1Name = "1";

        /// <summary>
        /// Only the outer quarters react. With Width 639 the left zone is x 0..159 and the right
        /// zone x 477..638; clicks in between are ignored. Clicking the side that is already
        /// selected changes nothing and raises no event.
        /// </summary>
        private void BigToggleSwitch_Click(object sender, EventArgs e)
        {
            int leftLeft = 0;
            int leftRight = this.Width / 4;
            // Integer division first: 639 / 4 = 159, times 3 gives 477.
            int rightLeft = 3 * (this.Width / 4);
            int rightRight = this.Width - 1;

            // Switches back to Input1 only when Input2 is current.
            if (mouseX >= leftLeft && mouseX <= leftRight && Selected == SelectedInput.Input2)
            {
                Selected = SelectedInput.Input1;
                this.SignalSelectedChange();
                this.Refresh();
            }

            // Choosing Input2 also needs input 2 to be available, so in the single-sensor layout
            // the right-hand zone does nothing.
            if (mouseX >= rightLeft && mouseX <= rightRight && IsInput2Available && Selected == SelectedInput.Input1)
            {
                Selected = SelectedInput.Input2;
                this.SignalSelectedChange();
                this.Refresh();
            }
        }

        /// <summary>
        /// Last pointer position over the control, written by MouseMove. Click has no coordinates
        /// of its own and reads only mouseX from here.
        /// </summary>
        private int mouseX;
        private int mouseY;

        private void BigToggleSwitch_MouseMove(object sender, MouseEventArgs e)
        {
            this.mouseX = e.X;
            this.mouseY = e.Y;
        }

        /// <summary>
        /// Picks one of two layouts from isInput2Available: a wide sensor-1 segment beside a
        /// 70-pixel dark serial-number segment, or sensor 1, a dark middle serial segment and
        /// sensor 2. In both, outlines and corner circles are drawn first, gradients then fill the
        /// interior, and labels come last so they sit on top.
        /// </summary>
        private void BigToggleSwitch_Paint(object sender, PaintEventArgs e)
        {
            if (!this.isInput2Available)
            {
                // Width of the dark serial segment. With Width 639, rightLeft is 569 and that
                // segment spans x 569..638.
                int dividerX = 70;

                int leftLeft = 0;
                int rightLeft = this.Width - dividerX;
                int rightRight = this.Width - 1;

                int topTop = 0;
                int bottomBottom = this.Height - 1;

                // leftTop and topTop are both 0; both name the top edge.
                int leftTop = 0;

                // With no second sensor, the sensor-1 segment is always outlined as active.
                Pen border = ActiveBorder;

                // Draw Sensor1
                using (SolidBrush br = new SolidBrush(Selected == SelectedInput.Input1 ? Color.FromArgb(0x255FCB) : Color.FromArgb(0xCECECE)))
                    e.Graphics.FillEllipse(br, leftLeft, leftTop, radius * 2, radius * 2);
                using (SolidBrush br = new SolidBrush(Selected == SelectedInput.Input1 ? Color.FromArgb(0x6099EB) : Color.FromArgb(0xFAFAFA)))
                    e.Graphics.FillEllipse(br, leftLeft, bottomBottom - (radius * 2), radius * 2, radius * 2);
                e.Graphics.DrawEllipse(border, leftLeft, leftTop, radius * 2, radius * 2);
                e.Graphics.DrawEllipse(border, leftLeft, bottomBottom - (radius * 2), radius * 2, radius * 2);
                // Edges start radius pixels in from each corner so they meet the corner circles
                // instead of crossing them.
                e.Graphics.DrawLines(border, new Point[] { new Point(rightLeft, bottomBottom), new Point(leftLeft + radius, bottomBottom) });
                e.Graphics.DrawLines(border, new Point[] { new Point(leftLeft, bottomBottom - radius), new Point(leftLeft, leftTop + radius) });
                e.Graphics.DrawLines(border, new Point[] { new Point(leftLeft + radius, leftTop), new Point(rightLeft, leftTop) });

                Pen CenterBorder = this.CenterBorder;

                // Black
                using (SolidBrush br = new SolidBrush(Color.Black))
                    e.Graphics.FillEllipse(br, rightRight - (radius * 2), topTop, radius * 2, radius * 2);
                // The dark segment gets corner circles only on its right end; its left side joins
                // the sensor-1 segment.
                using (SolidBrush br = new SolidBrush(Color.Black))
                    e.Graphics.FillEllipse(br, rightRight - (radius * 2), bottomBottom - (radius * 2), radius * 2, radius * 2);
                e.Graphics.DrawEllipse(CenterBorder, rightRight - (radius * 2), topTop, radius * 2, radius * 2);
                e.Graphics.DrawEllipse(CenterBorder, rightRight - (radius * 2), bottomBottom - (radius * 2), radius * 2, radius * 2);
                e.Graphics.DrawLines(CenterBorder, new Point[] { new Point(rightLeft, bottomBottom), new Point(rightRight - radius, bottomBottom) });
                e.Graphics.DrawLines(CenterBorder, new Point[] { new Point(rightRight, bottomBottom - radius), new Point(rightRight, topTop + radius) });
                // The top edge stops at rightLeft - 1, next to where the sensor-1 top line ends.
                e.Graphics.DrawLines(CenterBorder, new Point[] { new Point(rightRight - radius, topTop), new Point(rightLeft - 1, topTop) });
        
                // The two rectangles work as a pair. The wide one starts 4 px in from the left
                // edge, and the 3-px strip covers x 1..4, starting 4 px down and stopping 3 px
                // above the bottom, so the square corner areas stay out of the fill.
                GradientFill.Fill(e.Graphics, new Rectangle(leftLeft + 4, leftTop + 1, rightLeft - leftLeft - 1, bottomBottom - leftTop - 1), Color.FromArgb(0x255FCB), Color.FromArgb(0x6099EB), GradientFill.FillDirection.TopToBottom);
                GradientFill.Fill(e.Graphics, new Rectangle(leftLeft + 1, leftTop + 4, 3, bottomBottom - leftTop - 7), Color.FromArgb(0x255FCB), Color.FromArgb(0x6099EB), GradientFill.FillDirection.TopToBottom);

                // This rectangle reaches the right edge, so it paints over most of the black
                // corner circles drawn above.
                GradientFill.Fill(e.Graphics, new Rectangle(rightLeft, leftTop + 1, rightRight - rightLeft + 1, bottomBottom - leftTop - 1), Color.Black, Color.DarkSlateGray, GradientFill.FillDirection.TopToBottom);

                // Both formats center text horizontally and vertically in its box; they are
                // disposed at the end of the branch.
                StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                StringFormat right = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

                // Starts from 10 pt and lets FindBestFitFont shrink it to the segment box.
                // Whichever font comes back is disposed by the using. The label is white when
                // Input1 is selected and black otherwise.
                using (Font newFont = FindBestFitFont(e.Graphics, this.Sensor1Name, new Font("Calibri", 10.0f, FontStyle.Bold), new Size(rightLeft - leftLeft, bottomBottom - leftTop)))
                using (SolidBrush br = new SolidBrush(Selected == SelectedInput.Input1 ? Color.White : Color.Black))
                {
                    e.Graphics.DrawString(this.Sensor1Name,
                                          newFont,
                                          br,
                                          new RectangleF(leftLeft, leftTop, rightLeft - leftLeft, bottomBottom - leftTop),
                                          center);
                }

                // The fit box is rightRight - rightLeft = 69 px wide, one less than the segment.
                using (Font newFont = FindBestFitFont(e.Graphics, this.serialNumber, new Font("Calibri", 10.0f, FontStyle.Bold), new Size(rightRight - rightLeft,
                                                                                                bottomBottom - leftTop)))
                using (SolidBrush br = new SolidBrush(Color.White))
                {
                    e.Graphics.DrawString(this.serialNumber,
                                          newFont,
                                          br,
                                          new RectangleF(rightLeft, leftTop, rightRight - rightLeft, bottomBottom - leftTop),
                                          right);
                }
                center.Dispose();
                right.Dispose();
            }
            else
            {
                // Three segments. With Width 639, leftRight = (639 - 70) / 2 = 284 and rightLeft =
                // 639 - 284 = 355, so sensor 1 covers x 0..284, the serial segment 284..355 and
                // sensor 2 355..638.
                int dividerX = 70;

                const int leftLeft = 0;
                int leftRight = (this.Width - dividerX) / 2;
                int rightLeft = this.Width - leftRight;
                int rightRight = this.Width - 1;

                const int topTop = 0;
                int bottomBottom = this.Height - 1;

                const int leftTop = 0;

                // The sensor-1 outline is active only when Input1 is the current choice.
                Pen border = InActiveBorder;

                if (Selected == SelectedInput.Input1)
                {
                    border = ActiveBorder;
                }

                // Draw Sensor1
                using (SolidBrush br = new SolidBrush(Selected == SelectedInput.Input1 ? Color.FromArgb(0x255FCB) : Color.FromArgb(0xCECECE)))
                    e.Graphics.FillEllipse(br, leftLeft, leftTop, radius * 2, radius * 2);
                using (SolidBrush br = new SolidBrush(Selected == SelectedInput.Input1 ? Color.FromArgb(0x6099EB) : Color.FromArgb(0xFAFAFA)))
                    e.Graphics.FillEllipse(br, leftLeft, bottomBottom - (radius * 2), radius * 2, radius * 2);
                e.Graphics.DrawEllipse(border, leftLeft, leftTop, radius * 2, radius * 2);
                e.Graphics.DrawEllipse(border, leftLeft, bottomBottom - (radius * 2), radius * 2, radius * 2);
                e.Graphics.DrawLines(border, new Point[] { new Point(leftRight, bottomBottom), new Point(leftLeft + radius, bottomBottom) });
                e.Graphics.DrawLines(border, new Point[] { new Point(leftLeft, bottomBottom - radius), new Point(leftLeft, leftTop + radius) });
                e.Graphics.DrawLines(border, new Point[] { new Point(leftLeft + radius, leftTop), new Point(leftRight, leftTop) });

                Pen CenterBorder = this.CenterBorder;

                // The middle segment gets only top and bottom lines; its sides are shared with the
                // two sensor segments.
                e.Graphics.DrawLine(CenterBorder, leftRight, topTop, rightLeft, topTop);
                e.Graphics.DrawLine(CenterBorder, leftRight, bottomBottom, rightLeft, bottomBottom);

                // The sensor-2 outline is active only when input 2 is both available and selected.
                Pen border2 = InActiveBorder;
                if (this.IsInput2Available && Selected == SelectedInput.Input2)
                {
                    border2 = ActiveBorder;
                }

                // Draw Sensor2
                using (SolidBrush br = new SolidBrush(Selected == SelectedInput.Input2 ? Color.FromArgb(0x255FCB) : Color.FromArgb(0xCECECE)))
                    e.Graphics.FillEllipse(br, rightRight - (radius * 2), topTop, radius * 2, radius * 2);
                using (SolidBrush br = new SolidBrush(Selected == SelectedInput.Input2 ? Color.FromArgb(0x6099EB) : Color.FromArgb(0xFAFAFA)))
                    e.Graphics.FillEllipse(br, rightRight - (radius * 2), bottomBottom - (radius * 2), radius * 2, radius * 2);
                e.Graphics.DrawEllipse(border2, rightRight - (radius * 2), topTop, radius * 2, radius * 2);
                e.Graphics.DrawEllipse(border2, rightRight - (radius * 2), bottomBottom - (radius * 2), radius * 2, radius * 2);
                e.Graphics.DrawLines(border2, new Point[] { new Point(rightLeft, bottomBottom), new Point(rightRight - radius, bottomBottom) });
                e.Graphics.DrawLines(border2, new Point[] { new Point(rightRight, bottomBottom - radius), new Point(rightRight, topTop + radius) });
                e.Graphics.DrawLines(border2, new Point[] { new Point(rightRight - radius, topTop), new Point(rightLeft, topTop) });

                // The selected side gets the selected-state gradient pair and the other side the
                // unselected pair, using the same 4-px inset and 3-px strip as the single-sensor
                // layout.
                if (Selected == SelectedInput.Input1)
                {
                    GradientFill.Fill(e.Graphics, new Rectangle(leftLeft + 4, leftTop + 1, leftRight - leftLeft - 1, bottomBottom - leftTop - 1), Color.FromArgb(0x255FCB), Color.FromArgb(0x6099EB), GradientFill.FillDirection.TopToBottom);
                    GradientFill.Fill(e.Graphics, new Rectangle(leftLeft + 1, leftTop + 4, 3, bottomBottom - leftTop - 7), Color.FromArgb(0x255FCB), Color.FromArgb(0x6099EB), GradientFill.FillDirection.TopToBottom);
                }
                else
                {
                    GradientFill.Fill(e.Graphics, new Rectangle(leftLeft + 4, leftTop + 1, leftRight - leftLeft - 1, bottomBottom - leftTop - 1), Color.FromArgb(0xCECECE), Color.FromArgb(0xFAFAFA), GradientFill.FillDirection.TopToBottom);
                    GradientFill.Fill(e.Graphics, new Rectangle(leftLeft + 1, leftTop + 4, 3, bottomBottom - leftTop - 7), Color.FromArgb(0xCECECE), Color.FromArgb(0xFAFAFA), GradientFill.FillDirection.TopToBottom);
                }

                if (Selected == SelectedInput.Input2)
                {
                    // Mirrored on the right: the wide rectangle ends at rightRight - 3, and the
                    // 3-px strip runs from there to the edge.
                    GradientFill.Fill(e.Graphics, new Rectangle(rightLeft + 1, leftTop + 1, rightRight - rightLeft - 4, bottomBottom - leftTop - 1), Color.FromArgb(0x255FCB), Color.FromArgb(0x6099EB), GradientFill.FillDirection.TopToBottom);
                    GradientFill.Fill(e.Graphics, new Rectangle(rightRight - 3, leftTop + 4, 3, bottomBottom - leftTop - 7), Color.FromArgb(0x255FCB), Color.FromArgb(0x6099EB), GradientFill.FillDirection.TopToBottom);
                }
                else
                {
                    GradientFill.Fill(e.Graphics, new Rectangle(rightLeft + 1, leftTop + 1, rightRight - rightLeft - 4, bottomBottom - leftTop - 1), Color.FromArgb(0xCECECE), Color.FromArgb(0xFAFAFA), GradientFill.FillDirection.TopToBottom);
                    GradientFill.Fill(e.Graphics, new Rectangle(rightRight - 3, leftTop + 4, 3, bottomBottom - leftTop - 7), Color.FromArgb(0xCECECE), Color.FromArgb(0xFAFAFA), GradientFill.FillDirection.TopToBottom);
                }
                // The dark middle gradient is drawn after both sensor fills and is one pixel wider
                // than rightLeft - leftRight, so it covers the joins with both neighbours.
                GradientFill.Fill(e.Graphics, new Rectangle(leftRight, leftTop + 1, rightLeft - leftRight + 1, bottomBottom - leftTop - 1), Color.Black, Color.DarkSlateGray, GradientFill.FillDirection.TopToBottom);

                StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

                using (Font newFont = FindBestFitFont(e.Graphics, this.Sensor1Name, new Font("Calibri", 10.0f, FontStyle.Bold), new Size(leftRight - leftLeft, bottomBottom - leftTop)))
                using (SolidBrush br = new SolidBrush(Selected == SelectedInput.Input1 ? Color.White : Color.Black))
                {
                    e.Graphics.DrawString(this.Sensor1Name,
                                          newFont,
                                          br,
                                          new RectangleF(leftLeft, leftTop, leftRight - leftLeft, bottomBottom - leftTop),
                                          center);
                }

                // The serial number is fitted to the middle segment, 71 px wide with Width 639.
                using (Font newFont = FindBestFitFont(e.Graphics, this.serialNumber, new Font("Calibri", 10.0f, FontStyle.Bold), new Size(rightLeft - leftRight,
                                                                                                bottomBottom - leftTop)))
                using (SolidBrush br = new SolidBrush(Color.White))
                {
                    e.Graphics.DrawString(this.serialNumber,
                                          newFont,
                                          br,
                                          new RectangleF(leftRight, leftTop, rightLeft - leftRight, bottomBottom - leftTop),
                                          center);
                }

                // The sensor-2 label is white when Input2 is selected and black otherwise.
                using (Font newFont = FindBestFitFont(e.Graphics, this.Sensor2Name, new Font("Calibri", 10.0f, FontStyle.Bold), new Size(rightRight - rightLeft,
                                                                                                bottomBottom - leftTop)))
                using (SolidBrush br = new SolidBrush(this.IsInput2Available ? Selected == SelectedInput.Input2 ? Color.White : Color.Black : Color.DarkGray))
                {
                    e.Graphics.DrawString(this.Sensor2Name,
                                          newFont,
                                          br,
                                          new RectangleF(rightLeft, leftTop, rightRight - rightLeft, bottomBottom - leftTop),
                                          center);
                }
                center.Dispose();
            }
        }

        /// <summary>
        /// Setting a name repaints immediately so the new label is fitted and drawn.
        /// </summary>
        internal string Sensor1Name
        {
            get
            {
                return sensor1Name;
            }
            set
            {
                this.sensor1Name = value;
                this.Refresh();
            }
        }

        internal string Sensor2Name
        {
            get
            {
                return sensor2Name;
            }
            set
            {
                this.sensor2Name = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Measures the text and, while it is too wide or too tall for proposedSize, replaces the
        /// font with one 10% smaller of the same face and style. If the first font already fits,
        /// that same instance is returned.
        /// </summary>
        private Font FindBestFitFont(Graphics g, String text, Font font, Size proposedSize)
        {
            while (true)
            {
                var calculatedSize = g.MeasureString(text, font);

                if (calculatedSize.Height <= proposedSize.Height &&
                    calculatedSize.Width <= proposedSize.Width)
                    break;

                var oldFont = font;

                // Sizes shrink geometrically: 10 pt becomes 9, then 8.1, then 7.29 and so on,
                // until both measured width and height fit.
                font = new Font(font.Name, (float)(font.Size * 0.9), font.Style);

                // The font just replaced is disposed, including the one the caller passed in, so
                // the argument must not be used after this call. The returned font belongs to the
                // caller.
                oldFont.Dispose();
            }

            return font;
        }

        private void SignalSelectedChange()
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null handler to invoke.
            EventHandler handler = this.SelectedChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Fills one rectangle with a two-color linear gradient through the native GDI GradientFill
        /// function, working on the device context behind a Graphics.
        /// </summary>
        private sealed class GradientFill
        {
            /// <summary>
            /// LeftToRight is 0 and TopToBottom is 1, the same values as GRADIENT_FILL_RECT_H and
            /// GRADIENT_FILL_RECT_V, so Fill passes the enum straight through as the native mode.
            /// </summary>
            public enum FillDirection
            {
                LeftToRight,
                TopToBottom
            }

            public static bool Fill(Graphics gr, Rectangle rc, Color startColor, Color endColor, FillDirection fillDir)
            {
                bool bRes = false;

                // The two vertices are the rectangle's opposite corners: top-left carries
                // startColor and bottom-right (rc.Right, rc.Bottom) carries endColor.
                NativeMethods.TRIVERTEX[] tvert = new NativeMethods.TRIVERTEX[2];
                tvert[0] = new NativeMethods.TRIVERTEX(rc.X, rc.Y, startColor);
                tvert[1] = new NativeMethods.TRIVERTEX(rc.Right, rc.Bottom, endColor);

                NativeMethods.GRADIENT_RECT[] gRect = new NativeMethods.GRADIENT_RECT[1];
                // The mesh entry refers to the vertices by index 0 and 1 in tvert.
                gRect[0] = new NativeMethods.GRADIENT_RECT(0, 1);

                // While the device context is held, the Graphics object cannot be used for GDI+
                // drawing, so it is released before returning to the caller's drawing calls.
                IntPtr hdc = gr.GetHdc();

                // Returns the native result; the Paint handler does not check it.
                bRes = NativeMethods.GradientFill(hdc, tvert, (uint)tvert.Length, gRect, (uint)gRect.Length, (uint)fillDir);

                gr.ReleaseHdc(hdc);

                return bRes;
            }

            /// <summary>
            /// Interop declarations for the native gradient call: the vertex and mesh structures
            /// plus the entry point.
            /// </summary>
            public sealed class NativeMethods
            {
                //http://msdn.microsoft.com/en-us/library/windows/desktop/dd145129(v=vs.85).aspx
                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Size = 16)]
                public struct TRIVERTEX
                {
                    /// <summary>
                    /// Sequential layout of two 4-byte ints and four 2-byte channels gives 16
                    /// bytes, matching Size = 16.
                    /// </summary>
                    public int x;
                    public int y;
                    public ushort Red;
                    public ushort Green;
                    public ushort Blue;
                    public ushort Alpha;

                    public TRIVERTEX(int x, int y, Color color)
                        : this(x, y, color.R, color.G, color.B, color.A)
                    { }

                    public TRIVERTEX(int x, int y, ushort red, ushort green, ushort blue, ushort alpha)
                    {
                        this.x = x;
                        this.y = y;
                        // Native color channels are 16 bits wide, so each 8-bit value moves into
                        // the high byte; 255 becomes 0xFF00 and 0x25 becomes 0x2500.
                        Red = (ushort)(red << 8);
                        Green = (ushort)(green << 8);
                        Blue = (ushort)(blue << 8);
                        Alpha = (ushort)(alpha << 8);
                    }
                };

                //http://msdn.microsoft.com/en-us/library/windows/desktop/dd145130(v=vs.85).aspx
                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
                public struct GRADIENT_RECT
                {
                    /// <summary>
                    /// Indices into the vertex array passed alongside, not coordinates.
                    /// </summary>
                    public uint UpperLeft;
                    public uint LowerRight;
                    public GRADIENT_RECT(uint ul, uint lr)
                    {
                        UpperLeft = ul;
                        LowerRight = lr;
                    }
                }

                /// <summary>
                /// SetLastError lets Marshal.GetLastWin32Error read the failure code after the call
                /// returns false.
                /// </summary>
                [DllImport("coredll.dll", SetLastError = true)]
                public static extern bool GradientFill(IntPtr hdc, TRIVERTEX[] pVertex, uint dwNumVertex, GRADIENT_RECT[] pMesh, uint dwNumMesh, uint dwMode);

                /// <summary>
                /// Native mode values for horizontal and vertical fills; the FillDirection members
                /// have the same numbers.
                /// </summary>
                public const int GRADIENT_FILL_RECT_H = 0x00000000;
                public const int GRADIENT_FILL_RECT_V = 0x00000001;
            }
        }
    }
}
