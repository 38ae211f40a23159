/*
 * Fetches today's orders for the whole login and sorts them newest first by SL_NO. For each NIN in
 * the configuration's selected-NIN fragment it shows the first matching order, taken as that
 * customer's latest. It depends on frmMultyNins having filled strXMLSelectedNin, and a customer
 * with no order today gets no row.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VIPOrders.BAL;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that shows what became of the orders just sent: each selected customer's latest order of the day.</summary>
	public class frmMultyOrdersResult : Form
	{
		internal ListView lstResult;

		public frmMultyOrdersResult(clsConfiguration config, XMLOrders orders)
		{
			lstResult = new ListView();
			lstResult.Dock = DockStyle.Fill;
			lstResult.View = View.Details;
			lstResult.FullRowSelect = true;
			foreach (string key in new string[] { "columnHeader35", "columnHeader36", "columnHeader9", "columnHeader8", "columnHeader7", "columnHeader6", "columnHeader3" })
			{
				lstResult.Columns.Add(config.OutLangData(key), 90);
			}
			Controls.Add(lstResult);
			ClientSize = new Size(640, 200);
			StartPosition = FormStartPosition.CenterParent;
			RightToLeft = config.CurrentLanguage == (int)LanguageId.English ? RightToLeft.No : RightToLeft.Yes;
			Text = config.OutLangData("ToolTibMultiOrder");

			ArrayList reply = new clsOrders().GetOrderByUser(config, config.MSG_GET_ORDERS_BY_USER, config.MSG_BY_DATE, DateTime.Now.ToString("yyyy-MM-dd"), "", config._VERSION_NUMBER, "");
			// Sorting by SL_NO descending makes FirstOrDefault below pick the row that comes first
			// in that order for each customer.
			DataRow[] today = ((XMLOrders)reply[1]).Tables["Orders"].Select("", "SL_NO DESC");
			// Removing the opening tags and splitting on the closing tags turns
			// "<NIN>1</NIN><NIN>2</NIN>" into "1" and "2". RemoveEmptyEntries drops the empty
			// piece after the last tag.
			foreach (string nin in config.strXMLSelectedNin.Replace("<NIN>", "").Split(new string[] { "</NIN>" }, StringSplitOptions.RemoveEmptyEntries))
			{
				DataRow order = today.FirstOrDefault(row => row["NIN"].ToString() == nin);
				if (order == null) continue;
				lstResult.Items.Add(new ListViewItem(new string[] { nin, order["Name"].ToString(), order["OrdType"].ToString(),
					order[config.CurrentLanguage == (int)LanguageId.English ? "CmpCode" : "ArbCode"].ToString(), order["ShrsNo"].ToString(),
					order["MarketPrice"].ToString() == "Y" ? config.OutLangData("MarketPrice") : order["ShrPrc"].ToString(), order["StateDesc"].ToString() }));
			}
		}
	}
}
