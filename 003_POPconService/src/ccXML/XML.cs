/*
 * Reads, writes and queries a small XML subset that serves as a settings store in place of .ini
 * files. ccXML_File skips any <?xml ...?> declarations, takes the next tag as the root's name and
 * lets ccXML_Element parse recursively. Each element reads text and tags until it meets its own
 * closing tag, creating a child for every other tag. An element's Name keeps the whole tag text,
 * attributes included, and lookups compare that full text case-insensitively, which is how the
 * profile methods address profile, section name="..." and entry name="..." levels. Writing emits a
 * fixed header, then the tree indented by two spaces per level, with leaf values HTML-encoded.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Text;

using System.IO;


namespace ccXML
{
    public class ccXML_File
    {
        /// <summary>
        /// Top of the tree; it may have an empty Name, in which case only its children are written.
        /// </summary>
        public ccXML_Element RootElement;

        public ccXML_File()
        {
            RootElement = new ccXML_Element();
        }

        /// <summary>
        /// The result of the read is dropped, so a missing file leaves an empty root.
        /// </summary>
        public ccXML_File(string import_from_filename)
        {
            RootElement = new ccXML_Element();
            Read_from_file(import_from_filename);
        }


        /// <summary>
        /// Returns false without reading when the file does not exist; otherwise returns the parse
        /// result.
        /// </summary>
        public bool Read_from_file(string filename)
        {
            if (!File.Exists(filename))
                return false;

            using (StreamReader reader = new StreamReader(filename))
            {
                return Read_from_TextReader(reader);
            }
        }


        /// <summary>
        /// Parses XML text held in memory by the same rules as a file.
        /// </summary>
        public bool Read_from_string(string instr)
        {
            StringReader reader = new StringReader(instr);
            return Read_from_TextReader(reader);
        }

        private bool Read_from_TextReader(TextReader infile)
        {
            int read;
            char ch;

            string xmlheader;


            // Each pass reads up to the next '<' and collects the tag text up to '>'; passes
            // repeat while that text starts with "?xml", so declarations before the root are
            // skipped. Example: for <?xml version="1.0"?><config>, the first pass yields ?xml
            // version="1.0"? and the second yields config.
            do
            {
                do
                {
                    read = infile.Read();

                    // We encountered an EOF without the File.RootElement being in any
                    // of the two possible cases found in the while conditional, so
                    // we must have an invalid XML file.

                    if (read < 0)
                        return false;

                    ch = (char)read;
                } while (ch != '<');

                xmlheader = "";
                do
                {
                    read = infile.Read();
                    // Input that ends inside a tag also makes the document invalid.
                    if (read < 0)
                        return false;

                    ch = (char)read;
                    if (ch != '>')
                        xmlheader += ch.ToString();

                } while (ch != '>');
                xmlheader = xmlheader.Trim();

            } while (xmlheader.StartsWith("?xml", StringComparison.Ordinal));

            // The root's Name must be set before its content is read, because Read_from_file stops
            // at the closing tag that matches this name.
            RootElement.Name = xmlheader;



            return (RootElement.Read_from_file(infile));


        }

        private void Write_to_TextWriter(TextWriter outfile)
        {
            // Always declares ISO-8859-1, whatever encoding the given writer actually uses.
            outfile.WriteLine("<?xml version = \"1.0\" encoding = \"ISO-8859-1\" standalone = \"yes\" ?>");

            RootElement.Write_to_file(outfile, 0);
            // The writer is closed here, so nothing can follow the document; a StringWriter keeps
            // its text in the StringBuilder after closing, which Convert_to_string relies on.
            outfile.Close();
        }

        public void Write_to_file(string filename)
        {
            using (StreamWriter outfile = new StreamWriter(filename))
            {
                Write_to_TextWriter(outfile);
            }
        }

        public string Convert_to_string()
        {
            var b = new StringBuilder();

            using (var outfile = new StringWriter(b))
            {
                Write_to_TextWriter(outfile);
            }

            return b.ToString();
        }













        // The following functions are simple replacements for the
        // corresponding windows functions that used to store info
        // in .ini files



        private ccXML_Element ccGetProfileValue(string section, string entry)
        {
            // Walks profile, then the section, then the entry, returning null at the first missing
            // level.
            ccXML_Element xmlprofile;
            ccXML_Element xmlsection;
            ccXML_Element xmlentry;


            // find_subelement also matches the root's own Name, so this works both when profile
            // became the top tag on reading, as happens after writing from an empty root, and when
            // profile sits below a named root.
            xmlprofile = RootElement.find_subelement("profile");
            if (xmlprofile == null)
                return null;

            // The section is matched by its full tag text, so a tag with different spacing or
            // quoting inside it is not found.
            xmlsection = xmlprofile.find_subelement("section name=\"" + section + "\"");
            if (xmlsection == null)
                return null;

            xmlentry = xmlsection.find_subelement("entry name=\"" + entry + "\"");
            if (xmlentry == null)
                return null;

            return xmlentry;
        }


        /// <summary>
        /// A missing entry yields the default; an existing entry returns its text exactly as
        /// stored.
        /// </summary>
        public string ccGetProfileString(string section, string entry, string defaultvalue)
        {
            ccXML_Element element = ccGetProfileValue(section, entry);
            if (element == null)
                return defaultvalue;

            return element.tostring();
        }

        /// <summary>
        /// Only a missing entry yields the default; present text that Int32.Parse rejects throws
        /// instead.
        /// </summary>
        public int ccGetProfileInt(string section, string entry, int defaultvalue)
        {
            ccXML_Element element = ccGetProfileValue(section, entry);
            if (element == null)
                return defaultvalue;

            return element.toint();
        }

        public long ccGetProfileLong(string section, string entry, long defaultvalue)
        {
            ccXML_Element element = ccGetProfileValue(section, entry);
            if (element == null)
                return defaultvalue;

            return element.tolong();
        }

        public bool ccGetProfileBool(string section, string entry, bool defaultvalue)
        {
            ccXML_Element element = ccGetProfileValue(section, entry);
            if (element == null)
                return defaultvalue;

            return element.tobool();
        }

        public DateTime ccGetProfileDateTime(string section, string entry, DateTime defaultvalue)
        {
            ccXML_Element element = ccGetProfileValue(section, entry);
            if (element == null)
                return defaultvalue;

            return element.toDateTime();
        }






        /// <summary>
        /// Same walk as ccGetProfileValue, but each missing level is created and added, so the
        /// returned entry is always part of the tree.
        /// </summary>
        private ccXML_Element ccMakeProfileValue(string section, string entry)
        {
            ccXML_Element xmlprofile;
            ccXML_Element xmlsection;
            ccXML_Element xmlentry;

            xmlprofile = RootElement.find_subelement("profile");
            if (xmlprofile == null)
            {
                // A new profile goes under the root; with an empty root name it becomes the top
                // tag when written.
                xmlprofile = new ccXML_Element("profile");
                RootElement.Add(xmlprofile);
            }



            xmlsection = xmlprofile.find_subelement("section name=\"" + section + "\"");
            if (xmlsection == null)
            {
                xmlsection = new ccXML_Element("section name=\"" + section + "\"");

                xmlprofile.Add(xmlsection);
            }

            xmlentry = xmlsection.find_subelement("entry name=\"" + entry + "\"");
            if (xmlentry == null)
            {
                xmlentry = new ccXML_Element("entry name=\"" + entry + "\"");
                xmlsection.Add(xmlentry);
            }

            return xmlentry;

        }



        /// <summary>
        /// Creates the path if needed and overwrites any previous value of the entry.
        /// </summary>
        public void ccSetProfileValue(string section, string entry, string stringvalue)
        {
            ccXML_Element element = ccMakeProfileValue(section, entry);
            element.set_value(stringvalue);
        }

        public void ccSetProfileValue(string section, string entry, int intvalue)
        {
            ccXML_Element element = ccMakeProfileValue(section, entry);
            element.set_value(intvalue);
        }

        public void ccSetProfileValue(string section, string entry, long longvalue)
        {
            ccXML_Element element = ccMakeProfileValue(section, entry);
            element.set_value(longvalue);
        }

        public void ccSetProfileValue(string section, string entry, bool boolvalue)
        {
            ccXML_Element element = ccMakeProfileValue(section, entry);
            element.set_value(boolvalue);
        }

        public void ccSetProfileValue(string section, string entry, DateTime value)
        {
            ccXML_Element element = ccMakeProfileValue(section, entry);
            element.set_value(value);
        }





        /// <summary>
        /// SetValue and GetValue forward to the matching profile methods.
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
            return ccGetProfileString(section, entry, defaultval);
        }

        public int GetValue(string section, string entry, int defaultval)
        {
            return ccGetProfileInt(section, entry, defaultval);
        }


        public bool GetValue(string section, string entry, bool defaultval)
        {
            return ccGetProfileBool(section, entry, defaultval);
        }

        public DateTime GetValue(string section, string entry, DateTime defaultval)
        {
            return ccGetProfileDateTime(section, entry, defaultval);
        }
    } // end of class



    public class ccXML_Element
    {
        /// <summary>
        /// Full tag text, for example section name="a"; only the part before the first space is
        /// used in closing tags.
        /// </summary>
        public string Name;
        /// <summary>
        /// Text content: on reading it is the text just before the closing tag, and on writing it
        /// is emitted only for elements without children.
        /// </summary>
        private string Value;
        public List<ccXML_Element> sub_elements;

        public ccXML_Element()
        {
            Name = ""; Value = "";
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



        public ccXML_Element(ccXML_Element from)
        {
            Name = from.Name;
            Value = from.Value;
            // The child list is shared, not copied, so adding a child to either element adds it to
            // both.
            sub_elements = from.sub_elements;
        }

        public void CopyFrom(ccXML_Element from)
        {
            Name = from.Name;
            Value = from.Value;
            // Shares the source's child list in the same way as the copying constructor.
            sub_elements = from.sub_elements;
        }


        public ccXML_Element this[string index]
        {
            get { return find_subelement(index); }

            set { find_subelement(index); }
        }

        /// <summary>
        /// Splits index at the first '/' into a head and a rest, matches the head
        /// case-insensitively against this element's own Name and then against direct children in
        /// order, and recurses with the rest. The first match wins; null means no match. Example:
        /// profile/section name="a" on an element named profile matches itself, then looks among
        /// its children for section name="a".
        /// </summary>
        public ccXML_Element find_subelement(string index)
        {
            string headelement = index;

            if (index.IndexOf('/') > -1)
            {
                headelement = index.Substring(0, index.IndexOf("/"));
                index = index.Substring(headelement.Length + 1);
            }
            else
            {
                index = "";
            }

            if (Name.ToLower() == headelement.ToLower())
            {
                if (index != "")
                    return find_subelement(index);
                else
                    return this;
            }
            else
            {
                foreach (ccXML_Element element in sub_elements)
                {
                    if (element.Name.ToLower() == headelement.ToLower())
                    {
                        if (index != "")
                            return element.find_subelement(index);
                        else
                            return element;
                    }
                }
            }

            return null;
        }

        public void Add(ccXML_Element addthis)
        {
            sub_elements.Add(addthis);
         
        }

        /// <summary>
        /// An element with children gets an opening line, its children at indent plus 2 and a
        /// closing line; a leaf goes on one line with its encoded value. Example: Name entry
        /// name="x", Value 5 and indent 4 write four spaces, then &lt;entry
        /// name="x"&gt;5&lt;/entry&gt;.
        /// </summary>
        public void Write_to_file(TextWriter outfile, int indent)
        {
            string indentstr = "";
            for (int a = 0; a < indent; a++) indentstr += " ";

            string basename;
            if (Name.IndexOf(" ") < 0)
                basename = Name;
            else
                basename = Name.Substring(0, Name.IndexOf(" "));

            if (sub_elements.Count > 0)
            {
                // An empty Name writes no tags, only the children, one level deeper.
                if (Name != "")
                    outfile.WriteLine(indentstr + "<" + this.Name + ">");

                foreach (ccXML_Element element in sub_elements)
                {
                    element.Write_to_file(outfile, indent + 2);
                }


                if (Name != "")
                    outfile.WriteLine(indentstr + "</" + basename + ">");
            }
            else
            {
                // WARNING!
                // We do NOT insert any spaces here because we dont 
                // want unspecified whitespaces in the values (configdb)

                outfile.WriteLine(indentstr + "<" + this.Name + ">"
                    + Globals.HtmlEncode(Value)
                    + "</" + basename + ">");
            }
        }

        /// <summary>
        /// Expects the opening tag to be consumed and Name set already. Each pass collects the text
        /// up to the next '&lt;' and the tag up to '&gt;'; any tag other than this element's
        /// closing tag starts a child, which reads through its own closing tag before the loop goes
        /// on. Returns false when input ends before the closing tag.
        /// </summary>
        public bool Read_from_file(TextReader infile)
        {
            string endheader = "";
            string storeddata = "";
            string packagedname = "";
            string ourname = "";

            int read;
            char ch;

            do
            {
                string entrydatastr = "";

                do
                {
                    read = infile.Read();
                    if (read < 0)
                        return false;

                    ch = (char)read;
                    if (ch != '<')
                        entrydatastr += ch.ToString();
                } while (ch != '<');

                entrydatastr.Replace("\r", "");
                entrydatastr.Replace("\n", "");
                entrydatastr = entrydatastr.Trim();

                endheader = "";
                do
                {
                    read = infile.Read();
                    if (read < 0)
                        return false;

                    ch = (char)read;
                    if (ch != '>')
                        endheader += ch.ToString();
                } while (ch != '>');
                endheader = endheader.Trim();


                // Value is reassigned on every pass, so it ends as the text right before the
                // closing tag; for an element with children, that is the text after the last
                // child.
                Value = Globals.HtmlDecode(entrydatastr);


                if (endheader.IndexOf(" ") < 0)
                    packagedname = endheader;
                else
                    packagedname = endheader.Substring(0, endheader.IndexOf(" "));

                if (Name.IndexOf(" ") < 0)
                    ourname = Name;
                else
                    ourname = Name.Substring(0, Name.IndexOf(" "));



                // Closing tags are matched by name only, ignoring case. Example: for Name entry
                // name="x", the tag /ENTRY ends the element.
                if (packagedname.ToLower() != ("/" + ourname).ToLower())
                {
                    // The child's Name is the full tag text, attributes included, which is what
                    // lookups later match against.
                    ccXML_Element newelement = new ccXML_Element(endheader);

                    if (!newelement.Read_from_file(infile)) return false;

                    Add(newelement);
                }


   
            } while (packagedname.ToLower() != ("/" + ourname).ToLower());

            return true;
        }

        public int toint()
        {
            return Int32.Parse(Value);
        }

        public long tolong()
        {
            return Int64.Parse(Value);
        }

        /// <summary>
        /// Any text other than "false", in any letter case, reads as true, including an empty
        /// value.
        /// </summary>
        public bool tobool()
        {
            return (Value.ToLower() != "false");
        }

        public string tostring()
        {
            return Value;
        }

        public DateTime toDateTime()
        {
            // DateTime.Parse here and ToString in set_value both use the current culture, so a
            // stored date reads back only under a culture with a compatible format.
            return DateTime.Parse(Value);
        }

        /// <summary>
        /// Each added copy comes from the copying constructor, so it shares its child list with the
        /// element it was made from.
        /// </summary>
        public void copy_all_subelements(ref ccXML_Element to)
        {
            foreach (ccXML_Element element in sub_elements)
            {
                ccXML_Element newelement = new ccXML_Element(element);
                to.Add(newelement);
                
            }
        }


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

        public void set_value(bool newval)
        {
            // Writes True or False, which tobool reads back correctly.
            if (newval)
                Value = "True";
            else
                Value = "False";
        }

        public void set_value(DateTime newval)
        {
            Value = newval.ToString();
        }

    } // End of class

    /// <summary>
    /// Thin wrappers over System.Net.WebUtility, which escapes characters such as &lt;, &gt; and
    /// &amp; when leaf values are written and turns entities back into characters on reading.
    /// </summary>
    public class Globals
    {
        // our own replacements for XMLencode and XMLdecode
        public static string HtmlEncode(string Value)
        {
            return System.Net.WebUtility.HtmlEncode(Value);
        }
        public static string HtmlDecode(string elementstr)
        {
            return System.Net.WebUtility.HtmlDecode(elementstr);
        }
    }
} // end of namespace ccXML
