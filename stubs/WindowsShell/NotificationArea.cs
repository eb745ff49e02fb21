// Stand-in for the Windows shell's notification area. On Windows, Explorer draws a tray icon's
// balloon and keeps it up for its time (10 s at least) even after the program that showed it has
// ended. Under Mono the program draws its balloons itself, only while it handles window messages,
// and a tray icon still shown at the end makes Mono's finalizer fail once the display connection
// is gone. So this entry point runs the program's own Program.Main, keeps the balloons it left on
// screen until they time out, and then ends the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace WindowsShell
{
    internal static class NotificationArea
    {
        [STAThread]
        private static void Main()
        {
            Type program = typeof(NotificationArea).Assembly.GetTypes().Single(t => t.Name == "Program");
            program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
            const BindingFlags inside = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            Func<IEnumerable<Form>> balloons = () => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "BalloonWindow");
            List<NotifyIcon> trayIcons = new List<NotifyIcon>();
            foreach (Form balloon in balloons())
            {
                Control iconWindow = Control.FromHandle((IntPtr)balloon.GetType().GetProperty("OwnerHandle", inside).GetValue(balloon, null));
                if (iconWindow != null)
                    trayIcons.Add((NotifyIcon)iconWindow.GetType().GetField("owner", inside).GetValue(iconWindow));
            }
            while (Application.OpenForms.Cast<Form>().Any(f => f.Visible))
            {
                Application.DoEvents();
                // Under Mono a balloon whose time runs out while a modal dialog is open stops its
                // timer but stays on screen; Explorer would have taken it down, so close it here.
                foreach (Form balloon in balloons().Where(f => f.Visible
                    && !((System.Windows.Forms.Timer)f.GetType().GetField("timer", inside).GetValue(f)).Enabled).ToList())
                    balloon.Close();
                Thread.Sleep(50);
            }
            foreach (NotifyIcon trayIcon in trayIcons)
                trayIcon.Dispose();
        }
    }
}
