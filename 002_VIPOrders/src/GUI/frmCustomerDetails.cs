using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that the customer's details.</summary>
	public class frmCustomerDetails : Form
	{
		public frmCustomerDetails(clsConfiguration config, string nin)
		{
		}
	}
}
