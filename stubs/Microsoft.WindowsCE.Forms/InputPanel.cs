// Stands in for Microsoft.WindowsCE.Forms.InputPanel of the .NET Compact Framework (the soft
// keyboard of a Windows CE device). This machine has no soft keyboard: the panel only keeps the
// Enabled flag its callers set and reports the whole working area as the visible desktop.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : Component
    {
        private bool enabled;

        public InputPanel()
        {
        }

        public InputPanel(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public event EventHandler EnabledChanged;

        /// <summary>Whether the soft keyboard is shown; setting a new value raises EnabledChanged.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The desktop area the keyboard leaves free: with no keyboard here, all of it.</summary>
        public Rectangle VisibleDesktop
        {
            get { return Screen.PrimaryScreen.WorkingArea; }
        }
    }
}
