using System.Xml;
using VIPOrders.Common;

namespace VIPOrders.BAL
{
	/// <summary>The market value of a customer's holdings.</summary>
	public class clsPortfolio
	{
		public string getPrtfolioValue(clsConfiguration config, string nin, string loginDate)
		{
			string reply = config.HTTP.request(config, config.MSG_GET_PORTFOLIO_VALUE, "<PRequest><NIN>" + nin + "</NIN></PRequest>", loginDate);
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(reply);
			return doc.GetElementsByTagName("PortfolioValue").Item(0).InnerText;
		}
	}
}
