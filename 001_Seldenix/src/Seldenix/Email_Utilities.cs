using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Seldenix
{
	/// <summary>
	/// Helpers for mail addresses, headers and server dialogues.
	/// </summary>
	public class Email_Utilities
	{
		const string AddressPattern = @"[A-Za-z0-9!#$%&'*+/=?^_`{|}~.\-]+@[A-Za-z0-9.\-]+";

		// OAuth2 client credentials come from the appSettings of the program's .config; no
		// credential is built in, so they are empty unless a setting gives them.
		public static string GoogleClientID { get { return Setting("GoogleClientID"); } }
		public static string GoogleClientSecret { get { return Setting("GoogleClientSecret"); } }
		public static string MicrosoftClientID { get { return Setting("MicrosoftClientID"); } }
		public static string MicrosoftClientSecret { get { return Setting("MicrosoftClientSecret"); } }

		internal static string Setting(string name)
		{
			return ConfigurationManager.AppSettings[name] ?? "";
		}

		/// <summary>e.g. "Mon, 14 Dec 2026 05:37:23 +0100"</summary>
		public static string GetRFC822Date(DateTime date)
		{
			TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(date);
			return date.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture)
				+ (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Splits a recipient list such as "a@x.com \ b@y.com \ " (QueuedEmail's form) or
		/// "a@x.com,b@y.com" into single addresses; empty pieces are left out.
		/// </summary>
		public static List<string> Parse_Mailaddresses_to_List(string addresses)
		{
			List<string> list = new List<string>();
			foreach (string piece in (addresses ?? "").Split('\\', ',', ';'))
			{
				string address = ExtractAddressfromEmailString(piece);
				if (address != "") list.Add(address);
			}
			return list;
		}

		/// <summary>"1.2.3.4" gives "4.3.2.1", the form DNS blocklists are asked in.</summary>
		public static string Reverse_IP(string ip)
		{
			string[] parts = ip.Split('.');
			Array.Reverse(parts);
			return string.Join(".", parts);
		}

		/// <summary>"Name &lt;a@b.com&gt;" gives "a@b.com"; text without brackets is returned trimmed.</summary>
		public static string ExtractAddressfromEmailString(string text)
		{
			text = (text ?? "").Trim();
			int start = text.LastIndexOf('<');
			int end = text.LastIndexOf('>');
			if (start >= 0 && end > start) return text.Substring(start + 1, end - start - 1).Trim();
			Match m = Regex.Match(text, AddressPattern);
			return m.Success ? m.Value : text;
		}

		/// <summary>Every address in a header value, joined by ", ".</summary>
		public static string ExtractMultipleAddressesfromEmailString(string text)
		{
			List<string> found = new List<string>();
			foreach (Match m in Regex.Matches(text ?? "", AddressPattern)) found.Add(m.Value);
			return string.Join(", ", found);
		}

		public static string ExtractDomain(string address)
		{
			int at = address.LastIndexOf('@');
			return at < 0 ? "" : address.Substring(at + 1);
		}

		/// <summary>The IPv4 addresses in a header value, in order.</summary>
		public static List<string> Parse_IPs(string text)
		{
			List<string> ips = new List<string>();
			foreach (Match m in Regex.Matches(text ?? "", @"(?<![\d.])(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})(?![\d.])"))
			{
				bool valid = true;
				for (int i = 1; i <= 4; i++) valid &= int.Parse(m.Groups[i].Value) <= 255;
				if (valid) ips.Add(m.Value);
			}
			return ips;
		}

		/// <summary>The address of a Received header's "for" clause, "" when it has none.</summary>
		public static string parse_received_for(string received)
		{
			Match m = Regex.Match(received ?? "", @"\bfor\s+<?(" + AddressPattern + ")>?", RegexOptions.IgnoreCase);
			return m.Success ? m.Groups[1].Value : "";
		}

		/// <summary>
		/// The server's answer in a POP3 dialogue: its last "-ERR" line, else its last line.
		/// </summary>
		public static string Chilkat_extract_Serverresponse_from_POP3_Sessionlog(string sessionlog)
		{
			string last = "";
			foreach (string line in (sessionlog ?? "").Split('\n'))
			{
				string l = line.Trim();
				if (l.StartsWith("-ERR", StringComparison.Ordinal)) return l;
				if (l != "") last = l;
			}
			return last;
		}
	}
}
