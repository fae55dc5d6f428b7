/*
 * Keeps, for one account, the list of messages already downloaded, and stores it as XML in a file
 * beside the running assembly whose name is built from AccountID. Read_from_file copies that file
 * to a ".filtered" temporary with "&#x" rewritten, deserializes the copy into msgs, then deletes
 * it. Write_to_file normalizes and re-encodes every message field in place, then serializes msgs
 * over the same file. Both methods share msgs and AccountID, and AccountID picks the file, so it
 * must be set before either call. Errors are logged rather than thrown, and a call lasting more
 * than five whole seconds is logged as slow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Text.RegularExpressions;
using POPconService;



namespace POPcon
{
    public class cMessages_already_downloaded
    {
        /// <summary>
        /// Becomes part of the file name, so two instances with the same AccountID read and write
        /// the same file.
        /// </summary>
        public string AccountID = "";
        /// <summary>
        /// Both constructors replace the null with an empty list, so the methods below can use it
        /// without a null check.
        /// </summary>
        public List<cMessage_already_downloaded> msgs = null;

        /// <summary>
        /// private - must supply matching AccountID 
        /// </summary>

        private cMessages_already_downloaded()
        {
            AccountID = "not initialized";
            msgs = new List<cMessage_already_downloaded>();
         }

        /// <summary>
        /// public constructor that forces AccountID to be initialized.
        /// </summary>

        public cMessages_already_downloaded(string theAccountID)
        {
            AccountID = theAccountID;
            msgs = new List<cMessage_already_downloaded>();
        }


        /// <summary>
        /// Turns null into an empty string. Otherwise the pattern is applied to the input with a
        /// space put in front, and the result is returned with leading and trailing whitespace
        /// trimmed.
        /// </summary>
        private string only_ASCII(string inp)
        {
            if (inp == null)
                return "";
            return Regex.Replace(" "+inp, "^[\\w\\.@\\-\\+=|\\\\<>#$*;_%^&{}\\[\\]:,\\?/()~!`]", "").Trim();
        }



        /// <summary>
        /// Changes the messages in msgs in place. Write_to_file calls it first, so from, to and
        /// subject are never null when they reach Encoding.GetBytes.
        /// </summary>
        public void Normalize()
        {
            // from, to and subject: replace missing values with empty strings and clean them
            foreach(cMessage_already_downloaded theMessage in this.msgs)
            {
                if (theMessage.from == null)
                    theMessage.from = "";
                if (theMessage.to == null)
                    theMessage.to = "";
                if (theMessage.subject == null)
                    theMessage.subject = "";

                theMessage.from = only_ASCII(theMessage.from);
                theMessage.to = only_ASCII(theMessage.to);
                theMessage.subject = only_ASCII(theMessage.subject);
            
            }
        }


        public void Read_from_file()
        {
            DateTime BeforeReadTime = DateTime.Now;

            string binPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string fullpath = binPath + @"\" + "uids_" + this.AccountID + ".dat";
            string filtered_fullpath = fullpath + ".filtered";


            // Removes a temporary file left behind by an earlier call whose deserialization
            // failed, because that path skips the delete further down.
            if (File.Exists(filtered_fullpath))
                File.Delete(filtered_fullpath);

            // Prior to reading with XmlSerializer
            // ensure that we do not have &#x in UID string
            // which is the result of the default UID encoding.
            // We must remove this from the file, else deserializing the file fails
            // with an exception about an invalid XML entity.

            string orig_str;
            try
            {
                if (File.Exists(fullpath) == false)
                {
                    // With no stored file the list starts empty, and the method returns before the
                    // timing check.
                    msgs = new List<cMessage_already_downloaded>();
                    return;
                }

                StreamWriter wr = new StreamWriter(filtered_fullpath);
                using (StreamReader sr = new StreamReader(fullpath))
                {
                    while ((orig_str = sr.ReadLine()) != null)
                    {
                        // Turns every "&#x" into "?", so "&#x1F;" becomes "?1F;". XmlSerializer
                        // would reject such a character reference, so UIDs that held one are
                        // stored altered from here on.
                        wr.WriteLine(orig_str.Replace("&#x", "?"));
                    }
                }
                wr.Close();
            }

            catch(Exception ex)
            {
                POPconLogWriter.exceptionlog("cMessages_already_download.Read_from_file - filtering exception: "+ ex.ToString());
                // On a filtering failure msgs is left as it was, and the slow-read log is skipped.
                return;
            }

            try
            {
                // Deserializes the list type directly, so the file's root element must match what
                // Write_to_file serializes.
                XmlSerializer xmlSer = new XmlSerializer(typeof(List<cMessage_already_downloaded>));

                using (TextReader textReader = new StreamReader(filtered_fullpath))
                    msgs = (List<cMessage_already_downloaded>)xmlSer.Deserialize(textReader);
                POPconLogWriter.debuglog("cMessages_already_download.Read_from_file - read " + msgs.Count.ToString() + " messages (for " + this.AccountID +")");

                // Runs only after a successful parse. On failure the temporary file stays until
                // the next read deletes it.
                if (File.Exists(filtered_fullpath))
                    File.Delete(filtered_fullpath);


            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog("Exception in cMessages_already_download.Read_from_file (for " + this.AccountID + "): " + ex.ToString());
            }
            // The cast truncates, so 5.9 seconds counts as 5 and is not logged, while 6 seconds
            // is.
            int AfterReadTime = (int)(DateTime.Now - BeforeReadTime).TotalSeconds;
            if (AfterReadTime > 5)
                POPconLogWriter.debuglog("Slow cMessages_already_download.Read_from_file (for " + this.AccountID + "): " + AfterReadTime.ToString() + " seconds");

        }

        public void Write_to_file()
        {
            DateTime BeforeWriteTime = DateTime.Now;

            // msgs.Count is read before the try block, so a null msgs would throw here without
            // being logged.
            POPconLogWriter.debuglog("cMessages_already_download.Write_to_file - writing " + msgs.Count.ToString() + " messages (for " + AccountID + ")");

            string binPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The same path that Read_from_file reads, so a write replaces the stored file
            // completely.
            string fullpath = binPath + @"\" + "uids_" + this.AccountID + ".dat";
            try
            {

                POPconLogWriter.debuglog("normalizing...");
                // Must run before the encoding loop, because it replaces null from, to and subject
                // with empty strings.
                this.Normalize();
                POPconLogWriter.debuglog("testing normalisation...");
 
                // Re-encode each field as UTF8. On failure the error is logged;
                // the UID is kept as it is, the other fields become "[non-Ascii]".

                foreach (cMessage_already_downloaded theMessage in msgs)
                {
                    try
                    {
                        // The UID is not normalized. If it is null, GetBytes throws, the exception
                        // is logged, and the UID keeps its value.
                        theMessage.UID = Encoding.UTF8.GetString(Encoding.Default.GetBytes(theMessage.UID));
                    }
                    catch (Exception ex)
                    {
                        POPconLogWriter.exceptionlog("Exception in cMessages_already_download.Write_to_file (for " + this.AccountID + "): " + ex.ToString());
                        POPconLogWriter.exceptionlog("UID: " + theMessage.UID);
                        POPconLogWriter.exceptionlog("From: " + theMessage.from);
                        POPconLogWriter.exceptionlog("To: " + theMessage.to);
                        POPconLogWriter.exceptionlog("Subject: " + theMessage.subject);

                    }
                    try
                    {
                        theMessage.from = Encoding.UTF8.GetString(Encoding.Default.GetBytes(theMessage.from));
                    }
                    catch (Exception ex)
                    {
                        // Set before the log lines, so the log shows "[non-Ascii]" rather than the
                        // value that failed.
                        theMessage.from = "[non-Ascii]";
                        POPconLogWriter.exceptionlog("Exception in cMessages_already_download.Write_to_file (for " + this.AccountID + "): " + ex.ToString());
                        POPconLogWriter.exceptionlog("UID: " + theMessage.UID);
                        POPconLogWriter.exceptionlog("From: " + theMessage.from);
                        POPconLogWriter.exceptionlog("To: " + theMessage.to);
                        POPconLogWriter.exceptionlog("Subject: " + theMessage.subject);
                    }
                    try
                    {
                        theMessage.to = Encoding.UTF8.GetString(Encoding.Default.GetBytes(theMessage.to));
                    }
                    catch (Exception ex)
                    {
                        theMessage.to = "[non-Ascii]";
                        POPconLogWriter.exceptionlog("Exception in cMessages_already_download.Write_to_file (for " + this.AccountID + "): " + ex.ToString());
                        POPconLogWriter.exceptionlog("UID: " + theMessage.UID);
                        POPconLogWriter.exceptionlog("From: " + theMessage.from);
                        POPconLogWriter.exceptionlog("To: " + theMessage.to);
                        POPconLogWriter.exceptionlog("Subject: " + theMessage.subject);

                    }
                    try
                    {
                        theMessage.subject = Encoding.UTF8.GetString(Encoding.Default.GetBytes(theMessage.subject));
                    }
                    catch (Exception ex)
                    {
                        theMessage.subject = "[non-Ascii]";
                        POPconLogWriter.exceptionlog("Exception in cMessages_already_download.Write_to_file (for " + this.AccountID + "): " + ex.ToString());
                        POPconLogWriter.exceptionlog("UID: " + theMessage.UID);
                        POPconLogWriter.exceptionlog("From: " + theMessage.from);
                        POPconLogWriter.exceptionlog("To: " + theMessage.to);
                        POPconLogWriter.exceptionlog("Subject: " + theMessage.subject);

                   }
                }
                // Any exception from here through the write goes to the outer catch, and the file
                // may be left partly written.
                XmlSerializer xmlSer = new XmlSerializer(typeof(List<cMessage_already_downloaded>));
                

                TextWriter textWriter = new StreamWriter(fullpath);
                // Writes the whole list in one call, in the format Read_from_file expects when it
                // deserializes the file.
                xmlSer.Serialize(textWriter, msgs);
                textWriter.Close();

                
            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog("Exception in cMessages_already_download.Write_to_file (for " + this.AccountID + "): " + ex.ToString());
            }

            // Measured even when the write failed, so a slow failure is logged as well.
            int AfterWriteTime = (int)(DateTime.Now - BeforeWriteTime).TotalSeconds;
            if (AfterWriteTime > 5)
                POPconLogWriter.debuglog("Slow cMessages_already_download.Write_to_file (for " + this.AccountID + "): " + AfterWriteTime.ToString() + " seconds");
  
        }


    }

}
