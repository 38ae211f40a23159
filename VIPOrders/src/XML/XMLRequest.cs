namespace VIPOrders.XML
{
	/// <summary>The request envelope: service code, version, last login date, message and application.</summary>
	public class XMLRequest : XMLDataSet
	{
		public readonly XMLTable Request;

		public XMLRequest() : base("XMLRequest")
		{
			Request = (XMLTable)AddTable(new XMLTable("Request"), "Srv", "Version", "LstLogin", "Message", "AppId");
		}
	}
}
