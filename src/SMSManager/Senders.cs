/*
 * Reads and creates sender names through the provider's request-prefix API. GetSenders loads the
 * reply into a DataSet and builds a Sender from each row of every table not named "Result".
 * AddSender submits one new name and returns the reply text. Both rely on Provider.GetAPI having
 * set the prefix, and on the shared User credentials and proxy settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using System.Data;
using System.IO;


namespace SMSManager
{
    public class Senders
    {
        /// <summary>
        /// Activated is the first member, so it is also the default value, and a Sender built from
        /// unrecognized state text ends up with this status.
        /// </summary>
        public enum SenderStatus { Activated, DeActivated, New};
        /// <summary>
        /// Never throws. A failed request returns an empty list. A bad row stops reading its own
        /// table, but rows already added are kept and later tables are still read.
        /// </summary>
        public static List<Sender> GetSenders(string returnType = "xml")
        {
            //Initailize
            List<Sender> Senders = new List<Sender>();
            try
            {
                // Credentials are sent URL-encoded in the query string. The DataSet parse below
                // expects XML, which is why returnType defaults to "xml".
                string API = Provider.GetRequestPrefix() + "?Type=GetSenders&Username=" + WebUtility.UrlEncode(User.UserName) + @"&Password=" + WebUtility.UrlEncode(User.Password) + "&returnType="+WebUtility.UrlEncode(returnType);

                WebRequest request = WebRequest.Create(API);
               
                WebProxy p = new WebProxy();
                    //Set Proxy Config
                    if (proxy.UseProxy)
                    {
                        
                        if (proxy.ProxyServer != string.Empty && proxy.ProxyPort != string.Empty)
                            p = new WebProxy(proxy.ProxyServer, Convert.ToInt32(proxy.ProxyPort));
                        NetworkCredential N = new NetworkCredential(proxy.ProxyUser, proxy.ProxyPassword);
                        p.Credentials = N;
                        p.BypassProxyOnLocal = true;
                        request.Proxy = p;
                    }
                    //Get Response
                    StreamReader myResponse = new StreamReader(request.GetResponse().GetResponseStream());

                    using (myResponse)
                    {


                        string XMLResult = myResponse.ReadToEnd().Trim();
                        StringReader r = new StringReader(XMLResult);
                        DataSet ds = new DataSet();
                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.DtdProcessing = DtdProcessing.Ignore;
                        settings.XmlResolver = null;
                        ds.ReadXml(XmlReader.Create(r, settings));

                        foreach (DataTable dtables in ds.Tables)//each table in result (one table)
                        {
                            // The table named "Result" is skipped, and every other table is
                            // treated as sender rows.
                            if (dtables.TableName != "Result")
                            {
                                // This try wraps the whole row loop, so the first row that fails
                                // int.Parse or lacks a column ends that table.
                                try
                                {
                                    foreach (DataRow drows in dtables.Rows)//each line in table (one line)
                                    {
                                            // Reads fixed column positions: index 1 is the id, 6
                                            // the name, 3 the state, 4 the active state and 5 the
                                            // default flag.
                                            Sender sender = new Sender(int.Parse(drows.ItemArray[1].ToString()),
                                            drows.ItemArray[6].ToString(),
                                            drows.ItemArray[3].ToString(),
                                            drows.ItemArray[4].ToString(),
                                            drows.ItemArray[5].ToString());
                                         
                                            
                                            Senders.Add(sender);


                                        
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                return Senders;
            }
            catch (Exception) { }
            return Senders;
        }
        /// <summary>
        /// Returns "400" without any request when activation is required but has not happened.
        /// Otherwise it returns the trimmed reply, or an empty string on any failure.
        /// </summary>
        public static string AddSender(string SenderName, string returnType)
        {
            string API;
           
            string msg = string.Empty;
            if (Provider.RequiresActivation && !Provider.IsActivated)
                return "400";
            try
            {
                // The prefix is followed directly by '?', so it must be a full address. GetAPI
                // stores it ending in '/'.
                API = Provider.GetRequestPrefix() + "?" +
                    "Type=AddSender&Username=" +
                    WebUtility.UrlEncode(User.UserName) +
                    @"&Password=" +
                    WebUtility.UrlEncode(User.Password) +
                    "&SenderName=" +
                    WebUtility.UrlEncode(SenderName) +
                    "&returnType=" +
                    WebUtility.UrlEncode(returnType);
                WebRequest request = WebRequest.Create(API);
                
                WebProxy p = new WebProxy();
                NetworkCredential N;
                //Set Proxy Configration
                if (proxy.UseProxy)
                {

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
