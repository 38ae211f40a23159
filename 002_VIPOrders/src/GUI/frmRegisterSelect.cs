using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that shows the followed customer and registers or updates the follow.</summary>
	public class frmRegisterSelect : Form
	{
		public frmRegisterSelect(clsConfiguration config, string nin, string mode, string loginDate, XMLOrders orders)
		{
		}
	}
}
