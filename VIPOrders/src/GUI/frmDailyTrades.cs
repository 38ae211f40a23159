/*
 * Lists today's trades, asking MSG_TRADES with the local date written year-month-day. Ticking
 * chkAllNins sends an empty NIN instead of the current customer.
 */
using System;
using System.Windows.Forms;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>Today's executed trades of the current customer, or of all the login's customers with chkAllNins.</summary>
	public class frmDailyTrades : frmReport
	{
		public CheckBox chkAllNins = new CheckBox();

		public frmDailyTrades(clsConfiguration config, string loginDate) : base(config, loginDate, "TodayFinished")
		{
			chkAllNins.Text = config.OutLangData("chkAllNins");
			// Report runs again on every change of the box, whether it is ticked or cleared.
			AddTop(chkAllNins, 200).CheckedChanged += delegate { Report(); };
		}

		protected override void Report()
		{
			// An empty NIN stands for all the login's customers; otherwise config.strCurrentNIN is
			// sent.
			ShowRows(Ask(config.MSG_TRADES, "<TRequest><NIN>" + (chkAllNins.Checked ? "" : config.strCurrentNIN) + "</NIN><Date>" + DateTime.Now.ToString("yyyy-MM-dd") + "</Date><CompCode></CompCode>" + Lang + "</TRequest>"),
				"Trade", new string[] { "NIN", "Name", "Side", "Symbol", "Shares", "Price", "Value", "Time" },
				new string[] { "columnHeader35", "columnHeader36", "columnHeader9", "columnHeader8", "columnHeader7", "columnHeader6", "SharesPrice", "columnHeader5" });
		}
	}
}
