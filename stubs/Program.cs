// Runs the stand-ins as a program: the SMS provider's server on --urls (default http://127.0.0.1:5000),
// with the accounts of --accounts user:password,user2:password2, and, when --smtp-port is given, Gmail's
// SMTP server on 127.0.0.1 at that port, with the mail accounts of --mail-accounts address:password,...
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using SMSManager.Stubs;

IConfiguration config = new ConfigurationBuilder().AddCommandLine(args).Build();
SmsProviderServer server = new SmsProviderServer(Accounts(config["accounts"]));
await server.StartAsync(config["urls"] ?? "http://127.0.0.1:5000");
Console.WriteLine("SMS provider stand-in listening on " + server.Url);
if (config["smtp-port"] != null)
{
    GmailSmtpServer smtp = new GmailSmtpServer(Accounts(config["mail-accounts"]));
    smtp.Received = mail => Console.WriteLine("Mail from " + mail.From + " to " + mail.To + ":\n" + mail.Text);
    await smtp.StartAsync(int.Parse(config["smtp-port"]));
    Console.WriteLine("Gmail SMTP stand-in listening on 127.0.0.1:" + smtp.Port);
}
await server.WaitForShutdownAsync();

static Dictionary<string, string> Accounts(string list)
{
    return (list ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries)
        .Select(account => account.Split(':', 2))
        .ToDictionary(account => account[0], account => account.Length > 1 ? account[1] : string.Empty);
}
