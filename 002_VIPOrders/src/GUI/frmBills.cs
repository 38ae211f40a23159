using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that the contract notes of executed trades.</summary>
	public class frmBills : Form
	{
		public frmBills(clsConfiguration config, string loginDate)
		{
		}
	}
}
