using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TORLANOR
{
    /// <summary>
    /// Shows one topic of the program's help file. The file holds each topic under a heading whose
    /// id is the topic name; the topic's text runs to the next heading.
    /// </summary>
    public static class Help2
    {
        /// <param name="parent">The form the help belongs to.</param>
        /// <param name="path">The help file, a plain path or a file: URI as CodeBase gives it.</param>
        /// <param name="topic">The id of the topic's heading.</param>
        public static void ShowHelp(Control parent, string path, string topic)
        {
            if (path.StartsWith("file:"))
            {
                path = path.Substring("file:".Length);
            }
            string html = File.ReadAllText(path);
            Match found = Regex.Match(html, "<h2 id=\"" + topic + "\">(.*?)</h2>(.*?)(?=<h2|</body>)", RegexOptions.Singleline);
            string text = Regex.Replace(found.Groups[2].Value, "<[^>]+>", "").Trim();

            using (Form helpForm = new Form())
            {
                TextBox textBox = new TextBox();
                textBox.Multiline = true;
                textBox.ReadOnly = true;
                textBox.ScrollBars = ScrollBars.Vertical;
                textBox.Dock = DockStyle.Fill;
                textBox.Text = Regex.Replace(text, "\\s*\n\\s*", "\r\n\r\n");
                Button okButton = new Button();
                okButton.Text = "OK";
                okButton.Dock = DockStyle.Bottom;
                okButton.DialogResult = DialogResult.OK;
                helpForm.Text = found.Groups[1].Value;
                helpForm.ClientSize = new Size(240, 268);
                helpForm.Controls.Add(textBox);
                helpForm.Controls.Add(okButton);
                helpForm.AcceptButton = okButton;
                helpForm.CancelButton = okButton;
                helpForm.ShowDialog(parent);
            }
        }
    }
}
