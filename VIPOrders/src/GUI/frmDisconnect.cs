/*
 * Shown when the session is lost, it offers to log in again or to end the program. After the login
 * dialog closes, it repeats the order query the caller was showing, either active orders or those
 * of a date. It closes with OK only when the reply no longer reports a lost session. The form has
 * no title-bar control box, so the user must choose one of its two buttons.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VIPOrders.BAL;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The form that says the session was lost: logs in again and reloads the orders, or exits.</summary>
	public class frmDisconnect : Form
	{
		internal Button btnReconnect;
		internal Button btnExit;
		private clsConfiguration config;
		/// <summary>
		/// activeOrders, nin and date repeat the caller's query so the reconnect check uses the
		/// same request.
		/// </summary>
		private bool activeOrders;
		private string nin, date, loginDate;

		public frmDisconnect(clsConfiguration config, bool activeOrders, string nin, string date, string loginDate)
		{
			this.config = config;
			this.activeOrders = activeOrders;
			this.nin = nin;
			this.date = date;
			this.loginDate = loginDate;
			Label message = new Label();
			message.Text = config.OutLangData("ConnectionLost");
			message.Location = new Point(10, 15);
			message.Size = new Size(300, 40);
			btnReconnect = new Button();
			btnReconnect.Text = config.OutLangData("menuItem42");
			btnReconnect.Location = new Point(10, 65);
			btnReconnect.Size = new Size(140, 25);
			btnReconnect.Click += new EventHandler(btnReconnect_Click);
			btnExit = new Button();
			btnExit.Text = config.OutLangData("menuItem12");
			btnExit.Location = new Point(170, 65);
			btnExit.Size = new Size(140, 25);
			btnExit.Click += new EventHandler(btnExit_Click);
			Controls.AddRange(new Control[] { message, btnReconnect, btnExit });
			ClientSize = new Size(320, 100);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			Text = config.OutLangData("ErrorLogin");
		}

		/// <summary>Logs in again; the dialog closes once the orders load with the new session.</summary>
		private void btnReconnect_Click(object sender, EventArgs e)
		{
			using (frmLogin login = new frmLogin(config))
			{
				// The login dialog's result is not read here; the order query decides whether the
				// new session works.
				login.ShowDialog();
			}
			// Active orders go with an empty from date; a date query sends date as the from date.
			// The to date is always empty.
			ArrayList orders = new clsOrders().GetOrder(config, config.MSG_GET_ORDERS, activeOrders ? config.MSG_GET_DAY_TOM_ORDERS : config.MSG_BY_DATE,
				activeOrders ? "" : date, "", nin, config._VERSION_NUMBER, loginDate, true);
			// If the reply is still "-1", the dialog stays open for another try.
			if ((string)orders[0] != "-1") DialogResult = DialogResult.OK;
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			// Ends the whole application, not just this dialog.
			Application.Exit();
		}
	}
}
