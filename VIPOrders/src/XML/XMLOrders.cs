namespace VIPOrders.XML
{
	/// <summary>The orders of a customer or of a user (SL_NO is numeric: the lists filter on it).</summary>
	public class XMLOrders : XMLDataSet
	{
		public XMLOrders() : base("XMLOrders")
		{
			AddTable("Orders", "SL_NO:Int64", "NIN", "Name", "CmpCode", "ArbCode", "OrdType", "OrdDate", "EntryTime",
				"ShrsNo", "RemShrs", "ExeShrs", "ShrPrc", "AvgPrice", "MarketPrice", "FixType", "StopPrice",
				"Status", "StateDesc", "OrderValidity", "OrderValidityDesc", "ExpirationDateTime", "DisclosedVolume",
				"IsFundedOrder", "RiskFeesType", "RemainingRiskFees", "RemainingFund", "AccumTradingFees");
		}
	}
}
