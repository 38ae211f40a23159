using System;
using System.Collections;
using System.IO;
using System.Data;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.BAL
{
	/// <summary>Sends, amends and cancels orders and reads the order lists.</summary>
	public class clsOrders
	{
		public ArrayList SaveOrder(clsConfiguration config, string srv, string side, string nin, string company, string shares, string price, string buyStatus, string userId, string userType, string version, string loginDate, string validity, DateTime expirationDate, string priceType, string triggerPrice, string disclosedVolume)
		{
			throw new NotImplementedException();
		}

		public string UpdateOrder(clsConfiguration config, string srv, string slNo, string shares, string price, string buyStatus, string userId, string userType, string version, string loginDate, string validity, DateTime expirationDate, string priceType, string triggerPrice, string disclosedVolume)
		{
			throw new NotImplementedException();
		}

		public string CancelOrder(clsConfiguration config, string srv, string slNo, string userId, string version, string loginDate)
		{
			throw new NotImplementedException();
		}

		/// <summary>The orders of nin: [0] the result code ("-1" = session lost), [1] an XMLOrders.</summary>
		public ArrayList GetOrder(clsConfiguration config, string srv, string kind, string dateFrom, string dateTo, string nin, string version, string loginDate, bool wait)
		{
			return orders(config, srv, "<ORequest><NIN>" + nin + "</NIN><Kind>" + kind + "</Kind><DateFrom>" + dateFrom + "</DateFrom><DateTo>" + dateTo + "</DateTo><Lang>" + clsCompanies.lang(config) + "</Lang></ORequest>", loginDate);
		}

		/// <summary>The orders entered by the login, as GetOrder.</summary>
		public ArrayList GetOrderByUser(clsConfiguration config, string srv, string kind, string dateFrom, string dateTo, string version, string loginDate)
		{
			return orders(config, srv, "<ORequest><UserId>" + config.strLoginID + "</UserId><Kind>" + kind + "</Kind><DateFrom>" + dateFrom + "</DateFrom><DateTo>" + dateTo + "</DateTo><Lang>" + clsCompanies.lang(config) + "</Lang></ORequest>", loginDate);
		}

		private ArrayList orders(clsConfiguration config, string srv, string message, string loginDate)
		{
			string reply = config.HTTP.request(config, srv, message, loginDate);
			XMLOrders orders = new XMLOrders();
			ArrayList result = new ArrayList();
			if (reply.Trim() == "-1")
			{
				result.Add("-1");
			}
			else
			{
				orders.ReadXml(new StringReader(reply), XmlReadMode.IgnoreSchema);
				result.Add("0");
			}
			result.Add(orders);
			return result;
		}
	}
}
