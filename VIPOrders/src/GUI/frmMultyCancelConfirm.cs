/*
 * Shows the orders chosen for cancelling and, on confirm, sends one cancel request for all of
 * them. The caller passes two things: the selected list items, whose named cells are copied for
 * display, and slNos, a ready SL_NO element list that CancelOrder sends unchanged. A refusal or a
 * connection loss is shown in a message box. The form closes after the send whatever the outcome.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VIPOrders.BAL;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The form that lists the selected orders and cancels them all on confirm.</summary>
	public class frmMultyCancelConfirm : Form
	{
		internal ListView lstSelected;
		internal Button btnConfirm;
		private clsConfiguration config;
		/// <summary>
		/// slNos must begin with '&lt;' so that CancelOrder sends it as it stands instead of
		/// wrapping it in one SL_NO.
		/// </summary>
		private string loginDate, slNos;

		public frmMultyCancelConfirm(clsConfiguration config, string loginDate, ListViewItem[] selectedItems, string slNos)
		{
			this.config = config;
			this.loginDate = loginDate;
			this.slNos = slNos;
			lstSelected = new ListView();
			lstSelected.View = View.Details;
			lstSelected.FullRowSelect = true;
			lstSelected.Location = new Point(5, 5);
			lstSelected.Size = new Size(560, 180);
			// The cells are found by name: both order lists name them alike.
			string[] cells = { "Sl_No", "OrdName", "Type", "Symbol", "RemShares" };
			// Header keys match cells by position: the first header titles Sl_No, and so on.
			string[] headers = { "columnHeader10", "columnHeader36", "columnHeader9", "columnHeader8", "columnHeader1" };
			foreach (string key in headers)
			{
				lstSelected.Columns.Add(config.OutLangData(key), 105);
			}
			foreach (ListViewItem item in selectedItems)
			{
				// Each source item must have subitems named as in cells; the copied row keeps
				// their texts in the same order.
				lstSelected.Items.Add(new ListViewItem(Array.ConvertAll(cells, cell => item.SubItems[cell].Text)));
			}
			btnConfirm = new Button();
			btnConfirm.Text = config.OutLangData("btnCancelOrder");
			btnConfirm.Location = new Point(5, 192);
			btnConfirm.Size = new Size(140, 25);
			btnConfirm.Click += new EventHandler(btnConfirm_Click);
			Button btnClose = new Button();
			btnClose.Text = config.OutLangData("FundInfo_btnClose");
			btnClose.Location = new Point(155, 192);
			btnClose.Size = new Size(140, 25);
			// Clicking Close closes the form with the Cancel result and sends nothing.
			btnClose.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { lstSelected, btnConfirm, btnClose });
			CancelButton = btnClose;
			ClientSize = new Size(570, 222);
			StartPosition = FormStartPosition.CenterParent;
			RightToLeft = config.CurrentLanguage == (int)LanguageId.English ? RightToLeft.No : RightToLeft.Yes;
			Text = config.OutLangData("CancelOrder");
		}

		private void btnConfirm_Click(object sender, EventArgs e)
		{
			string message = "";
			try
			{
				message = new clsOrders().CancelOrder(config, config.MSG_CANCEL_ORDER, slNos, config.strLoginID, config._VERSION_NUMBER, loginDate);
			}
			catch (Exception ex)
			{
				// clsHTTP throws "ConnectionLost" when the server can't be reached. That is shown
				// as the localized text; any other error is shown as its own message.
				message = ex.Message.ToUpper() == "CONNECTIONLOST" ? config.OutLangData("ConnectionLost") : ex.Message;
			}
			if (message != "") MessageBox.Show(message);
			Close();
		}
	}
}
