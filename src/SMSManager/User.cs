/*
 * Holds the current account as static properties shared across the process. SendSMS and Senders
 * read UserName and Password for every request, so these must be set first, and any change applies
 * to all later requests.
 */
namespace SMSManager
{
    public class User
    {
        private static int _ID;
        /// <summary>
        /// If UserName or Password is left null, the request carries an empty value. This is
        /// because WebUtility.UrlEncode returns null for null and string concatenation treats null
        /// as empty.
        /// </summary>
        private static string _UserName;
        private static string _Password;
        private static string _Name;
        private static string _Email;
        private static string _Mobile;
        private static decimal _Balance;
        public static int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public static string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }
        public static string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        public static string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public static string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }
        public static string Mobile
        {
            get { return _Mobile; }
            set { _Mobile = value; }
        }
        public static decimal Balance
        {
            get { return _Balance; }
            set { _Balance = value; }
        }
    }
}
