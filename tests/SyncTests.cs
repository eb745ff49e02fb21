/*
 * Runs ThermaPalm Basic+ Sync end to end through its non-public Program.Main, or Form1's button,
 * against a handheld registry kept as XML files in a temp folder and a current.tpb under a temp
 * XDG_CONFIG_HOME. The constructor builds that handheld and sets the desktop registry settings,
 * keeping the old values; Dispose restores them and deletes the temp folder. RunSync runs Main
 * while a timer answers each dialog, recording error boxes and task dialogs, and returns the
 * balloons left behind. Each test then reads the written .xls with NPOI and reads the handheld
 * keys back to see what was exported, written and cleared.
 */
extern alias sync;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using GemBox.Spreadsheet;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;
using NeedToKillProcess = sync::TORLANOR.ThermaPalm.BasicPlus.Sync.NeedToKillProcess;
using Form1 = sync::TORLANOR.ThermaPalm.BasicPlus.Sync.Form1;

namespace ThermaPalm.Tests
{
  /// <summary>
  /// Runs ThermaPalm Basic+ Sync's Program.Main against a handheld registry folder in a temp dir
  /// (THERMAPALM_DEVICE_REGISTRY) and a current.tpb under XDG_CONFIG_HOME; the desktop settings
  /// it reads are set for the test and put back after.
  /// </summary>
  public class SyncTests : IDisposable
  {
    /// <summary>
    /// The desktop program's settings under HKEY_CURRENT_USER; tests change the real key and
    /// Dispose puts it back.
    /// </summary>
    private const string Desk = @"Software\TORLANOR Ltd\ThermaPalm Basic+";
    /// <summary>
    /// Prefix of the handheld keys, starting with the hive name that DeviceFolder turns into the
    /// first folder; the trailing backslash lets a key name be appended.
    /// </summary>
    private const string Dev = @"CurrentUser\Software\TORLANOR Ltd\ThermaPalm Basic+\";
    /// <summary>
    /// Every value a test may change, including CustomFileName, which SetDeskSettings doesn't set,
    /// so all of them are restored.
    /// </summary>
    private static readonly string[] DeskNames = { "InitialDirectory", "DontShowAgain", "UseCustomFileName", "CustomFileName", "FileForEachPDA" };

    /// <summary>
    /// A new folder per test instance, so tests never see one another's files.
    /// </summary>
    private readonly string temp = Path.Combine(Path.GetTempPath(), "SyncTests-" + Guid.NewGuid().ToString("N"));
    private readonly string device, output;
    private readonly Dictionary<string, object> savedDesk;
    /// <summary>
    /// Read before the constructor replaces it, so Dispose can restore it, unset included.
    /// </summary>
    private readonly string savedConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    /// <summary>
    /// Filled by RunSync's timer: caption and text of each error box, and the label text of each
    /// task dialog.
    /// </summary>
    private readonly List<string> errorBoxes = new List<string>();
    private readonly List<string> taskDialogs = new List<string>();

    public SyncTests()
    {
      device = Path.Combine(temp, "device");
      output = Path.Combine(temp, "out");
      Directory.CreateDirectory(device);
      Directory.CreateDirectory(output);
      // Set before Main runs so Sync reads the handheld and current.tpb from the temp folder.
      Environment.SetEnvironmentVariable("THERMAPALM_DEVICE_REGISTRY", device);
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(temp, "config"));
      savedDesk = SetDeskSettings(output);
      // Every test starts licensed; the unlicensed test turns it off to make the export fail.
      SpreadsheetInfo.Licensed = true;
      // The handheld as ThermaPalm leaves it (°F, two labels, one operator); readings per test.
      WriteDeviceKey(Dev + "Settings", "Title", "string", "Site A", "Units", "int", "1");
      // Label limits are kept in °C: Fridge's 5 and 0 export as 41 and 32 °F, Freezer's -15 and
      // -25 as 5 and -13 °F.
      WriteDeviceKey(Dev + "Labels", "1", "string", "2|1|Labels|Fridge|5|0", "2", "string", "2|2|Labels|Freezer|-15|-25");
      WriteDeviceKey(Dev + "Users", "1", "string", "1|1|Users|Alice");
      WriteDeviceKey(Dev + "Notes", "1", "string", "1|1|Notes|Door open");
      // Supplies 'PDA-7' for the PDA Name column and the file-per-handheld name.
      WriteDeviceKey(@"LocalMachine\Ident", "Name", "string", "PDA-7");
    }

    public void Dispose()
    {
      SpreadsheetInfo.Licensed = false;
      PutBackDeskSettings(savedDesk);
      Environment.SetEnvironmentVariable("THERMAPALM_DEVICE_REGISTRY", null);
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfig);
      Directory.Delete(temp, true);
    }

    /// <summary>
    /// Sets the desktop settings Sync reads (Manage Sync's output folder, no handheld reminder, one
    /// workbook, no chosen file) and returns the values they replace, for PutBackDeskSettings.
    /// </summary>
    internal static Dictionary<string, object> SetDeskSettings(string output)
    {
      // Missing values read as null, which PutBackDeskSettings takes as delete.
      Dictionary<string, object> saved = new Dictionary<string, object>();
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Desk))
      {
        foreach (string name in DeskNames)
          saved[name] = key.GetValue(name);
        key.SetValue("InitialDirectory", output);
        key.SetValue("DontShowAgain", "TRUE");
        key.SetValue("UseCustomFileName", "False");
        key.SetValue("FileForEachPDA", "False");
      }
      return saved;
    }

    internal static void PutBackDeskSettings(Dictionary<string, object> saved)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Desk))
      {
        foreach (KeyValuePair<string, object> pair in saved)
        {
          // A value that didn't exist before is deleted; false means no error if it is already
          // gone.
          if (pair.Value == null) key.DeleteValue(pair.Key, false);
          else key.SetValue(pair.Key, pair.Value);
        }
      }
    }

    /// <summary>Mono keeps a key in a folder: the hive's name, then the key's names in lower case.</summary>
    private string DeviceFolder(string key)
    {
      string[] names = key.Split('\\');
      // Example: Dev + 'Settings' becomes device/CurrentUser/software/torlanor ltd/thermapalm
      // basic+/settings; the hive keeps its case, every other part is lower-cased.
      return Path.Combine(new[] { device, names[0] }.Concat(names.Skip(1).Select(n => n.ToLowerInvariant())).ToArray());
    }

    /// <summary>Writes a key of the handheld's registry as Mono keeps it: name, type, text triples.</summary>
    private void WriteDeviceKey(string key, params string[] values)
    {
      string folder = DeviceFolder(key);
      Directory.CreateDirectory(folder);
      XElement root = new XElement("values");
      // values must come in whole triples; a short tail throws IndexOutOfRangeException.
      for (int i = 0; i < values.Length; i += 3)
        root.Add(new XElement("value", new XAttribute("name", values[i]), new XAttribute("type", values[i + 1]), values[i + 2]));
      root.Save(Path.Combine(folder, "values.xml"));
    }

    /// <summary>The values of a handheld key (name to text), or null when the key is gone.</summary>
    private Dictionary<string, string> ReadDeviceKey(string key)
    {
      string file = Path.Combine(DeviceFolder(key), "values.xml");
      if (!File.Exists(file)) return null;
      // Each value reads as 'type:text', such as 'int:2', so assertions check the type Sync wrote
      // as well as the text; duplicate names would throw.
      return XElement.Load(file).Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => (string)v.Attribute("type") + ":" + v.Value);
    }

    private void WriteCurrentTpb()
    {
      string folder = Path.Combine(temp, "config", "ThermaPalm Basic+");
      Directory.CreateDirectory(folder);
      // Sections mirror the handheld's keys; after a successful run the tests expect these to
      // replace Site A, Fridge, Freezer, Alice and Door open on the handheld.
      File.WriteAllText(Path.Combine(folder, "current.tpb"),
        "[Settings]\nname=Site B\nunits=K\n[Labels]\n1=2|1|Labels|Oven|250|180\n[Users]\n1=1|1|Users|Bob\n2=1|2|Users|Carol\n[Notes]\n1=1|1|Notes|Checked\n");
    }

    private void WriteThreeReadings()
    {
      // Written out of key order (1, 3, 2), yet the export lists reading 1 before 2; reading 3 is
      // by operator 7, whom the handheld doesn't know.
      WriteDeviceKey(Dev + "SavedReading",
        "1", "string", "2|1|SavedReading|12/14/2026 10:30:00|3.25|1|1|ok|2",
        "3", "string", "2|3|SavedReading|12/14/2026 10:32:10|4|1|7|x|1",
        "2", "string", "2|2|SavedReading|12/14/2026 10:31:05|-12.5|2|1|Door open|1");
    }

    /// <summary>
    /// Runs Program.Main as the program starts; a timer answers the dialogs it shows (the
    /// NeedToKillProcess reminder with "do not show again", the task dialog with "Abort Sync",
    /// the error box with No) and the balloons it leaves are returned.
    /// </summary>
    private List<string> RunSync()
    {
      // Polls every 100 ms on the UI thread, which the message loops of Main's dialogs keep
      // pumping while they are open.
      Timer closer = new Timer { Interval = 100 };
      closer.Tick += delegate
      {
        // Copied to a list first because answering a form changes OpenForms during the loop.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
        {
          if (form is NeedToKillProcess)
          {
            // Ticks 'do not show again' before clicking the single button; the first test checks
            // this comes back as DontShowAgain TRUE.
            form.Controls.OfType<CheckBox>().Single().Checked = true;
            form.Controls.OfType<Button>().Single().PerformClick();
          }
          else if (form.Controls.OfType<Button>().Any(b => b.Text == "Abort Sync"))
          {
            // The prompt is recorded as the dialog's label texts joined with spaces, the form the
            // last theory compares.
            taskDialogs.Add(string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text)));
            form.Controls.OfType<Button>().Single(b => b.Text == "Abort Sync").PerformClick();
          }
          else if (form.GetType().Name == "MessageBoxForm")
          {
            // The message box's text is read from this private field; when the field isn't there
            // only the caption is kept.
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            errorBoxes.Add(form.Text + ": " + (text == null ? "" : text.GetValue(form)));
            // Setting DialogResult on a modal form closes it, answering No.
            form.DialogResult = DialogResult.No;
          }
        }
      };
      closer.Start();
      try
      {
        // Main is static and non-public, so it is found by name in the Sync assembly and invoked
        // with no arguments.
        MethodInfo main = typeof(NeedToKillProcess).Assembly.GetType("TORLANOR.ThermaPalm.BasicPlus.Sync.Program")
          .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        main.Invoke(null, null);
      }
      finally
      {
        // Runs even when Main throws, so no timer keeps ticking into the next test.
        closer.Stop();
        closer.Dispose();
      }
      // Balloons stay open after Main returns; they are closed here and only their texts returned.
      List<Form> balloons = Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "BalloonWindow").ToList();
      foreach (Form balloon in balloons)
        balloon.Close();
      return balloons.Select(b => b.Text).ToList();
    }

    private static string Text(IRow row, int column)
    {
      // A missing row or cell reads as null, which lets tests assert that a place is empty.
      ICell cell = row == null ? null : row.GetCell(column);
      if (cell == null) return null;
      // Numbers are printed with the invariant culture, so 37.85 reads the same on every locale.
      return cell.CellType == CellType.Numeric ? cell.NumericCellValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : cell.StringCellValue;
    }

    private static string[] Row(ISheet sheet, int row)
    {
      // Twelve columns, A to L, the width of the merged title row.
      return Enumerable.Range(0, 12).Select(c => Text(sheet.GetRow(row), c)).ToArray();
    }

    [Fact]
    public void ExportsReadingsInDeviceUnitsThenWritesTheTpbBackAndClearsTheExportedReadings()
    {
      WriteThreeReadings();
      WriteCurrentTpb();
      // Removing DontShowAgain makes Sync show its NeedToKillProcess reminder, which RunSync
      // answers.
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Desk))
        key.DeleteValue("DontShowAgain", false);

      RunSync();

      Assert.Empty(errorBoxes);
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Desk))
        Assert.Equal("TRUE", key.GetValue("DontShowAgain"));
      string file = Assert.Single(Directory.GetFiles(output, "*.xls"));
      // Named after the handheld's title, Site A, not current.tpb's.
      Assert.StartsWith("Site A (", Path.GetFileName(file));
      using (FileStream stream = File.OpenRead(file))
      {
        HSSFWorkbook book = new HSSFWorkbook(stream);
        ISheet sheet = book.GetSheet("Results 1");
        Assert.Equal(1, book.NumberOfSheets);
        Assert.Equal("Site A", Text(sheet.GetRow(0), 0));
        Assert.Equal("A1:L1", sheet.GetMergedRegion(0).FormatAsString());
        Assert.Equal(new[] { "Number", "Result", "Date", "Time", "Operator", "Label", "High Limit", "Low Limit", "Reading", "Units", "Notes", "PDA Name" }, Row(sheet, 1));
        string date = new DateTime(2026, 12, 14).ToShortDateString();
        // Worked: 3.25 °C is 3.25 × 1.8 + 32 = 37.85 °F, inside Fridge's 32 to 41, so Pass; -12.5
        // °C is 9.5 °F, above Freezer's 5, so Fail.
        Assert.Equal(new[] { "1", "Pass", date, "10:30:00", "Alice", "Fridge", "41", "32", "37.85", "°F", "ok", "PDA-7" }, Row(sheet, 2));
        Assert.Equal(new[] { "2", "Fail", date, "10:31:05", "Alice", "Freezer", "5", "-13", "9.5", "°F", "Door open", "PDA-7" }, Row(sheet, 3));
        // The reading by operator 7, whom the handheld doesn't know, is left out (and kept below).
        Assert.Null(sheet.GetRow(4));
        // The failed reading's value is red and the passed one's is not.
        Assert.Equal(IndexedColors.Red.Index, sheet.GetRow(3).GetCell(8).CellStyle.GetFont(book).Color);
        Assert.NotEqual(IndexedColors.Red.Index, sheet.GetRow(2).GetCell(8).CellStyle.GetFont(book).Color);
      }

      // After the export, current.tpb's sections have replaced the handheld's settings, labels,
      // users and notes.
      Assert.Equal(new Dictionary<string, string> { { "Title", "string:Site B" }, { "Units", "int:2" } }, ReadDeviceKey(Dev + "Settings"));
      Assert.Equal(new Dictionary<string, string> { { "1", "string:2|1|Labels|Oven|250|180" } }, ReadDeviceKey(Dev + "Labels"));
      // Sorted so the check doesn't depend on the order of values in the file.
      Assert.Equal(new[] { "string:1|1|Users|Bob", "string:1|2|Users|Carol" }, ReadDeviceKey(Dev + "Users").Values.OrderBy(v => v));
      Assert.Equal(new[] { "string:1|1|Notes|Checked" }, ReadDeviceKey(Dev + "Notes").Values);
      // Exported readings are removed; reading 3 stays.
      Assert.Equal(new Dictionary<string, string> { { "3", "string:2|3|SavedReading|12/14/2026 10:32:10|4|1|7|x|1" } }, ReadDeviceKey(Dev + "SavedReading"));
    }

    /// <summary>
    /// Writes a workbook whose sheet "Results 1" has the heading rows and the given numbers from
    /// row firstRow on, and chooses it in the desktop settings as the file Sync appends to.
    /// </summary>
    private string ChosenWorkbook(int firstRow, params string[] numbers)
    {
      string file = Path.Combine(temp, "log.xls");
      HSSFWorkbook existing = new HSSFWorkbook();
      ISheet results = existing.CreateSheet("Results 1");
      results.CreateRow(0).CreateCell(0).SetCellValue("Site A");
      results.CreateRow(1).CreateCell(0).SetCellValue("Number");
      // Numbers go in as text cells in column A from firstRow on; Sync continues numbering from
      // the last of them.
      for (int i = 0; i < numbers.Length; i++)
        results.CreateRow(firstRow + i).CreateCell(0).SetCellValue(numbers[i]);
      using (FileStream stream = File.Create(file))
        existing.Write(stream);
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Desk))
      {
        // Points Sync at this workbook instead of a new file in the output folder.
        key.SetValue("UseCustomFileName", "True");
        key.SetValue("CustomFileName", file);
      }
      return file;
    }

    [Fact]
    public void AppendsToTheChosenWorkbookAfterItsLastNumber()
    {
      string file = ChosenWorkbook(2, "1", "2");
      WriteDeviceKey(Dev + "SavedReading", "1", "string", "2|1|SavedReading|12/14/2026 10:30:00|3.25|1|1|ok|2");
      WriteCurrentTpb();

      RunSync();

      Assert.Empty(errorBoxes);
      // Nothing new in the output folder: the reading went into the chosen file.
      Assert.Empty(Directory.GetFiles(output));
      using (FileStream stream = File.OpenRead(file))
      {
        HSSFWorkbook book = new HSSFWorkbook(stream);
        ISheet sheet = Assert.Single(Enumerable.Range(0, book.NumberOfSheets).Select(book.GetSheetAt));
        // Earlier rows are untouched and the new reading follows as number 3 in row 4.
        Assert.Equal(new[] { "1", "2" }, new[] { Text(sheet.GetRow(2), 0), Text(sheet.GetRow(3), 0) });
        Assert.Equal(new[] { "3", "Pass" }, Row(sheet, 4).Take(2));
        Assert.Equal("37.85", Text(sheet.GetRow(4), 8));
      }
      // The whole SavedReading key is gone once every reading in it is exported.
      Assert.Null(ReadDeviceKey(Dev + "SavedReading"));
    }

    [Theory]
    [InlineData(3)]
    [InlineData(2)] // the last reading fills the sheet
    public void AppendGoesOnInANewResultsSheetWhenTheLastIsFull(int readings)
    {
      // The last number, 65498, sits in row 65500, so two more rows fit before the sheet is full.
      string file = ChosenWorkbook(65500, "65498");
      // Takes the first one, two or three triples, one reading each.
      WriteDeviceKey(Dev + "SavedReading", new[] {
        "1", "string", "2|1|SavedReading|12/14/2026 10:30:00|3.25|1|1|ok|2",
        "2", "string", "2|2|SavedReading|12/14/2026 10:31:05|-12.5|2|1|Door open|1",
        "3", "string", "2|3|SavedReading|12/14/2026 10:32:10|4|1|1|x|1" }.Take(3 * readings).ToArray());
      WriteCurrentTpb();

      RunSync();

      Assert.Empty(errorBoxes);
      using (FileStream stream = File.OpenRead(file))
      {
        HSSFWorkbook book = new HSSFWorkbook(stream);
        ISheet full = book.GetSheet("Results 1");
        // Worked: 65499 and 65500 go to rows 65501 and 65502, filling Results 1; a third reading,
        // 65501, opens Results 2.
        Assert.Equal(new[] { "65499", "65500" }, new[] { Text(full.GetRow(65501), 0), Text(full.GetRow(65502), 0) });
        ISheet next = book.GetSheet("Results 2");
        Assert.Equal("Site A", Text(next.GetRow(0), 0));
        Assert.Equal("Number", Text(next.GetRow(1), 0));
        // With two readings Results 2 still gets its title and heading rows but no reading; new
        // string[2] holds the two nulls of that empty row.
        Assert.Equal(readings == 3 ? new[] { "65501", "Pass" } : new string[2], Row(next, 2).Take(2));
      }
      Assert.Null(ReadDeviceKey(Dev + "SavedReading"));
    }

    /// <summary>
    /// Form1's sync (its button), with a handheld title that makes no file name: the workbook
    /// can't be saved, and the handheld keeps its readings.
    /// </summary>
    [Fact]
    public void Form1KeepsTheReadingsWhenTheWorkbookCannotBeSaved()
    {
      // The slash in the title can't be part of a file name, so saving the workbook fails.
      WriteDeviceKey(Dev + "Settings", "Title", "string", "Site A/B", "Units", "int", "1");
      WriteDeviceKey(Dev + "SavedReading", "1", "string", "2|1|SavedReading|12/14/2026 10:30:00|3.25|1|1|ok|2");
      WriteCurrentTpb();
      // The default output folder, deleted afterwards only if this test created it.
      string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ThermaPalm Basic+", "Output");
      bool made = !Directory.Exists(folder);

      using (Form1 form = new Form1())
        Assert.Throws<TargetInvocationException>(() => typeof(Form1).GetMethod("button1_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }));
      foreach (Form balloon in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "BalloonWindow").ToList())
        balloon.Close();
      if (made && Directory.Exists(folder))
        Directory.Delete(folder);

      // The handheld already carries current.tpb's title while its reading is kept.
      Assert.Equal("string:Site B", ReadDeviceKey(Dev + "Settings")["Title"]);
      Assert.Single(ReadDeviceKey(Dev + "SavedReading"));
    }

    [Fact]
    public void WithoutCurrentTpbItSaysSoAndLeavesTheHandheldAlone()
    {
      WriteThreeReadings();

      List<string> balloons = RunSync();

      // Without current.tpb Sync stops with this balloon before writing anything.
      Assert.Contains("File to synchronise is not present, unable to proceed.", balloons);
      Assert.Empty(errorBoxes);
      Assert.Empty(Directory.GetFiles(output));
      Assert.Equal(3, ReadDeviceKey(Dev + "SavedReading").Count);
      Assert.Equal("string:Site A", ReadDeviceKey(Dev + "Settings")["Title"]);
    }

    [Fact]
    public void UnlicensedSpreadsheetStopsTheExportInTheErrorBoxAndKeepsTheReadings()
    {
      // Turned off so creating the spreadsheet fails inside Sync.
      SpreadsheetInfo.Licensed = false;
      WriteThreeReadings();
      WriteCurrentTpb();

      RunSync();

      string error = Assert.Single(errorBoxes);
      // The failure reaches the error box, which RunSync answers No.
      Assert.StartsWith("ThermaPalm Basic+ Sync error: ", error);
      Assert.Contains("LicenseException", error);
      Assert.Empty(Directory.GetFiles(output));
      Assert.Equal(3, ReadDeviceKey(Dev + "SavedReading").Count);
      // Labels stay as the constructor wrote them, so nothing from current.tpb reached the
      // handheld.
      Assert.Equal(2, ReadDeviceKey(Dev + "Labels").Count);
    }

    [Fact]
    public void FileForEachHandheldStartsAWorkbookNamedAfterTheHandheld()
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Desk))
      {
        key.SetValue("UseCustomFileName", "True");
        key.SetValue("CustomFileName", Path.Combine(output, "log.xls"));
        // With FileForEachPDA the handheld's Ident Name is added in brackets to the chosen name,
        // giving 'log [PDA-7].xls'.
        key.SetValue("FileForEachPDA", "True");
      }
      WriteThreeReadings();
      WriteCurrentTpb();

      RunSync();

      Assert.Empty(errorBoxes);
      Assert.Equal(new[] { Path.Combine(output, "log [PDA-7].xls") }, Directory.GetFiles(output));
      // Only reading 3, by unknown operator 7, is left.
      Assert.Equal(new[] { "3" }, ReadDeviceKey(Dev + "SavedReading").Keys);
    }

    [Theory]
    [InlineData("False", "ThermaPalm Basic+ is unable to find the directory to sync into. What would you like to do? Allows you to set-up the sync. PDA readings are safe.")]
    [InlineData("True", "ThermaPalm Basic+ is unable to append to the file. What would you like to do? You close the file in Excel and then Retry. Allows you to set-up the sync. PDA readings are safe.")]
    public void WithoutAFolderOrFileToWriteAbortLeavesTheHandheldAsItWas(string useCustomFileName, string prompt)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Desk))
      {
        // Neither the output folder nor the chosen file exists, so Sync shows its task dialog,
        // where RunSync picks Abort Sync.
        key.SetValue("InitialDirectory", Path.Combine(temp, "missing"));
        key.SetValue("UseCustomFileName", useCustomFileName);
        key.SetValue("CustomFileName", Path.Combine(temp, "missing.xls"));
      }
      WriteThreeReadings();
      WriteCurrentTpb();

      RunSync();

      // One prompt per run: 'False' reaches the missing folder, 'True' the missing file.
      Assert.Equal(new[] { prompt }, taskDialogs);
      Assert.Empty(errorBoxes);
      Assert.Equal(3, ReadDeviceKey(Dev + "SavedReading").Count);
      Assert.Equal("string:Site A", ReadDeviceKey(Dev + "Settings")["Title"]);
    }
  }
}
