/*
 * Holds the main window's state and funding fields and its constructor, which keeps the
 * configuration the login dialog filled, gives both order lists one shared column sorter and takes
 * the working date from the login reply. The funding fields start as zero strings and numbers and
 * are passed on as they stand when the fund-information link opens its window. The watch list is
 * rebuilt from a text file of share codes named after the current customer and kept beside the
 * executable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.GUI;
using VIPOrders.XML;

namespace VIPOrders
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		#region Fields
		private clsConfiguration config;
		/// <summary>
		/// Today's local date as day-month-year text; the constructor replaces it with the server's
		/// date whenever the login reply has a LogResponse row.
		/// </summary>
		private string _LOGIN_DATE = DateTime.Now.Date.ToString("dd-MM-yyyy");
		private DateTime ServerDate = DateTime.Now.Date;
		private string GetCMDF = "false";
		private bool MONITOR_USER = false;
		// The serial number of the order being amended; "" while a new order is entered.
		private string _SERIAL_NUMBER = "";
		// The codes of the watch list, in the order of its rows.
		private List<string> favList = new List<string>();
		private const int favTotalVolumeIndex = 1;
		private const int favLastPriceIndex = 2;
		private const int favClosePriceIndex = 3;
		private XMLOrders sharedOrders = new XMLOrders();
		private object OrderCalc_LockObject = new object();
		private ListViewColumnSorter lvwColumnSorter = new ListViewColumnSorter();
		private string currentMarketStatus = "";
		private int ordersInitialHeight = 0;
		private decimal intExeShares = 0;
		private decimal disclosureExecutedVolume = 0;
		private bool executeLeave = true;
		private bool executeStopPriceLeave = true;
		private bool priceObjectEnterReturn = false;
		private bool buyByAllBalance = false;
		#endregion

		#region Funding
		private bool ClientCanHaveFund = false;
		private string CollectedBalance = "0";
		private string UnCollectedBalance = "0";
		private string BuyOrdersInMarket = "0";
		private string CreditRatio = "0";
		private string FundRiskFeesType = "";
		private string UpdateFundRiskFeesType = "";
		private double FundRiskFees = 0;
		private double ExecutedSharesNumber = 0;
		private double UpdateCreditValue = 0;
		#endregion

		public frmMain(clsConfiguration config)
		{
			InitializeComponent();
			this.config = config;
			lstOrders.ListViewItemSorter = lvwColumnSorter;
			lstOrdersByUser.ListViewItemSorter = lvwColumnSorter;
			// The server date and the parameters are taken only when the login reply has a
			// LogResponse row; otherwise the local date stays and funGetParameters is not called.
			if (config.g_loginResponse.Tables["LogResponse"].Rows.Count > 0)
			{
				// TryParseExact sets ServerDate to DateTime.MinValue when the text is not exactly
				// dd-MM-yyyy, for example a missing value or a slash-separated date, and the next
				// line maps that back to today.
				DateTime.TryParseExact(config.g_loginResponse.Tables["LogResponse"].Rows[0]["ServerDate"].ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out ServerDate);
				if (ServerDate == DateTime.MinValue) ServerDate = DateTime.Now.Date;
				// Formatted from ServerDate after the fallback, so the text always matches the
				// date actually used, whether the server's or today's.
				_LOGIN_DATE = ServerDate.ToString("dd-MM-yyyy");
				funGetParameters();
			}
		}

		/// <summary>Shows the shares that refreshFavourites saved for the current customer.</summary>
		private void loadFavourites()
		{
			// Any error in building the path, reading the file or filling a row is caught and
			// ignored. Rows added before the error stay in the watch list.
			try
			{
				string favPath = Application.StartupPath;
				// The separator is added only when missing, so a startup path that already ends in
				// a backslash does not get a doubled one.
				if (!favPath.EndsWith("\\"))
				{
					favPath += "\\";
				}
				// The file name carries the current customer's NIN, so each customer has a
				// separate list; a NIN of 1234 reads 1234_favourites.txt.
				favPath = favPath + config.strCurrentNIN + "_favourites.txt";
				// A customer with no saved file simply gets no rows, not an error.
				if (!File.Exists(favPath)) return;
				foreach (string code in File.ReadAllLines(favPath))
				{
					// Codes are trimmed and blank lines skipped, so only non-empty codes reach
					// fillLables, one call per line in file order.
					if (code.Trim() != "") fillLables(code.Trim());
				}
			}
			catch
			{
			}
		}

		private void lnkFundInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The window gets the balance strings, the credit ratio and the two text boxes'
			// current text. Strings are immutable, so later changes to these fields do not reach a
			// window that is already open.
			frmFundInfo frm = new frmFundInfo(config, config.strCurrentNIN, config.strCurrentNINName, CollectedBalance, UnCollectedBalance, BuyOrdersInMarket, txtAvCredit.Text, txtDebt.Text, CreditRatio);
			frm.Show();
		}
	}
}
