/*
 * Turns on visual styles, shows the login dialog modally with a new configuration, then runs the
 * main window on that same configuration object.
 */
using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.GUI;

namespace VIPOrders
{
	public static class Program
	{
		/// <summary>Logs in, then opens the main window.</summary>
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			clsConfiguration config = new clsConfiguration();
			frmLogin login = new frmLogin(config);
			login.ShowDialog();
			Application.Run(new frmMain(config));
		}
	}
}
