// Stand-in for the Chilkat .NET component (commercial, not served by any package registry).
// It has only the members POPcon calls and hands the real work to MailKit/MimeKit and System.Net.
//
// SessionLog records a protocol dialogue the way the callers read SmtpSessionLog and
// Pop3SessionLog: the raw lines, one per client command and per server reply line, without
// any "C:"/"S:" prefix. Message content (SMTP DATA/BDAT, POP3 RETR/TOP) is left out and only
// its terminating "." line is kept, so text inside a message can never look like a reply.
// Secrets found by MailKit's detector (AUTH data) are replaced by '*'.
using System;
using System.Text;
using MailKit;

namespace Chilkat
{
    internal sealed class SessionLog : IProtocolLogger
    {
        const ulong EndOfData = 0x0D0A2E0D0AUL; // "\r\n.\r\n"
        const ulong StartOfData = 0x0D0AUL;     // data starts as if after "\r\n"

        readonly StringBuilder log = new StringBuilder();
        readonly bool keepLog;
        bool sentData, pendingRetr, clientData, serverData;
        ulong clientTail, serverTail;
        long bdatLeft;

        public SessionLog(bool keepLog) { this.keepLog = keepLog; }

        public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }

        /// <summary>The last non-empty line the server sent (IMAP LastResponse).</summary>
        public string LastServerLine { get; private set; } = "";

        /// <summary>How many server lines came so far (to tell whether a call got a reply).</summary>
        public long ServerLines { get; private set; }

        public string Text { get { lock (log) return log.ToString(); } }

        public void Clear() { lock (log) log.Clear(); }

        public int Length { get { lock (log) return log.Length; } }

        /// <summary>Drops what was logged after length (the stand-in's own NOOP probe).</summary>
        public void Truncate(int length) { lock (log) if (length < log.Length) log.Length = length; }

        public void LogConnect(Uri uri) { }

        public void LogClient(byte[] buffer, int offset, int count)
        {
            byte[] data = new byte[count];
            Buffer.BlockCopy(buffer, offset, data, 0, count);
            var secrets = AuthenticationSecretDetector?.DetectSecrets(buffer, offset, count);
            if (secrets != null)
            {
                foreach (var s in secrets)
                    for (int k = s.StartIndex - offset; k < s.StartIndex - offset + s.Length && k < count; k++)
                        if (k >= 0) data[k] = (byte)'*';
            }

            int i = 0;
            while (i < count)
            {
                if (bdatLeft > 0)
                {
                    int n = (int)Math.Min(bdatLeft, count - i);
                    bdatLeft -= n;
                    i += n;
                    continue;
                }
                if (clientData)
                {
                    clientTail = ((clientTail << 8) | data[i++]) & 0xFFFFFFFFFFUL;
                    if (clientTail == EndOfData)
                    {
                        clientData = false;
                        Append(".\r\n");
                    }
                    continue;
                }
                string line = NextLine(data, ref i, count);
                Append(line);
                string cmd = line.Trim().ToUpperInvariant();
                if (cmd == "DATA")
                    sentData = true;
                else if (cmd.StartsWith("RETR ") || cmd.StartsWith("TOP "))
                    pendingRetr = true;
                else if (cmd.StartsWith("BDAT "))
                {
                    string[] parts = cmd.Split(' ');
                    long size;
                    if (parts.Length > 1 && long.TryParse(parts[1], out size))
                        bdatLeft = size;
                }
            }
        }

        public void LogServer(byte[] buffer, int offset, int count)
        {
            int i = offset, end = offset + count;
            while (i < end)
            {
                if (serverData)
                {
                    serverTail = ((serverTail << 8) | buffer[i++]) & 0xFFFFFFFFFFUL;
                    if (serverTail == EndOfData)
                    {
                        serverData = false;
                        Append(".\r\n");
                    }
                    continue;
                }
                string line = NextLine(buffer, ref i, end);
                Append(line);
                string trimmed = line.Trim();
                if (trimmed.Length > 0)
                {
                    LastServerLine = trimmed;
                    ServerLines++;
                }
                if (pendingRetr)
                {
                    pendingRetr = false;
                    if (line.StartsWith("+OK"))
                    {
                        serverData = true;
                        serverTail = StartOfData;
                    }
                }
                if (sentData && line.StartsWith("354"))
                {
                    sentData = false;
                    clientData = true;
                    clientTail = StartOfData;
                }
            }
        }

        static string NextLine(byte[] data, ref int i, int end)
        {
            int nl = Array.IndexOf(data, (byte)'\n', i, end - i);
            int stop = nl < 0 ? end : nl + 1;
            string line = Encoding.UTF8.GetString(data, i, stop - i);
            i = stop;
            return line;
        }

        void Append(string text)
        {
            if (keepLog)
                lock (log) log.Append(text);
        }

        public void Dispose() { }
    }
}
