using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that today's executed trades.</summary>
	public class frmDailyTrades : Form
	{
		public CheckBox chkAllNins = new CheckBox();
		public frmDailyTrades(clsConfiguration config, string loginDate)
		{
		}
	}
}
