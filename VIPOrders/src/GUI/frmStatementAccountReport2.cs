/*
 * Lists the login's operations between two picked dates, with no NIN in the request. Each Trade
 * row shows date, customer, symbol, side, value, commission and funded amount, and a change to
 * either date asks again.
 */
using System;
using System.Windows.Forms;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The operational statement of credit brokers: the funded customers' operations between two dates.</summary>
	public class frmStatementAccountReport2 : frmReport
	{
		internal DateTimePicker dtpFrom = new DateTimePicker();
		internal DateTimePicker dtpTo = new DateTimePicker();

		public frmStatementAccountReport2(clsConfiguration config, string loginDate) : base(config, loginDate, "OperationalStatement")
		{
			dtpFrom.Format = dtpTo.Format = DateTimePickerFormat.Short;
			// The start date defaults to the first of the current month; the end date keeps the
			// picker's initial value.
			dtpFrom.Value = DateTime.Now.Date.AddDays(1 - DateTime.Now.Day);
			AddTop(dtpFrom, 110).ValueChanged += delegate { Report(); };
			AddTop(dtpTo, 110).ValueChanged += delegate { Report(); };
		}

		protected override void Report()
		{
			ShowRows(Ask(config.MSG_OPERATIONAL_STATEMENT, "<SRequest><From>" + dtpFrom.Value.ToString("yyyy-MM-dd") + "</From><To>" + dtpTo.Value.ToString("yyyy-MM-dd") + "</To>" + Lang + "</SRequest>"),
				"Trade", new string[] { "Date", "NIN", "Name", "Symbol", "Side", "Value", "Commission", "Funded" },
				new string[] { "columnHeader4", "columnHeader35", "columnHeader36", "columnHeader8", "columnHeader9", "SharesPrice", "Commission", "RptFunded" });
		}
	}
}
