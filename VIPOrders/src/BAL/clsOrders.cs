/*
 * Builds the XML messages for new, amended and cancelled orders and for order queries, and hands
 * them to config.HTTP, which wraps each one with the service code, version, login date and
 * session. SaveOrder and UpdateOrder share the order fields written by order. Those two and
 * CancelOrder pass their reply through send, which turns it into a message that is empty when the
 * request is accepted. GetOrder and GetOrderByUser share orders, which always returns a
 * two-element list: the result code, then the order dataset. The Lang element of each message
 * follows config.CurrentLanguage through clsCompanies.lang.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Globalization;
using System.Xml;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.BAL
{
	/// <summary>Sends, amends and cancels orders and reads the order lists.</summary>
	public class clsOrders
	{
		/// <summary>Sends a new order; element 0 of the result is the server's message, "" when it is accepted.</summary>
		public ArrayList SaveOrder(clsConfiguration config, string srv, string side, string nin, string company, string shares, string price, string buyStatus, string userId, string userType, string version, string loginDate, string validity, DateTime expirationDate, string priceType, string triggerPrice, string disclosedVolume)
		{
			// Only element 0 is filled; frmMultyConfirm casts it to string.
			ArrayList result = new ArrayList();
			// NIN, side and company come before the shared order fields, so this request differs
			// from UpdateOrder's only in its head.
			result.Add(send(config, srv, "<SRequest><NIN>" + nin + "</NIN><Side>" + side + "</Side><CompCode>" + company + "</CompCode>"
				+ order(config, shares, price, buyStatus, userId, userType, validity, expirationDate, priceType, triggerPrice, disclosedVolume) + "</SRequest>", loginDate));
			return result;
		}

		/// <summary>Amends order slNo (shares = the new quantity with the executed part); "" when it is accepted.</summary>
		public string UpdateOrder(clsConfiguration config, string srv, string slNo, string shares, string price, string buyStatus, string userId, string userType, string version, string loginDate, string validity, DateTime expirationDate, string priceType, string triggerPrice, string disclosedVolume)
		{
			return send(config, srv, "<URequest><SL_NO>" + slNo + "</SL_NO>"
				+ order(config, shares, price, buyStatus, userId, userType, validity, expirationDate, priceType, triggerPrice, disclosedVolume) + "</URequest>", loginDate);
		}

		/// <summary>Cancels order slNo, or each order of a "&lt;SL_NO&gt;..&lt;/SL_NO&gt;" list; "" when it is accepted.</summary>
		public string CancelOrder(clsConfiguration config, string srv, string slNo, string userId, string version, string loginDate)
		{
			// A slNo that begins with '<' is taken as a ready list of SL_NO elements, as
			// frmMultyCancelConfirm passes, and is sent unchanged; otherwise it is wrapped, so
			// "17" becomes <SL_NO>17</SL_NO>.
			return send(config, srv, "<CRequest>" + (slNo.StartsWith("<") ? slNo : "<SL_NO>" + slNo + "</SL_NO>") + "<UserId>" + userId + "</UserId><Lang>" + clsCompanies.lang(config) + "</Lang></CRequest>", loginDate);
		}

		/// <summary>
		/// The fields common to new and amended orders, in a fixed order. expirationDate is written
		/// day-month-year with the invariant culture, so day 5 of month 3 becomes 05-03 followed by
		/// the four-digit year.
		/// </summary>
		private static string order(clsConfiguration config, string shares, string price, string buyStatus, string userId, string userType, string validity, DateTime expirationDate, string priceType, string triggerPrice, string disclosedVolume)
		{
			return "<Shares>" + shares + "</Shares><Price>" + price + "</Price><BuyStatus>" + buyStatus + "</BuyStatus><UserId>" + userId + "</UserId>"
				+ "<UserType>" + userType + "</UserType><Validity>" + validity + "</Validity><ExpirationDate>" + expirationDate.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + "</ExpirationDate>"
				+ "<PriceType>" + priceType + "</PriceType><TriggerPrice>" + triggerPrice + "</TriggerPrice><DisclosedVolume>" + disclosedVolume + "</DisclosedVolume>"
				+ "<Lang>" + clsCompanies.lang(config) + "</Lang>";
		}

		/// <summary>The server's message for a refused request, "" for an accepted one.</summary>
		private static string send(clsConfiguration config, string srv, string message, string loginDate)
		{
			XmlDocument doc = config.HTTP.requestXml(config, srv, message, loginDate);
			// requestXml gives null when the session is lost. That case returns the ConnectionLost
			// text rather than "", so callers treat it as refused.
			if (doc == null) return config.OutLangData("ConnectionLost");
			// ResCode "0" means accepted. Any other code returns the text of the first ResDesc
			// element.
			return doc.GetElementsByTagName("ResCode").Item(0).InnerText == "0" ? "" : doc.GetElementsByTagName("ResDesc").Item(0).InnerText;
		}

		/// <summary>The orders of nin: [0] the result code ("-1" = session lost), [1] an XMLOrders.</summary>
		public ArrayList GetOrder(clsConfiguration config, string srv, string kind, string dateFrom, string dateTo, string nin, string version, string loginDate, bool wait)
		{
			// The query names the customer by NIN. kind is MSG_GET_DAY_TOM_ORDERS or MSG_BY_DATE,
			// as frmDisconnect chooses.
			return orders(config, srv, "<ORequest><NIN>" + nin + "</NIN><Kind>" + kind + "</Kind><DateFrom>" + dateFrom + "</DateFrom><DateTo>" + dateTo + "</DateTo><Lang>" + clsCompanies.lang(config) + "</Lang></ORequest>", loginDate);
		}

		/// <summary>The orders entered by the login, as GetOrder.</summary>
		public ArrayList GetOrderByUser(clsConfiguration config, string srv, string kind, string dateFrom, string dateTo, string version, string loginDate)
		{
			// Same as GetOrder, but the filter is config.strLoginID instead of a NIN, so that
			// field must already be set by the login.
			return orders(config, srv, "<ORequest><UserId>" + config.strLoginID + "</UserId><Kind>" + kind + "</Kind><DateFrom>" + dateFrom + "</DateFrom><DateTo>" + dateTo + "</DateTo><Lang>" + clsCompanies.lang(config) + "</Lang></ORequest>", loginDate);
		}

		/// <summary>
		/// Returns [code, dataset] in both cases. On "-1" the dataset stays empty, so callers can
		/// still cast element 1.
		/// </summary>
		private ArrayList orders(clsConfiguration config, string srv, string message, string loginDate)
		{
			string reply = config.HTTP.request(config, srv, message, loginDate);
			XMLOrders orders = new XMLOrders();
			ArrayList result = new ArrayList();
			// A trimmed reply of "-1" is the server's lost-session answer and is not parsed as
			// XML.
			if (reply.Trim() == "-1")
			{
				result.Add("-1");
			}
			else
			{
				// IgnoreSchema reads only the elements that match tables and columns already
				// defined in XMLOrders.
				orders.ReadXml(new StringReader(reply), XmlReadMode.IgnoreSchema);
				result.Add("0");
			}
			result.Add(orders);
			return result;
		}
	}
}
