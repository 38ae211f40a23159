/*
 * Lists today's trades in the share picked from a drop-down of company codes, and asks again each
 * time the selection changes. The NIN element is sent empty, and the base class shows the Trade
 * rows.
 */
using System;
using System.Windows.Forms;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The trades of the login's customers in the share picked on the form, today.</summary>
	public class frmSharesTrade : frmReport
	{
		internal ComboBox cboShare = new ComboBox();

		public frmSharesTrade(clsConfiguration config, string loginDate) : base(config, loginDate, "ShareTrade")
		{
			cboShare.DropDownStyle = ComboBoxStyle.DropDownList;
			// Binding a copy keeps this combo's current-row position apart from any other binding
			// to the shared companies table.
			cboShare.DataSource = config.g_Companies.Tables["Companies"].Copy();
			cboShare.DisplayMember = "CompCode";
			cboShare.ValueMember = "CompCode";
			AddTop(cboShare, 150).SelectedIndexChanged += delegate { Report(); };
		}

		protected override void Report()
		{
			ShowRows(Ask(config.MSG_TRADES, "<TRequest><NIN></NIN><Date>" + DateTime.Now.ToString("yyyy-MM-dd") + "</Date><CompCode>" + cboShare.SelectedValue + "</CompCode>" + Lang + "</TRequest>"),
				"Trade", new string[] { "NIN", "Name", "Side", "Shares", "Price", "Value", "Time" },
				new string[] { "columnHeader35", "columnHeader36", "columnHeader9", "columnHeader7", "columnHeader6", "SharesPrice", "columnHeader5" });
		}
	}
}
