/*
 * Shows InitialForm and checks that it is visible, titled and filled, then parses a stored
 * version-one reading under de-DE, where the comma is the decimal separator, and expects 21.5 as
 * in any culture.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using TORLANOR.ThermaPalm.BasicPlus;
using Xunit;

namespace ThermaPalm.Tests
{
  public class BasicPlusTests
  {
    [Fact]
    public void InitialFormComesUpWithItsControls()
    {
      using (InitialForm form = new InitialForm())
      {
        form.Show();
        Application.DoEvents();
        Assert.True(form.Visible);
        Assert.Equal("ThermaPalm Basic+", form.Text);
        Assert.NotEmpty(form.Controls);
      }
    }

    [Fact]
    public void VersionOneReadingReadsTheSameWhereCommaIsTheDecimalSeparator()
    {
      CultureInfo old = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        SavedReading reading = new SavedReading();
        reading.DeSerialize("1|4|SavedReading|12/14/2026 10:30:00|21.5|2|3|Door open|1");
        Assert.Equal(21.5m, reading.ReadingInC);
      }
      finally
      {
        // Restored in finally, so a failed assertion leaves no de-DE culture behind for later
        // tests on this thread.
        Thread.CurrentThread.CurrentCulture = old;
      }
    }
  }
}
