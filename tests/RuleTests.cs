/*
 * Exercises the puzzle game through its singletons and a scene helper: tile set rules, the deal
 * and the clear, the exp and IQ tables, lap records, server requests, saved progress,
 * achievements, sound and the timer label. Most tests start with GameScene.Load or GameScene.Reset
 * and then assert on the state that the controllers left behind. Network tests point the static
 * NetworkConnectionController.SERVER_HOST at a loopback listener and restore it in a finally
 * block. They then call Send, which steps frames until the callbacks have run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel. That matters here because every test
/// changes shared singletons and the static server host.
/// </summary>
[Collection("Game")]
public class RuleTests
{
    /// <summary>
    /// Being expression-bodied, this reads GameController.instance on each use, so it sees whatever
    /// controller the last Load set up.
    /// </summary>
    static GameController Game => GameController.instance;

    // ---- set rules: a row of tiles is a set or not, and its tiles show it ----
    [Theory]
    [InlineData("R3 R4 R5", true)]            // run
    [InlineData("R3 R4", false)]              // too short
    [InlineData("R5 R4 R3", false)]           // out of order
    [InlineData("R3 R5 R6", false)]           // gap
    [InlineData("R3 B4 R5", false)]           // two colours
    [InlineData("R3 r4 R5", true)]            // colour 4 is red too
    [InlineData("R1 R2 R3 R4 R5 R6 R7 R8 R9", true)] // no upper length
    [InlineData("R3 J R5", true)]             // joker fills a gap
    [InlineData("R3 J R6", false)]            // one joker, two missing
    [InlineData("J R2 R3", true)]             // joker is 1
    [InlineData("J R1 R2", false)]            // joker would be 0
    [InlineData("J J R3 R4", true)]
    [InlineData("J J R2 R3", false)]
    [InlineData("R11 R12 J", true)]           // joker is 13
    [InlineData("R12 R13 J", false)]          // joker would be 14
    [InlineData("R10 R11 J J", true)]
    [InlineData("R11 R12 J J", false)]
    [InlineData("R7 B7 K7", true)]            // group
    [InlineData("R7 B7 K7 G7", true)]
    [InlineData("R7 B7 K7 G7 J", false)]      // five
    [InlineData("R7 B7 r7", false)]           // red twice (colours 0 and 4)
    [InlineData("R7 B8 K7", false)]           // two numbers
    [InlineData("R7 J K7", true)]             // joker in a group
    public void SetRules(string layout, bool isSet)
    {
        // LiftAll clears the board, so the placed layout is the only thing UpdateSetStatus can
        // see. Place returns the tiles it put down starting at column 2, row 1.
        GameScene.Load("EXPERT");
        GameScene.LiftAll();
        var tiles = GameScene.Place(layout, 2, 1);
        Assert.Equal(isSet, GameEntityManager.instance.UpdateSetStatus(GameScene.Slot(2, 1)));
        Assert.All(tiles, t => Assert.Equal(isSet, !t.IsBlockNotPartofSet()));
        Assert.All(tiles, t => Assert.Equal(isSet ? "tileBaseConnected" : "tileBase", t.mSpriteBase.spriteName));
        var m = GameEntityManager.instance;
        // Every tile of a set lands in exactly one of the two made lists. For example, "R7 B7 K7"
        // expects 3 in total, and an invalid row expects 0.
        Assert.Equal(isSet ? tiles.Count : 0, m.runMadeList.Count + m.groupMadeList.Count);
        // The joker count in sets must match the jokers in the layout. For example, "R10 R11 J J"
        // expects 2.
        Assert.Equal(isSet ? tiles.Count(t => t.IsJokerBlock()) : 0, Game.jokerCountsInSet);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MovingATileRechecksBothSidesAndCountsJokersOnce()
    {
        GameScene.Load("EXPERT");
        GameScene.LiftAll();
        // The five tiles sit in columns 0 to 4 of row 4 and form one run, with the joker standing
        // for 4.
        var t = GameScene.Place("R3 J R5 R6 R7", 0, 4);
        var cursor = RumiCursorEntity.instance;
        Assert.True(GameEntityManager.instance.UpdateSetStatus(GameScene.Slot(0, 4)));
        Assert.Equal(1, Game.jokerCountsInSet);

        // Lifting R5 from column 2 leaves R3 J and R6 R7. Each piece has only two tiles, so no
        // tile is in a set and the joker no longer counts.
        cursor.GrabBlock(0, GameScene.Slot(2, 4));     // R3 J _ R6 R7: neither side is a set
        Assert.All(t, b => Assert.True(b.IsBlockNotPartofSet()));
        Assert.Equal(0, Game.jokerCountsInSet);

        // Dropping the same tile back must rejoin both sides into one run and count the joker
        // once, not once per side.
        GameScene.Drop(t[2], GameScene.Slot(2, 4));    // back: one run again
        Assert.All(t, b => Assert.False(b.IsBlockNotPartofSet()));
        Assert.Equal(1, Game.jokerCountsInSet);

        // Lifting the joker leaves R3 alone and R5 R6 R7 as a three-tile run. That gives the
        // expected flags, a joker count of 0 and three entries in runMadeList.
        cursor.GrabBlock(0, GameScene.Slot(1, 4));     // R3 _ R5 R6 R7: the right side stays a run
        Assert.Equal(new[] { true, true, false, false, false }, t.Select(b => b.IsBlockNotPartofSet()));
        Assert.Equal(0, Game.jokerCountsInSet);
        Assert.Equal(3, GameEntityManager.instance.runMadeList.Count);
        Assert.Empty(Engine.Errors);
    }

    // ---- the deal of each difficulty, then the clear ----
    [Theory]
    [InlineData("BEGINNER", 1, 9, 10)]
    [InlineData("ADVANCED", 1, 16, 21)]
    [InlineData("EXPERT", 2, 26, 31)]
    public void DealsOnlyWholeSetsApartAndClearsWhenAllAreMade(string stage, int jokers, int min, int max)
    {
        // Seeding Unity's random generator makes the 15 deals below the same on every run.
        UnityEngine.Random.InitState(1);
        for (int deal = 0; deal < 15; deal++)
        {
            GameScene.Load(stage);
            var m = GameEntityManager.instance;
            var occupied = GameScene.Occupied();
            var tiles = occupied.Select(s => s.mBlock).ToList();
            Assert.InRange(tiles.Count, min, max);
            // TotalBlockMadeCount must equal the number of distinct dealt tiles, so the controller
            // counts every tile it made once.
            Assert.Equal(Game.TotalBlockMadeCount, tiles.Distinct().Count());
            Assert.Equal(occupied.Count, tiles.Distinct().Count());        // no tile in two slots
            Assert.Equal(jokers, tiles.Count(t => t.IsJokerBlock()));
            Assert.Equal(jokers, Game.JokerMade);
            // no ready-made set
            Assert.Equal(0, Game.jokerCountsInSet);
            Assert.Empty(m.runMadeList.Concat(m.groupMadeList));
            // Each occupied slot is checked directly, so no single slot starts out as part of a
            // set.
            Assert.All(occupied, s => Assert.False(m.UpdateSetStatus(s)));
            // every tile belongs to a set
            var sets = GameScene.Sets(tiles);
            Assert.NotNull(sets);

            // made into sets, row by row with a gap between, the longest last: the game stops
            // at the last tile
            GameScene.LiftAll();
            // Sorting ascending puts the longest set last, so the final drop of the whole test
            // completes the largest set.
            sets = sets.OrderBy(s => s.Count).ToList();
            int x = 0, y = 0;
            foreach (var set in sets)
            {
                // A set that would run past the board width starts a new row. For example, with x
                // at 8 a three-tile set needs columns 8 to 10, so 8 + 3 must not exceed COLUMN.
                if (x + set.Count > m.COLUMN) { x = 0; y++; }
                foreach (RumiBlockEntity b in set)
                {
                    // The result panel must stay closed until the very last tile is dropped, which
                    // shows that the clear is detected only when all sets are made.
                    Assert.False(GameScene.IsOpen("Result Effect Panel"));
                    GameScene.Drop(b, GameScene.Slot(x++, y));
                }
                // Skipping one column leaves an empty slot between neighbouring sets, so two sets
                // on a row are not read as one longer row.
                x++;
                Assert.All(set, b => Assert.False(b.IsBlockNotPartofSet()));
            }
            // After the final drop, the result panel is open, the controller is disabled and every
            // dealt joker counts as being in a set.
            Assert.True(GameScene.IsOpen("Result Effect Panel"));
            Assert.False(Game.enabled);
            Assert.Equal(jokers, Game.jokerCountsInSet);
            // Because the jokers were used in sets, the joker-free clear achievement must stay
            // incomplete. The next test covers the opposite case.
            Assert.False(Me.instance.IsAchievementCompleted(Defines.AchievementCode.PERFECT_DEFENCE));
            // Running the engine on after the clear catches errors that the result sequence raises
            // in later frames.
            Engine.Run(1);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ClearWithTheJokerOutOfEverySetCompletesDarkKnight()
    {
        GameScene.Load("BEGINNER");
        var sets = GameScene.Sets(GameScene.Occupied().Select(s => s.mBlock).ToList());
        // Single requires exactly one set to hold a joker, which matches the one joker in a
        // BEGINNER deal.
        var run = sets.Single(s => s.Any(b => b.IsJokerBlock()));
        int at = run.FindIndex(b => b.IsJokerBlock());
        RumiBlockEntity joker = run[at];
        // the same colour's other copy of the number the joker stands for takes its place
        run[at] = GameScene.Tile("rgbkRGBK"[run[0].GetColorIndex()] + (run[0].GetNumber() + at + 1).ToString());
        GameScene.LiftAll();
        // The joker goes alone to column 18 of row 4, away from every set, so it can never join
        // one.
        GameScene.Drop(joker, GameScene.Slot(18, 4));
        int y = 0;
        // Each set goes on its own row starting at column 0. The clear then happens with the joker
        // outside every set.
        foreach (var set in sets) { int x = 0; foreach (RumiBlockEntity b in set) GameScene.Drop(b, GameScene.Slot(x++, y)); y++; }
        Assert.True(GameScene.IsOpen("Result Effect Panel"));
        Assert.True(joker.IsBlockNotPartofSet());
        Assert.True(Me.instance.IsAchievementCompleted(Defines.AchievementCode.PERFECT_DEFENCE));
        Assert.Empty(Engine.Errors);
    }

    // ---- exp, IQ and lap records ----
    [Fact]
    public void ExpAndIqFollowTheShippedTableAndTheDifficulty()
    {
        GameScene.Reset();
        GameInfo g = GameInfo.instance;
        // The table pins the exp needed to leave each IQ level. Level 79 needs 0, 80 needs 100, 81
        // needs 230 and the last entry, 200, needs 229900.
        Assert.Equal(0, g.GetLevelUpTotalExp(79));
        Assert.Equal(100, g.GetLevelUpTotalExp(80));
        Assert.Equal(230, g.GetLevelUpTotalExp(81));
        Assert.Equal(229900, g.GetLevelUpTotalExp(200));
        // IQ starts at 80 and rises once the total exp reaches the next threshold. For example, 99
        // exp stays at 80, 100 gives 81 and 230 gives 82.
        Assert.Equal(80, g.GetIQ(0));
        Assert.Equal(80, g.GetIQ(99));
        Assert.Equal(81, g.GetIQ(100));
        Assert.Equal(82, g.GetIQ(230));
        Assert.Equal(200, g.GetIQ(229899));
        Assert.Equal(200, g.GetIQ(229900)); // the table's end is the highest level
        // Exp far past the table's end still maps to IQ 200, whose table entry is the last value,
        // 229900.
        Assert.Equal(229900, g.GetLevelUpTotalExp(g.GetIQ(500000)));
        // iq / (lap * 1.5) * bonus^3 + bonus^2 with bonus 2, 4, 6
        Assert.Equal(28, new StageInfo("BEGINNER").GetEarnedExp(90, 20f));
        Assert.Equal(208, new StageInfo("ADVANCED").GetEarnedExp(90, 20f));
        Assert.Equal(684, new StageInfo("EXPERT").GetEarnedExp(90, 20f));
        // 100 / 15 * 8 + 4 is 57.33, and the result is cut to 57 rather than rounded.
        Assert.Equal(57, new StageInfo("BEGINNER").GetEarnedExp(100, 10f)); // truncated
    }

    [Fact]
    public void TheFirstLapIsBestAndOnlyFasterLapsReplaceIt()
    {
        var s = new StageInfo("EXPERT");
        // The first lap sets both the best and the previous time. A slower lap updates only the
        // previous time, and a faster lap updates both.
        s.UpdateLapTime(70f);
        Assert.Equal((70f, 70f), (s.best_lap_time, s.before_lap_time));
        s.UpdateLapTime(80f);
        Assert.Equal((70f, 80f), (s.best_lap_time, s.before_lap_time));
        s.UpdateLapTime(60f);
        Assert.Equal((60f, 60f), (s.best_lap_time, s.before_lap_time));
    }

    // ---- server requests ----
    static string Host(int port) => "http://127.0.0.1:" + port + "/";

    static int FreePort()
    {
        // Binding to port 0 lets the operating system choose a free port. The listener is stopped
        // again so the HTTP server can take that port.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>An HTTP server on a loopback port that records the requests; answer(path, n) gives
    /// the status and body of the reply to the n-th.</summary>
    sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// The list holds each request's path without the leading slash, its content type and its
        /// body parsed as JSON. The listener thread adds to it.
        /// </summary>
        public readonly List<(string path, string type, JObject body)> Requests = new List<(string, string, JObject)>();
        public readonly string Host;
        public Server(Func<string, int, (int, string)> answer)
        {
            int port = FreePort();
            Host = RuleTests.Host(port);
            listener.Prefixes.Add(Host);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // GetContext blocks until a request arrives. Once Dispose stops the
                        // listener it throws, and the empty catch then ends the thread.
                        HttpListenerContext c = listener.GetContext();
                        string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                        string path = c.Request.Url.AbsolutePath.TrimStart('/');
                        int n;
                        // Adding the request and reading the count happen under one lock, so n is
                        // the 1-based position of this request among all requests so far.
                        lock (Requests) { Requests.Add((path, c.Request.ContentType, JObject.Parse(body))); n = Requests.Count; }
                        (int status, string reply) = answer(path, n);
                        c.Response.StatusCode = status;
                        byte[] bytes = Encoding.UTF8.GetBytes(reply);
                        c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }
        public void Dispose() { listener.Stop(); listener.Close(); }
    }

    /// <summary>Sends what is queued and runs frames until the callbacks came.</summary>
    static void Send(Func<bool> done)
    {
        // A fresh Runner component is handed to the request controller's OnUpdate, which sends
        // whatever requests are queued.
        Runner runner = new GameObject("runner").AddComponent<Runner>();
        NetworkRequestController.instance.OnUpdate(runner);
        // Up to 10 frames are stepped, stopping early once the condition holds. The assertion
        // after the loop fails if the callbacks never came.
        for (int i = 0; i < 10 && !done(); i++) Engine.Step();
        Assert.True(done());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RequestsGoOutAsJsonAndEachReplyIsRead()
    {
        GameScene.Reset();
        Me.instance.id = "p-1";
        var replies = new Dictionary<string, string>
        {
            ["front/login"] = "{\"errorCode\":\"OK\",\"id\":\"p-1\",\"rank\":[3,0,7]}",
            ["score/update/score"] = "{\"rank\":4}",
            ["score/ranking"] = "{\"myInfo\":{\"name\":\"Ann\",\"rank\":2,\"lapTime\":61234,\"emblem\":7},\"rankingList\":[{\"name\":\"Zed\",\"rank\":1,\"lapTime\":50000,\"emblem\":54},{\"name\":\"Ann\",\"rank\":2,\"lapTime\":61234,\"emblem\":7}]}",
            ["front/update/name"] = "{\"errorCode\":\"INVALID_ID_FORMAT\"}",
            ["front/update/emblem"] = "{}",
            ["proxy/clearUserData"] = "{\"errorCode\":\"OK\"}",
        };
        // Each path gets a fixed 200 reply. An unexpected path throws inside the listener thread
        // and ends it.
        using var server = new Server((path, n) => (200, replies[path]));
        string saved = NetworkConnectionController.SERVER_HOST;
        NetworkConnectionController.SERVER_HOST = server.Host;
        try
        {
            var got = new Dictionary<string, (string error, RecvPacket packet)>();
            // Replies are stored by the packet's uri, so six distinct paths fill six entries. That
            // is what Send waits for.
            PacketPackage.OnRecvCallback cb = (e, p) => got[p.uri] = (e, p.recvPacket);
            var net = NetworkRequestController.instance;
            net.RequestLogin("Ann", 7, cb);
            net.RequestRankUpdate("ADVANCED", "Korean", 61234, 7, cb);
            net.RequestRank("EXPERT", "Korean", 1, 20, cb);
            net.RequestChangeName("Bob", cb);
            net.RequestChangeIcon(12, cb);
            net.RequestRankReset(cb);
            Send(() => got.Count == 6);

            // Keying by path assumes each path was requested once, which holds for the six calls
            // above.
            var sent = server.Requests.ToDictionary(r => r.path, r => r.body);
            Assert.All(server.Requests, r => Assert.StartsWith("application/json", r.type));
            Assert.All(sent.Values, b => Assert.Equal(("p-1", false), ((string)b["id"], (bool)b["isLocal"])));
            JObject login = sent["front/login"], update = sent["score/update/score"], rank = sent["score/ranking"];
            Assert.Equal((SystemInfo.deviceUniqueIdentifier, "Korean", "Ann", 7), ((string)login["uuid"], (string)login["countryCode"], (string)login["name"], (int)login["emblem"]));
            Assert.Equal(("ADVANCED", "Korean", 61234L, 7), ((string)update["level"], (string)update["countryCode"], (long)update["lapTime"], (int)update["emblem"]));
            Assert.Equal(("EXPERT", "Korean", 1, 20), ((string)rank["level"], (string)rank["countryCode"], (int)rank["start"], (int)rank["end"]));
            Assert.Equal("Bob", (string)sent["front/update/name"]["name"]);
            Assert.Equal(12, (int)sent["front/update/emblem"]["emblem"]);
            Assert.Equal("Korean", (string)sent["proxy/clearUserData"]["countryCode"]);

            var l = Assert.IsType<LoginRecvPacket>(got["front/login"].packet);
            Assert.Equal("p-1", l.id);
            Assert.Equal(new[] { 3, 0, 7 }, l.rank);
            Assert.Equal(4, Assert.IsType<RankUpdateRecvPacket>(got["score/update/score"].packet).rank);
            var r = Assert.IsType<RankRecvPacket>(got["score/ranking"].packet);
            Assert.Equal((2, 61234L, 7), (r.myInfo.rank, r.myInfo.lapTime, r.myInfo.emblem));
            Assert.Equal(new[] { "Zed", "Ann" }, r.rankingList.Select(u => u.name));
            // An errorCode string in the reply is passed to the callback as the error.
            Assert.Equal("INVALID_ID_FORMAT", got["front/update/name"].error);
            // The empty reply has no errorCode at all, and the callback still reports OK.
            Assert.Equal(PacketPackage.ErrorCode.OK, got["front/update/emblem"].error);
            Assert.IsType<RankResetRecvPacket>(got["proxy/clearUserData"].packet);
        }
        finally { NetworkConnectionController.SERVER_HOST = saved; }
    }

    [Fact]
    public void ARequestIsTriedThreeTimesThenReportsTheTimeOut()
    {
        GameScene.Reset();
        string saved = NetworkConnectionController.SERVER_HOST;
        try
        {
            // a server that fails twice, then answers
            using (var server = new Server((path, n) => n < 3 ? (500, "") : (200, "{\"rank\":3}")))
            {
                NetworkConnectionController.SERVER_HOST = server.Host;
                var errors = new List<string>();
                PacketPackage last = null;
                NetworkRequestController.instance.RequestRankUpdate("BEGINNER", "Korean", 9000, 54, (e, p) => { errors.Add(e); last = p; });
                Send(() => errors.Count > 0);
                // The two failures are retried silently. The callback fires once, with OK and the
                // rank from the third reply.
                Assert.Equal(new[] { PacketPackage.ErrorCode.OK }, errors);
                Assert.Equal(3, server.Requests.Count);
                Assert.Equal(3, ((RankUpdateRecvPacket)last.recvPacket).rank);
            }
            // a server that drops every connection
            var drop = new TcpListener(IPAddress.Loopback, 0);
            drop.Start();
            int attempts = 0;
            // Each accepted connection is closed at once without a reply. The attempt counter is
            // updated with Interlocked because this thread runs alongside the test.
            new Thread(() => { try { while (true) { TcpClient c = drop.AcceptTcpClient(); Interlocked.Increment(ref attempts); c.Close(); } } catch (Exception) { } }) { IsBackground = true }.Start();
            NetworkConnectionController.SERVER_HOST = Host(((IPEndPoint)drop.LocalEndpoint).Port);
            var timeouts = new List<string>();
            NetworkRequestController.instance.RequestRank("BEGINNER", "Korean", 1, 10, (e, p) => timeouts.Add(e));
            Send(() => timeouts.Count > 0);
            // Stopping the listener makes AcceptTcpClient throw, which ends the accepting thread.
            drop.Stop();
            // After three refused attempts the callback fires once, with REQUEST_TIMEOUT.
            Assert.Equal(new[] { PacketPackage.ErrorCode.REQUEST_TIMEOUT }, timeouts);
            Assert.Equal(3, attempts);
        }
        finally { NetworkConnectionController.SERVER_HOST = saved; }
    }

    [Fact]
    public void ARankingPageAskedForBeforeATabSwitchIsNotAddedToTheNewBoard()
    {
        GameScene.Load("BEGINNER");
        string saved = NetworkConnectionController.SERVER_HOST;
        // the beginner board, its next page, then the advanced board
        string Rows(string prefix, int from) => "{\"myInfo\":{},\"rankingList\":[" + string.Join(",", Enumerable.Range(from, 20)
            .Select(i => "{\"name\":\"" + prefix + i + "\",\"rank\":" + (i + 1) + ",\"lapTime\":1000,\"emblem\":54}")) + "]}";
        // Reply 1 is the first beginner page, reply 2 the next beginner page and every later reply
        // the advanced board.
        using var server = new Server((path, n) => (200, n == 1 ? Rows("B", 0) : n == 2 ? Rows("B", 20) : Rows("A", 0)));
        try
        {
            NetworkConnectionController.SERVER_HOST = server.Host;
            PopupController.instance.Open("Rank Panel", new PopupParam { stageInfo = GameInfo.instance.GetStageInfo("BEGINNER") });
            var rank = GameScene.Popup("Rank Panel").GetComponent<RankingPopupEntity>();
            // Names reads the shown user-name labels, so it reflects exactly what the board
            // displays.
            List<string> Names() => rank.rankList.Select(r => r.transform.FindChild("labelUserName").GetComponent<UILabel>().text).ToList();
            Send(() => Names().Count == 20);
            rank.OnDragFinished(); // the first drag arms the paging
            // Moving the list's grandparent far down stands for having scrolled to the end, so the
            // next drag finish asks for the next page.
            rank.rankList[19].transform.parent.parent.localPosition = new Vector3(0, 2000, 0); // scrolled to the end
            rank.OnDragFinished();
            GameObject tab = rank.transform.FindChild("tabRankDifficulty/tabAdvanced").gameObject;
            UIEventListener.Get(tab).onClick(tab); // in the same frame, before the page came
            // The wait covers both the stale page request and the advanced board request, plus the
            // advanced rows being shown.
            Send(() => server.Requests.Count == 3 && Names().Contains("A19"));
            // The board must show exactly the 20 advanced rows. Beginner rows from the late page
            // must not be appended to it.
            Assert.Equal(Enumerable.Range(0, 20).Select(i => "A" + i), Names());
        }
        finally { NetworkConnectionController.SERVER_HOST = saved; }
    }

    // ---- saved progress ----
    static void LoadSaved()
    {
        // as the title does with the local Init answer
        NetworkRequestController.instance.RequestInit((e, p) =>
        {
            // The Init answer carries both the player record and the stage list. Both are loaded,
            // as at startup.
            var init = (InitRecvPacket)p.recvPacket;
            Me.instance.Load(init.me);
            GameInfo.instance.Initialize(init.stage_list);
        });
        // Clearing the name before sending lets Send tell when the callback has loaded a record,
        // because Load sets the name again.
        Me.instance.name = null;
        Send(() => Me.instance.name != null);
    }

    [Fact]
    public void ProgressSurvivesARestartAndANewPlayerStartsEmpty()
    {
        GameScene.Reset();
        // Deleting the saved file makes the next Init answer describe a new player.
        File.Delete(Path.Combine(Engine.PersistentDataPath, "Init.json"));
        LoadSaved();
        Me me = Me.instance;
        // A new player has an empty name, IQ 80, no exp, tutorial 1, the BEGINNER stage and icon
        // 54.
        Assert.Equal(("", 80, 0L, 1, "BEGINNER", 54), (me.name, me.GetIQ(), me.GetExp(), me.currentTutorial, me.lastPlayedStageId, me.GetUserIconIndex()));
        Assert.Equal(new List<int> { 0, 0, 0 }, me.rankList);
        // All three stages must come back with no best lap and no plays, in this order.
        Assert.Equal(new[] { "BEGINNER", "ADVANCED", "EXPERT" }, GameInfo.instance.GetStageList().Select(s => (s.stage_id, s.best_lap_time, s.play_count)).Where(s => s.best_lap_time == 0 && s.play_count == 0).Select(s => s.stage_id));

        me.SetName("Ann");
        me.SetTotalExp(250);
        me.SetIQ(82);
        me.ChangeUserIconIndex(21);
        me.rankList = new List<int> { 3, 0, 9 };
        me.currentTutorial = 3;
        me.lastPlayedStageId = "EXPERT";
        me.achievementCountList[1] = 4;
        me.completedAchievementList[20] = true;
        // Only one ranking is marked as checked, so IsUserCheckedEveryRanking must read false
        // after the reload.
        me.SetCheckedRanking(1);
        me.UserDeclinedToReview();
        StageInfo adv = GameInfo.instance.GetStageInfo("ADVANCED");
        // 61.5 becomes best and previous, then 70 replaces only the previous time. The reload must
        // keep 61.5 and 70.
        adv.UpdateLapTime(61.5f);
        adv.UpdateLapTime(70f);
        adv.IncreasePlayCount();
        DataSaver.instance.SaveUserData();

        // Emptying the player and the stage list in memory means the values asserted after
        // LoadSaved can only come from the saved file.
        Me.instance.Load(new SimpleUserInfo());
        GameInfo.instance.Reset();
        LoadSaved();
        Assert.Equal(("Ann", 82, 250L, 3, "EXPERT", 21), (me.name, me.GetIQ(), me.GetExp(), me.currentTutorial, me.lastPlayedStageId, me.GetUserIconIndex()));
        Assert.Equal(new List<int> { 3, 0, 9 }, me.rankList);
        Assert.Equal((4, true, false), (me.GetAchievementGoalCount(1), me.IsAchievementCompleted(20), me.IsAchievementCompleted(1)));
        Assert.Equal((false, true), (me.IsUserCheckedEveryRanking(), me.IsUserDeclinedToReview()));
        adv = GameInfo.instance.GetStageInfo("ADVANCED");
        Assert.Equal((61.5f, 70f, 1), (adv.best_lap_time, adv.before_lap_time, adv.play_count));
        Assert.Equal(1, GameInfo.instance.GetTotalPlayedCount());
    }

    // ---- achievements ----
    [Fact]
    public void AchievementsCountToTheirGoalAndRepeatsCountOncePerReset()
    {
        GameScene.Load("BEGINNER");
        Me me = Me.instance;
        int cake = (int)AchievementName.PIECE_OF_CAKE; // goal 10
        Assert.Equal(10, GameInfo.instance.GetAchievementGoalTarget(cake));
        // With the repeat flag, a second completion before ResetRepeatedFlag is ignored, so two
        // calls count once.
        me.SetCompeletedAchievement(cake, true);
        me.SetCompeletedAchievement(cake, true);
        Assert.Equal(1, me.GetAchievementGoalCount(cake));
        // Eight more reset-and-complete rounds raise the count from 1 to 9, which is still short
        // of the goal of 10.
        for (int i = 0; i < 8; i++) { me.ResetRepeatedFlag(cake); me.SetCompeletedAchievement(cake, true); }
        Assert.Equal(9, me.GetAchievementGoalCount(cake));
        Assert.False(me.IsAchievementCompleted(cake));
        // Without the repeat flag the tenth count is reached and the achievement completes. It is
        // also marked as recently completed.
        me.SetCompeletedAchievement(cake);
        Assert.True(me.IsAchievementCompleted(cake));
        Assert.True(me.IsAchievementCompletedRecently(cake));
        // One frame lets the feedback UI appear with the achievement's title.
        Engine.Step();
        Assert.Equal("Piece of Cake", GameObject.Find("Achievement Feedback UI").GetComponentInChildren<UILabel>().text);
        // Checking the completed achievements clears the recently-completed state.
        me.CheckCompletedAchievement();
        Assert.False(me.IsAnyAchievementRecentlyCompleted());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TwentyPercentOfTheShownAchievementsOpensTheReward()
    {
        GameScene.Load("BEGINNER");
        Me me = Me.instance;
        foreach (int i in new[] { 0, 2, 6, 7, 8, 9 }) me.SetCompeletedAchievement(i);
        // TOO_MANY is not among the 34 shown achievements, so the count stays at the six listed
        // ones, which is 17.6 percent.
        me.SetCompeletedAchievement((int)AchievementName.TOO_MANY); // not among the 34 shown
        Assert.Equal(6, me.GetCompleteAchievementCount());
        Assert.False(GameScene.IsOpen(Defines.ACHIEVEMENT_REWARD));
        Assert.False(me.IsAchievementCompleted((int)AchievementName.BRONZE_REWARD_ICON));

        // The seventh shown achievement gives 7 * 100 / 34 = 20.59 percent. That crosses 20
        // percent, so the bronze reward completes while silver stays locked.
        me.SetCompeletedAchievement(10);
        Assert.Equal(7 * 100f / 34, me.GetAchievementCompletePercentage(), 3);
        Assert.True(me.IsAchievementCompleted((int)AchievementName.BRONZE_REWARD_ICON));
        Assert.False(me.IsAchievementCompleted((int)AchievementName.SILVER_REWARD_ICON));
        Assert.True(GameScene.IsOpen(Defines.ACHIEVEMENT_REWARD));
        Assert.Equal("20%", GameScene.Popup(Defines.ACHIEVEMENT_REWARD).GetComponentInChildren<UILabel>().text);
        Assert.Empty(Engine.Errors);
    }

    // ---- sound and the colour lock ----
    [Fact]
    public void NamedSoundsPlayUnlessSoundIsOffAndProgrammableSoundsPlayTheirClip()
    {
        GameScene.Load("BEGINNER");
        // Single requires exactly one audio source on SoundController to hold the grab clip.
        AudioSource Grab() => GameObject.Find("SoundController").GetComponents<AudioSource>().Single(a => a.clip.name == SoundName.GAME_GRABBLOCK);
        RumiCursorEntity.instance.GrabSet(GameScene.Occupied()[0]);
        Assert.True(Grab().isPlaying);

        // One second of engine time passes first. The test relies on the earlier grab sound having
        // stopped by then, so the later check shows that Play started nothing.
        Engine.Run(1);
        GameSystemInfo.instance.SetSoundEnable(false);
        SoundController.instance.Play(SoundName.GAME_GRABBLOCK);
        Assert.False(Grab().isPlaying);
        // Sound is switched back on so that later tests in the collection still hear sounds.
        GameSystemInfo.instance.SetSoundEnable(true);

        ProgrammableSoundEntity sound = new GameObject("sound").AddComponent<ProgrammableSoundEntity>();
        // The clip is loaded from the SOUND resources folder by its sound name.
        sound.SetClip(Resources.Load<AudioClip>("SOUND/" + SoundName.UI_APPLY));
        sound.Play();
        Assert.True(sound.IsPlaying());
        Assert.Equal(SoundName.UI_APPLY, sound.soundSourceList[0].clip.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTimerLabelKeepsItsColour()
    {
        GameScene.Load("BEGINNER");
        UILabel label = GameObject.Find("labelTime").GetComponent<UILabel>();
        Color locked = label.color;
        // Setting the label to red and stepping one frame checks that the label returns to its
        // starting colour.
        label.color = new Color(1, 0, 0, 1);
        Engine.Step();
        Assert.Equal(locked, label.color);
        Assert.Empty(Engine.Errors);
    }
}
