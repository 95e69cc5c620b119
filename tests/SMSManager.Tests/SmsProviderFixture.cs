using System;
using System.Collections.Generic;
using SMSManager.Stubs;

namespace SMSManager.Tests
{
    /// <summary>Starts the SMS provider's stand-in on a free loopback port, with one account.</summary>
    public class SmsProviderFixture : IDisposable
    {
        public const string UserName = "shop";
        public const string Password = "secret";

        public SmsProviderFixture()
        {
            Server = new SmsProviderServer(new Dictionary<string, string> { { UserName, Password } });
            // Port 0 lets the server pick a free port, which is then parsed from Server.Url; the
            // constructor blocks because it can't await.
            Server.StartAsync("http://127.0.0.1:0").GetAwaiter().GetResult();
            Port = new Uri(Server.Url).Port;
        }

        public SmsProviderServer Server { get; }
        public int Port { get; }

        public void Dispose()
        {
            // Stops the server when the test class is done.
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
