using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that the account statement between two dates.</summary>
	public class frmStatementAccountReport : Form
	{
		public frmStatementAccountReport(clsConfiguration config, string loginDate, frmMain main)
		{
		}
	}
}
