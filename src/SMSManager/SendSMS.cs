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
                string userName = User.UserName;
                string password = User.Password;
                string sender = SenderName;
                string messageText = MsgText;

                //Append all sms parametrs 
                System.Text.StringBuilder sb = new StringBuilder();
                sb.Append(String.Format("{0}Username={1}&Password={2}&Numders=", string.Empty, WebUtility.UrlEncode(userName), WebUtility.UrlEncode(password)));
                sb.Append(WebUtility.UrlEncode(Numders));
                sb.Append(String.Format("&Message={0}", WebUtility.UrlEncode(messageText)));
                sb.Append(String.Format("&Sender={0}", WebUtility.UrlEncode(sender)));
                sb.Append("&send_date=" + (string.IsNullOrEmpty(msgDate) ? "isNow" : WebUtility.UrlEncode((msgDate + " " + msgTime).Trim())));

                string browser = sb.ToString();
                StreamWriter reqStream = null;

                string xxx = Provider.GetSendBaseUrl() + "api/SendMessage";
                //create http request
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(xxx);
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
                req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(browser);
                req.ContentType = "application/x-www-form-urlencoded";

                using (reqStream)
                {
                    try
                    {
                        //Write smsdata to httpRequest
                        reqStream = new StreamWriter(req.GetRequestStream());
                        reqStream.Write(browser);

                    }
                    catch (Exception ex) { }
                    finally
                    {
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

                return response;

            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
