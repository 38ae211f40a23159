namespace VIPOrders.XML
{
	/// <summary>The login message: with password (Login) or without (LoginNoPass).</summary>
	public class XMLLoginRequest : XMLDataSet
	{
		public XMLLoginRequest() : base("XMLLogin")
		{
			AddTable("Login", "UserName", "Password", "Lang");
			AddTable("LoginNoPass", "UserName", "Lang");
		}
	}
}
