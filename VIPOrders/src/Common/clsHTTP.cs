using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace VIPOrders.Common
{
	/// <summary>Sends the XML requests to the order server and reads its XML replies.</summary>
	public class clsHTTP
	{
		public enum HTTPMethod { HTTP_POST, HTTP_GET }

		private readonly object sendLock = new object();

		/// <summary>True while a request waits for its reply.</summary>
		public bool Runing = false;

		/// <summary>
		/// Sends body to url and returns the reply text. wait makes the request wait for one already
		/// running to end. A server that can't be reached throws Exception("ConnectionLost").
		/// </summary>
		public string send(string url, string body, HTTPMethod method, bool wait)
		{
			if (!wait) return sendNow(url, body, method);
			lock (sendLock)
			{
				return sendNow(url, body, method);
			}
		}

		private string sendNow(string url, string body, HTTPMethod method)
		{
			try
			{
				Runing = true;
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = method == HTTPMethod.HTTP_POST ? "POST" : "GET";
				if (method == HTTPMethod.HTTP_POST)
				{
					byte[] data = Encoding.UTF8.GetBytes(body);
					request.ContentType = "text/xml; charset=utf-8";
					request.ContentLength = data.Length;
					using (Stream stream = request.GetRequestStream())
					{
						stream.Write(data, 0, data.Length);
					}
				}
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
			catch (WebException ex)
			{
				if (ex.Response == null) throw new Exception("ConnectionLost");
				throw;
			}
			finally
			{
				Runing = false;
			}
		}

		/// <summary>Sends a request of the service srv with message inside its Message element.</summary>
		public string request(clsConfiguration config, string srv, string message, string loginDate)
		{
			string session = config.g_loginResponse.Tables["LogResponse"].Rows.Count > 0
				? config.g_loginResponse.Tables["LogResponse"].Rows[0]["SessionID"].ToString() : "";
			string xml = "<Request><Srv>" + srv + "</Srv><Message>" + message + "</Message>"
				+ "<Version>" + config._VERSION_NUMBER + "</Version><LstLogin>" + loginDate + "</LstLogin>"
				+ "<SessionID>" + session + "</SessionID></Request>";
			return send(config.strURLOrder, xml, HTTPMethod.HTTP_POST, true);
		}

		/// <summary>Sends a request as request does and reads the reply; null when the server lost the session ("-1").</summary>
		public XmlDocument requestXml(clsConfiguration config, string srv, string message, string loginDate)
		{
			string reply = request(config, srv, message, loginDate);
			if (reply.Trim() == "-1") return null;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(reply);
			return doc;
		}

		/// <summary>The XML of a request dataset, written through tempFile.</summary>
		public string strXML(DataSet data, string tempFile)
		{
			lock (sendLock)
			{
				data.WriteXml(tempFile);
				return File.ReadAllText(tempFile);
			}
		}

		/// <summary>Reads the login reply's payload into config.g_loginResponse.</summary>
		public void XMLstrLogin(string payload, clsConfiguration config)
		{
			config.g_loginResponse.Clear();
			config.g_loginResponse.ReadXml(new StringReader(payload), XmlReadMode.IgnoreSchema);
		}

		/// <summary>Reads a reply envelope into response and returns its result code ("0" = success).</summary>
		public string XMLstr(string envelope, DataSet response)
		{
			response.Clear();
			response.ReadXml(new StringReader(envelope), XmlReadMode.IgnoreSchema);
			return response.Tables["Response"].Rows[0]["ResCode"].ToString();
		}
	}
}
