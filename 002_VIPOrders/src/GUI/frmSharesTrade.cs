using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that the trades in one share.</summary>
	public class frmSharesTrade : Form
	{
		public frmSharesTrade(clsConfiguration config, string loginDate)
		{
		}
	}
}
