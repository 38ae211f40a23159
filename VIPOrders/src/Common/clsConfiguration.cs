/*
 * Holds the state one session shares: the service codes put in each request's Srv element, the
 * language codes, the App.config settings read when the object is built, the login and the
 * selected customer, the permission and rate fields that clsParameters overwrites, and the
 * datasets and HTTP sender. The business classes and forms shown take an instance as a parameter
 * and read and write these fields directly, so a change made by one is seen by the others.
 * OutLangData loads Languages.xml on its first successful call and then answers every key from
 * memory in the current language.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Xml;
using VIPOrders.XML;

namespace VIPOrders.Common
{
	/// <summary>
	/// The program's settings (App.config), language texts, service codes and the state shared by
	/// the forms of one session.
	/// </summary>
	public class clsConfiguration
	{
		#region Service codes sent in <Srv>
		/// <summary>
		/// Each code is sent as text in the Srv element that clsHTTP.request builds.
		/// </summary>
		public string MSG_LOGIN = "100";
		public string MSG_LOGIN_NO_PASS = "101";
		public string MSG_System_Params = "102";
		public string MSG_GET_COMPANIES = "200";
		public string MSG_GET_COMPANY_DETAILS = "201";
		public string MSG_GET_MARKET_DEPTH = "202";
		public string MSG_MARKET_STATUS = "203";
		public string MSG_BALANCE_REQUEST = "300";
		public string MSG_GET_FUND_PARAMETERS = "301";
		public string MSG_GET_PORTFOLIO_VALUE = "302";
		public string MSG_SAVE_ORDER = "400";
		public string MSG_UPDATE_ORDER = "401";
		public string MSG_CANCEL_ORDER = "402";
		public string MSG_GET_ORDERS = "403";
		public string MSG_GET_ORDERS_BY_USER = "404";
		public string MSG_GET_ORDER_STATUS = "405";
		public string MSG_CHECK_CUSTOMER = "500";
		public string MSG_FOLLOW_CUSTOMER = "501";
		public string MSG_CUSTOMER_DETAILS = "502";
		public string MSG_TRADES = "600";
		public string MSG_STATEMENT = "601";
		public string MSG_OPERATIONAL_STATEMENT = "602";
		public string MSG_BALANCE_DETAILS = "603";
		public string MSG_PORTFOLIO = "604";
		public string MSG_CHANGE_PASSWORD = "605";
		// Kinds of order query sent with MSG_GET_ORDERS and MSG_GET_ORDERS_BY_USER.
		public string MSG_GET_DAY_TOM_ORDERS = "ACTIVE";
		public string MSG_BY_DATE = "DATE";
		#endregion

		public string LNG_ARABIC = "AR";
		public string LNG_ENGLISH = "EN";
		/// <summary>
		/// _VERSION_NUMBER is written into the Version element of every request.
		/// </summary>
		public string _VERSION_NUMBER = "1.0";
		public string _PAGE_CODE = "VIPORDERS";
		/// <summary>
		/// Lies in the user's temp folder. clsHTTP.strXML writes request datasets through a file
		/// passed to it in this way.
		/// </summary>
		public string _TEMP_FILE = Path.Combine(Path.GetTempPath(), "VIPOrders_request.xml");

		#region Settings
		public string strURLOrder = ConfigurationSettings.AppSettings["OrderURL"];
		public string strChkPsword = ConfigurationSettings.AppSettings["strChkPsword"];
		public string strInvestor = ConfigurationSettings.AppSettings["strInvestor"];
		/// <summary>
		/// Parsed when the instance is built, so a missing or non-numeric CurrentLanguage setting
		/// makes construction throw. 2 selects English; any other value selects the Arabic texts.
		/// </summary>
		public int CurrentLanguage = int.Parse(ConfigurationSettings.AppSettings["CurrentLanguage"]);
		#endregion

		#region Session state
		public string strLoged = "false";
		public string strLoginID = "";
		public string strLoginName = "";
		public string strLoginNameEng = "";
		public string strCurrentNIN = "";
		public string strCurrentNINName = "";
		public string strCurrentCompany = "";
		public string strXMLSelectedNin = "";
		public string strXMLSelectedName = "";
		/// <summary>
		/// Keeps the last details reply read with useLast, so an identical reply is not loaded
		/// again.
		/// </summary>
		public string strLastCompaniesDetails = "";
		public List<string> ordersSLNO = new List<string>();
		#endregion

		#region Permissions and rates (system parameters)
		/// <summary>
		/// Defaults used until clsParameters.getParameters replaces them with the server's values;
		/// they are kept as text.
		/// </summary>
		public string strEnableSave = "True";
		public string strEnableUpdate = "True";
		public string strEnableCancel = "True";
		public string strEnableReport = "True";
		public string strEnableOperationalStatement = "True";
		public string strCredit = "true";
		/// <summary>
		/// frmMultyConfirm parses this with the invariant culture as a rate, so 0.0025 is 0.25% of
		/// the order value.
		/// </summary>
		public string strComession = "0.0025";
		public int MinDiscloseVolume = 0;
		#endregion

		public XMLLoginRequest g_loginRequest = new XMLLoginRequest();
		public XMLRequest g_XMLRequest = new XMLRequest();
		public XMLResponse g_XMLResponse = new XMLResponse();
		public XMLLoginResponse g_loginResponse = new XMLLoginResponse();
		public XMLCompany g_Companies = new XMLCompany();
		public XMLSystemParams g_systemParams = new XMLSystemParams();
		/// <summary>
		/// One sender per configuration; its lock makes waiting requests run one at a time.
		/// </summary>
		public clsHTTP HTTP = new clsHTTP();

		// Key -> { Arabic, English } texts of Languages.xml beside the program.
		private Dictionary<string, string[]> texts;

		/// <summary>The text of key in the current language (Arabic unless it is English).</summary>
		public string OutLangData(string key)
		{
			// The file is read only while texts is null. texts is assigned after the whole file
			// has been read, so a failed load leaves it null and the next call tries again.
			if (texts == null)
			{
				Dictionary<string, string[]> loaded = new Dictionary<string, string[]>();
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages.xml"));
				foreach (XmlElement t in doc.GetElementsByTagName("t"))
				{
					// A repeated k keeps its last element. A missing ar or en attribute gives an
					// empty text.
					loaded[t.GetAttribute("k")] = new string[] { t.GetAttribute("ar"), t.GetAttribute("en") };
				}
				texts = loaded;
			}
			string[] text;
			// An unknown key is returned as it is, so a missing text shows its key instead.
			if (!texts.TryGetValue(key, out text)) return key;
			return CurrentLanguage == (int)LanguageId.English ? text[1] : text[0];
		}

		public void writeToLog(string text)
		{
			// Goes to the configured Trace listeners, prefixed with the local time.
			Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text);
		}
	}
}
