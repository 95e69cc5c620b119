// Stands in for Gmail's SMTP server, which can't be had here: STARTTLS with a self-signed certificate made
// in code, login required with the mail accounts it is given, and every message kept in memory.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Mail;
using SmtpServer.Net;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace SMSManager.Stubs
{
    public class GmailSmtpServer
    {
        private readonly Dictionary<string, string> accounts;
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();
        private Task running;

        public record Mail(string From, string To, string Text);

        public GmailSmtpServer(IDictionary<string, string> accounts)
        {
            this.accounts = new Dictionary<string, string>(accounts);
            // The certificate is self-signed for CN=localhost and exists only in memory, so no
            // client trusts it by default and each caller must accept it itself, as MailerTests
            // does by matching its hash; Gmail's own server presents a certificate issued by a
            // public authority.
            Certificate = new CertificateRequest("CN=localhost", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        }

        public X509Certificate2 Certificate { get; }
        public List<Mail> Messages { get; } = new List<Mail>();
        /// <summary>Called with each message as it is kept.</summary>
        public Action<Mail> Received { get; set; }
        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1 at the port (0 takes a free one) and returns once it listens.</summary>
        public async Task StartAsync(int port)
        {
            TaskCompletionSource<EndPoint> started = new TaskCompletionSource<EndPoint>();
            EndpointListenerFactory listeners = new EndpointListenerFactory();
            listeners.EndpointStarted += (sender, e) => started.TrySetResult(e.LocalEndPoint);
            ISmtpServerOptions options = new SmtpServerOptionsBuilder()
                .ServerName("localhost")
                .Endpoint(endpoint => endpoint
                    .Endpoint(new IPEndPoint(IPAddress.Loopback, port))
                    .IsSecure(false)
                    .Certificate(Certificate)
                    .AuthenticationRequired(true)
                    .AllowUnsecureAuthentication(false))
                .Build();
            SmtpServer.ComponentModel.ServiceProvider services = new SmtpServer.ComponentModel.ServiceProvider();
            services.Add(listeners);
            services.Add(new DelegatingUserAuthenticator((user, password) =>
                accounts.TryGetValue(user, out string known) && known == password));
            services.Add(new Store(this));
            running = new SmtpServer.SmtpServer(options, services).StartAsync(stopping.Token);
            await Task.WhenAny(started.Task, running);
            if (running.IsFaulted)
                await running;
            Port = ((IPEndPoint)await started.Task).Port;
        }

        public void Stop()
        {
            stopping.Cancel();
        }

        private class Store : MessageStore
        {
            private readonly GmailSmtpServer server;

            public Store(GmailSmtpServer server)
            {
                this.server = server;
            }

            public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                string text = Encoding.UTF8.GetString(buffer.ToArray());
                foreach (IMailbox to in transaction.To)
                {
                    Mail mail = new Mail(transaction.From.AsAddress(), to.AsAddress(), text);
                    lock (server.Messages)
                        server.Messages.Add(mail);
                    server.Received?.Invoke(mail);
                }
                return Task.FromResult(SmtpResponse.Ok);
            }
        }
    }
}
