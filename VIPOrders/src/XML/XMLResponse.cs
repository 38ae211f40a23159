namespace VIPOrders.XML
{
	/// <summary>The reply envelope: result code ("0" = success) and its description.</summary>
	public class XMLResponse : XMLDataSet
	{
		public XMLResponse() : base("XMLResponse")
		{
			AddTable("Response", "ResCode", "ResDesc");
		}
	}
}
