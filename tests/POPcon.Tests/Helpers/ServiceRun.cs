using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using POPconService;
using Xunit;

namespace POPcon.Tests
{
	/// <summary>
	/// The service as its users start it: a copy of its build output in a folder of its own,
	/// started with mono-service, talked to over its WCF endpoint, ended with SIGTERM.
	/// </summary>
	public class ServiceRun : IDisposable
	{
		public static readonly string TestDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		static readonly string BuildDir = Path.GetFullPath(Path.Combine(TestDir, "../../../../../003_POPconService/src/POPconService/bin/Debug/net48"));
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "popcon-service-" + Guid.NewGuid().ToString("N"));
		Process process;

		static ServiceRun()
		{
			// the licence server the service's appSetting names: the always-refusing stand-in
			LicenseServer.Program.Start("http://127.0.0.1:47110/");
		}

		/// <summary>Copies the service; a given configuration is written as its popcon.config.</summary>
		public ServiceRun(POPconConfiguration config = null)
		{
			Directory.CreateDirectory(Dir);
			foreach (string file in Directory.GetFiles(BuildDir)) File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
			if (config != null)
			{
				// SaveSettings writes beside the service assembly this test process loaded
				config.SaveSettings();
				File.Move(Path.Combine(TestDir, "popcon.config"), Path.Combine(Dir, "popcon.config"));
			}
		}

		public string this[string file] { get { return Path.Combine(Dir, file); } }

		public string Text(string file)
		{
			string path = this[file];
			if (!File.Exists(path)) return "";
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			using (StreamReader reader = new StreamReader(fs)) return reader.ReadToEnd();
		}

		public string Log { get { return Text("POPconService.log"); } }

		/// <summary>Drops a message into the pickup folder.</summary>
		public void Pickup(string eml)
		{
			Directory.CreateDirectory(this["pickup"]);
			File.WriteAllText(Path.Combine(this["pickup"], Guid.NewGuid().ToString("N") + ".eml"), eml);
		}

		/// <summary>The files of a folder below the service's one, "" for the folder itself.</summary>
		public string[] Files(string folder)
		{
			string path = this[folder];
			return Directory.Exists(path) ? Directory.GetFiles(path) : new string[0];
		}

		public ServiceRun Start()
		{
			// the endpoint's port must be free, or the client would talk to another service
			TcpListener probe = new TcpListener(IPAddress.Loopback, 47100);
			probe.Start();
			probe.Stop();
			ProcessStartInfo start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + this["service.lock"] + " -d:" + Dir + " " + this["POPconService.exe"])
			{
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Dir
			};
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			process = Process.Start(start);
			process.OutputDataReceived += (s, e) => { };
			process.ErrorDataReceived += (s, e) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			WaitFor(() => { try { return Client().getVersion() != ""; } catch { return false; } }, 60, "the WCF endpoint");
			return this;
		}

		public static IWCFServiceP Client()
		{
			// the service's basicHttpBinding, without keep-alive: the service closes idle connections
			TextMessageEncodingBindingElement encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap11, System.Text.Encoding.UTF8);
			encoding.ReaderQuotas.MaxStringContentLength = 67108864;
			encoding.ReaderQuotas.MaxArrayLength = 67108864;
			CustomBinding binding = new CustomBinding(encoding, new HttpTransportBindingElement { KeepAliveEnabled = false, MaxReceivedMessageSize = 67108864 });
			return new ChannelFactory<IWCFServiceP>(binding, new EndpointAddress("http://127.0.0.1:47100/POPconService")).CreateChannel();
		}

		public static void WaitFor(Func<bool> condition, int seconds, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out waiting for " + what);
				Thread.Sleep(250);
			}
		}

		/// <summary>Ends the service the way the service manager does; true when it stopped in time.</summary>
		public bool Stop()
		{
			if (process == null || process.HasExited) return true;
			Process.Start("kill", "-TERM " + process.Id).WaitForExit();
			bool stopped = process.WaitForExit(40000);
			if (!stopped) process.Kill();
			return stopped;
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
