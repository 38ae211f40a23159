using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that quick order from the watch list's menu.</summary>
	public class frmOrderFromFly : Form
	{
		public frmOrderFromFly(string side, string symbol, string share, string price, string limitUp, string limitDown, string balance, string nin, clsConfiguration config, string loginDate, string lowerLimit, string upperLimit, XMLOrders orders)
		{
		}
	}
}
