// Stand-in for the Chilkat .NET component (commercial, not served by any package registry).
// It has only the members POPcon calls and hands the real work to MailKit/MimeKit and System.Net.
//
// Http, HttpRequest, HttpResponse: a form POST through System.Net's HttpWebRequest (used for
// the OAuth2 token refresh).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Chilkat
{
    public class HttpRequest
    {
        internal readonly List<KeyValuePair<string, string>> Params = new List<KeyValuePair<string, string>>();

        public string HttpVerb { get; set; } = "GET";
        public string Path { get; set; } = "/";

        public void AddParam(string name, string value)
        {
            Params.Add(new KeyValuePair<string, string>(name ?? "", value ?? ""));
        }
    }

    public class HttpResponse
    {
        internal HttpResponse(int statusCode, string bodyStr)
        {
            StatusCode = statusCode;
            BodyStr = bodyStr;
        }

        public int StatusCode { get; private set; }
        public string BodyStr { get; private set; }
    }

    public class Http
    {
        /// <summary>
        /// POSTs the request's params as application/x-www-form-urlencoded to url. Any HTTP
        /// status (also 4xx/5xx) gives a response; null when no response could be had.
        /// </summary>
        public HttpResponse PostUrlEncoded(string url, HttpRequest req)
        {
            try
            {
                string form = string.Join("&", req.Params.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
                byte[] body = Encoding.UTF8.GetBytes(form);
                HttpWebRequest web = (HttpWebRequest)WebRequest.Create(url);
                web.Method = "POST";
                web.ContentType = "application/x-www-form-urlencoded";
                web.ContentLength = body.Length;
                using (Stream stream = web.GetRequestStream())
                    stream.Write(body, 0, body.Length);

                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)web.GetResponse();
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                {
                    Encoding encoding = Encoding.UTF8;
                    try
                    {
                        if (!string.IsNullOrEmpty(response.CharacterSet))
                            encoding = Encoding.GetEncoding(response.CharacterSet);
                    }
                    catch
                    {
                    }
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                        return new HttpResponse((int)response.StatusCode, reader.ReadToEnd());
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
