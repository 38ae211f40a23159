/*
 * Loads the system parameters through the login form's loader. It then copies the ValueFrom of
 * each known parameter code into the matching clsConfiguration field.
 */
using System.Data;
using VIPOrders.Common;
using VIPOrders.GUI;

namespace VIPOrders.BAL
{
	/// <summary>The system parameters and the configuration values they set.</summary>
	public class clsParameters
	{
		/// <summary>Loads all parameters into config.g_systemParams (the login dialog's request) and applies them.</summary>
		public void getParameters(clsConfiguration config)
		{
			// The form is created only to run its parameter loader and is disposed at once. The
			// date passed is today's, written day-month-year.
			using (frmLogin login = new frmLogin(config))
			{
				login.loadSystemParameters("ALL", "", "", "", config.strCurrentNIN, config._VERSION_NUMBER, System.DateTime.Now.Date.ToString("dd-MM-yyyy"));
			}
			foreach (DataRow row in config.g_systemParams.Tables["Params"].Rows)
			{
				string value = row["ValueFrom"].ToString();
				// Unknown codes are ignored. A code that appears twice keeps the value of its last
				// row. MIN_DISCLOSE_VOLUME must parse as an integer, or int.Parse throws.
				switch (row["ParamCode"].ToString())
				{
					case "COMMISSION": config.strComession = value; break;
					case "MIN_DISCLOSE_VOLUME": config.MinDiscloseVolume = int.Parse(value); break;
					case "CREDIT_CHECK": config.strCredit = value; break;
					case "ENABLE_SAVE": config.strEnableSave = value; break;
					case "ENABLE_UPDATE": config.strEnableUpdate = value; break;
					case "ENABLE_CANCEL": config.strEnableCancel = value; break;
					case "ENABLE_REPORT": config.strEnableReport = value; break;
					case "ENABLE_OPERATIONAL_STATEMENT": config.strEnableOperationalStatement = value; break;
				}
			}
		}
	}
}
