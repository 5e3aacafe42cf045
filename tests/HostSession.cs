// Drives the real program: the host (Host.dll) as a subprocess fed commands on stdin, against the
// ranking server stand-in started in-process (one per test collection), and a solver for the board.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

public sealed class ServerFixture : IDisposable
{
    static readonly HttpClient http = new HttpClient();
    readonly RankingServer server = new RankingServer(0);
    public ServerFixture() { server.Start(); }
    public string Url => server.Url;
    public void Dispose() => server.Stop();

    public JObject Post(string uri, object body) => JObject.Parse(http.PostAsync(Url + uri,
        new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);

    /// <summary>Lap posts a lap (ms) for a player id; Player logs another device in and posts its lap.</summary>
    public void Lap(string id, long ms) => Post("score/update/score", new { id, level = "BEGINNER", countryCode = "Korean", lapTime = ms });

    public void Player(string uuid, string name, long ms) => Lap((string)Post("front/login", new { uuid, name, emblem = 54 })["id"], ms);

    /// <summary>The board as "name lapTime emblem", best first.</summary>
    public List<string> Rows() =>
        Post("score/ranking", new { id = (string)Post("front/login", new { uuid = "probe" })["id"], level = "BEGINNER", countryCode = "Korean", start = 0, end = 99 })["rankingList"]
            .Select(r => r["name"] + " " + r["lapTime"] + " " + r["emblem"]).ToList();
}

/// <summary>A server that answers every request with 500 and records it as "METHOD uri body".</summary>
public sealed class FailingServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
    public readonly string Url;
    public FailingServer()
    {
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start(); Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/"; probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        System.Threading.Tasks.Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); } catch (Exception) { break; }
                Requests.Enqueue(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath.Trim('/') + " " + new StreamReader(c.Request.InputStream).ReadToEnd());
                c.Response.StatusCode = 500;
                c.Response.KeepAlive = false;
                c.Response.Close();
            }
        });
    }
    public void Dispose() { try { listener.Close(); } catch (ObjectDisposedException) { } }
}

/// <summary>What one "show" printed.</summary>
public sealed class View
{
    public readonly string Text;
    public View(string text) { Text = text; }

    public string Scene => Text.Substring(7, Text.IndexOf('\n') - 7);

    /// <summary>The section whose title ends with name ("" when not shown).</summary>
    public string this[string name] => string.Join("\n", Text.Split("\n[").Skip(1)
        .Where(s => s.Substring(0, s.IndexOf(']')).Split('/').Last() == name).Select(s => "[" + s.Split("\n[board]")[0]));

    public bool Has(string name) => this[name].Length > 0;

    /// <summary>The text of the first label whose path ends with path, in the section named (any when null).</summary>
    public string Label(string path, string section = null)
    {
        foreach (string l in (section == null ? Text : this[section]).Split('\n').Select(x => x.TrimStart()))
        {
            int i = l.IndexOf(": ");
            string p = i < 0 ? "" : l.Substring(0, i).Split(new[] { " [", " #", " color=" }, StringSplitOptions.None)[0];
            if (p != "scene" && (p == path || p.EndsWith("/" + path))) return l.Substring(i + 2);
        }
        return null;
    }

    /// <summary>The [board] cells by row and column ("" when empty), or null when no board is shown.</summary>
    public string[][] Board => !Text.Contains("[board]\n") ? null : Text.Split("[board]\n")[1].Split('\n').Take(5)
        .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => x == ".." ? "" : x).ToArray()).ToArray();

    public IEnumerable<string> Tiles => Board.SelectMany(r => r).Where(x => x != "");
}

/// <summary>One run of the host with its own data folder. Do queues commands; Show waits for the screen.</summary>
public sealed class Session : IDisposable
{
    readonly Process process;
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    readonly StringBuilder output = new StringBuilder();
    public readonly string DataDir;

    public static string NewDataDir() => Directory.CreateTempSubdirectory("rummy").FullName;

    public Session(string server, string dataDir = null, int seed = 1, string hostDll = null, string platform = null)
    {
        DataDir = dataDir ?? NewDataDir();
        var psi = new ProcessStartInfo("dotnet", "\"" + (hostDll ?? Path.Combine(AppContext.BaseDirectory, "Host.dll")) + "\"")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        psi.Environment["RUMMY_DATA_DIR"] = DataDir;
        psi.Environment["RUMMY_SERVER_HOST"] = server;
        psi.Environment["RUMMY_SEED"] = seed.ToString();
        if (platform != null) psi.Environment["RUMMY_PLATFORM"] = platform;
        process = Process.Start(psi);
        process.OutputDataReceived += (s, e) => { if (e.Data == null) lines.CompleteAdding(); else lines.Add(e.Data); };
        process.BeginOutputReadLine();
    }

    public string Output { get { while (lines.TryTake(out string l)) output.Append(l).Append('\n'); return output.ToString(); } }

    public Session Do(params string[] commands)
    {
        foreach (string c in commands) process.StandardInput.WriteLine(c);
        process.StandardInput.Flush();
        return this;
    }

    public View Show()
    {
        Do("show");
        var screen = new StringBuilder();
        _ = Output;
        while (true)
        {
            Assert.True(lines.TryTake(out string l, TimeSpan.FromSeconds(60)), "no screen from the host:\n" + output);
            output.Append(l).Append('\n');
            if (l.StartsWith("scene: ")) screen.Clear();
            if (l == "end") return new View(screen.ToString());
            screen.Append(l).Append('\n');
        }
    }

    /// <summary>Ends the input, waits for the program to end and checks that it printed no error.</summary>
    public string End()
    {
        try { process.StandardInput.Close(); } catch (IOException) { }
        Assert.True(process.WaitForExit(60000), "the host did not end");
        process.WaitForExit();
        string all = Output;
        Assert.DoesNotContain("error:", all);
        return all;
    }

    /// <summary>Kills the program if it still runs; its output is kept in the data folder.</summary>
    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        File.WriteAllText(Path.Combine(DataDir, "output.txt"), Output);
    }

    // ---- steps that many tests take

    /// <summary>A new player: the logo waited out, a name entered.</summary>
    public Session Named(string name = "Ann") => Do("wait 1", "type " + name, "tap btnCheck", "wait 1");

    /// <summary>From the title, a difficulty started (the first game's tutorial closed), the countdown waited out.</summary>
    public Session Play(string button = "btnBeginner", bool tutorial = true)
    {
        Do("tap btnStart", "wait 1", "tap " + button, "wait 3");
        return (tutorial ? Do("tap Tutorial In Game_Ad") : this).Do("wait 1.5");
    }

    public Session ReadHelp() => Do("tap btnHelp", "wait 0.6", "tap arrowPage_02", "wait 1.1", "tap arrowPage_02", "wait 1.1", "tap arrowPage_02", "wait 1.1", "tap btnExit", "wait 1");

    /// <summary>Drags the tiles on the board into sets (without jokers when that can be done).</summary>
    public View Solve(bool jokers = true)
    {
        var b = new Solver(Show().Board);
        var sets = b.Partition(false) ?? (jokers ? b.Partition(true) : null);
        Assert.True(sets != null, "the board has no solution" + (jokers ? "" : " without jokers"));
        foreach (var (from, to) in b.Plan(sets))
            Do($"press {from.c} {from.r}", $"move {to.c} {to.r}", "release", "wait 0.1");
        return Show();
    }

    public View Clear() { Solve(); return Do("wait 6").Show(); }
}

/// <summary>Splits the tiles of a board into runs and groups and plans the drags that lay them out.</summary>
public sealed class Solver
{
    public sealed record Tile(int c, int r, char colour, int n, bool joker);
    readonly List<Tile> tiles = new List<Tile>();

    public Solver(string[][] cells)
    {
        for (int r = 0; r < 5; r++)
            for (int c = 0; c < 19; c++)
            {
                string t = cells[r][c].TrimEnd('*');
                if (t != "") tiles.Add(t == "J" ? new Tile(c, r, 'J', 0, true) : new Tile(c, r, t[0], int.Parse(t.Substring(1)), false));
            }
    }

    /// <summary>Sets covering every non-joker tile (runs in number order), or null.</summary>
    public List<List<Tile>> Partition(bool withJokers)
    {
        var sets = new List<List<Tile>>();
        return Search(tiles.Where(t => !t.joker).OrderBy(t => t.colour).ThenBy(t => t.n).ToList(),
            tiles.Where(t => t.joker && withJokers).ToList(), sets) ? sets : null;
    }

    static bool Search(List<Tile> free, List<Tile> jokers, List<List<Tile>> sets)
    {
        if (free.Count == 0) return true;
        Tile t = free[0];
        var candidates = new List<List<Tile>>();
        // groups: t with tiles of its number in other colours, jokers making up 3 or 4
        var same = free.Skip(1).Where(x => x.n == t.n && x.colour != t.colour).GroupBy(x => x.colour).Select(g => g.First()).ToList();
        for (int mask = 0; mask < 1 << same.Count; mask++)
            for (int j = 0; j <= jokers.Count; j++)
            {
                var g = same.Where((x, i) => (mask >> i & 1) == 1).Prepend(t).Concat(jokers.Take(j)).ToList();
                if (g.Count >= 3 && g.Count <= 4) candidates.Add(g);
            }
        // runs: t the lowest tile of its colour, jokers before it, in gaps and after it, within 1..13
        for (int lead = 0; lead <= Math.Min(jokers.Count, t.n - 1); lead++)
        {
            var run = jokers.Take(lead).Append(t).ToList();
            for (int n = t.n + 1, used = lead; n <= 13; n++)
            {
                Tile next = free.FirstOrDefault(x => x.colour == t.colour && x.n == n);
                if (next == null && used == jokers.Count) break;
                run.Add(next ?? jokers[used++]);
                if (run.Count >= 3) candidates.Add(run.ToList());
            }
        }
        foreach (var set in candidates)
        {
            sets.Add(set);
            if (Search(free.Except(set).ToList(), jokers.Except(set).ToList(), sets)) return true;
            sets.RemoveAt(sets.Count - 1);
        }
        return false;
    }

    /// <summary>Drags that lay the sets out from the top left with a gap between them: first every other tile
    /// leaves those cells and their neighbours, then each set tile goes to its cell.</summary>
    public List<((int c, int r) from, (int c, int r) to)> Plan(List<List<Tile>> sets)
    {
        var target = new Dictionary<(int, int), Tile>();
        var zone = new HashSet<(int, int)>();
        int x = 0, y = 0;
        foreach (var set in sets)
        {
            if (x + set.Count > 19) { x = 0; y++; }
            for (int i = -1; i <= set.Count; i++) zone.Add((x + i, y));
            for (int i = 0; i < set.Count; i++) target[(x + i, y)] = set[i];
            x += set.Count + 1;
        }
        var at = tiles.ToDictionary(t => t, t => (t.c, t.r));
        var moves = new List<((int, int), (int, int))>();
        void Move(Tile t, (int, int) to) { moves.Add((at[t], to)); at[t] = to; }
        foreach (Tile t in tiles.Where(t => zone.Contains(at[t]) && !(target.TryGetValue(at[t], out Tile w) && w == t)))
        {
            var home = target.FirstOrDefault(kv => kv.Value == t).Key;
            Move(t, target.ContainsValue(t) && !at.ContainsValue(home) ? home
                : Enumerable.Range(0, 95).Select(i => (18 - i % 19, 4 - i / 19)).First(p => !zone.Contains(p) && !at.ContainsValue(p)));
        }
        foreach (var kv in target) if (at[kv.Value] != kv.Key) Move(kv.Value, kv.Key);
        return moves;
    }
}
