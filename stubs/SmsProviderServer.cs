// Stands in for the SMS provider's HTTP server, which can't be had here. It keeps its accounts,
// senders, groups and messages in memory and answers the library's requests in XML.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SMSManager.Stubs
{
    public class SmsProviderServer
    {
        public const string SendPath = "sms";
        public const string RequestPath = "SMSAPI";

        private readonly Dictionary<string, string> accounts;
        private readonly Dictionary<string, List<Sender>> senders = new Dictionary<string, List<Sender>>();
        private readonly Dictionary<string, HashSet<string>> groups = new Dictionary<string, HashSet<string>>();
        private int lastSenderID;
        private WebApplication app;

        private record Sender(int ID, string Name, string State, bool IsDefault);
        public record Message(string UserName, string Number, string SenderName, string Text);

        public SmsProviderServer(IDictionary<string, string> accounts)
        {
            this.accounts = new Dictionary<string, string>(accounts);
        }

        /// <summary>Path and query of every request received, in order, and its form after a space.</summary>
        public List<string> Requests { get; } = new List<string>();
        public List<Message> Messages { get; } = new List<Message>();
        public string Url { get { return app.Urls.First(); } }

        public Task StartAsync(string urls)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(urls);
            builder.Logging.ClearProviders();
            app = builder.Build();
            app.Run(Handle);
            return app.StartAsync();
        }

        public Task WaitForShutdownAsync()
        {
            return app.WaitForShutdownAsync();
        }

        public Task StopAsync()
        {
            return app.StopAsync();
        }

        private async Task Handle(HttpContext context)
        {
            HttpRequest request = context.Request;
            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            string reply;
            lock (this)
            {
                Requests.Add(request.Path + request.QueryString + (form == null ? string.Empty : " " + string.Join("&", form.Select(field => field.Key + "=" + field.Value))));
                reply = Answer(request.Path.Value, request.Query, form);
            }
            if (reply == null)
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            await context.Response.WriteAsync(reply);
        }

        private string Answer(string path, IQueryCollection query, IFormCollection form)
        {
            if (path == "/api/GetAPI" && form != null)
                return new XElement("NewDataSet", Row("Table", ("SendPath", SendPath), ("RequestPath", RequestPath))).ToString();
            if (path == "/" + SendPath + "/api/SendMessage" && form != null)
                return SendMessage(form["Username"], form["Password"], form["Numders"], form["Sender"], form["Message"]);
            if (path == "/" + RequestPath + "/" && query["Type"] == "GetSenders")
                return GetSenders(query["Username"], query["Password"]);
            if (path == "/" + RequestPath + "/" && query["Type"] == "AddSender")
                return AddSender(query["Username"], query["Password"], query["SenderName"]);
            if (path == "/" + RequestPath + "//account/APIs/SMSAPIMyGroups.asp" && query["Type"] == "RegisterNumber")
                return Register(query["Groupnumber"], query["Number"]);
            return null;
        }

        private string SendMessage(string userName, string password, string numbers, string senderName, string text)
        {
            if (!IsAccount(userName, password))
                return Result(2, "Wrong user name or password");
            string[] list = (numbers ?? string.Empty).Split(',', System.StringSplitOptions.RemoveEmptyEntries);
            if (list.Length == 0)
                return Result(3, "No numbers");
            foreach (string number in list)
                Messages.Add(new Message(userName, number, senderName, text));
            return Result(1, "Sent", ("Sent", list.Length));
        }

        private string GetSenders(string userName, string password)
        {
            if (!IsAccount(userName, password))
                return Result(2, "Wrong user name or password");
            // Columns in the order the library reads them: 1 ID, 3 State, 4 ActiveState, 5 IsDefault, 6 SenderName.
            IEnumerable<XElement> rows = SendersOf(userName).Select((sender, index) => Row("Sender",
                ("Number", index + 1), ("ID", sender.ID), ("UserName", userName), ("State", sender.State),
                ("ActiveState", sender.State == "Activate" ? 1 : 0), ("IsDefault", sender.IsDefault ? 1 : 0), ("SenderName", sender.Name)));
            return new XElement("NewDataSet", Row("Result", ("Status", 1), ("Message", "OK")), rows).ToString();
        }

        private string AddSender(string userName, string password, string name)
        {
            if (!IsAccount(userName, password))
                return Result(2, "Wrong user name or password");
            List<Sender> list = SendersOf(userName);
            if (list.Any(sender => sender.Name == name))
                return Result(4, "Sender name exists");
            Sender added = new Sender(++lastSenderID, name, "New", list.Count == 0);
            list.Add(added);
            return Result(1, "Sender requested", ("ID", added.ID));
        }

        private string Register(string groupNumber, string number)
        {
            if (!groups.ContainsKey(groupNumber))
                groups[groupNumber] = new HashSet<string>();
            if (!groups[groupNumber].Add(number))
                return Result(5, "Number already in group");
            return Result(1, "Number registered");
        }

        private bool IsAccount(string userName, string password)
        {
            string known;
            return userName != null && accounts.TryGetValue(userName, out known) && known == password;
        }

        private List<Sender> SendersOf(string userName)
        {
            if (!senders.ContainsKey(userName))
                senders[userName] = new List<Sender>();
            return senders[userName];
        }

        private static string Result(int status, string message, params (string Name, object Value)[] more)
        {
            return new XElement("NewDataSet", Row("Result", new[] { ("Status", (object)status), ("Message", message) }.Concat(more).ToArray())).ToString();
        }

        private static XElement Row(string table, params (string Name, object Value)[] columns)
        {
            return new XElement(table, columns.Select(column => new XElement(column.Name, column.Value)));
        }
    }
}
