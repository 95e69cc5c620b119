/*
 * Holds proxy settings shared by every request method. When UseProxy is true, each request gets a
 * proxy with these credentials that bypasses local addresses.
 */
namespace SMSManager
{
    public class proxy
    {
        private static bool _UseProxy;
        private static string _ProxyServer;
        /// <summary>
        /// The port is kept as text and converted with Convert.ToInt32 on each request. A
        /// non-numeric value throws inside the caller's catch, and that request fails.
        /// </summary>
        private static string _ProxyPort;
        private static string _ProxyUser;
        private static string _ProxyPassword;
        /// <summary>
        /// Server and port are applied only when both are non-empty. Otherwise only the credentials
        /// are set on a default WebProxy.
        /// </summary>
        public static bool UseProxy
        {
            get { return _UseProxy; }
            set { _UseProxy = value; }
        }
        public static string ProxyServer
        {
            get { return _ProxyServer; }
            set { _ProxyServer = value; }
        }
        public static string ProxyPort
        {
            get { return _ProxyPort; }
            set { _ProxyPort = value; }
        }
        public static string ProxyUser
        {
            get { return _ProxyUser; }
            set { _ProxyUser = value; }
        }
        public static string ProxyPassword
        {
            get { return _ProxyPassword; }
            set { _ProxyPassword = value; }
        }
    }
}
