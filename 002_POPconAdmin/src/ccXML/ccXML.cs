/*
 * Parses, holds and writes a simple XML-like tree, and uses it as a settings store addressed by
 * section and entry. ccXML_File owns the root ccXML_Element. Reading skips the XML declaration,
 * names the root from its first tag, and lets each element read its children recursively until its
 * own closing tag. Each element stores its whole tag text, attributes included, as its name, so
 * the profile path profile, section name="...", entry name="..." is matched against that full text
 * without regard to case. Writing emits a declaration and then every element indented by two
 * spaces per level, HTML-encoding leaf values, which are decoded again on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

namespace ccXML
{
    public class ccXML_File
    {
        /// <summary>
        /// Tree root. A new file's root has an empty name, which Write_to_file skips, so only the
        /// root's children are printed.
        /// </summary>
        public ccXML_Element RootElement;

        public ccXML_File()
        {
            RootElement = new ccXML_Element();
        }

        /// <summary>
        /// The read result is discarded. A missing file leaves an empty root, and input that stops
        /// early leaves whatever was parsed up to that point.
        /// </summary>
        public ccXML_File(string import_from_filename)
        {
            RootElement = new ccXML_Element();
            Read_from_file(import_from_filename);
        }

        /// <summary>
        /// Returns false for a missing file and otherwise the parse result. The reader is disposed
        /// when parsing returns.
        /// </summary>
        public bool Read_from_file(string filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                return false;
            }
            using (StreamReader sr = new StreamReader(filename))
            {
                return Read_from_TextReader(sr);
            }
        }

        public bool Read_from_string(string instr)
        {
            StringReader sr = new StringReader(instr);
            return Read_from_TextReader(sr);
        }

        /// <summary>
        /// Scans for tags and skips any whose trimmed text starts with "?xml". The first other tag
        /// is taken as the root's opening tag, and its full text becomes the root name. Returns
        /// false if input ends before such a tag, and otherwise lets the root read up to its
        /// matching close tag. Example: "&lt;?xml ...?&gt;&lt;config a="1"&gt;" gives the root name
        /// config a="1".
        /// </summary>
        private bool Read_from_TextReader(TextReader infile)
        {
            int inbyte;
            string check;

            do
            {
                inbyte = infile.Read();
                if (inbyte < 0)
                {
                    return (false);
                }
                char c = (char)inbyte;
                if (c == '<')
                {
                    check = "";
                    // read string
                    do
                    {
                        inbyte = infile.Read();
                        if (inbyte < 0) return (false);
                        c = (char)inbyte;
                        if (c != '>')
                        {
                            check = check + c;
                        }
                    }
                    while (c != '>');
                    check = check.Trim();
                    if (check.Substring(0, 4) != "?xml")
                    {
                        break;
                    }
                }
            }
            while (true);
            RootElement.Name = check;
            return RootElement.Read_from_file(infile);
        }

        /// <summary>
        /// Closes outfile when done, which flushes it; nothing can be written to it afterwards.
        /// </summary>
        private void Write_to_TextWriter(TextWriter outfile)
        {
            outfile.WriteLine("<?xml version = \"1.0\" encoding = \"ISO-8859-1\" standalone = \"yes\" ?>");
            RootElement.Write_to_file(outfile, 0);
            outfile.Close();
        }

        public void Write_to_file(string filename)
        {
            using (StreamWriter sw = new StreamWriter(filename))
            {
                Write_to_TextWriter(sw);
            }
        }

        /// <summary>
        /// The StringBuilder can still be read after Write_to_TextWriter closes the StringWriter
        /// over it, so the whole text is returned.
        /// </summary>
        public string Convert_to_string()
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);

            Write_to_TextWriter(sw);
            return sb.ToString();
        }

        /// <summary>
        /// Read-only lookup of root, then "profile", then section, then entry. Returns null when
        /// any level is missing and creates nothing. Example: section "Mail" and entry "Port" look
        /// for children named section name="Mail" and entry name="Port".
        /// </summary>
        private ccXML_Element ccGetProfileValue(string section, string entry)
        {
            // find_subelement also matches the element itself, so a root named "profile" serves as
            // its own profile node.
            ccXML_Element profile = RootElement.find_subelement("profile");
            if (profile == null)
            {
                return null;
            }

            ccXML_Element secPtr = profile.find_subelement("section name=\"" + section + "\"");
            if (secPtr == null) return null;
            ccXML_Element result = secPtr.find_subelement("entry name=\"" + entry + "\"");
            return result;
        }

        /// <summary>
        /// The default is used only when the entry element is absent. An entry that exists returns
        /// its stored text, even when that text is empty.
        /// </summary>
        public string ccGetProfileString(string section, string entry, string defaultvalue)
        {
            ccXML_Element elementptr = ccGetProfileValue(section, entry);
            if (elementptr == null) return (defaultvalue);
            return (elementptr.tostring());
        }

        /// <summary>
        /// A value that is present but not numeric makes int.Parse throw instead of returning the
        /// default.
        /// </summary>
        public int ccGetProfileInt(string section, string entry, int defaultvalue)
        {
            ccXML_Element elementptr = ccGetProfileValue(section, entry);
            if (elementptr == null) return (defaultvalue);
            return (elementptr.toint());
        }

        /// <summary>
        /// Same rule as the int form: only a missing entry yields the default.
        /// </summary>
        public long ccGetProfileLong(string section, string entry, long defaultvalue)
        {
            ccXML_Element elementptr = ccGetProfileValue(section, entry);
            if (elementptr == null) return (defaultvalue);
            return (elementptr.tolong());
        }

        /// <summary>
        /// Any stored text other than "false", in any case, reads as true, so "0" or an empty entry
        /// gives true.
        /// </summary>
        public bool ccGetProfileBool(string section, string entry, bool defaultvalue)
        {
            ccXML_Element elementptr = ccGetProfileValue(section, entry);
            if (elementptr == null) return (defaultvalue);
            return (elementptr.tobool());
        }

        /// <summary>
        /// Parsed with DateTime.Parse under the current culture, the same culture
        /// set_value(DateTime) uses when it writes with ToString.
        /// </summary>
        public DateTime ccGetProfileDateTime(string section, string entry, DateTime defaultvalue)
        {
            ccXML_Element elementptr = ccGetProfileValue(section, entry);
            if (elementptr == null) return (defaultvalue);
            return (elementptr.toDateTime());
        }

        /// <summary>
        /// Follows the same path as ccGetProfileValue but appends each missing level as a new
        /// child, so it always returns an entry element. Repeated calls for the same section and
        /// entry find the existing element instead of adding another.
        /// </summary>
        private ccXML_Element ccMakeProfileValue(string section, string entry)
        {
            ccXML_Element profile = RootElement.find_subelement("profile");
            if (profile == null)
            {
                profile = new ccXML_Element("profile");
                RootElement.Add(profile);
            }

            ccXML_Element secPtr = profile.find_subelement("section name=\"" + section + "\"");
            if (secPtr == null)
            {
                secPtr = new ccXML_Element("section name=\"" + section + "\"");
                profile.Add(secPtr);
            }
            ccXML_Element entryPtr = secPtr.find_subelement("entry name=\"" + entry + "\"");
            if (entryPtr == null)
            {
                entryPtr = new ccXML_Element("entry name=\"" + entry + "\"");
                secPtr.Add(entryPtr);
            }
            return entryPtr;
        }

        /// <summary>
        /// Creates the profile, section and entry as needed, then overwrites the entry's value. Any
        /// children of the entry are kept, and Write_to_file ignores Value when children exist.
        /// </summary>
        public void ccSetProfileValue(string section, string entry, string stringvalue)
        {
            ccXML_Element entryPtr = ccMakeProfileValue(section, entry);
            if (entryPtr != null) entryPtr.set_value(stringvalue);
        }

        public void ccSetProfileValue(string section, string entry, int intvalue)
        {
            ccXML_Element entryPtr = ccMakeProfileValue(section, entry);
            if (entryPtr != null) entryPtr.set_value(intvalue);
        }

        public void ccSetProfileValue(string section, string entry, long longvalue)
        {
            ccXML_Element entryPtr = ccMakeProfileValue(section, entry);
            if (entryPtr != null) entryPtr.set_value(longvalue);
        }

        public void ccSetProfileValue(string section, string entry, bool boolvalue)
        {
            ccXML_Element entryPtr = ccMakeProfileValue(section, entry);
            if (entryPtr != null) entryPtr.set_value(boolvalue);
        }

        public void ccSetProfileValue(string section, string entry, DateTime value)
        {
            ccXML_Element entryPtr = ccMakeProfileValue(section, entry);
            if (entryPtr != null) entryPtr.set_value(value);
        }

        /// <summary>
        /// The SetValue and GetValue overloads forward to the ccSetProfileValue and ccGetProfile
        /// method for the same type.
        /// </summary>
        public void SetValue(string section, string entry, string stringvalue)
        {
            ccSetProfileValue(section, entry, stringvalue);
        }

        public void SetValue(string section, string entry, int intvalue)
        {
            ccSetProfileValue(section, entry, intvalue);
        }

        public void SetValue(string section, string entry, bool boolvalue)
        {
            ccSetProfileValue(section, entry, boolvalue);
        }

        public void SetValue(string section, string entry, DateTime value)
        {
            ccSetProfileValue(section, entry, value);
        }

        public string GetValue(string section, string entry, string defaultval)
        {
            return (ccGetProfileString(section, entry, defaultval));
        }

        public int GetValue(string section, string entry, int defaultval)
        {
            return (ccGetProfileInt(section, entry, defaultval));
        }

        public bool GetValue(string section, string entry, bool defaultval)
        {
            return (ccGetProfileBool(section, entry, defaultval));
        }

        public DateTime GetValue(string section, string entry, DateTime defaultval)
        {
            return (ccGetProfileDateTime(section, entry, defaultval));
        }

    }

    public class ccXML_Element
    {
        /// <summary>
        /// Whole tag text, attributes included, such as entry name="Port". Closing tags use only
        /// the part before the first space.
        /// </summary>
        public string Name;
        /// <summary>
        /// Text content, stored decoded. The set_value overloads store numbers, bools and dates as
        /// text.
        /// </summary>
        private string Value;
        /// <summary>
        /// Children in document order, which Write_to_file keeps when printing.
        /// </summary>
        public List<ccXML_Element> sub_elements;

        public ccXML_Element()
        {
            Name = "";
            Value = "";
            sub_elements = new List<ccXML_Element>();
        }

        public ccXML_Element(string newName, string newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new List<ccXML_Element>();
        }

        public ccXML_Element(string newName, int newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new List<ccXML_Element>();
        }

        public ccXML_Element(string newName, long newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new List<ccXML_Element>();
        }

        public ccXML_Element(string newName, bool newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new List<ccXML_Element>();
        }

        public ccXML_Element(string newName)
        {
            Name = newName;
            Value = "";
            sub_elements = new List<ccXML_Element>();
        }

        /// <summary>
        /// Copies Name and Value but shares the sub_elements list itself, so a child added to the
        /// copy also appears in the original.
        /// </summary>
        public ccXML_Element(ccXML_Element from)
        {
            Name = from.Name;
            Value = from.Value;
            sub_elements = from.sub_elements;

        }

        // copies data from one XML_Element to another
        public void CopyFrom(ccXML_Element from)
        {
            // As in the copy constructor, the child list is shared, not duplicated.
            Name = from.Name;
            Value = from.Value;
            sub_elements = from.sub_elements;
        }

        // get subelement with name @index indexing into sub elements
        // fully qualifying subelement string is  "name/subname/subsubname"
        public ccXML_Element this[string index]
        {
            get
            {
                return find_subelement(index);
            }

            set
            {
                ccXML_Element selement = find_subelement(index);
            }
        }

        // returns null if link not there.
        // get subelement with name @index indexing into sub elements
        // fully qualifying subelement string is  "name/subname/subsubname"
        public ccXML_Element find_subelement(string index)
        {
            // Splits off the first path segment. That segment may match this element's own name or
            // the name of a direct child, ignoring case, and the rest of the path is resolved from
            // the match. Only direct children are searched, and the first matching child wins.
            // Example: on a root named "config" with a child "profile", both "profile" and
            // "config/profile" return that child.
            string tmp = index;
            if (index.IndexOf('/') > -1)
            {
                tmp = index.Substring(0, index.IndexOf("/"));
                index = index.Substring(tmp.Length + 1);
            }
            else index = "";

            if (this.Name.ToLower() == tmp.ToLower())
            {
                if (index != "")
                {
                    return find_subelement(index);
                }
                return this;
            }
            foreach (ccXML_Element e in this.sub_elements)
            {
                if (e.Name.ToLower() == tmp.ToLower())
                {
                    if (index != "")
                    {
                        return e.find_subelement(index);
                    }
                    return (e);
                }
            }
            return (null);
        }

        public void Add(ccXML_Element addthis)
        {
            this.sub_elements.Add(addthis);
        }

        /// <summary>
        /// A leaf element prints on one line with its HTML-encoded value. An element with children
        /// prints its opening tag, then its children indented two more spaces, then its closing
        /// tag, and its own Value is not printed. Example: name entry name="Port", value "110" and
        /// indent 4 give four spaces followed by &lt;entry name="Port"&gt;110&lt;/entry&gt;.
        /// </summary>
        public void Write_to_file(TextWriter outfile, int indent)
        {
            string indentstring = "";
            string closename;
            for (int i = 0; i < indent; i++)
            {
                indentstring = indentstring + " ";
            }
            if (Name.IndexOf(" ") < 0)
            {
                closename = Name;
            }
            else
            {
                closename = Name.Substring(0, Name.IndexOf(" "));
            }
            if (sub_elements.Count > 0)
            {
                // An unnamed element, such as a fresh root, prints only its children.
                if (Name != "")
                {
                    outfile.WriteLine(indentstring + "<" + Name + ">");
                }
                foreach (ccXML_Element e in sub_elements)
                {
                    e.Write_to_file(outfile, indent + 2);
                }
                if (Name != "")
                {
                    outfile.WriteLine(indentstring + "</" + closename + ">");
                }
            }
            else
            {
                outfile.WriteLine(indentstring + "<" + Name + ">" + Globals.HtmlEncode(Value) + "</" + closename + ">");
            }
        }

        /// <summary>
        /// Reads up to this element's closing tag and expects its opening tag to be consumed
        /// already. Each pass collects text up to '&lt;' and then a tag up to '&gt;'. Any tag other
        /// than "/" followed by this name's first word starts a child, which reads itself
        /// recursively and is appended. Returns false if input ends first, including inside a
        /// child.
        /// </summary>
        public bool Read_from_file(TextReader infile)
        {
            string tmpName = "";
            string compareclose = "";
            string closingName = "";    // closing element

            // this loop reads subelements
            do
            {
                int myByte;
                string tmpValue = "";
                char c;
                // read string
                do
                {
                    myByte = infile.Read();
                    if (myByte < 0) return (false);
                    c = (char)myByte;
                    if (c != '<')
                    {
                        tmpValue = tmpValue + c;
                    }
                }
                while (c != '<');
                // trim white at end
                tmpValue.Replace("\r", "");
                tmpValue.Replace("\n", "");
                tmpValue = tmpValue.Trim();

                tmpName = "";
                do
                {
                    myByte = infile.Read();
                    if (myByte < 0) return (false);
                    c = (char)myByte;
                    if (c != '>')
                    {
                        tmpName = tmpName + c;
                    }
                }
                while (c != '>');
                tmpName = tmpName.Trim();
                // Value is reset from the text before every tag, so it ends as the trimmed text
                // just before the close tag. For <a>5</a> that text is "5". For an element with
                // children it is the text after the last child, usually blank and trimmed to "".
                Value = Globals.HtmlDecode(tmpValue);

                if (tmpName.IndexOf(" ") < 0)
                {
                    compareclose = tmpName;
                }
                else
                {
                    compareclose = tmpName.Substring(0, tmpName.IndexOf(" "));
                }
                if (Name.IndexOf(" ") < 0)
                {
                    closingName = Name;
                }
                else
                {
                    closingName = Name.Substring(0, Name.IndexOf(" "));
                }
                // Closing tags match by tag name only and ignore case, so </Entry> closes an
                // element named entry name="Port".
                if (compareclose.ToLower() != ("/" + closingName).ToLower())
                {
                    ccXML_Element set = new ccXML_Element(tmpName);
                    if (!set.Read_from_file(infile))
                    {
                        return (false);
                    }
                    Add(set);
                }
            }
            while (compareclose.ToLower() != ("/" + closingName).ToLower());

            return (true);
        }

        // returns value as int
        public int toint()
        {
            // int.Parse throws on text that is not an integer, including an empty value.
            return int.Parse(Value);
        }

        // returns value as a long
        public long tolong()
        {
            return long.Parse(Value);
        }

        // returns value as a bool
        public bool tobool()
        {
            return (Value.ToLower() != "false");
        }

        // returns value as a string
        public string tostring()
        {
            return (Value);
        }

        public DateTime toDateTime()
        {
            return (DateTime.Parse(Value));
        }

        /// <summary>
        /// Each element added is a shallow copy, so its child list is shared with the source child.
        /// </summary>
        public void copy_all_subelements(ref ccXML_Element to)
        {
            foreach (ccXML_Element e in sub_elements)
            {
                ccXML_Element tmp = new ccXML_Element(e);
                to.Add(tmp);    // add to end of array
            }
        }

        // in this fashion, ccXML_Elements can be set
        public void set_value(string newval)
        {
            Value = newval;
        }

        public void set_value(int newval)
        {
            Value = newval.ToString();
        }

        public void set_value(long newval)
        {
            Value = newval.ToString();
        }

        /// <summary>
        /// Writes "True" or "False", which tobool reads back correctly because only "false", in any
        /// case, means false.
        /// </summary>
        public void set_value(bool newval)
        {
            if (newval)
            {
                Value = "True";
            }
            else
            {
                Value = "False";
            }
        }


        /// <summary>
        /// Writes current-culture text, which toDateTime reads back under the same culture.
        /// </summary>
        public void set_value(DateTime newval)
        {
            Value = newval.ToString();
        }
    }

    /// <summary>
    /// Thin wrappers over WebUtility. Encoding turns characters such as &lt; and &amp; into
    /// entities, so a leaf value cannot be taken for a tag when read back.
    /// </summary>
    public class Globals
    {
        public static string HtmlEncode(string Value)
        {
            return WebUtility.HtmlEncode(Value);
        }
        public static string HtmlDecode(string elementstr)
        {
            return WebUtility.HtmlDecode(elementstr);
        }
    }
}
