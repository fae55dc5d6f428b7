/*
 * Runs a small SMTP server for tests. A background thread accepts connections on a loopback port
 * the system chooses and serves each one on its own thread, stepping through the command sequence
 * and adding accepted messages to Received under a lock. Tests set the reply fields before the
 * client sends the matching command, then query results with To.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace POPcon.Tests
{
	/// <summary>
	/// Plays the Exchange server: an SMTP server on 127.0.0.1 that records every message it
	/// accepts and answers chosen replies: RcptReplies for a recipient ("drop" closes the
	/// connection instead), MailFromReply for every sender, DataReply after the data.
	/// </summary>
	public class SmtpStandIn : IDisposable
	{
		/// <summary>
		/// One accepted message: its sender, the last recipient accepted for it, and its data with
		/// dot-stuffing removed.
		/// </summary>
		public class Message { public string From, To, Data; }

		public readonly List<Message> Received = new List<Message>();
		/// <summary>
		/// Keys match without regard to case, so a recipient's reply applies however the client
		/// writes the address.
		/// </summary>
		public readonly Dictionary<string, string> RcptReplies = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string MailFromReply = "250 OK";
		public string DataReply = "250 queued";
		public readonly int Port;
		readonly TcpListener listener;

		public SmtpStandIn()
		{
			// Port 0 lets the system choose, and Port is read back after Start.
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public List<Message> To(string recipient)
		{
			// FindAll builds a new list under the lock, so callers can iterate it while serving
			// threads keep adding.
			lock (Received) return Received.FindAll(m => string.Equals(m.To, recipient, StringComparison.OrdinalIgnoreCase));
		}

		void Accept()
		{
			try
			{
				while (true)
				{
					// Dispose stops the listener, which makes AcceptTcpClient throw a
					// SocketException and ends this loop quietly.
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
			using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
			{
				writer.WriteLine("220 exchange.test ESMTP stand-in");
				// from and to last for the whole session. to only takes an address when the RCPT
				// reply starts with 250, so a message with one accepted and one refused recipient
				// records the accepted one.
				string from = "", to = null, line;
				while ((line = reader.ReadLine()) != null)
				{
					string command = line.ToUpperInvariant();
					if (command.StartsWith("EHLO") || command.StartsWith("HELO")) writer.WriteLine("250 exchange.test");
					else if (command.StartsWith("MAIL FROM:"))
					{
						from = Address(line);
						writer.WriteLine(MailFromReply);
					}
					else if (command.StartsWith("RCPT TO:"))
					{
						string reply;
						if (!RcptReplies.TryGetValue(Address(line), out reply)) reply = "250 OK";
						// "drop" returns before any reply, and disposing the client closes the
						// connection mid-transaction.
						if (reply == "drop") return;
						if (reply.StartsWith("250")) to = Address(line);
						writer.WriteLine(reply);
					}
					else if (command == "DATA")
					{
						writer.WriteLine("354 go ahead");
						StringBuilder data = new StringBuilder();
						while ((line = reader.ReadLine()) != null && line != ".") data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
						// The message is stored only when DataReply accepts it, so a 4xx or 5xx
						// reply leaves Received unchanged.
						if (DataReply.StartsWith("250")) lock (Received) Received.Add(new Message { From = from, To = to, Data = data.ToString() });
						writer.WriteLine(DataReply);
					}
					else if (command == "QUIT")
					{
						writer.WriteLine("221 bye");
						return;
					}
					else
					{
						// RSET forgets the recipient but keeps the sender. Every other command
						// gets 250.
						if (command == "RSET") to = null;
						writer.WriteLine("250 OK");
					}
				}
			}
		}

		static string Address(string line)
		{
			int start = line.IndexOf('<'), end = line.IndexOf('>');
			// An address in angle brackets wins. Without brackets it is the trimmed text after the
			// colon, so "MAIL FROM: a@b" gives "a@b".
			return start >= 0 && end > start ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
