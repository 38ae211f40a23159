using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that the customer's balance in detail.</summary>
	public class frmCustomerBalanceDetails : Form
	{
		public frmCustomerBalanceDetails(clsConfiguration config, string loginDate, string nin)
		{
		}
	}
}
