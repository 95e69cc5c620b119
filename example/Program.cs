// A program that uses the library: activates with the security code, asks for a sender name, lists the
// account's senders, cleans the numbers and sends the message.
// Usage: dotnet run --project example -- <server url> <security code> <user name> <password> <sender> <numbers> <message>
using System;
using SMSManager;

if (args.Length < 7)
{
    Console.WriteLine("Usage: <server url> <security code> <user name> <password> <sender> <numbers> <message>");
    return 2;
}

Provider.Domain = args[0];
Provider.GetAPI(args[1]);
if (!Provider.CanContinue)
{
    Console.WriteLine("Activation refused: wrong security code.");
    return 1;
}

User.UserName = args[2];
User.Password = args[3];
Console.WriteLine("AddSender: " + Senders.AddSender(args[4], "xml"));
foreach (Sender sender in Senders.GetSenders())
    Console.WriteLine("Sender " + sender.ID + ": " + sender.SenderName + ", " + sender.State + (sender.ISDefult ? ", default" : ""));

string numbers = args[5];
Mobile.FilterNumbers(ref numbers, true);
Console.WriteLine("Numbers: " + numbers);
Console.WriteLine("Send: " + SendSMS.Send(numbers, args[4], args[6], false));
return 0;
