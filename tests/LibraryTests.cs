/*
 * Exercises the rounded button and the large list box by calling their protected event handlers
 * through reflection on real forms, so presses, paints and double-clicks run the controls' own
 * code without a user. Press, Invoke and Find are the helpers every test goes through, and
 * ShowList builds the shared list fixture. Some tests read private members (a cached bitmap, a
 * static hook table, the caption splitter) to check state the public surface does not show. Forms
 * are created in using blocks so each test disposes the windows it opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TORLANOR.LargeButtonListBoxExtender;
using TORLANOR.RounderButtons.CF2;
using Xunit;

namespace ThermaPalm.Tests
{
  /// <summary>
  /// The rounded buttons (003) and the large list box (001), driven through their controls on a
  /// shown form.
  /// </summary>
  public class LibraryTests
  {
    /// <summary>What Windows Forms does for a press of the left button on a control.</summary>
    static void Press(Control c)
    {
      // The point is the control's centre, so any hit test inside the control lands on it; the
      // click count is 1 and the wheel delta 0, as for a single press.
      MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, c.Width / 2, c.Height / 2, 0);
      // Down, then up, then click is the order Windows Forms raises them for a real press, so a
      // control that tracks a pressed state between down and up sees the usual sequence.
      Invoke(c, "OnMouseDown", typeof(MouseEventArgs), args);
      Invoke(c, "OnMouseUp", typeof(MouseEventArgs), args);
      // OnClick takes plain EventArgs; the mouse args can be passed because MouseEventArgs derives
      // from EventArgs.
      Invoke(c, "OnClick", typeof(EventArgs), args);
    }

    static void Invoke(Control c, string method, Type argsType, EventArgs args)
    {
      // The parameter type is given so the lookup picks the overload taking exactly it. Only
      // instance non-public methods are searched; if none matches, GetMethod returns null and the
      // chained Invoke throws NullReferenceException, which fails the test.
      c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { argsType }, null)
        .Invoke(c, new object[] { args });
    }

    static Control Find(Control parent, string name)
    {
      // The search covers all descendants; indexing [0] throws IndexOutOfRangeException when no
      // control has the name, so a renamed child fails the test at the lookup.
      return parent.Controls.Find(name, true)[0];
    }

    /// <summary>A shown form holding a 300 x 240 LargeListBox with items "Item 0" .. "Item n-1".</summary>
    static LargeListBox ShowList(Form form, int count)
    {
      LargeListBox list = new LargeListBox();
      list.Location = new Point(5, 5);
      list.Size = new Size(300, 240);
      // The OK button and the sound path are switched on so the tests using this fixture exercise
      // both.
      list.OKButtonVisible = true;
      list.PlaySounds = true;
      // The client area leaves a margin around the 300 x 240 list placed at (5, 5).
      form.ClientSize = new Size(320, 260);
      form.Controls.Add(list);
      for (int i = 0; i < count; i++)
        list.Items.Add(new ListItem("Item " + i));
      form.Show();
      // LeftHanded is set after Show, so its setter runs once the form's handles exist.
      list.LeftHanded = false;
      // Pumps pending messages so the layout and painting queued by Show have run before the test
      // acts.
      Application.DoEvents();
      return list;
    }

    [Fact]
    public void RoundedButtonRaisesClickWithSoundsOn()
    {
      using (Form form = new Form())
      {
        RoundedButtons button = new RoundedButtons();
        button.Text = "Press";
        // With sounds on, the press also goes through the sound path; the click must still arrive
        // exactly once.
        button.SoundsEnabled = true;
        form.Controls.Add(button);
        form.Show();
        int clicks = 0;
        button.Click += delegate { clicks++; };

        Press(button);

        // Exactly one: a press that raised Click from both mouse-up and OnClick would count 2.
        Assert.Equal(1, clicks);
      }
    }

    [Fact]
    public void LongCaptionIsPackedAsManyWordsToALineAsFit()
    {
      using (RoundedButtons button = new RoundedButtons())
      using (Bitmap bitmap = new Bitmap(1, 1))
      using (Graphics g = Graphics.FromImage(bitmap))
      {
        // At 110 px wide, 100 px remain for text after the 5 px margins on each side, too narrow
        // for the whole caption on one line.
        button.Size = new Size(110, 56);
        string caption = "Continue to the application now please";
        // SplitIntoLines is private and returns the lines joined by '\n'; splitting on '\n'
        // recovers them.
        string[] lines = ((string)typeof(RoundedButtons).GetMethod("SplitIntoLines", BindingFlags.Instance | BindingFlags.NonPublic)
          .Invoke(button, new object[] { caption, g })).Split('\n');

        // Each line fits the caption area (5 px in from each side); the next word would not.
        Assert.Equal(caption, string.Join(" ", lines));
        for (int i = 0; i < lines.Length; i++)
        {
          // Strictly narrower than Width - 10: with Width 110, every line must measure under 100
          // px.
          Assert.True(g.MeasureString(lines[i], button.Font).Width < button.Width - 10, lines[i]);
          // The greedy rule: adding the next line's first word would reach 100 px or more, so no
          // line breaks earlier than it has to.
          if (i + 1 < lines.Length)
            Assert.True(g.MeasureString(lines[i] + " " + lines[i + 1].Split(' ')[0], button.Font).Width >= button.Width - 10, lines[i]);
        }
      }
    }

    [Fact]
    public void RedrawingOrDisposingTheButtonFreesItsOldBitmap()
    {
      RoundedButtons button = new RoundedButtons();
      // bmp is the private field read after each paint to get the bitmap the button currently
      // holds.
      FieldInfo cached = typeof(RoundedButtons).GetField("bmp", BindingFlags.Instance | BindingFlags.NonPublic);
      List<Bitmap> drawn = new List<Bitmap>();
      // Sized to the button so the paint covers its whole client area.
      using (Bitmap screen = new Bitmap(button.Width, button.Height))
      using (Graphics g = Graphics.FromImage(screen))
        foreach (Action change in new Action[] { delegate { }, delegate { button.Text = "Next"; }, delegate { button.ForceDown(true); } })
        {
          // The three changes are none, a new caption and a forced-down state; each is followed by
          // a paint.
          change();
          Invoke(button, "OnPaint", typeof(PaintEventArgs), new PaintEventArgs(g, button.ClientRectangle));
          // After three paints the list holds every bitmap the button has held.
          drawn.Add((Bitmap)cached.GetValue(button));
        }
      // After disposal none of the three bitmaps may still be live: the repaints must have freed
      // the earlier two, and Dispose the last.
      button.Dispose();

      // A disposed bitmap has no size to give.
      foreach (Bitmap old in drawn)
        Assert.Throws<ArgumentException>(() => old.Width);
    }

    [Fact]
    public void SelectedAndFocusedItemIsDrawnHighlighted()
    {
      using (Bitmap bitmap = new Bitmap(100, 40))
      using (Graphics g = Graphics.FromImage(bitmap))
      {
        // The event args are built directly with state Selected | Focus, black fore colour and
        // white back colour; DrawBackground fills the 100 x 40 bounds.
        new TORLANOR.LargeButtonListBoxExtender.DrawItemEventArgs(g, SystemFonts.DefaultFont, new Rectangle(0, 0, 100, 40), 0,
          TORLANOR.LargeButtonListBoxExtender.DrawItemState.Selected | TORLANOR.LargeButtonListBoxExtender.DrawItemState.Focus,
          Color.Black, Color.White).DrawBackground();

        // The centre pixel must be the system highlight colour, not the white back colour passed
        // in. Comparing ARGB values avoids Color equality, which also compares how a colour was
        // named.
        Assert.Equal(SystemColors.Highlight.ToArgb(), bitmap.GetPixel(50, 20).ToArgb());
      }
    }

    [Fact]
    public void ListBoxDisposedWhileItsParentStaysLeavesNoHookOnIt()
    {
      using (Form form = new Form())
      {
        // hooks is a private static dictionary keyed by hooked control; checking whether it
        // contains the form shows whether the form is still hooked.
        IDictionary hooks = (IDictionary)typeof(WndProcHooker).GetField("hooks", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        ListBox2 list = new ListBox2();
        // Adding a ListBox2 to the form is enough to put a hook on the form, as the next assert
        // checks.
        form.Controls.Add(list);
        Assert.True(hooks.Contains(form));

        // Only the list is disposed; the form stays alive, yet its entry must be gone.
        list.Dispose();

        Assert.False(hooks.Contains(form));
      }
    }

    [Fact]
    public void ClickingAnItemSelectsItAndSingleClickSelectConfirmsIt()
    {
      using (Form form = new Form())
      {
        LargeListBox list = ShowList(form, 5);
        list.SingleClickSelect = true;
        // underlyingListBox is the list box inside the large list, and mouse events are sent to it
        // directly.
        Control inner = Find(list, "underlyingListBox");
        List<string> events = new List<string>();
        list.SelectedIndexChanged += delegate { events.Add("changed " + list.Text); };
        list.OKButtonClick += delegate { events.Add("ok " + list.SelectedIndex); };

        // Mono's list box selects and raises Click on the press itself.
        int itemHeight = ((ListBox)inner).ItemHeight;
        // y is the middle of the third row (index 2): for an item height h it is 2h + h/2, for
        // example 2 * 13 + 13 / 2 = 32 with integer division.
        MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, 20, 2 * itemHeight + itemHeight / 2, 0);
        // No separate OnClick call is made; down and up alone must select and confirm.
        Invoke(inner, "OnMouseDown", typeof(MouseEventArgs), args);
        Invoke(inner, "OnMouseUp", typeof(MouseEventArgs), args);

        Assert.Equal(2, list.SelectedIndex);
        Assert.Contains("changed Item 2", events);
        // Exactly one "ok 2": single-click select confirms once, not on both down and up.
        Assert.Single(events, "ok 2");
      }
    }

    [Fact]
    public void ScrollButtonsMoveTheSelectionAndKeepItInView()
    {
      using (Form form = new Form())
      {
        LargeListBox list = ShowList(form, 30);
        Control down = Find(list, "ScrollListDownBtn");
        Control up = Find(list, "ScrollListUpButton");

        // The first press only selects (the first item); each further one moves down a row.
        for (int i = 0; i < 21; i++)
          Press(down);
        // 21 presses give one that selects item 0 and twenty moves, ending at index 20.
        Assert.Equal(20, list.SelectedIndex);
        // The rows that fit, by integer division, for example 240 / 13 = 18.
        int visibleRows = list.Height / ((ListBox)Find(list, "underlyingListBox")).ItemHeight;
        // TopIndex between 20 - visibleRows + 1 (item 20 on the bottom row) and 20 (item 20 on
        // top) means the selection is on screen.
        Assert.InRange(list.TopIndex, 20 - visibleRows + 1, 20);

        // 25 presses are more than the 20 needed; the extra ones show the top end holds at 0.
        for (int i = 0; i < 25; i++)
          Press(up);
        Assert.Equal(0, list.SelectedIndex);
        Assert.Equal(0, list.TopIndex);
      }
    }

    [Fact]
    public void OKButtonRaisesOKButtonClickOnlyWithASelection()
    {
      using (Form form = new Form())
      {
        LargeListBox list = ShowList(form, 5);
        Control ok = Find(list, "OKBtn");
        int confirmed = 0;
        list.OKButtonClick += delegate { confirmed++; };

        // Visible because ShowList turns OKButtonVisible on.
        Assert.True(ok.Visible);
        // With no item selected, the press must not confirm.
        Press(ok);
        Assert.Equal(0, confirmed);

        // A selection set in code is enough for the OK button to confirm.
        list.SelectedIndex = 3;
        Press(ok);
        Assert.Equal(1, confirmed);
      }
    }

    [Fact]
    public void ListBoxExtensionButtonsMoveThePartnerListsSelection()
    {
      using (Form form = new Form())
      {
        ListBox labels = new ListBox();
        labels.Items.AddRange(new object[] { "a", "b", "c" });
        ListBoxExtension extension = new ListBoxExtension();
        extension.partneredListBox = labels;
        form.Controls.Add(extension);
        form.Controls.Add(labels);
        form.Show();
        // Up and down are taken by their position in the extension's Controls collection.
        Control up = extension.Controls[0];
        Control down = extension.Controls[1];

        // The first press selects the first item shown; the list's ends hold the selection.
        for (int i = 0; i < 4; i++)
          Press(down);
        // Four downs select 'a', then 'b', then 'c', and the fourth stays on the last index, 2.
        Assert.Equal(2, labels.SelectedIndex);
        Press(up);
        Assert.Equal(1, labels.SelectedIndex);
        // The extension sits flush against the list's right edge.
        Assert.Equal(labels.Right, extension.Left);
      }
    }

    [Fact]
    public void DoubleClickOnTheListConfirmsOnce()
    {
      using (Form form = new Form())
      {
        LargeListBox list = ShowList(form, 5);
        int confirmed = 0;
        list.OKButtonClick += delegate { confirmed++; };
        // A selection is set first so the double-click has an item to confirm.
        list.SelectedIndex = 1;

        // The double-click goes to the inner list box, where a real double-click would arrive.
        Invoke(Find(list, "underlyingListBox"), "OnDoubleClick", typeof(EventArgs), EventArgs.Empty);

        // Once, not once for each click in the double-click.
        Assert.Equal(1, confirmed);
      }
    }
  }
}
