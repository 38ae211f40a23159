/*
 * Shows one customer's details through frmReport's Ask and ShowRows. It asks MSG_CUSTOMER_DETAILS
 * for the given NIN and shows five fields of the Response rows.
 */
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The customer's details: number, names, mobile, funding.</summary>
	public class frmCustomerDetails : frmReport
	{
		private string nin;

		public frmCustomerDetails(clsConfiguration config, string nin) : base(config, "", "CustomerDetails")
		{
			this.nin = nin;
		}

		protected override void Report()
		{
			// Name and Name_Eng share one header key, so both columns carry the same title.
			ShowRows(Ask(config.MSG_CUSTOMER_DETAILS, "<DRequest><NIN>" + nin + "</NIN></DRequest>"), "Response", new string[] { "NIN", "Name", "Name_Eng", "Mobile", "Fund" },
				new string[] { "columnHeader35", "columnHeader36", "columnHeader36", "lblPhone", "FundInfo_LinkTitle" });
		}
	}
}
