using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that says the session was lost and logs in again.</summary>
	public class frmDisconnect : Form
	{
		public frmDisconnect(clsConfiguration config, bool activeOrders, string nin, string date, string loginDate)
		{
		}
	}
}
