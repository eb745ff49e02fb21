/*
 * Drives InitialForm's operator, label and note setup dialogs while they are modal, then checks
 * the lists InitialForm owns and its isDirty flag. Each test builds a shown InitialForm, seeds its
 * private lists through reflection and hands RunDialog an action. RunDialog arms a WinForms timer
 * before clicking the setup button, so the tick runs inside the dialog's modal loop, acts on the
 * dialog and closes it. AddClosingMessage repeats the trick one level deeper to catch the message
 * box that Add raises.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using TORLANOR.ThermaPalm.BasicPlus;
using Xunit;

namespace ThermaPalm.Tests
{
  /// <summary>
  /// Opens the Setup Operators / Labels / Notes dialogs from InitialForm's own buttons and drives
  /// them through their controls while they are modal.
  /// </summary>
  public class SetupDialogsTests
  {
    /// <summary>
    /// Instance members of any visibility, so the helpers reach private controls and fields and
    /// protected On* methods.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    static T Get<T>(object o, string name)
    {
      // GetField yields null for an unknown name, so a misspelt field shows up here as a
      // NullReferenceException.
      return (T)o.GetType().GetField(name, Any).GetValue(o);
    }

    static void Set(object o, string name, object value)
    {
      o.GetType().GetField(name, Any).SetValue(o, value);
    }

    static void Invoke(Control c, string method, EventArgs e)
    {
      // Calls a protected handler such as OnKeyPress or OnKeyDown directly, which raises the
      // control's event as a keystroke would, without focus or a keyboard.
      c.GetType().GetMethod(method, Any).Invoke(c, new object[] { e });
    }

    static void Fill(Form dlg, string box, string text)
    {
      Get<TextBox>(dlg, box).Text = text;
    }

    /// <summary>Clicks InitialForm's button, runs drive inside the modal dialog, then clicks Close.</summary>
    static void RunDialog(InitialForm main, string button, Action<Form> drive)
    {
      Exception failure = null;
      // A WinForms timer ticks on the UI thread, and the modal loop that PerformClick starts below
      // pumps it, so the tick is where the test acts on the open dialog.
      Timer t = new Timer { Interval = 100 };
      t.Tick += delegate
      {
        // Stopped first so no second tick fires while drive runs, since drive may open message
        // boxes that pump messages again.
        t.Stop();
        // The dialog is taken to be the most recently opened form.
        Form dlg = Application.OpenForms[Application.OpenForms.Count - 1];
        // An exception is kept rather than thrown, so the dialog is still closed and the modal
        // click below can return.
        try { drive(dlg); }
        catch (Exception ex) { failure = ex; }
        Get<Button>(dlg, "CloseBtn").PerformClick();
        dlg.Close();
      };
      t.Start();
      // Blocks until the dialog closes; the tick runs meanwhile.
      Get<Button>(main, button).PerformClick();
      t.Dispose();
      // Rethrown only once the dialog is gone, with drive's exception as the inner one.
      if (failure != null)
        throw new Exception("dialog failed", failure);
    }

    /// <summary>Clicks Add and closes the message box it shows; returns that box's caption, or null.</summary>
    static string AddClosingMessage(Form dlg)
    {
      // Stays null when Add shows no box.
      string caption = null;
      Timer t = new Timer { Interval = 100 };
      // Polls every 100 ms for a modal form that is neither the dialog nor InitialForm, taken to
      // be the box Add raised, records its caption and closes it.
      t.Tick += delegate
      {
        foreach (Form f in Application.OpenForms)
          if (f != dlg && f.Modal && !(f is InitialForm))
          {
            caption = f.Text;
            f.Close();
            t.Stop();
            return;
          }
      };
      t.Start();
      // Blocks while the box is open; if Add shows none it returns at once.
      Get<Button>(dlg, "AddSI").PerformClick();
      Application.DoEvents();
      t.Stop();
      t.Dispose();
      return caption;
    }

    static List<string> Shown(Form dlg)
    {
      List<string> items = new List<string>();
      // Reads the items as displayed through GetItemText, so assertions check the dialog's
      // formatting and order, not the objects.
      ListBox lb = Get<ListBox>(dlg, "listBox1");
      foreach (object o in lb.Items)
        items.Add(lb.GetItemText(o));
      return items;
    }

    static InitialForm NewMain()
    {
      InitialForm main = new InitialForm();
      // Shown and pumped once so the form exists and its pending messages are handled before its
      // buttons are clicked.
      main.Show();
      Application.DoEvents();
      return main;
    }

    static void Done(InitialForm main)
    {
      Set(main, "isDirty", false); // no "not saved" question on closing
      main.Close();
      main.Dispose();
    }

    [Fact]
    public void OperatorsAreAddedAndRemovedInInitialFormsListAndMarkItDirty()
    {
      InitialForm main = NewMain();
      List<Operators> users = Get<List<Operators>>(main, "Users");
      // Seeded with OID 7; the assertions expect the first operator added to get 8.
      users.Add(new Operators { OID = 7, Username = "Zoe" });
      List<string> afterAdd = null, afterRemove = null;
      RunDialog(main, "userSetupButton", dlg =>
      {
        // 'Bob 10' is added by the button and 'Bob 9' by Enter; the list then shows 'Bob 9' before
        // 'Bob 10', ordered by number rather than plain text.
        Fill(dlg, "textBox1", "Bob 10");
        Get<Button>(dlg, "AddSI").PerformClick();
        Fill(dlg, "textBox1", "Bob 9");
        Invoke(Get<TextBox>(dlg, "textBox1"), "OnKeyPress", new KeyPressEventArgs('\r'));
        afterAdd = Shown(dlg);
        ListBox lb = Get<ListBox>(dlg, "listBox1");
        lb.SelectedIndex = 2; // Zoe
        // Delete on the list removes Zoe; RemoveSI below removes Bob 9, leaving only Bob 10.
        Invoke(lb, "OnKeyDown", new KeyEventArgs(Keys.Delete));
        lb.SelectedIndex = 0; // Bob 9
        Get<Button>(dlg, "RemoveSI").PerformClick();
        afterRemove = Shown(dlg);
      });
      Assert.Equal(new[] { "Bob 9", "Bob 10", "Zoe" }, afterAdd);
      Assert.Equal(new[] { "Bob 10" }, afterRemove);
      Assert.Single(users);
      Assert.Equal("Bob 10", users[0].Username);
      Assert.Equal(8u, users[0].OID);
      Assert.NotEqual(default(DateTime), users[0].LastModified);
      Assert.True(Get<bool>(main, "isDirty"));
      Done(main);
    }

    [Fact]
    public void LabelTypedInFahrenheitIsKeptInCelsiusAndShownInFahrenheit()
    {
      InitialForm main = NewMain();
      List<Labels> labels = Get<List<Labels>>(main, "Labels");
      // Limits are stored in °C: -15 and -25 show as 5 and -13 °F.
      labels.Add(new Labels { OID = 3, Label = "Freezer", HighLimit = -15, LowLimit = -25 });
      // With °F chosen, typed limits are read as °F: 46.4 and 35.6 °F are kept as 8 and 2 °C.
      Get<RadioButton>(main, "DisplayInF").Checked = true;
      List<string> afterAdd = null;
      RunDialog(main, "labelSetupButton", dlg =>
      {
        Fill(dlg, "textBox1", "Fridge");
        Fill(dlg, "HighBox", "46.4");
        Fill(dlg, "LowBox", "35.6");
        // Enter in LowBox adds the label as the Add button would.
        Invoke(Get<TextBox>(dlg, "LowBox"), "OnKeyPress", new KeyPressEventArgs('\r'));
        afterAdd = Shown(dlg);
        ListBox lb = Get<ListBox>(dlg, "listBox1");
        lb.SelectedIndex = 0; // Freezer
        Invoke(lb, "OnKeyDown", new KeyEventArgs(Keys.Delete));
      });
      Assert.Equal(new[] { "Freezer  (-13 to 5 °F)", "Fridge  (35.6 to 46.4 °F)" }, afterAdd);
      Labels fridge = Assert.Single(labels);
      Assert.Equal("Fridge", fridge.Label);
      Assert.Equal(8m, fridge.HighLimit);
      Assert.Equal(2m, fridge.LowLimit);
      // One past Freezer's OID of 3.
      Assert.Equal(4u, fridge.OID);
      Assert.True(Get<bool>(main, "isDirty"));
      Done(main);
    }

    [Fact]
    public void DuplicatesAndBadLimitsAreRefusedWithAMessage()
    {
      InitialForm main = NewMain();
      List<Operators> users = Get<List<Operators>>(main, "Users");
      List<Labels> labels = Get<List<Labels>>(main, "Labels");
      users.Add(new Operators { OID = 1, Username = "Zoe" });
      labels.Add(new Labels { OID = 1, Label = "Fridge", HighLimit = 8, LowLimit = 2 });
      // °C is chosen so the typed 8 and 2 are valid as they stand, leaving the name as the only
      // thing refused.
      Get<RadioButton>(main, "DisplayInC").Checked = true;
      List<string> captions = new List<string>();
      RunDialog(main, "userSetupButton", dlg =>
      {
        Fill(dlg, "textBox1", "Zoe");
        captions.Add(AddClosingMessage(dlg));
        // '|' is refused; the handheld's records use it to separate fields.
        Fill(dlg, "textBox1", "A|B");
        captions.Add(AddClosingMessage(dlg));
      });
      RunDialog(main, "labelSetupButton", dlg =>
      {
        Fill(dlg, "HighBox", "8");
        Fill(dlg, "LowBox", "2");
        Fill(dlg, "textBox1", "Fridge");
        captions.Add(AddClosingMessage(dlg));
        Fill(dlg, "textBox1", "Oven");
        // A limit that isn't a number, and below a low above the high, both give 'Invalid limits'.
        Fill(dlg, "HighBox", "hot");
        captions.Add(AddClosingMessage(dlg));
        Fill(dlg, "HighBox", "100");
        Fill(dlg, "LowBox", "200");
        captions.Add(AddClosingMessage(dlg));
      });
      Assert.Equal(new[] { "Duplicate operator", "Invalid operator", "Duplicate label", "Invalid limits", "Invalid limits" }, captions);
      Assert.Single(users);
      Assert.Single(labels);
      // Refused Adds leave isDirty false and the seeded lists untouched.
      Assert.False(Get<bool>(main, "isDirty"));
      Done(main);
    }

    [Fact]
    public void NotesRefuseEnterOnAShortNoteAndADuplicateLeavesThemSaved()
    {
      InitialForm main = NewMain();
      List<Notes> notes = Get<List<Notes>>(main, "Notes");
      notes.Add(new Notes { OID = 1, Note = "Door open" });
      string caption = null;
      RunDialog(main, "setupNotes", dlg =>
      {
        // Add is disabled below four characters, and Enter in the box does no more.
        foreach (string text in new[] { "ab", "" })
        {
          // Enter on a note under four characters, 'ab' or empty, adds nothing.
          Fill(dlg, "textBox1", text);
          Invoke(Get<TextBox>(dlg, "textBox1"), "OnKeyPress", new KeyPressEventArgs('\r'));
        }
        // Matches the seeded note exactly, so this Add is refused with 'Duplicate note'.
        Fill(dlg, "textBox1", "Door open");
        caption = AddClosingMessage(dlg);
      });
      Assert.Equal("Duplicate note", caption);
      Assert.Equal("Door open", Assert.Single(notes).Note);
      Assert.False(Get<bool>(main, "isDirty"));
      Done(main);
    }
  }
}
