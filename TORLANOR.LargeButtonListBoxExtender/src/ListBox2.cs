using System;
using System.Windows.Forms;

namespace TORLANOR.LargeButtonListBoxExtender
{
    /* A Note:
     * This class hooks the parent's WM_COMMAND messages and watches for the LBN_DBLCLK
     * notification, which is the true event that happens when we have a double-click.
     * The parent then just gets a normal event, the way it's supposed to.
     */

    /// <summary>
    /// ListBox that raises DoubleClick2 when the list box is double-clicked.
    /// </summary>
    public class ListBox2 : ListBox
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Remembered so the WM_COMMAND hook can be removed from the old parent when the control is
        /// moved.
        /// </summary>
        private Control prevParent = null; // need to drop the hook on the old Parent

        //quick double-click event override
        public event EventHandler DoubleClick2;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Removing the control from its parent raises ParentChanged, which unhooks the parent.
            base.Dispose(disposing);
            base.ParentChanged -= new EventHandler(ListBox2_ParentChanged);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        public ListBox2()
            : base()
        {
            this.prevParent = null;

            InitializeComponent();

            // Double-click notifications go to the parent window as WM_COMMAND, so the hook can
            // only be placed once a parent exists.
            this.ParentChanged += new EventHandler(ListBox2_ParentChanged);
        }

        /// <summary>
        /// This function updates us on the fact that the parent has changed,
        /// giving us a hook onto its event queue.
        /// </summary>
        /// <param name="sender">Ourselves</param>
        /// <param name="e">Empty EventHandler</param>
        private void ListBox2_ParentChanged(object sender, EventArgs e)
        {

            if (prevParent != null)
            {
                // Unhook before re-hooking, or the old parent would keep calling this handler.
                WndProcHooker.UnhookWndProc(prevParent, Win32.WM_COMMAND);
            }

            prevParent = this.Parent;

            if (this.Parent != null)
            {
                // Only WM_COMMAND is hooked. All other parent messages are left alone.
                WndProcHooker.HookWndProc(this.Parent, new WndProcHooker.WndProcCallback(HookedMessageHandler), Win32.WM_COMMAND);
            }
        }

        /// <summary>
        /// This is the call that actually receives the hooked Windows messages for a particular parent.
        /// It has the power to suppress the rest of the objects from getting the event
        /// </summary>
        /// <param name="hwnd">The hwnd of the window that received the event</param>
        /// <param name="msg">The event code msg of the window</param>
        /// <param name="wParam">msg-specific direct info, as most often used</param>
        /// <param name="lParam">msg-specific indirect info, as most often used</param>
        /// <param name="handled">Set to false if the event should be allowed through to underlying objects, or true if it should be stopped, in which case the returned int will be sent to the WndProc() caller instead of what the would normal get from the DefWndProc() call</param>
        /// <returns>See handled; the value that is passed to WndProc() if we are intercepting the event</returns>
        private int HookedMessageHandler(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled)
        {
            // LBN_DBLCLK arrives in the high word of wParam, and lParam carries the sending list
            // box's handle. The handle check keeps sibling list boxes on the same parent from
            // triggering this event.
            if (Win32.HIWORD(wParam) == Win32.LBN_DBLCLK &&
                (IntPtr)lParam == this.Handle)
            {
                //Message is destined for us, and it's a double-click notification
                if (DoubleClick2 != null)
                    DoubleClick2(this, new EventArgs());

                // Marked handled, so the parent's own processing never sees this double-click.
                // Other WM_COMMAND notifications pass through.
                handled = true; //We've processed this event, so the parent will never get it.
                return 0; 
            }

            handled = false;
            return 0;
        }
    }
}
