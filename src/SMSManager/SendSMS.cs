/*
 * Sends one SMS request. It builds a URL-encoded form body from the shared User credentials, the
 * recipient list, the text, the sender name and an optional schedule. It posts the body to the
 * send base URL from Provider.GetAPI through the shared proxy settings. It returns the raw reply
 * text, or an empty string on any exception.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

namespace SMSManager
{
    public class SendSMS
    {
        public static string Send(string Numders, string SenderName, string MsgText, bool IsArabic, string msgDate = "", string msgTime = "")
        {
            try
            {
                //Append all sms parametrs 
                StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("Username={0}&Password={1}&Numders=", WebUtility.UrlEncode(User.UserName), WebUtility.UrlEncode(User.Password)));
                // The whole recipient string goes in one value, so a comma-joined list such as
                // FilterNumbers produces is sent in a single request.
                sb.Append(WebUtility.UrlEncode(Numders));
                sb.Append(String.Format("&Message={0}", WebUtility.UrlEncode(MsgText)));
                sb.Append(String.Format("&Sender={0}", WebUtility.UrlEncode(SenderName)));
                // With no date the server receives "isNow". Otherwise the date and time are joined
                // by a space and trimmed, so an empty msgTime sends the date alone.
                sb.Append("&send_date=" + (string.IsNullOrEmpty(msgDate) ? "isNow" : WebUtility.UrlEncode((msgDate + " " + msgTime).Trim())));

                string data = sb.ToString();
                StreamWriter reqStream = null;

                // If GetAPI failed, the base URL is empty. Create then gets the relative
                // "api/SendMessage" and throws, and the method returns an empty string.
                string API = Provider.GetSendBaseUrl() + "api/SendMessage";
                //create http request
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(API);
                //Setup proxy configration
                if (proxy.UseProxy)
                {
                    WebProxy p = new WebProxy();
                    if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                        p = new WebProxy(proxy.ProxyServer, Convert.ToInt32(proxy.ProxyPort));
                    NetworkCredential N = new NetworkCredential(proxy.ProxyUser, proxy.ProxyPassword);
                    p.Credentials = N;
                    p.BypassProxyOnLocal = true;
                    req.Proxy = p;
                }

                req.Method = "POST";
                // This is the UTF-8 byte count of the body, which matches StreamWriter's default
                // encoding.
                req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(data);
                req.ContentType = "application/x-www-form-urlencoded";

                using (reqStream)
                {
                    try
                    {
                        //Write smsdata to httpRequest
                        reqStream = new StreamWriter(req.GetRequestStream());
                        reqStream.Write(data);

                    }
                    catch (Exception) { }
                    finally
                    {
                        // Closing the writer in finally finishes the request body before
                        // GetResponse is called below.
                        if (reqStream != null)
                            reqStream.Close();
                    }
                }


                //Get Response
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                StreamReader Result = null;
                string response;
                //Read The Response
                using (Result)
                {
                    Result = new StreamReader(res.GetResponseStream());
                    response = Result.ReadToEnd();
                    Result.Close();
                }

                // The reply is returned unparsed, so callers must interpret its content
                // themselves.
                return response;

            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
