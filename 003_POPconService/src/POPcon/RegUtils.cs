using System;
using System.Text;
using Microsoft.Win32;

namespace POPcon
{
    /// <summary>
    /// Reads values of the settings registry key; a missing or unreadable value gives the default.
    /// </summary>
    public class RegUtils
    {
        public static string RegGetString(RegistryKey key, string name, string defaultvalue)
        {
            object value = key?.GetValue(name);
            return value == null ? defaultvalue : value.ToString();
        }

        public static int RegGetInt(RegistryKey key, string name, int defaultvalue)
        {
            int value;
            return int.TryParse(RegGetString(key, name, ""), out value) ? value : defaultvalue;
        }

        public static bool RegGetBool(RegistryKey key, string name, bool defaultvalue)
        {
            return RegGetInt(key, name, defaultvalue ? 1 : 0) != 0;
        }

        /// <summary>Names are stored UTF-7 encoded, so that any character survives in an ANSI store.</summary>
        public static string UTF7ToUnicode(string utf7)
        {
#pragma warning disable SYSLIB0001
            return Encoding.UTF7.GetString(Encoding.ASCII.GetBytes(utf7));
        }

        public static string UnicodeToUTF7(string text)
        {
            return Encoding.ASCII.GetString(Encoding.UTF7.GetBytes(text));
#pragma warning restore SYSLIB0001
        }
    }
}
