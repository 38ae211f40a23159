/*
 * Shows a small dialog with a fixed side, share and price mode, collects the quantity (and the
 * price when none was fixed), and checks it. It then asks for confirmation and sends one order
 * through clsOrders.SaveOrder. The constructor derives the price mode from the price text, and the
 * send handler uses the same marketPrice flag to choose the price sent, the market flag and the
 * order type code. A non-empty message from the save call or from its exception is shown and keeps
 * the dialog open; an empty message closes it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VIPOrders.BAL;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>
	/// The form of a quick order from the watch list's menu: side, share and price are given (a limit
	/// price, the market-price text, or "-1" for a price the user enters); the user enters the quantity.
	/// </summary>
	public class frmOrderFromFly : Form
	{
		internal NumericUpDown txtShares;
		internal NumericUpDown txtPrice;
		internal Button btnSend;
		private clsConfiguration config;
		private string side, symbol, nin, loginDate, lowerLimit, upperLimit;
		private bool marketPrice;

		public frmOrderFromFly(string side, string symbol, string share, string price, string limitUp, string limitDown, string balance, string nin, clsConfiguration config, string loginDate, string lowerLimit, string upperLimit, XMLOrders orders)
		{
			this.config = config;
			// Only the one fixed side text maps to BUY; any other text becomes SELL.
			this.side = side == "شراء" ? "BUY" : "SELL";
			this.symbol = symbol;
			this.nin = nin;
			this.loginDate = loginDate;
			this.lowerLimit = lowerLimit;
			this.upperLimit = upperLimit;
			// Compared against one fixed text. When it matches, the price box is hidden and its
			// value is never sent.
			marketPrice = price == "سعر السوق";
			decimal limit;

			Label lblOrder = new Label();
			lblOrder.Text = side + " " + share + " - " + nin + "    " + config.OutLangData("lblBalance") + ": " + balance;
			lblOrder.Location = new Point(10, 10);
			lblOrder.Size = new Size(300, 16);
			txtShares = new NumericUpDown();
			txtShares.Maximum = 9999999;
			txtShares.Location = new Point(10, 36);
			txtPrice = new NumericUpDown();
			txtPrice.Maximum = 1000000;
			txtPrice.DecimalPlaces = 2;
			txtPrice.Increment = 0.01m;
			txtPrice.Location = new Point(10, 62);
			// A given limit price is fixed; the market price has none; "-1" leaves the price to the user.
			if (marketPrice) txtPrice.Visible = false;
			else if (decimal.TryParse(price, out limit) && limit > 0)
			{
				txtPrice.Value = limit;
				txtPrice.Enabled = false;
			}
			Label lblShares = new Label();
			lblShares.Text = config.OutLangData("lblSharesAmount");
			lblShares.Location = new Point(140, 38);
			Label lblPrice = new Label();
			lblPrice.Text = marketPrice ? config.OutLangData("MarketPrice") : config.OutLangData("lblPrice");
			lblPrice.Location = new Point(140, 64);
			btnSend = new Button();
			btnSend.Text = config.OutLangData("btnSend");
			btnSend.Location = new Point(10, 92);
			btnSend.Click += new EventHandler(btnSend_Click);
			Button btnClose = new Button();
			btnClose.Text = config.OutLangData("FundInfo_btnClose");
			btnClose.Location = new Point(100, 92);
			btnClose.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { lblOrder, txtShares, lblShares, txtPrice, lblPrice, btnSend, btnClose });
			AcceptButton = btnSend;
			CancelButton = btnClose;
			ClientSize = new Size(320, 125);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			RightToLeft = config.CurrentLanguage == (int)LanguageId.English ? RightToLeft.No : RightToLeft.Yes;
			Text = config.OutLangData("NewOrder") + " - " + symbol;
		}

		private void btnSend_Click(object sender, EventArgs e)
		{
			decimal limit;
			if (txtShares.Value <= 0)
			{
				MessageBox.Show(config.OutLangData("MSG25"));
				return;
			}
			// A limit order needs a positive price inside the limits. A limit string that fails to
			// parse is skipped, so an empty upperLimit leaves only the lower bound and the
			// positive check. With lowerLimit "10.5", a price of 10.4 is refused with MSG26.
			if (!marketPrice && ((decimal.TryParse(upperLimit, out limit) && txtPrice.Value > limit) || (decimal.TryParse(lowerLimit, out limit) && txtPrice.Value < limit) || txtPrice.Value <= 0))
			{
				MessageBox.Show(config.OutLangData("MSG26"));
				return;
			}
			if (MessageBox.Show(Text + "\n\n" + config.OutLangData("ShareNO") + " : " + txtShares.Value + "\n\n" + config.OutLangData("SharePrice") + " : " + (marketPrice ? config.OutLangData("MarketPrice") : txtPrice.Value.ToString()) + "\n\n" + config.OutLangData("MSG14"),
				config.OutLangData("MSG14"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			string message;
			try
			{
				// A market order sends price "-1", flag "Y" and type "1"; a limit order sends the
				// box value, "N" and "2". The investor type is read from the first LogResponse row
				// of the login reply.
				ArrayList result = new clsOrders().SaveOrder(config, config.MSG_SAVE_ORDER, side, nin, symbol, txtShares.Value.ToString(), marketPrice ? "-1" : txtPrice.Value.ToString(),
					marketPrice ? "Y" : "N", config.strLoginID, config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString(), config._VERSION_NUMBER, loginDate,
					"0", DateTime.Now, marketPrice ? "1" : "2", "0", "0");
				message = (string)result[0];
			}
			catch (Exception ex)
			{
				// An exception message of "ConnectionLost", in any letter case, is replaced by the
				// localised text; any other message is shown as it is.
				message = ex.Message.ToUpper() == "CONNECTIONLOST" ? config.OutLangData("ConnectionLost") : ex.Message;
			}
			if (message != "")
			{
				MessageBox.Show(message);
				return;
			}
			Close();
		}
	}
}
