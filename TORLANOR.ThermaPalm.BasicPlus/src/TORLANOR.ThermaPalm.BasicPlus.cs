/*
 * Starts the WinForms application: if the first argument is "-doConfigure", it shows the
 * ManageSync dialog modally; otherwise it runs InitialForm.
 */
using System;
using System.Windows.Forms;

namespace TORLANOR.ThermaPalm.BasicPlus
{
  static class Program
  {
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      // Entry 0 is the program itself, so more than one entry means a real argument was given.
      if (Environment.GetCommandLineArgs().GetLength(0)  > 1)
      {
        if (Environment.GetCommandLineArgs()[1].CompareTo("-doConfigure") == 0)
        {
          ManageSync sync = new ManageSync("Example Company Name");
          sync.ShowDialog();
        }
        else
          Application.Run(new InitialForm());         
      }
      else 
        Application.Run(new InitialForm());
      
    }
  }
}
