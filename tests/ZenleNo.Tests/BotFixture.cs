using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleNo.Tests
{
    /// <summary>
    /// The bot as WebApiConfig joins it, in memory; the stand-in server (LUIS, Translator,
    /// ServiceNow) on the address of App.config, a second one as the channel, the mail server on
    /// the port of App.config, and a database made from the shipped schema.
    /// </summary>
    public sealed class BotFixture : IDisposable
    {
        const string Services = "http://127.0.0.1:3981/";
        public const string Channel = "http://127.0.0.1:3982/";
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "zenleno-" + Guid.NewGuid().ToString("N"));
        readonly HttpClient _bot;
        readonly Process _smtp;
        HttpListener _services;

        public BotFixture()
        {
            // Mono's HttpUtility reads its encoder from the web configuration on first use, which
            // outside a web host replaces App.config's settings; an encoder set here keeps them.
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            Directory.CreateDirectory(Folder);
            // DataDirectory is the AppDomain value that |DataDirectory| in a connection string
            // resolves to, here the temporary folder with a trailing slash.
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder + "/");
            // Order dates are relative to now, so orders are always 10, 20, 40, 200 and 300 days
            // old whatever the run date; anna and ben share section S1, while cara, dan and eva
            // each have their own.
            Sql(File.ReadAllText("schema.sql") +
                "INSERT INTO Users VALUES ('anna', 'Anna Berger', 'S1', 'anna@company.example'), ('ben', 'Ben Cole', 'S1', 'ben@company.example')," +
                " ('cara', 'Cara Diaz', 'S2', 'cara@company.example'), ('dan', 'Dan Eng', 'S3', 'dan@company.example'), ('eva', 'Eva Fox', 'S4', 'eva@company.example');" +
                "INSERT INTO Orders VALUES ('M101010', '001', date('now', '-10 days'), 1, 1, 'anna', 1), ('M202020', '001', date('now', '-20 days'), 3, 1, 'ben', 1)," +
                " ('M303030', '002', date('now', '-40 days'), 3, 3, 'cara', 1), ('M404040', '001', date('now', '-200 days'), 2, 2, 'anna', 1)," +
                " ('M505050', '001', date('now', '-300 days'), 2, 2, 'eva', 1);");
            // Only the services listener is kept, so StopServices can close it while the channel
            // listener goes on receiving replies.
            _services = StandInServer.Start(Services);
            StandInServer.Start(Channel);
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // HttpServer as the client's handler runs the Web API pipeline in memory with no
            // socket, so the host in Post's URL is never resolved.
            _bot = new HttpClient(new HttpServer(config));
            // The Mailbox handler writes each received message as a file in a Maildir under
            // Folder/mail, which tests read from its "new" subfolder.
            _smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:2526 -c aiosmtpd.handlers.Mailbox " + Path.Combine(Folder, "mail")) { UseShellExecute = false });
            // Waits at most 100 × 100 ms = 10 s for the mail server, then goes on whether or not
            // it listens.
            for (var i = 0; i < 100 && !Listening(2526); i++)
                Thread.Sleep(100);
        }

        static bool Listening(int port)
        {
            try
            {
                // The connection is only a probe and is closed at once.
                using (new TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public object Sql(string sql)
        {
            // Each call opens its own connection, so the schema, the seed rows and later test
            // statements can run as one command text each.
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, "tests.db")))
            {
                connection.Open();
                // Gives the first column of the first row, for example a long for an INTEGER
                // column, which is why tests compare with 0L and 1L.
                return new SqliteCommand(sql, connection).ExecuteScalar();
            }
        }

        public void StopServices() => _services.Close();

        /// <summary>
        /// A new listener on the same address replaces the closed one, so Dispose closes the one
        /// that is live.
        /// </summary>
        public void StartServices() => _services = StandInServer.Start(Services);

        public Task<HttpResponseMessage> Post(JObject activity) =>
            _bot.PostAsync("http://localhost/api/messages", new StringContent(activity.ToString(), Encoding.UTF8, "application/json"));

        /// <summary>
        /// serviceUrl points at the channel listener, and the recipient id "bot" is the one a
        /// conversationUpdate must add for the welcome.
        /// </summary>
        public static JObject Activity(string type, string conversation, string user) => new JObject
        {
            ["type"] = type,
            ["id"] = Guid.NewGuid().ToString("N"),
            ["channelId"] = "test",
            ["serviceUrl"] = Channel,
            ["from"] = new JObject { ["id"] = user, ["name"] = user },
            ["recipient"] = new JObject { ["id"] = "bot", ["name"] = "EPSChatBot" },
            ["conversation"] = new JObject { ["id"] = conversation }
        };

        public static List<JObject> Replies(string conversation)
        {
            // The lock matters because listener threads add replies while tests read them.
            lock (StandInServer.Replies)
                return StandInServer.Replies.Where(r => (string)r["conversation"]["id"] == conversation).ToList();
        }

        public void Dispose()
        {
            _smtp.Kill();
            _services.Close();
        }
    }

    /// <summary>
    /// One user in one new conversation, as a channel sends their messages.
    /// </summary>
    public sealed class Chat
    {
        readonly BotFixture _bot;
        readonly string _user;
        public readonly string Conversation = Guid.NewGuid().ToString("N");

        public Chat(BotFixture bot, string user)
        {
            _bot = bot;
            _user = user;
        }

        /// <summary>
        /// Sends a text, or a card button's Type, and returns the replies the channel received.
        /// </summary>
        public async Task<List<JObject>> Send(string text, string buttonType = null)
        {
            // The count is taken before posting, so only replies to this message are returned.
            // They are read as soon as the bot answers, so any reply that arrives later is missed.
            var before = BotFixture.Replies(Conversation).Count;
            var activity = BotFixture.Activity("message", Conversation, _user);
            activity["text"] = text;
            // A button press is simulated as a card action's data, an object with Type in the
            // activity's value.
            if (buttonType != null)
                activity["value"] = new JObject { ["Type"] = buttonType };
            var response = await _bot.Post(activity);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return BotFixture.Replies(Conversation).Skip(before).ToList();
        }

        public async Task<string> Say(string text, string buttonType = null)
        {
            // Texts of all replies are joined with "|", so an exact match proves both the texts
            // and the number of replies; a reply with no text adds an empty part.
            return string.Join("|", (await Send(text, buttonType)).Select(r => (string)r["text"]));
        }
    }

    [CollectionDefinition("bot")]
    public class BotCollection : ICollectionFixture<BotFixture>
    {
    }
}
