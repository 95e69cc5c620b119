using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using SMSManager.Stubs;
using Xunit;

namespace SMSManager.Tests
{
    public class MailerTests
    {
        [Fact]
        public async Task SendGMailLogsInAndSendsAndAWrongPasswordFails()
        {
            GmailSmtpServer server = new GmailSmtpServer(new Dictionary<string, string> { { "shop@example.com", "mail-secret" } });
            // Port 0 takes a free port, which the mailer then reads back from server.Port.
            await server.StartAsync(0);
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                certificate != null && certificate.GetCertHashString() == server.Certificate.GetCertHashString();
            try
            {
                Mailer mailer = new Mailer { From = "shop@example.com", To = "buyer@example.com", Password = "mail-secret",
                    Subject = "Your order", Body = "<b>Shipped</b>", Host = "127.0.0.1", Port = server.Port };
                Assert.True(mailer.SendGMail());
                GmailSmtpServer.Mail mail = Assert.Single(server.Messages);
                Assert.Equal("shop@example.com", mail.From);
                Assert.Equal("buyer@example.com", mail.To);
                Assert.Contains("Subject: Your order", mail.Text);

                mailer.Password = "wrong";
                Assert.False(mailer.SendGMail());
                // The count is still one, so the refused login added no message.
                Assert.Single(server.Messages);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                server.Stop();
            }
        }
    }
}
