/*
 * Builds a checklist of the login's accounts, one "NIN,name" entry per row, with the name column
 * chosen by the current language. On OK it turns the checked entries into the two XML fragments
 * stored on the shared configuration. The constructor empties both fragments first, so a closed
 * dialog leaves no selection for later readers such as the multi-order result form.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>
	/// The form that picks several of the login's customers: OK sets strXMLSelectedNin and
	/// strXMLSelectedName ("&lt;NIN&gt;..&lt;/NIN&gt;", "&lt;NAME&gt;..&lt;/NAME&gt;"); closing leaves them "".
	/// </summary>
	public class frmMultyNins : Form
	{
		internal CheckedListBox lstNins;
		internal Button btnOK;
		private clsConfiguration config;

		public frmMultyNins(clsConfiguration config)
		{
			this.config = config;
			// Emptied before any selection so that opening the dialog again does not append to an
			// earlier run's fragments.
			config.strXMLSelectedNin = "";
			config.strXMLSelectedName = "";
			lstNins = new CheckedListBox();
			lstNins.Location = new Point(5, 5);
			lstNins.Size = new Size(300, 200);
			lstNins.CheckOnClick = true;
			foreach (DataRow account in config.g_loginResponse.Accounts.Rows)
			{
				// Each entry carries both values in its text, so the OK handler gets them back by
				// parsing the text, not by reading the row.
				lstNins.Items.Add(account["NIN"] + "," + account[config.CurrentLanguage == (int)LanguageId.English ? "Name_Eng" : "Name"]);
			}
			btnOK = new Button();
			btnOK.Text = config.OutLangData("btnMultyOrder");
			btnOK.Location = new Point(5, 210);
			btnOK.Size = new Size(145, 25);
			btnOK.Click += new EventHandler(btnOK_Click);
			Button btnClose = new Button();
			btnClose.Text = config.OutLangData("FundInfo_btnClose");
			btnClose.Location = new Point(160, 210);
			btnClose.Size = new Size(145, 25);
			btnClose.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { lstNins, btnOK, btnClose });
			CancelButton = btnClose;
			ClientSize = new Size(310, 240);
			StartPosition = FormStartPosition.CenterParent;
			RightToLeft = config.CurrentLanguage == (int)LanguageId.English ? RightToLeft.No : RightToLeft.Yes;
			Text = config.OutLangData("ToolTibMultiOrder");
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			foreach (string item in lstNins.CheckedItems)
			{
				// Splitting only on the first comma keeps commas inside the name, e.g. "123,Ali,
				// Co" gives "123" and "Ali, Co".
				string[] parts = item.Split(new char[] { ',' }, 2);
				// Appends rather than assigns, so two checked entries give
				// "<NIN>1</NIN><NIN>2</NIN>". With nothing checked both stay empty, yet the dialog
				// still returns OK.
				config.strXMLSelectedNin += "<NIN>" + parts[0] + "</NIN>";
				config.strXMLSelectedName += "<NAME>" + parts[1] + "</NAME>";
			}
			DialogResult = DialogResult.OK;
		}
	}
}
