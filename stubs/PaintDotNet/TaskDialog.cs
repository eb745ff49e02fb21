// Stand-in for Paint.NET's TaskDialog and TaskButton (PaintDotNet.Core), which can't be had here:
// a small WinForms dialog showing the intro text and one button per TaskButton (its image and
// action text, the explanation beneath); Show returns the button clicked, or null when the dialog
// is closed without a choice.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PaintDotNet
{
    public class TaskButton
    {
        private readonly Image image;
        private readonly string actionText;
        private readonly string explanationText;

        public TaskButton(Image image, string actionText, string explanationText)
        {
            this.image = image;
            this.actionText = actionText;
            this.explanationText = explanationText;
        }

        internal Image Image
        {
            get { return image; }
        }

        public string ActionText
        {
            get { return actionText; }
        }

        internal string ExplanationText
        {
            get { return explanationText; }
        }
    }

    public static class TaskDialog
    {
        public static TaskButton Show(IWin32Window owner, Icon formIcon, string formTitle, Image taskImage, string introText,
            TaskButton[] taskButtons, TaskButton acceptButton, TaskButton cancelButton)
        {
            TaskButton result = null;
            using (Form form = new Form())
            {
                form.Text = formTitle;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ClientSize = new Size(420, 80 + taskButtons.Length * 64);
                if (formIcon != null)
                    form.Icon = formIcon;

                int left = 12;
                if (taskImage != null)
                {
                    form.Controls.Add(new PictureBox { Image = taskImage, Location = new Point(12, 12), Size = taskImage.Size });
                    left += taskImage.Width + 8;
                }
                form.Controls.Add(new Label { Text = introText, Location = new Point(left, 12), Size = new Size(408 - left, 56) });

                int top = 72;
                foreach (TaskButton taskButton in taskButtons)
                {
                    TaskButton chosen = taskButton;
                    Button button = new Button
                    {
                        Text = taskButton.ActionText,
                        Image = taskButton.Image,
                        ImageAlign = ContentAlignment.MiddleLeft,
                        TextAlign = ContentAlignment.MiddleLeft,
                        TextImageRelation = TextImageRelation.ImageBeforeText,
                        Location = new Point(12, top),
                        Size = new Size(396, 32)
                    };
                    button.Click += delegate
                    {
                        result = chosen;
                        form.DialogResult = DialogResult.OK;
                    };
                    form.Controls.Add(button);
                    form.Controls.Add(new Label { Text = taskButton.ExplanationText, Location = new Point(48, top + 34), Size = new Size(360, 24) });
                    if (taskButton == acceptButton)
                        form.AcceptButton = button;
                    if (taskButton == cancelButton)
                        form.CancelButton = button;
                    top += 64;
                }
                form.ShowDialog(owner);
            }
            return result;
        }
    }
}
