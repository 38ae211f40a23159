/*
 * Asks for a customer number and password and sends them to the server to be checked. On
 * acceptance it sets the public ok and NIN fields that the caller reads and closes with OK. The
 * same dialog serves the login flow and the follow-customer flow, and fromLogin only changes the
 * caption. A refusal shows the server's description and leaves the dialog open for another try.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using VIPOrders.BAL;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>
	/// The form that asks for a customer's number and password to follow the customer: ok is "true"
	/// and NIN the customer's number when the server accepts them.
	/// </summary>
	public class frmRegisterMulty : Form
	{
		/// <summary>
		/// A string flag, not a bool; it becomes "true" only after a ResCode of "0".
		/// </summary>
		public string ok = "false";
		/// <summary>
		/// Holds the trimmed number that was accepted, and stays empty otherwise.
		/// </summary>
		public string NIN = "";
		internal TextBox txtNin;
		internal TextBox txtPassword;
		internal Button btnOK;
		private clsConfiguration config;
		private string loginDate;

		public frmRegisterMulty(clsConfiguration config, string loginDate, bool fromLogin)
		{
			this.config = config;
			this.loginDate = loginDate;
			Label lblNin = new Label();
			lblNin.Text = config.OutLangData("lblNinNum");
			lblNin.Location = new Point(180, 12);
			txtNin = new TextBox();
			txtNin.Location = new Point(10, 10);
			txtNin.Size = new Size(165, 20);
			Label lblPassword = new Label();
			lblPassword.Text = config.OutLangData("lblPassword0");
			lblPassword.Location = new Point(180, 38);
			txtPassword = new TextBox();
			txtPassword.Location = new Point(10, 36);
			txtPassword.Size = new Size(165, 20);
			txtPassword.PasswordChar = '*';
			btnOK = new Button();
			btnOK.Text = config.OutLangData("btnGo");
			btnOK.Location = new Point(10, 66);
			btnOK.Click += new EventHandler(btnOK_Click);
			Button btnClose = new Button();
			btnClose.Text = config.OutLangData("FundInfo_btnClose");
			btnClose.Location = new Point(100, 66);
			btnClose.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { lblNin, txtNin, lblPassword, txtPassword, btnOK, btnClose });
			AcceptButton = btnOK;
			CancelButton = btnClose;
			ClientSize = new Size(290, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			RightToLeft = config.CurrentLanguage == (int)LanguageId.English ? RightToLeft.No : RightToLeft.Yes;
			Text = fromLogin ? config.OutLangData("lblLogin0") : config.OutLangData("lblFollowedCustomer");
		}

		/// <summary>Has the server check the number and password; a refusal is shown and the form stays.</summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			// The number is trimmed but the password is sent exactly as typed, together with the
			// language code, inside the RRequest element.
			XmlDocument doc = config.HTTP.requestXml(config, config.MSG_CHECK_CUSTOMER, "<RRequest><NIN>" + txtNin.Text.Trim() + "</NIN><Password>" + txtPassword.Text + "</Password><Lang>"
				+ clsCompanies.lang(config) + "</Lang></RRequest>", loginDate);
			// Any ResCode other than "0" counts as a refusal, and ResDesc supplies the text shown.
			if (doc.GetElementsByTagName("ResCode").Item(0).InnerText != "0")
			{
				MessageBox.Show(doc.GetElementsByTagName("ResDesc").Item(0).InnerText);
				return;
			}
			ok = "true";
			// Trimmed the same way as in the request, so NIN matches the value the server checked.
			NIN = txtNin.Text.Trim();
			DialogResult = DialogResult.OK;
		}
	}
}
