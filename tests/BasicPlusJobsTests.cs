using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using TORLANOR.ThermaPalm.BasicPlus;
using Xunit;

namespace ThermaPalm.Tests
{
  /// <summary>
  /// The jobs of ThermaPalm Basic+'s main window, driven through its buttons and the dialogs they
  /// open (a timer answers each modal dialog as a user would).
  /// </summary>
  public class BasicPlusJobsTests : IDisposable
  {
    const string SyncKey = "Software\\TORLANOR Ltd\\ThermaPalm Basic+";
    static readonly Encoding Ansi = Encoding.GetEncoding(1252);
    readonly string dir = Path.Combine(Path.GetTempPath(), "bpjobs-" + Guid.NewGuid().ToString("N"));
    readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    readonly InitialForm form = new InitialForm();

    public BasicPlusJobsTests()
    {
      Directory.CreateDirectory(dir);
      // The application-data folder (Send to PDA) is kept inside the test's own folder.
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
      form.Show();
      Application.DoEvents();
    }

    public void Dispose()
    {
      form.Dispose();
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
      Directory.Delete(dir, true);
    }

    string Site()
    {
      string path = Path.Combine(dir, "site.tpb");
      File.WriteAllText(path, "[Settings]\r\nname=Café Site\r\nunits=F\r\n[Labels]\r\n1=2|1|Labels|Fridge|5|0\r\n" +
        "2=2|2|Labels|Freezer|-15|-25\r\n[Users]\r\n1=1|1|Users|Alice\r\n3=1|3|Users|Bob\r\n[Notes]\r\n1=1|1|Notes|Door open\r\n", Ansi);
      return path;
    }

    static T Get<T>(Control parent, string name) where T : Control
    {
      return (T)parent.Controls.Find(name, true).Single();
    }

    static Button ButtonOf(Form dialog, string text)
    {
      return All(dialog).OfType<Button>().First(b => b.Text == text);
    }

    static IEnumerable<Control> All(Control parent)
    {
      foreach (Control c in parent.Controls)
      {
        yield return c;
        foreach (Control d in All(c))
          yield return d;
      }
    }

    /// <summary>
    /// Runs act; when a window titled title opens meanwhile, answer gets it (and it is closed if
    /// answer leaves it open). Returns whether the window opened.
    /// </summary>
    static bool WhenShown(string title, Action<Form> answer, Action act)
    {
      bool seen = false;
      using (Timer timer = new Timer { Interval = 200 })
      {
        timer.Tick += (s, e) =>
        {
          Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
          if (dialog == null)
            return;
          timer.Stop();
          seen = true;
          try { answer(dialog); }
          finally { if (dialog.Visible) dialog.Close(); }
        };
        timer.Start();
        act();
      }
      return seen;
    }

    /// <summary>Types a path into the file dialog's name box and confirms it.</summary>
    static Action<Form> Choose(string path, string button)
    {
      return dialog =>
      {
        dialog.ActiveControl.Text = path;
        ButtonOf(dialog, button).PerformClick();
      };
    }

    void Load(string path)
    {
      Assert.True(WhenShown("Choose file to load", Choose(path, "Open"), Get<Button>(form, "loadAll").PerformClick));
    }

    void Save(string path)
    {
      Assert.True(WhenShown("Choose filename to save to", Choose(path, "Save"), Get<Button>(form, "SaveBtn").PerformClick));
    }

    static Dictionary<string, string> Contents(string file)
    {
      IniFile ini = new IniFile(file);
      return ini.ReadSections().SelectMany(s => ini.ReadKeys(s).Select(k => s + "/" + k + "=" + ini.ReadValue(s, k)))
        .ToDictionary(x => x.Substring(0, x.IndexOf('=')), x => x);
    }

    [Fact]
    public void SaveThenLoadKeepsCompanyUnitsUsersLabelsAndNotes()
    {
      // The folder is joined with a backslash, as InitialForm joins its Data Files folder.
      string files = Path.Combine(dir, "ThermaPalm Basic+\\Data Files");
      string site = Site(), saved = Path.Combine(files, "saved.tpb"), again = Path.Combine(dir, "again.tpb");
      Directory.CreateDirectory(files);
      Load(site);
      Save(saved);
      Assert.True(File.Exists(saved));
      // Save again offers the file just saved.
      string offered = null;
      Assert.True(WhenShown("Choose filename to save to", d => offered = d.ActiveControl.Text, Get<Button>(form, "SaveBtn").PerformClick));
      Assert.Equal("saved.tpb", offered);
      Get<Button>(form, "StartANewFileBtn").PerformClick();
      Assert.Equal("", Get<TextBox>(form, "CompanyInfo").Text);

      Load(saved);
      Assert.Equal("Café Site", Get<TextBox>(form, "CompanyInfo").Text);
      Assert.True(Get<RadioButton>(form, "DisplayInF").Checked);
      Assert.Equal("saved.tpb - ThermaPalm Basic+", form.Text);
      // Saving what was loaded writes the same operators, labels and notes again.
      Save(again);
      Assert.Equal(Contents(site), Contents(again));
    }

    [Fact]
    public void SaveAndSendRefuseAnEmptyCompanyName()
    {
      Load(Site());
      Get<TextBox>(form, "CompanyInfo").Text = "";

      Assert.False(WhenShown("Choose filename to save to", d => { }, Get<Button>(form, "SaveBtn").PerformClick));
      ErrorProvider errors = (ErrorProvider)typeof(InitialForm).GetField("errors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
      Assert.NotEqual("", errors.GetError(Get<TextBox>(form, "CompanyInfo")));
      Assert.Equal("", errors.GetError(Get<Button>(form, "userSetupButton")));

      // Send to PDA checks the same rules itself: nothing is written and nothing started.
      Get<Button>(form, "SendToPDABtn").PerformClick();
      Assert.False(Directory.Exists(Path.Combine(dir, "config")));
    }

    [Fact]
    public void SendToPdaWritesCurrentTpb()
    {
      string site = Site();
      Load(site);
      Get<TextBox>(form, "CompanyInfo").Text = "Other Site";
      // The sync program is started from the folder of the running program, here the test host's,
      // where there is none; the file is written before that.
      Assert.Throws<Win32Exception>(() => Get<Button>(form, "SendToPDABtn").PerformClick());

      string current = Path.Combine(dir, "config", "ThermaPalm Basic+", "current.tpb");
      Assert.Equal("Other Site", new IniFile(current).ReadValue("Settings", "name"));
      Assert.Equal(Contents(site).Where(x => x.Key != "Settings/name"), Contents(current).Where(x => x.Key != "Settings/name"));
      Assert.Equal("site.tpb - ThermaPalm Basic+", form.Text);
      // The user's own file still lacks the change, so closing asks to save it.
      Assert.True(WhenShown("Settings not saved", d => ButtonOf(d, "No").PerformClick(), form.Close));
    }

    [Fact]
    public void CloseWithUnsavedChangesAsksToSave()
    {
      // A note added in the notes dialog leaves the settings unsaved.
      Assert.True(WhenShown("Manage notes - ThermaPalm Basic+", d =>
      {
        Get<TextBox>(d, "textBox1").Text = "Lid off";
        Get<Button>(d, "AddSI").PerformClick();
        Get<Button>(d, "CloseBtn").PerformClick();
      }, Get<Button>(form, "setupNotes").PerformClick));

      // The window's close box runs the same prompt as the Close button, which then ends the
      // process through PostQuitMessage.
      Assert.True(WhenShown("Settings not saved", d => ButtonOf(d, "No").PerformClick(), form.Close));
      Assert.False(form.Visible);
    }

    /// <summary>
    /// As a user starts it: a file named on the command line is loaded, and the Close button
    /// (Alt+C, sent with xdotool) ends the process through PostQuitMessage. Run in its own process,
    /// because ending the program ends the process.
    /// </summary>
    [Fact]
    public void FileArgumentLoadsAndCloseButtonEndsTheProgram()
    {
      ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(InitialForm).Assembly.Location + "\" \"" + Site() + "\"")
      {
        UseShellExecute = false,
        RedirectStandardError = true,
        RedirectStandardOutput = true
      };
      start.EnvironmentVariables["MONO_IOMAP"] = "all";
      using (Process program = Process.Start(start))
      {
        try
        {
          string window = Xdotool("search --sync --name \"^site.tpb - ThermaPalm Basic\\+$\"").Trim();
          Assert.NotEqual("", window);
          Xdotool("key --window " + window + " alt+c");
          Assert.True(program.WaitForExit(10000));
          Assert.Equal(0, program.ExitCode);
          Assert.DoesNotContain("Exception", program.StandardError.ReadToEnd() + program.StandardOutput.ReadToEnd());
        }
        finally
        {
          if (!program.HasExited)
            program.Kill();
        }
      }
    }

    static string Xdotool(string arguments)
    {
      ProcessStartInfo start = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using (Process xdotool = Process.Start(start))
      {
        if (!xdotool.WaitForExit(20000))
          xdotool.Kill();
        return xdotool.StandardOutput.ReadToEnd();
      }
    }

    [Fact]
    public void ManageSyncStoresItsChoicesWhereTheSyncReadsThem()
    {
      using (RegistrySnapshot snapshot = new RegistrySnapshot())
      {
        string folder = null;
        Assert.True(WhenShown("Manage Sync", d =>
        {
          Assert.EndsWith("Data Files", Get<TextBox>(d, "dirSaveBox").Text);
          // A folder typed into the box, not picked with the browse button, is the one kept.
          Get<TextBox>(d, "dirSaveBox").Text = folder = Path.Combine(dir, "out");
          Get<Button>(d, "okbtn").PerformClick();
        }, Get<Button>(form, "ChangeOutputDirectoryButton").PerformClick));

        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SyncKey))
        {
          Assert.Equal(folder, key.GetValue("InitialDirectory"));
          Assert.Equal("False", key.GetValue("UseCustomFileName"));
          Assert.Equal("", key.GetValue("CustomFileName"));
        }

        string xls = Path.Combine(dir, "log.xls");
        Assert.True(WhenShown("Manage Sync", d =>
        {
          Get<RadioButton>(d, "chsAppend").Checked = true;
          // Append mode without a file name is refused with a warning.
          Assert.True(WhenShown("Unable to continue", m => ButtonOf(m, "OK").PerformClick(), Get<Button>(d, "okbtn").PerformClick));
          Get<TextBox>(d, "filenametoappendto").Text = xls;
          Get<CheckBox>(d, "CreateForEachPDA").Checked = true;
          Get<Button>(d, "okbtn").PerformClick();
        }, Get<Button>(form, "ChangeOutputDirectoryButton").PerformClick));

        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SyncKey))
        {
          Assert.Equal("True", key.GetValue("UseCustomFileName"));
          Assert.Equal(xls, key.GetValue("CustomFileName"));
          Assert.Equal("True", key.GetValue("FileForEachPDA"));
        }
        // The dialog shows the stored choices when it opens again.
        Assert.True(WhenShown("Manage Sync", d =>
        {
          Assert.True(Get<RadioButton>(d, "chsAppend").Checked);
          Assert.Equal(xls, Get<TextBox>(d, "filenametoappendto").Text);
          Assert.True(Get<CheckBox>(d, "CreateForEachPDA").Checked);
          Assert.Equal(folder, Get<TextBox>(d, "dirSaveBox").Text);
          Get<Button>(d, "cancelBtn").PerformClick();
        }, Get<Button>(form, "ChangeOutputDirectoryButton").PerformClick));
      }
    }

    [Fact]
    public void IniFileListsDeletesAndMatchesNamesWithoutCase()
    {
      IniFile ini = new IniFile(Path.Combine(dir, "x.ini"));
      Assert.Equal(new string[0], ini.ReadKeys("Users"));
      Assert.Equal("none", ini.ReadValue("Users", "1", "none"));

      ini.WriteValue("Users", "1", "Alice");
      ini.WriteValue("Labels", "1", "Fridge");
      ini.WriteValue("USERS", "2", "Bob");
      ini.WriteValue("users", "1", "Ann");
      Assert.Equal(new[] { "Users", "Labels" }, ini.ReadSections());
      Assert.Equal(new[] { "1", "2" }, ini.ReadKeys("uSeRs"));
      Assert.Equal("Ann", ini.ReadValue("USERS", "1"));

      ini.RemoveValue("Users", "1");
      Assert.Equal(new[] { "2" }, ini.ReadKeys("Users"));
      ini.RemoveSection("LABELS");
      Assert.Equal(new[] { "Users" }, ini.ReadSections());
      Assert.Equal("gone", ini.ReadValue("Labels", "1", "gone"));

      // Text longer than the buffer is cut to it.
      ini.BufferLen = 3;
      Assert.Equal("Bo", ini.ReadValue("Users", "2"));
    }

    /// <summary>Restores the Manage Sync registry key as it was before the test.</summary>
    sealed class RegistrySnapshot : IDisposable
    {
      readonly Dictionary<string, object> values = new Dictionary<string, object>();
      readonly bool existed, parentExisted;

      public RegistrySnapshot()
      {
        using (RegistryKey parent = Registry.CurrentUser.OpenSubKey("Software\\TORLANOR Ltd"))
          parentExisted = parent != null;
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SyncKey))
        {
          existed = key != null;
          if (existed)
            foreach (string name in key.GetValueNames())
              values[name] = key.GetValue(name);
        }
      }

      public void Dispose()
      {
        if (!parentExisted)
          Registry.CurrentUser.DeleteSubKeyTree("Software\\TORLANOR Ltd", false);
        else if (!existed)
          Registry.CurrentUser.DeleteSubKeyTree(SyncKey, false);
        else
          using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SyncKey, true))
          {
            foreach (string name in key.GetValueNames().Where(n => !values.ContainsKey(n)))
              key.DeleteValue(name);
            foreach (KeyValuePair<string, object> v in values)
              key.SetValue(v.Key, v.Value);
          }
      }
    }
  }
}
