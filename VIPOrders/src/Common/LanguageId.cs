namespace VIPOrders.Common
{
	/// <summary>The values of clsConfiguration.CurrentLanguage.</summary>
	public enum LanguageId
	{
		Arabic = 1,
		English = 2
	}
}
