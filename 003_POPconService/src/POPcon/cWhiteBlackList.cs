using POPconService.Resources;

namespace POPcon
{
    /// <summary>
    /// The own white- or blacklist of the spam check: one list of entries for each part of a
    /// message. An entry matches when the part contains it, without regard to case.
    /// </summary>
    public class cWhiteBlackList
    {
        public string[] Senders = new string[0];
        public string[] Recipients = new string[0];
        public string[] Subjects = new string[0];
        public string[] Attachements = new string[0];
        public string[] Headers = new string[0];
        public string[] Mailtexts = new string[0];

        /// <summary>
        /// True when an entry matches; matched then tells which part held which entry.
        /// </summary>
        public bool Check(QueuedEmail q, out string matched)
        {
            matched = Find(Senders, e => q.sender.ToLower().Contains(e), Strings.str87)
                ?? Find(Recipients, e => q.original_recipients.ToLower().Contains(e), Strings.str86)
                ?? Find(Subjects, e => q.Subject.ToLower().Contains(e), Strings.str88)
                ?? Find(Attachements, e => q.Get_Attachement_Names().ToLower().Contains(e), Strings.str89)
                ?? Find(Headers, e => q.Found_String_in_Header(e), Strings.str241)
                ?? Find(Mailtexts, e => q.Found_String_in_Text(e), Strings.str100)
                ?? "";
            return matched != "";
        }

        static string Find(string[] entries, System.Func<string, bool> contains, string found_text)
        {
            foreach (string entry in entries)
            {
                string e = entry.Trim().ToLower();
                if (e != "" && contains(e)) return string.Format(found_text, entry.Trim());
            }
            return null;
        }
    }
}
