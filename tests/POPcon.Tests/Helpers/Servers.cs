using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace POPcon.Tests
{
	/// <summary>
	/// The real servers of the mail-flow tests, started once per test run by the scripts in
	/// tests/servers: dovecot (POP3 47310, IMAP 47311, users user1..user8, password "secret") and
	/// slapd (ldap://127.0.0.1:47389/dc=corp,dc=test).
	/// </summary>
	public static class Servers
	{
		static readonly string Scripts = Path.GetFullPath(Path.Combine(ServiceRun.TestDir, "../../../../servers"));
		static readonly string Maildirs = (Environment.GetEnvironmentVariable("POPCON_TEST_SERVERS") ?? "/tmp/popcon-test-servers") + "/dovecot/mail/";
		static bool dovecot, slapd;
		public const string Directory_Path = "LDAP://127.0.0.1:47389/dc=corp,dc=test";

		static void Run(string script)
		{
			Process p = Process.Start(new ProcessStartInfo("bash", Path.Combine(Scripts, script)) { UseShellExecute = false });
			p.WaitForExit();
			Assert.True(p.ExitCode == 0, script + " failed");
		}

		public static void Slapd()
		{
			if (!slapd) Run("slapd.sh");
			slapd = true;
		}

		/// <summary>Starts dovecot if needed and empties the user's mailbox.</summary>
		public static void Mailbox(string user)
		{
			if (!dovecot) Run("dovecot.sh");
			dovecot = true;
			foreach (string folder in new[] { "new", "cur" })
				foreach (string file in Directory.GetFiles(Maildirs + user + "/" + folder)) File.Delete(file);
		}

		public static void Put(string user, string eml)
		{
			File.WriteAllText(Maildirs + user + "/new/" + Guid.NewGuid().ToString("N") + ".eml", eml);
		}

		/// <summary>The messages in the mailbox: file names, with the flags dovecot gave them.</summary>
		public static string[] Messages(string user)
		{
			return new[] { "new", "cur" }.SelectMany(f => Directory.GetFiles(Maildirs + user + "/" + f)).Select(Path.GetFileName).ToArray();
		}

		public static string Eml(string to, string subject, string from = "sender@example.org", string body = "hello")
		{
			return "From: " + from + "\r\nTo: " + to + "\r\nSubject: " + subject + "\r\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@example.org>\r\n\r\n" + body + "\r\n";
		}
	}
}
