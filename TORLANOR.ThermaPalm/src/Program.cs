using System;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm
{
    internal static class Program
    {
        /// <summary>
        /// Start flow: the intro (contact details, disclaimer or continue), the disclaimer unless
        /// its "do not show" tick is stored, the operator choice, then the main form.
        /// </summary>
        [STAThread]
        internal static void Main()
        {
            DialogResult choice;
            using (IntroForm intro = new IntroForm())
            {
                choice = intro.ShowDialog();
            }
            if (choice == DialogResult.No)
            {
                using (AboutForm about = new AboutForm(true))
                {
                    about.ShowDialog();
                }
            }
            if ((choice == DialogResult.Yes || !Settings.DoNotShowDisclaimer) && !AcceptDisclaimer())
            {
                return;
            }
            using (TabletIntro operatorChoice = new TabletIntro())
            {
                if (operatorChoice.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
            }
            Application.Run(new InstrumentForm());
        }

        /// <summary>
        /// Shows the disclaimer and stores its tick: OK is accepted with "do not show this next
        /// time", Yes accepted without it; anything else declines.
        /// </summary>
        internal static bool AcceptDisclaimer()
        {
            using (DisclaimerForm disclaimer = new DisclaimerForm())
            {
                disclaimer.doNotShowChecked = Settings.DoNotShowDisclaimer;
                DialogResult result = disclaimer.ShowDialog();
                if (result != DialogResult.OK && result != DialogResult.Yes)
                {
                    return false;
                }
                Settings.DoNotShowDisclaimer = result == DialogResult.OK;
                return true;
            }
        }
    }
}
