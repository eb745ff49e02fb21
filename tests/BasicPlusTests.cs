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
  }
}
