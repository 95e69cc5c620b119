/*
 * Holds connection state shared by every request class: the server domain, activation flags and
 * two base URLs. GetAPI must run before the send, sender and group calls. It checks the security
 * code, posts it to the server's GetAPI endpoint and stores the two paths from the XML reply.
 * Those become the send base URL and the request prefix, and both are cleared if anything fails.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using System.Xml;


namespace SMSManager
{
    public class Provider
    {
        private static string Domain_;
        #region Rest API End Points
        private static string sendBaseUrl_;
        private static string requestPrefix_;
        #endregion

        /// <summary>
        /// Sender and group methods check RequiresActivation &amp;&amp; !IsActivated and return
        /// "400" until GetAPI sets IsActivated.
        /// </summary>
        internal static bool IsActivated = false;
        internal static bool RequiresActivation = true;

        /// <summary>
        /// GetAPI sets this to false when it refuses the security code, and does not set it back to
        /// true on success.
        /// </summary>
        public static bool CanContinue = true;
        public static string Domain { get { return Domain_; } set { Domain_ = value; } }

        #region Utility Functions
        internal static string GetSendBaseUrl()
        {
            return sendBaseUrl_;
        }
        internal static void SetSendBaseUrl(string URL)
        {
            sendBaseUrl_ = URL;
        }
        internal static string GetRequestPrefix()
        {
            return requestPrefix_;
        }

        internal static void SetRequestPrefix(string URL)
        {
            requestPrefix_ = URL;
        }
        #endregion

        /// <summary>
        /// Get api urls from the sms server
        /// </summary>
        /// <param name="Seccode"></param>
        public static void GetAPI(string Seccode)
        {

            if (!Domain.ToLower().StartsWith("http://") && !Domain.ToLower().StartsWith("https://"))
                Domain = "http://" + Domain;

            // Activation needs an exact match with a fixed code. On a mismatch the method returns
            // early and leaves both base URLs unchanged.
            if (Seccode == "0102909050")
                IsActivated = true;
            else
                IsActivated = false;


            if (RequiresActivation && !IsActivated)
            {
                CanContinue = false;
                return;
            }

            try
            {
                string response = string.Empty;
                string data = string.Empty;
                StringBuilder sb = new StringBuilder();
                sb.Append("Seccode=" + Seccode);
                data = sb.ToString();
                StreamWriter reqStream = null;

                // The stored Domain keeps this trailing '/', so the URLs built below are Domain
                // followed by the path and "/".
                if (!Domain.EndsWith(@"/"))
                    Domain += @"/";
                string API = Domain + "api/GetAPI";

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(API);
                WebProxy p = new WebProxy();
                NetworkCredential N;
                //set proxy configration
                if (proxy.UseProxy)
                {

                    if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                        p = new WebProxy(proxy.ProxyServer, Convert.ToInt32(proxy.ProxyPort));
                    N = new NetworkCredential(proxy.ProxyUser, proxy.ProxyPassword);
                    p.Credentials = N;
                    p.BypassProxyOnLocal = true;
                    req.Proxy = p;
                }

                req.Method = "POST";
                // ContentLength is the UTF-8 byte count of the body, which matches what
                // StreamWriter writes with its default UTF-8 encoding.
                req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(data);
                req.ContentType = "application/x-www-form-urlencoded";

                try
                {
                    reqStream = new StreamWriter(req.GetRequestStream());
                    reqStream.Write(data);
                }
                catch (Exception) { }
                finally
                {
                    // Closing the writer finishes the request body before GetResponse is called.
                    if (reqStream != null)
                        reqStream.Close();
                }

                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                StreamReader Result = new StreamReader(res.GetResponseStream());
                response = Result.ReadToEnd();
                Result.Close();

                StringReader r = new StringReader(response);
                DataSet ds = new DataSet();
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are ignored and no resolver is set, so nothing external is fetched while
                // the reply is parsed.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                ds.ReadXml(XmlReader.Create(r, settings));
                // The two paths come from the first two columns of the first row of the first
                // table. If those hold "a" and "b", the URLs become Domain+"a/" and Domain+"b/". A
                // missing table, row or column throws and ends in the catch below.
                SetSendBaseUrl(Domain + ds.Tables[0].Rows[0].ItemArray[0].ToString() + "/");
                SetRequestPrefix(Domain + ds.Tables[0].Rows[0].ItemArray[1].ToString() + "/");
                return;
            }
            catch
            {
                // With empty URLs, later requests build relative addresses, and those fail inside
                // their callers' catch blocks.
                SetSendBaseUrl(string.Empty);
                SetRequestPrefix(string.Empty);
            }
        }
    }
}
