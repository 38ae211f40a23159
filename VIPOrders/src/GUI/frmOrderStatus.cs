/*
 * Requests the history of one order by its serial number and lists each returned History element
 * as time, event, shares and price. A null reply is reported as a lost connection and leaves the
 * list empty under its headers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using VIPOrders.BAL;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The form that shows the history of one order (entered, amended, executions, cancel).</summary>
	public class frmOrderStatus : Form
	{
		internal ListView lstHistory;

		public frmOrderStatus(clsConfiguration config, string slNo, string loginDate, string title)
		{
			lstHistory = new ListView();
			lstHistory.Dock = DockStyle.Fill;
			lstHistory.View = View.Details;
			lstHistory.FullRowSelect = true;
			foreach (string key in new string[] { "columnHeader5", "columnHeader3", "columnHeader7", "columnHeader6" })
			{
				lstHistory.Columns.Add(config.OutLangData(key), 110);
			}
			Controls.Add(lstHistory);
			ClientSize = new Size(460, 220);
			StartPosition = FormStartPosition.CenterParent;
			RightToLeft = config.CurrentLanguage == (int)LanguageId.English ? RightToLeft.No : RightToLeft.Yes;
			// The title is joined straight after the localised caption, so any separator has to be
			// part of the title itself.
			Text = config.OutLangData("menuItem24") + title;

			XmlDocument doc = config.HTTP.requestXml(config, config.MSG_GET_ORDER_STATUS, "<HRequest><SL_NO>" + slNo + "</SL_NO><Lang>" + clsCompanies.lang(config) + "</Lang></HRequest>", loginDate);
			if (doc == null)
			{
				MessageBox.Show(config.OutLangData("ConnectionLost"));
				return;
			}
			foreach (XmlNode step in doc.GetElementsByTagName("History"))
			{
				// Each History node needs Time, Event, Shares and Price children, and the columns
				// follow that order.
				lstHistory.Items.Add(new ListViewItem(new string[] { step["Time"].InnerText, step["Event"].InnerText, step["Shares"].InnerText, step["Price"].InnerText }));
			}
		}
	}
}
