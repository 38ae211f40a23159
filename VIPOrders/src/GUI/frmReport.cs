using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using VIPOrders.BAL;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	/// <summary>
	/// What the report forms share: a list filled from the rows of an order server reply, and the
	/// controls above it (all customers, dates) that ask for the report again.
	/// </summary>
	public class frmReport : Form
	{
		internal ListView lstReport;
		protected clsConfiguration config;
		protected string loginDate;
		protected Panel pnlTop;

		public frmReport(clsConfiguration config, string loginDate, string titleKey)
		{
			this.config = config;
			this.loginDate = loginDate;
			lstReport = new ListView();
			lstReport.Dock = DockStyle.Fill;
			lstReport.View = View.Details;
			lstReport.FullRowSelect = true;
			pnlTop = new Panel();
			pnlTop.Dock = DockStyle.Top;
			pnlTop.Height = 30;
			Controls.Add(lstReport);
			Controls.Add(pnlTop);
			ClientSize = new Size(760, 320);
			StartPosition = FormStartPosition.CenterScreen;
			RightToLeft = English ? RightToLeft.No : RightToLeft.Yes;
			Text = config.OutLangData(titleKey);
			Load += delegate { Report(); };
		}

		protected bool English { get { return config.CurrentLanguage == (int)LanguageId.English; } }

		/// <summary>Asks for the report and shows it; each report says what it asks for.</summary>
		protected virtual void Report()
		{
		}

		/// <summary>Adds a control to the strip above the list, left to right.</summary>
		protected T AddTop<T>(T control, int width) where T : Control
		{
			int left = 5;
			foreach (Control c in pnlTop.Controls) left = Math.Max(left, c.Right + 5);
			control.Location = new Point(left, 4);
			control.Width = width;
			pnlTop.Controls.Add(control);
			return control;
		}

		/// <summary>Sends the request and returns the reply, or null (with the message shown) when the session was lost.</summary>
		protected XmlDocument Ask(string srv, string message)
		{
			XmlDocument doc = config.HTTP.requestXml(config, srv, message, loginDate);
			if (doc == null) MessageBox.Show(config.OutLangData("ConnectionLost"));
			return doc;
		}

		/// <summary>Shows each row element of the reply: its fields in the columns, under the headers of the language keys.</summary>
		protected void ShowRows(XmlDocument reply, string row, string[] fields, string[] headerKeys)
		{
			lstReport.BeginUpdate();
			lstReport.Clear();
			foreach (string key in headerKeys)
			{
				lstReport.Columns.Add(config.OutLangData(key), 95);
			}
			if (reply != null)
			{
				foreach (XmlNode node in reply.GetElementsByTagName(row))
				{
					lstReport.Items.Add(new ListViewItem(Array.ConvertAll(fields, field => node[field].InnerText)));
				}
			}
			lstReport.EndUpdate();
		}

		protected string Lang { get { return "<Lang>" + clsCompanies.lang(config) + "</Lang>"; } }
	}
}
