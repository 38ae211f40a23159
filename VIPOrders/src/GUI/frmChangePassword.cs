/*
 * Builds three masked password fields and a send button in code. It checks the input locally and
 * only then sends the old and new passwords with MSG_CHANGE_PASSWORD. The server's description is
 * shown whatever the result. Only ResCode "0" sets DialogResult to OK, which closes a modally
 * shown form; otherwise the form stays open for another try.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using VIPOrders.BAL;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The form that changes the login's password: empty or unequal fields are refused before anything is sent.</summary>
	public class frmChangePassword : Form
	{
		internal TextBox txtOld, txtNew, txtRepeat;
		internal Button btnSave;
		private clsConfiguration config;
		private string loginDate;

		public frmChangePassword(clsConfiguration config, string loginDate)
		{
			this.config = config;
			this.loginDate = loginDate;
			// The fields are stacked 26 pixels apart, each label to the right of its box.
			txtOld = Field("PswOld", 10);
			txtNew = Field("PswNew", 36);
			txtRepeat = Field("PswRepeat", 62);
			btnSave = new Button();
			btnSave.Text = config.OutLangData("btnSend");
			btnSave.Location = new Point(10, 92);
			btnSave.Click += new EventHandler(btnSave_Click);
			Controls.Add(btnSave);
			// Pressing Enter runs the same checks and send as clicking the button.
			AcceptButton = btnSave;
			ClientSize = new Size(300, 125);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			// Any language other than English lays the form out right to left.
			RightToLeft = config.CurrentLanguage == (int)LanguageId.English ? RightToLeft.No : RightToLeft.Yes;
			Text = config.OutLangData("lnkChangePsw");
		}

		/// <summary>
		/// Adds a label with the key's text and a masked box at the given top, and returns the box.
		/// </summary>
		private TextBox Field(string key, int top)
		{
			Label label = new Label();
			label.Text = config.OutLangData(key);
			label.Location = new Point(180, top + 2);
			TextBox box = new TextBox();
			box.PasswordChar = '*';
			box.Location = new Point(10, top);
			box.Size = new Size(165, 20);
			Controls.Add(label);
			Controls.Add(box);
			return box;
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// Empty fields are refused first. The repeat must then equal the new password exactly,
			// case included.
			if (txtOld.Text == "" || txtNew.Text == "" || txtRepeat.Text == "")
			{
				MessageBox.Show(config.OutLangData("PswEmpty"));
				return;
			}
			if (txtNew.Text != txtRepeat.Text)
			{
				MessageBox.Show(config.OutLangData("PswDiffer"));
				return;
			}
			XmlDocument doc = config.HTTP.requestXml(config, config.MSG_CHANGE_PASSWORD, "<PRequest><Old>" + txtOld.Text + "</Old><New>" + txtNew.Text + "</New><Lang>"
				+ clsCompanies.lang(config) + "</Lang></PRequest>", loginDate);
			// Shown for both outcomes, so the user sees the server's own wording.
			MessageBox.Show(doc.GetElementsByTagName("ResDesc").Item(0).InnerText);
			if (doc.GetElementsByTagName("ResCode").Item(0).InnerText == "0") DialogResult = DialogResult.OK;
		}
	}
}
