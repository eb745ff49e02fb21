/*
 * Shows a borderless white banner with a bold label and a black rounded border along the bottom of
 * the primary screen's working area. The form and label heights are scaled from the system font
 * size in pixels. SystemFontSizeInPixels reads that size through a native shell call and falls
 * back to 11 pixels when the export is missing or the call fails. The constructor scales the
 * designer layout. The Load and Resize handlers then stretch the form to the full screen width,
 * pin it near the bottom, re-centre the label and repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
namespace TORLANOR {
    public class ScanningWindow : Form  {
        /// <summary>
        /// Native declarations for the shell metric query and for the loader functions that check
        /// the query's export exists before it is called.
        /// </summary>
        private class NativeMethods {
            private NativeMethods() { }
            /// <summary>
            /// Selector values for the metric kind; only the pixel selector is used, and S_OK is
            /// compared with the call's return to detect success.
            /// </summary>
            public static uint SHUIM_FONTSIZE_POINT = 1;
            public static uint SHUIM_FONTSIZE_PIXELS = 2;
            public static IntPtr S_OK = (System.IntPtr)0;

            [DllImport("Aygshell.dll", SetLastError = true)]
            public static extern IntPtr SHGetUIMetrics(uint shuim, ref
                    uint pointSize, uint cbBuggerSize, IntPtr pcbRequired);

            [DllImport("coredll.dll", EntryPoint = "GetProcAddressW", SetLastError = true)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);
            [DllImport("coredll.dll", EntryPoint = "LoadLibraryW", SetLastError = true)]
            internal static extern IntPtr LoadLibrary(string lpszLib);
            [DllImport("coredll.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
            internal static extern int FreeLibrary(IntPtr hModule);
        }

        private Label SPLabel;
        /// <summary>
        /// Set once the native call throws. From then on every read of SystemFontSizeInPixels
        /// returns 11 without touching native code, and being static the result is shared by every
        /// window.
        /// </summary>
        private static bool SystemFontSizeInPixelsFails;

        
        public ScanningWindow()
            : base() {
            this.InitializeComponent();
            // The designer height assumes an 11-pixel system font, so it is rescaled by the real
            // pixel size; multiplying first rounds only the result, e.g. 50 * 22 / 11 = 100.
            this.Height = this.Height * (int)SystemFontSizeInPixels / 11;
            // Same rescale as the form height, so the label grows with the system font: 34 * 22 /
            // 11 = 68.
            SPLabel.Height = (SPLabel.Height * (int)SystemFontSizeInPixels / 11);
            // Centres the label in the rescaled height, e.g. (100 - 68) / 2 = 16.
            SPLabel.Top = (this.Height - SPLabel.Height) / 2;
            // The label takes the middle 80 percent of the form width with a 10 percent left
            // margin, e.g. a 200-pixel form gives a 160-pixel label at x = 20.
            SPLabel.Width = (this.Width * 8) / 10;
            SPLabel.Left = (this.Width) / 10;
        }
        /// <summary>
        ///	Returns the actual font size in pixels for this system.
        /// </summary>
        [CLSCompliantAttribute(false)]
        public static uint SystemFontSizeInPixels {
            get {
                // 11 is the fallback on every failure path and matches the size the designer
                // layout assumes, so a fallback leaves the layout unscaled.
                uint returnValue = 0;

                if (SystemFontSizeInPixelsFails) {
                    return 11;
                }

                // The export is looked up with LoadLibrary and GetProcAddress first, so a device
                // without it gets 11 without calling it; this lookup repeats on each read until a
                // call has thrown.
                if (NativeEntryPointExists("Aygshell.dll", "SHGetUIMetrics") == false)
                    return 11;

                try {
                // The third argument is the buffer size in bytes, 4 for the uint. A result other
                // than S_OK yields 11 but does not set the failure flag, so the next read tries
                // again.
                if (NativeMethods.SHGetUIMetrics(NativeMethods.SHUIM_FONTSIZE_PIXELS,
                        ref returnValue, 4, (System.IntPtr)0)
                        == NativeMethods.S_OK)
                    SystemFontSizeInPixelsFails = false;
                    else
                        returnValue = 11;
                }
                catch (System.MissingMethodException me)
                {
                    // Either exception means the call cannot be made here, so the flag is set and
                    // later reads skip the native call.
                    returnValue = 11;
                    SystemFontSizeInPixelsFails = true;
                }
                catch (System.NotSupportedException me)
                {
                    returnValue = 11;
                    SystemFontSizeInPixelsFails = true;
                }

                return returnValue;
            }
        }
        /// <summary>
        /// True only when the library loads and exports the named function; a library that fails to
        /// load gives false, and a loaded one is freed in the finally block whatever the lookup
        /// returns.
        /// </summary>
        static bool NativeEntryPointExists(string libraryName, string functionName)
        {
            IntPtr lib = NativeMethods.LoadLibrary(libraryName);
            if (lib != IntPtr.Zero)
            {
                try
                {
                    return NativeMethods.GetProcAddress(lib, functionName) != IntPtr.Zero;
                }
                finally
                {
                    NativeMethods.FreeLibrary(lib);
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a 200 by 50 client area and a 200 by 34 label, which the constructor
        /// then scales. The Load, Paint and Resize handlers are wired here.
        /// </summary>
        private void InitializeComponent() {
            this.SPLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // SPLabel
            // 
            this.SPLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.SPLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold);
            this.SPLabel.Location = new System.Drawing.Point(0, 16);
            this.SPLabel.Name = "SPLabel";
            this.SPLabel.Size = new System.Drawing.Size(200, 34);
            this.SPLabel.Text = "Scanning Probe...";
            this.SPLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ScanningWindow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(200, 50);
            this.Controls.Add(this.SPLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ScanningWindow";
            this.Text = "Scanning Window";
            this.Load += new System.EventHandler(this.ScanningWindow_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ScanningWindow_Paint);
            this.Resize += new System.EventHandler(this.ScanningWindow_Resize);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Straight black lines run along each edge between the corners, and each corner gets a
        /// white-filled, black-outlined 10 by 10 circle. A white octagon through the corner
        /// midpoints is then filled over them, covering the part of each circle inside the border
        /// so mainly its outer arc stays visible.
        /// </summary>
        private void ScanningWindow_Paint(object sender, PaintEventArgs e) {
            Size roundedCorners = new Size(10, 10);
            Color borderColor = this.ForeColor;
            Pen borderPen = new Pen(Color.Black);
            // The border is inset 5 pixels on each side horizontally and sized from the client
            // area. Width and height are then reduced by one so the right and bottom edges stay
            // inside the window.
            Rectangle borderRect = new Rectangle(5, 0, this.ClientSize.Width-10, this.ClientSize.Height);
            borderRect.Width--;
            borderRect.Height--;
            // With a 200 by 50 client area the rectangle spans x = 5 to Right = 194 and y = 0 to
            // Bottom = 49, so the top-right octagon points are (189, 1) and (194, 5). The top and
            // left points sit one pixel inside so the fill leaves those edge lines visible.
            Point[] curvePoints = new Point[8];
            curvePoints[0].X = borderRect.Left + roundedCorners.Width / 2;
            curvePoints[0].Y = borderRect.Top + 1;
            curvePoints[1].X = borderRect.Right - (roundedCorners.Width / 2);
            curvePoints[1].Y = borderRect.Top + 1;
            curvePoints[2].X = borderRect.Right;
            curvePoints[2].Y = borderRect.Top + roundedCorners.Height / 2;
            curvePoints[3].X = borderRect.Right;
            curvePoints[3].Y = borderRect.Bottom - (roundedCorners.Height / 2);
            curvePoints[4].X = borderRect.Right - (roundedCorners.Width / 2);
            curvePoints[4].Y = borderRect.Bottom;
            curvePoints[5].X = borderRect.Left + (roundedCorners.Width / 2);
            curvePoints[5].Y = borderRect.Bottom;
            curvePoints[6].X = borderRect.Left + 1;
            curvePoints[6].Y = borderRect.Bottom - (roundedCorners.Height / 2);
            curvePoints[7].X = borderRect.Left + 1;
            curvePoints[7].Y = borderRect.Top + (roundedCorners.Height / 2);
            Brush brush = new SolidBrush(Color.White);
            e.Graphics.DrawLine(borderPen, borderRect.Left + roundedCorners.Width / 2, borderRect.Top, borderRect.Right - roundedCorners.Width / 2, borderRect.Top);
            e.Graphics.FillEllipse(brush, borderRect.Right - roundedCorners.Width, borderRect.Top, roundedCorners.Width, roundedCorners.Height); // x, y, width, height
            e.Graphics.DrawEllipse(borderPen, borderRect.Right - roundedCorners.Width, borderRect.Top, roundedCorners.Width, roundedCorners.Height); // x, y, width, height
            e.Graphics.DrawLine(borderPen, borderRect.Right, borderRect.Top + roundedCorners.Height / 2, borderRect.Right, borderRect.Bottom - roundedCorners.Height / 2); // x1,y1,x2,y2
            e.Graphics.FillEllipse(brush, borderRect.Right - roundedCorners.Width, borderRect.Bottom - roundedCorners.Height, roundedCorners.Width, roundedCorners.Height); // x, y, width, height
            e.Graphics.DrawEllipse(borderPen, borderRect.Right - roundedCorners.Width, borderRect.Bottom - roundedCorners.Height, roundedCorners.Width, roundedCorners.Height); // x, y, width, height
            e.Graphics.DrawLine(borderPen, borderRect.Right - roundedCorners.Width / 2, borderRect.Bottom, borderRect.Left + roundedCorners.Width / 2, borderRect.Bottom);
            e.Graphics.FillEllipse(brush, borderRect.Left, borderRect.Bottom - roundedCorners.Height, roundedCorners.Width, roundedCorners.Height); // x, y, width, height
            e.Graphics.DrawEllipse(borderPen, borderRect.Left, borderRect.Bottom - roundedCorners.Height, roundedCorners.Width, roundedCorners.Height); // x, y, width, height
            e.Graphics.DrawLine(borderPen, borderRect.Left, borderRect.Bottom - roundedCorners.Height / 2, borderRect.Left, borderRect.Top + roundedCorners.Height / 2);
            e.Graphics.FillEllipse(brush, borderRect.Left, borderRect.Top, roundedCorners.Width, roundedCorners.Height); // x, y, width, height
            e.Graphics.DrawEllipse(borderPen, borderRect.Left, borderRect.Top, roundedCorners.Width, roundedCorners.Height); // x, y, width, height
            e.Graphics.FillPolygon( brush,curvePoints);
            // The pen and brush are created on every paint and released here; the Graphics object
            // belongs to the event and is left alone.
            brush.Dispose();
            borderPen.Dispose();

        }
       private void ScanningWindow_Load(object sender, EventArgs e) {
            // Pins the form 5 pixels above the bottom of the working area at its full width. The
            // label is centred on the working-area width, which is read before the form width is
            // set.
            this.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - this.Height - 5;
            SPLabel.Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - SPLabel.Width) / 2;
            this.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            // Centres the label within the rescaled form height.
            SPLabel.Top = (this.Height -SPLabel.Height) / 2;
            Invalidate();
        }

        /// <summary>
        /// Repeats the Load placement whenever the size changes, keeping the form pinned to the
        /// bottom and full screen width.
        /// </summary>
        private void ScanningWindow_Resize(object sender, EventArgs e) {
            this.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - this.Height - 5;
            SPLabel.Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - SPLabel.Width) / 2;
            this.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            // Here the label is centred within four times the font size instead of the form
            // height. uint minus int is computed as long, so a taller label keeps its sign: with
            // 11 pixels, (44 - 34) / 2 = 5, and with a 68-pixel label, (44 - 68) / 2 = -12.
            SPLabel.Top = (int)( 4*SystemFontSizeInPixels - SPLabel.Height) / 2;
            Invalidate();
        }
    }
}
