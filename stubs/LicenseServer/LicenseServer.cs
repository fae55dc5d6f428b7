// Stand-in for the maker's licence server, which cannot be had here. It always refuses: every
// request, whatever key it carries, is answered "REFUSED". Start: mono LicenseServer.exe [prefix],
// by default on http://127.0.0.1:47110/ (the service's appSetting "LicenseServer" points there).
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
	public class Program
	{
		public static HttpListener Start(string prefix)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					try
					{
						HttpListenerContext context = listener.GetContext();
						byte[] answer = Encoding.UTF8.GetBytes("REFUSED no valid licence");
						context.Response.OutputStream.Write(answer, 0, answer.Length);
						context.Response.Close();
					}
					catch (Exception) { }
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		static void Main(string[] args)
		{
			Start(args.Length > 0 ? args[0] : "http://127.0.0.1:47110/");
			Console.WriteLine("licence server stand-in listening; it refuses every key");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
