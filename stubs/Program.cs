// Runs the stand-ins as a program: the SMS provider's server on --urls (default http://127.0.0.1:5000),
// with the accounts of --accounts user:password,user2:password2.
using System;
using System.Linq;
using Microsoft.Extensions.Configuration;
using SMSManager.Stubs;

IConfiguration config = new ConfigurationBuilder().AddCommandLine(args).Build();
SmsProviderServer server = new SmsProviderServer((config["accounts"] ?? string.Empty)
    .Split(',', StringSplitOptions.RemoveEmptyEntries)
    .Select(account => account.Split(':', 2))
    .ToDictionary(account => account[0], account => account.Length > 1 ? account[1] : string.Empty));
await server.StartAsync(config["urls"] ?? "http://127.0.0.1:5000");
Console.WriteLine("SMS provider stand-in listening on " + server.Url);
await server.WaitForShutdownAsync();
