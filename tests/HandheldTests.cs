/*
 * Runs the handheld program's start flow and its main form in-process, answering each window from
 * a script. Drive starts an action and is given steps built by On, each pairing a window name with
 * what to do in that window; the list of names Drive returns is checked against the expected order
 * of windows. Settings go in and out of the current user's registry through Set, Put and Get. A
 * child process plays the serial probe, so the main form receives readings over the port the
 * settings name. WaitFor pumps messages while a form is open and also serves as a timed pause.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TORLANOR;
using TORLANOR.LargeButtonListBoxExtender;
using TORLANOR.ThermaPalm;
using Xunit;
using static ThermaPalm.Tests.HandheldPages;
using Timer = System.Windows.Forms.Timer;

namespace ThermaPalm.Tests
{
  /// <summary>
  /// The handheld program ThermaPalm (005): its start flow (Program.Main) and its main form's
  /// pages, driven through their controls; a timer answers each window as a user would. The
  /// registry values the tests write (as the Sync writes them) are removed again.
  /// </summary>
  public class HandheldTests : IDisposable
  {
    public HandheldTests()
    {
      // Cleaning before the test as well means a run that stopped before its Dispose leaves
      // nothing behind for this one.
      Clean();
    }

    public void Dispose()
    {
      Clean();
    }

    static Tuple<string, Action<Form>> Continue()
    {
      // Answers the intro window by clicking its continue button.
      return On("IntroForm", f => Click(Find<Control>(f, "ContinueButton")));
    }

    static Tuple<string, Action<Form>> Operator(string name)
    {
      // Selects the operator whose shown text equals name. First throws if no entry matches.
      return On("TabletIntro", f =>
      {
        LargeListBox list = Find<LargeListBox>(f, "listOfUsers");
        // Name selects each entry as it reads it, so this assignment, made after the search, is
        // what leaves the chosen operator selected.
        list.SelectedIndex = Enumerable.Range(0, list.Items.Count).First(i => Name(list, i) == name);
        Click(Find<Control>(f, "roundedButtons1"));
      });
    }

    static string Name(LargeListBox list, int index)
    {
      // Reading an entry's text changes the list's selection as a side effect.
      list.SelectedIndex = index;
      return list.SelectedItem.ToString();
    }

    static Tuple<string, Action<Form>> Exit(Action<Form> check = null)
    {
      return On("InstrumentForm", f =>
      {
        // The optional check runs on the main form before the Exit menu closes it.
        if (check != null)
          check(f);
        Menu(f, "Exit").PerformClick();
      });
    }

    static void Main()
    {
      Program.Main();
      // Application.Exit (TabletIntro with no users) posts a quit message; it is taken here.
      Application.DoEvents();
    }

    /// <summary>Pumps the form's messages until condition holds; false after the given time.</summary>
    static bool WaitFor(Func<bool> condition, double seconds = 20)
    {
      // DoEvents lets the form's timers and events run during the wait. WaitFor(() => false, n) is
      // used as a pumping pause of n seconds.
      Stopwatch clock = Stopwatch.StartNew();
      while (!condition())
      {
        if (clock.Elapsed.TotalSeconds > seconds)
          return false;
        Application.DoEvents();
        Thread.Sleep(20);
      }
      return true;
    }

    /// <summary>
    /// The serial probe simulator (bin/SerialProbeSimulator.exe) reporting a raw count, on the pty
    /// that the settings name the handheld's COM8.
    /// </summary>
    sealed class SerialProbe : IDisposable
    {
      readonly Process process;

      public SerialProbe(int count)
      {
        // The simulator sits next to the test assembly and is run under mono, with both standard
        // streams redirected.
        string exe = Path.Combine(Path.GetDirectoryName(typeof(HandheldTests).Assembly.Location), "SerialProbeSimulator.exe");
        process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --count " + count)
        {
          UseShellExecute = false,
          RedirectStandardInput = true,
          RedirectStandardOutput = true
        });
        // Blocks until the simulator's first output line, "pty " followed by a path; that path
        // becomes COM8 in the port map.
        Environment.SetEnvironmentVariable("THERMAPALM_SERIAL_PORTS", "COM8=" + process.StandardOutput.ReadLine().Substring("pty ".Length));
        Environment.SetEnvironmentVariable("THERMAPALM_SERIAL_PORT", "COM8");
      }

      public void Count(int count)
      {
        // The flush makes the new count reach the simulator at once, not when the stream's buffer
        // fills.
        process.StandardInput.WriteLine("count " + count);
        process.StandardInput.Flush();
      }

      public void Dispose()
      {
        // The settings are cleared before the process is stopped. Kill throws
        // InvalidOperationException if the process has already exited, which is ignored.
        Environment.SetEnvironmentVariable("THERMAPALM_SERIAL_PORT", null);
        Environment.SetEnvironmentVariable("THERMAPALM_SERIAL_PORTS", null);
        try { process.Kill(); } catch (InvalidOperationException) { }
        process.WaitForExit(5000);
        process.Dispose();
      }
    }

    [Fact]
    public void IntroShowsVersionsAndItsLogoLeadsToTheCompanyDetails()
    {
      // With "True" stored, the start flow skips the disclaimer: no DisclaimerForm appears in the
      // expected list.
      Set("ShowDisclaimer", "True");
      Put("Users", 1, "Alice");
      string version = null, title = null, button = null;
      List<string> seen = Drive(Main,
        On("IntroForm", f => { version = Find<Label>(f, "VersionLabel").Text; Click(Find<PictureBox>(f, "pictureBox2")); }),
        On("AboutForm", f => { title = f.Text; button = Find<Control>(f, "roundedButtons1").Text; Click(Find<Control>(f, "roundedButtons1")); }),
        Operator("Alice"), Exit());

      Assert.Equal(new[] { "IntroForm", "AboutForm", "TabletIntro", "InstrumentForm" }, seen);
      // The expected text joins the assembly version's first three parts and the driver's
      // VersionNumber.
      Assert.Equal("ThermaPalm™ v" + typeof(InstrumentForm).Assembly.GetName().Version.ToString(3) + "/" + TORLANORProbes.VersionNumber, version);
      Assert.Equal("About Example Vendor Co.", title);
      Assert.Equal("Continue to Application", button);
    }

    [Fact]
    public void DisclaimerIsAcceptedDeclinedAndItsTickHonouredAtTheNextStart()
    {
      Put("Users", 1, "Alice");
      // Starts as true, so the later Assert.False proves the box was actually read unticked.
      bool tickedAtFirst = true;
      List<string> seen = Drive(Main, Continue(),
        On("DisclaimerForm", f =>
        {
          tickedAtFirst = Find<CheckBox>(f, "checkBox1").Checked;
          Find<CheckBox>(f, "checkBox1").Checked = true;
          Click(Find<Control>(f, "AcceptBtn"));
        }),
        Operator("Alice"), Exit());
      Assert.Equal(new[] { "IntroForm", "DisclaimerForm", "TabletIntro", "InstrumentForm" }, seen);
      Assert.False(tickedAtFirst);
      // Accepting with the box ticked stores "True", the same value that skips the disclaimer at
      // the next start.
      Assert.Equal("True", Get("ShowDisclaimer"));

      // Ticked: the next start goes straight on; viewed from the intro it can still be declined.
      seen = Drive(Main, Continue(), Operator("Alice"), Exit());
      Assert.Equal(new[] { "IntroForm", "TabletIntro", "InstrumentForm" }, seen);
      // The intro's disclaimer button opens the disclaimer even when it has been accepted.
      // Declining it there leaves no visible window.
      seen = Drive(Main, On("IntroForm", f => Click(Find<Control>(f, "DisclaimerButton"))),
        On("DisclaimerForm", f =>
        {
          tickedAtFirst = Find<CheckBox>(f, "checkBox1").Checked;
          Click(Find<Control>(f, "NotAcceptBtn"));
        }));
      Assert.Equal(new[] { "IntroForm", "DisclaimerForm" }, seen);
      Assert.True(tickedAtFirst);
      Assert.Empty(Application.OpenForms.Cast<Form>().Where(f => f.Visible));
    }

    [Fact]
    public void OperatorIsChosenFromTheSyncedUsersAndRecorded()
    {
      Set("ShowDisclaimer", "True");
      Put("Users", 3, "Bob");
      Put("Users", 1, "Alice");
      // A user listed without a value in the site's file is synced as an empty string: no user.
      using (RegistryKey users = Registry.CurrentUser.CreateSubKey(Key + "Users"))
        users.SetValue("2", "");
      // Users are stored as 3 and 1, plus an empty value under 2. The list shows only Alice and
      // Bob, so index 1 is Bob, and LoggedInUser must record his key, 3, not the list index.
      string[] names = null;
      List<string> seen = Drive(Main, Continue(),
        On("TabletIntro", f =>
        {
          LargeListBox list = Find<LargeListBox>(f, "listOfUsers");
          names = Enumerable.Range(0, list.Items.Count).Select(i => Name(list, i)).ToArray();
          list.SelectedIndex = 1;
          Click(Find<Control>(f, "roundedButtons1"));
        }),
        Exit());
      Assert.Equal(new[] { "Alice", "Bob" }, names);
      Assert.Equal(new[] { "IntroForm", "TabletIntro", "InstrumentForm" }, seen);
      Assert.Equal(3, Get("LoggedInUser"));

      // With no users synced the operator is told to sync first and the program ends.
      Registry.CurrentUser.DeleteSubKeyTree(Key + "Users");
      string message = null;
      // With no users key left, the start flow shows a message box after the intro; closing it
      // ends the program.
      seen = Drive(Main, Continue(), On("MessageBoxForm", f => { message = MessageOf(f); f.Close(); }));
      Assert.Equal(new[] { "IntroForm", "MessageBoxForm" }, seen);
      Assert.Equal("Please sync the PDA with the PC", message);
    }

    [Fact]
    public void MainFormShowsTheProbesReadingInTheChosenUnitsColouredAgainstTheLastLabel()
    {
      Put("Labels", 1, "Fridge|8|0");
      Set("Title", "Sample Store");
      // Units 1 is Fahrenheit; the display page writes 1 when DegF is chosen.
      Set("Units", 1);
      Set("DisplayDateAndTime", "True");
      Set("TypeOfSampling", 0);
      // PT1000 count 4770000 is 49.62357 C (121.3 F); 4077000 is about 5 C, inside the limits.
      using (SerialProbe probe = new SerialProbe(4770000))
      using (InstrumentForm form = new InstrumentForm())
      {
        form.Show();
        Label reading = Find<Label>(form, "ReadingLabel");
        Control action = Find<Control>(form, "ActionButton");
        // The label's text is passed as the failure message, so a timeout shows what was actually
        // displayed.
        Assert.True(WaitFor(() => reading.Text == "121.3 °F"), reading.Text);
        Assert.Equal(Color.Red, reading.ForeColor);
        Assert.Equal("Sample Store", form.Text);
        Assert.True(Find<Label>(form, "DateTimeLabel").Visible);
        Assert.StartsWith(DateTime.Now.ToShortDateString() + " ", Find<Label>(form, "DateTimeLabel").Text);

        // Hold keeps the reading shown until it is released.
        Assert.Equal("Hold", action.Text);
        // While held, a new count and four seconds of pumping leave the shown value unchanged.
        // Releasing it lets the roughly 5 °C count through, shown in black, and the button reads
        // Hold again.
        Click(action);
        probe.Count(4077000);
        WaitFor(() => false, 4);
        Assert.Equal("121.3 °F", reading.Text);
        Click(action);
        Assert.True(WaitFor(() => reading.Text != "121.3 °F"));
        Assert.Equal(Color.Black, reading.ForeColor);
        Assert.Equal("Hold", action.Text);
        form.Close();
      }
    }

    [Fact]
    public void ActionButtonAcquiresOneReadingAPressOrShowsThemFromStartToStop()
    {
      // Sampling type 1 shows Acquire, 2 shows Start and Stop, and 0 shows Hold.
      Set("TypeOfSampling", 1);
      using (SerialProbe probe = new SerialProbe(4770000))
      {
        using (InstrumentForm form = new InstrumentForm())
        {
          form.Show();
          Label reading = Find<Label>(form, "ReadingLabel");
          Control action = Find<Control>(form, "ActionButton");
          Assert.Equal("Acquire", action.Text);
          WaitFor(() => false, 4);

          // Until the first press, four seconds pass with only the one-decimal placeholder shown.
          Assert.Equal("---.- °C", reading.Text);
          Click(action);
          Assert.True(WaitFor(() => reading.Text == "49.6°C"), reading.Text);
          // After one acquire the value stays at 49.6 through a count change and three seconds of
          // pumping; only the next press brings a new reading.
          probe.Count(4077000);
          WaitFor(() => false, 3);
          Assert.Equal("49.6°C", reading.Text);
          Click(action);
          Assert.True(WaitFor(() => reading.Text != "49.6°C"));
          form.Close();
        }

        Set("TypeOfSampling", 2);
        probe.Count(4770000);
        using (InstrumentForm form = new InstrumentForm())
        {
          form.Show();
          Label reading = Find<Label>(form, "ReadingLabel");
          Control action = Find<Control>(form, "ActionButton");
          Assert.Equal("Start", action.Text);
          WaitFor(() => false, 4);
          Assert.Equal("---.- °C", reading.Text);
          Click(action);
          // The caption swaps as soon as the button is clicked. After Stop, a new count does not
          // change the shown value.
          Assert.Equal("Stop", action.Text);
          Assert.True(WaitFor(() => reading.Text == "49.6°C"), reading.Text);
          Click(action);
          Assert.Equal("Start", action.Text);
          probe.Count(4077000);
          WaitFor(() => false, 3);
          Assert.Equal("49.6°C", reading.Text);
          form.Close();
        }
      }
    }

    [Fact]
    public void SettingsPagesShowTheStoredValuesAndTheMainFormUsesTheNewOnesAtOnce()
    {
      Set("DisplayDateAndTime", "True");
      // A stored rate of 90 is outside the range, and the settings page shows it as 60.
      Set("SampleRate", 90);
      Set("TypeOfSampling", 0);
      using (InstrumentForm form = new InstrumentForm())
      {
        form.Show();
        bool dateTimeShown = false, celsius = false;
        List<string> seen = Drive(Menu(form, "Display Settings").PerformClick, On("DisplayPage", f =>
        {
          dateTimeShown = Find<CheckBox>(f, "DTCB").Checked;
          celsius = Find<RadioButton>(f, "DegC").Checked;
          // Choosing Fahrenheit with no decimals makes the main form's placeholder "--- °F"
          // straight away, without reopening the form.
          Find<RadioButton>(f, "DegF").Checked = true;
          Find<RadioButton>(f, "DP0").Checked = true;
          Click(Find<Control>(f, "OKBtn"));
        }));
        Assert.Equal(new[] { "DisplayPage" }, seen);
        Assert.True(dateTimeShown);
        Assert.True(celsius);
        Assert.Equal(1, Get("Units"));
        Assert.Equal("--- °F", Find<Label>(form, "ReadingLabel").Text);

        string shownRate = null, refusal = null;
        Drive(Menu(form, "Instrument Settings").PerformClick,
          On("InstrumentSettingsForm", f =>
          {
            shownRate = Find<TextBox>(f, "SampleRateTB").Text;
            // A rate of 0 is refused with a message, and the settings page opens again for the
            // second attempt.
            Find<TextBox>(f, "SampleRateTB").Text = "0";
            Click(Find<Control>(f, "OKBtn"));
          }),
          On("MessageBoxForm", f => { refusal = MessageOf(f); f.Close(); }),
          On("InstrumentSettingsForm", f =>
          {
            Find<TextBox>(f, "SampleRateTB").Text = "5";
            Find<RadioButton>(f, "StartStopRB").Checked = true;
            Click(Find<Control>(f, "OKBtn"));
          }));
        Assert.Equal("60", shownRate);
        Assert.Equal("Log Sample Rate must be between 1 and 60 seconds", refusal);
        Assert.Equal(5, Get("SampleRate"));
        Assert.Equal("Start", Find<Control>(form, "ActionButton").Text);
        // The form's private probes field is read by reflection, to show the new rate already
        // reaches the driver's UpdateInterval.
        TORLANORProbes probes = (TORLANORProbes)typeof(InstrumentForm).GetField("probes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        Assert.Equal(TimeSpan.FromSeconds(5), probes.UpdateInterval);
        form.Close();
      }
    }

    [Fact]
    public void SampleRateButtonsLeaveAnEmptyOrNonNumericBoxAsItIsAndStopAtTheBounds()
    {
      using (InstrumentSettingsForm page = new InstrumentSettingsForm())
      {
        page.Show();
        TextBox rate = Find<TextBox>(page, "SampleRateTB");
        // Neither button changes an empty or non-numeric box.
        foreach (string text in new[] { "", "x" })
        {
          rate.Text = text;
          Click(Find<Control>(page, "SampleRatePlus"));
          Click(Find<Control>(page, "SampleRateMinus"));
          Assert.Equal(text, rate.Text);
        }
        // Typed at a bound while its button is still enabled: the buttons go no further.
        rate.Text = "60";
        Click(Find<Control>(page, "SampleRatePlus"));
        Assert.Equal("60", rate.Text);
        // 59 plus one gives 60, and 1 minus one stays at 1.
        rate.Text = "59";
        Click(Find<Control>(page, "SampleRatePlus"));
        Assert.Equal("60", rate.Text);
        rate.Text = "1";
        Click(Find<Control>(page, "SampleRateMinus"));
        Assert.Equal("1", rate.Text);
      }
    }

    [Fact]
    public void TPBPDictionaryFindsAndRemovesAnItemByItsOidAndKeepsAnItemUnderTheKeyGiven()
    {
      // The dictionary starts with the note stored under 1.
      Put("Notes", 1, "Door open");
      using (TPBPDictionary<Notes> notes = new TPBPDictionary<Notes>())
      {
        ICollection<Notes> items = notes;
        // Add stores under the next free name, "2", whatever the OID.
        Notes lid = new Notes { OID = 7, Note = "Lid off" };
        items.Add(lid);
        // Contains and Remove go by OID. The item added with OID 7 is found and removed even
        // though it was stored under 2, while OID 2 is not found.
        Assert.True(items.Contains(lid));
        Assert.False(items.Contains(new Notes { OID = 2 }));
        items.Remove(lid);
        Assert.Equal(new[] { "Door open" }, notes.Values.Select(n => n.Note));

        // Keyed Add stores under the key given, and the indexer finds the item by that key.
        notes.Add(9, new Notes { OID = 9, Note = "Probe in centre" });
        Assert.True(notes.ContainsKey(9));
        Assert.Equal("Probe in centre", notes[9].Note);

        Notes[] copied = new Notes[3];
        // Copying at index 1 leaves slot 0 empty. The copied notes are sorted before comparing, so
        // their order is not tested.
        items.CopyTo(copied, 1);
        Assert.Null(copied[0]);
        Assert.Equal(new[] { "Door open", "Probe in centre" }, copied.Skip(1).Select(n => n.Note).OrderBy(n => n));
      }
    }

    [Fact]
    public void SavedReadingShowsALeadingZeroAndIsWrittenWithoutANote()
    {
      SavedReading reading = new SavedReading { ReadingInC = 0.5m, CapturedInDP = 2 };
      // With 2 decimals, 0.5 shows as 0.50 with its leading zero; with 0 decimals, 0.2 shows as 0.
      Assert.Contains(" 0.50°C ", reading.ToString());
      reading.CapturedInDP = 0;
      reading.ReadingInC = 0.2m;
      Assert.Contains(" 0°C ", reading.ToString());

      SavedReading back = new SavedReading();
      // A round trip through Serialize gives back an empty note and the same reading.
      back.DeSerialize(reading.Serialize());
      Assert.Equal("", back.Note);
      Assert.Equal(0.2m, back.ReadingInC);
    }

    [Fact]
    public void SmallControlsScaleToTheFontAndAFullBarFillsItsWidth()
    {
      // The stand-in's font is 11 pixels, the size the controls are drawn for: they keep their size.
      using (Panel panel = new Panel())
      {
        FontSizeHelper.ScaleForFontSize(panel, new Dictionary<Control, Size> { { panel, new Size(20, 5) } });
        Assert.Equal(new Size(20, 5), panel.Size);
      }

      foreach (int value in new[] { 100, 30 })
        using (ThresholdProgressBar bar = new ThresholdProgressBar { Size = new Size(100, 10), Value = value })
        using (Bitmap bitmap = new Bitmap(100, 10))
        {
          // OnPaint is protected, so it is called by reflection to draw the bar onto a 100-by-10
          // bitmap.
          using (Graphics g = Graphics.FromImage(bitmap))
            typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bar, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 100, 10)) });
          // Looks at the middle row just inside the fill: column 98 for a value of 100 and column
          // 28 for 30, where both must be green.
          Assert.Equal(Color.Green.ToArgb(), bitmap.GetPixel(value - 2, 5).ToArgb());
        }
    }

    [Fact]
    public void AboutHelpOnEachPageAndExit()
    {
      using (InstrumentForm form = new InstrumentForm())
      {
        form.Show();
        string about = null, version = null;
        Drive(Menu(form, "About").PerformClick, On("AboutForm", f =>
        {
          about = f.Text;
          version = Find<Label>(f, "VersionLabel").Text;
          Click(Find<Control>(f, "roundedButtons1"));
        }));
        Assert.Equal("About ThermaPalm™", about);
        Assert.StartsWith("ThermaPalm™ v", version);

        List<string> topics = new List<string>();
        Action<Form> read = f =>
        {
          // Each help window is named "Form" and holds a single TextBox. Only the text's first
          // line, up to the first carriage return, is recorded, then the window is closed.
          topics.Add(f.Text + ": " + f.Controls.OfType<TextBox>().Single().Text.Split('\r')[0]);
          f.Close();
        };
        Drive(Menu(form, "Display Settings").PerformClick,
          On("DisplayPage", f => Menu(f, "Help").PerformClick()), On("Form", read), On("DisplayPage", f => f.Close()));
        Drive(Menu(form, "Instrument Settings").PerformClick,
          On("InstrumentSettingsForm", f => Menu(f, "Help").PerformClick()), On("Form", read), On("InstrumentSettingsForm", f => f.Close()));
        Drive(Menu(form, "Saved Readings").PerformClick,
          On("SavedReadingsPage", f => Menu(f, "Help").PerformClick()), On("Form", read), On("SavedReadingsPage", f => f.Close()));
        Assert.Equal(new[]
        {
          "Display Settings: Display Date/Time shows the time of each reading under the temperature.",
          "Instrument Settings: Sample Rate is the time between readings, 1 to 60 seconds; + and - change it by one second.",
          "Saved Readings: The list shows the readings saved on the instrument, newest first. Select one to see its label, note, operator and time.",
        }, topics);

        Menu(form, "Exit").PerformClick();
        // Exit either disposes or hides the main form; either one passes.
        Assert.True(form.IsDisposed || !form.Visible);
      }
    }
  }
}
