// Stand-in for the Chilkat .NET component (commercial, not served by any package registry).
// It has only the members POPcon calls and hands the real work to MailKit/MimeKit and System.Net.
//
// Email: one message as loaded from a file or fetched by POP3/IMAP. The original bytes are
// kept, so GetMime/GetMimeBinary give the message exactly as it came; the headers are read
// through MimeKit.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;

namespace Chilkat
{
    public class Email
    {
        static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

        byte[] raw = new byte[0];
        MimeMessage message;
        List<Header> headers = new List<Header>(); // all top-level headers, in file order

        public Email() { }

        internal Email(byte[] bytes, uint uid)
        {
            Parse(bytes);
            Uid = uid;
        }

        /// <summary>The IMAP UID the message was fetched with (0 otherwise).</summary>
        internal uint Uid { get; private set; }

        /// <summary>Loads an .eml file; false when it cannot be read.</summary>
        public bool LoadEml(string path)
        {
            try
            {
                Parse(File.ReadAllBytes(path));
                return true;
            }
            catch
            {
                return false;
            }
        }

        void Parse(byte[] bytes)
        {
            message = MimeMessage.Load(new MemoryStream(bytes, false));
            raw = bytes;
            // MimeKit keeps the Content-* headers with the body entity; put them back in place.
            IEnumerable<Header> all = message.Headers;
            if (message.Body != null)
                all = all.Concat(message.Body.Headers);
            headers = all.OrderBy(h => h.Offset ?? long.MaxValue).ToList();
        }

        /// <summary>The message as text: UTF-8 when the bytes are valid UTF-8, else Latin-1.</summary>
        public string GetMime()
        {
            try { return StrictUtf8.GetString(raw); }
            catch (DecoderFallbackException) { return Encoding.GetEncoding(28591).GetString(raw); }
        }

        public byte[] GetMimeBinary() { return (byte[])raw.Clone(); }

        public int Size { get { return raw.Length; } }

        public string Subject { get { return message?.Subject ?? ""; } }

        /// <summary>"Name &lt;addr&gt;" or "addr" of the first From mailbox.</summary>
        public string From
        {
            get
            {
                if (message == null)
                    return "";
                MailboxAddress box = message.From.Mailboxes.FirstOrDefault();
                return box != null ? Format(box) : GetHeaderField("From");
            }
        }

        public int NumTo { get { return To.Count; } }
        public string GetTo(int index) { return index >= 0 && index < To.Count ? Format(To[index]) : ""; }

        public int NumCC { get { return Cc.Count; } }
        public string GetCC(int index) { return index >= 0 && index < Cc.Count ? Format(Cc[index]) : ""; }

        List<MailboxAddress> To { get { return message == null ? new List<MailboxAddress>() : message.To.Mailboxes.ToList(); } }
        List<MailboxAddress> Cc { get { return message == null ? new List<MailboxAddress>() : message.Cc.Mailboxes.ToList(); } }

        static string Format(MailboxAddress box)
        {
            return string.IsNullOrEmpty(box.Name) ? box.Address : box.Name + " <" + box.Address + ">";
        }

        /// <summary>Decoded value of the first header of that name, "" when absent.</summary>
        public string GetHeaderField(string name)
        {
            Header header = headers.FirstOrDefault(h => string.Equals(h.Field, name, System.StringComparison.OrdinalIgnoreCase));
            return header?.Value ?? "";
        }

        public int NumHeaderFields { get { return headers.Count; } }

        public string GetHeaderFieldName(int index)
        {
            return index >= 0 && index < headers.Count ? headers[index].Field : "";
        }

        public string GetHeaderFieldValue(int index)
        {
            return index >= 0 && index < headers.Count ? headers[index].Value : "";
        }
    }
}
