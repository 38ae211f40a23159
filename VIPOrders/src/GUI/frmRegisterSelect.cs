/*
 * Looks up a customer's details as soon as the dialog is built and shows the number, name and
 * mobile. On save it sends a follow request with the given mode. The server's description is
 * always shown, and the dialog closes with OK only when ResCode is "0", so a refused save leaves
 * it open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>
	/// The form that shows the customer to follow and saves the follow: "UPDATE" adds the customer
	/// to the login's customers, "REGISTER" (from the login dialog) registers the customer's own login.
	/// </summary>
	public class frmRegisterSelect : Form
	{
		internal Label lblCustomer;
		internal Button btnSave;
		private clsConfiguration config;
		private string nin, mode, loginDate;

		public frmRegisterSelect(clsConfiguration config, string nin, string mode, string loginDate, XMLOrders orders)
		{
			this.config = config;
			this.nin = nin;
			this.mode = mode;
			this.loginDate = loginDate;
			bool english = config.CurrentLanguage == (int)LanguageId.English;
			// The lookup runs in the constructor, so the request is made before the form appears.
			// The name element read depends on the language: Name_Eng for English, Name otherwise.
			XmlDocument doc = config.HTTP.requestXml(config, config.MSG_CUSTOMER_DETAILS, "<DRequest><NIN>" + nin + "</NIN></DRequest>", loginDate);
			lblCustomer = new Label();
			// Only the first Name and Mobile elements of the reply are used.
			lblCustomer.Text = nin + "  " + doc.GetElementsByTagName(english ? "Name_Eng" : "Name").Item(0).InnerText + "  " + doc.GetElementsByTagName("Mobile").Item(0).InnerText;
			lblCustomer.Location = new Point(10, 12);
			lblCustomer.Size = new Size(300, 16);
			btnSave = new Button();
			btnSave.Text = config.OutLangData("btnSend");
			btnSave.Location = new Point(10, 40);
			btnSave.Click += new EventHandler(btnSave_Click);
			Button btnClose = new Button();
			btnClose.Text = config.OutLangData("FundInfo_btnClose");
			btnClose.Location = new Point(100, 40);
			btnClose.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { lblCustomer, btnSave, btnClose });
			CancelButton = btnClose;
			ClientSize = new Size(320, 75);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			RightToLeft = english ? RightToLeft.No : RightToLeft.Yes;
			Text = config.OutLangData("lblFollowedCustomer");
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// mode is passed through unchanged, so the caller's "UPDATE" or "REGISTER" decides
			// which follow is saved.
			XmlDocument doc = config.HTTP.requestXml(config, config.MSG_FOLLOW_CUSTOMER, "<FRequest><NIN>" + nin + "</NIN><Mode>" + mode + "</Mode></FRequest>", loginDate);
			MessageBox.Show(doc.GetElementsByTagName("ResDesc").Item(0).InnerText);
			if (doc.GetElementsByTagName("ResCode").Item(0).InnerText == "0") DialogResult = DialogResult.OK;
		}
	}
}
