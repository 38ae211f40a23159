using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that picks several of the login's customers.</summary>
	public class frmMultyNins : Form
	{
		public frmMultyNins(clsConfiguration config)
		{
		}
	}
}
