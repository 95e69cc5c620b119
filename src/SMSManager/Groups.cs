/*
 * Creates and lists contact groups on the remote service through GET queries that carry the stored
 * credentials as escaped parameters. The insert methods add a main group, or a sub group tied to a
 * main group id. The list methods fetch main or sub groups in a requested return type that
 * defaults to "xml". Of the four, only InsertMainGroup checks provider activation first. Each
 * method applies the shared proxy settings and returns the trimmed reply on success, or an empty
 * string on any exception.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Data;

namespace SMSManager
{
    public class Groups
    {
        #region "Main Group"
        public static string InsertMainGroup(string GroupName, string returnType)
        {
            // Returns the same resource string as Contacts.Insert when activation is required but
            // missing, without touching the network.
            if (Provider.RequiresActivation && !Provider.IsActivated)
            {
                return ResourceStrings.GetString(1394800177);
            }

            var url = "";
            WebRequest request = null;
            string Result = string.Empty;
            try
            {
                // The group name goes out under the same parameter resource that Contacts.Insert
                // uses for the optional contact name, and the return type under the same resource
                // as well.
                url = Provider.GetRequestPrefix() + ResourceStrings.GetString(1394800134) + 
                                           EscapeQueryValue(User.UserName) +
                                              ResourceStrings.GetString(1394800225) +  EscapeQueryValue(User.Password) 
                                              + ResourceStrings.GetString(1394800208) + EscapeQueryValue(GroupName) + ResourceStrings.GetString(1394800199) + EscapeQueryValue(returnType);
                          

                request = WebRequest.Create(url);
                

                 // start proxy
                WebProxy myProxy = new WebProxy();
                // Server and port replace the default proxy only when both are non-empty;
                // otherwise an address-less WebProxy carries the credentials and the local bypass.
                if (proxy.UseProxy == true)
                {
                    if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                    {
                        // A non-numeric port makes Convert.ToInt32 throw, so the method returns an
                        // empty string.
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
            // Reached only through the catch, since a successful read returns inside the using
            // block.
            return Result;
        }
        #endregion

        #region "Sub Group"
        public static string InsertSubGroup(int MainGroupID, string GroupName , string returnType)
        {
            // Unlike InsertMainGroup, no activation check precedes this request.
            var url = "";
            WebRequest request = null;
            string Result = string.Empty;
            try
            {
                // MainGroupID is appended without escaping, since int formatting yields only
                // digits and possibly a negative sign.
                url = Provider.GetRequestPrefix() + ResourceStrings.GetString(1394800308) +  EscapeQueryValue(User.UserName) +
                                              ResourceStrings.GetString(1394800225) +  EscapeQueryValue(User.Password) 
                                              + ResourceStrings.GetString(1394800208) + EscapeQueryValue(GroupName) 
                                              + ResourceStrings.GetString(1394800199) +
                                                        EscapeQueryValue(returnType) + ResourceStrings.GetString(1394800279) + MainGroupID;
                     
                request = WebRequest.Create(url);
               

                 // start proxy
                WebProxy myProxy = new WebProxy();
                if (proxy.UseProxy == true)
                {
                    if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                    {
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
                    // The reply is returned as text without checking its content, so server-side
                    // errors come back as ordinary strings.
                    return strResult.ReadToEnd().Trim();
                }

            }
            catch (Exception)
            {
            }
            return Result;
        } 
        #endregion
        #region "Show Group"
        /// <summary>
        /// returnType defaults to "xml" and is sent escaped; the reply is returned as text without
        /// parsing.
        /// </summary>
        public static string  GetMainGroups( string returnType = "xml")
        {
         
            var url = "";
        
            string Result = string.Empty;
            try
            {
               
                url = Provider.GetRequestPrefix() + ResourceStrings.GetString(1394800260) +
                                        EscapeQueryValue(User.UserName) +
                                        ResourceStrings.GetString(1394800225) +  EscapeQueryValue(User.Password)
                                              + ResourceStrings.GetString(1394800199) +                                        
                                      EscapeQueryValue(returnType);

                // The request is local to the try block, so a failure in Create or in the proxy
                // setup lands in the same catch.
                var    request = WebRequest.Create(url);

                 // start proxy
                WebProxy myProxy = new WebProxy();
                if (proxy.UseProxy == true)
                {
                    if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                    {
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
            // An empty string here always means an exception occurred, as a successful call
            // returns the server text.
            return Result;
        }

        /// <summary>
        /// No main group id is sent, unlike InsertSubGroup.
        /// </summary>
        public static string GetSubGroups(string returnType = "xml")
        {
            var url = "";
            string Result = string.Empty;
            try
            {
                url = Provider.GetRequestPrefix() + ResourceStrings.GetString(1394800358) +
                                        EscapeQueryValue(User.UserName) +
                                        ResourceStrings.GetString(1394800225) +   EscapeQueryValue(User.Password)
                                              + ResourceStrings.GetString(1394800199) + EscapeQueryValue(returnType);

                var request = WebRequest.Create(url);

                 // start proxy
                WebProxy myProxy = new WebProxy();
                if (proxy.UseProxy == true)
                {
                    if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                    {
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
                    // Trimming removes surrounding whitespace from the reply before it is
                    // returned.
                    return strResult.ReadToEnd().Trim();
                }

            }
            catch (Exception)
            {
            }
            return Result;
        }

        #endregion

        /// <summary>
        /// Null becomes empty, so a missing username, password or name still yields a well-formed
        /// query.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }
    }
}
