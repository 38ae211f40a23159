using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The customer's balance in detail: cash, held for open buy orders, available, uncollected, portfolio value.</summary>
	public class frmCustomerBalanceDetails : frmReport
	{
		private string nin;

		public frmCustomerBalanceDetails(clsConfiguration config, string loginDate, string nin) : base(config, loginDate, "menuItem29")
		{
			this.nin = nin;
		}

		protected override void Report()
		{
			ShowRows(Ask(config.MSG_BALANCE_DETAILS, "<BRequest><NIN>" + nin + "</NIN></BRequest>"), "Details", new string[] { "Cash", "Held", "Available", "Uncollected", "PortfolioValue" },
				new string[] { "lblBalance", "RptHeld", "RptAvailable", "RptUncollected", "lblMarketValue" });
		}
	}
}
