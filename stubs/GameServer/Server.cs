// Stand-in for the game's server (the real one is not available): answers the GET requests that
// HttpSession sends (currentTime, sendrank, getrank, get_exchange_info, exchange) on 127.0.0.1,
// from the scores it was sent (over a starting board of other players, ranks.json) and the exchange
// event in exchange.json, all kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        private sealed class Entry
        {
            public string name;
            public int score;
            public int image_id;
            public long order;
        }

        private sealed class Exchange
        {
            public int begin_time { get; set; }
            public int end_time { get; set; }
            public int stock { get; set; }
            public int cost_num { get; set; }
            public int times { get; set; }
            public string desc { get; set; }
            public string prize_desc { get; set; }
            public List<string> codes { get; set; }
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Entry> _ranks = new Dictionary<string, Entry>();
        private readonly Dictionary<string, List<string>> _issued = new Dictionary<string, List<string>>();
        private readonly Exchange _exchange;
        private long _orders;
        private int _issuedTotal;

        // exchangeFile defaults to exchange.json beside the program.
        public static Server Start(int port, string exchangeFile = null)
        {
            return new Server(port, exchangeFile ?? Path.Combine(AppContext.BaseDirectory, "exchange.json"));
        }

        private Server(int port, string exchangeFile)
        {
            _exchange = JsonSerializer.Deserialize<Exchange>(File.ReadAllText(exchangeFile));
            List<Entry> board = JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ranks.json")), new JsonSerializerOptions { IncludeFields = true });
            foreach (Entry entry in board)
            {
                entry.order = _orders++;
                _ranks["board-" + entry.order] = entry;
            }
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        // Requests are answered one at a time on this thread, so the state needs no lock.
        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            // The action is the last path segment, whatever base path the game is set to.
            string raw = context.Request.RawUrl;
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            string action = path.Substring(path.LastIndexOf('/') + 1);
            Dictionary<string, string> query = ParseQuery(q < 0 ? string.Empty : raw.Substring(q + 1));

            object reply = Reply(action, query);
            int status = reply == null ? 404 : 200;
            Console.Error.WriteLine("GameServer: " + raw + " -> " + status);

            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            byte[] body = Encoding.UTF8.GetBytes(reply == null ? "{\"error_code\":1}" : JsonSerializer.Serialize(reply));
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // The game escapes the name with Uri.EscapeDataString and its URL once more with Uri.AbsoluteUri,
        // which keeps those escapes: '%' sequences are UTF-8, '+' is a plus.
        private static Dictionary<string, string> ParseQuery(string text)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                query[Uri.UnescapeDataString(key)] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return query;
        }

        private object Reply(string action, Dictionary<string, string> query)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            switch (action)
            {
                case "currentTime":
                    return new Dictionary<string, object> { { "error_code", 0 }, { "time", now } };
                case "sendrank":
                    {
                        string id = query["id"];
                        int score = int.Parse(query["score"]);
                        Entry entry;
                        if (!_ranks.TryGetValue(id, out entry))
                        {
                            entry = new Entry { score = score, order = _orders++ };
                            _ranks[id] = entry;
                        }
                        else if (score > entry.score)
                        {
                            // A better score ranks behind those who reached it first.
                            entry.score = score;
                            entry.order = _orders++;
                        }
                        entry.name = query["name"];
                        entry.image_id = int.Parse(query["image_id"]);
                        return RankReply(id);
                    }
                case "getrank":
                    return RankReply(query["id"]);
                case "get_exchange_info":
                    return new Dictionary<string, object>
                    {
                        { "error_code", 0 },
                        { "begin_time", _exchange.begin_time },
                        { "end_time", _exchange.end_time },
                        { "rest_num", RestNum() },
                        { "cost_num", _exchange.cost_num },
                        { "times", _exchange.times },
                        { "desc", _exchange.desc },
                        { "prize_desc", _exchange.prize_desc },
                        { "code_list", Issued(query["id"]) },
                    };
                case "exchange":
                    {
                        List<string> issued = Issued(query["id"]);
                        int status = 0;
                        if (now < _exchange.begin_time || now > _exchange.end_time)
                        {
                            status = 1;
                        }
                        else if (RestNum() <= 0)
                        {
                            status = 2;
                        }
                        else if (issued.Count >= _exchange.times)
                        {
                            status = 3;
                        }
                        Dictionary<string, object> reply = new Dictionary<string, object> { { "error_code", 0 }, { "status_code", status } };
                        if (status == 0)
                        {
                            string code = _exchange.codes[_issuedTotal++];
                            issued.Add(code);
                            reply["code"] = code;
                        }
                        return reply;
                    }
                default:
                    return null;
            }
        }

        private int RestNum()
        {
            return Math.Min(_exchange.stock, _exchange.codes.Count) - _issuedTotal;
        }

        private List<string> Issued(string id)
        {
            List<string> issued;
            if (!_issued.TryGetValue(id, out issued))
            {
                issued = new List<string>();
                _issued[id] = issued;
            }
            return issued;
        }

        // The player's place (0 when unranked) and, sorted by score, the top ten plus the two places
        // on each side of the player's own.
        private object RankReply(string id)
        {
            List<KeyValuePair<string, Entry>> sorted = new List<KeyValuePair<string, Entry>>(_ranks);
            sorted.Sort((a, b) => a.Value.score != b.Value.score ? b.Value.score.CompareTo(a.Value.score) : a.Value.order.CompareTo(b.Value.order));
            int place = sorted.FindIndex(e => e.Key == id) + 1;

            List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
            for (int i = 0; i < sorted.Count; i++)
            {
                if (i < 10 || (place > 0 && Math.Abs(i - (place - 1)) <= 2))
                {
                    Entry entry = sorted[i].Value;
                    data.Add(new Dictionary<string, object>
                    {
                        { "name", entry.name },
                        { "device_id", sorted[i].Key },
                        { "score", entry.score },
                        { "image_id", entry.image_id },
                        { "rank", i + 1 },
                    });
                }
            }
            return new Dictionary<string, object> { { "error_code", 0 }, { "rank", place }, { "data", data } };
        }
    }
}
