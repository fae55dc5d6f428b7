using System;
using System.DirectoryServices;

namespace POPconService
{
    public class Exchange_AD
    {
        /// <summary>
        /// Asks the directory (Config.AD_LDAP_Path, empty for the machine's own domain) whether an
        /// object with a mailbox holds the address. When no directory can be asked, the reason
        /// goes to the debug log and the address counts as existing, so the message still goes to
        /// its recipient.
        /// </summary>
        public static bool Mailaddress_exists_in_AD_with_Mailbox(string address)
        {
            try
            {
                string path = PService.Config.AD_LDAP_Path;
                using (DirectoryEntry root = path == "" ? new DirectoryEntry() : new DirectoryEntry(path))
                using (DirectorySearcher searcher = new DirectorySearcher(root))
                {
                    string a = address.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29");
                    // a mailbox is an object with a mailbox database (homeMDB); contacts have none
                    searcher.Filter = "(&(|(mail=" + a + ")(proxyAddresses=smtp:" + a + "))(homeMDB=*))";
                    return searcher.FindOne() != null;
                }
            }
            catch (Exception ex)
            {
                POPconLogWriter.debuglog("Directory lookup of " + address + " not possible, delivering as addressed: " + ex.Message);
                return true;
            }
        }
    }
}
