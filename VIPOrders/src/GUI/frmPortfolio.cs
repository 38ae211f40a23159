/*
 * Requests holdings for one NIN, or with an empty NIN in "Multy" mode. It shows them through the
 * base report list and appends a total row that sums the market value column.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The holdings with quantity, average cost, last price and market value, and their total: "NotMulty" of the given customer, "Multy" of all the login's customers.</summary>
	public class frmPortfolio : frmReport
	{
		private string nin;

		public frmPortfolio(clsConfiguration config, string mode, string nin, string name, string loginDate, string marketStatus, string balance) : base(config, loginDate, "lnkPortfolio")
		{
			// Any mode other than "Multy" keeps the given NIN; "Multy" sends an empty NIN element.
			this.nin = mode == "Multy" ? "" : nin;
			Text += " " + name + " - " + marketStatus + " - " + config.OutLangData("lblBalance") + ": " + balance;
		}

		protected override void Report()
		{
			XmlDocument reply = Ask(config.MSG_PORTFOLIO, "<PRequest><NIN>" + nin + "</NIN>" + Lang + "</PRequest>");
			ShowRows(reply, "Holding", new string[] { "NIN", "Symbol", "Quantity", "AvgCost", "LastPrice", "MarketValue" },
				new string[] { "columnHeader35", "columnHeader8", "columnHeader7", "RptAvgCost", "columnHeader39", "lblMarketValue" });
			decimal total = 0;
			// Column 5 is MarketValue, parsed with the invariant culture, so "1500.25" and "300"
			// add up to 1800.25. A null reply gives no rows and a total of 0.
			foreach (ListViewItem item in lstReport.Items) total += decimal.Parse(item.SubItems[5].Text, CultureInfo.InvariantCulture);
			lstReport.Items.Add(new ListViewItem(new string[] { config.OutLangData("Total"), "", "", "", "", total.ToString(CultureInfo.InvariantCulture) }));
		}
	}
}
