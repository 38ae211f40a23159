using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that the history of one order.</summary>
	public class frmOrderStatus : Form
	{
		public frmOrderStatus(clsConfiguration config, string slNo, string loginDate, string title)
		{
		}
	}
}
