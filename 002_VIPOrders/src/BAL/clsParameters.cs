using VIPOrders.Common;

namespace VIPOrders.BAL
{
	/// <summary>The system parameters and the configuration values they set.</summary>
	public class clsParameters
	{
		public void getParameters(clsConfiguration config)
		{
			throw new System.NotImplementedException();
		}
	}
}
