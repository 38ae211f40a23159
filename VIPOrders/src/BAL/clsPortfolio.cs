/*
 * Asks the server for a customer's portfolio value and returns the text of the first
 * PortfolioValue element of the reply.
 */
using System.Xml;
using VIPOrders.Common;

namespace VIPOrders.BAL
{
	/// <summary>The market value of a customer's holdings.</summary>
	public class clsPortfolio
	{
		public string getPrtfolioValue(clsConfiguration config, string nin, string loginDate)
		{
			XmlDocument doc = config.HTTP.requestXml(config, config.MSG_GET_PORTFOLIO_VALUE, "<PRequest><NIN>" + nin + "</NIN></PRequest>", loginDate);
			return doc.GetElementsByTagName("PortfolioValue").Item(0).InnerText;
		}
	}
}
