namespace TORLANOR.RounderButtons.CF2
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Starts the library's sample form.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new RoundedButtonExample());
		}
	}
}
