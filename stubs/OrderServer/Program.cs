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
		public readonly List<Trade> Trades = new List<Trade>();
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

		/// <summary>Forgets every session, as a restarted server does.</summary>
		public void ForgetSessions()
		{
			lock (this) sessions.Clear();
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
			// An unknown session gets "-1", except for the share and market requests (200 to 203), which carry no customer data.
			if (sessionId != null && sessionId.Value != "" && !sessions.TryGetValue(sessionId.Value, out user) && !srv.StartsWith("2")) return "-1";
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
				case "400": return NewOrder(user, message.Elements().First());
				case "401": return Amend(message.Elements().First());
				case "402": return Cancel(message.Descendants("SL_NO").Select(e => long.Parse(e.Value)).ToList(), Field("Lang"));
				case "405": return History(long.Parse(Field("SL_NO")), Field("Lang"));
				case "500": return CheckCustomer(Field("NIN"), Field("Password"), message.Elements().First());
				case "501": return Follow(user, Field("NIN"), Field("Mode"));
				case "502": return CustomerDetails(customers[Field("NIN")]);
				case "600": return TradeList(user, Field("NIN"), Field("Date"), Field("CompCode"), Field("Lang") == "EN");
				case "601": return Statement(customers[Field("NIN")], Field("From"), Field("To"), Field("Lang") == "EN");
				case "602": return Operational(user, Field("From"), Field("To"), Field("Lang") == "EN");
				case "603": return BalanceDetails(customers[Field("NIN")]);
				case "604": return Portfolio(user, Field("NIN"), Field("Lang") == "EN");
				case "605": return ChangePassword(user, Field("Old"), Field("New"), message.Elements().First());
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

		static string Say(XElement request, string arabic, string english)
		{
			XElement lang = request.Element("Lang");
			return lang != null && lang.Value == "EN" ? english : arabic;
		}

		decimal Rate() { return decimal.Parse((string)seed.Elements("param").First(p => (string)p.Attribute("code") == "COMMISSION").Attribute("from"), Inv); }

		/// <summary>The value of a quantity at a price: bonds are priced per 100 of face value.</summary>
		decimal Value(XElement share, decimal price, decimal shares)
		{
			return share.Attribute("face") == null ? price * shares : price * shares * D(share, "face") / 100;
		}

		/// <summary>The commission: the share's own rate for bonds, else the system rate with at least 30.</summary>
		public decimal Commission(XElement share, decimal value)
		{
			return share.Attribute("commission") != null ? value * D(share, "commission") : Math.Max(30, Math.Round(value * Rate(), 2));
		}

		XElement Holding(XElement customer, string code)
		{
			XElement h = customer.Elements("holding").FirstOrDefault(e => (string)e.Attribute("code") == code);
			if (h == null) customer.Add(h = new XElement("holding", new XAttribute("code", code), new XAttribute("quantity", "0"), new XAttribute("cost", "0")));
			return h;
		}

		/// <summary>Reads the order fields of a new or amended order and checks them against the customer's cash and holdings.</summary>
		string Apply(XElement request, Order o, decimal quantity)
		{
			XElement share = shares[o.Code], customer = customers[o.Nin];
			o.FixType = request.Element("PriceType").Value;
			o.Price = o.FixType == "1" ? 0 : decimal.Parse(request.Element("Price").Value, Inv);
			o.StopPrice = decimal.Parse(request.Element("TriggerPrice").Value, Inv);
			o.Disclosed = decimal.Parse(request.Element("DisclosedVolume").Value, Inv);
			o.Validity = request.Element("Validity").Value;
			o.Expiry = DateTime.ParseExact(request.Element("ExpirationDate").Value, "dd-MM-yyyy", Inv);
			decimal open = quantity - o.Executed;
			if (o.Buy)
			{
				decimal price = o.FixType == "1" ? D(share, "ask") : o.Price;
				decimal held = Value(share, price, open) + Commission(share, Value(share, price, open));
				decimal credit = (string)customer.Attribute("fund") == "Y" ? D(customer, "credit") - D(customer, "debt") : 0;
				if (held > Available(customer) + o.Held + credit) return Say(request, "الرصيد غير كاف", "The balance is not enough");
				o.Held = held;
			}
			else
			{
				decimal selling = Orders.Where(x => x != o && x.Nin == o.Nin && x.Code == o.Code && !x.Buy && x.Open).Sum(x => x.Remaining);
				if (open + selling > D(Holding(customer, o.Code), "quantity")) return Say(request, "الكمية أكبر من الأسهم المملوكة", "More shares than the customer holds");
			}
			o.Shares = quantity;
			return null;
		}

		/// <summary>Fills an open order at once when it is a market order or its limit reaches the other side of the quote.</summary>
		void Match(Order o)
		{
			XElement share = shares[o.Code], customer = customers[o.Nin];
			decimal quote = D(share, o.Buy ? "ask" : "bid");
			bool fills = o.FixType == "1" || (o.FixType == "2" && (o.Buy ? o.Price >= quote : o.Price <= quote));
			if (!fills || !o.Open) return;
			decimal quantity = o.Remaining, value = Value(share, quote, quantity), commission = Commission(share, value);
			XElement h = Holding(customer, o.Code);
			decimal held = D(h, "quantity");
			if (o.Buy)
			{
				h.SetAttributeValue("cost", N((D(h, "cost") * held + value) / (held + quantity)));
				h.SetAttributeValue("quantity", N(held + quantity));
				customer.SetAttributeValue("cash", N(D(customer, "cash") - value - commission));
			}
			else
			{
				h.SetAttributeValue("quantity", N(held - quantity));
				customer.SetAttributeValue("cash", N(D(customer, "cash") + value - commission));
			}
			o.AvgPrice = o.Executed == 0 ? quote : (o.AvgPrice * o.Executed + quote * quantity) / (o.Executed + quantity);
			o.Executed += quantity;
			o.Status = "COMP";
			o.Held = 0;
			o.Steps.Add(new Step("EXE", quantity, quote));
			Trades.Add(new Trade { SlNo = o.SlNo, Nin = o.Nin, Code = o.Code, Buy = o.Buy, Shares = quantity, Price = quote, Value = value, Commission = commission });
		}

		string NewOrder(XElement user, XElement request)
		{
			string nin = request.Element("NIN").Value, code = request.Element("CompCode").Value;
			if (!Customers(user).Any(c => (string)c.Attribute("nin") == nin)) return Result("11", Say(request, "العميل غير مسموح", "Not one of the login's customers"));
			if (!shares.ContainsKey(code)) return Result("12", Say(request, "السهم غير معروف", "Unknown share"));
			Order o = new Order { SlNo = Orders.Count + 1, Nin = nin, Code = code, Buy = request.Element("Side").Value == "BUY" };
			string refused = Apply(request, o, decimal.Parse(request.Element("Shares").Value, Inv));
			if (refused != null) return Result("13", refused);
			o.Steps.Add(new Step("NEW", o.Shares, o.Price));
			Orders.Add(o);
			Match(o);
			return Result("0", "OK", new XElement("SL_NO", o.SlNo));
		}

		string Amend(XElement request)
		{
			Order o = Orders.FirstOrDefault(x => x.SlNo == long.Parse(request.Element("SL_NO").Value));
			if (o == null || !o.Open) return Result("14", Say(request, "لا يمكن تعديل هذا الأمر", "This order can't be amended"));
			Order before = (Order)o.MemberwiseCopy();
			string refused = Apply(request, o, decimal.Parse(request.Element("Shares").Value, Inv));
			if (refused != null)
			{
				o.Restore(before);
				return Result("13", refused);
			}
			o.Steps.Add(new Step("UPD", o.Shares, o.Price));
			Match(o);
			return Result("0", "OK");
		}

		string Cancel(List<long> slNos, string lang)
		{
			bool english = lang == "EN";
			foreach (long slNo in slNos)
			{
				Order o = Orders.FirstOrDefault(x => x.SlNo == slNo);
				if (o == null || !o.Open) return Result("15", english ? "Order " + slNo + " can't be cancelled" : "لا يمكن إلغاء الأمر " + slNo);
			}
			foreach (Order o in Orders.Where(x => slNos.Contains(x.SlNo)))
			{
				o.Status = "CAN";
				o.Held = 0;
				o.Steps.Add(new Step("CAN", o.Shares - o.Executed, o.Price));
			}
			return Result("0", "OK");
		}

		string History(long slNo, string lang)
		{
			Order o = Orders.First(x => x.SlNo == slNo);
			return new XElement("XMLOrderStatus", o.Steps.Select(s => new XElement("History", new XElement("Time", s.Time.ToString("HH:mm:ss", Inv)),
				new XElement("Event", s.Describe(lang == "EN")), new XElement("Shares", s.Shares.ToString("0", Inv)), new XElement("Price", N(s.Price))))).ToString();
		}

		/// <summary>The password of a customer: that of its own login, else the one it was given.</summary>
		string Password(string nin)
		{
			XElement user;
			return users.TryGetValue(nin, out user) ? (string)user.Attribute("password") : (string)customers[nin].Attribute("password");
		}

		string CheckCustomer(string nin, string password, XElement request)
		{
			if (!customers.ContainsKey(nin)) return Result("2", Say(request, "العميل غير معروف", "Unknown customer"));
			if (password != Password(nin)) return Result("4", Say(request, "رمز المرور غير صحيح", "Wrong password"));
			return Result("0", "OK");
		}

		/// <summary>UPDATE: the login follows the customer. REGISTER (no login): the customer gets an investor login of its own.</summary>
		string Follow(XElement user, string nin, string mode)
		{
			if (mode == "UPDATE")
			{
				if (!Customers(user).Any(c => (string)c.Attribute("nin") == nin))
					user.SetAttributeValue("customers", (string)user.Attribute("customers") + " " + nin);
				return Result("0", "Followed");
			}
			if (users.ContainsKey(nin)) return Result("16", "Already registered");
			users[nin] = new XElement("user", new XAttribute("id", nin), new XAttribute("password", Password(nin)), new XAttribute("type", "investor"), new XAttribute("customers", nin));
			return Result("0", "Registered");
		}

		string CustomerDetails(XElement c)
		{
			return Result("0", "", new XElement("NIN", (string)c.Attribute("nin")), new XElement("Name", (string)c.Attribute("name")),
				new XElement("Name_Eng", (string)c.Attribute("nameEng")), new XElement("Mobile", (string)c.Attribute("mobile")),
				new XElement("Cash", (string)c.Attribute("cash")), new XElement("Fund", (string)c.Attribute("fund") ?? "N"));
		}

		IEnumerable<string> Nins(XElement user, string nin)
		{
			return nin != "" ? new[] { nin } : Customers(user).Select(c => (string)c.Attribute("nin"));
		}

		static bool Between(DateTime time, string from, string to)
		{
			string day = time.ToString("yyyy-MM-dd", Inv);
			return string.CompareOrdinal(day, from) >= 0 && string.CompareOrdinal(day, to) <= 0;
		}

		XElement TradeXml(Trade t, bool english)
		{
			XElement customer = customers[t.Nin], share = shares[t.Code];
			return new XElement("Trade", new XElement("SL_NO", t.SlNo), new XElement("NIN", t.Nin), new XElement("Name", (string)customer.Attribute(english ? "nameEng" : "name")),
				new XElement("Symbol", english ? t.Code : (string)share.Attribute("arb")), new XElement("Side", english ? (t.Buy ? "BUY" : "SELL") : (t.Buy ? "شراء" : "بيع")),
				new XElement("Shares", t.Shares.ToString("0", Inv)), new XElement("Price", N(t.Price)), new XElement("Value", N(t.Value)), new XElement("Commission", N(t.Commission)),
				new XElement("Net", N(t.Buy ? t.Value + t.Commission : t.Value - t.Commission)), new XElement("Date", t.Time.ToString("dd/MM/yyyy", Inv)),
				new XElement("Time", t.Time.ToString("HH:mm:ss", Inv)));
		}

		/// <summary>The trades of a day of nin (or of the user's customers), in one share or all.</summary>
		string TradeList(XElement user, string nin, string date, string code, bool english)
		{
			var nins = Nins(user, nin).ToList();
			return Result("0", "", Trades.Where(t => nins.Contains(t.Nin) && Between(t.Time, date, date) && (code == "" || t.Code == code)).Select(t => TradeXml(t, english)));
		}

		/// <summary>The cash movements (trades) between two dates, after the opening balance at the first date.</summary>
		string Statement(XElement customer, string from, string to, bool english)
		{
			string nin = (string)customer.Attribute("nin");
			Func<Trade, decimal> net = t => t.Buy ? -(t.Value + t.Commission) : t.Value - t.Commission;
			decimal opening = D(customer, "cash") - Trades.Where(t => t.Nin == nin && string.CompareOrdinal(t.Time.ToString("yyyy-MM-dd", Inv), from) >= 0).Sum(net);
			return Result("0", "", new XElement("Opening", N(opening)), Trades.Where(t => t.Nin == nin && Between(t.Time, from, to)).Select(t => new XElement("Movement",
				new XElement("Date", t.Time.ToString("dd/MM/yyyy", Inv)),
				new XElement("Description", (english ? (t.Buy ? "Bought " : "Sold ") : (t.Buy ? "شراء " : "بيع ")) + t.Shares.ToString("0", Inv) + " " + t.Code + " @ " + N(t.Price)),
				new XElement("Debit", N(net(t) < 0 ? -net(t) : 0)), new XElement("Credit", N(net(t) > 0 ? net(t) : 0)))));
		}

		/// <summary>The buys of the user's fund customers between two dates, with the part of each that credit paid for.</summary>
		string Operational(XElement user, string from, string to, bool english)
		{
			var fund = Customers(user).Where(c => (string)c.Attribute("fund") == "Y").Select(c => (string)c.Attribute("nin")).ToList();
			return Result("0", "", Trades.Where(t => fund.Contains(t.Nin) && Between(t.Time, from, to)).Select(t =>
			{
				XElement row = TradeXml(t, english);
				row.Add(new XElement("Funded", N(t.Buy ? Math.Max(0, -D(customers[t.Nin], "cash")) : 0)));
				return row;
			}));
		}

		string BalanceDetails(XElement c)
		{
			decimal held = Orders.Where(o => o.Nin == (string)c.Attribute("nin") && o.Buy && o.Open).Sum(o => o.Held);
			return Result("0", "", new XElement("Details", new XElement("Cash", N(D(c, "cash"))), new XElement("Held", N(held)), new XElement("Available", N(Available(c))),
				new XElement("Uncollected", "0"), new XElement("PortfolioValue", N(PortfolioValue(c)))));
		}

		string Portfolio(XElement user, string nin, bool english)
		{
			return Result("0", "", Nins(user, nin).SelectMany(n => customers[n].Elements("holding").Where(h => D(h, "quantity") > 0).Select(h =>
			{
				XElement share = shares[(string)h.Attribute("code")];
				return new XElement("Holding", new XElement("NIN", n), new XElement("Symbol", english ? (string)h.Attribute("code") : (string)share.Attribute("arb")),
					new XElement("Quantity", (string)h.Attribute("quantity")), new XElement("AvgCost", (string)h.Attribute("cost")), new XElement("LastPrice", (string)share.Attribute("last")),
					new XElement("MarketValue", N(D(h, "quantity") * D(share, "last"))));
			})));
		}

		string ChangePassword(XElement user, string old, string password, XElement request)
		{
			if (old != (string)user.Attribute("password")) return Result("4", Say(request, "رمز المرور غير صحيح", "Wrong password"));
			user.SetAttributeValue("password", password);
			return Result("0", Say(request, "تم تغيير رمز المرور", "The password was changed"));
		}

		/// <summary>The orders of nin (or of the user's customers): the open ones, or those of a date.</summary>
		string OrderList(string nin, XElement user, string kind, string date, string lang)
		{
			var nins = nin != null ? new[] { nin } : Customers(user).Select(c => (string)c.Attribute("nin")).ToArray();
			var list = Orders.Where(o => nins.Contains(o.Nin) && (kind == "ACTIVE" ? o.Open : o.Date.ToString("yyyy-MM-dd", Inv) == date));
			return new XElement("XMLOrders", list.Select(o => o.ToXml(customers[o.Nin], shares[o.Code], lang == "EN"))).ToString();
		}
	}

	/// <summary>An executed trade.</summary>
	public class Trade
	{
		public long SlNo;
		public string Nin, Code;
		public bool Buy;
		public decimal Shares, Price, Value, Commission;
		public DateTime Time = DateTime.Now;
	}

	/// <summary>A step of an order's history: entered (NEW), amended (UPD), executed (EXE), cancelled (CAN).</summary>
	public class Step
	{
		public string Event;
		public decimal Shares, Price;
		public DateTime Time = DateTime.Now;
		public Step(string e, decimal shares, decimal price) { Event = e; Shares = shares; Price = price; }

		public string Describe(bool english)
		{
			int i = Array.IndexOf(new[] { "NEW", "UPD", "EXE", "CAN" }, Event);
			return english ? new[] { "Entered", "Amended", "Executed", "Cancelled" }[i] : new[] { "إدخال", "تعديل", "تنفيذ", "إلغاء" }[i];
		}
	}

	/// <summary>An order the server holds.</summary>
	public class Order
	{
		public readonly List<Step> Steps = new List<Step>();
		public Order MemberwiseCopy() { return (Order)MemberwiseClone(); }
		public void Restore(Order o) { FixType = o.FixType; Price = o.Price; StopPrice = o.StopPrice; Disclosed = o.Disclosed; Validity = o.Validity; Expiry = o.Expiry; Shares = o.Shares; Held = o.Held; }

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
