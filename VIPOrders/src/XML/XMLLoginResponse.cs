namespace VIPOrders.XML
{
	/// <summary>The login reply: the session, the login's customers (Accounts) and the broker (AgentInfo).</summary>
	public class XMLLoginResponse : XMLDataSet
	{
		public readonly XMLTable Accounts;
		public readonly XMLTable AgentInfo;

		public XMLLoginResponse() : base("LoginResponse")
		{
			AddTable("LogResponse", "InvestorType", "SessionID", "ServerDate");
			Accounts = (XMLTable)AddTable(new XMLTable("Accounts"), "NIN", "Name", "Name_Eng", "Mobile");
			AgentInfo = (XMLTable)AddTable(new XMLTable("AgentInfo"), "Name");
		}
	}
}
