using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace OPCExample
{
	static class Program
	{
		/// <summary>
		/// Without a valid licence key OPCData refuses to be created, and the example prints why.
		/// </summary>
		[STAThread]
		static int Main()
		{
			Application.EnableVisualStyles();
			try
			{
				Application.Run(new MainForm());
				return 0;
			}
			catch (LicenseException e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}
		}
	}
}
