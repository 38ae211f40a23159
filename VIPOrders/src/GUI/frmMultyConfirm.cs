/*
 * Shows one order's summary with the selected customers and, on confirm, sends it once per
 * customer with MSG_SAVE_ORDER. The customers come from config.strXMLSelectedNin and
 * strXMLSelectedName, paired by position. When shares is "-1", AllBalance works out each
 * customer's quantity from their balance before sending. strReturn starts as the cancel text, so
 * closing without confirming reports a cancel. Confirming clears it and adds one line for each
 * refused customer.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using VIPOrders.BAL;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>
	/// The form that shows one order for the selected customers and, on confirm, sends it for each
	/// of them ("-1" shares buys what each balance allows). strReturn is "" on success, else the messages.
	/// </summary>
	public class frmMultyConfirm : Form
	{
		public string strReturn = "";
		internal ListBox lstCustomers;
		internal Button btnConfirm;
		private clsConfiguration config;
		private string side, symbol, shares, price, buyStatus, loginDate, validity, priceType, triggerPrice;
		private DateTime expirationDate;

		public frmMultyConfirm(clsConfiguration config, string side, string totalPrice, string commission, string sharesPrice, string symbol, string share, string shares, string price, string buyStatus, string loginDate, string validity, DateTime expirationDate, string priceType, string triggerPrice)
		{
			this.config = config;
			this.side = side;
			this.symbol = symbol;
			this.shares = shares;
			this.price = price;
			this.buyStatus = buyStatus;
			this.loginDate = loginDate;
			this.validity = validity;
			this.expirationDate = expirationDate;
			this.priceType = priceType;
			this.triggerPrice = triggerPrice;
			// Price type "1" is a market order: the summary shows the market-price text, and "-1"
			// is sent as the price.
			bool market = priceType == "1";
			Label lblOrder = new Label();
			lblOrder.Text = config.OutLangData("Share") + ": " + share + "\n" + config.OutLangData("ShareNO") + ": " + (shares == "-1" ? config.OutLangData("lblAllBalance") : shares)
				+ "\n" + config.OutLangData("SharePrice") + ": " + (market ? config.OutLangData("MarketPrice") : price) + "\n" + config.OutLangData("SharesPrice") + ": " + sharesPrice
				+ "\n" + config.OutLangData("Commission") + ": " + commission + "\n" + config.OutLangData("TotalAmount") + ": " + totalPrice;
			lblOrder.Location = new Point(5, 5);
			lblOrder.Size = new Size(310, 90);
			lstCustomers = new ListBox();
			lstCustomers.Location = new Point(5, 100);
			lstCustomers.Size = new Size(310, 100);
			// Strips the opening tags and splits at the closing ones, so <NIN>1</NIN><NIN>2</NIN>
			// gives "1" and "2". Names are paired by index, so there must be at least as many
			// names as NINs.
			string[] nins = config.strXMLSelectedNin.Replace("<NIN>", "").Split(new string[] { "</NIN>" }, StringSplitOptions.RemoveEmptyEntries);
			string[] names = config.strXMLSelectedName.Replace("<NAME>", "").Split(new string[] { "</NAME>" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < nins.Length; i++)
			{
				// Each item is "nin,name"; the confirm handler takes the text before the first
				// comma as the NIN.
				lstCustomers.Items.Add(nins[i] + "," + names[i]);
			}
			btnConfirm = new Button();
			btnConfirm.Text = config.OutLangData("btnSend");
			btnConfirm.Location = new Point(5, 205);
			btnConfirm.Size = new Size(150, 25);
			btnConfirm.Click += new EventHandler(btnConfirm_Click);
			Button btnClose = new Button();
			btnClose.Text = config.OutLangData("FundInfo_btnClose");
			btnClose.Location = new Point(165, 205);
			btnClose.Size = new Size(150, 25);
			// Close leaves the cancel text in strReturn.
			btnClose.Click += delegate { strReturn = config.OutLangData("CancelOrder"); Close(); };
			Controls.AddRange(new Control[] { lblOrder, lstCustomers, btnConfirm, btnClose });
			ClientSize = new Size(320, 235);
			StartPosition = FormStartPosition.CenterParent;
			RightToLeft = config.CurrentLanguage == (int)LanguageId.English ? RightToLeft.No : RightToLeft.Yes;
			Text = config.OutLangData("OrderType") + ": " + (side == "BUY" ? config.OutLangData("rdoBuy") : config.OutLangData("rdoSell")) + " - " + symbol;
			// Set last, so the caller sees a cancel unless the confirm handler runs.
			strReturn = config.OutLangData("CancelOrder");
		}

		/// <summary>Sends the order for each selected customer; the messages of refused ones are kept.</summary>
		private void btnConfirm_Click(object sender, EventArgs e)
		{
			// Cleared first: only refused customers add text, so "" after the loop means every
			// order was accepted.
			strReturn = "";
			clsOrders orders = new clsOrders();
			foreach (string customer in lstCustomers.Items)
			{
				string nin = customer.Split(',')[0];
				string message;
				try
				{
					string quantity = shares == "-1" ? AllBalance(nin).ToString() : shares;
					// InvestorType comes from the first row of the login reply. The disclosed
					// volume is always "0".
					message = (string)orders.SaveOrder(config, config.MSG_SAVE_ORDER, side, nin, symbol, quantity, priceType == "1" ? "-1" : price, buyStatus, config.strLoginID,
						config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString(), config._VERSION_NUMBER, loginDate, validity, expirationDate, priceType, triggerPrice, "0")[0];
				}
				catch (Exception ex)
				{
					// A connection loss for one customer is recorded, and the loop goes on to the
					// next.
					message = ex.Message.ToUpper() == "CONNECTIONLOST" ? config.OutLangData("ConnectionLost") : ex.Message;
				}
				// Each refused customer adds a line "nin: message".
				if (message != "") strReturn += nin + ": " + message + "\n";
			}
			Close();
		}

		/// <summary>The shares the customer's balance buys at the price, the commission (at least 30) included.</summary>
		private decimal AllBalance(string nin)
		{
			XmlDocument doc = config.HTTP.requestXml(config, config.MSG_BALANCE_REQUEST, "<BRequest><NIN>" + nin + "</NIN></BRequest>", loginDate);
			// Balance, rate and price are parsed with the invariant culture, so a dot is the
			// decimal separator.
			decimal balance = decimal.Parse(doc.GetElementsByTagName("Balance").Item(0).InnerText, CultureInfo.InvariantCulture);
			decimal rate = decimal.Parse(config.strComession, CultureInfo.InvariantCulture);
			decimal unit = decimal.Parse(price, CultureInfo.InvariantCulture);
			// The first estimate uses only the rate; the loop then lowers it until value plus
			// commission, at least 30, fits. Balance 1000 at price 10 and rate 0.0025: 1000 /
			// 10.025 gives 99; 990 + 30 > 1000 gives 98; 980 + 30 > 1000 gives 97; 970 + 30 = 1000
			// fits, so 97 is returned.
			decimal quantity = Math.Floor(balance / (unit * (1 + rate)));
			while (quantity > 0 && quantity * unit + Math.Max(30, quantity * unit * rate) > balance) quantity--;
			return quantity;
		}
	}
}
