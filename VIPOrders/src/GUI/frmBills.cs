using System;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The contract notes of the current customer's executed trades of the day: value, commission and net.</summary>
	public class frmBills : frmReport
	{
		public frmBills(clsConfiguration config, string loginDate) : base(config, loginDate, "toolBarButton3")
		{
		}

		protected override void Report()
		{
			ShowRows(Ask(config.MSG_TRADES, "<TRequest><NIN>" + config.strCurrentNIN + "</NIN><Date>" + DateTime.Now.ToString("yyyy-MM-dd") + "</Date><CompCode></CompCode>" + Lang + "</TRequest>"),
				"Trade", new string[] { "SL_NO", "Symbol", "Side", "Shares", "Price", "Value", "Commission", "Net" },
				new string[] { "columnHeader34", "columnHeader8", "columnHeader9", "columnHeader7", "columnHeader6", "SharesPrice", "Commission", "RptNet" });
		}
	}
}
