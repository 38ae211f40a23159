/*
 * Reads the saved proxy from the current user's registry and sets it as
 * WebRequest.DefaultWebProxy, which later requests that set no proxy of their own use, clsHTTP's
 * included.
 */
using System.Net;
using Microsoft.Win32;

namespace VIPOrders.Common
{
	/// <summary>Applies the proxy settings that the proxyConfiguration dialog saves in the registry.</summary>
	public class clsProxyHandler
	{
		public const string RegistryKey = "Group\\VIPOrders\\Proxy";

		public static void getProxyConfiguratorHandler()
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKey);
			// With no key, the default proxy is left as it is.
			if (key == null) return;
			using (key)
			{
				string address = (string)key.GetValue("Address", "");
				// An empty address turns proxy use off.
				if (address == "")
				{
					WebRequest.DefaultWebProxy = null;
					return;
				}
				// Port defaults to 8080 when absent. Local addresses bypass the proxy.
				WebProxy proxy = new WebProxy(address, int.Parse((string)key.GetValue("Port", "8080")));
				proxy.BypassProxyOnLocal = true;
				string user = (string)key.GetValue("User", "");
				// Credentials are set only when a user name is saved.
				if (user != "")
				{
					proxy.Credentials = new NetworkCredential(user, (string)key.GetValue("Password", ""));
				}
				WebRequest.DefaultWebProxy = proxy;
			}
		}
	}
}
