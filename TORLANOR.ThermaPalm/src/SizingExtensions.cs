/*
 * Works out how large a control must be to show its content and grows it to fit. Each
 * GetMinimumSize overload measures text with a Graphics taken from the control itself or from its
 * parent, then adds a fixed margin for that type; the PictureBox overload uses its image size
 * instead. EnsureAllTextShown picks the overloads by runtime type and only ever enlarges Width and
 * Height, never shrinking a control that is already big enough.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TORLANOR.RounderButtons.CF2;

namespace TORLANOR.ThermaPalm {
    public static class SizingExtensions {
        [CLSCompliant(false)]
        public static Size GetMinimumSize(this RoundedButtons value) {
            using (Graphics graph = value.CreateGraphics()) {
                Font font = value.Font2 ?? value.Font ?? new Font("Tahoma", 12, FontStyle.Regular);
                string text = value.Text2;
                if (String.IsNullOrEmpty(text))
                    text = value.Text;
                if (String.IsNullOrEmpty(text))
                    text = String.Empty;
                SizeF size = graph.MeasureString(text, font);
                return new Size((int)size.Width + 10, (int)size.Height + 10);
            }
        } // method: GetMinimumSize

        /// <summary>
        /// Returns the bare measured text size with no margin, truncated to whole pixels. The
        /// Graphics comes from the parent, so the label must already have one; a null Parent throws
        /// NullReferenceException.
        /// </summary>
        public static Size GetMinimumSize(this Label value) {
            using (Graphics graph = value.Parent.CreateGraphics()) {
                SizeF size = graph.MeasureString(value.Text, value.Font);
                return new Size((int)size.Width, (int)size.Height);
            }
        } // method: GetMinimumSize

        /// <summary>
        /// Reports the image's own pixel size; with no image it returns 0 by 0, which never
        /// enlarges a control in EnsureAllTextShown.
        /// </summary>
        public static Size GetMinimumSize(this PictureBox value) {
            if (value.Image != null)
                return value.Image.Size;
            return new Size(0, 0);
        } // method: GetMinimumSize

        /// <summary>
        /// Height is raised to at least SystemInformation.MenuHeight, and width gets 25 pixels
        /// beyond the text; the CheckBox overload below uses the same rule.
        /// </summary>
        public static Size GetMinimumSize(this RadioButton value) {
            using (Graphics graph = value.Parent.CreateGraphics()) {
                SizeF size = graph.MeasureString(value.Text, value.Font);
                if (size.Height < SystemInformation.MenuHeight) {
                    size.Height = SystemInformation.MenuHeight;
                }
                return new Size((int)size.Width + 25, (int)size.Height);
            }
        } // method: GetMinimumSize

        public static Size GetMinimumSize(this CheckBox value) {
            using (Graphics graph = value.Parent.CreateGraphics()) {
                SizeF size = graph.MeasureString(value.Text, value.Font);
                if (size.Height < SystemInformation.MenuHeight) {
                    size.Height = SystemInformation.MenuHeight;
                }
                return new Size((int)size.Width + 25, (int)size.Height);
            }
        } // method: GetMinimumSize

        /// <summary>
        /// Same MenuHeight floor as the check box but no width margin, and 5 pixels are added after
        /// the floor: a 12-pixel text height with a 26-pixel menu height gives 31.
        /// </summary>
        public static Size GetMinimumSize(this LinkLabel value) {
            using (Graphics graph = value.Parent.CreateGraphics()) {
                SizeF size = graph.MeasureString(value.Text, value.Font);
                if (size.Height < SystemInformation.MenuHeight) {
                    size.Height = SystemInformation.MenuHeight;
                }
                return new Size((int)size.Width, (int)size.Height + 5);
            }
        } // method: GetMinimumSize

        /// <summary>
        /// Every type test runs in turn instead of stopping at the first match, so a control
        /// matching several tests is enlarged by each and ends at the largest minimum. Width and
        /// height are compared separately: a 100 by 10 control with a minimum of 80 by 20 becomes
        /// 100 by 20. Controls matching none of the types are left unchanged.
        /// </summary>
        public static void EnsureAllTextShown(this Control value) {
            if (value is LinkLabel) {
                LinkLabel control = value as LinkLabel;
                Size size = control.GetMinimumSize();
                if (control.Width < size.Width) {
                    control.Width = size.Width;
                }
                if (control.Height < size.Height) {
                    control.Height = size.Height;
                }
            } // if LinkLabel

            if (value is CheckBox) {
                CheckBox control = value as CheckBox;
                Size size = control.GetMinimumSize();
                if (control.Width < size.Width) {
                    control.Width = size.Width;
                }
                if (control.Height < size.Height) {
                    control.Height = size.Height;
                }
            } // if CheckBox

            if (value is RadioButton) {
                RadioButton control = value as RadioButton;
                Size size = control.GetMinimumSize();
                if (control.Width < size.Width) {
                    control.Width = size.Width;
                }
                if (control.Height < size.Height) {
                    control.Height = size.Height;
                }
            } // if RadioButton

            if (value is PictureBox) {
                PictureBox control = value as PictureBox;
                Size size = control.GetMinimumSize();
                if (control.Width < size.Width) {
                    control.Width = size.Width;
                }
                if (control.Height < size.Height) {
                    control.Height = size.Height;
                }
            } // if PictureBox

            if (value is Label) {
                Label control = value as Label;
                Size size = control.GetMinimumSize();
                if (control.Width < size.Width) {
                    control.Width = size.Width;
                }
                if (control.Height < size.Height) {
                    control.Height = size.Height;
                }
            } // if Label
            if (value is RoundedButtons) {
                RoundedButtons control = value as RoundedButtons;
                Size size = control.GetMinimumSize();
                if (control.Width < size.Width) {
                    control.Width = size.Width;
                }
                if (control.Height < size.Height) {
                    control.Height = size.Height;
                }
            } // if RoundedButtons
        } // method: EnsureAllTextShown
    } // class: SizingExtensions

} // namespace: TORLANOR.ThermaPalm
