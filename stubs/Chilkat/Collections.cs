// Stand-in for the Chilkat .NET component (commercial, not served by any package registry).
// It has only the members POPcon calls and hands the real work to MailKit/MimeKit and System.Net.
//
// MessageSet (ids from Imap.Search) and StringArray (UIDLs from MailMan.GetUidls, and the
// service's own lists).
using System.Collections.Generic;

namespace Chilkat
{
    public class MessageSet
    {
        readonly List<uint> ids;

        public MessageSet() { ids = new List<uint>(); }

        internal MessageSet(List<uint> ids) { this.ids = ids; }

        public int Count { get { return ids.Count; } }

        public uint GetId(int index) { return index >= 0 && index < ids.Count ? ids[index] : 0; }
    }

    public class StringArray
    {
        readonly List<string> items = new List<string>();

        public bool Append(string str)
        {
            items.Add(str);
            return true;
        }

        public int Count { get { return items.Count; } }

        /// <summary>The string at index, null when out of range.</summary>
        public string GetString(int index) { return index >= 0 && index < items.Count ? items[index] : null; }

        /// <summary>Exact (case-sensitive) match.</summary>
        public bool Contains(string str) { return items.Contains(str); }
    }
}
