/*
 * Sends one email through an SMTP server using the settings held in the instance. Callers set
 * From, To, Password, Subject and Body, and may override Host and Port. They then call SendGMail,
 * which reports the outcome as a boolean instead of throwing.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Net;

namespace SMSManager
{
    public class Mailer
    {
        private string from;
        private string to;
        private string password;
        private string subject;
        private string body;
        /// <summary>
        /// These are the defaults until the Host and Port setters replace them. SmtpClient with
        /// EnableSsl on port 587 upgrades the connection with STARTTLS.
        /// </summary>
        private string host = "smtp.gmail.com";
        private int port = 587;

        public string From
        {
            get { return from; }
            set { from = value; }
        }
        public string To
        {
            get { return to; }
            set { to = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
        public string Host
        {
            get { return host; }
            set { host = value; }
        }
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Returns true only after Send completes. Any exception, such as a malformed address or a
        /// refused login, is caught and reported as false, so the cause is not passed on.
        /// </summary>
        public bool SendGMail()
        {
            try
            {

                using (MailMessage msg = new MailMessage())
                using (SmtpClient c = new SmtpClient(this.Host))
                {
                    msg.From = new MailAddress(this.From);
                    msg.To.Add(this.To);
                    msg.Subject = this.Subject;
                    msg.Body = this.Body;
                    c.Port = this.Port;
                    // The sender address is also the login name, so Password must belong to the
                    // account in From.
                    c.Credentials = new NetworkCredential(this.From, this.Password);
                    c.EnableSsl = true;
                    // Receiving clients render Body as HTML markup, so plain line breaks in the
                    // text are not kept as breaks.
                    msg.IsBodyHtml = true;
                    c.Send(msg);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
