/*
 * Tests account scheduling by starting the service with four accounts aimed at a closed port and
 * counting each account's "Checking account" log lines. An account must run again every
 * Schedule_secs seconds, only inside its work hours, and never when disabled.
 */
using System;
using System.Text.RegularExpressions;
using POPconService;
using Xunit;

namespace POPcon.Tests.MailFlow
{
	public class ScheduleTests
	{
		static cPOP3_IMAP_Properties Account(string name, int seconds)
		{
			// a closed port: each run ends at once
			return new cPOP3_IMAP_Properties { AccountID = name, Displayname = name, Server = "127.0.0.1", Port = 1, Schedule_secs = seconds };
		}

		[Fact]
		public void Enabled_accounts_run_every_Schedule_secs_inside_their_work_hours()
		{
			// Places Outside's window away from the current hour. At 9:00, off is 13 and the
			// window is 13–23. At 15:00, off is 1 and the window is 1–11.
			int off = DateTime.Now.Hour < 12 ? 13 : 1;
			cPOP3_IMAP_Properties outside = Account("Outside", 1);
			outside.Limit_to_workhours = true;
			outside.Workhour_start_hour = off;
			outside.Workhour_end_hour = off + 10;
			// A full-day window with a one-day interval gives exactly one run.
			cPOP3_IMAP_Properties inside = Account("Inside", 86400);
			inside.Limit_to_workhours = true;
			inside.Workhour_start_hour = 0;
			inside.Workhour_end_hour = 23;
			inside.Workhour_end_minutes = 59;
			cPOP3_IMAP_Properties disabled = Account("Disabled", 1);
			disabled.Is_enabled = false;
			POPconConfiguration config = new POPconConfiguration { POP3_IMAP_Hosts = new[] { Account("Often", 4), outside, inside, disabled } };
			using (ServiceRun service = new ServiceRun(config))
			{
				service.Start();
				// Often, due every 4 seconds, sets the pace. By its third run, Inside must still
				// have run just once.
				ServiceRun.WaitFor(() => Regex.Matches(service.Log, "Checking account Often\\.").Count >= 3, 60, "three runs");
				Assert.Single(Regex.Matches(service.Log, "Checking account Inside\\."));
				Assert.DoesNotContain("Checking account Outside.", service.Log);
				Assert.DoesNotContain("Checking account Disabled.", service.Log);
			}
		}
	}
}
