/*
 * Lists today's orders, either for the current NIN or, with the check box ticked, for every
 * customer of the login. Both calls return an ArrayList whose second entry is the XMLOrders data
 * set read here.
 */
using System;
using System.Data;
using System.Windows.Forms;
using VIPOrders.BAL;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>Today's orders of the current customer, or of all the login's customers with chkAllNins.</summary>
	public class frmOrdersReport : frmReport
	{
		public CheckBox chkAllNins = new CheckBox();

		public frmOrdersReport(clsConfiguration config, string loginDate) : base(config, loginDate, "TodayOrders")
		{
			chkAllNins.Text = config.OutLangData("chkAllNins");
			// Ticking or clearing the box runs Report again, which rebuilds the headers and rows
			// from scratch.
			AddTop(chkAllNins, 200).CheckedChanged += delegate { Report(); };
		}

		protected override void Report()
		{
			clsOrders orders = new clsOrders();
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			XMLOrders reply = (XMLOrders)(chkAllNins.Checked
				? orders.GetOrderByUser(config, config.MSG_GET_ORDERS_BY_USER, config.MSG_BY_DATE, today, "", config._VERSION_NUMBER, loginDate)
				: orders.GetOrder(config, config.MSG_GET_ORDERS, config.MSG_BY_DATE, today, "", config.strCurrentNIN, config._VERSION_NUMBER, loginDate, true))[1];
			// Called with a null reply only to clear the list and set the nine headers. Rows are
			// then added here because their values come from a DataTable, not from XML.
			ShowRows(null, "", new string[0], new string[] { "columnHeader34", "columnHeader35", "columnHeader36", "columnHeader9", "columnHeader8", "columnHeader7", "columnHeader6", "columnHeader2", "columnHeader3" });
			foreach (DataRow order in reply.Tables["Orders"].Rows)
			{
				lstReport.Items.Add(new ListViewItem(new string[] { order["SL_NO"].ToString(), order["NIN"].ToString(), order["Name"].ToString(), order["OrdType"].ToString(),
					order[English ? "CmpCode" : "ArbCode"].ToString(), order["ShrsNo"].ToString(), order["MarketPrice"].ToString() == "Y" ? config.OutLangData("MarketPrice") : order["ShrPrc"].ToString(),
					order["ExeShrs"].ToString(), order["StateDesc"].ToString() }));
			}
		}
	}
}
