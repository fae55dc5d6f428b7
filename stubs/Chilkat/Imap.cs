// Stand-in for the Chilkat .NET component (commercial, not served by any package registry).
// It has only the members POPcon calls and hands the real work to MailKit/MimeKit and System.Net.
//
// Imap: MailKit's ImapClient on one selected mailbox. LastResponse is the server's last reply
// line; after a failure that the server did not answer, the error text.
using System;
using System.Collections.Generic;
using System.IO;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;

namespace Chilkat
{
    public class Imap
    {
        readonly SessionLog log = new SessionLog(false);
        ImapClient client;
        IMailFolder folder;

        public bool UnlockComponent(string unlockCode) { return true; } // no licence in the stand-in
        public bool Ssl { get; set; }
        public int Port { get; set; } = 143;
        public int ReadTimeout { get; set; } = 30; // seconds
        /// <summary>True: fetching leaves \Seen alone; false: a fetch marks the message \Seen.</summary>
        public bool PeekMode { get; set; }
        /// <summary>"XOAUTH2": the password given to Login is an OAuth2 access token.</summary>
        public string AuthMethod { get; set; } = "";
        public string LastResponse { get; private set; } = "";
        public bool LastMethodSuccess { get; private set; }
        public string TlsVersion { get { return MailMan.TlsName(client); } }

        public bool Connect(string host)
        {
            return Run(() =>
            {
                if (client != null && client.IsConnected)
                    client.Disconnect(true);
                client = client ?? new ImapClient(log);
                folder = null;
                MailMan.Prepare(client, ReadTimeout);
                client.Connect(host, Port, Ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
                return true;
            });
        }

        public bool Login(string user, string password)
        {
            return Run(() =>
            {
                if (string.Equals(AuthMethod, "XOAUTH2", StringComparison.OrdinalIgnoreCase))
                    client.Authenticate(new SaslMechanismOAuth2(user, password));
                else
                {
                    // One attempt: the LOGIN command unless the server disabled it (else
                    // MailKit's SASL choice), not MailKit's round of PLAIN, LOGIN and LOGIN.
                    if ((client.Capabilities & ImapCapabilities.LoginDisabled) == 0)
                        client.AuthenticationMechanisms.Clear();
                    client.Authenticate(user, password);
                }
                return true;
            });
        }

        /// <summary>Opens the mailbox read-write.</summary>
        public bool SelectMailbox(string mailbox)
        {
            return Run(() =>
            {
                IMailFolder f = string.Equals(mailbox, "INBOX", StringComparison.OrdinalIgnoreCase)
                    ? client.Inbox : client.GetFolder(mailbox);
                f.Open(FolderAccess.ReadWrite);
                folder = f;
                return true;
            });
        }

        /// <summary>Searches with raw IMAP criteria such as "ALL"; UIDs when bUid, else sequence numbers.</summary>
        public MessageSet Search(string criteria, bool bUid)
        {
            return Run(() =>
            {
                IList<UniqueId> uids = ((ImapFolder)Selected).Search(criteria).UniqueIds;
                List<uint> ids = new List<uint>();
                if (bUid)
                {
                    foreach (UniqueId uid in uids)
                        ids.Add(uid.Id);
                }
                else if (uids.Count > 0)
                {
                    foreach (IMessageSummary summary in folder.Fetch(uids, new FetchRequest(MessageSummaryItems.UniqueId)))
                        ids.Add((uint)summary.Index + 1);
                    ids.Sort();
                }
                return new MessageSet(ids);
            });
        }

        /// <summary>Fetches the whole message (BODY.PEEK[]); without PeekMode it is then flagged \Seen.</summary>
        public Email FetchSingle(uint id, bool bUid)
        {
            return Run(() =>
            {
                UniqueId uid = bUid ? new UniqueId(id)
                    : Selected.Fetch(new[] { (int)id - 1 }, new FetchRequest(MessageSummaryItems.UniqueId))[0].UniqueId;
                byte[] bytes;
                using (Stream stream = Selected.GetStream(uid))
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    bytes = ms.ToArray();
                }
                if (!PeekMode)
                    folder.AddFlags(uid, MessageFlags.Seen, true);
                return new Email(bytes, uid.Id);
            });
        }

        /// <summary>"Deleted", "Seen", "Flagged", "Answered", "Draft" or a keyword; 1 sets, 0 clears.</summary>
        public bool SetMailFlag(Email email, string flagName, int value)
        {
            return Run(() =>
            {
                if (email == null || email.Uid == 0)
                    throw new ArgumentException("The email was not fetched by UID from this mailbox.");
                string name = (flagName ?? "").TrimStart('\\');
                MessageFlags flag;
                HashSet<string> keywords = new HashSet<string>();
                if (!Enum.TryParse(name, true, out flag) || flag == MessageFlags.None || flag == MessageFlags.UserDefined)
                {
                    flag = MessageFlags.None;
                    keywords.Add(name);
                }
                UniqueId uid = new UniqueId(email.Uid);
                if (value != 0)
                    Selected.AddFlags(uid, flag, keywords, true);
                else
                    Selected.RemoveFlags(uid, flag, keywords, true);
                return true;
            });
        }

        /// <summary>CLOSE: removes the \Deleted messages and leaves the mailbox.</summary>
        public bool ExpungeAndClose()
        {
            return Run(() =>
            {
                Selected.Close(true);
                folder = null;
                return true;
            });
        }

        public bool Disconnect()
        {
            return Run(() =>
            {
                folder = null;
                if (client != null && client.IsConnected)
                    client.Disconnect(true);
                return true;
            });
        }

        IMailFolder Selected
        {
            get
            {
                if (folder == null || !folder.IsOpen)
                    throw new InvalidOperationException("No mailbox is selected.");
                return folder;
            }
        }

        T Run<T>(Func<T> action)
        {
            long before = log.ServerLines;
            try
            {
                T result = action();
                LastResponse = log.LastServerLine;
                LastMethodSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                // A refusal by the server (NO/BAD, failed login) is told by its own reply line.
                bool refused = ex is ImapCommandException || ex is AuthenticationException;
                LastResponse = refused && log.ServerLines > before ? log.LastServerLine : ex.Message;
                LastMethodSuccess = false;
                return default(T);
            }
        }
    }
}
