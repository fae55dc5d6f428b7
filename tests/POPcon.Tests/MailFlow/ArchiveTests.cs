/*
 * Changes the archive mode over WCF four times. For each mode, it checks that the picked-up
 * message is still delivered and that its archive copy lands in the root, month, day or "manual"
 * folder of the archive.
 */
using System;
using System.IO;
using System.Linq;
using POPconService;
using Xunit;

namespace POPcon.Tests.MailFlow
{
	public class ArchiveTests
	{
		[Fact]
		public void Each_archive_mode_puts_its_copy_in_its_folder()
		{
			using (SmtpStandIn smtp = new SmtpStandIn())
			using (ServiceRun service = new ServiceRun(new POPconConfiguration { SMTP_Server = "127.0.0.1", SMTP_Port = smtp.Port }))
			{
				service.Start();
				IWCFServiceP client = ServiceRun.Client();
				string month = DateTime.Now.ToString("yyyy-MM"), day = DateTime.Now.ToString("yyyy-MM-dd");
				foreach (var mode in new[] { Tuple.Create(1, ""), Tuple.Create(2, month), Tuple.Create(3, day), Tuple.Create(4, "manual") })
				{
					POPconConfiguration config = client.LoadConfig();
					config.ArchiveMode = mode.Item1;
					config.ArchiveFolder = service["archive"];
					client.SaveConfig(config);
					// Each save causes one settings reload, so the nth mode is active once
					// internals.log shows n reload lines.
					ServiceRun.WaitFor(() => service.Text("internals.log").Split('\n').Count(l => l.Contains("re-read settings")) == mode.Item1, 30, "the reload");
					service.Pickup(Servers.Eml("x@corp.test", "archive mode " + mode.Item1));
					ServiceRun.WaitFor(() => service.Files(Path.Combine("archive", mode.Item2)).Any(f => File.ReadAllText(f).Contains("archive mode " + mode.Item1)), 60, "the copy of mode " + mode.Item1);
				}
				// Archiving only adds copies: all four messages still reached the SMTP server.
				Assert.Equal(4, smtp.To("x@corp.test").Count);
			}
		}
	}
}
