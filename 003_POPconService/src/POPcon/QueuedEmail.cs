/*
 * Holds one downloaded message that waits in the queue as a file on disk, together with a ".meta"
 * side file of "key:value" lines for header overrides and routing data. Read_Details_from_Headers
 * fills sender, subject, message ID, header IPs and recipients from a parsed Email, then narrows
 * the recipients to accepted domains or replaces them with an address stored in the side file. The
 * move and copy methods take the message file and its side file together into badmail, retry,
 * toolarge or an archive folder, and use get_unique_message_filename to avoid name clashes.
 * Metadata is reread from disk before each read or write, so the side file decides the current
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Chilkat;
using POPconService;

namespace POPcon
{
    public class QueuedEmail
    {
        /// <summary>
        /// Full path of the message file. It becomes "" after a successful Move_to_Badmail or
        /// Move_to_Retry, and Delete_File then does nothing.
        /// </summary>
        public string filename;
        public string sender;
        /// <summary>
        /// Addresses joined by a backslash between spaces. Backslashes inside addresses are turned
        /// into "/" when this is built, so they cannot be taken for separators.
        /// </summary>
        public String recipients;
        /// <summary>
        /// Recipients as collected from the headers, before accepted-domain filtering or the
        /// side-file override. The eTOcontains rule condition searches this value.
        /// </summary>
        public String original_recipients;
        public String Message_ID;
        public String Subject;
        public int retry_counter;
        public DateTime next_retry;
        /// <summary>
        /// The account the message came from. When it is null, Read_Details_from_Headers merges the
        /// accepted domains of all accounts passed to it.
        /// </summary>
        public cPOP3_IMAP_Properties account;
        public bool done;
        public bool done_Spamcheck;
        public bool Is_Spam;

        public List<string> IPs_from_Headers;
        public bool is_warning_or_error_mail;

        public bool has_been_archived;

        /// <summary>
        /// Keys are compared case-insensitively, so "subject" and "Subject" are the same entry.
        /// </summary>
        private Dictionary<string, string> metadata;

        public QueuedEmail()
        {
            filename = "";
            sender = "";
            recipients = "";
            original_recipients = "";
            retry_counter = 0;
            // Set to the current time, so a new item is due at once.
            next_retry = DateTime.Now;
            account = null;
            Message_ID = "";
            Subject = "";
            done = false;
            done_Spamcheck = false;
            Is_Spam = false;
            IPs_from_Headers = new List<string>();
            is_warning_or_error_mail = false;
            has_been_archived = false;
            metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Makes an independent queue entry by duplicating the message file under a random name in
        /// the same folder. Moving or deleting either copy leaves the other in place. Retry state
        /// and processing flags start fresh, while account is the same reference.
        /// </summary>
        public QueuedEmail(QueuedEmail copyfrom)
        {
            FileInfo fi = new FileInfo(copyfrom.filename);
            filename = fi.DirectoryName + "\\" + Path.GetRandomFileName();
            File.Copy(copyfrom.filename, filename);

            sender = copyfrom.sender;
            recipients = copyfrom.recipients;
            original_recipients = copyfrom.original_recipients;
            retry_counter = 0;
            next_retry = DateTime.Now;
            account = copyfrom.account;
            Message_ID = copyfrom.Message_ID;
            Subject = copyfrom.Subject;
            done = false;
            done_Spamcheck = false;
            Is_Spam = false;
            IPs_from_Headers = new List<string>();
            IPs_from_Headers.AddRange(copyfrom.IPs_from_Headers);
            is_warning_or_error_mail = copyfrom.is_warning_or_error_mail;
            has_been_archived = copyfrom.has_been_archived;
            metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The side file has to be copied after filename is set at the top, because
            // Load_Metadata reads from the path built from the new filename.
            if (File.Exists(copyfrom.filename + ".meta"))
            {
                File.Copy(copyfrom.filename + ".meta", filename + ".meta");
                Load_Metadata();
            }
        }

        private string MetadataFilename
        {
            get { return filename + ".meta"; }
        }

        /// <summary>
        /// Merges the side file into the dictionary: keys in the file overwrite, and keys not in
        /// the file stay. Each line is split at its first colon, so "Subject: Re: hi" gives key
        /// "Subject" and value "Re: hi". Lines with no colon, or starting with one, are skipped,
        /// and surrounding spaces are trimmed.
        /// </summary>
        private void Load_Metadata()
        {
            if (metadata == null)
            {
                metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
            if (!File.Exists(MetadataFilename))
            {
                return;
            }
            string[] lines = File.ReadAllLines(MetadataFilename);
            foreach (string line in lines)
            {
                int idx = line.IndexOf(':');
                if (idx > 0)
                {
                    string key = line.Substring(0, idx).Trim();
                    string value = line.Substring(idx + 1).Trim();
                    metadata[key] = value;
                }
            }
        }

        /// <summary>
        /// Rewrites the whole side file, one "key:value" line per entry. It is created if it does
        /// not exist yet.
        /// </summary>
        private void Save_Metadata()
        {
            if (metadata == null)
            {
                return;
            }
            using (StreamWriter sw = new StreamWriter(MetadataFilename))
            {
                foreach (KeyValuePair<string, string> kvp in metadata)
                {
                    sw.WriteLine(kvp.Key + ":" + kvp.Value);
                }
            }
        }

        /// <summary>
        /// Returns "" for a key that is not present.
        /// </summary>
        public string Get_Metadata(string key)
        {
            Load_Metadata();
            string value;
            if (metadata.TryGetValue(key, out value))
            {
                return value;
            }
            return "";
        }

        public void Set_Metadata(string key, string value)
        {
            // Reloads first so entries already on disk for this file are kept when the whole
            // dictionary is written back.
            Load_Metadata();
            metadata[key] = value;
            Save_Metadata();
        }

        /// <summary>
        /// Errors are logged, not thrown. If deleting the message file throws, the side file is
        /// left in place.
        /// </summary>
        public void Delete_File()
        {
            try
            {
                if (filename != "")
                {
                    File.Delete(filename);
                    if (File.Exists(MetadataFilename))
                    {
                        File.Delete(MetadataFilename);
                    }
                }
            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog("Exception while deleting file " + filename + ": " + ex.ToString());
            }
        }

        public string Move_to_Badmail()
        {
            // Set before the move, so the message counts as done even if the move fails.
            done = true;
            string dest = "";

            // Badmail, retry and toolarge folders sit under the directory of the running assembly
            // and are created when missing.
            string destfolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            destfolder += "\\badmail";
            System.IO.Directory.CreateDirectory(destfolder);

            FileInfo fi = new FileInfo(filename);
            dest = get_unique_message_filename(destfolder + "\\" + fi.Name);
            try
            {
                recipients = recipients.Replace("\\", ",");
                recipients = recipients.Replace(" ", "");
                if(recipients.Length>2)
                {
                    if(recipients.Substring(recipients.Length-1,1) == ",")
                    {
                        recipients = recipients.Substring(0, recipients.Length - 1);
                    }
                }
                // Written before the move so it travels with the side file.
                // Read_Details_from_Headers later uses this key to override the recipients.
                Set_Metadata("X-POPcon-Targetaddress", recipients);

                File.Move(filename, dest);
                if (File.Exists(MetadataFilename))
                {
                    File.Move(MetadataFilename, dest + ".meta");
                }
                // Cleared so that a later Delete_File on this object does not touch the moved
                // file.
                filename = "";
                return (dest);
            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog("Exception while moving file " + filename + " to " + dest + ": " + ex.ToString());
            }

            // Failure is reported by a path ending in "<error>" instead of an exception.
            return (destfolder + "\\<error>");
        }

        /// <summary>
        /// Errors are logged only. On failure filename keeps its old path.
        /// </summary>
        public void Move_to_Retry()
        {
            string dest = "";

            string destfolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            destfolder += "\\retry";
            System.IO.Directory.CreateDirectory(destfolder);

            FileInfo fi = new FileInfo(filename);
            dest = get_unique_message_filename(destfolder + "\\" + fi.Name);

            try
            {
                File.Move(filename, dest);
                if (File.Exists(MetadataFilename))
                {
                    File.Move(MetadataFilename, dest + ".meta");
                }
                filename = "";
            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog("Exception while moving file " + filename + " to " + dest + ": " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the path unchanged if no file has that name. Otherwise it builds "base-N.ext",
        /// where base is the name up to its first dot and ext is the last extension, so "a.b.eml"
        /// gives "a-N.eml". N starts one above the highest numeric suffix found.
        /// </summary>
        static public string get_unique_message_filename(string filename)
        {
            FileInfo fi = new FileInfo(filename);
            if (!fi.Exists) //if it does not exist, just return it                
            {
                return (filename);
            }
            string folder = fi.DirectoryName;
            string newfilename;
            string basefilename = fi.Name;
            if (basefilename.IndexOf(".") >= 0)
            {
                basefilename = basefilename.Substring(0, basefilename.IndexOf("."));
            }

            DirectoryInfo di = new DirectoryInfo(folder);
            // Suffixes are read between the first "-" and the next "."; suffixes that are not
            // numbers are ignored.
            FileInfo[] existing = di.GetFiles(basefilename + "-*.*");
            int maxnr = 0;
            foreach (FileInfo fia in existing)
            {
                string numpart = fia.Name.Substring(fia.Name.IndexOf("-") + 1);
                numpart = numpart.Substring(0, numpart.IndexOf("."));
                int num = 0;
                if (int.TryParse(numpart, out num))
                {
                    if (num > maxnr)
                    {
                        maxnr = num;
                    }
                }
            }
            // Counts up until a free name is found. For example, if "msg.eml" and "msg-3.eml"
            // exist, the first try is "msg-4.eml".
            do
            {
                maxnr++;
                newfilename = folder + "\\" + basefilename + "-" + maxnr.ToString() + fi.Extension;
            } while (File.Exists(newfilename));

            return (newfilename);
        }

        /// <summary>
        /// The original file and filename stay as they were, and recipients are not rewritten,
        /// unlike Move_to_Badmail.
        /// </summary>
        public string Copy_to_Badmail()
        {
            string dest = "";

            string destfolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            destfolder += "\\badmail";
            System.IO.Directory.CreateDirectory(destfolder);

            FileInfo fil = new FileInfo(filename);
            dest = get_unique_message_filename(destfolder + "\\" + fil.Name);
            try
            {
                File.Copy(filename, dest);
                if (File.Exists(MetadataFilename))
                {
                    File.Copy(MetadataFilename, dest + ".meta");
                }
                return (dest);
            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog("Exception while copying file " + filename + " to " + dest + ": " + ex.ToString());
            }
            return (destfolder + "\\<error>");
        }

        public string Copy_to_Archive(string targetfoldername)
        {
            string dest = "";
            try
            {
                FileInfo fil;
                Directory.CreateDirectory(targetfoldername);
                fil = new FileInfo(filename);
                // The archived copy always ends in ".eml". For example, "abc.tmp" is stored as
                // "abc.tmp.eml", and only the target name changes.
                if(fil.Extension != ".eml")
                {
                    fil = new FileInfo(filename + ".eml");
                }
                dest = get_unique_message_filename(targetfoldername + "\\" + fil.Name);

                File.Copy(filename, dest);
                if (File.Exists(MetadataFilename))
                {
                    File.Copy(MetadataFilename, dest + ".meta");
                }
                return (dest);
            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog("Exception when archiving " + filename + " to " + dest + ": " + ex.ToString());
            }
            return (targetfoldername + "\\<error>");
        }

        /// <summary>
        /// Returns the new path on success, or a path ending in "&lt;error&gt;" after logging.
        /// </summary>
        public string Move_to_Toolarge()
        {
            string dest = "";
            string destfolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            destfolder += "\\toolarge";
            System.IO.Directory.CreateDirectory(destfolder);

            FileInfo fi = new FileInfo(filename);
            dest = get_unique_message_filename(destfolder + "\\" + fi.Name);
            try
            {
                File.Move(filename, dest);
                if (File.Exists(MetadataFilename))
                {
                    File.Move(MetadataFilename, dest + ".meta");
                }
                return (dest);
            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog("Exception while moving file " + filename + " to " + dest + ": " + ex.ToString());
            }
            return (destfolder + "\\<error>");
        }

        /// <summary>
        /// Header changes are stored in the side file; the mail file itself is left unchanged, and
        /// Apply_Headers hands them on when the message is sent.
        /// </summary>
        public void Update_Header(string headername, string headercontent)
        {
            Set_Metadata(headername, headercontent);
        }

        /// <summary>
        /// Hands the headers kept in the side file on to the message as it is sent.
        /// </summary>
        public void Apply_Headers(Mime mime)
        {
            // Every stored entry becomes a header field, including routing keys such as
            // X-POPcon-Targetaddress and Message-ID.
            Load_Metadata();
            foreach (KeyValuePair<string, string> kvp in metadata)
            {
                mime.SetHeaderField(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Header_Names and Enabled_Headers are parallel arrays, and a header counts toward the
        /// recipients only if its name matches an enabled entry, ignoring case. Calling this again
        /// starts the IP list and recipients afresh.
        /// </summary>
        public void Read_Details_from_Headers(Email email, string[] Header_Names, bool[] Enabled_Headers, cPOP3_IMAP_Properties[] accounts)
        {
            IPs_from_Headers.Clear();
            Load_Metadata();

            // Falls back to Thread-Index when there is no Message-ID. A Message-ID stored in the
            // side file overrides both.
            Message_ID = email.GetHeaderField("Message-ID");
            if (Message_ID == "")
            {
                Message_ID = email.GetHeaderField("Thread-Index");
            }
            string msgid = Get_Metadata("Message-ID");
            if (!string.IsNullOrEmpty(msgid))
            {
                Message_ID = msgid;
            }

            Subject = email.Subject;
            sender = Seldenix.Email_Utilities.ExtractAddressfromEmailString(email.GetHeaderField("From"));
            recipients = "";
            string override_recipients = Get_Metadata("X-POPcon-Targetaddress");
            for (int c = 0; c < email.NumHeaderFields; c++)
            {
                string name = email.GetHeaderFieldName(c).ToUpper();
                string value = email.GetHeaderFieldValue(c);
                for (int i = 0; i < Header_Names.Count(); i++)
                {
                    // Only the first matching enabled entry is used for each header. Received
                    // headers give their "for" address, and other headers give every address they
                    // contain.
                    if ((Header_Names[i].ToUpper() == name) && (Enabled_Headers[i]))
                    {
                        if (name == "RECEIVED")
                        {
                            recipients += Seldenix.Email_Utilities.parse_received_for(value).Replace("\\","/") + " \\ ";
                            break;
                        }
                        recipients += Seldenix.Email_Utilities.ExtractMultipleAddressesfromEmailString(value).Replace("\\", "/") +" \\ ";
                        break;
                    }
                }
                // Fills the sender only when From gave nothing. The first of these headers, in
                // message order, that yields an address wins, because the check stops once sender
                // is set.
                if (sender == "")
                {
                    if ((name == "REPLY-TO") || (name == "SENDER") || (name == "ENVELOPE-FROM") || (name == "RETURN-PATH"))
                    {
                        sender = Seldenix.Email_Utilities.ExtractAddressfromEmailString(value);
                    }
                }
                // These headers are skipped when collecting IPs. The list is not deduplicated.
                if (name != "X-ANTIVIR4KEN" && name != "SUBJECT" && name != "X-MAILER" && name != "X-MIMEOLE")
                {
                    List<string> ips = Seldenix.Email_Utilities.Parse_IPs(value);
                    foreach (string ip in ips)
                    {
                        IPs_from_Headers.Add(ip);
                    }
                }
            }
            original_recipients = recipients;

            // check all accounts if the recipient should have been delivered to them:
            string accepted_domains = "";
            string forwardto = "";
            if (account != null)
            {
                accepted_domains = account.AcceptedDomains.Trim();
                forwardto = account.Forward_all_to;
            }
            else
            {
                // Only domain lists longer than three characters are merged, joined by commas.
                foreach (cPOP3_IMAP_Properties acc in accounts)
                {
                    if (acc.AcceptedDomains.Length > 3)
                    {
                        if (accepted_domains == "")
                        {
                            accepted_domains = acc.AcceptedDomains.Trim();
                        }
                        else
                        {
                            accepted_domains = accepted_domains.Trim() + "," + acc.AcceptedDomains.Trim();
                        }
                    }
                }
            }
            if ((forwardto == "") && (accepted_domains.Length > 3))
            {
                string[] accdomains = accepted_domains.Split(',');
                List<string> accounted_recipients = Seldenix.Email_Utilities.Parse_Mailaddresses_to_List(recipients).Distinct().ToList();
                recipients = "";
                foreach (string rec in accounted_recipients)
                {
                    string dom = Seldenix.Email_Utilities.ExtractDomain(rec).Trim();
                    bool foundone = false;
                    foreach (string accdomain in accdomains)
                    {
                        if (dom.ToLower() == accdomain.ToLower().Trim())
                        {
                            recipients += rec + " \\ ";
                            foundone = true;
                            break;
                        }
                    }
                    if (!foundone)
                    {
                        POPconLogWriter.debuglog("removed " + rec + " because did not match accepted domains " + accepted_domains);
                    }
                }
            }
            // A stored target address replaces the whole result, including the filtered list.
            if (override_recipients != null && override_recipients != "")
            {
                recipients = override_recipients;
                POPconLogWriter.debuglog("Found X-header for fixed recipients: " + recipients);
            }

        }

        /// <summary>
        /// Loads the file on each call and joins the Filename of each top-level part with spaces.
        /// Parts without a name add only a space. Returns "" if loading throws.
        /// </summary>
        public string Get_Attachement_Names()
        {
            Mime m = new Mime();
            m.UnlockComponent("CHILKAT-UNLOCK-CODE");
            try
            {
                m.LoadMimeFile(filename);
            }
            catch
            {
                POPconLogWriter.debuglog("ERROR: Get_Attachement_Names: Could not read file" + filename);
                return ("");
            }

            string attachements = "";

            for (int c = 0; c < m.NumParts; c++)
            {
                Mime mime_part = m.GetPart(c);
                attachements += mime_part.Filename + " ";
            }

            return attachements;
        }

        /// <summary>
        /// Size of the message file in bytes.
        /// </summary>
        public Int64 GetSize()
        {
            FileInfo fi = new FileInfo(filename);
            return (fi.Length);
        }

        /// <summary>
        /// Case-insensitive substring search in the decoded body of each part. Returns true at the
        /// first hit, and false if loading throws.
        /// </summary>
        public bool Found_String_in_Text(string findstr)
        {
            Mime m = new Mime();
            m.UnlockComponent("CHILKAT-UNLOCK-CODE");
            try
            {
                m.LoadMimeFile(filename);
            }
            catch
            {
                POPconLogWriter.debuglog("ERROR: Found_String_in_Text: Could not read file" + filename);
                return (false);
            }

            for (int c = 0; c < m.NumParts; c++)
            {
                Mime mime_part = m.GetPart(c);
                string body = mime_part.GetBodyDecoded();
                if (body.ToLower().IndexOf(findstr.ToLower()) > -1)
                {
                    return (true);
                }
            }
            return false;
        }

        /// <summary>
        /// Each header is matched as "Name: value", so a search such as "x-spam: yes" can span both
        /// name and value.
        /// </summary>
        public bool Found_String_in_Header(string findstr)
        {
            Email m = new Email();
            try
            {
                m.LoadEml(filename);
            }
            catch
            {
                POPconLogWriter.debuglog("ERROR: Found_String_in_Header: Could not read file" + filename);
                return (false);
            }

            for (int c = 0; c < m.NumHeaderFields; c++)
            {
                string fieldname = m.GetHeaderFieldName(c);
                string fieldvalue = m.GetHeaderFieldValue(c);
                string compare = fieldname + ": " + fieldvalue;
                if (compare.ToLower().IndexOf(findstr.ToLower()) > -1)
                {
                    return (true);
                }
            }
            return false;
        }

        /// <summary>
        /// Adds no separator, so the tag "[SPAM] " on "Hi" gives "[SPAM] Hi". The new subject goes
        /// to the side file, and Apply_Headers writes it out.
        /// </summary>
        public void Insert_Tag_in_Subject(string tag)
        {
            Subject = tag + Subject;
            Update_Header("Subject", Subject);
        }


    }
}
