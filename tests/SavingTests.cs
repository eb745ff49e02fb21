/*
 * Drives the handheld's saving jobs end to end: the label page, the note page, skip-notes mode,
 * the saved-readings list, the per-type store, the desktop note setup, and a full round trip from
 * the desktop program through the sync program and the handheld into a spreadsheet. Each test
 * seeds registry values with Put and Set, opens a form, and passes Drive a set of On handlers
 * keyed by window name. Drive returns the windows in the order they were seen, and the tests
 * assert that sequence. The constructor and Dispose both call Clean, so every test starts from the
 * same empty store whatever an earlier one left. The extern alias lets types from the sync
 * program's assembly be named beside the main program's.
 */
extern alias sync;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using GemBox.Spreadsheet;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using TORLANOR;
using TORLANOR.LargeButtonListBoxExtender;
using TORLANOR.ThermaPalm;
using Xunit;
using static ThermaPalm.Tests.HandheldPages;
using InitialForm = TORLANOR.ThermaPalm.BasicPlus.InitialForm;
using NeedToKillProcess = sync::TORLANOR.ThermaPalm.BasicPlus.Sync.NeedToKillProcess;

namespace ThermaPalm.Tests
{
  /// <summary>
  /// The handheld's saving jobs (Save reading, its note page, the skip-notes mode, Saved readings),
  /// driven through their forms; a timer answers each window as a user would. The handheld's
  /// registry keys the tests write are removed again.
  /// </summary>
  public class SavingTests : IDisposable
  {
    /// <summary>
    /// The environment variable behind the simulated USB probe: three semicolon-separated fields,
    /// the first being the reading the main form then shows.
    /// </summary>
    const string Usb = "THERMAPALM_USB_PROBE";

    public SavingTests()
    {
      Clean();
    }

    public void Dispose()
    {
      // Cleared before Clean so no later test finds a probe still plugged in.
      Environment.SetEnvironmentVariable(Usb, null);
      Clean();
    }

    /// <summary>The saved readings as stored, by value name, each split into its fields.</summary>
    static Dictionary<string, string[]> Saved()
    {
      // CreateSubKey opens the key or creates it empty, so Saved returns an empty dictionary
      // rather than failing when nothing has been saved. Each value is split on '|' into its
      // fields.
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key + "SavedReading"))
        return key.GetValueNames().ToDictionary(n => n, n => ((string)key.GetValue(n)).Split('|'));
    }

    /// <summary>The texts of a large list's items, in order (selecting each in turn).</summary>
    static string[] Texts(LargeListBox list)
    {
      // Each text is read through SelectedItem after setting SelectedIndex, so this moves the
      // list's selection, raising its selection events, and leaves the last item selected.
      return Enumerable.Range(0, list.Items.Count).Select(i => { list.SelectedIndex = i; return list.SelectedItem.ToString(); }).ToArray();
    }

    static void Select(LargeListBox list, string text)
    {
      // An absent text gives IndexOf -1, which is passed on unchanged as the index.
      list.SelectedIndex = Array.IndexOf(Texts(list), text);
    }

    static Labels Label(int oid)
    {
      // The store is disposed as soon as the label is read; the returned label is used after that.
      using (TPBPDictionary<Labels> labels = new TPBPDictionary<Labels>())
        return labels[oid];
    }

    /// <summary>Shows the main form and waits (pumping messages) until the probe's reading is shown.</summary>
    static void WaitForReading(InstrumentForm form, string text)
    {
      // Polls every 50 ms for at most 20 s, pumping messages so the form's updates run on this
      // thread; the final assert reports the label's last text if it never matched.
      Stopwatch clock = Stopwatch.StartNew();
      while (!Find<Label>(form, "ReadingLabel").Text.StartsWith(text) && clock.Elapsed.TotalSeconds < 20)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(50);
      }
      Assert.StartsWith(text, Find<Label>(form, "ReadingLabel").Text);
    }

    [Fact]
    public void SaveAReadingPicksTheLabelWarnsOutsideItsLimitsAndScrollsOnlyALongList()
    {
      // Label values read name|upper|lower, as the cases below show: Fridge 0 to 8, Freezer -25 to
      // -15.
      Put("Labels", 1, "Fridge|8|0");
      Put("Labels", 2, "Freezer|-15|-25");
      // The last saved label is oid 2, so Freezer is expected to be preselected.
      Set("LastSavedLabel", 2);
      string preselected = null, warning = null;
      bool scrollButtons = true;
      // 12.5 is above Fridge's upper limit of 8, so picking Fridge must raise the warning.
      using (SaveAReading page = new SaveAReading(12.5m, 1, ProbeType.LowCostUSBProbe))
      {
        List<string> seen = Drive(() => page.ShowDialog(),
          On("SaveAReading", f =>
          {
            ListBox list = Find<ListBox>(f, "listOfLabels");
            preselected = list.SelectedItem.ToString();
            // Read while the page is open: with only two labels, the scroll buttons must be
            // hidden.
            scrollButtons = Find<ListBoxExtension>(f, "theExtension").Visible;
            list.SelectedIndex = list.FindStringExact("Fridge");
            Menu(f, "&Next").PerformClick();
          }),
          On("MessageBoxForm", f => { warning = MessageOf(f); f.Close(); }));
        // The warning box follows the label page, and the label is still taken once the box is
        // closed (DialogResult OK).
        Assert.Equal(new[] { "SaveAReading", "MessageBoxForm" }, seen);
        Assert.Equal(DialogResult.OK, page.DialogResult);
        Assert.Equal("Fridge", page.SelectedLabel.Label);
      }
      Assert.Equal("Freezer", preselected);
      Assert.Equal("The reading is out of range for this label.", warning);
      Assert.False(scrollButtons);

      // Inside the limits (a limit itself included) the label is taken without a warning.
      using (SaveAReading page = new SaveAReading(-15m, 1, ProbeType.LowCostUSBProbe))
      {
        // The preselected Freezer is taken through ActionBtn1. The message box handler only closes
        // a box if one appears; the asserted window list shows none does.
        List<string> seen = Drive(() => page.ShowDialog(),
          On("SaveAReading", f => Click(Find<Control>(f, "ActionBtn1"))),
          On("MessageBoxForm", f => f.Close()));
        Assert.Equal(new[] { "SaveAReading" }, seen);
        Assert.Equal("Freezer", page.SelectedLabel.Label);
      }

      // More labels than the list shows: the large scroll buttons appear beside it.
      for (int oid = 3; oid <= 30; oid++)
        Put("Labels", oid, "Room " + oid + "|25|15");
      // 30 labels in all now. The page is cancelled, so SelectedLabel stays null.
      using (SaveAReading page = new SaveAReading(20m, 1, ProbeType.LowCostUSBProbe))
      {
        Drive(() => page.ShowDialog(), On("SaveAReading", f =>
        {
          scrollButtons = Find<ListBoxExtension>(f, "theExtension").Visible;
          Menu(f, "Cancel").PerformClick();
        }));
        Assert.Null(page.SelectedLabel);
      }
      Assert.True(scrollButtons);
    }

    [Fact]
    public void SaveAReadingTwoSavesTheTypedOrPickedNoteWithOperatorLabelReadingAndPlacesAndRefusesABar()
    {
      Put("Labels", 4, "Fridge|8|0");
      // Notes are stored as plain text. LastSavedNote preselects "Lid off", and LoggedInUser 7 is
      // the operator written into the saved row.
      Put("Notes", 1, "Door open");
      Put("Notes", 2, "Lid off");
      Set("LastSavedNote", "Lid off");
      Set("LoggedInUser", 7);
      Labels fridge = Label(4);
      string shownNote = null, number = null;
      string[] notes = null;
      bool iconAfterBar = false, openAfterBar = false;
      int savedAfterBar = -1;
      // The second constructor argument reappears as the saved row's last field: 2 here, 1 in the
      // second save.
      using (SaveAReadingTwo page = new SaveAReadingTwo(4.25m, 2, fridge, ProbeType.LowCostUSBProbe))
      {
        Drive(() => page.ShowDialog(), On("SaveAReadingTwo", f =>
        {
          TextBox note = Find<TextBox>(f, "teBox");
          shownNote = note.Text;
          number = Find<Label>(f, "StoredReadingNumber").Text;
          notes = Texts(Find<LargeListBox>(f, "listOfNotes"));
          // The note holds the field separator '|', which would split the stored row under Saved's
          // parsing. The page must refuse it: the error icon shows, the page stays open and
          // nothing is saved.
          note.Text = "Probe|centre";
          Click(Find<Control>(f, "AlternateSaveMechanism"));
          iconAfterBar = Find<PictureBox>(f, "noteErrorIcon").Visible;
          openAfterBar = f.Visible && f.DialogResult == DialogResult.None;
          savedAfterBar = Saved().Count;
          // A valid note is then saved through the same control, which closes the page with OK.
          note.Text = "Probe in centre";
          Click(Find<Control>(f, "AlternateSaveMechanism"));
        }));
        Assert.Equal(DialogResult.OK, page.DialogResult);
      }
      Assert.Equal("Lid off", shownNote);
      Assert.Equal("Stored Reading #1", number);
      // The note list begins with a "<blank>" entry, followed by the stored notes in order.
      Assert.Equal(new[] { "<blank>", "Door open", "Lid off" }, notes);
      Assert.True(iconAfterBar);
      Assert.True(openAfterBar);
      Assert.Equal(0, savedAfterBar);

      string[] first = Saved()["1"];
      // Field 3, the time, is skipped here; the fields after it are the reading, label oid 4,
      // operator 7, the note and the page's second argument.
      Assert.Equal(new[] { "2", "1", "SavedReading", "4.25", "4", "7", "Probe in centre", "2" }, first.Take(3).Concat(first.Skip(4)));
      // The time is stored in invariant-culture form and must fall within the last minute.
      Assert.InRange(DateTime.Parse(first[3], System.Globalization.CultureInfo.InvariantCulture), DateTime.Now.AddMinutes(-1), DateTime.Now.AddSeconds(1));

      // A note picked from the synced notes is saved as it is, and remembered for the next save.
      using (SaveAReadingTwo page = new SaveAReadingTwo(-1.5m, 1, fridge, ProbeType.LowCostUSBProbe))
      {
        Drive(() => page.ShowDialog(), On("SaveAReadingTwo", f =>
        {
          Select(Find<LargeListBox>(f, "listOfNotes"), "Door open");
          Click(Find<Control>(f, "AlternateSaveMechanism"));
        }));
      }
      // The second save takes value name "2"; -1.5 is written as given, with the picked note.
      Assert.Equal(new[] { "-1.5", "4", "7", "Door open", "1" }, Saved()["2"].Skip(4));
      Assert.Equal("Door open", Get("LastSavedNote"));
      // The label saved under, oid 4, becomes the last saved label.
      Assert.Equal(4, Get("LastSavedLabel"));
    }

    [Fact]
    public void SkipNotesModeSavesFromTheActionButtonWithoutTheNotePage()
    {
      Put("Labels", 1, "Fridge|8|0");
      // Skip-notes sampling with operator 3, and the USB variable makes the probe read 4.3.
      Set("TypeOfSampling", (int)InstrumentForm.SampleType.SkipNotes);
      Set("SkipNotes", "True");
      Set("LoggedInUser", 3);
      Environment.SetEnvironmentVariable(Usb, "4.3;USB1234;2024-05-01");
      using (InstrumentForm form = new InstrumentForm())
      {
        form.Show();
        WaitForReading(form, "4.3");
        // In this mode the main form's action button reads "Save Reading".
        Assert.Equal("Save Reading", Find<Control>(form, "ActionButton").Text);
        // A note page handler is supplied, yet the window list must show only the label page: in
        // skip-notes mode the save follows Next directly.
        List<string> seen = Drive(() => Click(Find<Control>(form, "ActionButton")),
          On("SaveAReading", f => Menu(f, "&Next").PerformClick()),
          On("SaveAReadingTwo", f => f.Close()));
        Assert.Equal(new[] { "SaveAReading" }, seen);
        form.Close();
      }
      // Exactly one saved row, and its note field is empty.
      Assert.Equal(new[] { "4.3", "1", "3", "", "1" }, Assert.Single(Saved().Values).Skip(4));
    }

    [Fact]
    public void SavedReadingsListsNewestFirstFailuresInRedAndShowsTheSelectedReadingsDetails()
    {
      Put("Labels", 1, "Fridge|8|0");
      Put("Users", 1, "Alice");
      Put("Users", 2, "Bob");
      // Three rows are stored out of time order; the list must put the second row first, then the
      // third, then the first.
      Put("SavedReading", 1, "12/14/2026 10:30:00|4.3|1|2|ok|1");
      Put("SavedReading", 2, "12/14/2026 10:32:00|12.5|1|1||1");
      Put("SavedReading", 3, "12/14/2026 10:31:00|8|1|1|at the limit|1");
      string[] texts = null;
      Color[] colours = null;
      string details = null;
      using (SavedReadingsPage page = new SavedReadingsPage())
      {
        Drive(() => page.ShowDialog(), On("SavedReadingsPage", f =>
        {
          LargeListBox list = Find<LargeListBox>(f, "theList");
          texts = Texts(list);
          colours = Enumerable.Range(0, list.Items.Count).Select(i => { list.SelectedIndex = i; return ((ListItem)list.SelectedItem).ForeColor; }).ToArray();
          // Index 2 is the oldest row, the 4.3 reading stored under value name 1 with operator 2
          // and note "ok".
          list.SelectedIndex = 2;
          details = Find<Label>(f, "ExtNoteLabel").Text;
          Menu(f, "OK").PerformClick();
        }));
      }
      // The expected texts use the current culture's short date and time formats, so the test
      // holds in any culture.
      string date = new DateTime(2026, 12, 14).ToShortDateString();
      Assert.Equal(new[]
      {
        "F " + date + " " + new DateTime(2026, 12, 14, 10, 32, 0).ToShortTimeString() + " 12.5°C Fridge",
        "F " + date + " " + new DateTime(2026, 12, 14, 10, 31, 0).ToShortTimeString() + " 8.0°C Fridge",
        "P " + date + " " + new DateTime(2026, 12, 14, 10, 30, 0).ToShortTimeString() + " 4.3°C Fridge",
      }, texts);
      // Failures are red; the passing reading keeps Color.Empty, the item's default.
      Assert.Equal(new[] { Color.Red, Color.Red, Color.Empty }, colours);
      Assert.Equal("Reading #1; Taken from Fridge by Bob; Note: ok", details);
    }

    [Fact]
    public void TheStoreCopiesEveryItemListsItsOwnKeysAndReplacesOnSet()
    {
      // Keys 1 and 3 leave a gap, so Keys must list the stored keys and not a count from 0.
      Put("Users", 1, "Alice");
      Put("Users", 3, "Bob");
      using (TPBPDictionary<Users> users = new TPBPDictionary<Users>())
      {
        // List's constructor copies through CopyTo.
        Assert.Equal(new[] { "Alice", "Bob" }, new List<Users>(users).Select(u => u.Username).OrderBy(n => n));
        Assert.Equal(new[] { 1, 3 }, users.Keys.OrderBy(k => k));

        // Writing to an existing key replaces the entry: the count stays 2 and the new name reads
        // back.
        Users carol = users[3];
        carol.Username = "Carol";
        users[3] = carol;
        Assert.Equal(2, users.Count);
        Assert.Equal("Carol", users[3].Username);
      }
    }

    [Fact]
    public void BasicPlusRefusesANoteWithABarInsteadOfFailing()
    {
      string caption = null, message = null;
      int notesAfter = -1;
      using (InitialForm form = new InitialForm())
      {
        form.Show();
        // The desktop notes setup: a note containing '|' is typed and added, an "Invalid note" box
        // appears, and the setup window returns with no notes.
        List<string> seen = Drive(() => Find<Button>(form, "setupNotes").PerformClick(),
          On("SetupNotesForm", f =>
          {
            Find<TextBox>(f, "textBox1").Text = "Lid|off";
            Find<Button>(f, "AddSI").PerformClick();
          }),
          On("MessageBoxForm", f => { caption = f.Text; message = MessageOf(f); f.Close(); }),
          On("SetupNotesForm", f =>
          {
            notesAfter = Find<ListBox>(f, "listBox1").Items.Count;
            Find<Button>(f, "CloseBtn").PerformClick();
          }));
        // SetupNotesForm appears twice because separate On handlers answer it before and after the
        // message box, in order.
        Assert.Equal(new[] { "SetupNotesForm", "MessageBoxForm", "SetupNotesForm" }, seen);
      }
      Assert.Equal("Invalid note", caption);
      Assert.StartsWith("Note can't have a '|' in it", message);
      // Zero: the refused note was never added.
      Assert.Equal(0, notesAfter);
    }
      /// <summary>
    /// Runs Sync's Program.Main as the program starts; a timer answers the dialogs it shows (the
    /// NeedToKillProcess reminder, an error box, which is recorded) and its balloons are closed.
    /// </summary>
    static void RunSync(List<string> errors)
    {
      // Every 100 ms the timer answers whatever Main has open on this thread.
      Timer closer = new Timer { Interval = 100 };
      closer.Tick += delegate
      {
        // The open forms are copied to a list first, because clicking or closing changes
        // Application.OpenForms during the loop.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
        {
          // Single requires the reminder to have exactly one button.
          if (form is NeedToKillProcess)
            form.Controls.OfType<Button>().Single().PerformClick();
          else if (form.GetType().Name == "MessageBoxForm")
          {
            // Error boxes are recorded and answered No; callers assert that the list stays empty.
            errors.Add(MessageOf(form));
            form.DialogResult = DialogResult.No;
          }
        }
      };
      closer.Start();
      try
      {
        // Program is found by name in the sync assembly, and its non-public static Main is invoked
        // with no arguments, running on this thread until it returns.
        typeof(NeedToKillProcess).Assembly.GetType("TORLANOR.ThermaPalm.BasicPlus.Sync.Program")
          .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      }
      finally
      {
        // Stopped in finally so a throwing Main does not leave the timer answering later tests'
        // windows.
        closer.Stop();
        closer.Dispose();
      }
      foreach (Form balloon in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "BalloonWindow").ToList())
        balloon.Close();
      // Main leaves its tray icon to the finalizer: let it run now, while the display is open.
      Task collect = Task.Run(() => { GC.Collect(); GC.WaitForPendingFinalizers(); });
      // Waits in 10 ms steps, pumping messages between them, instead of blocking this thread until
      // the finalizers finish.
      while (!collect.Wait(10))
        Application.DoEvents();
    }

    /// <summary>The values of one of the handheld's keys as its values.xml holds them (name to text), or null.</summary>
    static Dictionary<string, string> DeviceKey(string device, string kind)
    {
      // Mono keeps each registry key as a folder holding values.xml; the path is the handheld's
      // key under CurrentUser, lower-cased.
      string file = Path.Combine(device, "CurrentUser", "software", "torlanor ltd", "thermapalm basic+", kind.ToLowerInvariant(), "values.xml");
      // Null when the key has no file, as after a sync has cleared it.
      if (!File.Exists(file)) return null;
      return XElement.Load(file).Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value);
    }

    static string Cell(IRow row, int column)
    {
      // A missing row or cell gives null, which the caller turns into an empty string.
      ICell cell = row == null ? null : row.GetCell(column);
      if (cell == null) return null;
      // Numbers are formatted with the invariant culture, so 4.3 reads "4.3" whatever the
      // machine's decimal separator.
      return cell.CellType == CellType.Numeric ? cell.NumericCellValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : cell.StringCellValue;
    }

    /// <summary>
    /// Basic+ sends a site to the handheld (current.tpb); Sync puts its labels, operators and notes
    /// on the handheld, whose registry is this process's own Mono registry; the handheld saves three
    /// readings from the simulated USB probe (a typed note, one in skip-notes mode, one out of the
    /// label's limits) and lists them; the next sync exports exactly those rows and clears them.
    /// The spreadsheet licence is marked valid by this test's own call.
    /// </summary>
    [Fact]
    public void RoundTripFromBasicPlusThroughTheHandheldToTheWorkbook()
    {
      // A fresh folder for every run, holding the site file and the export.
      string temp = Path.Combine(Path.GetTempPath(), "SavingTests-" + Guid.NewGuid().ToString("N"));
      string output = Path.Combine(temp, "out"), site = Path.Combine(temp, "Cold Store.tpb");
      // This process's own Mono registry folder, which the tests name to both programs through
      // THERMAPALM_DEVICE_REGISTRY.
      string device = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "registry");
      // Remembered so a LocalMachine folder created by the run is deleted afterwards, while one
      // that already existed is kept.
      bool hadLocalMachine = Directory.Exists(Path.Combine(device, "LocalMachine"));
      string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
      List<string> errors = new List<string>();
      Directory.CreateDirectory(output);
      // The site file is in INI form: Settings gives the name and units, and each other section
      // holds numbered, pipe-separated rows.
      File.WriteAllText(site, "[Settings]\r\nname=Cold Store\r\nunits=C\r\n[Labels]\r\n1=2|1|Labels|Fridge|8|0\r\n" +
        "[Users]\r\n1=1|1|Users|Alice\r\n2=1|2|Users|Bob\r\n[Notes]\r\n1=1|1|Notes|Door open\r\n");
      // The desktop export settings are pointed at the output folder; the old values are kept so
      // finally can restore them.
      Dictionary<string, object> oldDesk = SyncTests.SetDeskSettings(output);
      // XDG_CONFIG_HOME is redirected into the temp folder so configuration written by the
      // programs stays out of the user's own.
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(temp, "config"));
      Environment.SetEnvironmentVariable("THERMAPALM_DEVICE_REGISTRY", device);
      SpreadsheetInfo.Licensed = true;
      try
      {
        // Basic+: the site is opened and sent; the sync program is not beside the test host.
        using (InitialForm basic = new InitialForm())
        {
          basic.Show();
          // The file dialog is matched by its caption: the path goes into its active control and
          // Open is pressed.
          Drive(() => Find<Button>(basic, "loadAll").PerformClick(), On("Choose file to load", f =>
          {
            f.ActiveControl.Text = site;
            All(f).OfType<Button>().First(b => b.Text == "Open").PerformClick();
          }));
          // The expected Win32Exception is the failed process start; RunSync then runs the sync's
          // Main inside this process instead.
          Assert.Throws<Win32Exception>(() => Find<Button>(basic, "SendToPDABtn").PerformClick());
        }
        RunSync(errors);
        Assert.Empty(errors);
        // The site's label row reached the handheld's Labels key unchanged.
        Assert.Equal("2|1|Labels|Fridge|8|0", DeviceKey(device, "Labels")["1"]);

        // The handheld: operator Bob, readings from the probe saved under Fridge.
        Set("LoggedInUser", 2);
        // Saved-readings mode: the action button leads to the label page and then the note page.
        Set("TypeOfSampling", (int)InstrumentForm.SampleType.SavedReadings);
        Environment.SetEnvironmentVariable(Usb, "4.3;USB1234;2024-05-01");
        string warning = null;
        string[] listed = null;
        using (InstrumentForm form = new InstrumentForm())
        {
          form.Show();
          Assert.Equal("Cold Store", form.Text);
          WaitForReading(form, "4.3");
          Drive(() => Click(Find<Control>(form, "ActionButton")),
            On("SaveAReading", f => Menu(f, "&Next").PerformClick()),
            On("SaveAReadingTwo", f =>
            {
              Find<TextBox>(f, "teBox").Text = "Lid off, rechecked";
              Click(Find<Control>(f, "AlternateSaveMechanism"));
            }));

          // Skip-notes mode for the second save, which has no note page.
          Set("TypeOfSampling", (int)InstrumentForm.SampleType.SkipNotes);
          Set("SkipNotes", "True");
          Drive(() => Click(Find<Control>(form, "ActionButton")), On("SaveAReading", f => Menu(f, "&Next").PerformClick()));

          // Raising the probe to 12.5 puts the third save outside Fridge's 0 to 8 range.
          Environment.SetEnvironmentVariable(Usb, "12.5;USB1234;2024-05-01");
          WaitForReading(form, "12.5");
          // This save starts from the menu instead of the action button and must warn in the same
          // way.
          Drive(() => Menu(form, "Save Reading").PerformClick(),
            On("SaveAReading", f => Menu(f, "&Next").PerformClick()),
            On("MessageBoxForm", f => { warning = MessageOf(f); f.Close(); }));

          Drive(() => Menu(form, "Saved Readings").PerformClick(), On("SavedReadingsPage", f =>
          {
            // Each text is cut to its first word and its last two (mark, reading and label),
            // dropping the culture-formatted date and time: "F <date> <time> 12.5°C Fridge"
            // becomes "F 12.5°C Fridge".
            listed = Texts(Find<LargeListBox>(f, "theList")).Select(t => t.Split(' ')).Select(t => t[0] + " " + t[t.Length - 2] + " " + t[t.Length - 1]).ToArray();
            f.Close();
          }));
          Menu(form, "Exit").PerformClick();
        }
        Assert.Equal("The reading is out of range for this label.", warning);
        // Newest first: the failing 12.5 reading, then the two 4.3 readings.
        Assert.Equal(new[] { "F 12.5°C Fridge", "P 4.3°C Fridge", "P 4.3°C Fridge" }, listed);

        // Mono writes a key's values.xml a little later: the sync waits for all three.
        GC.Collect();
        // After the finalizers run, polls for up to 15 s until the SavedReading file holds three
        // values.
        GC.WaitForPendingFinalizers();
        Stopwatch clock = Stopwatch.StartNew();
        // A missing file counts as no values.
        while ((DeviceKey(device, "SavedReading") ?? new Dictionary<string, string>()).Count < 3 && clock.Elapsed.TotalSeconds < 15)
          System.Threading.Thread.Sleep(100);

        RunSync(errors);
        Assert.Empty(errors);
        // Exactly one .xls file, whose name starts with the site's name.
        string file = Assert.Single(Directory.GetFiles(output, "*.xls"));
        Assert.StartsWith("Cold Store (", Path.GetFileName(file));
        using (FileStream stream = File.OpenRead(file))
        {
          ISheet sheet = new HSSFWorkbook(stream).GetSheet("Results 1");
          // Reads rows 2 to 4 (0-based) in columns 0, 1 and 4 to 10; an absent cell becomes an
          // empty string.
          string[][] rows = Enumerable.Range(2, 3).Select(r => new[] { 0, 1, 4, 5, 6, 7, 8, 9, 10 }.Select(c => Cell(sheet.GetRow(r), c) ?? "").ToArray()).ToArray();
          // Each row holds the number, Pass or Fail, the operator, the label, its two limits, the
          // reading, the unit and the note.
          Assert.Equal(new[] { "1", "Pass", "Bob", "Fridge", "8", "0", "4.3", "°C", "Lid off, rechecked" }, rows[0]);
          Assert.Equal(new[] { "2", "Pass", "Bob", "Fridge", "8", "0", "4.3", "°C", "" }, rows[1]);
          Assert.Equal(new[] { "3", "Fail", "Bob", "Fridge", "8", "0", "12.5", "°C", "" }, rows[2]);
          // No row after the three readings.
          Assert.Null(sheet.GetRow(5));
        }
        // The sync cleared the handheld's saved readings.
        Assert.Null(DeviceKey(device, "SavedReading"));
      }
      finally
      {
        // Everything changed above is restored whether the test passed or not.
        SpreadsheetInfo.Licensed = false;
        Environment.SetEnvironmentVariable("THERMAPALM_DEVICE_REGISTRY", null);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
        SyncTests.PutBackDeskSettings(oldDesk);
        if (!hadLocalMachine && Directory.Exists(Path.Combine(device, "LocalMachine")))
          Directory.Delete(Path.Combine(device, "LocalMachine"), true);
        Directory.Delete(temp, true);
      }
    }

    static IEnumerable<Control> All(Control parent)
    {
      // Depth-first, each parent before its children, so controls inside nested containers are
      // reached.
      foreach (Control c in parent.Controls)
      {
        yield return c;
        foreach (Control d in All(c))
          yield return d;
      }
    }
  }
}
