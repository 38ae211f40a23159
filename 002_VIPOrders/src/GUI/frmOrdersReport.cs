using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that today's orders.</summary>
	public class frmOrdersReport : Form
	{
		public CheckBox chkAllNins = new CheckBox();
		public frmOrdersReport(clsConfiguration config, string loginDate)
		{
		}
	}
}
