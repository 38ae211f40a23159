using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that changes the login's password.</summary>
	public class frmChangePassword : Form
	{
		public frmChangePassword(clsConfiguration config, string loginDate)
		{
		}
	}
}
