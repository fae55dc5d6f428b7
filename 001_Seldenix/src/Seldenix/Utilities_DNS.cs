using System.Net;
using System.Net.Sockets;

namespace Seldenix
{
	public class Utilities_DNS
	{
		/// <summary>The first IPv4 address of a host name (or the address itself), "" when it does not resolve.</summary>
		public static string Get_IPv4_from_Hostname(string hostname)
		{
			try
			{
				foreach (IPAddress address in Dns.GetHostAddresses(hostname))
				{
					if (address.AddressFamily == AddressFamily.InterNetwork) return address.ToString();
				}
			}
			catch { }
			return "";
		}
	}
}
