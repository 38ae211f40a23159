using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that asks for a customer's number and password to follow the customer.</summary>
	public class frmRegisterMulty : Form
	{
		public string ok = "false";
		public string NIN = "";
		public frmRegisterMulty(clsConfiguration config, string loginDate, bool fromLogin)
		{
		}
	}
}
