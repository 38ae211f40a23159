/*
 * A login dialog collects a user name, password and language, posts a login request through
 * config.HTTP, and records the outcome in the shared clsConfiguration object. The Go button and
 * the Return key both go through DoLogin, which picks Login or LoginNoPass from
 * config.strChkPsword. Those call funLoginStatus or funLoginStatusNoPass, which return "0" on
 * success and "-1" or a "description;code" string otherwise. Success sets config.strLoged to
 * "true"; repeated failures end the application. loadSystemParameters is a separate public call
 * that needs the session data left in config.g_loginResponse by a successful login.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using Microsoft.Win32;
using VIPOrders.XML;
using VIPOrders.Common;

namespace VIPOrders.GUI
{
	public class frmLogin : Form
	{
		internal System.Windows.Forms.ErrorProvider ErrorProvider1;
		//generated code
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Shared configuration handed in by the constructor; it supplies language, URLs and
		/// datasets, and it receives the login result and the user's names.
		/// </summary>
		private clsConfiguration config = null;
		/// <summary>
		/// Counts login attempts across both login paths for the life of the form; the third failed
		/// attempt that reaches the counter check exits the application.
		/// </summary>
		private short clickCounter;
		/// <summary>
		/// Used only for XML serialization and parsing (strXML, XMLstrLogin, XMLstr); the requests
		/// themselves are sent through config.HTTP.
		/// </summary>
		private clsHTTP HTTP = new clsHTTP();
		#region Form Controls
		private System.Windows.Forms.Panel panel1;
		internal System.Windows.Forms.TextBox txtPassword;
		internal System.Windows.Forms.TextBox txtUserName;
		internal System.Windows.Forms.Label lblPassword;
		internal System.Windows.Forms.Label lblLogin;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button btnRegister;
		internal System.Windows.Forms.Button btnClose;
		internal System.Windows.Forms.Button btnGO;
		internal System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.ComboBox cboLanguages;
		#endregion
		private ComboBox cboTypes;
		internal Label lblTypes;
		private Button proxySettings;
		/// <summary>
		/// configFromMain must not be null, because frmLogin_Load and every login path read it.
		/// </summary>
		public frmLogin(clsConfiguration configFromMain)
		{
			InitializeComponent();

			config = configFromMain;
		}
		//generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		//generated code
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLogin));
			this.ErrorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.btnGO = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.cboLanguages = new System.Windows.Forms.ComboBox();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnRegister = new System.Windows.Forms.Button();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblLogin = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.cboTypes = new System.Windows.Forms.ComboBox();
			this.lblTypes = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.proxySettings = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.ErrorProvider1)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ErrorProvider1
			// 
			this.ErrorProvider1.ContainerControl = this;
			// 
			// btnGO
			// 
			this.btnGO.BackColor = System.Drawing.Color.Transparent;
			this.btnGO.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnGO.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
			this.ErrorProvider1.SetIconAlignment(this.btnGO, System.Windows.Forms.ErrorIconAlignment.BottomRight);
			this.ErrorProvider1.SetIconPadding(this.btnGO, 5);
			this.btnGO.Image = ((System.Drawing.Image)(resources.GetObject("btnGO.Image")));
			this.btnGO.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnGO.Location = new System.Drawing.Point(104, 126);
			this.btnGO.Name = "btnGO";
			this.btnGO.Size = new System.Drawing.Size(80, 30);
			this.btnGO.TabIndex = 62;
			this.btnGO.Text = "الدخول";
			this.btnGO.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.btnGO, "الدخول");
			this.btnGO.UseVisualStyleBackColor = false;
			this.btnGO.Click += new System.EventHandler(this.btnGo_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panel1.Controls.Add(this.proxySettings);
			this.panel1.Controls.Add(this.cboLanguages);
			this.panel1.Controls.Add(this.lblLanguage);
			this.panel1.Controls.Add(this.btnGO);
			this.panel1.Controls.Add(this.btnClose);
			this.panel1.Controls.Add(this.btnRegister);
			this.panel1.Controls.Add(this.lblPassword);
			this.panel1.Controls.Add(this.lblLogin);
			this.panel1.Controls.Add(this.txtPassword);
			this.panel1.Controls.Add(this.txtUserName);
			this.panel1.Controls.Add(this.cboTypes);
			this.panel1.Controls.Add(this.lblTypes);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.panel1.Size = new System.Drawing.Size(296, 170);
			this.panel1.TabIndex = 16;
			this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
			// 
			// cboLanguages
			// 
			this.cboLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLanguages.Items.AddRange(new object[] {
            "الـعـربـيـة",
            "English"});
			this.cboLanguages.Location = new System.Drawing.Point(16, 90);
			this.cboLanguages.Name = "cboLanguages";
			this.cboLanguages.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cboLanguages.Size = new System.Drawing.Size(168, 21);
			this.cboLanguages.TabIndex = 65;
			this.cboLanguages.SelectedIndexChanged += new System.EventHandler(this.cboLanguages_SelectedIndexChanged);
			// 
			// lblLanguage
			// 
			this.lblLanguage.BackColor = System.Drawing.Color.Transparent;
			this.lblLanguage.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.lblLanguage.ForeColor = System.Drawing.Color.Black;
			this.lblLanguage.Location = new System.Drawing.Point(184, 95);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(96, 16);
			this.lblLanguage.TabIndex = 64;
			this.lblLanguage.Text = "الـلـغـة";
			this.lblLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnClose
			// 
			this.btnClose.BackColor = System.Drawing.Color.Transparent;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
			this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
			this.btnClose.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnClose.Location = new System.Drawing.Point(16, 126);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(80, 30);
			this.btnClose.TabIndex = 61;
			this.btnClose.Text = "الخروج";
			this.btnClose.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.btnClose, "الخروج");
			this.btnClose.UseVisualStyleBackColor = false;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnRegister
			// 
			this.btnRegister.BackColor = System.Drawing.Color.Transparent;
			this.btnRegister.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRegister.BackgroundImage")));
			this.btnRegister.Location = new System.Drawing.Point(232, 122);
			this.btnRegister.Name = "btnRegister";
			this.btnRegister.Size = new System.Drawing.Size(48, 48);
			this.btnRegister.TabIndex = 26;
			this.toolTip1.SetToolTip(this.btnRegister, "التسجيل");
			this.btnRegister.UseVisualStyleBackColor = false;
			this.btnRegister.Visible = false;
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// lblPassword
			// 
			this.lblPassword.BackColor = System.Drawing.Color.Transparent;
			this.lblPassword.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.lblPassword.ForeColor = System.Drawing.Color.Black;
			this.lblPassword.Location = new System.Drawing.Point(184, 70);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(96, 16);
			this.lblPassword.TabIndex = 25;
			this.lblPassword.Text = "رمـز الــمــرور";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLogin
			// 
			this.lblLogin.BackColor = System.Drawing.Color.Transparent;
			this.lblLogin.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.lblLogin.ForeColor = System.Drawing.Color.Black;
			this.lblLogin.Location = new System.Drawing.Point(184, 41);
			this.lblLogin.Name = "lblLogin";
			this.lblLogin.Size = new System.Drawing.Size(96, 16);
			this.lblLogin.TabIndex = 24;
			this.lblLogin.Text = "رمـز الـمـسـتـثـمـر";
			this.lblLogin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtPassword
			// 
			this.txtPassword.BackColor = System.Drawing.Color.White;
			this.txtPassword.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
			this.txtPassword.ForeColor = System.Drawing.Color.DarkGoldenrod;
			this.txtPassword.Location = new System.Drawing.Point(16, 64);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 22);
			this.txtPassword.TabIndex = 18;
			this.txtPassword.GotFocus += new System.EventHandler(this.txtPassword_GotFocus);
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			this.txtPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPassword_KeyDown);
			// 
			// txtUserName
			// 
			this.txtUserName.BackColor = System.Drawing.Color.White;
			this.txtUserName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
			this.txtUserName.Location = new System.Drawing.Point(16, 35);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(168, 22);
			this.txtUserName.TabIndex = 16;
			this.txtUserName.GotFocus += new System.EventHandler(this.txtUserName_GotFocus);
			this.txtUserName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPassword_KeyDown);
			// 
			// cboTypes
			// 
			this.cboTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTypes.Location = new System.Drawing.Point(16, 11);
			this.cboTypes.Name = "cboTypes";
			this.cboTypes.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cboTypes.Size = new System.Drawing.Size(168, 21);
			this.cboTypes.TabIndex = 65;
			this.cboTypes.SelectedIndexChanged += new System.EventHandler(this.cboTypes_SelectedIndexChanged);
			// 
			// lblTypes
			// 
			this.lblTypes.BackColor = System.Drawing.Color.Transparent;
			this.lblTypes.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.lblTypes.ForeColor = System.Drawing.Color.Black;
			this.lblTypes.Location = new System.Drawing.Point(184, 16);
			this.lblTypes.Name = "lblTypes";
			this.lblTypes.Size = new System.Drawing.Size(96, 16);
			this.lblTypes.TabIndex = 64;
			this.lblTypes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// proxySettings
			// 
			this.proxySettings.Location = new System.Drawing.Point(221, 0);
			this.proxySettings.Name = "proxySettings";
			this.proxySettings.Size = new System.Drawing.Size(75, 23);
			this.proxySettings.TabIndex = 66;
			this.proxySettings.Text = "Settings";
			this.proxySettings.UseVisualStyleBackColor = true;
			this.proxySettings.Click += new System.EventHandler(this.proxySettings_Click);
			// 
			// frmLogin
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(296, 170);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmLogin";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "الدخول الى النظام";
			this.Load += new System.EventHandler(this.frmLogin_Load);
			((System.ComponentModel.ISupportInitialize)(this.ErrorProvider1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Login path for when config.strChkPsword is not "true"; funLoginStatusNoPass shows its
		/// own message boxes, so nothing is set on ErrorProvider1 here.
		/// </summary>
		private void LoginNoPass()
		{
			try
			{
				// The counter goes up before the request, so the first attempt makes it 1 and the
				// third makes it 3, which fails the "< 3" check below and exits.
				clickCounter = (short)(clickCounter + 1);
				Cursor savedCurs = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				string strResult = funLoginStatusNoPass();
				if ((strResult == "0"))
				{
					config.strLoged = "true";
					// This path disposes the form, while Login only hides it; either way success
					// is reported through config.strLoged.
					Dispose();
				}
				else
				{
					Cursor.Current = savedCurs;

					if (clickCounter < 3)
					{
						txtUserName.Text = "";
						txtPassword.Text = "";
						txtUserName.Focus();
					}
					else
					{
						Application.Exit();
					}
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Login path that checks the password. It maps each failure code to the control that gets
		/// the ErrorProvider1 icon.
		/// </summary>
		private void Login()
		{
			try
			{
				clickCounter = (short)(clickCounter + 1);
				Cursor savedCurs = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				string strResult = funLoginStatus();
				if ((strResult == "0"))
				{
					config.strLoged = "true";
					// The form is hidden rather than disposed, so its controls stay usable after a
					// successful login.
					Hide();
				}
				else
				{
					// A "-1" result only marks the login label: the fields are not cleared and the
					// attempt limit is not checked, although clickCounter was still increased.
					if ((strResult == "-1"))
					{
						Cursor.Current = savedCurs;
						ErrorProvider1.SetError(lblLogin, config.OutLangData("ErrorLogin"));
					}
					else
					{
						// Any result other than "0" or "-1" is expected to be "description;code"
						// as built in funLoginStatus; a result without a code takes the generic
						// branch. Code 3 is a version mismatch and ends the application
						// immediately, regardless of the attempt count.
						string[] toArray = (strResult + ";").Split(';');
						// Appending ";" guarantees a second element: "Wrong;4" splits to
						// ["Wrong","4",""], and a bare "Timeout" to ["Timeout",""].
						if ((toArray[1] == "3"))
						{
							if ((config.CurrentLanguage == (int)LanguageId.English))
							{
								MessageBox.Show(config.OutLangData("ERROR_VERSION_NUMBER") + "\n\n" + config.OutLangData("WEB_SITE"), config.OutLangData("WRONG_VERSION"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
							}
							else
							{
								// Same texts as the English branch, with RightAlign added for the
								// Arabic layout.
								MessageBox.Show(config.OutLangData("ERROR_VERSION_NUMBER") + "\n\n" + config.OutLangData("WEB_SITE"), config.OutLangData("WRONG_VERSION"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
							}
							Cursor.Current = savedCurs;
							Application.Exit();
						}
						else if ((toArray[1] == "2" || toArray[1] == "5" || toArray[1] == "7"))
						{
							//LOGIN ERROR
							ErrorProvider1.SetError(lblLogin, toArray[0]);
						}
						else if ((toArray[1] == "4" || toArray[1] == "29"))
						{
							//PASSWORD ERROR
							ErrorProvider1.SetError(lblPassword, toArray[0]);
						}
						else
						{
							//GENERIC ERROR
							ErrorProvider1.SetError(btnGO, toArray[0]);
						}

						Cursor.Current = savedCurs;

						// With the counter at 1 or 2 the fields are cleared for a retry; at 3 or
						// more the application exits.
						if (clickCounter < 3)
						{
							txtUserName.Text = "";
							txtPassword.Text = "";
							txtUserName.Focus();
						}
						else
						{
							Cursor.Current = savedCurs;
							Application.Exit();

						}

					}
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Reads or writes the "LoginAs" value under HKCU\Group\VIPOrders. A non-empty argument
		/// stores cboTypes.SelectedIndex and returns "0", and an empty argument returns the stored
		/// value. If the key is missing, it is created with LoginAs "0" and IP config.strURLOrder,
		/// and "0" is returned whatever the argument. A read failure, such as a missing LoginAs
		/// value whose null GetValue result throws on ToString, is swallowed and leaves "0".
		/// </summary>
		private string GetSetRegistry(string strValue)
		{
			string strResult = "0";
			RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Group\\VIPOrders", true);
			if (key == null)
			{
				key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Group\\VIPOrders");
				key.SetValue("LoginAs", "0");
				key.SetValue("IP", config.strURLOrder);
				key.Close();
			}
			else
			{
				try
				{
					if ((strValue != ""))
					{
						key.SetValue("LoginAs", cboTypes.SelectedIndex);
					}
					else
					{
						strResult = key.GetValue("LoginAs").ToString();
					}
				}
				catch { }
				finally
				{
					key.Close();
				}
			}
			return strResult;
		}
		/// <summary>
		/// Items must be added before setLanguage, because FillTypes overwrites Items[0..2] by
		/// index. Any exception here ends the method silently and skips the steps after it.
		/// </summary>
		private void frmLogin_Load(object sender, System.EventArgs e)
		{
			try
			{
				cboTypes.Items.Add(config.OutLangData("cboTypes1"));
				// Investor mode offers one login type; otherwise three are offered.
				if ((config.strInvestor.ToLower() == "false"))
				{
					cboTypes.Items.Add(config.OutLangData("cboTypes2"));
					cboTypes.Items.Add(config.OutLangData("cboTypes3"));
				}
				setLanguage();
				ErrorProvider1.SetIconAlignment(btnGO, ErrorIconAlignment.BottomLeft);
				// btnGO starts disabled, and txtPassword_TextChanged enables it once the password
				// is not blank.
				btnGO.Enabled = false;
				// This fires cboLanguages_SelectedIndexChanged, which either switches to Arabic
				// and reapplies the texts, or locks the selector when CurrentLanguage is not
				// positive.
				cboLanguages.SelectedIndex = 0;
				// If the stored index exceeds the item count, for example 2 when investor mode
				// left a single item, this assignment throws and the catch skips the remaining
				// steps.
				cboTypes.SelectedIndex = int.Parse(GetSetRegistry(""));
				txtUserName.SelectAll();
				clsProxyHandler.getProxyConfiguratorHandler();
			}
			catch
			{
			}

		}
		/// <summary>
		/// Replaces item texts in place so the current selection survives a language change. It
		/// handles the one-item and three-item lists built in frmLogin_Load.
		/// </summary>
		private void FillTypes()
		{
			cboTypes.Items[0] = config.OutLangData("cboTypes1");
			if (cboTypes.Items.Count > 1)
			{
				cboTypes.Items[1] = config.OutLangData("cboTypes2");
				cboTypes.Items[2] = config.OutLangData("cboTypes3");
			}
		}
		/// <summary>
		/// Does nothing when config.CurrentLanguage is not positive, so the designer texts remain.
		/// </summary>
		private void setLanguage()
		{
			if ((config.CurrentLanguage > 0))
			{
				lblLanguage.Text = config.OutLangData("lblLanguage");
				btnGO.Text = config.OutLangData("btnGo");
				btnClose.Text = config.OutLangData("btnClose");
				lblTypes.Text = config.OutLangData("lblTypes");
				FillTypes();
				Lables();
				Text = config.OutLangData("frmLogin");
			}
		}
		private void txtPassword_TextChanged(System.Object sender, System.EventArgs e)
		{
			if (txtPassword.Text.Trim() != "")
			{
				btnGO.Enabled = true;
			}
			else
			{
				btnGO.Enabled = false;
			}
		}
		private void txtPassword_GotFocus(System.Object sender, System.EventArgs e)
		{
			txtPassword.SelectAll();
		}

		private void txtUserName_GotFocus(System.Object sender, System.EventArgs e)
		{
			txtUserName.SelectAll();
		}
		/// <summary>
		/// Builds the request XML by string concatenation and reads InvestorType and SessionID from
		/// row 0 of LogResponse, so a successful login must come first. The Params table is cleared
		/// first, so the new rows replace any earlier ones.
		/// </summary>
		public void loadSystemParameters(string strSearchBy, string paramCode, string rangeFrom, string rangeTo, string strNIN, string strVersion, string lstLogin)
		{
			string strLNG = "";
			if ((config.CurrentLanguage == (int)LanguageId.English))
			{
				strLNG = config.LNG_ENGLISH;
			}
			else
			{
				strLNG = config.LNG_ARABIC;
			}


			config.g_systemParams.Tables["Params"].Clear();

			string strMessage = "";
			string strResponse;
			string strMessageOrder = config.MSG_System_Params;

			strMessage += "<Request>";

			strMessage += "<Srv>";
			strMessage += strMessageOrder;
			strMessage += "</Srv>";

			strMessage += "<Message>";

			strMessage += "<PRequest>";

			strMessage += "<NIN>";
			strMessage += strNIN;
			strMessage += "</NIN>";

			strMessage += "<UserId>";
			strMessage += config.strLoginID;
			strMessage += "</UserId>";

			strMessage += "<UserType>";
			strMessage += config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString();
			strMessage += "</UserType>";

			strMessage += "<Lang>";
			strMessage += strLNG;
			strMessage += "</Lang>";

			strMessage += "<SearchWay>";
			strMessage += strSearchBy;
			strMessage += "</SearchWay>";

			strMessage += "<ByParam>";
			strMessage += paramCode;
			strMessage += "</ByParam>";

			strMessage += "<ByRangeFrom>";
			strMessage += rangeFrom;
			strMessage += "</ByRangeFrom>";

			strMessage += "<ByRangeTo>";
			strMessage += rangeTo;
			strMessage += "</ByRangeTo>";

			strMessage += "</PRequest>";
			strMessage += "</Message>";

			strMessage += "<Version>";
			strMessage += strVersion;
			strMessage += "</Version>";

			strMessage += "<LstLogin>";
			strMessage += lstLogin;
			strMessage += "</LstLogin>";
			strMessage += "<SessionID>";
			strMessage += config.g_loginResponse.Tables["LogResponse"].Rows[0]["SessionID"].ToString();
			strMessage += "</SessionID>";
			strMessage += "</Request>";

			strResponse = config.HTTP.send(config.strURLOrder, strMessage, clsHTTP.HTTPMethod.HTTP_POST, false);

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(strResponse);
			// Each Param element needs all five child elements; a missing one yields null and
			// throws partway through, leaving the table only partly filled.
			for (int i = 0; i < doc.GetElementsByTagName("Param").Count; i++)
			{
				DataRow r = config.g_systemParams.Tables["Params"].NewRow();
				XmlNode t = doc.GetElementsByTagName("Param").Item(i);
				r["ParamCode"] = t["ParamCode"].InnerText;//ParamCode
				r["DescArb"] = t["ParamDescArb"].InnerText;//ParamDescArb
				r["DescEng"] = t["ParamDescEng"].InnerText;//ParamDescEng
				// The reply is expected to carry "&lth;" and "&gt;" literally in the text after
				// XML decoding. They are turned back into angle brackets.
				r["ValueFrom"] = t["ParamValueFrom"].InnerText.Replace("&lth;", "<").Replace("&gt;", ">");//ParamValueFrom
				r["ValueTo"] = t["ParamValueTo"].InnerText.Replace("&lth;", "<").Replace("&gt;", ">");//ParamValueTo
				// Row additions are serialized on the Params table object, so other code that
				// locks the same table does not interleave with them.
				lock (config.g_systemParams.Tables["Params"])
				{
					config.g_systemParams.Tables["Params"].Rows.Add(r);
				}

			}
		}
		/// <summary>
		/// Fills one Login row and one Request row, serializes both with HTTP.strXML through
		/// config._TEMP_FILE, and posts the result. Any exception is shown in a message box and its
		/// message is returned, and Login then splits that message on ';'.
		/// </summary>
		public string funLoginStatus()
		{
			string strResult = "";
			try
			{
				config.g_loginRequest.Tables["Login"].Rows.Clear();
				config.g_XMLRequest.Tables["Request"].Rows.Clear();
				DataRow loginParams;
				loginParams = config.g_loginRequest.Tables["Login"].NewRow();
				loginParams["UserName"] = txtUserName.Text.Trim();
				loginParams["Password"] = txtPassword.Text.Trim();
				if ((config.CurrentLanguage == (int)LanguageId.English))
				{
					loginParams["Lang"] = config.LNG_ENGLISH;
				}
				else
				{
					loginParams["Lang"] = config.LNG_ARABIC;
				}
				config.g_loginRequest.Tables["Login"].Rows.Add(loginParams);
				string message = HTTP.strXML(config.g_loginRequest, config._TEMP_FILE);
				DataRow newRow;
				newRow = config.g_XMLRequest.Tables["Request"].NewRow();
				newRow["Srv"] = config.MSG_LOGIN;
				newRow["Version"] = config._VERSION_NUMBER;
				newRow["LstLogin"] = DateTime.Now.Date.ToString("dd/MM/yyyy");
				newRow["Message"] = message;
				newRow["AppId"] = config._PAGE_CODE;
				config.g_XMLRequest.Request.Rows.Add(newRow);
				string xmlMsgReq = HTTP.strXML(config.g_XMLRequest, config._TEMP_FILE);
				string strRespond = config.HTTP.send(config.strURLOrder, xmlMsgReq, clsHTTP.HTTPMethod.HTTP_POST, false);
				// A digit at index 1 of the reply marks a raw status, which is returned unchanged.
				// A reply shorter than two characters throws here and reaches the catch.
				if (!Char.IsNumber(strRespond, 1))
				{
					int indexstart = strRespond.IndexOf("<Message>");
					int indexend = strRespond.IndexOf("</Message>");
					// The opening tag must come after position 0 and before the closing tag;
					// otherwise the reply is parsed as a bare ResCode/ResDesc document.
					if ((indexstart > 0 && indexend > 0 && indexend > indexstart))
					{
						String response = strRespond.Substring(indexstart + 10, indexend - indexstart - 10);
						// Removing the inner text leaves an empty Message element, whose tags are
						// stripped next; the rest goes to HTTP.XMLstr.
						strRespond = strRespond.Replace(response, "");
						HTTP.XMLstrLogin(response, config);

						strRespond = strRespond.Replace("<Message>", "");
						strRespond = strRespond.Replace("</Message>", "");
						strResult = HTTP.XMLstr(strRespond, config.g_XMLResponse);
					}
					else
					{
						var doc = new XmlDocument();
						doc.XmlResolver = null;
						doc.LoadXml(strRespond);
						if (doc.GetElementsByTagName("ResCode").Item(0).InnerText != "0")
						{
							// Joins the text as "description;code" so Login can route it by code.
							throw new Exception(doc.GetElementsByTagName("ResDesc").Item(0).InnerText + ";" + doc.GetElementsByTagName("ResCode").Item(0).InnerText);
						}
						else
						{
							// This message has no ';', so Login() shows it as a generic error.
							throw new Exception(config.OutLangData("ErrorLogin"));
						}
					}
					config.strLoginID = txtUserName.Text.Trim();

					// Exactly one AgentInfo row supplies both name fields from its "Name" column;
					// otherwise the first Accounts row supplies "Name" and "Name_Eng".
					if ((config.g_loginResponse.AgentInfo.Rows.Count == 1))
					{
						config.strLoginName = config.g_loginResponse.AgentInfo.Rows[0]["Name"].ToString();
						config.strLoginNameEng = config.g_loginResponse.AgentInfo.Rows[0]["Name"].ToString();
					}
					else if (config.g_loginResponse.Accounts.Rows.Count > 0)
					{
						config.strLoginName = config.g_loginResponse.Accounts.Rows[0]["Name"].ToString();
						config.strLoginNameEng = config.g_loginResponse.Accounts.Rows[0]["Name_Eng"].ToString();
					}

					// In investor mode the result is overwritten: "0" only when InvestorType is
					// "investor" in any letter case, otherwise "-1".
					if ((config.strInvestor.ToLower() == "true"))
					{
						if ((config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString().ToLower() == "investor"))
						{
							strResult = "0";
						}
						else
						{
							strResult = "-1";
						}
					}
				}
				else
				{
					return strRespond;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				strResult = ex.Message;
			}
			return strResult;
		}
		/// <summary>
		/// Same request flow as funLoginStatus, using the LoginNoPass table, MSG_LOGIN_NO_PASS and
		/// a dash-separated date. It checks ResCode before extracting the Message element. Every
		/// failure becomes "-1", and the InvestorType check always decides the result, whatever
		/// config.strInvestor holds.
		/// </summary>
		public string funLoginStatusNoPass()
		{
			string strResult = "";
			try
			{
				config.g_loginRequest.Tables["LoginNoPass"].Rows.Clear();
				config.g_XMLRequest.Tables["Request"].Rows.Clear();
				DataRow loginParams;
				loginParams = config.g_loginRequest.Tables["LoginNoPass"].NewRow();
				loginParams["UserName"] = txtUserName.Text.Trim();
				if ((config.CurrentLanguage == (int)LanguageId.English))
				{
					loginParams["Lang"] = config.LNG_ENGLISH;
				}
				else
				{
					loginParams["Lang"] = config.LNG_ARABIC;
				}
				config.g_loginRequest.Tables["LoginNoPass"].Rows.Add(loginParams);
				string message = HTTP.strXML(config.g_loginRequest, config._TEMP_FILE);
				DataRow newRow;
				newRow = config.g_XMLRequest.Tables["Request"].NewRow();
				newRow["Srv"] = config.MSG_LOGIN_NO_PASS;
				newRow["Version"] = config._VERSION_NUMBER;
				newRow["LstLogin"] = DateTime.Now.Date.ToString("dd-MM-yyyy");
				newRow["Message"] = message;
				newRow["AppId"] = config._PAGE_CODE;
				config.g_XMLRequest.Request.Rows.Add(newRow);
				string xmlMsgReq = HTTP.strXML(config.g_XMLRequest, config._TEMP_FILE);
				string strRespond = config.HTTP.send(config.strURLOrder, xmlMsgReq, clsHTTP.HTTPMethod.HTTP_POST, false);
				if (!Char.IsNumber(strRespond, 1))
				{
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(strRespond);

					XmlNode xmlNode;
					xmlNode = xmlDoc.GetElementsByTagName("ResCode").Item(0);
					if (xmlNode.InnerText != "0")
					{
						xmlNode = xmlDoc.GetElementsByTagName("ResDesc").Item(0);
						MessageBox.Show(xmlNode.InnerText);
						// The empty message only routes control to the catch, which turns it into
						// "-1".
						throw new Exception("");
					}

					int indexstart = strRespond.IndexOf("<Message>");
					int indexend = strRespond.IndexOf("</Message>");
					if ((indexstart > 0 && indexend > 0 && indexend > indexstart))
					{
						String response = strRespond.Substring(indexstart + 10, indexend - indexstart - 10);
						strRespond = strRespond.Replace(response, "");
						HTTP.XMLstrLogin(response, config);

						strRespond = strRespond.Replace("<Message>", "");
						strRespond = strRespond.Replace("</Message>", "");
						strResult = HTTP.XMLstr(strRespond, config.g_XMLResponse);
					}
					else
					{
						throw new Exception("");
					}

					config.strLoginID = txtUserName.Text.Trim();

					if ((config.g_loginResponse.AgentInfo.Rows.Count == 1))
					{
						config.strLoginName = config.g_loginResponse.AgentInfo.Rows[0]["Name"].ToString();
						config.strLoginNameEng = config.g_loginResponse.AgentInfo.Rows[0]["Name"].ToString();
					}

					else if (config.g_loginResponse.Accounts.Rows.Count > 0)
					{
						config.strLoginName = config.g_loginResponse.Accounts.Rows[0]["Name"].ToString();
						config.strLoginNameEng = config.g_loginResponse.Accounts.Rows[0]["Name_Eng"].ToString();
					}
					if ((config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString().ToLower() == "investor"))
					{
						strResult = "0";
					}
					else
					{
						strResult = "-1";
					}
				}
				else
				{
					// This path shows ErrorLogin and returns the raw reply, which LoginNoPass
					// treats as a failure unless it is exactly "0".
					MessageBox.Show(config.OutLangData("ErrorLogin"));
					return strRespond;
				}
			}
			catch (Exception)
			{
				strResult = "-1";
			}

			return strResult;
		}
		/// <summary>
		/// btnRegister is invisible in the designer. frmRegisterSelect opens only when the first
		/// dialog leaves ok as "true", and it receives that dialog's NIN; both forms are disposed
		/// after they close.
		/// </summary>
		private void btnRegister_Click(object sender, System.EventArgs e)
		{
			frmRegisterMulty xForm = new frmRegisterMulty(config, DateTime.Now.Date.ToString("dd-MM-yyyy"), true);
			xForm.ShowDialog();
			if ((xForm.ok == "true"))
			{
				frmRegisterSelect xForm2 = new frmRegisterSelect(config, xForm.NIN, "REGISTER", DateTime.Now.Date.ToString("dd-MM-yyyy"), new XMLOrders());
				xForm2.ShowDialog();
				xForm2.Dispose();
			}
			xForm.Dispose();
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				Application.Exit();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets the form's own cursor around the attempt; the login methods also set
		/// Cursor.Current.
		/// </summary>
		private void btnGo_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			DoLogin();
			Cursor = Cursors.Default;
		}
		/// <summary>
		/// The comparison is exact and case-sensitive, so any value other than "true" selects the
		/// no-password path.
		/// </summary>
		private void DoLogin()
		{
			if ((config.strChkPsword == "true"))
			{
				Login();
			}
			else
			{
				LoginNoPass();
			}
		}

		/// <summary>
		/// Both text boxes are wired to this handler. Return starts a login even while btnGO is
		/// disabled.
		/// </summary>
		private void txtPassword_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Return))
			{
				DoLogin();
			}
		}

		/// <summary>
		/// Index 0 is the first designer item and selects Arabic, and index 1 selects English. When
		/// CurrentLanguage is not positive, the selector is pinned to index 0 and disabled.
		/// </summary>
		private void cboLanguages_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			try
			{
				if ((config.CurrentLanguage > 0))
				{
					if ((cboLanguages.SelectedIndex == 0))
					{
						config.CurrentLanguage = (int)LanguageId.Arabic;
					}
					else
					{
						config.CurrentLanguage = (int)LanguageId.English;
					}
					setLanguage();
				}
				else
				{
					cboLanguages.SelectedIndex = 0;
					cboLanguages.Enabled = false;
				}
			}
			catch
			{
			}
		}

		private void cboTypes_SelectedIndexChanged(object sender, EventArgs e)
		{
			Lables();
		}
		/// <summary>
		/// Picks label texts by login type index; -1 or any index above 2 leaves the labels
		/// unchanged.
		/// </summary>
		private void Lables()
		{
			switch (cboTypes.SelectedIndex)
			{
				case 0:
					lblLogin.Text = config.OutLangData("lblLogin0");
					lblPassword.Text = config.OutLangData("lblPassword0");
					break;

				case 1:
					lblLogin.Text = config.OutLangData("lblLogin1");
					lblPassword.Text = config.OutLangData("lblPassword1");
					break;

				case 2:
					lblLogin.Text = config.OutLangData("lblLogin2");
					lblPassword.Text = config.OutLangData("lblPassword2");
					break;
			}
		}

		private void panel1_Paint(object sender, PaintEventArgs e)
		{

		}

		/// <summary>
		/// Opens the proxy dialog modally and disposes it once it closes.
		/// </summary>
		private void proxySettings_Click(object sender, EventArgs e)
		{
			proxyConfiguration proxyConfigForm = new proxyConfiguration();
			proxyConfigForm.ShowDialog();
			proxyConfigForm.Dispose();
		}

	}
}
