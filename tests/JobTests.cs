// One test per job of ../shared/JOBS.md, each driving the program as a user would (see HostSession.cs).
// Three classes, so three collections run side by side, each with its own ranking server; the tests of
// a class share theirs, so each player has its own name and expectations about the board come from it.
// Job 21 (sound) has no test here: nothing the program prints or sends shows a sound.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Drives the game end to end through scripted sessions and checks what it shows, saves and sends.
/// Each test opens a Session against its class's ranking server or a FailingServer, chains input
/// steps such as taps, waits, drags and typed keys, and asserts on View snapshots of scenes,
/// panels, labels and the tile board. Some tests seed or read that server through Player, Lap and
/// Rows, and read files from the session's data directory, such as Init.json through SavedId. Saved
/// files and the server's rows are read only after End. A second Session given the same data
/// directory plays the part of a relaunch.
/// </summary>
public abstract class Jobs : IClassFixture<ServerFixture>
{
    /// <summary>
    /// Supplied by xUnit through IClassFixture, one instance per derived class, so every test of a
    /// class sees the rows the others added; places are therefore looked up in Rows rather than
    /// fixed.
    /// </summary>
    protected readonly ServerFixture server;
    protected Jobs(ServerFixture server) { this.server = server; }

    /// <summary>The server id of the player saved in dataDir (written by the game at its login).</summary>
    protected static string SavedId(string dataDir) => (string)JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "Init.json")))["me"]["id"];
}

public class TitleJobs : Jobs
{
    public TitleJobs(ServerFixture server) : base(server) { }

    [Fact]
    public void Job01_TitleLogoBlocksTheMenuOnceAndTheGameLogsIn()
    {
        using (var s = new Session(server.Url))
        {
            // Before any name is given, the logo panel is up and start is disabled.
            View v = s.Show();
            Assert.Contains("labelLogo: Logo", v["Logo Selrevo UI"]);
            Assert.Contains("btnStart [disabled]", v["Title UI"]);
            // Once the name is entered, the logo is gone and start becomes tappable.
            v = s.Named("Lou").Show();
            Assert.False(v.Has("Logo Selrevo UI"));
            Assert.Contains("btnStart [tap]", v["Title UI"]);
            v = s.Play().Do("tap btnPause", "wait 0.6", "tap btnMenu", "wait 3").Show(); // back at the title: no logo
            Assert.Equal("Title_Ad", v.Scene);
            Assert.False(v.Has("Logo Selrevo UI"));
            Assert.Contains("btnStart [tap]", v["Title UI"]);
            s.End();
            server.Lap(SavedId(s.DataDir), 50000); // the login got an id and sent the name and icon
            // A row reads as space-separated fields, starting with the name and then the lap given
            // to Lap; Job13 splits rows on spaces the same way.
            Assert.Contains("Lou 50000 54", server.Rows());
        }
        // StaticManagerTest as the logo's component does the same: a copy of the host with that scene
        string copy = Directory.CreateTempSubdirectory("rummyhost").FullName, from = System.AppContext.BaseDirectory;
        // Copies only files whose relative path starts with Host., Game.dll, Stubs.dll or
        // Newtonsoft.Json.dll, or lies under Scenes/ or Resources/, keeping the folder layout; the
        // regex is anchored with ^, so a match deeper in a path does not count.
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(from, f))
                     .Where(f => Regex.IsMatch(f, @"^(Host\.|Game\.dll|Stubs\.dll|Newtonsoft\.Json\.dll|Scenes/|Resources/)")))
        {
            // WriteAllBytes does not create folders, so each parent folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(copy, f)));
            File.WriteAllBytes(Path.Combine(copy, f), File.ReadAllBytes(Path.Combine(from, f)));
        }
        string title = Path.Combine(copy, "Scenes", "Title_Ad.txt");
        // The scene is a text file, so swapping the component name in it is enough for the copied
        // host to load StaticManagerTest where OpeningLogoManager was; the binaries stay byte for
        // byte the same.
        File.WriteAllText(title, File.ReadAllText(title).Replace(": OpeningLogoManager", ": StaticManagerTest"));
        // hostDll points only this session at the copy, so the edited scene touches no other test.
        using (var s = new Session(server.Url, hostDll: Path.Combine(copy, "Host.dll")))
        {
            View v = s.Show();
            Assert.Contains("labelLogo: Logo", v["Logo Selrevo UI"]);
            Assert.Contains("btnStart [disabled]", v["Title UI"]);
            // No name is entered this time: one second of waiting is enough to clear the logo and
            // enable start.
            v = s.Do("wait 1").Show();
            Assert.False(v.Has("Logo Selrevo UI"));
            Assert.Contains("btnStart [tap]", v["Title UI"]);
            s.End();
            // The whole file is compared, so any extra field in the saved status fails the test.
            Assert.Equal("{\"isLoaded\":true}", File.ReadAllText(Path.Combine(s.DataDir, "idle.json"))); // its status, saved on quit
        }
        // Removes the copy once the second session has been disposed.
        Directory.Delete(copy, true);
    }

    [Fact]
    public void Job02_NameEntryDropsSpacesNeedsANameAndIsSaved()
    {
        using (var s = new Session(server.Url))
        {
            // A fresh data directory with no saved name brings up the Enter Panel by itself, with
            // confirm disabled while the name is empty.
            View v = s.Do("wait 1").Show();
            Assert.Contains("btnCheck [disabled]", v["Enter Panel"]);
            // The typed text has a leading space and spaces between letters; the label shows
            // "Ann", so every typed space is dropped.
            v = s.Do("type  A n n").Show();
            Assert.Equal("Ann", v.Label("labelName", "Enter Panel"));
            Assert.Contains("btnCheck [tap]", v["Enter Panel"]);
            v = s.Do("key Escape", "wait 1").Show(); // closed without a name: it comes again
            Assert.Equal("", v.Label("labelName", "Enter Panel"));
            Assert.Contains("btnCheck [disabled]", v["Enter Panel"]);
            // Only confirming a non-empty name closes the panel for good.
            Assert.False(s.Do("type Ann", "tap btnCheck", "wait 1").Show().Has("Enter Panel"));
            s.End();
            // Reopens the same data directory after End as a relaunch; no Enter Panel means the
            // name was read back from disk.
            using var again = new Session(server.Url, s.DataDir);
            v = again.Do("wait 1", "tap btnProfile", "wait 1").Show();
            Assert.False(v.Has("Enter Panel"));
            Assert.Equal("Ann", v.Label("labelUserName", "User Info Panel"));
            again.End();
        }
    }

    [Fact]
    public void Job03_DifficultyShowsBestLapsExpertLinksExitCancelsAdvancedDeals()
    {
        using var s = new Session(server.Url);
        // A new player has no best lap, so the Beginner row shows 00:00.00.
        View v = s.Named().Do("tap btnStart", "wait 1").Show();
        Assert.Equal("00:00.00", v.Label("backgroundBeginner/labelBest"));
        v = s.Do("key Escape", "wait 1").Show(); // the back key closes it as exit does, with its sound
        Assert.False(v.Has("Select Difficulty Panel"));
        // The running game still holds Player.log open for writing, so it is opened with
        // FileShare.ReadWrite to be read while the session lives.
        using (var log = new StreamReader(new FileStream(Path.Combine(s.DataDir, "Player.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            Assert.Contains("[Sound] UIClose", log.ReadToEnd());
        v = s.Do("tap btnStart", "wait 1", "tap btnExpert", "wait 1").Show();
        Assert.True(v.Has("Select Difficulty Panel"));
        // Output holds every printed view, each starting at "scene:"; [^2] runs from the previous
        // view up to the latest one, so this checks that the link was the last thing printed after
        // the tap, while the panel stayed open.
        Assert.EndsWith("url: https://links.example/expert\n", s.Output.Split("scene:")[^2]);
        // Exit closes the panel without starting any load, unlike Advanced below.
        v = s.Do("tap btnExit", "wait 1").Show();
        Assert.False(v.Has("Select Difficulty Panel"));
        Assert.False(v.Has("Loading UI_AD"));
        // 0.7 s after Advanced the scene is still Title_Ad under the loading overlay; the game
        // scene and its tutorial arrive during the longer wait that follows.
        v = s.Do("tap btnStart", "wait 1", "tap btnAdvanced", "wait 0.7").Show();
        Assert.Equal("Title_Ad", v.Scene);
        Assert.True(v.Has("Loading UI_AD"));
        v = s.Do("wait 3", "tap Tutorial In Game_Ad", "wait 1").Show();
        Assert.Equal("Game_Ad", v.Scene);
        Assert.Equal("Advanced", v.Label("labelDifficulty"));
        // An Advanced deal holds 16 to 21 tiles, against 9 or 10 for Beginner in Job04.
        Assert.InRange(v.Tiles.Count(), 16, 21);
        s.End();
    }

    [Fact]
    public void Job09_HelpPagesWrapAroundAndSeeingAllCompletesRules()
    {
        using var s = new Session(server.Url);
        // Help opens on page 1 of 4, with page 1's text present.
        View v = s.Named().Do("tap btnHelp", "wait 1").Show();
        Assert.Equal("- 1 / 4 -", v.Label("labelpage"));
        Assert.NotNull(v.Label("page_01/label"));
        // arrowPage_01 steps back: from page 1 it wraps round to 4, and page 1's text leaves the
        // view.
        v = s.Do("tap arrowPage_01", "wait 1.1").Show();
        Assert.Equal("- 4 / 4 -", v.Label("labelpage"));
        Assert.Null(v.Label("page_01/label"));
        Assert.NotNull(v.Label("page_04/label"));
        // arrowPage_02 steps forward: 4 wraps to 1, then 2; each 1.1 s wait lets a page turn
        // finish before the next tap.
        v = s.Do("tap arrowPage_02", "wait 1.1", "tap arrowPage_02", "wait 1.1").Show();
        Assert.Equal("- 2 / 4 -", v.Label("labelpage"));
        // Pages 1, 4 and 2 have been seen, so no achievement notice has come yet.
        Assert.False(v.Has("Achievement Feedback UI"));
        // One more step forward reaches page 3, the last unseen page, and the Rules notice appears
        // within 0.3 s.
        Assert.Equal("Rules", s.Do("tap arrowPage_02", "wait 0.3").Show().Label("labelAchievementName"));
        Assert.False(s.Do("wait 1", "tap btnExit", "wait 1").Show().Has("Help Panel"));
        s.End();
    }

    [Fact]
    public void Job13_RankingListsTheBoardTintsTopThreeMarksThePlayerPagesAndTabs()
    {
        string dir;
        // A short first session registers Me13 and keeps its data directory, so the later session
        // logs in as the same player.
        using (var s = new Session(server.Url)) { dir = s.DataDir; s.Named("Me13").Show(); s.End(); }
        // Adds 22 players, P0 to P21, with laps 30000, 31000 up to 51000; Me13's 31500 falls
        // between P1's 31000 and P2's 32000.
        for (int i = 0; i < 22; i++) server.Player("r13-" + i, "P" + i, 30000 + 1000 * i);
        server.Lap(SavedId(dir), 31500);
        // Names in the server's order; Me13's index here is what the list and the player's own
        // rank row must agree with. Example: with no faster row on the board, rows start P0, P1,
        // Me13 and the grade is 3.
        var rows = server.Rows().Select(r => r.Split(' ')[0]).ToList();
        int me = rows.IndexOf("Me13");
        using (var s = new Session(server.Url, dir)) // logs in again: its rank is known
        {
            View v = s.Do("wait 1", "tap btnRanking", "wait 1").Show();
            string rank = v["Rank Panel"];
            Assert.Contains("tabBeginner [tap] [on]", rank);
            // The first page shows rows 0 to 19 only; row 20 has no label yet.
            for (int i = 0; i < 20; i++) Assert.Equal(rows[i], v.Label($"grid/{i}/labelUserName"));
            Assert.Null(v.Label("grid/20/labelUserName"));
            // P0's 30000 is shown as 00:30.00 and Me13's 31500 as 00:31.50, so 1000 lap units make
            // one second.
            Assert.Equal("00:30.00", v.Label("grid/0/labelRecord"));
            // Only the top three rows get a spritBase tint, whose alpha falls from 0.11 for first
            // to 0.03 for third.
            Assert.Contains("grid/0/spritBase color=1,1,1,0.11", rank);
            Assert.Contains("grid/2/spritBase color=1,1,1,0.03", rank);
            Assert.DoesNotContain("grid/3/spritBase", rank);
            // Exactly one name on the page carries a colour, and it is the player's own.
            Assert.Contains($"grid/{me}/labelUserName color=0.5,1,1,1: Me13", rank);
            Assert.Single(Regex.Matches(rank, @"grid/\d+/labelUserName color"));
            Assert.Equal((me + 1).ToString(), v.Label("userRank/labelGrade"));
            Assert.Equal("00:31.50", v.Label("userRank/labelRecord"));
            // Two drags of 500 bring in the next page, rows 20 to 39, or fewer when the server
            // holds fewer rows.
            v = s.Do("drag rankList 0 500", "wait 0.5", "drag rankList 0 500", "wait 1").Show();
            for (int i = 20; i < rows.Count && i < 40; i++) Assert.Equal(rows[i], v.Label($"grid/{i}/labelUserName"));
            // The Expert board has no rows here, and the player has no place on it, so the grade
            // shows "-".
            v = s.Do("tap tabAdvanced", "wait 1", "tap tabExpert", "wait 1").Show();
            Assert.Null(v.Label("grid/0/labelUserName"));
            Assert.Equal("-", v.Label("userRank/labelGrade"));
            // No notice comes from the empty tabs; going back to Beginner, where the player is
            // ranked, gives My Place.
            Assert.False(v.Has("Achievement Feedback UI"));
            v = s.Do("tap tabBeginner", "wait 0.3").Show();
            Assert.Equal("My Place", v.Label("labelAchievementName"));
            Assert.Equal(rows[0], v.Label("grid/0/labelUserName"));
            s.End();
        }
    }

    [Fact]
    public void Job15_LanguageHighlightsTheCurrentOneAndChangesTexts()
    {
        using var s = new Session(server.Url);
        View v = s.Named().Do("tap btnLanguage", "wait 1").Show();
        // The current language's label is wrapped in a [41b6ff]…[-] colour tag, while the other
        // one is plain.
        Assert.Equal("[41b6ff]English[-]", v.Label("btnEnglish/label"));
        Assert.Equal("한국어", v.Label("btnKorean/label"));
        v = s.Do("tap btnKorean", "wait 1", "tap btnLanguage", "wait 1").Show();
        Assert.Equal("[41b6ff]한국어[-]", v.Label("btnKorean/label"));
        Assert.Equal("English", v.Label("btnEnglish/label"));
        // After Korean is chosen, the HUD, the pause panel and the achievement notice all show
        // Korean text.
        v = s.Do("key Escape", "wait 1").Play().Do("tap btnPause", "wait 0.1").Show();
        Assert.Equal("초급", v.Label("UI Game Info Panel/labelDifficulty"));
        Assert.Equal("난이도 (초급)", v.Label("labelDifficulty", "Pause Panel"));
        Assert.Equal("톱니바퀴", v.Label("labelAchievementName"));
        s.End();
    }

    [Fact]
    public void Job18_LoadingOverlayCoversSceneLoadsAndFakeLoads()
    {
        using var s = new Session(server.Url);
        // 0.7 s after Beginner the old scene is still loaded under the overlay, which reads
        // Loading...; 0.6 s later Game_Ad is in with the overlay still on top, and within one more
        // second it is gone.
        View v = s.Named().Do("tap btnStart", "wait 1", "tap btnBeginner", "wait 0.7").Show();
        Assert.Equal("Title_Ad", v.Scene);
        Assert.Equal("Loading...", v.Label("labelLoading", "Loading UI_AD"));
        v = s.Do("wait 0.6").Show();
        Assert.Equal("Game_Ad", v.Scene);
        Assert.True(v.Has("Loading UI_AD"));
        Assert.False(s.Do("wait 1").Show().Has("Loading UI_AD"));
        // Leaves the in-game tutorial and clears the deal, which reaches the result screen and its
        // tutorial.
        s.Do("tap Tutorial In Game_Ad", "wait 1.5").Clear();
        v = s.Do("tap Tutorial Result_Ad", "tap btnRetry", "wait 0.1").Show(); // retry: a fake load
        // The overlay comes up while the Result UI is still in the same view, so no scene change
        // has taken place yet.
        Assert.True(v.Has("Loading UI_AD"));
        Assert.True(v.Has("Result UI"));
        v = s.Do("wait 1.5").Show();
        Assert.Equal("Game_Ad", v.Scene);
        Assert.False(v.Has("Loading UI_AD"));
        Assert.False(v.Has("Result UI"));
        // The new deal starts with no tile carrying the * mark that connected sets get in Job05.
        Assert.DoesNotContain(v.Tiles, t => t.EndsWith("*"));
        s.End();
    }

    [Fact]
    public void Job19_RequestsArePostedAsJsonRetriedThriceThenTimeOut()
    {
        // Each recorded request is a string of method, path and JSON body; the body is split off
        // after the second space below.
        using var failing = new FailingServer();
        using var s = new Session(failing.Url);
        View v = s.Named().Do("tap btnRanking", "wait 2").Show();
        var requests = failing.Requests.ToList();
        Assert.All(requests, r => Assert.StartsWith("POST ", r));
        // Six logins are two rounds of three tries, one round at launch and one after the name;
        // the ranking panel makes one round of three.
        Assert.Equal(6, requests.Count(r => r.StartsWith("POST front/login {"))); // at the start and after the name
        Assert.Equal(3, requests.Count(r => r.StartsWith("POST score/ranking {")));
        Assert.DoesNotContain(requests, r => r.Contains(" Init ")); // answered from saved data
        // The last request is the final ranking try; its body asks for the Beginner board from
        // start 0 to end 19, the 20-row page seen in Job13.
        JObject ranking = JObject.Parse(requests.Last().Split(' ', 3)[2]);
        Assert.Equal(("BEGINNER", 0, 19), ((string)ranking["level"], (int)ranking["start"], (int)ranking["end"]));
        Assert.Equal("No internet connection", v.Label("labelNoInternet", "Rank Panel"));
        // Disposing stops the server, so from here on requests get no answer at all.
        failing.Dispose(); // the server down
        // With the server gone, the result's rank reads "--".
        Assert.Equal("--", s.Do("tap btnExit", "wait 1").Play().Clear().Label("rank/labelRank"));
        s.End();
    }
}

public class GameJobs : Jobs
{
    public GameJobs(ServerFixture server) : base(server) { }

    [Fact]
    public void Job04_DealAfterTheFirstTutorialWithHudCountdownAndTimer()
    {
        using var s = new Session(server.Url);
        // The first Beginner game shows the tutorial clone and no board yet, and the timer is
        // still at zero a second later.
        View v = s.Named().Do("tap btnStart", "wait 1", "tap btnBeginner", "wait 3").Show();
        Assert.True(v.Has("Tutorial In Game_Ad(Clone)"));
        Assert.Null(v.Board);
        Assert.Equal("00:00.00", s.Do("wait 1").Show().Label("labelTime"));
        // Dismissing the tutorial deals: the HUD shows Beginner, no best lap, IQ 80, the default
        // name Ann that Named() gives, and the default icon.
        v = s.Do("tap Tutorial In Game_Ad", "wait 0.2").Show();
        Assert.True(v.Has("Start Panel"));
        Assert.Equal(("Beginner", "00:00.00", "IQ.80", "Ann"), (v.Label("labelDifficulty"), v.Label("UI Game Info Panel/labelBest"), v.Label("labelIq"), v.Label("UI Game Info Panel/labelUser")));
        Assert.Contains("UI Game Info Panel/sprite #iconDefault", v.Text);
        Assert.InRange(v.Tiles.Count(), 9, 10); // two groups and a run
        // Exactly one joker, and no tile marked as connected at the deal.
        Assert.Single(v.Tiles, "J");
        Assert.DoesNotContain(v.Tiles, t => t.EndsWith("*"));
        // Solver takes the printed board; a non-null partition means the deal can be laid out in
        // full.
        Assert.NotNull(new Solver(v.Board).Partition(true));
        // The timer starts only after the deal: it is non-zero after 1 s and still moving 0.5 s
        // later.
        string time = s.Do("wait 1").Show().Label("labelTime");
        Assert.NotEqual("00:00.00", time);
        Assert.NotEqual(time, s.Do("wait 0.5").Show().Label("labelTime"));
        s.End();
    }

    [Fact]
    public void Job05_TilesMoveToEmptySlotsAroundTakenOnesAndSetsCarryWhole()
    {
        using var s = new Session(server.Url);
        // The board is indexed [row][column], while press and move take column then row, so "press
        // 10 1" picks b[1][10].
        string[][] b = s.Named().Play().Show().Board;
        Assert.Equal(("G3", "G5", "B5", "R5"), (b[1][0], b[1][10], b[3][4], b[4][2])); // the deal of seed 1
        // G5 is dropped past column 0 of row 1; G3 holds column 0, so G5 lands in column 1, the
        // nearest empty slot in that row.
        b = s.Do("press 10 1", "move -1 1", "release", "wait 0.6").Show().Board; // off the left edge: its row's nearest empty slot
        Assert.Equal(("G3", "G5", ""), (b[1][0], b[1][1], b[1][2]));
        // R5 goes from column 2 of row 4 to the empty column 4 of row 2.
        b = s.Do("press 2 4", "move 4 2", "release", "wait 0.2").Show().Board; // to an empty slot
        Assert.Equal(("", "R5"), (b[4][2], b[2][4]));
        // G5 dropped on R5's slot: R5 stays, G5 takes the empty column 3 beside it, and column 5
        // stays free.
        b = s.Do("press 1 1", "move 4 2", "release", "wait 0.6").Show().Board; // onto a taken one
        Assert.Equal(("", "G5", "R5", ""), (b[1][1], b[2][3], b[2][4], b[2][5]));
        // B5 into column 5 completes G5 R5 B5 in row 2, and all three get the * mark.
        b = s.Do("press 4 3", "move 5 2", "release", "wait 0.2").Show().Board;
        Assert.Equal("G5* R5* B5*", string.Join(" ", b[2].Skip(3).Take(3)));
        // Held 0.5 s on R5 and dropped at column 5 of row 0, the whole set moves to columns 4 to
        // 6, with R5 still in the middle, and its old slots in row 2 are left empty.
        b = s.Do("press 4 2", "wait 0.5", "move 5 0", "release", "wait 0.6").Show().Board; // held: the set
        Assert.Equal("G5* R5* B5*", string.Join(" ", b[0].Skip(4).Take(3)));
        Assert.Equal(",,", string.Join(",", b[2].Skip(3).Take(3)));
        b = s.Do("press 5 0", "wait 0.5", "move 0 3", "release", "wait 0.6").Show().Board; // no room: back
        Assert.Equal("G5* R5* B5*", string.Join(" ", b[0].Skip(4).Take(3)));
        Assert.Equal("", b[3][0]);
        // A quick press takes only R5, to column 5 of row 3; G5 and B5 stay with a gap between
        // them and lose the * mark.
        b = s.Do("press 5 0", "move 5 3", "release", "wait 0.2").Show().Board; // not held: one tile
        Assert.Equal(("G5", "", "B5", "R5"), (b[0][4], b[0][5], b[0][6], b[3][5]));
        s.End();
    }

    [Fact]
    public void Job06_SetsConnectAndAClearWithoutJokersStopsTheGame()
    {
        using var s = new Session(server.Url, seed: 2); // a deal that needs no joker
        // The Advanced deal is solved without placing the joker: every other tile ends marked, the
        // single J is unmarked, and the clear still ends the game.
        View v = s.Named().Play("btnAdvanced").Solve(jokers: false);
        Assert.Single(v.Tiles, "J");
        Assert.All(v.Tiles.Where(t => t != "J"), t => Assert.EndsWith("*", t));
        Assert.True(v.Has("Result Effect Panel"));
        Assert.Equal("Dark Knight", v.Label("labelAchievementName"));
        Assert.Contains("btnPause [disabled]", v.Text);
        // Time is frozen at the clear: the label is unchanged half a second later.
        Assert.Equal(v.Label("labelTime"), s.Do("wait 0.5").Show().Label("labelTime"));
        s.End();
    }

    [Fact]
    public void Job08_PauseShowsTheRunResumesRetriesAndSavesSwitches()
    {
        using var s = new Session(server.Url);
        // After 1 s of play the pause panel repeats the HUD time, shows the best lap with a
        // leading space, and the board is hidden.
        View v = s.Named().Play().Do("wait 1", "tap btnPause", "wait 0.6").Show();
        Assert.Equal("Difficulty (Beginner)", v.Label("labelDifficulty", "Pause Panel"));
        Assert.Equal(v.Label("UI Game Info Panel/labelTime"), v.Label("labelTime", "Pause Panel"));
        Assert.Equal(" 00:00.00", v.Label("labelBest", "Pause Panel"));
        Assert.Null(v.Board);
        Assert.Contains("btnSound [tap] [on]", v["Pause Panel"]);
        // Sound and music switch off; Escape closes the panel as resume does and brings the board
        // back.
        v = s.Do("tap btnSound", "tap btnMusic", "key Escape", "wait 0.6").Show();
        Assert.False(v.Has("Pause Panel"));
        Assert.NotNull(v.Board);
        v = s.Do("tap btnPause", "wait 0.6").Show();
        Assert.Contains("btnSound [tap] [off]", v["Pause Panel"]);
        Assert.Contains("btnMusic [tap] [off]", v["Pause Panel"]);
        // Tapping the panel's background also closes it.
        v = s.Do("tap spriteBackground", "wait 0.6").Show();
        Assert.False(v.Has("Pause Panel"));
        // The tile list joined into one string, so resume and retry can be told apart.
        string deal = string.Join(",", v.Tiles);
        // Resume keeps the same deal; retry below deals a new one, resets the time and shows the
        // Start Panel.
        v = s.Do("tap btnPause", "wait 0.6", "tap btnResume", "wait 0.6").Show();
        Assert.False(v.Has("Pause Panel"));
        Assert.Equal(deal, string.Join(",", v.Tiles));
        v = s.Do("tap btnPause", "wait 0.6", "tap btnRetry", "wait 0.6").Show();
        Assert.True(v.Has("Start Panel"));
        Assert.Equal("00:00.00", v.Label("UI Game Info Panel/labelTime"));
        Assert.NotEqual(deal, string.Join(",", v.Tiles));
        // After the retry's start has had 1.5 s, menu goes back to the title scene.
        Assert.Equal("Title_Ad", s.Do("wait 1.5", "tap btnPause", "wait 0.6", "tap btnMenu", "wait 3").Show().Scene);
        s.End();
        // Read after End, when the switch states are in GameSystemInfo.json.
        Assert.Contains("\"soundEnabled\":false,\"musicEnabled\":false", File.ReadAllText(Path.Combine(s.DataDir, "GameSystemInfo.json")));
    }

    [Fact]
    public void Job10_AchievementPopupListsCompletedAndRemainingWithNewMarks()
    {
        using var s = new Session(server.Url);
        // After a pause and Escape, the achievement button carries a new mark.
        View v = s.Named().Play().Do("tap btnPause", "wait 0.6", "key Escape", "wait 0.6").Show();
        Assert.Contains("btnAchievement/new #new", v["In Game UI"]);
        string panel = s.Do("tap btnAchievement", "wait 1").Show()["Achievement Panel"];
        Assert.Contains("labelCompletedCount: 3 / 34", panel); // the tutorial's end restarts the game
        // The icon fill 0.09 matches 3 of 34, which is about 0.088.
        Assert.Contains("spriteIconAchievement fill=0.09", panel);
        Assert.Contains("tab_Complete [tap] [on]", panel);
        // Each of the three completed entries has its own new mark, and they are listed as Time
        // Stopper, Time Traveler, Gears.
        Assert.Equal(3, Regex.Matches(panel, "/new #new").Count);
        Assert.Equal("Time Stopper Time Traveler Gears", string.Join(" ", Regex.Matches(panel, "labelAchievementName: (.*)").Select(m => m.Groups[1].Value)));
        panel = s.Do("tap tab_Remaining", "wait 1").Show()["Achievement Panel"];
        // Remaining lists the other 31 of 34, none marked complete, and each description shows its
        // progress count.
        Assert.Equal(31, Regex.Matches(panel, "labelAchievementName").Count);
        Assert.DoesNotContain("Time Stopper", panel);
        Assert.Contains("labelDescription: Clear Beginner 10 times.  (0 / 10)", panel);
        Assert.DoesNotContain("achievementComplete", panel);
        panel = s.Do("tap tab_Complete", "wait 1").Show()["Achievement Panel"]; // seen: no longer new
        Assert.Contains("labelAchievementName: Gears", panel);
        Assert.DoesNotContain("/new #new", panel);
        // Once the Complete tab has been seen again, exiting leaves no new mark on the button
        // either.
        v = s.Do("tap btnExit", "wait 1").Show();
        Assert.False(v.Has("Achievement Panel"));
        Assert.DoesNotContain("btnAchievement/new", v["In Game UI"]);
        s.End();
    }

    [Fact]
    public void Job11_AchievementNoticesQueueAndShowOneAfterAnother()
    {
        using var s = new Session(server.Url);
        // Notices queue: 0.1 s after pausing Gears is shown, 0.5 s later Time Stopper has taken
        // its place, and 0.5 s after that no notice is left.
        View v = s.Named().Play().Do("tap btnPause", "wait 0.1").Show();
        Assert.Equal("Gears", v.Label("labelAchievementName", "Achievement Feedback UI"));
        Assert.Equal("Time Stopper", s.Do("wait 0.5").Show().Label("labelAchievementName", "Achievement Feedback UI"));
        Assert.False(s.Do("wait 0.5").Show().Has("Achievement Feedback UI"));
        s.End();
    }

    [Fact]
    public void Job12_TwentyPercentOfAchievementsOpensTheRewardAndItsEffect()
    {
        using var s = new Session(server.Url); // 3 in the game, help and 3 by the clear
        // Seven of 34 achievements open the reward panel, which reads 20% and shows the first
        // reward icon; Job20's profile shows the same seven as 21% (7/34).
        View v = s.Named().Play().Do("tap btnPause", "wait 0.6", "key Escape", "wait 0.6").ReadHelp().Clear();
        Assert.Equal("20%", v.Label("labelPercentage", "Achievement Reward Panel"));
        Assert.Contains("spriteAchievementRewardIcon #achievementRewardIcon_01", v["Achievement Reward Panel"]);
        // Confirming the reward spawns an effect clone with the same icon; a second later the
        // panel and the effect are both gone.
        v = s.Do("tap Tutorial Result_Ad", "tap btnCheck", "wait 0.1").Show();
        Assert.Contains("spriteIcon #achievementRewardIcon_01", v["Achievement Reward Effect(Clone)"]);
        v = s.Do("wait 1").Show();
        Assert.False(v.Has("Achievement Reward Panel"));
        Assert.False(v.Has("Achievement Reward Effect(Clone)"));
        s.End();
    }

    [Fact]
    public void Job22_FpsOverlayInTheGameAndTheTimerColourStaysLocked()
    {
        using var s = new Session(server.Url);
        // The title has no [gui] block; the FPS line appears only once in the game.
        Assert.DoesNotContain("[gui]", s.Named().Show().Text);
        View v = s.Play().Do("wait 1").Show();
        Assert.Contains("[gui]\n  30.00 FPS\n", v.Text);
        Assert.Contains("UI Game Info Panel/labelTime: ", v.Text); // white: no colour flag
        s.End();
    }
}

public class ResultJobs : Jobs
{
    public ResultJobs(ServerFixture server) : base(server) { }

    [Fact]
    public void Job07_ResultShowsLapExpRankAndRetriesOrGoesBack()
    {
        // A player with lap 1000 is put on the board first; Rank is Sam's one-based place in the
        // server's rows, looked up again each time it is called.
        server.Player("r07-fast", "Fast", 1000);
        int Rank() => server.Rows().FindIndex(r => r.StartsWith("Sam ")) + 1;
        using var s = new Session(server.Url, platform: "Android"); // a phone: the run is recorded and shared
        View v = s.Named("Sam").Play().Clear();
        // The first clear is a record over the empty best 00:00.00, so the difference shown is the
        // whole lap, inside a [ff9898] tag.
        string lap = v.Label("labelTime", "Result UI");
        Assert.Equal("Beginner", v.Label("tabDifficulty/labelDifficulty"));
        Assert.Equal("1 plays", v.Label("tabClear/labelClear"));
        Assert.Equal("New record!", v.Label("labelNewRecord"));
        Assert.Equal("00:00.00", v.Label("labelBefore"));
        Assert.Equal("[ff9898]+" + lap + "[-]", v.Label("labelBeforeDifference"));
        Assert.Equal(lap, v.Label("labelBest", "Result UI"));
        // The earned exp sits inside a [7e92a0] tag, and the clear has raised IQ from 80 to 81.
        Assert.Matches(@"^\[7e92a0\]\+\d+ Exp\[-\]$", v.Label("labelEarnedExp"));
        Assert.Equal("IQ.81 Sam", v.Label("labelUser", "Result UI"));
        Assert.Equal(Rank() + " place", v.Label("rank/labelRank")); // from the server
        // The first ranked result shows no arrow.
        Assert.DoesNotContain("spriteRankArrow", v.Text);
        int first = Rank();
        // Sharing from this Android session completes achievement 32 in the saved Init.json.
        s.Do("tap Tutorial Result_Ad", "tap btnSocial", "wait 1").Show();
        Assert.True((bool)JObject.Parse(File.ReadAllText(Path.Combine(s.DataDir, "Init.json")))["me"]["completedAchievementList"][32]);
        // Faster is added between the two clears and lands above Sam, so Sam's place drops by one
        // and the result shows the down arrow.
        server.Player("r07-faster", "Faster", 2000);
        v = s.Do("tap btnRetry", "wait 3").Clear();
        Assert.Equal("2 plays", v.Label("tabClear/labelClear"));
        // The second result's before value is the first lap.
        Assert.Equal(lap, v.Label("labelBefore"));
        Assert.Equal(first + 1, Rank());
        Assert.Equal(Rank() + " place", v.Label("rank/labelRank"));
        Assert.Contains("spriteRankArrow #rankArrowDown", v.Text);
        Assert.True(s.Do("tap btnRank", "wait 1").Show().Has("Rank Panel"));
        // Once tapped, hiddenMolaMola is no longer in the view.
        Assert.DoesNotContain("hiddenMolaMola", s.Do("tap btnExit", "wait 1", "tap hiddenMolaMola", "wait 1").Show().Text);
        Assert.Equal("Title_Ad", s.Do("tap btnMenu", "wait 3").Show().Scene);
        s.End();
    }

    [Fact]
    public void Job14_ProfileShowsThePlayerAndChangesIconAndName()
    {
        using (var s = new Session(server.Url))
        {
            // Reading help completes Rules, the single achievement behind 3% (1/34).
            s.Named().ReadHelp().Show();
            // The lap is set under the saved id; after the rename the row carries the new name
            // with this same lap.
            server.Lap(SavedId(s.DataDir), 60000);
            View v = s.Do("tap btnProfile", "wait 1.2").Show();
            Assert.Contains("userIcon/spriteIcon #iconDefault", v["User Info Panel"]);
            Assert.Equal("IQ.80", v.Label("labelUserIq"));
            Assert.Equal("Ann", v.Label("labelUserName"));
            Assert.Equal("3% (1/34)", v.Label("labelAchievemnt"));
            Assert.Equal("0 / 100 Exp", v.Label("exp/labelExp"));
            // Play time is only checked for zero hours and minutes and a seconds value under ten.
            Assert.Matches(@"^00h 00m 0\ds$", v.Label("labelPlayTime"));
            Assert.Equal(("00:00.00", "0 plays"), (v.Label("labelClearCountBeginner"), v.Label("labelRecordBeginner")));
            string icons = s.Do("tap btnChangeIcon", "wait 1").Show()["popupIconChange"];
            Assert.Contains("\n  2 [disabled] [off]\n", icons); // achievement 0: locked
            Assert.Contains("\n  21 [tap] [off]\n", icons); // achievement 28 (Rules)
            // The locked icon 2 is tapped after 21; the applied icon is achievement 28's, so the
            // locked tap did not change the choice.
            v = s.Do("tap popupIconChange/21", "tap popupIconChange/2", "tap btnApply", "wait 0.8").Show();
            Assert.False(v.Has("popupIconChange"));
            Assert.Contains("userIcon/spriteIcon #achievementIcon_28", v["User Info Panel"]);
            Assert.Equal("Avatar", v.Label("labelAchievementName"));
            // The name popup opens holding the current name.
            Assert.Equal("Ann", s.Do("tap btnChangeName", "wait 1").Show().Label("labelName", "popupNameChange"));
            // Spaces are dropped as in Job02, and Return confirms.
            v = s.Do("type  B o", "key Return", "wait 1").Show();
            Assert.False(v.Has("popupNameChange"));
            Assert.Equal("Bo", v.Label("labelUserName"));
            // Three of 34 is 8.8%, shown rounded as 9%.
            Assert.Equal("9% (3/34)", v.Label("labelAchievemnt"));
            s.End();
            // After End the server row has the new name with the 60000 lap.
            Assert.Contains("Bo 60000 29", server.Rows());
        }
        using var failing = new FailingServer(); // no OK from the server: no new name
        using (var s = new Session(failing.Url))
        {
            // Without an OK from the server, Return leaves the popup open and the name stays Ann.
            View v = s.Named().Do("tap btnProfile", "wait 1.2", "tap btnChangeName", "wait 1", "type Cy", "key Return", "wait 1").Show();
            Assert.True(v.Has("popupNameChange"));
            Assert.Equal("Ann", v.Label("labelUserName"));
            s.End();
        }
    }

    [Fact]
    public void Job16_DataResetErasesProgressAndTheServerRanks()
    {
        using var s = new Session(server.Url);
        s.Named("Dee").ReadHelp().Show();
        server.Lap(SavedId(s.DataDir), 61600);
        // The row exists before the reset.
        Assert.Contains("Dee 61600 54", server.Rows());
        // No closes the reset panel without erasing anything, so no Enter Panel comes.
        View v = s.Do("tap btnReset", "wait 1", "tap btnNo", "wait 1").Show();
        Assert.False(v.Has("Data Reset Panel"));
        Assert.False(v.Has("Enter Panel"));
        // Yes erases the data, and name entry starts again.
        v = s.Do("tap btnReset", "wait 1", "tap btnYes", "wait 1.5").Show();
        Assert.False(v.Has("Data Reset Panel"));
        Assert.True(v.Has("Enter Panel")); // the name is gone
        // The player renamed Eve has 0 of 34 achievements.
        Assert.Equal("0 / 34", s.Do("type Eve", "tap btnCheck", "wait 1", "tap btnAchievement", "wait 1").Show().Label("labelCompletedCount"));
        s.End();
        Assert.DoesNotContain(server.Rows(), r => r.Contains(" 61600 ")); // under any name
    }

    [Fact]
    public void Job17_ReviewAcceptAndQuitPopups()
    {
        string dir = Session.NewDataDir(); // a player with nine plays
        // The seeded file holds the name Ann, currentTutorial 3 and nine Beginner plays, so no
        // Named call is needed and the clear made here is the tenth.
        File.WriteAllText(Path.Combine(dir, "Init.json"), "{\"me\":{\"name\":\"Ann\",\"currentTutorial\":3},\"stage_list\":[{\"stage_id\":\"BEGINNER\",\"play_count\":9},{\"stage_id\":\"ADVANCED\"},{\"stage_id\":\"EXPERT\"}]}");
        using var s = new Session(server.Url, dir);
        // The tenth clear brings the review popup.
        Assert.True(s.Do("wait 1").Play(tutorial: false).Clear().Has("Review Popup Panel"));
        View v = s.Do("tap btnSure", "wait 0.1").Show();
        // Sure prints the review link and completes Partner; the popup is gone within a second.
        Assert.Contains("url: https://links.example/review", s.Output);
        Assert.Equal("Partner", v.Label("labelAchievementName"));
        Assert.False(s.Do("wait 1").Show().Has("Review Popup Panel"));
        // Social on this session's default platform gives the video-sharing message, which Yes
        // closes.
        v = s.Do("wait 3", "tap btnSocial", "wait 1").Show();
        Assert.Equal("Video sharing is not available.", v.Label("labelMessage", "Everyplay Message Panel"));
        Assert.False(s.Do("tap btnYes", "wait 1").Show().Has("Everyplay Message Panel"));
        // At the title, Escape opens the Quit Panel and No closes it; Escape and Yes then quit,
        // and End returns output ending in "quit".
        Assert.True(s.Do("tap btnMenu", "wait 3", "key Escape", "wait 1").Show().Has("Quit Panel"));
        Assert.False(s.Do("tap btnNo", "wait 1").Show().Has("Quit Panel"));
        s.Do("key Escape", "wait 1", "tap btnYes");
        Assert.EndsWith("quit\n", s.End());
    }

    [Fact]
    public void Job20_ProgressAndSettingsSurviveARestart()
    {
        string lap, exp;
        using var s = new Session(server.Url);
        // Sound is switched off in the pause panel before the deal is cleared.
        View v = s.Named().Play().Do("tap btnPause", "wait 0.6", "tap btnSound", "tap btnResume", "wait 0.6").Clear();
        (lap, exp) = (v.Label("labelTime", "Result UI"), Regex.Match(v.Label("labelEarnedExp"), @"\+(\d+)").Groups[1].Value);
        // The lap and the digits of the earned exp are kept for checks after the relaunch, and
        // icon 2, locked in Job14 but open after this clear, is applied from the profile.
        s.Do("tap Tutorial Result_Ad", "tap btnMenu", "wait 3", "tap btnProfile", "wait 1", "tap btnChangeIcon", "wait 1", "tap popupIconChange/2", "tap btnApply", "wait 1").End();
        // Reopens the same data directory as a relaunch.
        using var again = new Session(server.Url, s.DataDir);
        v = again.Do("wait 1", "tap btnProfile", "wait 1.2").Show();
        Assert.False(v.Has("Enter Panel"));
        Assert.Equal("Ann", v.Label("labelUserName"));
        Assert.Contains("userIcon/spriteIcon #achievementIcon_00", v.Text);
        // One clear gives IQ 81 and the exp out of 230; 21% is 7 of 34, or 20.6% rounded.
        Assert.Equal(("IQ.81", exp + " / 230 Exp"), (v.Label("labelUserIq"), v.Label("exp/labelExp")));
        Assert.Equal((lap, "1 plays"), (v.Label("labelClearCountBeginner"), v.Label("labelRecordBeginner")));
        Assert.Equal("21% (7/34)", v.Label("labelAchievemnt"));
        // The kept lap is the best both in the difficulty panel and on the HUD.
        Assert.Equal(lap, again.Do("tap btnExit", "wait 1", "tap btnStart", "wait 1").Show().Label("backgroundBeginner/labelBest"));
        v = again.Do("tap btnBeginner", "wait 3").Show();
        // The tutorial is not shown a second time.
        Assert.False(v.Has("Tutorial In Game_Ad(Clone)"));
        Assert.Equal(lap, v.Label("UI Game Info Panel/labelBest"));
        // The sound switch is still off after the relaunch.
        Assert.Contains("btnSound [tap] [off]", again.Do("wait 1.5", "tap btnPause", "wait 0.6").Show()["Pause Panel"]);
        again.End();
    }

    [Fact]
    public void Job23_AnInterstitialAdShowsAfterAResultOnceLoaded()
    {
        using var s = new Session(server.Url);
        View v = s.Named().Play().Clear();
        // No ad panel after the first result.
        Assert.DoesNotContain("AdCollision Panel", v.Text); // no chance at the first result
        s.Do("tap Tutorial Result_Ad");
        bool blocked = false;
        // Up to four retry rounds, ending early once the output shows an ad; each round solves the
        // deal and looks at the view 1.1 s later.
        for (int i = 0; i < 4 && !s.Output.Contains("ad: shown"); i++)
        {
            s.Do("tap btnRetry", "wait 3").Solve();
            // blocked is overwritten every round, so the final assert needs the last round, the
            // one that showed the ad or the fourth, to have seen the panel.
            if (blocked = s.Do("wait 1.1").Show().Text.Contains("AdCollision Panel [tap]")) // its bar still moving
            {
                Assert.DoesNotContain("ad: shown", s.Output);
                Assert.DoesNotContain("AdCollision Panel", s.Do("wait 4").Show().Text);
                Assert.Contains("ad: shown", s.Output);
            }
            else s.Do("wait 4");
        }
        Assert.True(blocked);
        // Over all rounds exactly one ad is shown.
        Assert.Single(Regex.Matches(s.End(), "ad: shown"));
    }
}
