namespace VIPOrders.XML
{
	/// <summary>The shares, the chosen share's details, the market data and the market depth.</summary>
	public class XMLCompany : XMLDataSet
	{
		public XMLCompany() : base("XMLCompany")
		{
			// CompCode first and CMPArabCode second: the forms read them by position.
			AddTable("Companies", "CompCode", "CMPArabCode", "CMPEngName", "CodeType", "FaceValue", "CommPercentage", "ProfitPercentage", "AccruedDays");
			AddTable("CMPDetails", "CompCode", "NoLimit", "LimmitUp", "LimmitDown", "ChangeValue", "ChangePerc", "HighPrice", "LowPrice", "COLOR", "AskPrc", "BPrc", "CloPrc", "TotVol", "LstTrd", "AcceptMar");
			AddTable("MarketData", "MarState", "ChangePercSign", "ChangePerc", "SucessOrdersNum", "TotalMarketAmount", "MarketIndicator", "SharesNumber");
			AddTable("MarketPriceBuy", "Price", "Volum");
			AddTable("MarketPriceSell", "Price", "Volum");
			AddTable("MarketOrderBuy", "Price", "Volum");
			AddTable("MarketOrderSell1", "Price", "Volum");
		}
	}
}
