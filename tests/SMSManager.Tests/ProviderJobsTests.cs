using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Xunit;

namespace SMSManager.Tests
{
    public class ProviderJobsTests : IClassFixture<SmsProviderFixture>, IDisposable
    {
        // The security code that Provider.GetAPI's check accepts, as issued to a licensed caller.
        private const string IssuedCode = "0102909050";
        /// <summary>
        /// One server serves the whole class, so its recorded messages, requests and senders pile
        /// up across tests; the assertions therefore filter by text or compare counts instead of
        /// expecting empty lists.
        /// </summary>
        private readonly SmsProviderFixture standIn;

        public ProviderJobsTests(SmsProviderFixture standIn)
        {
            this.standIn = standIn;
            Provider.Domain = standIn.Server.Url;
            // Re-activating here matters because an earlier test may have left CanContinue false
            // or Domain pointing at another host.
            Provider.GetAPI(IssuedCode);
            User.UserName = SmsProviderFixture.UserName;
            User.Password = SmsProviderFixture.Password;
        }

        public void Dispose()
        {
            proxy.UseProxy = false;
            proxy.ProxyServer = null;
            proxy.ProxyPort = null;
        }

        private static string Status(string reply)
        {
            // This reads Result/Status from a NewDataSet reply and throws on a reply that isn't
            // XML, such as "400" or "", so it is used only where XML is expected.
            return XElement.Parse(reply).Element("Result").Element("Status").Value;
        }

        [Fact]
        public void ActivationWithTheIssuedCodeReachesTheServerAndAWrongCodeSendsNothing()
        {
            // The recorded entry is the path, a space and then the form fields, so the activation
            // post carried Seccode as its only field and had no query string.
            Assert.Contains("/api/GetAPI Seccode=" + IssuedCode, standIn.Server.Requests);
            Assert.Equal("1", Status(MyGroupsSystem.Register("1", "201001234567")));

            int requests = standIn.Server.Requests.Count;
            Provider.GetAPI("1234567890");
            Assert.False(Provider.CanContinue);
            Assert.Equal("400", Senders.AddSender("Refused", "xml"));
            Assert.Equal("400", MyGroupsSystem.Register("1", "201001234568"));
            // After a refused code the library answers "400" itself, and the unchanged request
            // count shows nothing reached the server.
            Assert.Equal(requests, standIn.Server.Requests.Count);

            Provider.Domain = standIn.Server.Url.Replace("http://", "https://");
            Provider.GetAPI(IssuedCode);
            // This checks only that Domain keeps the https scheme and host after activation.
            Assert.StartsWith("https://127.0.0.1:", Provider.Domain);
        }

        [Fact]
        public void SendRecordsTheMessageForEachNumberAndRefusesAWrongPassword()
        {
            string reply = SendSMS.Send("201001234567,201112345678", "Shop", "Sale & more", false);
            Assert.Equal("1", Status(reply));
            Assert.Equal("2", XElement.Parse(reply).Element("Result").Element("Sent").Value);
            // Two numbers give two recorded messages and Sent=2, and the "&" arrives intact inside
            // the Message field.
            Assert.Equal(new[] { "201001234567", "201112345678" },
                standIn.Server.Messages.Where(m => m.Text == "Sale & more" && m.SenderName == "Shop").Select(m => m.Number));

            Assert.Equal("1", Status(SendSMS.Send("201001234567", "Shop", "Later", false, "2027-01-01", "10:30")));
            // The date and time reach the server as one send_date field, joined by a space and
            // sent last.
            Assert.EndsWith("send_date=2027-01-01 10:30", standIn.Server.Requests.Last());

            User.Password = "wrong";
            Assert.Equal("2", Status(SendSMS.Send("201001234567", "Shop", "Refused", false)));
            Assert.DoesNotContain(standIn.Server.Messages, m => m.Text == "Refused");
        }

        [Fact]
        public void AddSenderIsListedAsNewAndTheSameNameAgainIsRefused()
        {
            string reply = Senders.AddSender("Bakery", "xml");
            Assert.Equal("1", Status(reply));
            int id = int.Parse(XElement.Parse(reply).Element("Result").Element("ID").Value);

            Sender sender = Senders.GetSenders().Single(s => s.SenderName == "Bakery");
            Assert.Equal(id, sender.ID);
            Assert.Equal(Senders.SenderStatus.New, sender.Status);
            Assert.Equal("4", Status(Senders.AddSender("Bakery", "xml")));
        }

        [Fact]
        public void RegisterTheSameNumberTwiceGetsAnotherStatus()
        {
            Assert.Equal("1", Status(MyGroupsSystem.Register("7", "201001234567")));
            Assert.Equal("5", Status(MyGroupsSystem.Register("7", "201001234567")));
        }

        [Fact]
        public void UrlChecksAnswerForTheServerAndFailForAClosedPort()
        {
            string url = standIn.Server.Url + "/SMSAPI/?Type=GetSenders&Username=shop&Password=secret";
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string closed = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            // Binding port 0 finds a free port, and stopping the listener leaves nothing listening
            // there when the checks below try it.
            listener.Stop();

            Assert.True(Functions.chekURL(url));
            Assert.Equal("1", Status(Functions.PublicFunction(url)));
            Assert.False(Functions.chekURL(closed));
            // On a closed port chekURL gives false and PublicFunction gives an empty string rather
            // than throwing.
            Assert.Equal("", Functions.PublicFunction(closed));
        }

        [Fact]
        public void RequestsGoThroughTheProxyAndABadProxyPortGivesEmptyResults()
        {
            proxy.UseProxy = true;
            proxy.ProxyServer = "127.0.0.1";
            proxy.ProxyPort = standIn.Port.ToString();
            Provider.Domain = "http://sms.provider.test";
            Provider.GetAPI(IssuedCode);
            Assert.Equal("1", Status(Senders.AddSender("Proxied", "xml")));
            Assert.Contains(Senders.GetSenders(), s => s.SenderName == "Proxied");

            proxy.ProxyPort = "not a port";
            Provider.GetAPI(IssuedCode);
            // With a port that isn't a number, GetSenders gives an empty list and PublicFunction
            // an empty string instead of throwing.
            Assert.Empty(Senders.GetSenders());
            Assert.Equal("", Functions.PublicFunction("http://sms.provider.test/SMSAPI/"));
        }
    }
}
