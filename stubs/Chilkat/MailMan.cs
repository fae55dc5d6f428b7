// Stand-in for the Chilkat .NET component (commercial, not served by any package registry).
// It has only the members POPcon calls and hands the real work to MailKit/MimeKit and System.Net.
//
// MailMan: an SMTP client (MailKit SmtpClient) and a POP3 client (MailKit Pop3Client), kept
// apart inside the one object as the service uses one MailMan for each job.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Authentication;
using MailKit;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace Chilkat
{
    public class MailMan
    {
        // ---- common ----
        public bool UnlockComponent(string unlockCode) { return true; } // no licence in the stand-in
        public int ReadTimeout { get; set; } = 30;     // seconds
        public int ConnectTimeout { get; set; } = 30;  // seconds
        public string LastErrorText { get; private set; } = "";

        // ---- SMTP ----
        public string SmtpHost { get; set; } = "";
        public int SmtpPort { get; set; } = 25;
        public bool StartTLS { get; set; }
        public bool StartTLSifPossible { get; set; }
        public string HeloHostname { get; set; } = "";
        public string ClientIpAddress { get; set; } = "";

        readonly SessionLog smtpLog = new SessionLog(true);
        RawSmtpClient smtp;

        public string SmtpSessionLog { get { return smtpLog.Text; } }
        public void ClearSmtpSessionLog() { smtpLog.Clear(); }

        /// <summary>
        /// One SMTP transaction: MAIL FROM from, RCPT TO to, DATA the bytes as they are. The
        /// connection is opened on first use and kept for the next call.
        /// </summary>
        public bool SendMimeBytes(string from, string to, byte[] mimeBytes)
        {
            LastErrorText = "";
            try
            {
                if (smtp != null && smtp.IsConnected)
                {
                    // Is the kept connection still there? A failed probe is not part of this
                    // attempt's dialogue, so it is taken out of the log again.
                    int logged = smtpLog.Length;
                    try { smtp.NoOp(); }
                    catch
                    {
                        DropSmtp();
                        smtpLog.Truncate(logged);
                    }
                }
                if (smtp == null || !smtp.IsConnected)
                    ConnectSmtp();

                // MailKit has no public way to send a byte stream, so the bytes are parsed and
                // handed on unchanged (see RawSmtpClient).
                MimeMessage message = MimeMessage.Load(new MemoryStream(mimeBytes, false));
                smtp.Send(FormatOptions.Default, message, new MailboxAddress("", from ?? ""),
                    new[] { new MailboxAddress("", to ?? "") });
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                if (smtp != null && smtp.IsConnected && !(ex is SmtpCommandException))
                    DropSmtp();
                return false;
            }
        }

        /// <summary>Connects to the SMTP server (greeting, EHLO, STARTTLS as set); the connection is kept.</summary>
        public bool VerifySmtpConnection()
        {
            LastErrorText = "";
            try
            {
                if (smtp == null || !smtp.IsConnected)
                    ConnectSmtp();
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return false;
            }
        }

        public bool CloseSmtpConnection()
        {
            try
            {
                if (smtp != null && smtp.IsConnected)
                    smtp.Disconnect(true);
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return false;
            }
            finally
            {
                smtp?.Dispose();
                smtp = null;
            }
        }

        void ConnectSmtp()
        {
            smtp?.Dispose();
            smtp = new RawSmtpClient(smtpLog);
            Prepare(smtp, ReadTimeout);
            if (!string.IsNullOrEmpty(HeloHostname))
                smtp.LocalDomain = HeloHostname;
            if (!string.IsNullOrEmpty(ClientIpAddress))
                smtp.LocalEndPoint = new IPEndPoint(IPAddress.Parse(ClientIpAddress), 0);
            SecureSocketOptions tls = StartTLS ? SecureSocketOptions.StartTls
                : StartTLSifPossible ? SecureSocketOptions.StartTlsWhenAvailable
                : SecureSocketOptions.None;
            smtp.Connect(SmtpHost, SmtpPort, tls);
        }

        void DropSmtp()
        {
            try { smtp.Disconnect(false); } catch { }
            smtp.Dispose();
            smtp = null;
        }

        // ---- POP3 ----
        public string MailHost { get; set; } = "";
        public int MailPort { get; set; } = 110;
        public string PopUsername { get; set; } = "";
        public string PopPassword { get; set; } = "";
        public bool PopSsl { get; set; }
        public bool Pop3Stls { get; set; }
        public string OAuth2AccessToken { get; set; } = "";
        public bool ImmediateDelete { get; set; } = true;

        readonly SessionLog popLog = new SessionLog(true);
        Pop3Client pop;
        Dictionary<string, int> uidIndex; // uid -> message index, taken once per session

        public string Pop3SessionLog { get { return popLog.Text; } }

        public string TlsVersion { get { return TlsName(pop); } }

        public bool Pop3BeginSession()
        {
            LastErrorText = "";
            try
            {
                if (pop != null && pop.IsConnected)
                    pop.Disconnect(true);
                pop = pop ?? new Pop3Client(popLog);
                uidIndex = null;
                Prepare(pop, ConnectTimeout);
                SecureSocketOptions tls = PopSsl ? SecureSocketOptions.SslOnConnect
                    : Pop3Stls ? SecureSocketOptions.StartTls
                    : SecureSocketOptions.None;
                pop.Connect(MailHost, MailPort, tls);
                Prepare(pop, ReadTimeout);
                if (!string.IsNullOrEmpty(OAuth2AccessToken))
                    pop.Authenticate(new SaslMechanismOAuth2(PopUsername, OAuth2AccessToken));
                else
                {
                    // One login attempt: USER/PASS when offered (else MailKit's SASL choice),
                    // not MailKit's round of PLAIN, LOGIN and USER after each refusal.
                    if ((pop.Capabilities & Pop3Capabilities.User) != 0)
                        pop.AuthenticationMechanisms.Clear();
                    pop.Authenticate(PopUsername, PopPassword ?? "");
                }
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                try { if (pop.IsConnected) pop.Disconnect(false); } catch { }
                return false;
            }
        }

        public StringArray GetUidls()
        {
            if (!EnsurePop())
                return null;
            try
            {
                IList<string> uids = pop.GetMessageUids();
                if (uidIndex == null)
                    uidIndex = MakeIndex(uids);
                StringArray result = new StringArray();
                foreach (string uid in uids)
                    result.Append(uid);
                return result;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return null;
            }
        }

        public Email FetchEmail(string uidl)
        {
            try
            {
                int index = IndexOf(uidl);
                if (index < 0)
                    return null;
                using (Stream stream = pop.GetStream(index))
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return new Email(ms.ToArray(), 0);
                }
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Sends DELE. With ImmediateDelete the session is ended with QUIT at once so the deletion
        /// takes effect (the next call opens a new session); otherwise it takes effect at the QUIT
        /// of Pop3EndSession.
        /// </summary>
        public bool DeleteByUidl(string uidl)
        {
            try
            {
                int index = IndexOf(uidl);
                if (index < 0)
                    return false;
                pop.DeleteMessage(index);
                if (ImmediateDelete)
                    Pop3EndSession();
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return false;
            }
        }

        public bool Pop3EndSession()
        {
            uidIndex = null;
            try
            {
                if (pop != null && pop.IsConnected)
                    pop.Disconnect(true); // QUIT commits the DELEs
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return false;
            }
        }

        bool EnsurePop()
        {
            if (pop != null && pop.IsConnected && pop.IsAuthenticated)
                return true;
            return Pop3BeginSession();
        }

        int IndexOf(string uidl)
        {
            LastErrorText = "";
            if (!EnsurePop())
                return -1;
            if (uidIndex == null)
                uidIndex = MakeIndex(pop.GetMessageUids());
            int index;
            if (uidl != null && uidIndex.TryGetValue(uidl, out index))
                return index;
            LastErrorText = "No message with UIDL " + uidl + " on the server.";
            return -1;
        }

        static Dictionary<string, int> MakeIndex(IList<string> uids)
        {
            Dictionary<string, int> map = new Dictionary<string, int>();
            for (int i = 0; i < uids.Count; i++)
                map[uids[i]] = i;
            return map;
        }

        // ---- shared helpers ----
        internal static void Prepare(MailService client, int seconds)
        {
            client.Timeout = seconds > 0 ? seconds * 1000 : 120000;
            client.ServerCertificateValidationCallback = (s, c, h, e) => true; // test servers are self-signed
            client.CheckCertificateRevocation = false;
        }

        internal static string TlsName(MailService client)
        {
            if (client == null || !client.IsConnected || !client.IsSecure)
                return "";
            switch (client.SslProtocol)
            {
                case SslProtocols.Ssl3: return "SSL 3.0";
                case SslProtocols.Tls: return "TLS 1.0";
                case SslProtocols.Tls11: return "TLS 1.1";
                case SslProtocols.Tls12: return "TLS 1.2";
                case (SslProtocols)12288: return "TLS 1.3";
                default: return client.SslProtocol.ToString();
            }
        }

        /// <summary>
        /// SmtpClient that sends a parsed message as it was parsed: MimeKit writes an unchanged
        /// parsed message back byte for byte (line ends as CRLF), and this override skips the
        /// re-encoding MailKit would do and the headers (Bcc, Content-Length) it would hide.
        /// </summary>
        sealed class RawSmtpClient : SmtpClient
        {
            public RawSmtpClient(IProtocolLogger logger) : base(logger) { }

            protected override void Prepare(FormatOptions options, MimeMessage message, EncodingConstraint constraint, int maxLineLength)
            {
                options.HiddenHeaders.Clear();
            }
        }
    }
}
