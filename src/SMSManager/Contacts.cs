/*
 * Adds phone numbers to a group on the remote service. It builds a GET query from the stored
 * account credentials, the group id, the return type, the numbers and an optional name, then sends
 * it through the optional proxy settings. On success it returns the trimmed response body, and on
 * any exception an empty string.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Data;

namespace SMSManager
{
    public class Contacts
    {
        /// <summary>
        /// Null becomes empty; all other text is percent-encoded, so an &amp; or = inside a value
        /// is sent as data rather than starting a new parameter.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }

        #region "Insert"
        public static string Insert(string GroupID , string numbers , string returnType , string name ="")
        {
            // Stops before any network call when activation is required but missing, returning a
            // resource string instead of a server reply.
            if (Provider.RequiresActivation && !Provider.IsActivated)
            {
                return ResourceStrings.GetString(1394800177);
            }

            var url = "";
            WebRequest request = null;
            string Result = string.Empty;
            try
            {
                 url = Provider.GetRequestPrefix() +
                                        ResourceStrings.GetString(1394799666) +
                                                    EscapeQueryValue(User.UserName) + 
                                                       ResourceStrings.GetString(1394800225)  + 
                                                                      EscapeQueryValue(User.Password) + 
                                                                           ResourceStrings.GetString(1394799635) + 
                                                                                 EscapeQueryValue(GroupID) + 
                                                                                      ResourceStrings.GetString(1394800199) +
                                                                                                EscapeQueryValue(returnType) +
                                                                                                               ResourceStrings.GetString(1394799623) + 
                                                                                                                     EscapeQueryValue(numbers);

                // Only an empty name skips the parameter; a null name passes this test and adds
                // the parameter with an empty value, because EscapeQueryValue maps null to empty.
                if(name != string.Empty)
                    url = url + ResourceStrings.GetString(1394800208) + EscapeQueryValue(name);

                     
                request = WebRequest.Create(url);

                 // start proxy
                WebProxy myProxy = new WebProxy();
                // Without UseProxy the request keeps its default proxy. With it, server and port
                // replace the default only when both are non-empty, otherwise an address-less
                // WebProxy is set; credentials and local bypass apply in both cases.
                if (proxy.UseProxy == true)
                {
                    if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                    {
                        // Convert.ToInt32 throws on a non-numeric port, and the catch below turns
                        // that into an empty result.
                        myProxy = new WebProxy(proxy.ProxyServer, Convert.ToInt32(proxy.ProxyPort));
                    }
                    NetworkCredential myNetworkCredential = new NetworkCredential(proxy.ProxyUser, proxy.ProxyPassword);
                    myProxy.Credentials = myNetworkCredential;
                    myProxy.BypassProxyOnLocal = true;
                    request.Proxy = myProxy;
                }
                // end proxy

                // Get Result

                using (StreamReader strResult = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    return strResult.ReadToEnd().Trim();
                }

            }
            catch (Exception)
            {
            }
            // Reached only after an exception, since success returns inside the using block, so an
            // empty string means building, sending or reading the request threw.
            return Result;
        } 
        #endregion
    }
   
}
