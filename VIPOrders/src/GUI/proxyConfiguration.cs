/*
 * Loads the proxy address, port, user and password from the current user's registry key named by
 * clsProxyHandler and lets the user edit them. On save it writes them back and then calls
 * clsProxyHandler to reread its settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>The proxy settings (address, port, user, password), saved for clsProxyHandler.</summary>
	public class proxyConfiguration : Form
	{
		internal TextBox txtAddress;
		internal TextBox txtPort;
		internal TextBox txtUser;
		internal TextBox txtPassword;
		internal Button btnSave;
		internal Button btnCancel;

		public proxyConfiguration()
		{
			InitializeComponent();
			RegistryKey key = Registry.CurrentUser.OpenSubKey(clsProxyHandler.RegistryKey);
			// A missing key leaves all four boxes empty, and a missing value defaults to "". The
			// casts expect strings, which is what btnSave_Click writes.
			if (key != null)
			{
				txtAddress.Text = (string)key.GetValue("Address", "");
				txtPort.Text = (string)key.GetValue("Port", "");
				txtUser.Text = (string)key.GetValue("User", "");
				txtPassword.Text = (string)key.GetValue("Password", "");
				key.Close();
			}
		}

		private TextBox AddField(string label, int top)
		{
			Label lbl = new Label();
			lbl.Text = label;
			lbl.Location = new Point(10, top + 3);
			lbl.Size = new Size(70, 16);
			TextBox box = new TextBox();
			box.Location = new Point(85, top);
			box.Size = new Size(170, 20);
			Controls.Add(lbl);
			Controls.Add(box);
			return box;
		}

		private void InitializeComponent()
		{
			this.txtAddress = AddField("Address", 10);
			this.txtPort = AddField("Port", 36);
			this.txtUser = AddField("User", 62);
			this.txtPassword = AddField("Password", 88);
			this.txtPassword.PasswordChar = '*';
			this.btnSave = new Button();
			this.btnSave.Text = "Save";
			this.btnSave.Location = new Point(85, 118);
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			this.btnCancel = new Button();
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Location = new Point(180, 118);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.AcceptButton = this.btnSave;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(270, 150);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Proxy";
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(clsProxyHandler.RegistryKey))
			{
				key.SetValue("Address", txtAddress.Text.Trim());
				key.SetValue("Port", txtPort.Text.Trim());
				key.SetValue("User", txtUser.Text.Trim());
				key.SetValue("Password", txtPassword.Text);
			}
			// Called only after all four values are written and the using block has closed the
			// key.
			clsProxyHandler.getProxyConfiguratorHandler();
			DialogResult = DialogResult.OK;
		}
	}
}
