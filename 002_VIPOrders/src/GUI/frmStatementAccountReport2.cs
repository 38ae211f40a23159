using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that the operational statement between two dates.</summary>
	public class frmStatementAccountReport2 : Form
	{
		public frmStatementAccountReport2(clsConfiguration config, string loginDate)
		{
		}
	}
}
