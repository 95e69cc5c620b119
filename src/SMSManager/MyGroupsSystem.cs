/*
 * Registers a number in a group with a single GET to the provider's group API. It uses the request
 * prefix stored by Provider.GetAPI and the shared proxy settings, and returns the server's reply
 * text trimmed.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;

namespace SMSManager
{
    public class MyGroupsSystem
    {
        /// <summary>
        /// Returns "400" without any request when activation is required but has not happened. Any
        /// request or read failure returns an empty string, which looks the same as an empty reply.
        /// </summary>
        public static string Register(string groupnum, string number)
        {
            string API;
            string msg = string.Empty;
            if (Provider.RequiresActivation && !Provider.IsActivated)
                return "400";
            try
            {

                // Both values are URL-encoded so characters such as '&' or '+' stay inside their
                // own parameters. If GetAPI failed, the prefix is empty, so Create gets a relative
                // address and throws, and the method returns an empty string.
                API = Provider.GetRequestPrefix() + "/account/APIs/SMSAPIMyGroups.asp?Type=RegisterNumber&Groupnumber=" + WebUtility.UrlEncode(groupnum) + "&Number=" + WebUtility.UrlEncode(number);
                WebRequest request = WebRequest.Create(API);
                WebProxy p = new WebProxy();
                NetworkCredential N;
                //Set Proxy Configration
                if (proxy.UseProxy)
                {

                    // The server and port replace the default proxy only when both are non-empty.
                    // ProxyPort must parse as an integer, otherwise Convert throws and the method
                    // returns an empty string.
                    if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                        p = new WebProxy(proxy.ProxyServer, Convert.ToInt32(proxy.ProxyPort));
                    N = new NetworkCredential(proxy.ProxyUser, proxy.ProxyPassword);
                    p.Credentials = N;
                    p.BypassProxyOnLocal = true;
                    request.Proxy = p;
                }

                //Get response from API
                StreamReader myResponse = new StreamReader(request.GetResponse().GetResponseStream());

                using (myResponse)
                {
                    msg = myResponse.ReadToEnd().Trim();
                }

                return msg;
            }
            catch (Exception) { }

            return msg;

        }

    }
}
