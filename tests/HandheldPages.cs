using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ThermaPalm.Tests
{
  /// <summary>
  /// What the handheld tests share: the handheld's registry as the Sync writes it, and the forms
  /// driven through their controls, a timer answering each window as a user would.
  /// </summary>
  static class HandheldPages
  {
    internal const string Key = "Software\\TORLANOR Ltd\\ThermaPalm Basic+\\";
    static readonly string[] Kinds = { "Settings", "Users", "Labels", "Notes", "SavedReading" };

    /// <summary>Pages left undisposed still hold registry keys open: they are closed first.</summary>
    internal static void Clean()
    {
      GC.Collect();
      GC.WaitForPendingFinalizers();
      foreach (string kind in Kinds)
        Registry.CurrentUser.DeleteSubKeyTree(Key + kind, false);
    }

    /// <summary>Values as the Sync writes them: named by OID, "version|OID|type|fields".</summary>
    internal static void Put(string kind, int oid, string fields)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key + kind))
        key.SetValue(oid.ToString(), (kind == "Labels" || kind == "SavedReading" ? "2|" : "1|") + oid + "|" + kind + "|" + fields);
    }

    internal static void Set(string name, object value)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key + "Settings"))
        key.SetValue(name, value);
    }

    internal static object Get(string name)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key + "Settings"))
        return key.GetValue(name);
    }

    internal static T Find<T>(Control parent, string name) where T : Control
    {
      return (T)parent.Controls.Find(name, true).Single();
    }

    /// <summary>A tap: what Windows Forms raises on a control that is clicked.</summary>
    internal static void Click(Control c)
    {
      typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
    }

    internal static MenuItem Menu(Form form, string text)
    {
      return form.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => new[] { m }.Concat(m.MenuItems.Cast<MenuItem>())).Single(m => m.Text == text);
    }

    internal static string MessageOf(Form box)
    {
      return (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
    }

    internal static Tuple<string, Action<Form>> On(string type, Action<Form> action)
    {
      return Tuple.Create(type, action);
    }

    /// <summary>
    /// Runs act while a timer answers the windows it opens: each step in turn handles the newest
    /// visible window once it is of the step's type (or title). Returns the types answered; after
    /// 30 seconds every window is closed so that a test never hangs.
    /// </summary>
    internal static List<string> Drive(Action act, params Tuple<string, Action<Form>>[] steps)
    {
      List<string> seen = new List<string>();
      Stopwatch clock = Stopwatch.StartNew();
      using (Timer timer = new Timer { Interval = 150 })
      {
        timer.Tick += (s, e) =>
        {
          Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
          if (clock.Elapsed.TotalSeconds > 30)
          {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
              f.Close();
            return;
          }
          if (top == null || seen.Count == steps.Length || top.GetType().Name != steps[seen.Count].Item1 && top.Text != steps[seen.Count].Item1)
            return;
          // The step runs from the message queue, not inside this tick, so that a window it opens
          // is answered by the next tick.
          Tuple<string, Action<Form>> step = steps[seen.Count];
          seen.Add(step.Item1);
          top.BeginInvoke(step.Item2, top);
        };
        timer.Start();
        act();
      }
      return seen;
    }
  }
}
