using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that confirms and sends one order for the selected customers.</summary>
	public class frmMultyConfirm : Form
	{
		public string strReturn = "";
		public frmMultyConfirm(clsConfiguration config, string side, string totalPrice, string commission, string sharesPrice, string symbol, string share, string shares, string price, string buyStatus, string loginDate, string validity, DateTime expirationDate, string priceType, string triggerPrice)
		{
		}
	}
}
