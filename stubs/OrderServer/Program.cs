// Stand-in for the broker's order server, which can't be had: a small HTTP server on a loopback
// prefix that answers the client's XML requests (<Request><Srv>code</Srv>...) from the state it
// loads from seed.xml (users, customers, shares, market) and keeps in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OrderServer
{
	public static class Program
	{
		// Usage: OrderServer.exe http://127.0.0.1:8642/ [seed.xml]
		public static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8642/";
			string seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.xml");
			Server server = new Server(seed);
			server.Start(prefix);
			Console.WriteLine("Order server stand-in listening on " + prefix);
			Thread.Sleep(Timeout.Infinite);
		}
	}

	public class Server
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		readonly XElement seed;
		readonly Dictionary<string, XElement> users, customers, shares;
		readonly Dictionary<string, XElement> sessions = new Dictionary<string, XElement>();
		public readonly List<Order> Orders = new List<Order>();
		public string MarketState;
		HttpListener listener;

		public Server(string seedFile)
		{
			seed = XElement.Load(seedFile);
			users = seed.Elements("user").ToDictionary(u => (string)u.Attribute("id"));
			customers = seed.Elements("customer").ToDictionary(c => (string)c.Attribute("nin"));
			shares = seed.Elements("share").ToDictionary(s => (string)s.Attribute("code"));
			MarketState = (string)seed.Attribute("market");
		}

		public void Start(string prefix)
		{
			listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				string reply;
				try
				{
					lock (this) reply = Handle(body);
				}
				catch (Exception ex)
				{
					reply = Result("99", ex.Message);
				}
				byte[] data = Encoding.UTF8.GetBytes(reply);
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.OutputStream.Write(data, 0, data.Length);
				context.Response.Close();
			}
		}

		static string N(decimal value) { return value.ToString(Inv); }
		static decimal D(XElement e, string attribute) { return decimal.Parse((string)e.Attribute(attribute) ?? "0", Inv); }
		static string Result(string code, string description, params object[] content)
		{
			return new XElement("Response", new XElement("ResCode", code), new XElement("ResDesc", description), content).ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>Answers one request.</summary>
		public string Handle(string body)
		{
			XElement request = XElement.Parse(body);
			string srv = request.Descendants("Srv").First().Value;
			XElement sessionId = request.Descendants("SessionID").FirstOrDefault();
			XElement user = null;
			if (sessionId != null && !sessions.TryGetValue(sessionId.Value, out user)) return "-1";
			XElement message = request.Descendants("Message").First();
			string Field(string name) { XElement e = message.Descendants(name).FirstOrDefault(); return e == null ? "" : e.Value; }
			switch (srv)
			{
				case "100": return Login(request, XElement.Parse(message.Value).Element("Login"), true);
				case "101": return Login(request, XElement.Parse(message.Value).Element("LoginNoPass"), false);
				case "102": return Parameters(Field("SearchWay"), Field("ByParam"), Field("ByRangeFrom"), Field("ByRangeTo"));
				case "200": return Companies();
				case "201": return Details(Field("CompCode"));
				case "202": return Depth(Field("CompCode"));
				case "203": return new XElement("Response", new XElement("MarketStatus", new XElement("Status", StatusCode()))).ToString();
				case "300": return Result("0", "", new XElement("Balance", N(Available(customers[Field("NIN")]))));
				case "301": return Funding(customers[Field("NIN")], Field("CreditCompanyCode"));
				case "302": return Result("0", "", new XElement("PortfolioValue", N(PortfolioValue(customers[Field("NIN")]))));
				case "403":
				case "404": return OrderList(srv == "403" ? Field("NIN") : null, user, Field("Kind"), Field("DateFrom"), Field("Lang"));
			}
			return Result("98", "Unknown service " + srv);
		}

		string Login(XElement request, XElement login, bool withPassword)
		{
			bool arabic = login.Element("Lang").Value != "EN";
			if (request.Descendants("Version").First().Value != (string)seed.Attribute("version"))
				return Result("3", arabic ? "نسخة غير صحيحة" : "Wrong version");
			XElement user;
			if (!users.TryGetValue(login.Element("UserName").Value, out user))
				return Result("2", arabic ? "المستخدم غير معروف" : "Unknown user");
			if (withPassword && login.Element("Password").Value != (string)user.Attribute("password"))
				return Result("4", arabic ? "رمز المرور غير صحيح" : "Wrong password");
			string session = Guid.NewGuid().ToString("N");
			sessions[session] = user;
			XElement payload = new XElement("LoginResponse",
				new XElement("LogResponse", new XElement("InvestorType", (string)user.Attribute("type")), new XElement("SessionID", session),
					new XElement("ServerDate", DateTime.Now.ToString("dd-MM-yyyy", Inv))),
				Customers(user).Select(c => new XElement("Accounts", new XElement("NIN", (string)c.Attribute("nin")), new XElement("Name", (string)c.Attribute("name")),
					new XElement("Name_Eng", (string)c.Attribute("nameEng")), new XElement("Mobile", (string)c.Attribute("mobile")))),
				user.Attribute("name") == null ? null : new XElement("AgentInfo", new XElement("Name", (string)user.Attribute("name"))));
			// The client drops the first character after <Message>, hence the line break.
			return "<Response><ResCode>0</ResCode><ResDesc>OK</ResDesc><Message>\n" + payload.ToString(SaveOptions.DisableFormatting) + "</Message></Response>";
		}

		/// <summary>The parameters: all (ALL), one code (CODE) or the codes from..to (RANGE).</summary>
		string Parameters(string way, string code, string from, string to)
		{
			var list = seed.Elements("param").Where(p => way == "CODE" ? (string)p.Attribute("code") == code
				: way == "RANGE" ? string.CompareOrdinal((string)p.Attribute("code"), from) >= 0 && string.CompareOrdinal((string)p.Attribute("code"), to) <= 0 : true);
			return Result("0", "", list.Select(p => new XElement("Param", new XElement("ParamCode", (string)p.Attribute("code")),
				new XElement("ParamDescArb", (string)p.Attribute("ar")), new XElement("ParamDescEng", (string)p.Attribute("en")),
				new XElement("ParamValueFrom", (string)p.Attribute("from")), new XElement("ParamValueTo", (string)p.Attribute("to")))));
		}

		/// <summary>Sets a system parameter's value (what the broker's back office does).</summary>
		public void SetParameter(string code, string value)
		{
			lock (this) seed.Elements("param").First(p => (string)p.Attribute("code") == code).SetAttributeValue("from", value);
		}

		IEnumerable<XElement> Customers(XElement user)
		{
			return ((string)user.Attribute("customers")).Split(' ').Select(n => customers[n]);
		}

		string Companies()
		{
			return new XElement("XMLCompany", shares.Values.Select(s => new XElement("Companies",
				new XElement("CompCode", (string)s.Attribute("code")), new XElement("CMPArabCode", (string)s.Attribute("arb")),
				new XElement("CMPEngName", (string)s.Attribute("eng")), new XElement("CodeType", (string)s.Attribute("type") ?? "SHRS"),
				new XElement("FaceValue", (string)s.Attribute("face") ?? "1"), new XElement("CommPercentage", (string)s.Attribute("commission") ?? "0"),
				new XElement("ProfitPercentage", (string)s.Attribute("profit") ?? "0"), new XElement("AccruedDays", (string)s.Attribute("days") ?? "0")))).ToString();
		}

		string StatusCode()
		{
			switch (MarketState.ToLower())
			{
				case "open": return "602";
				case "close": return "604";
				case "tal": return "606";
				case "clca": case "clau": return "607";
			}
			return "601";
		}

		XElement MarketData()
		{
			return new XElement("MarketData", new XElement("MarState", MarketState), new XElement("ChangePercSign", (string)seed.Attribute("changeSign")),
				new XElement("ChangePerc", (string)seed.Attribute("changePerc")), new XElement("SucessOrdersNum", (string)seed.Attribute("trades")),
				new XElement("TotalMarketAmount", (string)seed.Attribute("amount")), new XElement("MarketIndicator", (string)seed.Attribute("indicator")),
				new XElement("SharesNumber", (string)seed.Attribute("volume")));
		}

		string Details(string code)
		{
			XElement details = null;
			XElement s;
			if (code != "" && shares.TryGetValue(code, out s))
			{
				decimal close = D(s, "close"), last = D(s, "last");
				details = new XElement("CMPDetails", new XElement("CompCode", code), new XElement("NoLimit", "n"),
					new XElement("LimmitUp", (string)s.Attribute("up")), new XElement("LimmitDown", (string)s.Attribute("down")),
					new XElement("ChangeValue", N(last - close)), new XElement("ChangePerc", N(Math.Round((last - close) * 100 / close, 2))),
					new XElement("HighPrice", (string)s.Attribute("high")), new XElement("LowPrice", (string)s.Attribute("low")),
					new XElement("COLOR", last > close ? "+" : last < close ? "-" : "="), new XElement("AskPrc", (string)s.Attribute("ask")),
					new XElement("BPrc", (string)s.Attribute("bid")), new XElement("CloPrc", (string)s.Attribute("close")),
					new XElement("TotVol", (string)s.Attribute("volume")), new XElement("LstTrd", (string)s.Attribute("last")), new XElement("AcceptMar", "Y"));
			}
			return new XElement("XMLCompany", details, MarketData()).ToString();
		}

		/// <summary>The book of a share: the seed's best bid and ask with the open orders.</summary>
		string Depth(string code)
		{
			XElement s = shares[code];
			var buys = new List<Tuple<decimal, decimal>> { Tuple.Create(D(s, "bid"), D(s, "bidVol")) };
			var sells = new List<Tuple<decimal, decimal>> { Tuple.Create(D(s, "ask"), D(s, "askVol")) };
			foreach (Order o in Orders.Where(o => o.Code == code && o.Open))
				(o.Buy ? buys : sells).Add(Tuple.Create(o.Price, o.Remaining));
			buys = buys.OrderByDescending(b => b.Item1).ToList();
			sells = sells.OrderBy(b => b.Item1).ToList();
			Func<string, IEnumerable<Tuple<decimal, decimal>>, IEnumerable<XElement>> rows = (table, levels) =>
				levels.Select(l => new XElement(table, new XElement("Price", N(l.Item1)), new XElement("Volum", N(l.Item2))));
			Func<List<Tuple<decimal, decimal>>, IEnumerable<Tuple<decimal, decimal>>> byPrice = levels =>
				levels.GroupBy(l => l.Item1).Select(g => Tuple.Create(g.Key, g.Sum(l => l.Item2)));
			return new XElement("XMLCompany", rows("MarketPriceBuy", byPrice(buys)), rows("MarketPriceSell", byPrice(sells)),
				rows("MarketOrderBuy", buys), rows("MarketOrderSell1", sells)).ToString();
		}

		/// <summary>The customer's cash less what the open buy orders hold.</summary>
		public decimal Available(XElement customer)
		{
			return D(customer, "cash") - Orders.Where(o => o.Nin == (string)customer.Attribute("nin") && o.Buy && o.Open).Sum(o => o.Held);
		}

		decimal PortfolioValue(XElement customer)
		{
			return customer.Elements("holding").Sum(h => D(h, "quantity") * D(shares[(string)h.Attribute("code")], "last"));
		}

		string Funding(XElement c, string company)
		{
			string fund = (string)c.Attribute("fund") ?? "N";
			decimal credit = D(c, "credit"), debt = D(c, "debt");
			return Result("0", "", new XElement("IsFundClient", fund), new XElement("IsActiveFundClient", fund), new XElement("isActive", "Y"),
				new XElement("IsOrdersEnabled", "Y"), new XElement("CollectedBalance", N(D(c, "cash"))), new XElement("CashBalanceNotCollected", "0"),
				new XElement("CreditRatio", (string)c.Attribute("creditRatio") ?? "0"), new XElement("FundedAmountInMarket", "0"),
				new XElement("FundAvailableCredit", N(credit - debt)), new XElement("FundDebt", N(debt)), new XElement("ActualFunded", N(debt)),
				new XElement("RiskFeesType", (string)c.Attribute("riskType") ?? "0"), new XElement("RiskFeesValue", (string)c.Attribute("riskFees") ?? "0"),
				company == "" ? null : new XElement("ShareAvCredit", N(credit - debt)), company == "" ? null : new XElement("CompanyCode", company));
		}

		/// <summary>The orders of nin (or of the user's customers): the open ones, or those of a date.</summary>
		string OrderList(string nin, XElement user, string kind, string date, string lang)
		{
			var nins = nin != null ? new[] { nin } : Customers(user).Select(c => (string)c.Attribute("nin")).ToArray();
			var list = Orders.Where(o => nins.Contains(o.Nin) && (kind == "ACTIVE" ? o.Open : o.Date.ToString("yyyy-MM-dd", Inv) == date));
			return new XElement("XMLOrders", list.Select(o => o.ToXml(customers[o.Nin], shares[o.Code], lang == "EN"))).ToString();
		}
	}

	/// <summary>An order the server holds.</summary>
	public class Order
	{
		public long SlNo;
		public string Nin, Code, Validity = "0", FixType = "2", Status = "OPEN";
		public bool Buy;
		public decimal Shares, Executed, Price, AvgPrice, StopPrice, Disclosed, Held;
		public DateTime Date = DateTime.Now, Expiry;
		public bool Open { get { return Status == "OPEN" || Status == "PART"; } }
		public decimal Remaining { get { return Open ? Shares - Executed : 0; } }

		public XElement ToXml(XElement customer, XElement share, bool english)
		{
			string[] states = { "OPEN", "PART", "COMP", "CAN" };
			string[] ar = { "مفتوح", "منفذ جزئيا", "منفذ", "ملغي" };
			string[] en = { "Open", "Partly executed", "Completed", "Cancelled" };
			int state = Array.IndexOf(states, Status);
			string[] validity = { "0", "1", "6" };
			string[] validityText = english ? new[] { "Day", "Good till cancelled", "Good till date" } : new[] { "يومي", "حتى الإلغاء", "حتى تاريخ" };
			CultureInfo inv = CultureInfo.InvariantCulture;
			return new XElement("Orders", new XElement("SL_NO", SlNo), new XElement("NIN", Nin),
				new XElement("Name", (string)customer.Attribute(english ? "nameEng" : "name")), new XElement("CmpCode", Code),
				new XElement("ArbCode", (string)share.Attribute("arb")), new XElement("OrdType", english ? (Buy ? "BUY" : "SELL") : (Buy ? "شراء" : "بيع")),
				new XElement("OrdDate", Date.ToString("dd/MM/yyyy", inv)), new XElement("EntryTime", Date.ToString("HH:mm:ss", inv)),
				new XElement("ShrsNo", Shares.ToString("0", inv)), new XElement("RemShrs", Remaining.ToString("0", inv)), new XElement("ExeShrs", Executed.ToString("0", inv)),
				new XElement("ShrPrc", FixType == "1" ? "-1" : Price.ToString(inv)), new XElement("AvgPrice", AvgPrice.ToString(inv)),
				new XElement("MarketPrice", FixType == "1" ? "Y" : "N"), new XElement("FixType", FixType), new XElement("StopPrice", StopPrice.ToString(inv)),
				new XElement("Status", Status), new XElement("StateDesc", english ? en[state] : ar[state]), new XElement("OrderValidity", Validity),
				new XElement("OrderValidityDesc", validityText[Array.IndexOf(validity, Validity)]),
				new XElement("ExpirationDateTime", Validity == "6" ? Expiry.ToString("dd-MM-yyyy", inv) : ""), new XElement("DisclosedVolume", Disclosed.ToString("0", inv)),
				new XElement("IsFundedOrder", "N"), new XElement("RiskFeesType", "0"), new XElement("RemainingRiskFees", "0"), new XElement("RemainingFund", "0"),
				new XElement("AccumTradingFees", "0"));
		}
	}
}
