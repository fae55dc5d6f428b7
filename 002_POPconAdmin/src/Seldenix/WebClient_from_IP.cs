/*
 * A WebClient subclass that can send HTTP requests from a chosen local IP address and read a
 * response body as UTF-8 text. GetWebPage builds its request through GetWebRequest and reads the
 * response stream in 8192-byte blocks.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Seldenix
{
    public class WebClient_from_IP : WebClient
    {
        private IPAddress curAdr;
        public WebClient_from_IP(IPAddress ipAddress)
        {
            this.curAdr = ipAddress;
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest webRequest = base.GetWebRequest(address);
            // A random group name from 0 to 9999 places each request in its own connection group,
            // so a pooled connection is rarely shared between requests.
            webRequest.ConnectionGroupName = new Random().Next(0, 10000).ToString();
            // With a null address the system picks the local address; otherwise port 0 lets the
            // system choose the local port.
            if (this.curAdr != null)
            {
                ((HttpWebRequest)webRequest).ServicePoint.BindIPEndPointDelegate = ((ServicePoint servicePoint, IPEndPoint remoteEndPoint, int retryCount) => new IPEndPoint(this.curAdr, 0));
            }
            return webRequest;
        }

        public string GetWebPage(string url)
        {
            StringBuilder stringBuilder = new StringBuilder();
            byte[] array = new byte[8192];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(array.Length)];
            try
            {
                var uri = new Uri(url);
                WebRequest request = GetWebRequest(uri);
                request.Proxy = null;
                Stream responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
                string ss = null;
                int count;
                do
                {
                    count = responseStream.Read(array, 0, array.Length);
                    if (count != 0)
                    {
                        // The decoder keeps state between reads, so a UTF-8 character split across
                        // two blocks still decodes correctly.
                        int charCount = decoder.GetChars(array, 0, count, chars, 0);
                        ss = new string(chars, 0, charCount);
                        stringBuilder.Append(ss);
                    }
                } while (count > 0);
            }
            catch
            {
            }
            // Any exception is swallowed, so this returns the text read before the failure,
            // possibly empty.
            return stringBuilder.ToString();
        }
    }
}
