/*
 * Tests helper classes from both the service's build and the admin program's build, each loaded
 * under its own extern alias, without going through any screen. Number and Profile choose the
 * build by copy name, so each Theory runs the same assertions against both builds through dynamic
 * dispatch. The WebClient test serves pages from a local HttpListener on a port that Free_port
 * finds. The installer test runs installutil under Mono on a copied build folder, then builds the
 * installer in-process to check its settings.
 */
extern alias service;
extern alias admin;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace POPcon.Tests.Classes
{
	/// <summary>The public classes no screen calls, each copy in the program whose folder holds it.</summary>
	public class PublicClassTests
	{
		static dynamic Number(string copy, string value)
		{
			// Any copy name other than "service" gives the admin build's Base26. The dynamic
			// result lets operators and casts resolve at run time on whichever type was made.
			return copy == "service" ? (dynamic)new service::Base26Calculations.Base26(value) : new admin::Base26Calculations.Base26(value);
		}

		static dynamic Profile(string copy, string file = null)
		{
			Type type = copy == "service" ? typeof(service::ccXML.ccXML_File) : typeof(admin::ccXML.ccXML_File);
			// With no file, the parameterless constructor makes an empty profile. With a file, the
			// one-string constructor is used, and the test relies on it to load that file.
			return file == null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, file);
		}

		[Theory]
		[InlineData("service")]
		[InlineData("admin")]
		public void Base26_adds_subtracts_compares_and_converts_with_signs(string copy)
		{
			dynamic N(string value) => Number(copy, value);
			// With A as zero and Z as 25, Z plus B is 25 + 1 = 26, one carry into the next digit,
			// which prints as BA.
			Assert.Equal("BA", (N("Z") + N("B")).ToString());
			// Results below zero get a leading minus: B - C = 1 - 2 = -1, printed as -B.
			Assert.Equal("-B", (N("B") - N("C")).ToString());
			Assert.Equal("-D", (N("-B") + N("-C")).ToString());
			Assert.Equal("B", (N("-B") + N("C")).ToString());
			// Subtracting a negative adds: C - (-B) = 2 + 1 = 3, printed as D.
			Assert.Equal("D", (N("C") - N("-B")).ToString());
			Assert.Equal("-D", (N("-C") - N("B")).ToString());
			Assert.Equal("BAC", (string)N("1-2"));
			// Leading A digits are zeros and are dropped, and lowercase input is read as
			// uppercase.
			Assert.Equal("BC", N("aabc").ToString());
			Assert.True(N("BA") > N("Z"));
			Assert.True(N("B") < N("C"));
			// Comparison follows the sign: zero (A) ranks above any negative, and among negatives
			// the one nearer zero is greater.
			Assert.True(N("A") > N("-Z"));
			Assert.True(N("-B") > N("-Z"));
			// Equality ignores letter case, but A and -A compare unequal.
			Assert.True(N("-B") == N("-b"));
			Assert.True(N("A") != N("-A"));
			// Random replaces the value, sign included: the pattern allows one to eight digits
			// with no minus and no leading A, with A alone standing for zero.
			dynamic random = N("-B");
			random.Random(8);
			Assert.Matches("^[B-Z][A-Z]{0,7}$|^A$", random.ToString());
		}

		[Theory]
		[InlineData("service")]
		[InlineData("admin")]
		public void ccXML_profiles_read_back_from_file_and_string_with_defaults_for_missing_entries(string copy)
		{
			DateTime when = new DateTime(2026, 12, 14, 9, 30, 15);
			dynamic written = Profile(copy);
			// The value holds XML's special characters and quotes, so both the file form and the
			// string form must escape them and read them back unchanged.
			written.SetValue("Mail", "Server", "a<b & \"c\"");
			written.SetValue("Mail", "Port", 110);
			written.SetValue("Mail", "Enabled", false);
			written.SetValue("Mail", "Since", when);
			// Five billion is beyond the int range, so this checks that the long accessor keeps
			// every digit.
			written.ccSetProfileValue("Sizes", "Limit", 5000000000L);
			// Writing Mail/Port again through the cc-style setter overwrites 110, so both readers
			// must see 995.
			written.ccSetProfileValue("Mail", "Port", 995);
			string file = Path.GetTempFileName();
			written.Write_to_file(file);
			dynamic fromString = Profile(copy);
			// Read_from_string returns true when it parses the serialized profile.
			Assert.True(fromString.Read_from_string(written.Convert_to_string()));
			// The same checks run on a profile loaded by the file constructor and on one loaded
			// from the string.
			foreach (dynamic read in new[] { Profile(copy, file), fromString })
			{
				Assert.Equal("a<b & \"c\"", read.GetValue("Mail", "Server", "none"));
				Assert.Equal(995, read.ccGetProfileInt("Mail", "Port", 0));
				Assert.False(read.ccGetProfileBool("Mail", "Enabled", true));
				Assert.Equal(when, read.GetValue("Mail", "Since", DateTime.MinValue));
				Assert.Equal(5000000000L, read.ccGetProfileLong("Sizes", "Limit", 0L));
				// A missing key in an existing section, a missing section, and a missing key of
				// another type each return the given default.
				Assert.Equal("none", read.ccGetProfileString("Mail", "User", "none"));
				Assert.Equal(7, read.GetValue("Other", "Port", 7));
				Assert.True(read.GetValue("Mail", "Missing", true));
			}
			// Reading a file that does not exist returns false instead of throwing.
			Assert.False(Profile(copy).Read_from_file(file + ".missing"));
		}

		[Fact]
		public void WebClient_from_IP_fetches_from_the_given_local_address_or_any_and_gives_nothing_when_unreachable()
		{
			int port = Free_port();
			// Non-ASCII letters repeated a thousand times give a long body that only comes back
			// equal if it is decoded as UTF-8.
			string page = string.Concat(Enumerable.Repeat("Grüße aus Köln – ", 1000));
			using (HttpListener server = new HttpListener())
			{
				server.Prefixes.Add("http://127.0.0.1:" + port + "/");
				server.Start();
				// The worker answers exactly two requests and records each caller's address in
				// order, so the two GetWebPage calls below must produce the two addresses in that
				// order.
				Task<string> from = Task.Run(() =>
				{
					string clients = "";
					for (int i = 0; i < 2; i++)
					{
						HttpListenerContext context = server.GetContext();
						clients += context.Request.RemoteEndPoint.Address + " ";
						byte[] body = Encoding.UTF8.GetBytes(page);
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
					return clients;
				});
				string url = "http://127.0.0.1:" + port + "/page";
				// A null local address leaves the choice to the system, which connects from
				// 127.0.0.1.
				Assert.Equal(page, new admin::Seldenix.WebClient_from_IP(null).GetWebPage(url));
				Assert.Equal(page, new admin::Seldenix.WebClient_from_IP(IPAddress.Parse("127.0.0.2")).GetWebPage(url));
				Assert.Equal("127.0.0.1 127.0.0.2 ", from.Result);
			}
			// Once the listener is disposed, nothing answers on the port, and GetWebPage returns
			// an empty string instead of throwing.
			Assert.Equal("", new admin::Seldenix.WebClient_from_IP(IPAddress.Loopback).GetWebPage("http://127.0.0.1:" + port + "/page"));
		}

		static int Free_port()
		{
			// Port 0 lets the system pick a free port, which is read back and then released for
			// the test's own listener.
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		[Fact]
		public void The_service_installer_is_run_by_installutil_and_sets_name_account_start_type_and_description()
		{
			string dir = Path.Combine(Path.GetTempPath(), "popcon-install-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// Only the assemblies and the service executable are copied, so installutil works in a
			// private folder and writes its logs there.
			foreach (string file in Directory.GetFiles(ServiceRun.TestDir).Where(f => f.EndsWith(".dll") || f.Contains("POPconService.exe")))
				File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
			ProcessStartInfo start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe POPconService.exe") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir };
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process install = Process.Start(start))
			{
				// Standard output is read to the end before WaitForExit, so a full pipe cannot
				// block the child process.
				string output = install.StandardOutput.ReadToEnd();
				install.WaitForExit();
				Assert.Equal(0, install.ExitCode);
				Assert.Contains("OnAfterInstall", output);
			}
			// the installer ran and its start of the installed service reached the service manager,
			// which Mono doesn't have
			string log = File.ReadAllText(Path.Combine(dir, "internals.log"));
			Assert.Contains("PServiceInstaller start", log);
			Assert.Contains("Exception in ServiceInstaller_AfterInstall", log);

			// The installer is also built in-process to inspect its child installers. Single fails
			// unless each kind appears exactly once.
			using (service::POPconService.PServiceInstaller installer = new service::POPconService.PServiceInstaller())
			{
				ServiceProcessInstaller process = installer.Installers.OfType<ServiceProcessInstaller>().Single();
				ServiceInstaller serviceInstaller = installer.Installers.OfType<ServiceInstaller>().Single();
				Assert.Equal(ServiceAccount.LocalSystem, process.Account);
				Assert.Equal("POPconService", serviceInstaller.ServiceName);
				Assert.Equal("POPcon service", serviceInstaller.DisplayName);
				Assert.Equal(ServiceStartMode.Automatic, serviceInstaller.StartType);
				Assert.Equal("Downloads emails from POP3 and IMAP servers and forwards to a local Exchange server", serviceInstaller.Description);
			}
		}
	}
}
