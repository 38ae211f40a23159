using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that the holdings of a customer or of all the login's customers.</summary>
	public class frmPortfolio : Form
	{
		public frmPortfolio(clsConfiguration config, string mode, string nin, string name, string loginDate, string marketStatus, string balance)
		{
		}
	}
}
