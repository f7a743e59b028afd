// The stand-in server for the services outside the bot, on one address of this machine
// (http://127.0.0.1:3979/ unless given as the first argument):
//   the channel     POST /v3/conversations/{id}/activities/{replyToId}  prints and keeps each reply
//   LUIS            GET  /luis/v2.0/apps/{app id}?...&q=TEXT            intents scored from a keyword table
//   the Translator  POST /translator/token, GET /translator/Detect, /translator/Translate
//   ServiceNow      POST and GET /api/now/table/incident                numbers and keeps incidents
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    /// <summary>
    /// LUIS scores intents with a trained model, but here each intent scores the word count of its
    /// longest phrase found in the query over the query's word count. So "order status" gives Order
    /// Status 2/2 = 1.0 and Find Order 1/2 = 0.5, and None scores 1 only when every intent scores
    /// 0.
    /// </summary>
    public static class StandInServer
    {
        public static readonly List<JObject> Replies = new List<JObject>();
        public static readonly List<JObject> Incidents = new List<JObject>();
        static readonly HashSet<string> _tokens = new HashSet<string>();

        /// <summary>
        /// The phrases of each intent. A phrase scores its length in words over the query's.
        /// </summary>
        static readonly Dictionary<string, string[]> _intents = new Dictionary<string, string[]>
        {
            ["Greetings"] = new[] { "hi", "hello", "hey", "good morning", "good evening" },
            ["Order Status"] = new[] { "status", "order status" },
            ["Reminder Mail"] = new[] { "reminder", "reminders", "reminder mail", "reminder email" },
            ["Thank You"] = new[] { "thanks", "thank you" },
            ["Find Order"] = new[] { "order", "orders", "find", "find order", "my orders" },
            ["ePS Access"] = new[] { "access", "eps access", "buyer access", "supplier access" },
            ["Order Document"] = new[] { "document", "order document", "order copy" },
            ["Ticket"] = new[] { "ticket", "incident", "raise a ticket" },
            ["BotFeatures"] = new[] { "features", "what can you do" }
        };

        /// <summary>
        /// One word a row, in English, German and French.
        /// </summary>
        static readonly string[][] _words =
        {
            new[] { "en", "de", "fr" },
            new[] { "hello", "hallo", "bonjour" },
            new[] { "my", "meine", "ma" },
            new[] { "order", "bestellung", "commande" },
            new[] { "where", "wo", "où" },
            new[] { "is", "ist", "est" },
            new[] { "the", "die", "la" },
            new[] { "thanks", "danke", "merci" },
            new[] { "help", "hilfe", "aide" },
            new[] { "reminder", "erinnerung", "rappel" },
            new[] { "access", "zugang", "accès" }
        };

        public static void Main(string[] args)
        {
            Start(args.FirstOrDefault() ?? "http://127.0.0.1:3979/");
            Console.WriteLine("stand-in server listening");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            Handle(context);
                        }
                        catch (Exception ex)
                        {
                            // A request that HttpListener already answered (411 for a POST
                            // without length) has no response left to abort.
                            Console.WriteLine(ex.Message);
                            if (!(ex is ObjectDisposedException))
                                context.Response.Abort();
                        }
                    });
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            string reply, contentType = "application/json";
            var status = 200;
            if (request.HttpMethod == "POST" && Regex.IsMatch(path, "^/v3/conversations/[^/]+/activities/"))
                reply = Channel(JObject.Parse(body));
            else if (path.StartsWith("/luis/v2.0/apps/"))
                reply = Luis(request.QueryString["q"] ?? "");
            else if (path == "/translator/token")
            {
                // Tokens here never expire and are shared by every listener this process starts,
                // whereas the real Translator's tokens expire after minutes.
                reply = Guid.NewGuid().ToString("N");
                lock (_tokens) _tokens.Add(reply);
                contentType = "text/plain";
            }
            else if (path.StartsWith("/translator/"))
            {
                var token = (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
                bool issued;
                lock (_tokens) issued = _tokens.Contains(token);
                var text = request.QueryString["text"] ?? "";
                var answer = path == "/translator/Detect" ? Detect(text) : Translate(text, request.QueryString["from"], request.QueryString["to"]);
                reply = issued ? "<string xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">" + SecurityElement.Escape(answer) + "</string>" : "";
                status = issued ? 200 : 401;
                contentType = "application/xml";
            }
            else if (path == "/api/now/table/incident")
                reply = request.HttpMethod == "POST" ? Incident(JObject.Parse(body)) : new JObject { ["result"] = new JArray(Incidents.ToArray()) }.ToString();
            else
            {
                reply = "";
                status = 404;
            }
            var bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static string Channel(JObject activity)
        {
            lock (Replies)
            {
                Replies.Add(activity);
                Console.WriteLine("[channel] conversation {0}: {1}", activity["conversation"]?["id"], activity["text"]);
                foreach (var attachment in activity["attachments"] ?? new JArray())
                    Console.WriteLine(attachment.ToString(Formatting.Indented));
                return new JObject { ["id"] = Replies.Count.ToString() }.ToString();
            }
        }

        static string Luis(string query)
        {
            var words = Words(query);
            var intents = _intents.Select(intent => new
            {
                intent = intent.Key,
                score = intent.Value.Select(Words).Where(phrase => Contains(words, phrase))
                    .Select(phrase => (double)phrase.Length / words.Length).DefaultIfEmpty(0).Max()
            }).ToList();
            intents.Add(new { intent = "None", score = intents.Max(i => i.score) > 0 ? 0.0 : 1 });
            intents = intents.OrderByDescending(i => i.score).ToList();
            return JsonConvert.SerializeObject(new { query, topScoringIntent = intents[0], intents, entities = new object[0] });
        }

        static string[] Words(string text)
        {
            return Regex.Matches(text.ToLowerInvariant(), @"[\w']+").Cast<Match>().Select(m => m.Value).ToArray();
        }

        static bool Contains(string[] words, string[] phrase)
        {
            return Enumerable.Range(0, Math.Max(0, words.Length - phrase.Length + 1)).Any(start => phrase.SequenceEqual(words.Skip(start).Take(phrase.Length)));
        }

        /// <summary>
        /// The language most of whose table words the text holds; "en" where none match.
        /// </summary>
        static string Detect(string text)
        {
            var words = Words(text);
            // Rather than a language model, this counts table words per column; OrderByDescending
            // keeps ties in column order, so a tie between languages gives "en".
            var best = Enumerable.Range(0, _words[0].Length)
                .Select(column => new { column, count = words.Count(w => _words.Skip(1).Any(row => row[column] == w)) })
                .OrderByDescending(c => c.count).First();
            return best.count > 0 ? _words[0][best.column] : "en";
        }

        /// <summary>
        /// Each word of the table is replaced by its row's word in the target language; other
        /// words stay.
        /// </summary>
        static string Translate(string text, string from, string to)
        {
            var source = Array.IndexOf(_words[0], from);
            var target = Array.IndexOf(_words[0], to);
            if (source < 0 || target < 0)
                return text;
            // Unlike the real Translator, only whole table words are swapped, in lowercase
            // ("Hallo" from de to en gives "hello"), and an unknown from or to code returns the
            // text unchanged.
            return Regex.Replace(text, @"[\w']+", m =>
                _words.Skip(1).FirstOrDefault(row => row[source] == m.Value.ToLowerInvariant())?[target] ?? m.Value);
        }

        static string Incident(JObject incident)
        {
            lock (Incidents)
            {
                incident["number"] = "INC" + (10000 + Incidents.Count + 1).ToString("D7");
                Incidents.Add(incident);
                Console.WriteLine("[servicenow] {0}", incident.ToString(Formatting.None));
                return new JObject { ["result"] = incident }.ToString();
            }
        }
    }
}
