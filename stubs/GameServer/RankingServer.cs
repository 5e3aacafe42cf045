// Stand-in for the game's ranking server: an in-memory HTTP server on 127.0.0.1 answering the uris of PacketPackage.LoadRecvPacket.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Players are keyed by the id issued at front/login for a uuid. Each board (level, countryCode) keeps
/// every player's best lap; rows are ordered by lap time, ties by who set the time first, and a rank is
/// the 1-based position on that order. All state sits behind one lock.
/// </summary>
public class RankingServer
{
    public static readonly string[] Levels = { "BEGINNER", "ADVANCED", "EXPERT" };

    class Player { public string id, uuid, name = ""; public int emblem; }
    class Lap { public string id; public long lapTime, seq; }

    readonly object gate = new object();
    readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    readonly Dictionary<string, Player> byUuid = new Dictionary<string, Player>();
    readonly Dictionary<(string level, string country), Dictionary<string, Lap>> boards =
        new Dictionary<(string, string), Dictionary<string, Lap>>();
    long nextId = 1, nextSeq = 1;
    readonly int requestedPort;
    HttpListener listener;

    public RankingServer(int port) { requestedPort = port; }

    public int Port { get; private set; }
    public string Url => "http://127.0.0.1:" + Port + "/";

    public void Start()
    {
        for (int attempt = 0; ; attempt++)
        {
            Port = requestedPort != 0 ? requestedPort : FreePort();
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            try { listener.Start(); break; }
            catch (HttpListenerException) when (requestedPort == 0 && attempt < 5) { listener.Close(); }
        }
        HttpListener l = listener;
        Task.Run(async () =>
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); } catch (Exception) { break; }
                _ = Task.Run(() => Serve(ctx));
            }
        });
    }

    public void Stop() { try { listener?.Close(); } catch (ObjectDisposedException) { } }

    static int FreePort()
    {
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int port = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        return port;
    }

    void Serve(HttpListenerContext ctx)
    {
        int status = 200;
        string body;
        try
        {
            string uri = ctx.Request.Url.AbsolutePath.Trim('/');
            string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            object reply = null;
            if (ctx.Request.HttpMethod == "POST")
            {
                JObject req = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                lock (gate) reply = Answer(uri, req);
            }
            if (reply == null) { status = 404; body = "{\"errorCode\":\"NOT_FOUND\"}"; }
            else body = JsonConvert.SerializeObject(reply);
        }
        catch (Exception e) { status = 400; body = JsonConvert.SerializeObject(new { errorCode = "BAD_REQUEST", message = e.Message }); }
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        catch (Exception) { /* the client went away */ }
    }

    /// <summary>The reply object for a POST to uri, or null when the uri is unknown. Called under the lock.</summary>
    object Answer(string uri, JObject req)
    {
        string country = (string)req["countryCode"] ?? "";
        string level = (string)req["level"] ?? "";
        if (uri == "front/login")
        {
            string uuid = (string)req["uuid"] ?? "";
            if (!byUuid.TryGetValue(uuid, out Player p))
            {
                p = new Player { id = (nextId++).ToString(), uuid = uuid };
                players[p.id] = byUuid[uuid] = p;
            }
            if (req["name"] != null && req["name"].Type != JTokenType.Null) p.name = (string)req["name"];
            if (req["emblem"] != null && req["emblem"].Type != JTokenType.Null) p.emblem = (int)req["emblem"];
            return new { errorCode = "OK", id = p.id, rank = Levels.Select(l => RankOf(l, country, p.id)).ToList() };
        }
        if (uri != "score/update/score" && uri != "score/ranking" && uri != "front/update/name"
            && uri != "front/update/emblem" && uri != "proxy/clearUserData")
            return null;
        string id = (string)req["id"];
        if (id == null || !players.TryGetValue(id, out Player me)) return new { errorCode = "INVALID_ID_FORMAT" };
        switch (uri)
        {
            case "score/update/score":
                long lapTime = (long?)req["lapTime"] ?? 0;
                if (lapTime > 0)
                {
                    Dictionary<string, Lap> board = Board(level, country);
                    if (!board.TryGetValue(id, out Lap old) || lapTime < old.lapTime)
                        board[id] = new Lap { id = id, lapTime = lapTime, seq = nextSeq++ };
                }
                return new { errorCode = "OK", rank = RankOf(level, country, id) };
            case "score/ranking":
                List<Lap> order = Ordered(level, country);
                int start = Math.Max(0, (int?)req["start"] ?? 0), end = Math.Min(order.Count - 1, (int?)req["end"] ?? 0);
                var rows = new List<object>();
                for (int i = start; i <= end; i++) rows.Add(Row(order[i], i + 1));
                int mine = order.FindIndex(x => x.id == id);
                object myInfo = mine < 0 ? new { name = "", rank = 0, lapTime = 0L, emblem = 0 } : Row(order[mine], mine + 1);
                return new { errorCode = "OK", rankingList = rows, myInfo };
            case "front/update/name":
                me.name = (string)req["name"] ?? "";
                return new { errorCode = "OK" };
            case "front/update/emblem":
                me.emblem = (int?)req["emblem"] ?? 0;
                return new { errorCode = "OK" };
            default: // proxy/clearUserData: the player's laps in the country sent, or everywhere when none is sent
                foreach (var kv in boards)
                    if (req["countryCode"] == null || kv.Key.country == country) kv.Value.Remove(id);
                return new { errorCode = "OK" };
        }
    }

    Dictionary<string, Lap> Board(string level, string country)
    {
        if (!boards.TryGetValue((level, country), out var b)) boards[(level, country)] = b = new Dictionary<string, Lap>();
        return b;
    }

    List<Lap> Ordered(string level, string country) =>
        Board(level, country).Values.OrderBy(x => x.lapTime).ThenBy(x => x.seq).ToList();

    int RankOf(string level, string country, string id) => Ordered(level, country).FindIndex(x => x.id == id) + 1;

    object Row(Lap lap, int rank)
    {
        Player p = players[lap.id];
        return new { name = p.name, rank, lapTime = lap.lapTime, emblem = p.emblem };
    }

    public static void Main(string[] args)
    {
        int port = 5080;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
        var server = new RankingServer(port);
        server.Start();
        Console.WriteLine(server.Url);
        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        // Closing stdin stops the server, unless stdin is /dev/null (started in the background).
        bool devNull = new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null";
        if (!devNull) new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
        done.Wait();
        server.Stop();
    }
}
