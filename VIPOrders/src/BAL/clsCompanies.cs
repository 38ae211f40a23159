using System.IO;
using System.Data;
using VIPOrders.Common;

namespace VIPOrders.BAL
{
	/// <summary>Loads the shares, a share's details with the market data, and a share's market depth.</summary>
	public class clsCompanies
	{
		/// <summary>Reads the reply's rows into the given tables of config.g_Companies, emptied first.</summary>
		private static void load(clsConfiguration config, string reply, params string[] tables)
		{
			if (reply.Trim() == "-1") throw new System.Exception("-1");
			foreach (string table in tables)
			{
				config.g_Companies.Tables[table].Rows.Clear();
			}
			config.g_Companies.ReadXml(new StringReader(reply), XmlReadMode.IgnoreSchema);
		}

		public void getCompanies(clsConfiguration config, string loginDate)
		{
			string reply = config.HTTP.request(config, config.MSG_GET_COMPANIES, "<CRequest><Lang>" + lang(config) + "</Lang></CRequest>", loginDate);
			load(config, reply, "Companies");
		}

		/// <summary>
		/// The details of the share code (CMPDetails) with the market data; "" gives the market
		/// data alone. With useLast a reply equal to config.strLastCompaniesDetails is not read again.
		/// </summary>
		public void getCompaniesDetails(clsConfiguration config, string code, bool useLast)
		{
			string reply = config.HTTP.request(config, config.MSG_GET_COMPANY_DETAILS, "<CRequest><CompCode>" + code + "</CompCode></CRequest>", "");
			if (useLast && reply == config.strLastCompaniesDetails) return;
			load(config, reply, "CMPDetails", "MarketData");
			if (useLast) config.strLastCompaniesDetails = reply;
		}

		public void getMarketDepth(clsConfiguration config, string code)
		{
			string reply = config.HTTP.request(config, config.MSG_GET_MARKET_DEPTH, "<CRequest><CompCode>" + code + "</CompCode></CRequest>", "");
			load(config, reply, "MarketPriceBuy", "MarketPriceSell", "MarketOrderBuy", "MarketOrderSell1");
		}

		internal static string lang(clsConfiguration config)
		{
			return config.CurrentLanguage == (int)LanguageId.English ? config.LNG_ENGLISH : config.LNG_ARABIC;
		}
	}
}
