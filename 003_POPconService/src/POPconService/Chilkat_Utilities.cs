using System.Text.RegularExpressions;
using Chilkat;

namespace POPconService
{
    public class Chilkat_Utilities
    {
        /// <summary>
        /// The first error reply (4xx or 5xx) of the mailman's SMTP dialogue. "[no connection]"
        /// when the server gave none: it could not be reached or the connection was lost.
        /// </summary>
        public static string get_smtp_first_error_in_answers_from_mailman(MailMan mailman)
        {
            foreach (string line in mailman.SmtpSessionLog.Split('\n'))
            {
                if (Regex.IsMatch(line.Trim(), "^[45][0-9][0-9]([ -]|$)")) return line.Trim();
            }
            return "[no connection]";
        }
    }
}
