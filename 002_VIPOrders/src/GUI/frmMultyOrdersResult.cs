using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that what became of the orders just sent for the selected customers.</summary>
	public class frmMultyOrdersResult : Form
	{
		public frmMultyOrdersResult(clsConfiguration config, XMLOrders orders)
		{
		}
	}
}
