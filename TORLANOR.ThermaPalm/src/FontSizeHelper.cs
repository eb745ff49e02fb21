using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TORLANOR.ThermaPalm {
    /// <summary>Scaling your form for the font size</summary>
    public sealed class FontSizeHelper {
        private class NativeMethods {
            [DllImport("Aygshell.dll", SetLastError = true)]
            public static extern IntPtr SHGetUIMetrics(uint shuim, ref uint pointSize, uint cbBuggerSize, IntPtr pcbRequired);

            private NativeMethods() { }

            /// <summary>Retrieve the FontSizeInPoint system parameter.</summary>
            public static uint SHUIM_FONTSIZE_POINT = 0x0000001;

            /// <summary>Retrieve the FontSizeInPixels system parameter.</summary>
            public static uint SHUIM_FONTSIZE_PIXELS = 0x0000002;

            /// <summary>Success return value for SHGetUIMetrics</summary>
            public static IntPtr S_OK = IntPtr.Zero;
        } // class: NativeMethods

        private FontSizeHelper() { }

        [CLSCompliant(false)]
        public static uint SystemFontSizeInPoints {
            get {
                uint result = 0;
                try {
                    // Asks for one 4-byte uint, in hundredths of a point (825 is 8.25 pt). Any
                    // non-S_OK result returns the fallback below, 8 pt.
                    if (NativeMethods.SHGetUIMetrics(NativeMethods.SHUIM_FONTSIZE_POINT, ref result, 4, IntPtr.Zero) == NativeMethods.S_OK)
                        return result;
                    else
                        return 8 * 100; // This is usually about what you get.
                } catch (MissingMethodException) {
                    // Thrown when Aygshell or the export is not present on the device. The
                    // fallback is in the call's unit, hundredths of a point.
                    return 8 * 100;
                } catch (NotSupportedException) {
                    return 8 * 100;
                }
            } // get
        } // property: SystemFontSizeInPoints

        [CLSCompliant(false)]
        public static uint SystemFontSizeInPixels {
            get {
                try {
                    // Once the call has thrown, later reads skip it and return the fallback at
                    // once.
                    if (SystemFontSizeInPixelsFails) {
                        return 11;
                    }
                    uint result = 0;
                    // A failed call returns 11 without setting the failure flag, so the next read
                    // tries again.
                    uint final = NativeMethods.SHGetUIMetrics(NativeMethods.SHUIM_FONTSIZE_PIXELS, ref result, 4, IntPtr.Zero) == NativeMethods.S_OK ? result : 11;
                    SystemFontSizeInPixelsFails = false;
                    return final;
                } catch (MissingMethodException) {
                    SystemFontSizeInPixelsFails = true;
                    return 11;
                } catch (NotSupportedException) {
                    SystemFontSizeInPixelsFails = true;
                    return 11;
                }
            } // get
        } // property: SystemFontSizeInPixels

        /// <summary>
        /// Public and writable, so callers can force the 11-pixel fallback.
        /// </summary>
        public static bool SystemFontSizeInPixelsFails = false;

        /// <summary>
        /// The key must be in originalSize or the lookup throws. Sizes are scaled relative to 11
        /// pixels, the fallback size.
        /// </summary>
        internal static void ScaleForFontSize(Control thecontrol, Dictionary<Control, Size> originalSize) {
            int fontPixels = (int)FontSizeHelper.SystemFontSizeInPixels;
            // Multiplied before the integer division, so only the final result is rounded down.
            // For height 100 and fontPixels 13: 100 * 13 = 1300, then 1300 / 11 = 118.
            thecontrol.Height = originalSize[thecontrol].Height * fontPixels / 11;
            thecontrol.Width = originalSize[thecontrol].Width * fontPixels / 11;
            // Labels get 10 extra pixels of height after scaling.
            if (thecontrol is Label)
                thecontrol.Height += 10;
        } // method: ScaleForFontSize
    }
}
