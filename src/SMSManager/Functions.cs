/*
 * Wraps account-level calls to the remote service: a reachability probe, credential checks that
 * parse an XML reply into a DataSet and fill the static User fields, a balance query, and a raw
 * GET for any URL. Each call builds its request the same way, percent-encoding query values and
 * applying the shared proxy settings, then reads the whole response. CheckUser and GetUser call
 * GetBalance after a status of 104, so they depend on the balance endpoint as well. Most methods
 * catch every exception and return a default value, while GetBalance lets exceptions reach its
 * caller.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Data;
using System.Xml;

namespace SMSManager
{
    public class Functions
    {
        #region "Public Functions"
        /// <summary>
        /// Test url 
        /// </summary>
        /// <param name="url">for exemple : http://www.google.com</param>
        /// <returns></returns>
        public static bool chekURL(string url)
        {
            WebRequest request = null;
            bool Result = false;
            try
            {
                // WebRequest.Create throws on a malformed or unsupported URL, and the catch maps
                // that to false.
                request = WebRequest.Create(url);

                 // start proxy
                WebProxy myProxy = new WebProxy();

                // Proxy handling matches the other request methods: server and port apply only
                // when both are non-empty, and credentials and local bypass are set whenever
                // UseProxy is true.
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
                using (StreamReader r = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    // The body is read and discarded, so true means a response arrived and was
                    // read to the end; GetResponse throws for HTTP error statuses, which therefore
                    // also give false.
                    r.ReadToEnd();
                }

                Result = true;
            }
            catch (Exception)
            {
            }
            return Result;
        }
        /// <summary>
        /// Check username and password against the API
        /// </summary>
        /// <returns></returns>
        public static bool CheckUser()
        {
            var url = "";
            WebRequest request = null;

            bool Result = false;
            try
            {
                // Builds the same login query as GetUser, so both parse the same reply layout.
                url = Provider.GetRequestPrefix() +
                                        ResourceStrings.GetString(1394798733) + 
                                         EscapeQueryValue(User.UserName) +
                                              ResourceStrings.GetString(1394800225) +
                                                 EscapeQueryValue(User.Password) + ResourceStrings.GetString(1394798817);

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
                // start read data
                    string str = strResult.ReadToEnd();
                    StringReader std = new StringReader(str);
                    DataSet ds = new DataSet();
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are ignored and no resolver is set, so external references in the reply
                    // are not followed while it is parsed.
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    ds.ReadXml(XmlReader.Create(std, settings));

                    // The status code sits in the first column of the first row of the first
                    // table; a missing table or a non-numeric value throws and ends in the catch
                    // with false.
                    int Status = int.Parse(ds.Tables[0].Rows[0].ItemArray[0].ToString());
                    if (Status == 104)
                    {
                        //all right
                        Result = true;
                        // With status 104, the second table's first row supplies ID, name, email
                        // and mobile from columns 0, 1, 3 and 5.
                        User.ID = int.Parse(ds.Tables[1].Rows[0].ItemArray[0].ToString());
                        User.Name = ds.Tables[1].Rows[0].ItemArray[1].ToString();
                        User.Email = ds.Tables[1].Rows[0].ItemArray[3].ToString();
                        User.Mobile = ds.Tables[1].Rows[0].ItemArray[5].ToString();
                        // Result is already true here, so if GetBalance throws, the exception is
                        // swallowed and CheckUser still returns true with the other User fields
                        // already updated.
                        User.Balance = GetBalance();
                    }
                    else
                    {
                        //username or pass is incorrect
                        Result = false;
                    }
                }
            }
            catch (Exception)
            {
            }
            return Result;
        }
        /// <summary>
        /// Returns the server's message text from column 1 of the status row and passes the status
        /// through Code; on any exception Code is 0 and a fixed resource string is returned.
        /// </summary>
        public static string GetUser(out int Code)
        {
            var url = "";
            WebRequest request = null;
            string Result = string.Empty;
            try
            {
                url = Provider.GetRequestPrefix() +
                                    ResourceStrings.GetString(1394798733) +   EscapeQueryValue(User.UserName) +
                                                 ResourceStrings.GetString(1394800225) +  EscapeQueryValue(User.Password) + ResourceStrings.GetString(1394798817);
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
                // start read data
                    Result =  strResult.ReadToEnd();
                    // Result first holds the whole body for parsing and is replaced by the message
                    // column further down.
                    StringReader std = new StringReader(Result);
                    DataSet ds = new DataSet();
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    ds.ReadXml(XmlReader.Create(std, settings));

                    int Status = int.Parse(ds.Tables[0].Rows[0].ItemArray[0].ToString());
                    if (Status == 104)
                    {
                        //all right
                        User.ID = int.Parse(ds.Tables[1].Rows[0].ItemArray[0].ToString());
                        User.Name = ds.Tables[1].Rows[0].ItemArray[1].ToString();
                        User.Email = ds.Tables[1].Rows[0].ItemArray[3].ToString();
                        User.Mobile = ds.Tables[1].Rows[0].ItemArray[5].ToString();
                        User.Balance = GetBalance();
                    }
                    // Overwritten with the message column whatever the status, so callers check
                    // Code to tell success from failure.
                    Result = ds.Tables[0].Rows[0].ItemArray[1].ToString();
                    Code = Status;
                }
            }
            catch (Exception)
            {
                // C# requires an out parameter to be set on every normal return path, hence the
                // assignment here as well.
                Code = 0;
                Result = ResourceStrings.GetString(1394798803);
            }
            return Result;
        }
        /// <summary>
        /// show balance for User after call CheckUser()
        /// </summary>
        /// <returns>current balance after check user</returns>
        public static decimal GetBalance()
        {
            // Unlike the other calls, this query is built on the send base URL rather than the
            // request prefix.
            string url = Provider.GetSendBaseUrl() +
                                     ResourceStrings.GetString(1394798898) +
                                           EscapeQueryValue(User.UserName) +
                                                 ResourceStrings.GetString(1394800225) +
                                                        EscapeQueryValue(User.Password);
            WebRequest request = WebRequest.Create(url);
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
            decimal Result;
            // No try/catch: network errors and a reply that Convert.ToDecimal cannot parse reach
            // the caller. Convert.ToDecimal uses the current culture, so the server's decimal
            // separator must match the machine's culture.
            using (StreamReader strResult = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                string str = strResult.ReadToEnd().Trim();
                Result = Convert.ToDecimal(str);
            }

            return Result;
        }
        /// <summary>
        /// Sends a GET to any caller-supplied URL with the shared proxy settings but no
        /// credentials, and returns the trimmed body, or an empty string if anything throws.
        /// </summary>
        public static string PublicFunction(string url)
        {
            WebRequest request = null;
            string Result = string.Empty;
            try
            {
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
                using (StreamReader r = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    return r.ReadToEnd().Trim();
                }
            }
            catch (Exception)
            {
            }
            return Result;
        }
        #endregion

        /// <summary>
        /// Same null-to-empty percent-encoding as the copies in Contacts and Groups.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }

    }
}
