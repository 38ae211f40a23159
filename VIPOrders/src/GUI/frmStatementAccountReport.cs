/*
 * Shows the current customer's cash statement between two picked dates. It adds an opening row,
 * then one row per movement with a running balance, and formats every amount here. Changing either
 * date runs the request again. The funded label is filled once from the main form and shown only
 * when that form reports that the client can be funded.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The current customer's cash movements between two dates with the running balance, and the funded amount.</summary>
	public class frmStatementAccountReport : frmReport
	{
		internal DateTimePicker dtpFrom = new DateTimePicker();
		internal DateTimePicker dtpTo = new DateTimePicker();
		internal Label lblFunded = new Label();

		public frmStatementAccountReport(clsConfiguration config, string loginDate, frmMain main) : base(config, loginDate, "menuItem33")
		{
			dtpFrom.Format = dtpTo.Format = DateTimePickerFormat.Short;
			// Going back (day − 1) days from today lands on the first of the month; on the 17th it
			// goes back 16 days to the 1st.
			dtpFrom.Value = DateTime.Now.Date.AddDays(1 - DateTime.Now.Day);
			AddTop(dtpFrom, 110).ValueChanged += delegate { Report(); };
			AddTop(dtpTo, 110).ValueChanged += delegate { Report(); };
			lblFunded.Text = config.OutLangData("RptFunded") + ": " + main.getActualFunded();
			AddTop(lblFunded, 250).Visible = main.isClientCanHaveFund();
		}

		protected override void Report()
		{
			XmlDocument reply = Ask(config.MSG_STATEMENT, "<SRequest><NIN>" + config.strCurrentNIN + "</NIN><From>" + dtpFrom.Value.ToString("yyyy-MM-dd") + "</From><To>" + dtpTo.Value.ToString("yyyy-MM-dd") + "</To>" + Lang + "</SRequest>");
			ShowRows(null, "", new string[0], new string[] { "columnHeader4", "RptDescription", "RptDebit", "RptCredit", "lblBalance" });
			// The list is cleared and given its headers before this check, so a lost connection
			// leaves an empty report.
			if (reply == null) return;
			decimal balance = decimal.Parse(reply.GetElementsByTagName("Opening").Item(0).InnerText, CultureInfo.InvariantCulture);
			lstReport.Items.Add(new ListViewItem(new string[] { dtpFrom.Value.ToString("dd/MM/yyyy"), config.OutLangData("RptOpening"), "", "", balance.ToString("#,0.00") }));
			foreach (XmlNode move in reply.GetElementsByTagName("Movement"))
			{
				decimal debit = decimal.Parse(move["Debit"].InnerText, CultureInfo.InvariantCulture), credit = decimal.Parse(move["Credit"].InnerText, CultureInfo.InvariantCulture);
				// The balance starts from Opening and adds credit minus debit for each movement:
				// an opening of 1000.00 with a debit of 250.00 and a credit of 0 gives 750.00.
				balance += credit - debit;
				lstReport.Items.Add(new ListViewItem(new string[] { move["Date"].InnerText, move["Description"].InnerText, debit.ToString("#,0.00"), credit.ToString("#,0.00"), balance.ToString("#,0.00") }));
			}
		}
	}
}
