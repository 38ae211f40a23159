namespace VIPOrders.XML
{
	/// <summary>The system parameters: code, descriptions and value range.</summary>
	public class XMLSystemParams : XMLDataSet
	{
		public XMLSystemParams() : base("XMLSystemParams")
		{
			AddTable("Params", "ParamCode", "DescArb", "DescEng", "ValueFrom", "ValueTo");
		}
	}
}
