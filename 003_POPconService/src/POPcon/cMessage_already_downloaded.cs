using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace POPcon
{
    // This class defines messages that are currently on the POP3 Server and have already been downloaded

    public class cMessage_already_downloaded
    {
        /// <summary>
        /// Entries are matched by UID. The from, to and subject fields only help to identify the
        /// message.
        /// </summary>
        public string UID;  // Unique identifier of the message on the pop3 server
        public DateTime firstseen;  // Time we first saw this UID

        // additional data for identification of the message

        public string from;
        public string to;
        public string subject;

        // flags:
        public bool redownload;
        public bool deleted;

        public cMessage_already_downloaded()
        {
            UID = "";
            firstseen = DateTime.Now;
            from = "";
            to = "";
            subject = "";
            redownload = false;
            deleted = false;
        }

        /// <summary>
        /// Replaces nulls with empty strings so that later string operations are safe.
        /// </summary>
        public void Normalize()
        {
            if(from==null)
            {
                from = "";
            }
            if(to==null)
            {
                to="";
            }
            if(subject==null)
            {
                subject="";
            }
            from = only_ASCII(from);
            to = only_ASCII(to);
            subject = only_ASCII(subject);
        }

        private string only_ASCII(string inp)
        {
            // A space is added in front before the pattern is applied, and the result is trimmed
            // at the end.
            return Regex.Replace(" "+inp, @"^[\w\.@\-\+=|\\<>#$*;_%^&{}\[\]:,\?/()~!`]", "").Trim();
        }
    }
}
